/*
 * Counts one application's finished calls per outcome in a chosen date range, charts them, and can
 * turn their summed duration into a cost. The query leaves out calls without an outcome, and the
 * finally block closes the database on every path.
 */
namespace MCM_reports
{
	using System;
	using System.Collections;
	using System.Data.Odbc;

	public partial class WebForm1
	{
		/// <summary>
		/// Counts the chosen application's finished calls by outcome within the date range, shows
		/// them as bars and a pie and, when asked, the cost of the automated minutes.
		/// </summary>
		private void btnPreviewReport_Click(object sender, System.EventArgs e)
		{
			if(!Page.IsValid)
				return;
			string app = apdAppDropDown.Value;
			double start = dtrDateRange.StartDateValue, end = dtrDateRange.EndDateValue;
			if(!OpenDatabase(app))
			{
				Message.Text = app + " application log is currently unavailable.";
				return;
			}
			outcome_list = new SortedList();
			double seconds = 0;
			try
			{
				OdbcCommand cmd = new OdbcCommand("SELECT call_outcome, COUNT(*), SUM(call_duration) FROM call_sessions WHERE call_outcome IS NOT NULL AND UNIX_TIMESTAMP(call_start_date_time) BETWEEN ? AND ? GROUP BY call_outcome", DB);
				cmd.Parameters.Add("start", OdbcType.Double).Value = start;
				cmd.Parameters.Add("end", OdbcType.Double).Value = end;
				OdbcDataReader reader = cmd.ExecuteReader();
				while(reader.Read())
				{
					outcome_list[reader[0].ToString()] = Convert.ToInt32(reader[1]);
					// SUM is NULL when every duration in the group is NULL, and such groups add
					// nothing to the seconds.
					if(!reader.IsDBNull(2))
						seconds += Convert.ToDouble(reader[2]);
				}
				reader.Close();
			}
			catch(OdbcException)
			{
				Message.Text = app + " holds no call log.";
				return;
			}
			finally
			{
				DB.Close();
			}
			if(outcome_list.Count == 0)
			{
				Message.Text = "No calls between " + dtrDateRange.StartDate + " and " + dtrDateRange.EndDate + ".";
				return;
			}
			if(chkShowCostOfAutomation.Checked)
			{
				double costPerMinute;
				// The summed seconds become minutes times the rate: 450 seconds at 0.10 per minute
				// gives 7.5 × 0.10 = "0.75". The rate is parsed in the server's culture.
				if(double.TryParse(txtCostPerMinute.Text, out costPerMinute))
					Message.Text = "Cost of automation: " + (seconds / 60 * costPerMinute).ToString("F2");
				else
					Message.Text = "The cost per minute is not a number.";
			}
			Chart.Title = Pie.Title = app + " call outcomes, " + dtrDateRange.StartDate + " - " + dtrDateRange.EndDate;
			Chart.SeriesCollection.Add(getOutcomeData());
			Pie.SeriesCollection.Add(getOutcomeData());
			Chart.Visible = Pie.Visible = true;
		}
	}
}
