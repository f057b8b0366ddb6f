/*
 * Lets a user have the system phone them to record new prompt audio for a dialog text part or a
 * business variable. Page_Load keeps the target in view state. The Call me click streams progress
 * unbuffered, posts the phone number to a configured service, then polls a status table every ten
 * seconds until it sees success, error or the timeout. On success the recording is moved into the
 * temp wav folder, named on the session's dialog or variable, and the opener's detail frame is
 * resubmitted.
 */
#region Using Directives
	using System;
	using System.ComponentModel;
	using System.Configuration;
	using System.Data;
	using System.IO;
	using System.Net;
	using System.Text;
	using System.Threading;
	using System.Web;
	using System.Web.SessionState;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	using Microsoft.Win32;

	using Alrerel.Common;
	using MCM_application_editor.Classes;

#endregion

namespace MCM_application_editor.Pages {
	/// <summary>
	/// Summary description for RecordPrompt.
	/// </summary>
	/// 
	public class RecordPrompt : System.Web.UI.Page {
		protected System.Web.UI.WebControls.TextBox tbPhone;
		protected System.Web.UI.WebControls.RegularExpressionValidator revPhone;
		protected System.Web.UI.WebControls.Panel pPlaceCall;
		protected System.Web.UI.WebControls.Panel pInProgress;
		protected System.Web.UI.WebControls.Button bCallMe;

		private void Page_Load(object sender, System.EventArgs e) {
			if(!IsPostBack) {
				// The Request indexer searches the query string, form, cookies and server
				// variables, unlike the QueryString reads below.
				string elementType = Request["ElementType"];
				// These values are kept in view state because ProcessSavedFile reads them from
				// there during the Call me postback.
				ViewState.Add("ElementType", elementType);

				// Convert.ToInt32 of a missing value gives 0. Only dialogs need a prompt type and
				// a text part.
				if(Convert.ToInt32(elementType) == (int)ElementType.Dialog) {
				string promptType = Request.QueryString["PromptType"];
				ViewState.Add("PromptType", promptType);

				string textPartId = Request.QueryString["TextPartId"];
				ViewState.Add("TextPartId", textPartId);
				}
			}
		}

		#region Call-in Client Page Related Code Routines
		/// <summary>
		/// Each message is sent as a script call to SetProgressText, JavaScript-encoded so that
		/// quotes cannot end the string. Then 300 spaces of padding are written and the output is
		/// flushed at once. If the client has disconnected, Response.End stops the request, which
		/// also ends the polling loop.
		/// </summary>
		private void UpdateClient(string message) {
			if(Response.IsClientConnected) {
				Response.Write("<script language=\"javascript\">SetProgressText(\"" + HttpUtility.JavaScriptStringEncode(message) + "\");</script>");
				Response.Write(new string(' ', 300));

				Response.Flush();
			}
			else {
				Response.End();
			}
		}

		/// <summary>
		/// With includeClose, a close button's HTML is appended after two line breaks.
		/// </summary>
		private void UpdateClient(string message, bool includeClose) {
			if(includeClose) {
				UpdateClient(string.Format("{0}<br/><br/>{1}", message, "<input type='button' name='close' value='close' onclick='window.close();'>"));
			}
			else {
				UpdateClient(message);
			}
		}

		private byte[] GetPhoneRecordingPostData() {
			// The phone text is URL-encoded, and the gateway setting is inserted as it is.
			// ASCIIEncoding turns any non-ASCII character into '?'.
			string postData = string.Format("phone={0}&voice_gateway={1}", HttpUtility.UrlEncode(tbPhone.Text), ConfigurationSettings.AppSettings["PhoneRecordingGateway"]);
			ASCIIEncoding encoding = new ASCIIEncoding();

			return encoding.GetBytes(postData);
		}
		#endregion

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e) {
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {    
			this.bCallMe.Click += new System.EventHandler(this.bCallMe_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void bCallMe_Click(object sender, System.EventArgs e) {
			pInProgress.Visible = true;
			pPlaceCall.Visible = false;

			// With buffering off, rendering the page first sends the in-progress panel before the
			// slow request and polling start. Later UpdateClient writes are appended after it.
			Response.Buffer = false;
			Response.BufferOutput = false;

			RenderControl(this.CreateHtmlTextWriter(Response.Output));			
			UpdateClient("Sending request for phone call.");

			WebRequest request = WebRequest.Create(ConfigurationSettings.AppSettings["PhoneRecordingURI"]);
			request.Method = "POST";

			byte[] postData = GetPhoneRecordingPostData();
			request.ContentType = "application/x-www-form-urlencoded";
			// This length must equal the bytes written to the request stream.
			request.ContentLength = postData.Length;

			Stream dataStream = request.GetRequestStream();
			
			dataStream.Write(postData, 0, postData.Length);
			dataStream.Close();

			HttpWebResponse webResponse = null;
			try {
				webResponse = (HttpWebResponse)request.GetResponse();
			}
			catch(Exception ex) {
				(ex as WebException)?.Response?.Close();
				// Response.End aborts the request thread, so the status check below never runs
				// with a null webResponse.
				UpdateClient(string.Format("An unexpected error was encountered initiating the phone call: <br/><br/>{0}", ex.Message), true);
				Response.End();
			}

			// Any status other than 200, such as 202 Accepted, is reported as a failure.
			if(webResponse.StatusCode != HttpStatusCode.OK) {
				UpdateClient(string.Format("An error was encountered sending the request.  An invalid HTTP Status Code was returned.  The code was {0}:{1}", webResponse.StatusCode.ToString(), webResponse.StatusDescription), true);
				webResponse.Close();
				Response.End();
			}
			webResponse.Close();

			UpdateClient("You should be receiving a phone call to record the new prompt shortly.");
			// Polling uses the digits only, so "(01) 234-56" becomes "0123456", to match
			// phone_number in the status table.
			string phoneNumber = GetPhoneNumber();

			// The timeout setting is in minutes. For example, "5" gives about 30 checks at ten
			// seconds each.
			DateTime callTimeoutTime = DateTime.Now.AddMinutes(Convert.ToDouble(ConfigurationSettings.AppSettings["PhoneRecordingTimeout"]));
			while(DateTime.Now.CompareTo(callTimeoutTime) <= 0) {
				// Sleeping first means the first check happens ten seconds after the request is
				// sent.
				Thread.Sleep(10000);

				string status = string.Empty;
				switch(GetCurrentCallStatus(phoneNumber, out status)) {
					case CallStatusType.NotInitiated:
						UpdateClient("The system has not placed your call yet.");
						break;
					case CallStatusType.Initiated: 
						UpdateClient("The phone number has been dialed.");
						break;
					// NotInitiated, Initiated and Unknown only report their state and keep
					// polling.
					case CallStatusType.Unknown:
						UpdateClient("The system returned an unknown status.  Please call technical support.");					
						break;
					case CallStatusType.Error:
						UpdateClient(string.Format("The system encountered the following unexpected error: <br/><br/>{0}", status), true);
						// Response.End aborts the thread, so the break after it is not reached.
						Response.End();
						break;
					case CallStatusType.Success:
						// On success the status text holds the full path of the saved recording.
						ProcessSavedFile(status);
						UpdateClient("The phone recording has been saved.", true);
						Response.End();
						break;
				}				
			}

			// This is reached only when the timeout passes without a success or error status.
			UpdateClient("The timeout for placing the call expired.  Please try again.", true);
			Response.End();
		}

		private void ProcessSavedFile(string filePath) {
			// GetApplicationHome ends with a backslash, so the folder setting is appended
			// directly. The file name is the text after the last backslash: "C:\rec\a.wav" gives
			// "a.wav".
			string targetBase = GetApplicationHome() + ConfigurationSettings.AppSettings["EditorTempWavFolder"];
			string targetFile = filePath.Substring(filePath.LastIndexOf("\\") + 1);

			string target = string.Format("{0}\\{1}", targetBase, targetFile);

			// File.Move throws when the target already exists, so an older copy is deleted first.
			if(File.Exists(target))
				File.Delete(target);

			File.Move(filePath, target);

			ElementType elementType = (ElementType)Convert.ToInt32(ViewState["ElementType"]);

			if(elementType == ElementType.Dialog) {
				MCMDialog mcmDialog = (MCMDialog)Session["SelectedDialog"];
				string promptType = (string)ViewState["PromptType"];
				// TextPartId counts from 1 while SayTextParts is indexed from 0, so TextPartId=1
				// gives index 0.
				int textPartId = Convert.ToInt32(ViewState["TextPartId"]) - 1;

				// "main" selects Prompts[0]; any other prompt type selects Prompts[1].
				if(promptType.Equals("main"))
					((TextPart)mcmDialog.Prompts[0].SayTextParts[textPartId]).TempWavFile = targetFile;
				else
					((TextPart)mcmDialog.Prompts[1].SayTextParts[textPartId]).TempWavFile = targetFile;
			}
			else if(elementType == ElementType.BusinessVariable) {
				MCMBusinessVariable mcmVariable = (MCMBusinessVariable)Session["SelectedVariable"];
				mcmVariable.TempWavFile = targetFile;
			}
			
			// Resubmits the first form of the opener's detail frame so that it picks up the new
			// temp wav on the session object.
			Response.Write("<script language=\"javascript\">opener.parent.fDetail.document.forms[0].submit();</script>");
			Response.Flush();
		}

		private string GetPhoneNumber() {
			string phoneNumber = string.Empty;
			char[] numberChars = tbPhone.Text.ToCharArray();

			foreach(char c in numberChars) {
				if(Char.IsDigit(c)) {
					phoneNumber += c;
				}
			}

			return phoneNumber;
		}

		private string GetApplicationHome() {
			
			string strKey = @"Software\Metaphor Solutions\MCM" + ConfigurationSettings.AppSettings["MCMVersion"];
			// The key name joins a fixed path under HKLM with the MCMVersion setting. Its "Home"
			// value gets a trailing backslash.
			using (RegistryKey MCMKey = Registry.LocalMachine.OpenSubKey(strKey))
				return MCMKey.GetValue("Home").ToString() + @"\";
		}

		private CallStatusType GetCurrentCallStatus(string phoneNumber, out string statusText) {
			statusText = string.Empty;

			string connectionString = ConfigurationSettings.AppSettings["UserLogConnectionString"];
			// Single quotes are doubled, and a null number becomes an empty string.
			string commandString = string.Format("SELECT status_type, status_text FROM phone_recording_status WHERE phone_number = '{0}'", phoneNumber == null ? string.Empty : phoneNumber.Replace("'", "''"));

			DataSet results = OdbcHelper.ExecuteDataset(connectionString, commandString);

			// A query that returns no table or no row counts as NotInitiated, so polling keeps
			// waiting.
			if(results.Tables.Count == 1) {
				if(results.Tables[0].Rows.Count > 0) {
					string statusType = Convert.ToString(results.Tables[0].Rows[0]["status_type"]);
					if(!results.Tables[0].Rows[0].IsNull("status_text"))
						statusText = Convert.ToString(results.Tables[0].Rows[0]["status_text"]);
					else
						statusText = string.Empty;
	
					if(statusType.Equals(STATUS_INITIATED))
						return CallStatusType.Initiated;
					else if(statusType.Equals(STATUS_SUCCESS))
						return CallStatusType.Success;
					else if(statusType.Equals(STATUS_ERROR)) {
						return CallStatusType.Error;
					}
					else  {
						// An unrecognised status_type is passed back through statusText so the
						// caller can show it.
						statusText = statusType;
						return CallStatusType.Unknown;
					}
				}
				else {
					return CallStatusType.NotInitiated;
				}
			}
			else {
				return CallStatusType.NotInitiated;
			}
		}

		#region Constants
		/// <summary>
		/// These strings are compared against status_type with Equals, which is exact and
		/// case-sensitive.
		/// </summary>
		private const string STATUS_INITIATED = "call_initiated";
		private const string STATUS_SUCCESS = "success";
		private const string STATUS_ERROR = "error";
		#endregion

	}
}
