/*
 * Wraps two ODBC connections, a log database and a session database, and runs SQL text against
 * either of them. The constructor opens the session connection at once. The log connection opens
 * only when OpenLogDatabase is called, so log methods and Close need that call first. Each query
 * or command replaces the shared cmd, table and adapter fields, so those fields hold only the
 * latest call's objects.
 */
using System;
using System.Data;
using System.Data.Odbc;
namespace LinkMCM30
{
	public class DB
	{
		protected OdbcConnection LogDB;
		protected OdbcConnection SessionDB;
		protected OdbcCommand cmd;
		protected DataTable table;
		protected OdbcDataAdapter adapter;
		protected LinkMCM mLinkMCM;
		public string LogConnectionString;

		/// <summary>
		/// Settings come from the LinkMCM object, so its server type and connection strings must be
		/// set before construction; a failed open here is not reported.
		/// </summary>
		public DB( LinkMCM cLinkMCM)
		{
			mLinkMCM = cLinkMCM;
			OpenSessionDatabase();
		}

		public DataRow[] SessionExecuteSQL(string sql)
		{
			adapter = new OdbcDataAdapter();
			adapter.SelectCommand = new OdbcCommand(sql, SessionDB);
			table = new DataTable();
			adapter.Fill(table);
			// Passing a null filter and null sort returns every current row in fill order; an
			// empty result gives an empty array.
			return table.Select(null,null, DataViewRowState.CurrentRows);
		
		}

		public DataRow[] LogExecuteSQL(string sql)
		{
			adapter = new OdbcDataAdapter();
			adapter.SelectCommand = new OdbcCommand(sql, LogDB);
			table = new DataTable();
			adapter.Fill(table);
			return table.Select(null,null, DataViewRowState.CurrentRows);
		}

		public string LogExecuteNonQuery(string sql)
		{
			cmd = new OdbcCommand(sql, LogDB);
			cmd.ExecuteNonQuery();
			// The affected-row count from ExecuteNonQuery is dropped, and the caller always gets
			// null.
			return null;
		}

		public string SessionExecuteNonQuery(string sql)
		{
			cmd = new OdbcCommand(sql, SessionDB);
			cmd.ExecuteNonQuery();
			return null;
		}

		/// <summary>
		/// The values fill the ? markers of sql in order.
		/// </summary>
		public int LogExecuteNonQuery(string sql, params string[] values)
		{
			return ExecuteNonQuery(LogDB, sql, values);
		}

		public int SessionExecuteNonQuery(string sql, params string[] values)
		{
			return ExecuteNonQuery(SessionDB, sql, values);
		}

		/// <summary>
		/// ODBC binds parameters by position, so the empty names do not matter; for example,
		/// "UPDATE t SET a=? WHERE b=?" with "x","y" binds a to x and b to y. The method returns
		/// the affected-row count.
		/// </summary>
		protected int ExecuteNonQuery(OdbcConnection connection, string sql, string[] values)
		{
			cmd = new OdbcCommand(sql, connection);
			foreach (string value in values)
				cmd.Parameters.Add(new OdbcParameter("", value));
			return cmd.ExecuteNonQuery();
		}



		public string SessionExecuteScalar(string sql)
		{
			cmd = new OdbcCommand(sql, SessionDB);
			Object returnValue = cmd.ExecuteScalar();
			// A query with no rows gives null, while a database NULL comes back as DBNull, whose
			// ToString is an empty string.
			if (returnValue == null) return (null);
			return (returnValue.ToString());
		}

		public string LogExecuteScalar(string sql)
		{
			cmd = new OdbcCommand(sql, LogDB);
			Object returnValue = cmd.ExecuteScalar();
			if (returnValue == null) return (null);
			return (returnValue.ToString());
		}


		public bool OpenLogDatabase(string speech_app_name)
		{
			// Returns false with no connection created when no server type is set, and later use
			// of LogDB then fails.
			if (mLinkMCM.mDatabaseServer == null) return false;
			LogDB = new OdbcConnection();
			// A non-empty configured string wins; otherwise the database name comes from
			// speech_app_name, and an unknown server type throws instead of returning false.
			if (mLinkMCM.mLogDBConnectionString != null && mLinkMCM.mLogDBConnectionString.Length > 0)
			   LogDB.ConnectionString = mLinkMCM.mLogDBConnectionString;
		    else
			  if (mLinkMCM.mDatabaseServer == "mysql")
			  LogDB.ConnectionString = "DRIVER={MySQL ODBC 3.51 Driver};SERVER=localhost;USER=root;PASSWORD=;OPTION=3;DATABASE="+speech_app_name+";"; 
			  else
			  if (mLinkMCM.mDatabaseServer == "sql_server")
			  LogDB.ConnectionString = "Driver={SQL Server};Server=localhost;Database=" + speech_app_name + ";Uid=sa;Pwd=password;";
			  else
				  throw new Exception("Database server " + mLinkMCM.mDatabaseServer + " is not supported");
			LogConnectionString = LogDB.ConnectionString;
				
			try
			{
				LogDB.Open();
			}
			catch (Exception e)
			{
				// An open failure is turned into false, and the message is not kept.
				string msg = e.Message;
				return false;

			}
			return true;
		}
		
    public bool OpenSessionDatabase()
		{
			if (mLinkMCM.mDatabaseServer == null) return false;
			SessionDB = new OdbcConnection();
			if (mLinkMCM.mSessionDBConnectionString != null && mLinkMCM.mSessionDBConnectionString.Length > 0)
				SessionDB.ConnectionString = mLinkMCM.mSessionDBConnectionString;
			else
			if (mLinkMCM.mDatabaseServer == "mysql")
				SessionDB.ConnectionString =
					"DRIVER={MySQL ODBC 3.51 Driver};SERVER=localhost;USER=root;PASSWORD=;OPTION=3;DATABASE=metaphor_sessions"+mLinkMCM.BRANELOR_VERSION+";";
			else
			if (mLinkMCM.mDatabaseServer == "sql_server")
				SessionDB.ConnectionString = "Driver={SQL Server};Server=localhost;Database=metaphor_sessions"+mLinkMCM.BRANELOR_VERSION+";Uid=sa;Pwd=password;";
			else
				throw new Exception("Database server " + mLinkMCM.mDatabaseServer + " is not supported");

			try
			{
				SessionDB.Open();
			}
			catch (Exception e)
			{
				string msg = e.Message;
				return false;
			}
			return true;
		}

		public void Close()
		{
			
			SessionDB.Close();
			LogDB.Close();
		}

		public bool IsLogDBOpen()
		{
			// ConnectionState.Closed is 0, so every other state, including Connecting, converts to
			// true.
			return Convert.ToBoolean(LogDB.State);
		}
		public bool IsSessionDBOpen()
		{
			return Convert.ToBoolean(SessionDB.State);
		}

		public void LogClose()
		{
			LogDB.Close();
		}
		
		public void SessionClose()
		{
			SessionDB.Close();
		}

	}
}
