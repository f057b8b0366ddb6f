/*
 * Static wrappers that run SQL over ODBC: ExecuteDataset fills a DataSet from a query, and each
 * ExecuteNonQuery overload opens a connection, runs a statement and returns 0.
 */
using System.Data;
using System.Data.Odbc;

namespace MCM_application_editor.Classes
{
	public class OdbcHelper
	{
		private OdbcHelper()
		{

		}

		public static DataSet ExecuteDataset(string connectionString, string sql)
		{
			OdbcConnection conn = new OdbcConnection(connectionString);
			OdbcCommand cmd = new OdbcCommand(sql, conn);
			DataSet ds = new DataSet();
			OdbcDataAdapter da = new OdbcDataAdapter(cmd);
			// Fill opens the closed connection and closes it again itself.
			da.Fill(ds);

			return ds;
		}

		public static int ExecuteNonQuery(string connectionString, string sql)
		{
			using (OdbcConnection conn = new OdbcConnection(connectionString))
			{
				conn.Open();

				OdbcCommand cmd = new OdbcCommand(sql, conn);
				cmd.CommandType = CommandType.Text;
				cmd.ExecuteReader().Close();
			}

			return 0;
		}

		public static int ExecuteNonQuery(string connectionString, string sql, params object[] values)
		{
			using (OdbcConnection conn = new OdbcConnection(connectionString))
			{
				conn.Open();

				OdbcCommand cmd = new OdbcCommand(sql, conn);
				cmd.CommandType = CommandType.Text;
				foreach (object value in values)
					cmd.Parameters.AddWithValue("?", value);
				cmd.ExecuteReader().Close();
			}

			return 0;
		}
	}
}
