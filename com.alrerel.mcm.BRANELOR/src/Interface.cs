/*
 * Answers one gateway or browser request of a call. ProcessRequest starts a session when no
 * session_id comes; otherwise ContinueSession reloads the turn from the sessions row joined with
 * current_dialog and turns the request into a script manager action. CallScriptManager sends that
 * action through Requester and takes the reply as mAction and mDialog. Render then builds VXML,
 * SALT or HTML, and Finish writes the turn back. End answers any waiting hangup or transfer,
 * deletes the session rows and closes the log database. Any exception is logged and ends the
 * session.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Globalization;
using System.IO;
using System.Web;
using Microsoft.Win32;
using com.alrerel.mcm.ScriptManagerClientCommon;
using com.alrerel.mcm.ScriptManagerCompiledCommon;

namespace com.alrerel.mcm.BRANELOR
{
	/// <summary>
	/// Holds the state of one call turn and answers one request of the voice gateway or the
	/// browser. The state between turns is kept in the session database.
	/// </summary>
	public class Interface
	{
		// Constants
		public string	MAX_CACHE_DURATION			= "86400";
		/// <summary>
		/// This is the number of silences allowed in a row. The count is reset on every answered
		/// turn, so silence, silence, answer starts over, while a third silence in a row ends the
		/// call.
		/// </summary>
		public int		MAX_NO_VOICE_INPUTS			= 3;
		public int		MAX_NO_GRAMMAR_MATCHES		= 3;

		// Objects
		public Constants	mConstants;
		public DB			mDB;
		public Log			mLog;
		public Variable		mVariable;
		public Vxml			mVxml;
		public MSS			mMSS;
		public Html			mHtml;

		// The turn
		public LeftResponseItem			mResponse;
		/// <summary>
		/// Set by CallScriptManager; for tell, record, transfer and bridge it is a one-prompt
		/// dialog built there. Finish stores its Name, which the next turn reads back as
		/// mCurrentDialogName.
		/// </summary>
		public Dialog					mDialog;
		public SerializableStackTrace	mStackTrace;

		public string	mOutput;
		public string	mSessionID;
		public string	mApplicationName;
		public string	mCurrentApplicationName;
		public string	mCurrentDialogName				= "";
		public string	mPreviousScriptTextResponse		= "";
		public string	mScriptTextResponse				= "";
		public string	mApplicationHomePath;
		public string	mDatabaseServer;
		public string	mSessionDBConnectionString;
		public string	mLogDBConnectionString;
		/// <summary>
		/// Stays empty until the script or the no-input abort sets it.
		/// </summary>
		public string	mCallOutcome					= "";
		public string	mEventType						= "";
		public string	mEventValue;
		public string	mSpeechInterfaceType			= "";
		public string	mASP_URL;
		public string	mSpeechUrlHome;
		public string	mSaveUtteranceVXMLUrl			= "";
		public string	mLicenseError;
		public string	mLicenseMessage;
		public string	mRecognizedGoal;
		public string	mInterfaceLog					= "";

		// Configuration
		public string	mCallLogType					= "";
		public string	mDefaultLanguage				= "";
		public string	mVoiceGatewayServer				= "";
		public string	mSpeechRecognitionType			= "";
		public string	mTTSType						= "default";
		public string	mPhoneNetwork					= "";
		public string	mCalledPhone					= "";
		public bool		mUseECR;
		public bool		mEnableHtmlDebug;
		public bool		mDisableFlexibleDialog;
		/// <summary>
		/// Stays -1 unless gateway_cache_duration is configured.
		/// </summary>
		public int		mGatewayCacheDuration			= -1;

		// Counters, recognition and times
		public int		mSessionTurn;
		public int		mNNoVoiceInputs;
		public int		mNNoGrammarMatches;
		public int		mNBest;
		public double	mTopRecognitionConfidence;
		/// <summary>
		/// These are empty, not null, before any answer is read.
		/// </summary>
		public double[]	mRecognitionConfidence			= new double[0];
		public string[]	mUserInput						= new string[0];
		public bool		mDialogDone;
		public bool		mRecognitionExists;
		public bool		mRecognitionMatched;
		public bool		mKeepSameTurn;
		public DateTime	mCallStartDateTime;
		public DateTime	mTurnStartDateTime;
		public TimeSpan	mCallDuration;

		// The script manager action the page waits on (doAskForVariables, doTell, ...)
		protected string	mAction;

		public Interface()
		{
			mConstants	= new Constants();
			mLog		= new Log(this);
			mVariable	= new Variable(this);
			mVxml		= new Vxml(this);
			mMSS		= new MSS(this);
			mHtml		= new Html(this);
			// Without these settings DB opens nothing (a program such as MCMLicenseCheck has none)
			mSessionDBConnectionString	= ConfigurationManager.AppSettings["ConnectionString"];
			mDatabaseServer				= ConfigurationManager.AppSettings["DatabaseServer"];
			mDB = new DB(this);
			// Variable was built before DB existed, so it receives the connection holder only now.
			mVariable.mDB = mDB;
		}

		/// <summary>
		/// A new ServerLicense is created and initialised with this interface for every check.
		/// </summary>
		public bool IsServerLicenseOK(string app_id, string request_type)
		{
			ServerLicense _license = new ServerLicense();
			_license.Init(this);
			return _license.IsServerLicenseOK(app_id, request_type);
		}

		// Answers one request: a new call without session_id, else the next turn of its session
		public string ProcessRequest(NameValueCollection request, string asp_url)
		{
			mASP_URL = asp_url;
			// This is the scheme, host and port of the page address, without its path.
			mSpeechUrlHome = new Uri(asp_url).GetLeftPart(UriPartial.Authority);
			try
			{
				string _session_id = request["session_id"];
				// A missing session_id and an empty one both mean a new call.
				if (_session_id == null || _session_id.Length == 0)
					StartSession(request["application"]);
				else
					ContinueSession(request);
			}
			catch (Exception e)
			{
				// Any failure ends the session. mOutput holds whatever had been built before the
				// failure, or null if nothing was.
				mLog.LogInternalError(e.Message);
				End();
			}
			return mOutput;
		}

		// The home folder, the log database and the application's configuration
		public void OpenApplication(string application)
		{
			RegistryKey _key = Registry.LocalMachine.OpenSubKey(@"Software\Metaphor Solutions\MCM" + mConstants.BRANELOR_VERSION);
			// The home path ends in a backslash, so file names later in this class are appended to
			// it directly.
			mApplicationHomePath = _key.GetValue("Home").ToString() + @"\";
			mDB.OpenLogDatabase(application);
			mApplicationName = application;
			mCurrentApplicationName = application;
			// These are the rows written by LinkMCM.Link from the project's leaf configuration
			// elements. Names not listed below are ignored.
			OdbcCommand _cmd = new OdbcCommand("SELECT configuration, value FROM configuration", mDB.LogDB);
			using (OdbcDataReader _reader = _cmd.ExecuteReader())
			{
				while (_reader.Read())
				{
					string _value = _reader.IsDBNull(1) ? "" : _reader.GetString(1);
					if (_value.Length == 0)
						continue;		// a missing value keeps the default
					// The match is exact and case-sensitive: "true" or "enabled" turns a flag on,
					// and any other non-empty value, such as "True" or "yes", turns it off.
					bool _on = _value == "true" || _value == "enabled";
					switch (_reader.GetString(0))
					{
						case "speech_interface_type":		mSpeechInterfaceType = _value; break;
						case "voice_gateway_server":		mVoiceGatewayServer = _value; break;
						case "speech_recognition_type":		mSpeechRecognitionType = _value; break;
						case "text_to_speech_type":			mTTSType = _value; break;
						case "default_language":			mDefaultLanguage = _value; break;
						case "phone_network":				mPhoneNetwork = _value; break;
						case "use_ecr":						mUseECR = _on; break;
						case "call_log_type":				mCallLogType = _value; break;
						case "interface_log":				mInterfaceLog = _value; break;
						// A non-numeric value throws here and ends the request through
						// ProcessRequest.
						case "gateway_cache_duration":		mGatewayCacheDuration = Convert.ToInt32(_value); break;
						case "html_debug":					mEnableHtmlDebug = _on; break;
						case "disable_flexible_dialog":		mDisableFlexibleDialog = _on; break;
						case "application_phone_number":	mCalledPhone = _value; break;
					}
				}
			}
		}

		// A new call: the licence check, then the session
		public string StartSession(string application)
		{
			OpenApplication(application);
			// The licence is checked before any session row is written, so a refused call leaves
			// nothing in the session database.
			if (!IsServerLicenseOK(application, "run"))
			{
				// Only html comes back here; the other interface types throw
				mOutput = ReadConversationTemplate().Replace("<response/>", mLicenseError);
				mOutput = mHtml.StopHTMLResponse();
				return mOutput;
			}
			return BeginSession(application);
		}

		// Records the session, spawns the application's script and answers its first page
		public string BeginSession(string application)
		{
			// Format "N" gives 32 hex digits without hyphens.
			mSessionID = Guid.NewGuid().ToString("N");
			mVariable.mSessionID = mSessionID;
			mCallStartDateTime = DateTime.Now;
			mTurnStartDateTime = mCallStartDateTime;
			// The row starts at turn 0. The increment below makes the first page turn 1, which
			// Finish writes back.
			Execute(mDB.SessionDB, "INSERT INTO sessions (session_id, application, current_application, interface_type, call_start_date_time, turn_number) VALUES (?,?,?,?,?,0)",
				mSessionID, application, application, mSpeechInterfaceType, mCallStartDateTime);
			Execute(mDB.SessionDB, "INSERT INTO current_dialog (session_id) VALUES (?)", mSessionID);
			// End does not delete this call_sessions row in the application database.
			Execute(mDB.LogDB, "INSERT INTO call_sessions (session_id, call_start_date_time) VALUES (?,?)", mSessionID, mCallStartDateTime);
			mSessionTurn++;
			// Spawn sends no values, and the debug flag comes from the html_debug configuration.
			CallScriptManager("spawn", 0, mEnableHtmlDebug, 0, new string[0], null, null, null);
			return Render();
		}

		// A later turn: the caller's answer, no match, no input or hang up
		public string ContinueSession(NameValueCollection request)
		{
			string _session_id = request["session_id"];
			OdbcDataAdapter _adapter = new OdbcDataAdapter(Command(mDB.SessionDB, "SELECT * FROM sessions s JOIN current_dialog c ON c.session_id = s.session_id WHERE s.session_id = ?", _session_id));
			DataTable _table = new DataTable();
			_adapter.Fill(_table);
			// An unknown session, or one already ended, throws here, and ProcessRequest logs it.
			if (_table.Rows.Count == 0)
				throw new Exception("Error: no session " + _session_id);
			DataRow _row = _table.Rows[0];
			mSessionID = _session_id;
			mVariable.mSessionID = mSessionID;
			// OpenApplication resets the application names and the interface type from
			// configuration, so the session's own values must be read after it.
			OpenApplication(_row["application"].ToString());
			mSpeechInterfaceType = _row["interface_type"].ToString();
			mCallStartDateTime = Convert.ToDateTime(_row["call_start_date_time"]);
			mPreviousScriptTextResponse = _row["script_output"].ToString();
			mRecognitionExists = _row["is_recognition_on"].ToString() == "1";
			mEventType = _row["event_type"].ToString();
			mEventValue = _row["event_value"].ToString();
			mSessionTurn = Convert.ToInt32(_row["turn_number"]);
			// This turn starts when the previous page was saved.
			mTurnStartDateTime = Convert.ToDateTime(_row["turn_end_date_time"]);
			mCurrentApplicationName = _row["current_application"].ToString();
			mAction = _row["action"].ToString();
			mCurrentDialogName = _row["dialog_name"].ToString();
			mCallOutcome = _row["call_outcome"].ToString();
			mNNoVoiceInputs = Convert.ToInt32(_row["n_no_voice_inputs"]);
			mNNoGrammarMatches = Convert.ToInt32(_row["n_no_grammar_matches"]);
			// HTML is any interface type that begins with neither "vxml" nor "salt".
			bool _html = mSpeechInterfaceType.IndexOf("vxml") != 0 && mSpeechInterfaceType.IndexOf("salt") != 0;

			// The key only needs to be present; its value is not read.
			if (request["hang_up"] != null)
			{
				mOutput = mSpeechInterfaceType.IndexOf("salt") == 0 ? mMSS.Hangup() : mVxml.Hangup();
				End();
				return mOutput;
			}
			if (request["no_match"] != null)
			{
				// The browser page handles a non-match itself: no counter or turn changes, and the
				// script manager is not called.
				if (_html)
				{
					PreloadHtml();
					mOutput = mHtml.NoMatch();
					return Finish();
				}
				mNNoGrammarMatches++;
				mSessionTurn++;
				CallScriptManager("event", 0, false, 0, null, null, null, "no_recognition_match");
				return Render();
			}
			if (request["no_input"] != null)
			{
				mNNoVoiceInputs++;
				// Example: the row holds 2, this request makes it 3, and 3 >= 3, so the call ends
				// instead of prompting again.
				if (mNNoVoiceInputs >= MAX_NO_VOICE_INPUTS)
				{
					if (_html)
						mOutput = mHtml.NoInputExit();
					else
					{
						CallScriptManager("event", 0, false, 0, null, null, null, "no_caller_input_abort");
						if (mCallOutcome == null || mCallOutcome.Length == 0)
							mCallOutcome = "caller stopped talking";
						mLog.SessionAnalysis();
						mDialogDone = true;
						mOutput = mSpeechInterfaceType.IndexOf("salt") == 0 ? mMSS.SetOutput() : mVxml.SetOutput();
					}
					// This path bypasses Finish, so the page is logged here.
					SaveSpeechInterfaceLog();
					End();
					return mOutput;
				}
				if (_html)
				{
					PreloadHtml();
					mOutput = mHtml.NoInput();
					return Finish();
				}
				mSessionTurn++;
				CallScriptManager("event", 0, false, 0, null, null, null, "no_caller_input");
				return Render();
			}

			// The caller's answer: a recognition (in1..in5, conf1..conf5), a script request or a recording
			string _input = request["in1"] ?? request["script_request"] ?? request["audio_file_name"];
			// Without nbest there is one alternative when an answer came, and none otherwise.
			if (request["nbest"] != null && request["nbest"].Length > 0)
				mNBest = Convert.ToInt32(request["nbest"]);
			else
				mNBest = _input == null ? 0 : 1;
			mUserInput = new string[mNBest];
			mRecognitionConfidence = new double[mNBest];
			for (int i = 0; i < mNBest; i++)
			{
				// Example: nbest=3, in1=yes, in2=yet, conf1=0.8 and nothing else give inputs {yes,
				// yet, ""} and confidences {0.8, 1.0, 1.0}.
				mUserInput[i] = i == 0 ? _input ?? "" : request["in" + (i + 1)] ?? "";
				// The invariant culture makes "0.8" read the same on any server. A missing or bad
				// value counts as full confidence.
				if (!Double.TryParse(request["conf" + (i + 1)], NumberStyles.Float, CultureInfo.InvariantCulture, out mRecognitionConfidence[i]))
					mRecognitionConfidence[i] = 1.0;
			}
			mTopRecognitionConfidence = mNBest > 0 ? mRecognitionConfidence[0] : 0;
			mRecognitionMatched = mNBest > 0;
			// orient=1 marks the answer as a goal, which is sent to the script manager with the
			// request.
			if (request["orient"] == "1")
				mRecognizedGoal = _input;
			// This runs before the counters are cleared and the turn is advanced.
			if (mCallLogType == "all" || mCallLogType == "session_turn_level")
				mLog.AddSessionTurn();
			mNNoVoiceInputs = 0;
			mNNoGrammarMatches = 0;
			mSessionTurn++;

			// One value per variable named in the waiting dialog: "askfor(a,b)" takes two
			int _name_count = mCurrentDialogName.Split(',').Length;
			// Only the first variable gets the answer and the others get "". Example:
			// "askfor(a,b)" splits into two parts, so the values are {answer, ""}.
			string[] _values = new string[_name_count];
			for (int i = 0; i < _name_count; i++)
				_values[i] = i == 0 && mNBest > 0 ? mUserInput[0] : "";
			string[] _audios = mAction == "doRecord" ? new string[] { request["audio_file_name"] } : null;
			// mAction is the action saved on the last turn, so the answer goes back to the call
			// the script is waiting in.
			CallScriptManager(mAction, 0, false, 0, _values, mRecognitionConfidence, _audios, null);
			return Render();
		}

		// Sends one request to the script manager and takes its reply as this turn's page
		public void CallScriptManager(string action, int nNoInput, bool debugFlag, int nNoMatch, string[] values, double[] recognitionConfidences, string[] audios, string eventName)
		{
			// The middle arguments are the LeftRequestItem fields of those types (NNoInput,
			// DebugFlag, NNoMatch, Values, RecognitionConfidences, Audios).
			LeftRequestItem _request = new LeftRequestItem();
			_request.Action = action;
			_request.SessionId = mSessionID;
			_request.NNoInput = nNoInput;
			_request.DebugFlag = debugFlag;
			_request.NNoMatch = nNoMatch;
			_request.Values = values;
			_request.RecognitionConfidences = recognitionConfidences;
			_request.Audios = audios;
			_request.RecognizedGoal = mRecognizedGoal;
			// Only the first variable carries the alternatives; the other entries stay null.
			if (mNBest > 1 && values != null)
			{
				_request.NBestStringValues = new string[values.Length][];
				_request.NBestStringValues[0] = mUserInput;
				_request.NBestRecognitionConfidences = new double[values.Length][];
				_request.NBestRecognitionConfidences[0] = mRecognitionConfidence;
			}
			if (action == "spawn")
			{
				_request.AssemblyPath = mApplicationHomePath + @"applications\production\" + mApplicationName + ".dll";
				// The first letter is upper-cased: application "banking" gives class
				// CompiledMetaphor.Banking in banking.dll.
				_request.ClassName = "CompiledMetaphor." + mApplicationName.Substring(0, 1).ToUpper() + mApplicationName.Substring(1);
				_request.VariableNames = new string[0];
				_request.LogDBConnectionString = mDB.LogDB.ConnectionString;
			}
			// At most one event flag is set, and a null or unknown name sets none.
			switch (eventName)
			{
				case "caller_hangup":				_request.CallerHangup = true; break;
				case "application_hangup":			_request.ApplicationHangup = true; break;
				case "no_caller_input":				_request.NoCallerInput = true; break;
				case "no_caller_input_abort":		_request.NoCallerInputAbort = true; break;
				case "internal_error":				_request.InternalError = true; break;
				case "application_abort_transfer":	_request.ApplicationAbortTransfer = true; break;
				case "phone_transfer":				_request.PhoneTransfer = true; break;
				case "bridge_call":					_request.BridgeCall = true; break;
				case "no_recognition_match":		_request.NoRecognitionMatch = true; break;
				case "no_recognition_abort":		_request.NoRecognitionAbort = true; break;
			}
			LeftResponseItem _response = Requester.leftRequest(_request);
			// An error reply throws, and ProcessRequest then ends the session.
			if (_response.Error != null)
				throw new Exception(_response.Error);

			// The reply is the script's next action
			mResponse = _response;
			mAction = _response.Action;
			mStackTrace = _response.StackTrace;
			if (_response.Current_application_name != null)
				mCurrentApplicationName = _response.Current_application_name;
			if (_response.Main_application_name != null)
				mApplicationName = _response.Main_application_name;
			// Only these two actions make Finish end the session after this turn.
			mDialogDone = mAction == "doExit" || mAction == "doHangup";
			// Only an ask dialog with a focus recognition turns recognition on for this turn.
			mRecognitionExists = false;
			string _app = mCurrentApplicationName;
			if (mAction == "doAskForVariables")
			{
				mDialog = _response.DIALOG;
				mRecognitionExists = mDialog.FocusRecognition != null && mDialog.FocusRecognition.Length > 0;
			}
			else if (mAction == "doTell" || mAction == "doRecord")
			{
				string _kind = mAction == "doTell" ? "tell(" : "record(";
				if (_response.PROMPT == null)
				{
					// Record(variable) sends no prompt: nothing is played before the recording
					_response.PROMPT = new Prompt("", "", new string[0], "", "", "", "", "", _app);
					_response.sayVariable = new SerializableDV[1];
				}
				// The dialog is named like "tell(welcome)" for a prompt called welcome. The next
				// turn then counts one value unless the prompt name holds a comma.
				mDialog = new Dialog(_kind + _response.PROMPT.Name + ")", "", new Prompt[] { _response.PROMPT }, new Recognition[0], true, _app);
			}
			else if (mAction == "doTransferCall" || mAction == "doCallBridge")
			{
				// The number to dial is the first StringVar's value. It is also spoken in the
				// prompt and used in the dialog name.
				string _number = _response.StringVars[0].Value;
				string _say, _kind;
				if (mAction == "doTransferCall")
				{
					_kind = "transfercall(";
					_say = "Transferring the call to " + _number;
				}
				else
				{
					_kind = "callbridge(";
					_say = "Calling the bridge line " + _number;
				}
				Prompt _prompt = new Prompt("", _say, new string[0], "", "", "", "", "", _app);
				mDialog = new Dialog(_kind + _number + ")", "", new Prompt[] { _prompt }, new Recognition[0], true, _app);
				if (_response.sayVariable == null)
					_response.sayVariable = new SerializableDV[1];
			}
		}

		// Builds the page by the interface type
		protected string Render()
		{
			// The prefix of the interface type chooses the renderer, and an unrecognised type is
			// rendered as HTML.
			if (mSpeechInterfaceType.IndexOf("vxml") == 0)
				mOutput = mVxml.SetOutput();
			else if (mSpeechInterfaceType.IndexOf("salt") == 0)
				mOutput = mMSS.SetOutput();
			else
			{
				// Only HTML starts from the conversation template, which PreloadHtml places in
				// mOutput.
				PreloadHtml();
				mOutput = mHtml.SetOutput();
			}
			return Finish();
		}

		// The conversation template with the session filled in
		protected void PreloadHtml()
		{
			mOutput = ReadConversationTemplate().Replace("<session_id/>", mSessionID);
			// The session connection string is used when set, and the database server name
			// otherwise.
			if (mSessionDBConnectionString != null && mSessionDBConnectionString.Length > 0)
				mOutput = mOutput.Replace("<session_connect/>", mSessionDBConnectionString);
			else
				mOutput = mOutput.Replace("<session_connect/>", mDatabaseServer);
		}

		protected string ReadConversationTemplate()
		{
			return File.ReadAllText(mApplicationHomePath + mHtml.CONVERSATION_HTML_TEMPLATE_FILE);
		}

		// Saves the turn into the session; the end of the call is analysed and closed
		protected string Finish()
		{
			SaveSpeechInterfaceLog();
			// Only the first alternative is kept as user_input. n_no_grammar_matches lives in
			// current_dialog and is written separately below.
			Execute(mDB.SessionDB, "UPDATE sessions SET script_output=?, is_recognition_on=?, event_type=?, event_value=?, turn_number=?, turn_end_date_time=?,"
				+ " user_input=?, recognition_confidence=?, recognition_matched=?, current_application=?, action=?, dialog_name=?, call_outcome=?, n_no_voice_inputs=? WHERE session_id=?",
				mScriptTextResponse, mRecognitionExists ? 1 : 0, mEventType, mEventValue, mSessionTurn, DateTime.Now,
				mNBest > 0 ? mUserInput[0] : "", mTopRecognitionConfidence, mRecognitionMatched ? 1 : 0, mCurrentApplicationName, mAction,
				mDialog == null ? "" : mDialog.Name, mCallOutcome, mNNoVoiceInputs, mSessionID);
			Execute(mDB.SessionDB, "UPDATE current_dialog SET n_no_grammar_matches=? WHERE session_id=?", mNNoGrammarMatches, mSessionID);
			// When the dialog is done, End deletes the rows just updated.
			if (mDialogDone)
			{
				mLog.SessionAnalysis();
				End();
			}
			return mOutput;
		}

		// Ends the session: a waiting hangup or transfer is answered so the script runs to its exit
		protected void End()
		{
			// Each reply may be another hangup or transfer, so the loop runs until the script
			// answers with a different action.
			while (mAction == "doHangup" || mAction == "doTransferCall" || mAction == "doCallBridge")
				CallScriptManager(mAction, 0, false, 0, null, null, null, null);
			// A request that failed before a session id was set deletes nothing.
			if (mSessionID != null)
			{
				Execute(mDB.SessionDB, "DELETE FROM sessions WHERE session_id=?", mSessionID);
				Execute(mDB.SessionDB, "DELETE FROM current_dialog WHERE session_id=?", mSessionID);
			}
			if (mDB.LogDB != null)
				mDB.Close();
		}

		public string GetScriptFromDatabase(string application, string script_name)
		{
			// No row gives null and a NULL column gives DBNull, whose ToString is "", so both
			// cases return "".
			object _script = Command(mDB.LogDB, "SELECT script_plan FROM script_list WHERE application_name=? AND script_name=?", application, script_name).ExecuteScalar();
			return _script == null ? "" : _script.ToString();
		}

		public string GetOrientGrammarFromDatabase(string application)
		{
			object _grammar = Command(mDB.LogDB, "SELECT orient_grammar FROM application_list WHERE application_name=?", application).ExecuteScalar();
			return _grammar == null ? "" : _grammar.ToString();
		}

		// The url below audio/ of a local audio path, in the default language unless under sounds
		public string GetAudioUrlFromLocalPath(string local_path)
		{
			string _audio_folder = "audio\\";
			// Example with default language en: ...\audio\fr\greet.wav becomes en/greet.wav, and
			// ...\audio\sounds\beep.wav stays sounds/beep.wav. A path without audio\ is returned
			// as it was.
			int _index = local_path.LastIndexOf(_audio_folder);
			string _url = local_path;
			if (_index >= 0)
			{
				_url = local_path.Substring(_index + _audio_folder.Length);
				// Expects a language folder after audio\; the text before the next backslash is
				// taken as the language.
				_index = _url.IndexOf("\\");
				string _language = _url.Substring(0, _index);
				if (_language != "sounds" && _language != mDefaultLanguage)
					_url = mDefaultLanguage + _url.Substring(_index);
				_url = _url.Replace("\\\\", "/").Replace("\\", "/").TrimStart('/');
			}
			// The whole url is encoded only when it contains a space.
			return _url.IndexOf(" ") >= 0 ? HttpUtility.UrlEncode(_url) : _url;
		}

		// Writes the page into <home>logs\ as the interface_log configuration says
		public void SaveSpeechInterfaceLog()
		{
			// Any other interface_log value writes nothing.
			if (mInterfaceLog != "accumulate" && mInterfaceLog != "increment")
				return;
			string _folder = mApplicationHomePath + @"logs\";
			Directory.CreateDirectory(_folder);
			// accumulate appends every turn to <application>.log under a session and turn header,
			// while increment writes one file per turn, such as banking_<session>_3.log.
			if (mInterfaceLog == "accumulate")
				File.AppendAllText(_folder + mApplicationName + ".log", "session " + mSessionID + " turn " + mSessionTurn + "\n" + mOutput + "\n");
			else
				File.WriteAllText(_folder + mApplicationName + "_" + mSessionID + "_" + mSessionTurn + ".log", mOutput);
		}

		protected OdbcCommand Command(OdbcConnection db, string sql, params object[] values)
		{
			OdbcCommand _cmd = new OdbcCommand(sql, db);
			foreach (object _value in values)
				_cmd.Parameters.AddWithValue("@p" + _cmd.Parameters.Count, _value ?? DBNull.Value);
			return _cmd;
		}

		protected void Execute(OdbcConnection db, string sql, params object[] values)
		{
			Command(db, sql, values).ExecuteNonQuery();
		}
	}
}
