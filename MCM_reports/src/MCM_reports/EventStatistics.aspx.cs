/*
 * Builds bar chart series from per-event counts and supplies the date parsing, database and
 * registry helpers the report relies on. The parallel arrays event_definitions and event_calls
 * feed getOutcomeData for their first n_types entries, and it makes one coloured series per event
 * through GetSeriesColor. OpenDatabase puts the chosen data source name, quoted by QuoteOdbcValue,
 * into the configured connection string and keeps the connection in DB. Both charts are hidden at
 * each page load.
 */
namespace MCM_reports
{
	using System;
	using System.Data;
	using System.Drawing;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	using Microsoft.Win32;
	using System.Collections;
	using System.Data.Odbc;
	using System.Configuration;
	using Reports;
	using dotnetCHARTING;

	/// <summary>
	///		Summary description for EventStatistics.
	/// </summary>
	public partial class EventStatistics : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.DropDownList TimeDropDownList;
		protected System.Web.UI.WebControls.Button btnPreviewReport;
		protected System.Web.UI.WebControls.ValidationSummary ValidationSummary1;
		protected System.Web.UI.WebControls.Label Message;
		protected dotnetCHARTING.Chart Chart;
		protected dotnetCHARTING.Chart Pie;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected AppDropDown apdAppDropDown;
		protected DateRange dtrDateRange;

		protected System.Collections.SortedList event_list;
		protected OdbcConnection DB;
		/// <summary>
		/// How many entries getOutcomeData reads from event_definitions and event_calls; both
		/// arrays need at least this many.
		/// </summary>
		protected int n_types;
		protected string[] event_definitions;
		protected int[] event_calls;

		/// <summary>
		/// Runs on every request, postbacks included, so a chart appears only if a later step of
		/// the same request makes it visible again.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
			Chart.Visible = false;
			Pie.Visible = false;
		}

		#region Web Form Designer generated code
		protected override void OnInit(EventArgs e)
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
			this.btnPreviewReport.Click += new System.EventHandler(this.btnPreviewReport_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
		/// <summary>
		/// draw bar series
		/// </summary>
		private SeriesCollection getOutcomeData()
		{
			SeriesCollection mySeriesCollection = new SeriesCollection();

			// Each event becomes its own Series with a single Element, so every bar carries its
			// own legend name and colour; with n_types of zero the collection is empty.
			for(int i=0;i<n_types;i++)
			{
				Series mySeries = new Series();
				string outcome_event = event_definitions[i];
				int count = event_calls[i];
				//This will basically add another bar in the chart
				mySeries.Elements.Add(new Element(outcome_event, count));
				mySeries.Name=outcome_event;
				mySeries.DefaultElement.Color = GetSeriesColor(i);
				mySeriesCollection.Add(mySeries);
			}
			return mySeriesCollection;

		}

		/// <summary>
		/// Cycles through four colour families on index % 4, moving one channel by 127 per step
		/// modulo 255. For example, index 0 gives (49,255,49), 1 gives (255,255,0), 2 gives
		/// (255,99,49), 3 gives (0,156,255) and 4 gives (47,255,49).
		/// </summary>
		private System.Drawing.Color GetSeriesColor(int index)
		{
			int r,g,b;
			int group_number = index % 4;
			if (group_number == 0)
			{
				r = (49 + index * 127) % 255;
				g = 255;
				b = 49;
			}
			else
				if (group_number == 1)
			{
				r = 255;
				g = 255;
				b = (index-1) * 127 % 255;
			}
			else
				if (group_number == 2)
			{
				r = 255;
				g = 99;
				b = (49 + (index-2) * 127) % 255;
			}
			else
			{
				r = (index-3) * 127 % 255;
				g = 156;
				b = 255;
			}
			return System.Drawing.Color.FromArgb(r,g,b);
		}

		/// <summary>
		/// Reads month/day/year with a four-digit year, optionally followed by hour:minute, and
		/// always sets seconds to zero. For example, "3/14/2005 10:30:00" yields 14 March 2005
		/// 10:30:00.
		/// </summary>
		private DateTime FromDateTimeString(string date_time_string)
		{
			int index = date_time_string.IndexOf("/");
			int month = Convert.ToInt32(date_time_string.Substring(0,index));
			int i = index+1;
			index = date_time_string.IndexOf("/",i);
			int day = Convert.ToInt32(date_time_string.Substring(i,index-i));
			i = index+1;
			int year = Convert.ToInt32(date_time_string.Substring(i,4));
			if(date_time_string.Length<=10)
				return new DateTime(year, month, day);

			// Skips the four year digits and the single separator after them to land on the hour.
			i += 5;

			index = date_time_string.IndexOf(":",i);
			int hour = Convert.ToInt32(date_time_string.Substring(i,index-i));
			i = index+1;
			index = date_time_string.IndexOf(":",i);
			int minutes;
			if(index>0)
				minutes = Convert.ToInt32(date_time_string.Substring(i,index-i));
			else
				minutes = Convert.ToInt32(date_time_string.Substring(i,2));
			int seconds = 0;

			return new DateTime(year, month, day, hour, minutes, seconds);
		}

		private bool OpenDatabase(string dsn)
		{
			DB = new OdbcConnection();
			// The configured ConnectionString, with the chosen name in place of metaphor_sessions30. The
			// name is quoted so it cannot add extra keys to the connection string.
			DB.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"].Replace("metaphor_sessions30", QuoteOdbcValue(dsn));

			// Any failure to open is caught and reported as false; on success the open connection
			// stays in DB for later queries.
			try
			{
				DB.Open();
			}
			catch(System.Exception e)
			{
				try
				{
					OdbcCommand cmd = new OdbcCommand("INSERT INTO event_log SET date_time=NOW(),event=?",DB);
					// The message is bound as a positional ODBC parameter, so the exception text
					// never becomes part of the SQL.
					cmd.Parameters.Add("event", OdbcType.VarChar).Value = "Error: Failed to connect to data source: "+e.Message;
					cmd.ExecuteNonQuery();
				}
				catch(System.InvalidOperationException)
				{
					// The log lies in the database that could not be opened.
				}
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns the value unchanged unless it holds a semicolon or brace or has leading or
		/// trailing spaces. Otherwise it wraps the value in braces and doubles each closing brace,
		/// so "a;b" becomes {a;b} and "x}y" becomes {x}}y}.
		/// </summary>
		private static string QuoteOdbcValue(string value)
		{
			if(value.IndexOfAny(new char[] {';', '{', '}'}) < 0 && value.Trim() == value)
				return value;
			return "{" + value.Replace("}", "}}") + "}";
		}

		private string GetApplicationHome()
		{
			// Reads the Home value from the local-machine key named for the configured MCMVersion
			// and appends a backslash; a missing key or value ends in a NullReferenceException.
			string subKey = @"Software\Metaphor Solutions\MCM" + ConfigurationSettings.AppSettings["MCMVersion"];
			using (RegistryKey mcmKey = Registry.LocalMachine.OpenSubKey(subKey))
				return mcmKey.GetValue("Home").ToString() + @"\";
		}
	}
}
