/*
 * Collects a start and end date plus a predefined-range choice and turns the dates into seconds
 * since the Unix epoch in UTC. StartDateValue and EndDateValue fill in a missing time and parse
 * the text. On a parse failure they pass the text through FilterDate, which clamps month and day
 * into range, and parse again. Both getters write the completed or corrected text back into their
 * boxes.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.SessionState;

namespace Reports
{
	/// <summary>
	///		Summary description for DateRange.
	/// </summary>
	public class DateRange : System.Web.UI.UserControl
	{
		public DateRange()
		{}

		protected System.Web.UI.WebControls.TextBox txtStartDate;
		protected System.Web.UI.WebControls.TextBox txtEndDate;

		protected System.Web.UI.WebControls.RequiredFieldValidator requiredStartDate;
		protected System.Web.UI.WebControls.RequiredFieldValidator requiredEndDate;

		protected System.Web.UI.WebControls.CustomValidator validateStartDate;
		protected System.Web.UI.WebControls.CustomValidator validateEndDate;
		protected System.Web.UI.WebControls.DropDownList ddlPredefinedRange;


		private void Page_Load(object sender, System.EventArgs e)
		{
			// Has the browser call the page's script function ddlPredefinedRange_Change with the
			// list itself whenever the choice changes.
			ddlPredefinedRange.Attributes.Add("onchange", "ddlPredefinedRange_Change(this)" );
		}

		private DateTime UTC_1970_1_1
		{
			get
			{
				// Dates are turned to UTC with their own offset before they subtract to seconds
				// since 1970-01-01 UTC. For example, with an offset of -5h, local
				// 1970-01-01 00:00 gives 18000.
				return new DateTime(1970,1,1,0,0,0,DateTimeKind.Utc);
			}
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
			this.txtEndDate.TextChanged += new System.EventHandler(this.txtEndDate_TextChanged);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
		public void Clear()
		{
			ddlPredefinedRange.SelectedValue ="";
			txtStartDate.Text = "";
			txtEndDate.Text = "";
		}

		private void txtEndDate_TextChanged(object sender, System.EventArgs e)
		{
		}

		public string StartDate
		{
			get
			{
				return txtStartDate.Text;
			}
		}
		public double StartDateValue
		{
			get
			{
				// Text of ten characters or fewer is taken as a bare date and gets midnight
				// appended; the box keeps the longer text, so a second read does not append again.
				if(txtStartDate.Text.Length<=10)
					txtStartDate.Text += " 00:00"; // if not given time
				DateTime dt=DateTime.Now;
				try
				{
					dt = DateTime.Parse(txtStartDate.Text);
				}
				catch
				{
					// A failed parse sends the text through FilterDate, and a failure of the retry
					// propagates; for example, "2/30/2005 00:00" becomes "2/28/2005 00:00".
					txtStartDate.Text = FilterDate(txtStartDate.Text);
					dt = DateTime.Parse(txtStartDate.Text);
				}
				TimeSpan t_span = dt.ToUniversalTime().Subtract(UTC_1970_1_1);
				return t_span.TotalSeconds;
			}
		}

		public string EndDate
		{
			get
			{
				return txtEndDate.Text;
			}
		}

		public double EndDateValue
		{
			get
			{
				if(txtEndDate.Text.Length<=10)
					txtEndDate.Text += " 23:59"; // if not given time
				DateTime dt=DateTime.Now;
				try
				{
					dt = DateTime.Parse(txtEndDate.Text);
				}
				catch
				{
					txtEndDate.Text = FilterDate(txtEndDate.Text);
					dt = DateTime.Parse(txtEndDate.Text);
				}
				// Midnight, as from text that already carried 00:00, moves to the last second of
				// that day, so 5/1/2005 00:00 becomes 5/1/2005 23:59:59.
				if(dt.Hour==0 && dt.Minute==0)
					dt = dt.AddDays(1).AddSeconds(-1);
				TimeSpan t_span = dt.ToUniversalTime().Subtract(UTC_1970_1_1);
				return t_span.TotalSeconds;
			}
		}

		/// <summary>
		/// Expects month/day/year with a four-digit year and keeps anything after it. Month is
		/// clamped to 1..12, and a day below 1 becomes 1 and returns at once. A day past the
		/// month's end becomes its last day, so 2/31/2004 gives 2/29/2004 because 2004 is a leap
		/// year.
		/// </summary>
		public string FilterDate(string date)
		{
			int index = date.IndexOf("/");
			string month_string = date.Substring(0,index);
			int month = Convert.ToInt32(month_string);
			if(month<1)
			{
				month = 1;
				date = date.Remove(0,index);
				date = month.ToString() + date;
			}
			if(month>12)
			{
				month = 12;
				date = date.Remove(0,index);
				date = month.ToString() + date;
			}
			int i = index+1;
			int j = date.IndexOf("/",i);
			string day_string = date.Substring(i,j-i);
			int day = Convert.ToInt32(day_string);

			if(day<1)
			{
				date = date.Remove(i,j-i);
				date = date.Insert(i,"1");
				return date;
			}

			i = j+1;
			string year_string = date.Substring(i,4);
			int year = Convert.ToInt32(year_string);
			// Uses the clamped month, so an out-of-range month is corrected before the day is
			// checked against it.
			int days_in_month = DateTime.DaysInMonth(year,month);
			if(day>days_in_month)
			{
				date = date.Remove(index+1,j-index-1);
				date = date.Insert(index+1,days_in_month.ToString());
				return date;
			}
			else
				return date;

		}
	}
}
