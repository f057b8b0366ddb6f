/*
 * Fills the detail frame of the dashboard: three charts from the PerformanceMonitor samples,
 * summary figures for the sessions table, an HTTP Refresh header that reloads
 * dashboard_detail.aspx, and an optional list of every session row. Whether the list is shown is
 * kept as a "true"/"false" string under the showDetail session key, which ShowDetail reads and the
 * link button flips. Query failures redirect to Error.aspx with the message in the query string.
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
	public class DashboardDetailHeader : UserControl
	{
		/// <summary>
		/// Pixel height passed to each chart as its maximum bar height.
		/// </summary>
		private const int CHART_HEIGHT_PX = 75;

		protected ChartControl ucCPUChart;
		protected Label lActiveSessions;
		protected Label lEarliestCallStart;
		protected Label lLatestCallStart;
		protected LinkButton lbtShowDetails;
		protected DataList dlSessions;
		protected ChartControl ucMemoryChart;
		protected ChartControl ucSessionsChart;


		private void GeneratePerformanceCharts()
		{
			object[] cpuData = PerformanceMonitor.CPUUtilization;
			int[] cpuValues = new int[cpuData.Length];
			int i;
			for(i = 0; i < cpuValues.Length; i++)
			{
				// Convert.ToInt32 rounds the float counter samples to the nearest integer, so 37.6
				// becomes 38, and halfway values go to the even neighbour.
				cpuValues[i] = Convert.ToInt32(cpuData[i]);
			}

			

			// Samples are one second apart, so with 20 samples the oldest end of the axis reads
			// "-20 s".
			string cpuXAxisMax = string.Format("-{0} s", cpuData.Length.ToString());
			// The chart range is 0 to 100; values above 100 draw a full-height bar, but the
			// tooltip keeps the real value.
			ucCPUChart.GenerateChart("CPU %", cpuValues, "100%", "0%", string.Empty, 100, 0, "0 s", cpuXAxisMax, CHART_HEIGHT_PX);
			
			object[] memData = PerformanceMonitor.MemoryUtilization;
			int[] memValues = new int[memData.Length];
			for(i = 0; i < memValues.Length; i++)
			{
				memValues[i] = Convert.ToInt32(memData[i]);
			}

			

			cpuXAxisMax = string.Format("-{0} s", memData.Length.ToString());
			ucMemoryChart.GenerateChart("Memory", memValues, "100", "0", "pages / s", 100, 0, "0 s", cpuXAxisMax, CHART_HEIGHT_PX);

			object[] sesData = PerformanceMonitor.SessionUtilization;
			int[] sesValues = new int[sesData.Length];
			for(i = 0; i < sesValues.Length; i++)
			{
				sesValues[i] = Convert.ToInt32(sesData[i]);
			}

			cpuXAxisMax = string.Format("-{0} s", sesData.Length.ToString());
			ucSessionsChart.GenerateChart("Sessions", sesValues, "100", "0", "sessions", 100, 0, "0 s", cpuXAxisMax, CHART_HEIGHT_PX);
		}

		private void GenerateHeaderStatistics()
		{
			try
			{
				// The aliases Count, Earliest and Latest let the row be read by name below; min
				// and max are NULL when the table is empty.
				string sql = string.Format("SELECT {0}, {1}, {2} FROM sessions", 
					"count(session_id) as \'Count\'", 
					"min(call_start_date_time) as \'Earliest\'",
					"max(call_start_date_time) as \'Latest\'");
				DataSet ds = OdbcHelper.ExecuteDataset(ConfigurationSettings.AppSettings["ConnectionString"], sql);
			
				if(ds.Tables.Count == 1)
				{
					if(ds.Tables[0].Rows.Count == 1)
					{
						DataRow row = ds.Tables[0].Rows[0];
						lActiveSessions.Text = row["Count"].ToString();
						
						// An empty sessions table gives a count of 0 and NULL dates, which are
						// shown as n/a.
						lEarliestCallStart.Text = row.IsNull("Earliest") ? "n/a" : row["Earliest"].ToString();
						lLatestCallStart.Text = row.IsNull("Latest") ? "n/a" : row["Latest"].ToString();
					}
					else
					{
						Response.Redirect(WebUtil.CreateErrorRedirectURL(Constants.Errors.NO_CALL_STATS));
					}
				}
				else
				{
					Response.Redirect(WebUtil.CreateErrorRedirectURL(Constants.Errors.NO_CALL_STATS));
				}
			}
			catch(Exception ex)
			{
				// Response.Redirect ends the response by throwing ThreadAbortException, so the
				// redirects inside the try land here; skipping that type keeps a normal redirect
				// from being replaced by the error page.
				if(! (ex is System.Threading.ThreadAbortException))
				{
					Response.Redirect(
						WebUtil.CreateErrorRedirectURL(
							Server.UrlEncode(
								WebUtil.CreateExceptionBasedMessage(Constants.Errors.UNEXPECTED_ERROR, 
								ex.ToString()
							)
						)
					)
				);
				}
			}
		}

		/// <summary>
		/// Convert.ToBoolean parses the stored string, so "true" in any letter case gives true; a
		/// missing entry means the list is hidden.
		/// </summary>
		private bool ShowDetail()
		{
			if(Session[Constants.Tokens.SHOW_DETAIL] != null)
			{
				return Convert.ToBoolean(Session[Constants.Tokens.SHOW_DETAIL]);
			}
			else
			{
				return false;
			}
		}

		private void BindSessionDetail()
		{
			try
			{
				string sql = "select * from sessions order by session_id";
				DataSet ds = OdbcHelper.ExecuteDataset(ConfigurationSettings.AppSettings["ConnectionString"], sql);
			
				if(ds.Tables.Count == 1)
				{
					// An empty table hides the list instead of redirecting.
					if(ds.Tables[0].Rows.Count > 0)
					{
						dlSessions.Visible = true;
						dlSessions.DataSource = ds.Tables[0];
						dlSessions.DataBind();
					}
					else
					{
						dlSessions.Visible = false;
					}
				}
				else
				{
					Response.Redirect(WebUtil.CreateErrorRedirectURL(Constants.Errors.NO_SESSIONS));
				}
			}
			catch(Exception ex)
			{
				if(! (ex is System.Threading.ThreadAbortException))
				{
					Response.Redirect(
						WebUtil.CreateErrorRedirectURL(
							Server.UrlEncode(
								WebUtil.CreateExceptionBasedMessage(Constants.Errors.UNEXPECTED_ERROR, 
								ex.ToString()
							)
						)
					)
				);
				}
			}
		}

		private void SetRefreshHeader()
		{
			// The header reads, for example, "10; URL=dashboard_detail.aspx", which makes the
			// browser reload the detail page every 10 seconds; the rate comes from the session
			// value set by DashboardHeader.
			Response.AddHeader("Refresh", string.Format("{0}; URL={1}", GetRefreshRate(), "dashboard_detail.aspx"));
		}
		
		private string GetRefreshRate()
		{
			if(Session[Constants.Tokens.REFRESH_RATE] != null)
			{
				return Session[Constants.Tokens.REFRESH_RATE].ToString();
			}
			else
			{
				return Constants.REFRESH_RATE_VALUE;
			}
		}

		private void SetLabelValue(string controlName, DataListItemEventArgs e, object displayValue)
		{
			System.Web.UI.WebControls.Label label = (System.Web.UI.WebControls.Label)e.Item.FindControl(controlName);
			// A null value leaves the label's text unchanged, while a DBNull value becomes an
			// empty string through ToString.
			if(displayValue != null)
			{
				label.Text = displayValue.ToString();
			}
		}

		private void SetLabelYesNoValue(string controlName, DataListItemEventArgs e, DataRowView view, string column)
		{
			// DBNull and any value other than 1 both show as N.
			if(view[column] is DBNull)
			{
				SetLabelValue(controlName, e, "N");
			}
			else
			{
				SetLabelValue(controlName, e, Convert.ToInt32(view[column]) == 1 ? "Y" : "N");
			}
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			// The charts, header figures and Refresh header are regenerated on every request,
			// postbacks included; the session list is bound here only on the first load, and on
			// postbacks only the click handler binds it.
			GeneratePerformanceCharts();
			
			GenerateHeaderStatistics();

			SetRefreshHeader();

			if(! IsPostBack)
			{
				if(ShowDetail())
				{
					BindSessionDetail();
					lbtShowDetails.Text = "Hide Details";
				}
				else
				{
					dlSessions.Visible = false;
					lbtShowDetails.Text = "Show Details";
				}
			}
		}

		private void lbtShowDetails_Click(object sender, System.EventArgs e)
		{
			if(ShowDetail())
			{
				Session[Constants.Tokens.SHOW_DETAIL] = "false";
				lbtShowDetails.Text = "Show Details";
				dlSessions.Visible = false;
			}
			else
			{
				Session[Constants.Tokens.SHOW_DETAIL] = "true";
				lbtShowDetails.Text = "Hide Details";
				BindSessionDetail();
			}
		}

		private void dlSessions_ItemDataBound(object sender, System.Web.UI.WebControls.DataListItemEventArgs e)
		{
			try
			{
				if(e.Item.ItemType == ListItemType.AlternatingItem || e.Item.ItemType == ListItemType.Item)
				{
					DataRowView view = (DataRowView)e.Item.DataItem;
					
					this.SetLabelValue("lApplication", e, view["application"]);
					this.SetLabelValue("lInterface", e, view["interface_type"]);
					this.SetLabelValue("lCallStart", e, view["call_start_date_time"]);
					this.SetLabelValue("lPrompt", e, view["script_output"]);
					this.SetLabelYesNoValue("lRecoOn", e, view, "is_recognition_on");
					this.SetLabelValue("lEventType", e, view["event_type"]);
					this.SetLabelValue("lSessionId", e, view["session_id"]);
					this.SetLabelValue("lTurn", e, view["turn_number"]);
					this.SetLabelValue("lTurnEnd", e, view["turn_end_date_time"]);
					this.SetLabelValue("lUserInput", e, view["user_input"]);
					// The confidence and match labels are left as the template has them unless
					// is_recognition_on is exactly 1.
					if(view == null || view["is_recognition_on"] is DBNull || Convert.ToInt32(view["is_recognition_on"]) != 1)
					{
						this.SetLabelValue("lRecoConf", e, null);
						this.SetLabelValue("lMatched", e, null);
					}
					else
					{
						this.SetLabelValue("lRecoConf", e, view["recognition_confidence"]);
						this.SetLabelYesNoValue("lMatched", e, view, "recognition_matched");
					}
					this.SetLabelValue("lEventValue", e, view["event_value"]);
				}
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
			this.lbtShowDetails.Click += new System.EventHandler(this.lbtShowDetails_Click);
			this.dlSessions.ItemDataBound += new DataListItemEventHandler(this.dlSessions_ItemDataBound);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

	}
}
