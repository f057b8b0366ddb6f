/*
 * Static ODBC wrappers used by the dashboard queries: ExecuteDataset fills and returns a DataSet
 * for a SELECT, and ExecuteNonQuery runs a statement without reading rows back.
 */
using System.Data;
using System.Data.Odbc;
using System.Web;
using System.Web.Security;

namespace WelneNix.Classes
{
	/// <summary>
	/// Summary description for OdbcHelper.
	/// </summary>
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

			// Fill opens a closed connection itself and closes it again afterwards, so no explicit
			// Open is needed here.
			da.Fill(ds);

			return ds;
		}

		public static int ExecuteNonQuery(string connectionString, string sql)
		{
			OdbcConnection conn = new OdbcConnection(connectionString);
			conn.Open();
			try
			{
				OdbcCommand cmd = new OdbcCommand(sql, conn);
				cmd.CommandType = CommandType.Text;
				// The finally block closes the connection even when the statement throws; the
				// method returns 0 whenever it completes.
				cmd.ExecuteReader();
			}
			finally
			{
				conn.Close();
			}

			return 0;
		}
	}
}
