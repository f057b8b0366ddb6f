/*
 * The Log class writes an IVR call's records into logging tables through mInterface.mDB, and it
 * appends text to the script response. AddSessionTurn inserts one row for each recognition turn,
 * and AddSessionEvent inserts one row for each event. SessionAnalysis closes a session: it
 * refreshes the duration, updates or deletes the call_sessions row, and rolls per-outcome counts
 * into call_statistics. LogInternalError ties these together by setting outcome and event fields,
 * building error output, logging two events and running the analysis. All state lives on the
 * Interface given to the constructor, so callers must set fields such as the session id, turn and
 * event type before calling.
 */
using System;
using System.Text;
using System.Data;

namespace com.alrerel.mcm.BRANELOR
{
	/// <summary>
	/// <para>
	/// This is a database logging class. It is used to log IVR session events and turns. It records application execution to aid in debugging. Plus
	/// it performs statistical analysis on the IVR sessions and turns.</para>
	/// </summary>
	public class Log 
	{
		/// <summary>
		/// The script interface.
		/// </summary>
		protected Interface mInterface;
		/// <summary>
		/// Initializes a new instance of the <see cref="Log"/> class.
		/// </summary>
		/// <param name="cInterface">The interface of the call.</param>
		public Log(Interface cInterface)
		{
			mInterface = cInterface;
		}
		/// <summary>
		/// Adds a text string the execution log.
		/// </summary>
		/// <param name="text">Text.</param>
		public void AddTextToLog(string text)
		{
			// Double quotes become single quotes, and pieces are joined with one space. A null or
			// empty response is replaced instead of prefixed, so "a" followed by say "hi" gives a
			// say 'hi'.
			text = text.Replace("\"","'");
			
			if (mInterface.mScriptTextResponse == null || mInterface.mScriptTextResponse.Length == 0)
				mInterface.mScriptTextResponse = text;
			else
				mInterface.mScriptTextResponse += " " + text;
		}
		/// <summary>
		/// Performs an iterative update on total calls, total call duration and average call duration.
		/// </summary>
		public void SessionAnalysis()
		{
			// The counters start at zero, so when call_statistics has no row the statistics are
			// built from this call alone.
			int nTotalCalls=0,nTotalCallDuration=0,nCompletedCalls=0;
			int nCallerHungUpCalls=0,nAppAbortTransferredCalls=0;
			int nCallerAbortTransferredCalls=0,nCallerDialogTransferredCalls=0;
			int nCallerStoppedTalkingCalls=0,nInternalErrorCalls=0;
			string startDateTime,sql;
			
			// This must run first because it sets mCallStartDateTime and mCallDuration, which are
			// used below. If no start time is found, those fields keep whatever values they
			// already held.
			SessionDuration();

			sql = "SELECT application_start_date_time,total_calls, total_call_duration,  completed_calls, caller_hung_up_calls, application_abort_transferred_calls, caller_abort_transferred_calls, caller_dialog_transferred_calls,caller_stopped_talking_calls,internal_error_calls FROM call_statistics";
			DataRow[] rows = mInterface.mDB.LogExecuteSQL(sql);
			
			// The "u" format ends in a Z. Removing the last character leaves a yyyy-MM-dd HH:mm:ss
			// text built from local time.
			string endDateTime = DateTime.Now.ToString("u");
			endDateTime = endDateTime.Remove(endDateTime.Length -1, 1);
			
			// An empty table gets a row holding only the start and end times. The "s" format with
			// T replaced by a space gives the same shape as endDateTime, and the UPDATE at the end
			// fills in the counters.
			if (rows == null || rows.Length == 0)
			{
				startDateTime = mInterface.mCallStartDateTime.ToString("s");
				startDateTime = startDateTime.Replace("T"," ");
				sql = "INSERT INTO call_statistics(application_start_date_time,application_end_date_time) VALUES ( '" + startDateTime + "','" + endDateTime + "')";
				mInterface.mDB.LogExecuteNonQuery(sql);
			}
			else
			{
				// If several rows come back, the last row's values are the ones kept.
				foreach (DataRow row in rows)
				{
					startDateTime = row["application_start_date_time"].ToString();
					nTotalCalls = Convert.ToInt32(row["total_calls"].ToString());
					nTotalCallDuration = Convert.ToInt32(row["total_call_duration"].ToString());
					nCompletedCalls = Convert.ToInt32(row["completed_calls"].ToString());
					nCallerHungUpCalls = Convert.ToInt32(row["caller_hung_up_calls"].ToString());
					nAppAbortTransferredCalls = Convert.ToInt32(row["application_abort_transferred_calls"].ToString());
					nCallerAbortTransferredCalls = Convert.ToInt32(row["caller_abort_transferred_calls"].ToString());
					nCallerDialogTransferredCalls = Convert.ToInt32(row["caller_dialog_transferred_calls"].ToString());
					nCallerStoppedTalkingCalls = Convert.ToInt32(row["caller_stopped_talking_calls"].ToString());
					nInternalErrorCalls = Convert.ToInt32(row["internal_error_calls"].ToString());
				}
			}

			// This call is counted before averaging, so nTotalCalls is at least 1. For example,
			// 124 seconds over 3 calls gives 41.33 + 0.5 = 41.83, which Convert.ToInt32 rounds to
			// 42.
			nTotalCalls++;
			nTotalCallDuration += (int)mInterface.mCallDuration.TotalSeconds;
			int nAverageCallDuration = Convert.ToInt32(Convert.ToDouble(nTotalCallDuration)/Convert.ToDouble(nTotalCalls) + 0.5);

			// An empty outcome defaults to "completed", and that value is both written to
			// call_sessions and counted below.
			if (mInterface.mCallOutcome == null || mInterface.mCallOutcome.Length == 0)
				mInterface.mCallOutcome = "completed";
			
			// The "application_level" log type removes the session row. Any other type records the
			// duration, outcome and last turn number.
			if (mInterface.mCallLogType == "application_level")
				// Throws out application error calls
				sql = "DELETE FROM call_sessions WHERE session_id ='" + EscapeSql(mInterface.mSessionID) + "'";
			else
				// Updates session duration and outcome
				sql = "UPDATE call_sessions SET call_duration = " + 
						((int)mInterface.mCallDuration.TotalSeconds).ToString() + 
						", call_outcome ='" + EscapeSql(mInterface.mCallOutcome) + 
						"', last_turn_number = " + 
						mInterface.mSessionTurn.ToString() + 
						" WHERE session_id ='" + EscapeSql(mInterface.mSessionID) + "'";
				
			mInterface.mDB.LogExecuteNonQuery(sql);
			
			// Matching is exact and case-sensitive. An outcome outside the seven listed throws
			// after call_sessions has already changed but before call_statistics is updated.
			if (mInterface.mCallOutcome == "completed")
				nCompletedCalls++;
			else if (mInterface.mCallOutcome == "caller hung up")
				nCallerHungUpCalls++;
			else if (mInterface.mCallOutcome == "application abort transferred")
				nAppAbortTransferredCalls++;
			else if (mInterface.mCallOutcome == "caller abort transferred")
				nCallerAbortTransferredCalls++;
			else if (mInterface.mCallOutcome == "caller dialog transferred")
				nCallerDialogTransferredCalls++;
			else if (mInterface.mCallOutcome == "caller stopped talking")
				nCallerStoppedTalkingCalls++;
			else if (mInterface.mCallOutcome == "internal error")
				nInternalErrorCalls++;
			else
				throw new Exception("Error: in SessionAnalysis: " + mInterface.mCallOutcome + " outcome is not supported.");
			
			double dCompletedPercent,dCallerHungUpPercent,dAppAbortTransferredPercent;
			double dCallerAbortTransferredPercent,dCallerDialogTransferredPercent;
			double dCallerStoppedTalkingPercent, dInternalErrorPercent;
			
			// Each percentage is a share of all calls, including this one. For example, 3
			// completed out of 4 total gives 75.
			dCompletedPercent = Convert.ToDouble(nCompletedCalls)/Convert.ToDouble(nTotalCalls)*100;
			dCallerHungUpPercent = Convert.ToDouble(nCallerHungUpCalls)/Convert.ToDouble(nTotalCalls)*100;
			dAppAbortTransferredPercent = Convert.ToDouble(nAppAbortTransferredCalls)/Convert.ToDouble(nTotalCalls)*100;
			
			dCallerAbortTransferredPercent = Convert.ToDouble(nCallerAbortTransferredCalls)/Convert.ToDouble(nTotalCalls)*100;
			
			dCallerDialogTransferredPercent = Convert.ToDouble(nCallerDialogTransferredCalls)/Convert.ToDouble(nTotalCalls)*100;
			
			dCallerStoppedTalkingPercent =  Convert.ToDouble(nCallerStoppedTalkingCalls)/Convert.ToDouble(nTotalCalls)*100;
			dInternalErrorPercent = Convert.ToDouble(nInternalErrorCalls)/Convert.ToDouble(nTotalCalls)*100;
			
			// The placeholders are filled in order by the 18 arguments passed below. With no WHERE
			// clause, every row in call_statistics receives these values.
			sql = "UPDATE call_statistics SET application_end_date_time = ?,"
				+ "total_calls=?,"
				+ "total_call_duration=?,"
				+ "average_call_duration=?,"
				+ "completed_calls=?,"
				+ "caller_hung_up_calls=?,"
				+ "application_abort_transferred_calls=?,"
				+ "caller_abort_transferred_calls=?,"
				+ "caller_dialog_transferred_calls=?,"
				+ "caller_stopped_talking_calls=?,"
				+ "internal_error_calls=?,"
				+ "completed_percent=?,"
				+ "caller_hung_up_percent=?,"
				+ "application_abort_transferred_percent=?,"
				+ "caller_abort_transferred_percent=?,"
				+ "caller_dialog_transferred_percent=?,"
				+ "caller_stopped_talking_percent=?,"
				+ "internal_error_percent=?";
						
			mInterface.mDB.LogExecuteNonQuery(sql, endDateTime, nTotalCalls, nTotalCallDuration, nAverageCallDuration, nCompletedCalls,
				nCallerHungUpCalls, nAppAbortTransferredCalls, nCallerAbortTransferredCalls, nCallerDialogTransferredCalls,
				nCallerStoppedTalkingCalls, nInternalErrorCalls, dCompletedPercent, dCallerHungUpPercent, dAppAbortTransferredPercent,
				dCallerAbortTransferredPercent, dCallerDialogTransferredPercent, dCallerStoppedTalkingPercent, dInternalErrorPercent);
			
		}
		/// <summary>
		/// This method is used to log a complete speech recognition turn taken by the caller.
		/// </summary>
		public void AddSessionTurn()
		{
			// The values are appended in the same order as this column list. The session id is
			// escaped, and its closing quote is added here.
			StringBuilder insert = new StringBuilder("INSERT INTO call_session_turns(session_id,turn_number,turn_start_date_time,turn_duration,dialog_name,script_output,is_recognition_on,recognition_matched,n_best,user_input0,recognition_confidence0,user_input1,recognition_confidence1,user_input2,recognition_confidence2,user_input3,recognition_confidence3,user_input4,recognition_confidence4,n_no_voice_inputs,n_no_grammar_matches,no_user_input,no_recognition) VALUES ( '" +
			                                EscapeSql(mInterface.mSessionID) + "'");
			
			insert.Append("," + mInterface.mSessionTurn.ToString());
			
			string currentDateTime = DateTime.Now.ToString("u");
			currentDateTime = currentDateTime.Remove(currentDateTime.Length -1, 1);
			insert.Append(",'" + currentDateTime + "'");
			
			// The turn duration is measured from mTurnStartDateTime and truncated to whole
			// seconds.
			TimeSpan turnDuration = DateTime.Now - mInterface.mTurnStartDateTime;
			insert.Append("," + ((int)turnDuration.TotalSeconds).ToString());
			
			string sDialogName = mInterface.mCurrentDialogName.Replace("'","''");
			insert.Append(",'" + sDialogName + "'");
			
			string sPreviousScriptTextResponse = mInterface.mPreviousScriptTextResponse.Replace("'","''");
			insert.Append(",'" + sPreviousScriptTextResponse + "'");

			// These fill is_recognition_on and recognition_matched. When recognition is off, both
			// are 0.
			if (mInterface.mRecognitionExists)
			{
				insert.Append(",1");
				if (mInterface.mRecognitionMatched)
					insert.Append(",1");
				else
					insert.Append(",0");
			}
			else
				insert.Append(",0,0");
			
			insert.Append("," + mInterface.mNBest.ToString());
			// The confidences go in as parameters, so no culture's decimal comma reaches the SQL
			System.Collections.ArrayList confidences = new System.Collections.ArrayList();

			// Each input fills one user_input and recognition_confidence pair, and each confidence
			// becomes a "?" added in order to the confidences list. With mNBest of 1, only the
			// first input and mTopRecognitionConfidence are used. With a larger value, every entry
			// of mUserInput is paired with the confidence at the same index.
			if (mInterface.mUserInput.Length > 0)
			{
				if (mInterface.mNBest == 1)
				{
					string sUserInput = mInterface.mUserInput[0];
 					sUserInput = sUserInput.Replace("'","''");
					insert.Append(",'" + sUserInput + "'");
					insert.Append(",?");
					confidences.Add(mInterface.mTopRecognitionConfidence);
				}
				else if (mInterface.mNBest > 1)
				{
					int n = 0;
					foreach (string userInput in mInterface.mUserInput)
					{
						string sUserInput = userInput.Replace("'","''");
						insert.Append(",'" + sUserInput + "'");
						insert.Append(",?");
						confidences.Add(mInterface.mRecognitionConfidence[n++]);
					}
				}
			}
			// This pads the rest of the five pairs with empty text and zero. For example, mNBest
			// of 2 appends three pairs, filling user_input2 through user_input4.
			for(int i = mInterface.mNBest; i < 5; i++)
				insert.Append(",'',0");
			
			insert.Append("," + mInterface.mNNoVoiceInputs.ToString());
			insert.Append("," + mInterface.mNNoGrammarMatches.ToString());

			// These flags fill no_user_input and no_recognition, and each becomes 1 once its
			// counter reaches the matching limit on the interface.
			if (mInterface.mNNoVoiceInputs >= mInterface.MAX_NO_VOICE_INPUTS)
				insert.Append(",1");
			else
				insert.Append(",0");
			if (mInterface.mNNoGrammarMatches >= mInterface.MAX_NO_GRAMMAR_MATCHES)
				insert.Append(",1)");
			else
				insert.Append(",0)");
			
			// The collected confidences are passed as parameter values, matched to the "?" marks
			// in the order they were added.
			mInterface.mDB.LogExecuteNonQuery(insert.ToString(), confidences.ToArray());
		}
		/// <summary>
		/// This method is used to log session events.
		/// </summary>
		public void AddSessionEvent()
		{
			StringBuilder insert;
			
			// The event_value column is listed only when a value is present, which keeps the
			// column list in step with the values appended further down.
			if (mInterface.mEventValue == null || mInterface.mEventValue.Length == 0)
				 insert = new StringBuilder("INSERT INTO call_session_events (session_id, turn_number,  application, previous_dialog, event_date_time, event_type) VALUES ('");
			else
				 insert = new StringBuilder("INSERT INTO call_session_events (session_id, turn_number,  application, previous_dialog, event_date_time, event_type, event_value) VALUES ('");
			
			insert.Append(EscapeSql(mInterface.mSessionID) + "'");
			
			insert.Append("," + mInterface.mSessionTurn.ToString());

			insert.Append(",'" + EscapeSql(mInterface.mCurrentApplicationName) + "'");

			// previous_dialog comes from the current dialog's name, or is an empty string when
			// there is no dialog.
			if (mInterface.mDialog != null)
				insert.Append(",'" + EscapeSql(mInterface.mDialog.Name) + "'");
			else
				insert.Append(",''");
			
			string currentDateTime = DateTime.Now.ToString("u");
			currentDateTime = currentDateTime.Remove(currentDateTime.Length -1, 1);
			insert.Append(",'" + currentDateTime + "'");
			
			string eventType = mInterface.mEventType.Replace("'","''");
			insert.Append(",'" + eventType + "'");
			
			if (mInterface.mEventValue != null && mInterface.mEventValue.Length > 0)
			{
				string eventValue = mInterface.mEventValue.Replace("'","''");
				insert.Append(",'" + eventValue + "'");
			}
			     	
			insert.Append(")");
			
			mInterface.mDB.LogExecuteNonQuery(insert.ToString());
		}
		
		/// <summary>
		/// Session duration.
		/// </summary>
		private void SessionDuration()
		{
			// This looks up the stored start time. A missing or empty result returns early,
			// leaving the duration fields unchanged.
			string sql = "SELECT call_start_date_time FROM call_sessions WHERE session_id ='" + EscapeSql(mInterface.mSessionID) + "'";
			string startDateTime = mInterface.mDB.LogExecuteScalar(sql);
			
			if (startDateTime == null || startDateTime.Length == 0)
				return;
			
			// DateTime.Parse reads the stored text using the current culture.
			mInterface.mCallStartDateTime = DateTime.Parse(startDateTime);
			mInterface.mCallDuration = DateTime.Now - mInterface.mCallStartDateTime;

			sql = "UPDATE call_sessions SET call_duration=" + ((int)mInterface.mCallDuration.TotalSeconds).ToString() + " WHERE session_id ='" + EscapeSql(mInterface.mSessionID) + "'";
			mInterface.mDB.LogExecuteNonQuery(sql);
		}
		/// <summary>
		/// Doubles single quotes so a value can be placed inside a SQL string literal.
		/// </summary>
		/// <param name="value">Value.</param>
		private static string EscapeSql(string value)
		{
			// Null passes through unchanged, and any other value has each single quote doubled.
			return value == null ? null : value.Replace("'","''");
		}
		/// <summary>
		/// Logs an internal error.
		/// </summary>
		/// <param name="error">Error.</param>
		public void LogInternalError(string error)
		{
			// The outcome is set first so SessionAnalysis counts this call as an internal error.
			// The event fields make the first AddSessionEvent below log a "call outcome" event.
			mInterface.mCallOutcome = "internal error";
			mInterface.mDialogDone = true;
			mInterface.mEventType = "call outcome";
			mInterface.mEventValue = "internal error";
			mInterface.mRecognitionExists = false;
			
			// The speech interface type is chosen by prefix, since IndexOf returning 0 means the
			// text starts with "vxml" or "salt". The error goes to that generator, which produces
			// the output. Any other type gets a standalone XML document with a single error
			// element.
			if (mInterface.mSpeechInterfaceType.IndexOf("vxml") == 0)
			{			
				mInterface.mVxml.mSayFromInputException = error;
				mInterface.mOutput = mInterface.mVxml.SetOutput();
 			}
 			else if (mInterface.mSpeechInterfaceType.IndexOf("salt") == 0)
 			{			
				mInterface.mMSS.mSayFromInputException = error;
				mInterface.mOutput = mInterface.mMSS.SetOutput();
 			}
			else
 			{
		
	       		System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
				System.Xml.XmlNode error_node = doc.CreateNode(System.Xml.XmlNodeType.Element,"error","");
				error_node.InnerText = error;
				doc.AppendChild(error_node);
	       	
		       	// A StringWriter reports UTF-16, so the XML declaration that doc.Save writes names
		       	// utf-16.
		       	System.IO.StringWriter sw = new System.IO.StringWriter();
					doc.Save(sw);
			        mInterface.mOutput = sw.ToString();

			        // MSXML parser requires this
			        mInterface.mOutput = mInterface.mOutput.Replace("utf-16","utf-8");
					sw.Close();
 			}
				
			// Logging runs only when there is a session id. It records the outcome event, then a
			// second event carrying the error text, then updates the statistics.
			if (mInterface.mSessionID != null)
			{
				AddSessionEvent();
				mInterface.mEventType = "internal error";
				mInterface.mEventValue = error;
				AddSessionEvent();
				SessionAnalysis();
			}
			
			// The speech interface log is saved whether or not a session id was present.
			mInterface.SaveSpeechInterfaceLog();		
		}
	}
}
