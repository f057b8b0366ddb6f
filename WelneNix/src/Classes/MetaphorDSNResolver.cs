/*
 * Looks up the connection string stored for one application in the call_log_databases table of the
 * repository database named by the ConnectionString app setting. The dashboard header uses it to
 * reach each application's own configuration table.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace WelneNix.Classes
{
	/// <summary>
	/// Summary description for MetaphorDSNResolver.
	/// </summary>
	public class MetaphorDSNResolver
	{
		private MetaphorDSNResolver()
		{
		}

		public static string ResolveCallLogConnectionString(string applicationAlias)
		{
			string repositoryDSN = ConfigurationSettings.AppSettings["ConnectionString"];
			// Single quotes are doubled so that an alias such as O'Hare becomes O''Hare inside the
			// SQL literal.
			string sql = string.Format("select log_db_connection_string from call_log_databases where application='{0}'", applicationAlias.Replace("'", "''"));
			DataSet ds = OdbcHelper.ExecuteDataset(repositoryDSN, sql);
			if(ds.Tables.Count == 1)
			{
				// Any row count other than exactly one, including zero, takes the throwing branch.
				if(ds.Tables[0].Rows.Count == 1)
				{
					return ds.Tables[0].Rows[0]["log_db_connection_string"].ToString();
				}
				else
				{
					throw new ApplicationException("More than one application exists with the specified name.  The system is unable to determine which application to use.");
				}
			}
			else
			{
				throw new ApplicationException("Unable to retrieve DSN for the requested application.");
			}
		}
	}
}
