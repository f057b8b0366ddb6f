/*
 * Drives the top frame of the dashboard. On first load it fills the application, log level and app
 * server lists and seeds the refresh rate in the session. Choosing an application resolves its
 * call log database through MetaphorDSNResolver and shows its call_log_type setting, and changing
 * the log level writes that setting back. The refresh button stores a new rate and reloads the
 * detail frame, and choosing an app server sends the whole window to that server's home URL.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using WelneNix.Classes;

namespace WelneNix.Controls
{
	public class DashboardHeader : UserControl
	{
		protected TextBox tbRefreshRate;
		protected DropDownList ddDatabase;
		protected DropDownList ddLogLevel;
		protected Button bSetRefresh;
		protected RegularExpressionValidator revRefreshRate;
		protected DropDownList ddAppServers;
		protected Label lLogLevel;

		private void BindApplicationList()
		{
			string applicationList = "select application from call_log_databases";
			DataSet ds = OdbcHelper.ExecuteDataset(ConfigurationSettings.AppSettings["ConnectionString"], applicationList);
			
			ddDatabase.DataSource = ds;
			ddDatabase.DataTextField = "application";
			ddDatabase.DataBind();

			// The placeholder has an empty value; ddDatabase_SelectedIndexChanged removes it after
			// the first real choice.
			ddDatabase.Items.Insert(0, new ListItem("select one", string.Empty));
		}

		private void BindLogLevelList()
		{
			// A stored call_log_type outside these two values leads to the INVALID_CALL_LOG_TYPE
			// error page.
			string[] logLevelList = new string[2]{"session_level","session_turn_level"};
			
			ddLogLevel.DataSource = logLevelList;
			ddLogLevel.DataBind();
		}

		private void BindAppServerList()
		{
			try
			{
				string appServerList = "select app_server_domain from app_servers";
				DataSet ds = OdbcHelper.ExecuteDataset(ConfigurationSettings.AppSettings["ConnectionString"], appServerList);
			
				ddAppServers.DataSource = ds.Tables[0];
				ddAppServers.DataTextField = "app_server_domain";
				ddAppServers.DataValueField = "app_server_domain";
				ddAppServers.DataBind();

				ddAppServers.Items.Insert(0, new ListItem("select one", string.Empty));
			}
			catch(Exception ex)
			{
				Response.Redirect(WebUtil.CreateErrorRedirectURL(Server.UrlEncode(WebUtil.CreateExceptionBasedMessage(Constants.Errors.UNEXPECTED_ERROR, ex.ToString()))));
			}
		}

		private void SetLogLevelVisibility(bool visibile)
		{
			lLogLevel.Visible = visibile;
			ddLogLevel.Visible	= visibile;
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			if(!IsPostBack)
			{
				// Writes the day of the week as a number, 0 for Sunday, to the debug output; the
				// page does not use it.
				System.Diagnostics.Debug.WriteLine(Convert.ToInt32(DateTime.Now.DayOfWeek).ToString());
				BindApplicationList();
				BindLogLevelList();
				SetLogLevelVisibility(false);
				BindAppServerList();

				// An existing session rate is kept; otherwise the default is both shown and
				// stored, so DashboardDetailHeader reads the same value.
				if(Session[Constants.Tokens.REFRESH_RATE] != null)
				{
					tbRefreshRate.Text = Session[Constants.Tokens.REFRESH_RATE].ToString();
				}
				else
				{
					tbRefreshRate.Text = Constants.REFRESH_RATE_VALUE;
					Session[Constants.Tokens.REFRESH_RATE] = Constants.REFRESH_RATE_VALUE;
				}
			}
		}

		private void bSetRefresh_Click(object sender, System.EventArgs e)
		{
			// Page.IsValid reflects revRefreshRate, so a rate the validator rejects is not stored.
			if(!Page.IsValid)
				return;
			// The text is stored as entered; DashboardDetailHeader writes it straight into its
			// Refresh header.
			Session[Constants.Tokens.REFRESH_RATE] = tbRefreshRate.Text;
			
			// need to refresh the detail frame also
			this.Page.RegisterStartupScript("startup", "<SCRIPT language=\"javascript\">parent.fDetail.location = 'dashboard_detail.aspx';</SCRIPT>");
		}

		private void ddDatabase_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			string applicationAlias = ddDatabase.SelectedValue;;
			string callLogDSN = MetaphorDSNResolver.ResolveCallLogConnectionString(applicationAlias);

			// Index 0 holds an empty value only while the placeholder is present, so this check
			// keeps later changes from removing a real application.
			if(ddDatabase.Items[0].Value == string.Empty)
			{
				ddDatabase.Items.RemoveAt(0);
			}

			try
			{
				SetLogLevelVisibility(true);
				string sql = string.Format("select * from configuration");
				DataSet ds = OdbcHelper.ExecuteDataset(callLogDSN, sql);
				bool calLogTypeFound = false;
				if(ds.Tables.Count == 1)
				{
					foreach(DataRow row in ds.Tables[0].Rows)
					{
						string configuration = row["configuration"].ToString();
						// Only the call_log_type row matters; if no row matches, the
						// NO_CALL_LOG_DSN page is shown.
						if(configuration == "call_log_type")
						{
							calLogTypeFound = true;
							string value = row["value"].ToString();
							if(ddLogLevel.Items.FindByValue(value) != null)
							{
								ddLogLevel.SelectedValue = value;
							}
							else
							{
								Response.Redirect(WebUtil.CreateErrorRedirectURL(Constants.Errors.INVALID_CALL_LOG_TYPE));
							}
						}
					}
					if(!calLogTypeFound)
					{
						Response.Redirect(WebUtil.CreateErrorRedirectURL(Constants.Errors.NO_CALL_LOG_DSN));
					}
				}
				else
				{
					Response.Redirect(WebUtil.CreateErrorRedirectURL(Constants.Errors.NO_CALL_LOG_DSN));
				}
			}
			catch(System.Threading.ThreadAbortException)
			{
				// Do nothing;
			}
			catch(Exception ex)
			{
				// A ThreadAbortException from the redirects above is caught by the empty handler
				// before this one, so only other exceptions reach the error page here.
				Response.Redirect(WebUtil.CreateErrorRedirectURL(Server.UrlEncode(WebUtil.CreateExceptionBasedMessage(Constants.Errors.UNEXPECTED_ERROR, ex.ToString()))));
			}
		}

		private void ddLogLevel_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			try
			{
				string applicationAlias = ddDatabase.SelectedValue;
				string callLogDSN = MetaphorDSNResolver.ResolveCallLogConnectionString(applicationAlias);

				// Doubling single quotes keeps the selected value inside the SQL string literal.
				string sql = string.Format("UPDATE configuration SET value='{0}' WHERE configuration='call_log_type'", ddLogLevel.SelectedValue.Replace("'", "''"));
				int i = OdbcHelper.ExecuteNonQuery(callLogDSN,sql);
			}
			catch(Exception ex)
			{
				Response.Redirect(WebUtil.CreateErrorRedirectURL(Server.UrlEncode(WebUtil.CreateExceptionBasedMessage(Constants.Errors.UNEXPECTED_ERROR, ex.ToString()))));
			}
		}

		private void ddAppServers_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			try
			{
				// Rows[0] throws when the server has no row, and the catch turns that into the
				// error page.
				string sql = string.Format("select username, password from app_servers where app_server_domain='{0}'", ddAppServers.SelectedValue.Replace("'", "''"));
				DataSet ds = OdbcHelper.ExecuteDataset(ConfigurationSettings.AppSettings["ConnectionString"], sql);

				// Username and password are percent-encoded with Uri.EscapeDataString, so an @ or
				// : in them does not end the user or password part of the URL.
				this.Page.RegisterStartupScript("startup", string.Format("<SCRIPT language=\"javascript\">top.location.href = 'http://{0}:{1}@{2}/{3}';</SCRIPT>", Uri.EscapeDataString(ds.Tables[0].Rows[0][0].ToString()), Uri.EscapeDataString(ds.Tables[0].Rows[0][1].ToString()), ddAppServers.SelectedValue, ConfigurationSettings.AppSettings["HomeURL"]));     
			}
			catch(Exception ex)
			{
				Response.Redirect(WebUtil.CreateErrorRedirectURL(Server.UrlEncode(WebUtil.CreateExceptionBasedMessage(Constants.Errors.UNEXPECTED_ERROR, ex.ToString()))));
			}
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.bSetRefresh.Click += new System.EventHandler(this.bSetRefresh_Click);
			this.ddDatabase.SelectedIndexChanged += new System.EventHandler(this.ddDatabase_SelectedIndexChanged);
			this.ddLogLevel.SelectedIndexChanged += new System.EventHandler(this.ddLogLevel_SelectedIndexChanged);
			this.ddAppServers.SelectedIndexChanged += new System.EventHandler(this.ddAppServers_SelectedIndexChanged);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
	}
}
