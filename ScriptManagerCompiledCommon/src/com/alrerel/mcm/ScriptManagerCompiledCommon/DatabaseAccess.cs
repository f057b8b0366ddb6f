/*
 * Logs one call event each time setEvent is called, opening and closing its own ODBC connection,
 * so callers need no open connection and a failed write costs only the error report.
 */
using System;
using System.Data.Odbc;

namespace com.alrerel.mcm.ScriptManagerCompiledCommon
{
	public class DatabaseAccess
	{
		/// <summary>
		/// Writes one call_session_events row. Without a connection string it does nothing; a
		/// failure is reported and does not end the call.
		/// </summary>
		public static void setEvent(string connectionString, string sessionId, int turn, string applicationName,
			string previousDialog, string type, string value)
		{
			if ((connectionString == null) || (connectionString.Length == 0))
				return;
			try
			{
				using (OdbcConnection connection = new OdbcConnection(connectionString))
				{
					connection.Open();
					// ODBC parameters are positional (?), so the order in which they are added
					// below must match the column list.
					OdbcCommand command = new OdbcCommand("insert into call_session_events (session_id, turn_number, application, previous_dialog, event_date_time, event_type, event_value) values (?, ?, ?, ?, ?, ?, ?)", connection);
					command.Parameters.AddWithValue("session_id", sessionId);
					command.Parameters.AddWithValue("turn_number", turn);
					command.Parameters.AddWithValue("application", applicationName);
					command.Parameters.AddWithValue("previous_dialog", previousDialog);
					// The time is the server's local clock, written as text to the second.
					command.Parameters.AddWithValue("event_date_time", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
					command.Parameters.AddWithValue("event_type", type);
					command.Parameters.AddWithValue("event_value", value);
					command.ExecuteNonQuery();
				}
			}
			catch (Exception e)
			{
				MetaphorBase.Error("setEvent: " + e.Message);
			}
		}
	}
}
