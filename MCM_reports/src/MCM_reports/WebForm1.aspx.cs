/*
 * Charts outcome counts held in outcome_list, giving each outcome its own coloured bar series
 * whose colour depends on its position in the sorted list. Helpers parse month/day/year strings
 * and open an ODBC connection whose data source name is quoted into the configured connection
 * string. A further helper reads the application home folder from the registry. Both charts start
 * hidden at each page load, postbacks included.
 */
namespace MCM_reports
{
	using System;
	using System.Data;
	using System.Drawing;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using dotnetCHARTING;
	using Microsoft.Win32;
	using System.Collections;
	using System.Configuration;
	using Reports;
	using System.Data.Odbc;


	/// <summary>
	///		Summary description for WebForm1.
	/// </summary>
	public partial class WebForm1 : System.Web.UI.Page
	{
		protected System.Data.Odbc.OdbcConnection DB;
		protected System.Web.UI.WebControls.CheckBox chkShowCostOfAutomation;
		protected System.Web.UI.WebControls.TextBox txtCostPerMinute;
		protected System.Web.UI.WebControls.CustomValidator validateCostPerMinute;
		protected System.Web.UI.WebControls.Button btnPreviewReport;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected AppDropDown apdAppDropDown;
		protected DateRange dtrDateRange;
		protected System.Web.UI.WebControls.DropDownList TimeDropDownList;
		protected System.Web.UI.WebControls.ValidationSummary ValidationSummary1;
		protected System.Web.UI.WebControls.Label Message;
		protected dotnetCHARTING.Chart Chart;
		protected dotnetCHARTING.Chart Pie;
		/// <summary>
		/// Maps outcome name to its count; the SortedList keeps keys sorted, which fixes both the
		/// bar order and the colour each bar gets.
		/// </summary>
		protected System.Collections.SortedList outcome_list;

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

			// One Series per entry, each holding a single Element, so every outcome has its own
			// legend name and colour.
			for(int i=0;i<outcome_list.Count;i++)
			{
				Series mySeries = new Series();
				string outcome_event = outcome_list.GetKey(i).ToString();
				// The count goes through its text form, so any value whose text is an integer
				// works; other text throws FormatException.
				int count = Convert.ToInt32(outcome_list.GetByIndex(i).ToString());
				//This will basically add another bar in the chart
				mySeries.Elements.Add(new Element(outcome_event, count));
				mySeries.Name=outcome_event;
				// The colour comes from i % 4, with one channel stepping by 127 modulo 255. For
				// example, i = 5 falls in the second family with b = 4*127 % 255 = 253, giving
				// (255,255,253), and i = 6 gives (255,99,47).
				int r,g,b;
				int group_number = i % 4;
				if (group_number == 0)
				{
					r = (49 + i * 127) % 255;
					g = 255;
					b = 49;
				}
				else
					if (group_number == 1)
				{
					r = 255;
					g = 255;
					b = (i-1)*127 % 255;
				}
				else
					if (group_number == 2)
				{
					r = 255;
					g = 99;
					b = (49 + (i-2) * 127) % 255;
				}
				else
				{
					r = (i-3)*127 % 255;
					g = 156;
					b = 255;
				}
				mySeries.DefaultElement.Color = System.Drawing.Color.FromArgb(r,g,b);
				mySeriesCollection.Add(mySeries);
			}
			return mySeriesCollection;

		}

		/// <summary>
		/// For "12/1/2004 9:05" the date part gives 1 December 2004. Since there is no second
		/// colon, the minutes come from the two characters after the first colon, giving 9:05:00.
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
			// Ten characters or fewer means no time part, so the result is midnight.
			if(date_time_string.Length<=10)
				return new DateTime(year, month, day);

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

		/// <summary>
		/// Any exception from Open makes the method return false after the logging attempt; on
		/// success the connection stays open in DB.
		/// </summary>
		private bool OpenDatabase(string dsn)
		{
			DB = new OdbcConnection();
			string connection_string = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
			DB.ConnectionString = connection_string.Replace("metaphor_sessions30", QuoteOdbcValue(dsn));

			try
			{
				DB.Open();
			}
			catch(System.Exception e)
			{
				try
				{
					// The '?' is a positional ODBC placeholder, so the exception message is bound
					// as data rather than placed in the SQL text.
					OdbcCommand cmd = new OdbcCommand("INSERT INTO event_log SET date_time=NOW(),event=?",DB);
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
		/// Braces let a value carry semicolons or edge spaces without ending its key. For example,
		/// " x" becomes { x} and "a}b" becomes {a}}b}.
		/// </summary>
		private static string QuoteOdbcValue(string value)
		{
			if(value.IndexOfAny(new char[] {';', '{', '}'}) < 0 && value.Trim() == value)
				return value;
			return "{" + value.Replace("}", "}}") + "}";
		}

		private string GetApplicationHome()
		{
			// The returned path always ends in a backslash; when the key or its Home value is
			// absent the call throws NullReferenceException.
			string subKey = @"Software\Metaphor Solutions\MCM" + ConfigurationSettings.AppSettings["MCMVersion"];
			using (RegistryKey mcmKey = Registry.LocalMachine.OpenSubKey(subKey))
				return mcmKey.GetValue("Home").ToString() + @"\";
		}
	}
}
