/*
 * Compiles the sample script twice into the production folder, once unchanged and once with the
 * greeting replaced by a recording of the city that is then played back, and gives each copy a
 * fresh MariaDB database built from the runtime's and the linker's application.sql. The tests then
 * drive Interface as the runtime page would: Begin opens a call and returns its first page, and
 * each Post builds a new Interface for the next request of that same session id. Log and Sessions
 * read the application's call log and the sessions database to check how a call ended. Turn builds
 * a single turn by hand to exercise the html, vxml and salt output classes directly. Dispose drops
 * both databases, clears the session rows left by either application and deletes the copied files.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data.Odbc;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using com.alrerel.mcm.BRANELOR;
using com.alrerel.mcm.ScriptManagerClientCommon;
using com.alrerel.mcm.ScriptManagerCompiledCommon;
using Xunit;

/// <summary>
/// The sample compiled as application "branelor_test" into the home's production folder, and its
/// application database made from the runtime's and the linker's application.sql, configured for html.
/// </summary>
public class BranelorFixture : IDisposable
{
	/// <summary>
	/// Each name is used both as the file name of the compiled script under Production and as the
	/// name of its MariaDB database.
	/// </summary>
	public const string App = "branelor_test", RecordApp = "branelor_record";
	/// <summary>
	/// The string ends at "DATABASE=", so Sql appends the database name and ";", e.g. Sql("mysql",
	/// ...) connects with DATABASE=mysql;.
	/// </summary>
	public const string Server = "DRIVER={MySQL ODBC 3.51 Driver};SERVER=localhost;USER=root;PASSWORD=;OPTION=3;DATABASE=";
	/// <summary>
	/// Load and Dispose append file names directly to this path, so the trailing slash is needed.
	/// </summary>
	public static readonly string Production = "/srv/mcm30/applications/production/";

	/// <summary>
	/// If the text "[prompt]Tell(greeting);" did not occur in the sample, Replace would change
	/// nothing and RecordApp would be compiled from the same script as App.
	/// </summary>
	public BranelorFixture()
	{
		string sample = File.ReadAllText(Path.Combine(ScriptManagerFixture.Root, "sample", "sample.mcm"));
		Load(App, sample);
		// The same application whose start records the city without a prompt and tells it back
		Load(RecordApp, sample.Replace("[prompt]Tell(greeting);", "Record(city);\n\tTell(CreatePromptFromVariable(city));"));
	}

	/// <summary>
	/// Compiles into a new temporary folder, copies the .dll, .dll.mdb and .cs into Production,
	/// then rebuilds the database from scratch, so a run never reuses a database from an earlier
	/// run.
	/// </summary>
	static void Load(string app, string mcm)
	{
		// The "N" format gives 32 hex digits without hyphens, so each Load gets its own folder.
		string dir = Path.Combine(Path.GetTempPath(), "branelor" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		File.WriteAllText(Path.Combine(dir, app + ".mcm"), mcm);
		var compiler = new MidaTec.MCMCompiler();
		// On failure, the compiler's messages joined by newlines become the assertion message.
		Assert.True(compiler.process(Path.Combine(dir, app + ".mcm"), true, true, true), string.Join("\n", compiler.Messages.ToArray()));
		// A new file, not rewritten in place: a running script manager may hold the earlier one mapped
		foreach (string f in new[] { ".dll", ".dll.mdb", ".cs" })
		{
			// File.Copy without overwrite throws if the target exists, so the delete must come
			// first; File.Delete does not throw when the file is absent.
			File.Delete(Production + app + f);
			File.Copy(Path.Combine(dir, app + f), Production + app + f);
		}
		// Removes the temporary folder and everything in it, compiler output included, once the
		// three files are copied.
		Directory.Delete(dir, true);
		// These run against the "mysql" database, because the application's own database may not
		// exist yet.
		Sql("mysql", "DROP DATABASE IF EXISTS " + app);
		Sql("mysql", "CREATE DATABASE " + app);
		// The runtime's tables are created before the linker's. Each "--" comment is removed up to
		// the end of its line before the text is split on ';', and blank pieces, such as the one
		// after the last ';', are skipped.
		foreach (string part in new[] { "com.alrerel.mcm.BRANELOR", "LinkMCM30" })
			foreach (string statement in Regex.Replace(File.ReadAllText(Path.Combine(ScriptManagerFixture.Root, part, "src", "sql", "application.sql")), "--.*", "").Split(';'))
				if (statement.Trim().Length > 0)
					Sql(app, statement);
		// The stored interface type is html; the other interface types are set directly on the
		// Interface by Begin and Turn.
		Sql(app, "INSERT INTO configuration (configuration, value) VALUES ('speech_interface_type','html'),('default_language','en-US'),"
			+ "('call_log_type','session_turn_level'),('voice_gateway_server','voicegenie'),('text_to_speech_type','')");
	}

	/// <summary>
	/// Drops each application's database, then removes its open calls, then deletes its three files
	/// from Production.
	/// </summary>
	public void Dispose()
	{
		foreach (string app in new[] { App, RecordApp })
		{
			Sql("mysql", "DROP DATABASE IF EXISTS " + app);
			// Calls a failed test left open
			Sql("metaphor_sessions30", "DELETE FROM current_dialog WHERE session_id IN (SELECT session_id FROM sessions WHERE application='" + app + "')");
			// Must run after the current_dialog delete, because that delete finds its rows through
			// this table.
			Sql("metaphor_sessions30", "DELETE FROM sessions WHERE application='" + app + "'");
			foreach (string f in new[] { ".dll", ".dll.mdb", ".cs" })
				File.Delete(Production + app + f);
		}
	}

	/// <summary>
	/// Opens a new connection for each call and returns the first column of the first row as a
	/// string; a statement that returns no rows gives an empty string.
	/// </summary>
	public static string Sql(string db, string sql)
	{
		using (var connection = new OdbcConnection(Server + db + ";"))
		{
			connection.Open();
			return Convert.ToString(new OdbcCommand(sql, connection).ExecuteScalar());
		}
	}
}

// The runtime (010) from its turn methods behind the licence check, against the running script manager,
// MariaDB and the compiled sample; then the output classes' branches on turns built here.
[Collection("ScriptManager")]
public class BranelorTests : IClassFixture<BranelorFixture>
{
	const string App = BranelorFixture.App;
	/// <summary>
	/// Passed to ProcessRequest and set as mASP_URL, so pages post back to this address.
	/// </summary>
	const string Url = "http://localhost:8080/BRANELOR_html30/BRANELOR30.aspx";

	/// <summary>
	/// Each call gives a new Interface with only the session database open; Post uses a new one for
	/// every request, so nothing carries over between turns inside one object.
	/// </summary>
	static Interface New()
	{
		var i = new Interface();
		i.mDatabaseServer = "mysql";
		i.mDB.OpenSessionDatabase();
		return i;
	}

	// A call begun behind the licence check in the given interface type; returns the first page.
	static string Begin(string type, out string session, bool debug = false, string app = App)
	{
		var i = New();
		i.OpenApplication(app);
		i.mSpeechInterfaceType = type;
		i.mEnableHtmlDebug = debug;
		i.mASP_URL = Url;
		i.mSpeechUrlHome = "http://localhost:8080";
		string page = i.BeginSession(app);
		// BeginSession sets the session id; the caller passes it to every later Post of the same
		// call.
		session = i.mSessionID;
		return page;
	}

	// The next request of the call, as the page posts it.
	static string Post(string session, params string[] fields)
	{
		// Fields come in name and value pairs: Post(s, "nbest", "1", "in1", "boston") sends
		// session_id=s, nbest=1, in1=boston. A later pair with the same name replaces the earlier
		// value.
		var request = new NameValueCollection { { "session_id", session } };
		for (int k = 0; k < fields.Length; k += 2)
			request[fields[k]] = fields[k + 1];
		return New().ProcessRequest(request, Url);
	}

	// One value from the application's call log, of the rows of one session
	static string Log(string sql, string session) => BranelorFixture.Sql(App, sql + (sql.Contains("WHERE") ? " AND" : " WHERE") + " session_id='" + session + "'");

	/// <summary>
	/// "0" means the call's row has been removed from the sessions table, which each test uses to
	/// show that the call ended.
	/// </summary>
	static string Sessions(string session) => BranelorFixture.Sql("metaphor_sessions30", "SELECT COUNT(*) FROM sessions WHERE session_id='" + session + "'");

	[Fact]
	public void StartPageRefusesWithoutLicence()
	{
		// A request that names only the application and carries no session id; the expected answer
		// is the licence message and no form.
		string page = New().ProcessRequest(new NameValueCollection { { "application", App } }, Url);
		Assert.Contains("The MCM license file is not valid.", page);
		Assert.DoesNotContain("<form", page);
	}

	[Fact]
	public void LicenseCheckWritesNo()
	{
		string answer = Path.GetTempFileName();
		// Runs the licence checker as a separate mono process from the repository root, with the
		// application name and the path of the file it writes its answer into.
		var run = Process.Start(new ProcessStartInfo("mono", "MCMLicenseCheck/bin/MCMLicenseCheck.exe " + App + " " + answer)
			{ WorkingDirectory = ScriptManagerFixture.Root, UseShellExecute = false });
		// Waits with no timeout.
		run.WaitForExit();
		Assert.Equal("no", File.ReadAllText(answer).Trim());
		File.Delete(answer);
	}

	[Fact]
	public void HtmlCallRunsTurnByTurnToItsEnd()
	{
		string page = Begin("html", out string s);
		Assert.Contains("Welcome to the sample application.", page);
		Assert.Contains("No grammars, just hit enter", page);
		Assert.DoesNotContain("no_match", page);
		// Posting an empty input on the welcome page moves the call on to the city question, whose
		// page carries the no_match field.
		Assert.Contains("Which city?", page = Post(s, "nbest", "1", "in1", ""));
		Assert.Contains("Grammars: cities (literal)", page);
		Assert.Contains("name=\"no_match\"", page);
		// no_match and no_input each answer with their own prompt for the same question.
		Assert.Contains("Please say the name of a city.", Post(s, "no_match", "1"));
		Assert.Contains("Sorry, I did not hear you.", Post(s, "no_input", "1"));
		// An empty input to the city question gives the same page as an explicit no_match.
		Assert.Contains("Please say the name of a city.", Post(s, "nbest", "1", "in1", ""));
		Assert.Contains("Did you say boston ?", Post(s, "nbest", "1", "in1", "boston"));
		Assert.Contains("Thank you for calling. Goodbye.", Post(s, "nbest", "1", "in1", "true"));
		// Submitting the goodbye page ends the call: the answer is the end page with no form, and
		// the session row is gone.
		page = Post(s, "nbest", "1", "in1", "");
		Assert.Contains("End", page);
		Assert.DoesNotContain("<form", page);
		Assert.Equal("0", Sessions(s));
		Assert.Equal("completed", Log("SELECT call_outcome FROM call_sessions", s));
		// user_input0 holds the first alternative of the one-best answer given to askfor(city).
		Assert.Equal("boston", Log("SELECT user_input0 FROM call_session_turns WHERE dialog_name='askfor(city)' AND n_best=1", s));
	}

	[Fact]
	public void HtmlDebugWritesTheThreeFramesOfTheTurn()
	{
		string page = Begin("html", out string s, true);
		// The debug frames are files under the html runtime's folder whose names start with "~",
		// the session id, "1" and "MCM_", as the first page's src attribute shows.
		string prefix = "/srv/mcm30/BRANELOR_html30/~" + s + "1MCM_";
		Assert.Contains("src=\"~" + s + "1MCM_conversation.htm\"", page);
		Assert.Contains("Welcome to the sample application.", File.ReadAllText(prefix + "conversation.htm"));
		Assert.Contains("'branelor_test' application:", File.ReadAllText(prefix + "script_right_top_frame.htm"));
		Assert.Contains("abort_dialog (string: system) = Let us try again later.", File.ReadAllText(prefix + "variables_right_bottom_frame.htm"));
		// Hanging up ends the call, so the session row is removed.
		Post(s, "hang_up", "1");
		Assert.Equal("0", Sessions(s));
	}

	[Fact]
	public void VxmlCallAnswersInputNoMatchAndHangUp()
	{
		string page = Begin("vxml2", out string s);
		Assert.Contains("<prompt>Welcome to the sample application.</prompt>", page);
		// The first vxml page posts back only session_connect and the session id; the Post without
		// fields that follows returns the city question with its grammar items.
		Assert.Contains("namelist=\"session_connect session_id\"", page);
		page = Post(s);
		Assert.Contains("<field name=\"script_request\">", page);
		Assert.Contains("<item>new york</item>", page);
		Assert.Contains("<prompt>Please say the name of a city.</prompt>", Post(s, "no_match", "1"));
		page = Post(s, "hang_up", "1");
		// A hangup returns the catch's return text and disconnects, and the call is logged as
		// "caller hung up".
		Assert.Contains("return from catch user hangup", page);
		Assert.Contains("<disconnect/>", page);
		Assert.Equal("0", Sessions(s));
		Assert.Equal("caller hung up", Log("SELECT call_outcome FROM call_sessions", s));
	}

	[Fact]
	public void SaltCallEndsAfterThreeNoInputs()
	{
		string page = Begin("salt", out string s);
		Assert.Contains("<session_ID>" + s + "</session_ID>", page);
		Assert.Contains("<![CDATA[ Welcome to the sample application.]]>", page);
		// The first submission moves on to the city question, whose answer reports that
		// recognition exists and lists the grammar items with their tags.
		page = Post(s, "nbest", "1", "in1", "");
		Assert.Contains("<recognition_exists>true</recognition_exists>", page);
		Assert.Contains("<item>chicago<tag>$._value=\"chicago\"</tag></item>", page);
		Assert.Contains("Sorry, I did not hear you.", Post(s, "no_input", "1"));
		Assert.Contains("Sorry, I did not hear you.", Post(s, "no_input", "1"));
		// The third no_input in a row ends the dialog, and the call is logged as "caller stopped
		// talking".
		Assert.Contains("<is_dialog_done>true</is_dialog_done>", Post(s, "no_input", "1"));
		Assert.Equal("0", Sessions(s));
		Assert.Equal("caller stopped talking", Log("SELECT call_outcome FROM call_sessions", s));
	}

	[Fact]
	public void ErrorInTheScriptAnswersTheErrorPage()
	{
		Begin("vxml2", out string s);
		Post(s);
		// Two alternatives for the plain string variable city: the script throws
		string page = Post(s, "nbest", "2", "in1", "boston", "in2", "austin", "conf1", "0.6", "conf2", "0.3");
		Assert.Contains("Trying to assign NBest value to variable city", page);
		Assert.Contains("<disconnect/>", page);
		Assert.Equal("0", Sessions(s));
		Assert.Equal("internal error", Log("SELECT call_outcome FROM call_sessions", s));
	}

	[Fact]
	public void RecordWithoutPromptTakesTheRecordingAndGoesOn()
	{
		// The recording application in html: the first page is a form, and the text posted as in1
		// stands in for the recording and is told back on the next page.
		string page = Begin("html", out string s, app: BranelorFixture.RecordApp);
		Assert.Contains("<form", page);
		Assert.Contains("my recording", Post(s, "in1", "my recording"));
		Post(s, "hang_up", "1");
		// The second Begin reuses s, so the later checks concern the vxml call; the html call was
		// ended by the hangup before it.
		page = Begin("vxml2", out s, app: BranelorFixture.RecordApp);
		Assert.Contains("save_record_subdialog", page);
		// The posted file name becomes an audio source under mSpeechUrlHome plus "/audio/".
		Assert.Contains("<audio src=\"http://localhost:8080/audio/rec1.wav\">", Post(s, "audio_file_name", "rec1.wav"));
		Post(s, "hang_up", "1");
		Assert.Equal("0", Sessions(s));
	}

	[Fact]
	public void VariablesKeepValuesPerSession()
	{
		var i = New();
		// A new random session id with no call begun; the variable store keeps values under this
		// id and the application name.
		i.mVariable.mSessionID = Guid.NewGuid().ToString("N");
		i.mVariable.SetValue(App, "confirmed", true);
		Assert.True(i.mVariable.GetBoolValue(App, "confirmed"));
		i.mVariable.SetValueAndAudio(App, "background_audio", "hold", "sounds/hold.wav");
		// Only the audio part is checked here.
		i.mVariable.GetValueAndAudio(App, "background_audio", out string value, out string audio);
		Assert.Equal("sounds/hold.wav", audio);
		// A variable never stored and an application database that cannot be opened answer without throwing
		i.mVariable.GetValueAndType(App, "never_stored", out value, out string type);
		Assert.Null(type);
		i.mVariable.GetNBestValue(App, "never_stored", 0, out value, out double confidence);
		Assert.Null(value);
		Assert.False(i.mDB.OpenLogDatabase("no_such_application"));
		// Removes the rows this test stored, since no call exists to clear them.
		BranelorFixture.Sql("metaphor_sessions30", "DELETE FROM variable_list WHERE session_id='" + i.mVariable.mSessionID + "'");
	}

	// A turn built here: a prompt with embedded variables, as the script manager would answer it.
	static Interface Turn(string type, string dialog, string say, params SerializableDV[] embedded)
	{
		var i = New();
		i.OpenApplication(App);
		// The interface and its variable store share one random session id, so the rows logged by
		// the turn can be found again through Log.
		i.mSessionID = i.mVariable.mSessionID = Guid.NewGuid().ToString("N");
		i.mSpeechInterfaceType = type;
		i.mDefaultLanguage = "en-US";
		i.mSpeechUrlHome = "http://localhost:8080";
		// The html output starts from the application's conversation template read from disk.
		i.mOutput = File.ReadAllText(i.mApplicationHomePath + i.mHtml.CONVERSATION_HTML_TEMPLATE_FILE);
		// One dialog with a single prompt "p" whose text is say, and no recognitions.
		i.mDialog = new Dialog(dialog, "", new[] { new Prompt("p", say, new string[0], "", "", "", "", "", App) }, new Recognition[0], true, App);
		// One empty slot for a said variable and a single list of embedded variables, used to fill
		// the placeholders of the single prompt.
		i.mResponse = new LeftResponseItem { sayVariable = new SerializableDV[1], embeddedPromptVariables = new[] { new ArrayList(embedded) } };
		return i;
	}

	static StringVar Var(string name, string category, string value)
	{
		var v = new StringVar(name, category, "string", true, false, "");
		// The value is set after construction; the category passed to the constructor selects the
		// formatting checked in the test below.
		v.setVal(value);
		return v;
	}

	[Fact]
	public void CurrencyAndTelephoneAreFormattedInEveryOutput()
	{
		string say = "Pay (amount) from (phone)";
		var amount = Var("amount", "currency", "12.5");
		var phone = Var("phone", "telephone", "6175551234");
		// "(amount)" and "(phone)" are replaced by the formatted values: 12.5 becomes 12.50 and
		// the ten digits become 617-555-1234 in html.
		Assert.Contains("Pay 12.50 from 617-555-1234", Turn("html", "tell(p)", say, amount, phone).mHtml.SetOutput());
		string vxml = Turn("vxml2", "tell(p)", say, amount, phone).mVxml.SetOutput();
		Assert.Contains("<say-as type=\"currency\">12.50</say-as>", vxml);
		// In vxml and salt the number is spoken digit by digit in groups of 3, 3 and 4.
		Assert.Contains("6 1 7, 5 5 5, 1 2 3 4", vxml);
		Assert.Contains("Pay 12.50 from 6 1 7, 5 5 5, 1 2 3 4", Turn("salt", "tell(p)", say, amount, phone).mMSS.SetOutput());
	}

	[Fact]
	public void NBestValueIsSaidOnceAndEachConfidenceLogged()
	{
		var city = new NBestVar("city", "", "string", true, false) { Values = new[] { "boston", "austin" }, RecognitionConfidences = new[] { 0.6, 0.3 } };
		var vxml = Turn("vxml2", "tell(p)", "You said (city.1)", city);
		// Splitting on "austin" gives one more piece than there are occurrences, so 1 means the
		// value occurs exactly once on the page.
		Assert.Equal(1, vxml.mVxml.SetOutput().Split(new[] { "austin" }, StringSplitOptions.None).Length - 1);
		// "(city.1)" takes index 1 of Values, that is "austin", not "boston" at index 0.
		Assert.Equal("You said austin", vxml.mScriptTextResponse);
		var salt = Turn("salt", "tell(p)", "You said (city.1)", city);
		Assert.Contains("<![CDATA[ You said austin]]>", salt.mMSS.SetOutput());

		// An n-best answer logs each alternative with its own confidence; a turn without input logs too
		var i = Turn("vxml2", "askfor(city)", "");
		i.mNBest = 2;
		// The two alternatives and their confidences are logged in recognition_confidence0 and
		// recognition_confidence1, giving "0.6 0.3".
		i.mUserInput = new[] { "boston", "austin" };
		i.mRecognitionConfidence = new[] { 0.6, 0.3 };
		i.mLog.AddSessionTurn();
		Assert.Equal("0.6 0.3", Log("SELECT CONCAT(recognition_confidence0,' ',recognition_confidence1) FROM call_session_turns", i.mSessionID));
		// With no input at all the turn is still logged, so the session now has two turn rows.
		i.mNBest = 0;
		i.mUserInput = new string[0];
		i.mLog.AddSessionTurn();
		Assert.Equal("2", Log("SELECT COUNT(*) FROM call_session_turns", i.mSessionID));

		// Under a culture with a decimal comma: a confidence, and the statistics of a third call of which one completed
		i.mNBest = 1;
		i.mUserInput = new[] { "boston" };
		i.mTopRecognitionConfidence = 0.6;
		BranelorFixture.Sql(App, "DELETE FROM call_statistics");
		BranelorFixture.Sql(App, "INSERT INTO call_statistics (application_start_date_time, total_calls) VALUES (NOW(), 2)");
		var culture = CultureInfo.CurrentCulture;
		// Under de-DE, 0.6 formats as "0,6" by default; the assertions below show that the log
		// still stores 0.6.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			i.mLog.AddSessionTurn();
			i.mLog.SessionAnalysis();
		}
		finally
		{
			// Restores the culture even if logging throws, so later tests do not run under de-DE.
			CultureInfo.CurrentCulture = culture;
		}
		Assert.Equal("0.6", Log("SELECT recognition_confidence0 FROM call_session_turns WHERE n_best=1", i.mSessionID));
		// The row seeded with 2 calls plus this one makes 3, of which 1 completed: 1 / 3 × 100 =
		// 33.333, rounded to 33.33.
		Assert.Equal("33.33", BranelorFixture.Sql(App, "SELECT ROUND(completed_percent, 2) FROM call_statistics"));
	}

	[Fact]
	public void VocomoNBestFieldAndSaltErrorAnswerWellFormed()
	{
		var i = Turn("vxml2", "askfor(city)", "Which city?");
		i.mVoiceGatewayServer = "vocomo";
		i.mRecognitionExists = true;
		// One literal srgs grammar of two cities, boston and austin, bound to an n-best variable,
		// with the voice gateway set to vocomo.
		i.mDialog = new Dialog("askfor(city)", "", i.mDialog.Prompts, new[] { new Recognition("city", "", "default", "static", "srgs", "literal", "", "boston\naustin", "") }, true, App);
		i.mResponse.boundDialogVariable = new ArrayList { new NBestVar("city", "", "string", true, false) };
		string page = i.mVxml.SetOutput();
		// With vocomo, the field's namelist ends with "conf4 conf5", and the page carries no
		// n_noinput.
		Assert.Contains("conf4 conf5\"/>", page);
		Assert.DoesNotContain("n_noinput", page);

		var salt = New();
		salt.OpenApplication(App);
		salt.mSpeechInterfaceType = "salt";
		salt.mASP_URL = Url;
		salt.mSpeechUrlHome = "http://localhost:8080";
		salt.BeginSession(App);
		// An error after a call begun with BeginSession: the answer is an XML document with the
		// message in CDATA. The hangup that follows closes that call.
		page = salt.mMSS.Error("the line was lost");
		Assert.StartsWith("<?xml", page);
		Assert.Contains("<![CDATA[the line was lost]]>", page);
		Post(salt.mSessionID, "hang_up", "1");
	}

	// A transfer turn as the runtime maps doTransferCall
	static Interface Transfer(string type, string number)
	{
		var i = Turn(type, "transfercall(" + number + ")", "Transferring the call to " + number);
		i.mResponse.StringVars = new[] { Var("phone", "", number) };
		return i;
	}

	[Fact]
	public void TransferPagesDialTheNumberAndTheHangupClosesTheCall()
	{
		var vxml = Transfer("vxml2", "617-555-1234");
		vxml.mPhoneNetwork = "pstn";
		// On pstn the destination is "tel:" followed by the digits only, with the hyphens removed.
		Assert.Contains("dest=\"tel:6175551234\"", vxml.mVxml.SetOutput());
		// Building the transfer page already sets the call outcome.
		Assert.Equal("application abort transferred", vxml.mCallOutcome);
		var sip = Transfer("vxml2", "6175551234");
		sip.mPhoneNetwork = "sip";
		sip.mUseECR = true;
		// On sip with mUseECR the destination is the bare number, without "tel:".
		Assert.Contains("dest=\"6175551234\"", sip.mVxml.SetOutput());
		var salt = Transfer("salt", "617 555-1234");
		// In salt, the space and the hyphen are removed from the number.
		Assert.Contains("<transfer_call>6175551234</transfer_call>", salt.mMSS.SetOutput());
		Assert.Contains("return from phone transfer hangup", salt.mMSS.Hangup());
		Assert.Contains("Transferring the call to 6175551234", Transfer("html", "6175551234").mHtml.SetOutput());

		vxml.mCallLogType = "all";
		// With the call log type "all", the hangup after a transfer disconnects and writes one
		// turn row for the session.
		string hangup = vxml.mVxml.Hangup();
		Assert.Contains("return from phone transfer hangup", hangup);
		Assert.Contains("<disconnect/>", hangup);
		Assert.Equal("1", Log("SELECT COUNT(*) FROM call_session_turns", vxml.mSessionID));
	}

	[Fact]
	public void SaltDigitsGrammarListsEachLengthOnce()
	{
		var i = Turn("salt", "askfor(pin)", "Your pin?");
		i.mRecognitionExists = true;
		i.mDialog = new Dialog("askfor(pin)", "", i.mDialog.Prompts, new[] { new Recognition("pin", "", "default", "static", "srgs", "builtin", "", "digits", "") }, true, App);
		string page = i.mMSS.SetOutput();
		// With the builtin digits grammar, "Digit10" must occur exactly once on the page, and a
		// rule ending in "Digit1" must also be present.
		Assert.Equal(1, page.Split(new[] { "Digit10" }, StringSplitOptions.None).Length - 1);
		Assert.Contains("Digit1]]>", page);
	}
}
