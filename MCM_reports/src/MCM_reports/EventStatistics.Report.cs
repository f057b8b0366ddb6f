/*
 * Counts one application's call events per type in a chosen date range and shows the counts as a
 * bar chart and a pie. The log database is opened on each click and closed in the finally block,
 * so the early return inside the catch still releases it.
 */
namespace MCM_reports
{
	using System;
	using System.Collections;
	using System.Data.Odbc;

	public partial class EventStatistics
	{
		/// <summary>
		/// Counts the chosen application's events by type within the date range and shows them as
		/// bars and a pie.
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
			// This is a fresh list on each click. SortedList keeps the event types in key order,
			// so the arrays below come out sorted by type. A NULL event type reads as the empty
			// key.
			event_list = new SortedList();
			try
			{
				OdbcCommand cmd = new OdbcCommand("SELECT event_type, COUNT(*) FROM call_session_events WHERE UNIX_TIMESTAMP(event_date_time) BETWEEN ? AND ? GROUP BY event_type", DB);
				cmd.Parameters.Add("start", OdbcType.Double).Value = start;
				cmd.Parameters.Add("end", OdbcType.Double).Value = end;
				OdbcDataReader reader = cmd.ExecuteReader();
				while(reader.Read())
					event_list[reader[0].ToString()] = Convert.ToInt32(reader[1]);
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
			if(event_list.Count == 0)
			{
				Message.Text = "No events between " + dtrDateRange.StartDate + " and " + dtrDateRange.EndDate + ".";
				return;
			}
			// Example: 2 "error" rows and 5 "hangup" rows give event_definitions
			// {"error","hangup"} and event_calls {2,5}.
			n_types = event_list.Count;
			event_definitions = new string[n_types];
			event_calls = new int[n_types];
			for(int i=0;i<n_types;i++)
			{
				event_definitions[i] = (string)event_list.GetKey(i);
				event_calls[i] = (int)event_list.GetByIndex(i);
			}
			Chart.Title = Pie.Title = app + " event statistics, " + dtrDateRange.StartDate + " - " + dtrDateRange.EndDate;
			Chart.SeriesCollection.Add(getOutcomeData());
			Pie.SeriesCollection.Add(getOutcomeData());
			Chart.Visible = Pie.Visible = true;
		}
	}
}
