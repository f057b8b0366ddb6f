/*
 * Admits one user at a time through a single record in the user_log table, reached through the
 * UserLogConnectionString setting. AllowUserAccess reads the first row: the same user and IP
 * address refresh its time, while anyone else is refused until that time is LOGIN_TIMEOUT_MINUTES
 * old and then takes the record over. With AllowMultipleUsers true, every caller is admitted
 * without touching the table.
 */
using System;
using System.Data;
using System.Configuration;

namespace MCM_application_editor.Classes
{
	public class UserAuthentication
	{
		private const double LOGIN_TIMEOUT_MINUTES = 15.0;

		private UserAuthentication()
		{
		}

		public static bool AllowUserAccess(String username, String ipAddress)
		{
			if (AllowMultipleUsers())
				return true;
			
			String connectionString = ConfigurationSettings.AppSettings["UserLogConnectionString"];
			DataSet ds = OdbcHelper.ExecuteDataset(connectionString, "SELECT user_name, ip_address, date_time_last_active FROM user_log");

			if (ds.Tables.Count > 0)
			{
				if (ds.Tables[0].Rows.Count > 0)
				{
					DataRow row = ds.Tables[0].Rows[0];

					string tempUsername = Convert.ToString(row["user_name"]);
					string tempIpAddress = Convert.ToString(row["ip_address"]);
					System.DateTime tempDateTime = Convert.ToDateTime(row["date_time_last_active"]);

					// See if the current account is already logged in
					if (username.Equals(tempUsername) && ipAddress.Equals(tempIpAddress))
					{
						UpdateUserLogRecord(username, ipAddress, connectionString);
						return true;
					}
					else
					{
						DateTime nowTime = DateTime.Now.ToUniversalTime();
						TimeSpan difference = nowTime.Subtract(tempDateTime);

						// Example: last activity 10 minutes ago gives 10 < 15, so access is
						// refused; at 20 minutes the record is taken over.
						if (difference.TotalMinutes < LOGIN_TIMEOUT_MINUTES)
							return false;
						else
						{
							// The previous user's login has timed out, update the db
							// and allow the current user to log in.
							UpdateUserLogRecord(username, ipAddress, connectionString);
							return true;
						}
					}
				}
				else 
				{
					InsertUserLogRecord(username, ipAddress, connectionString);
					return true;
				}
			}
			else
			{
				InsertUserLogRecord(username, ipAddress, connectionString);
				return true;
			}
		}

		private static bool AllowMultipleUsers()
		{
			String temp = ConfigurationSettings.AppSettings["AllowMultipleUsers"];
			// An absent setting means false; text other than true or false makes Convert.ToBoolean
			// throw.
			if (temp != null)
				return Convert.ToBoolean(temp);

			return false;
		}

		private static void InsertUserLogRecord(String username, String ipAddress, String connectionString)
		{
			DateTime dateTime = DateTime.Now.ToUniversalTime();
			String sql = "INSERT INTO user_log (user_name, ip_address, date_time_last_active) VALUES (?, ?, ?)";

			OdbcHelper.ExecuteNonQuery(connectionString, sql, username, ipAddress, CreateFormattedDate(dateTime));
		}

		private static string CreateFormattedDate(DateTime date)
		{
			// Parts are not zero-padded, so a month of 3 is written as 3 rather than 03; callers
			// pass UTC, matching the comparison in AllowUserAccess.
			return String.Format("{0}-{1}-{2} {3}:{4}:{5}", date.Year.ToString(), date.Month.ToString(), date.Day.ToString(), date.Hour.ToString(), date.Minute.ToString(), date.Second.ToString());
		}

		private static void UpdateUserLogRecord(String username, String ipAddress, String connectionString)
		{
			DateTime dateTime = DateTime.Now.ToUniversalTime();
			// With no WHERE clause every row of user_log is overwritten, which keeps the table as
			// the single slot that AllowUserAccess reads.
			String sql = "UPDATE user_log SET user_name = ?, ip_address = ?, date_time_last_active = ?";
			
			OdbcHelper.ExecuteNonQuery(connectionString, sql, username, ipAddress, CreateFormattedDate(dateTime));
		}
	}
}
