using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data.Odbc;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Web.Configuration;
using System.Xml;
using Alrerel.Common;
using ComponentArt.Web.UI;
using MCM_application_editor.Classes;
using Xunit;

// The editor (005) through the model its pages use (Alrerel.Common), outside the server: a copy of the
// sample as editor_sample.mcm is loaded into the tree, edited, saved and relinked; then the parser's rules.
public class EditorTests : IDisposable
{
	/// <summary>
	/// Callers append the database name and ";".
	/// </summary>
	const string Server = "DRIVER={MySQL ODBC 3.51 Driver};SERVER=localhost;USER=root;PASSWORD=;OPTION=3;DATABASE=";
	/// <summary>
	/// Read once, when the class is first used. Every application, audio and upload path below is
	/// built under this folder.
	/// </summary>
	static readonly string Home = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Metaphor Solutions\MCM30").GetValue("Home").ToString();
	// Every update makes the audio folder <Home>\audio\en-US\editor_sample.
	static readonly string Audio = Path.Combine(Home, "audio", "en-US", "editor_sample");
	static readonly string SampleFile = Path.Combine(Path.GetDirectoryName(typeof(EditorTests).Assembly.Location), "../../sample/sample.mcm");
	/// <summary>
	/// xUnit makes a new instance for each test, so each test works on its own copy in its own
	/// folder.
	/// </summary>
	readonly string dir = Path.Combine(Path.GetTempPath(), "editor" + Guid.NewGuid().ToString("N"));
	internal readonly string mcm;

	public EditorTests()
	{
		// web.config's appSettings. Once System.Web is in use (a Page exists), they are one cached collection.
		new System.Web.UI.Page();
		NameValueCollection s = WebConfigurationManager.AppSettings;
		// The cached collection is read-only. Clearing its non-public flag lets the settings below
		// be written, and they stay for the rest of the process.
		typeof(NameObjectCollectionBase).GetProperty("IsReadOnly", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(s, false);
		s["MCMVersion"] = "30";
		s["MCMApplicationRoot"] = "applications";
		s["MCMLinkedProductionApplicationRoot"] = @"applications\production";
		s["MCMLinkedDevelopmentApplicationRoot"] = @"applications\development";
		s["MCMAudioRoot"] = "audio";
		s["EditorTempWavFolder"] = @"editor\temp_wav";
		s["UserLogConnectionString"] = Server + "mcm_editor;";
		// Single-user mode is what OneUserAtATimeUntilIdle relies on.
		s["AllowMultipleUsers"] = "false";
		Directory.CreateDirectory(dir);
		mcm = Path.Combine(dir, "editor_sample.mcm");
		// Renaming the application keeps the database, the audio folder and the log rows under
		// editor_sample, apart from the sample's own.
		Edit(doc => doc.SelectSingleNode("//application_name").InnerText = "editor_sample", SampleFile);
	}

	public void Dispose()
	{
		Directory.Delete(dir, true);
		if (Directory.Exists(Audio))
			Directory.Delete(Audio, true);
		// Relinking on update creates the application's database and its call_log_databases row,
		// so both are removed here.
		Query("mysql", "DROP DATABASE IF EXISTS editor_sample");
		Query("metaphor_sessions30", "DELETE FROM call_log_databases WHERE application='editor_sample'");
	}

	/// <summary>
	/// Reads from the given file, or from the copy when none is given, and always saves to the
	/// copy.
	/// </summary>
	void Edit(Action<XmlDocument> change, string from = null)
	{
		var doc = new XmlDocument();
		doc.Load(from ?? mcm);
		change(doc);
		doc.Save(mcm);
	}

	/// <summary>
	/// The "?" markers are positional, so the values must come in the order the markers appear in
	/// the SQL.
	/// </summary>
	static void Query(string db, string sql, params object[] values)
	{
		using (var connection = new OdbcConnection(Server + db + ";"))
		{
			connection.Open();
			var command = new OdbcCommand(sql, connection);
			foreach (object value in values)
				command.Parameters.AddWithValue("?", value);
			command.ExecuteNonQuery();
		}
	}

	/// <summary>
	/// The roots are the file's own node followed by one node per linked production application.
	/// </summary>
	TreeViewNode[] Tree() => new MCMFile(TreeNodeIdManager.NextId, "editor_sample", "Editor sample", mcm, false).GenerateTreeNodes(false, "");

	/// <summary>
	/// Finds the first match, parents before children, or null if no node has that text.
	/// </summary>
	static TreeViewNode Find(TreeViewNode node, string text) =>
		node.Text == text ? node : node.Nodes.Cast<TreeViewNode>().Select(c => Find(c, text)).FirstOrDefault(n => n != null);

	// The element behind a tree node, as the detail pages take it (a clone from the registry).
	static T Element<T>(TreeViewNode root, string text) where T : MCMLanguageElement =>
		(T)TreeNodeIdManager.GetRegisteredElement(Convert.ToInt32(Find(root, text).ID));

	static TextPart Part(MCMPrompt prompt, int index) => (TextPart)prompt.SayTextParts[index];

	static string Parts(MCMPrompt prompt) =>
		string.Join(" | ", prompt.SayTextParts.Cast<TextPart>().Select(p => p.Type + ":" + (p.Type == TextPartType.Variable ? p.Name : p.Text)));

	/// <summary>
	/// An empty list means the update and its relink succeeded. The change files go to the test
	/// folder's delta.
	/// </summary>
	ArrayList Update(MCMLanguageElement element)
	{
		var errors = new ArrayList();
		if (element is MCMDialog dialog)
			new LinkManager().UpdateDialog(dialog, dialog.MCMFile, Path.Combine(dir, "delta"), errors);
		else
			new LinkManager().UpdateBusinessVariable((MCMBusinessVariable)element, element.MCMFile, Path.Combine(dir, "delta"), errors);
		return errors;
	}

	[Fact]
	public void OneUserAtATimeUntilIdle()
	{
		// A leftover active user would make the first access fail.
		Query("mcm_editor", "DELETE FROM user_log");
		// Counts the server's open connections to mcm_editor, so a connection left open by an
		// access check shows up.
		Func<object> open = () => OdbcHelper.ExecuteDataset(Server + "mysql;", "SELECT COUNT(*) FROM information_schema.PROCESSLIST WHERE DB='mcm_editor'").Tables[0].Rows[0][0];
		object before = open();
		try
		{
			Assert.True(UserAuthentication.AllowUserAccess("", "10.0.0.1"));
			// A second address is refused while the first one is still active.
			Assert.False(UserAuthentication.AllowUserAccess("", "10.0.0.2"));
			Assert.True(UserAuthentication.AllowUserAccess("", "10.0.0.1"));
			// Moving the last activity 16 minutes back puts the first user past the idle limit.
			Query("mcm_editor", "UPDATE user_log SET date_time_last_active = ?", DateTime.UtcNow.AddMinutes(-16).ToString("yyyy-MM-dd HH:mm:ss"));
			Assert.True(UserAuthentication.AllowUserAccess("", "10.0.0.2"));
			// Each insert or update closes its connection.
			Assert.Equal(before, open());
		}
		finally
		{
			Query("mcm_editor", "DELETE FROM user_log");
		}
	}

	[Fact]
	public void ListNamesApplicationsByFileNameAtAnyDepth()
	{
		// The file name differs from the application_name inside it, so the listed name must come
		// from the file name.
		string dev = Path.Combine(Home, "applications", "development", "editor_dev.mcm");
		File.Copy(mcm, dev, true);
		try
		{
			MCMFileManager.RepopulateFiles("");
			var names = MCMFileManager.GetMCMFiles("").Cast<MCMFile>().Select(f => f.Name).ToList();
			Assert.Contains("editor_dev", names);
			Assert.All(names, n => Assert.DoesNotContain("/", n));
		}
		finally
		{
			File.Delete(dev);
		}
	}

	[Fact]
	public void TreeHoldsScriptsFunctionsDialogsCallsVariablesAndLinkedApps()
	{
		// The copy becomes a linked production application named editor_lib. The start script's
		// goodbye call is routed through it, so the tree shows a linked call.
		string lib = Path.Combine(Home, "applications", "production", "editor_lib.mcm");
		File.Copy(mcm, lib, true);
		Edit(doc =>
		{
			var name = doc.CreateElement("application_name");
			name.InnerText = "editor_lib";
			doc.SelectSingleNode("//production_applications").AppendChild(name);
			var plan = doc.SelectSingleNode("//script[name='start']/plan");
			plan.InnerText = plan.InnerText.Replace("say_goodbye();", "editor_lib.say_goodbye();");
		});
		try
		{
			MCMFileManager.RepopulateFiles("");
			TreeViewNode[] roots = Tree();
			// Display names come from application names: underscores become spaces and the first
			// letter is capitalized.
			Assert.Equal(new[] { "Editor sample", "Editor lib" }, roots.Select(r => r.Text));
			// The script's first child is its function, whose children are its steps in plan
			// order.
			TreeViewNode start = Find(Find(roots[0], "Scripts"), "Start").Nodes[0];
			Assert.Equal(new[] { "Tell Greeting", "Askfor city", "Askfor confirmed", "Editor lib: say goodbye" }, start.Nodes.Cast<TreeViewNode>().Select(n => n.Text));
			// A linked call expands in place through script, while a dialog opens its detail page
			// with the node id.
			Assert.Equal("javascript:expandLinkedFunctionNode(" + start.Nodes[3].ID + ")", start.Nodes[3].NavigateUrl);
			Assert.Equal("../Pages/mcm_dialog_detail.aspx?id=" + start.Nodes[1].ID, start.Nodes[1].NavigateUrl);
			Assert.Equal("city", Find(roots[0], "Business variables").Nodes[0].Text);
			// A call's text names its function node: in its root, or after "<root>: " for a linked call (the tree page's jump).
			TreeViewNode libScripts = Find(roots[1], "Scripts");
			// The lib copy keeps the local say_goodbye() call, so its text matches the function
			// node of the second script.
			Assert.Equal(libScripts.Nodes[1].Nodes[0].Text, libScripts.Nodes[0].Nodes[0].Nodes[3].Text);
			Assert.Equal(roots[1].Text + ": " + libScripts.Nodes[1].Nodes[0].Text, start.Nodes[3].Text, ignoreCase: true);
			Assert.True(Element<MCMDialog>(roots[1], "Askfor city").MCMFile.IsLinkedApp);
		}
		finally
		{
			File.Delete(lib);
		}
	}

	[Fact]
	public void DialogUpdateSavesMainAndHelpTextAndRelinks()
	{
		// Prompts[0] holds the main text and Prompts[1] the help text.
		MCMDialog dialog = Element<MCMDialog>(Tree()[0], "Askfor city");
		Part(dialog.Prompts[0], 0).Text = "Which city please?";
		Part(dialog.Prompts[1], 0).Text = "Say a city, for example Boston.";
		Assert.Empty(Update(dialog));
		// Reads a new tree, so the check sees what was saved and not the edited clone.
		dialog = Element<MCMDialog>(Tree()[0], "Askfor city");
		Assert.Equal("Which city please?", Part(dialog.Prompts[0], 0).Text);
		Assert.Equal("Say a city, for example Boston.", Part(dialog.Prompts[1], 0).Text);
	}

	[Fact]
	public void TellDialogUpdateKeepsItsTextAndPunctuationParts()
	{
		// Bars give the parts Welcome, ",", "caller", "(city)" and "." in that order. Index 2
		// below is "caller".
		Edit(doc => doc.SelectSingleNode("//prompt[name='greeting']/say").InnerText = "Welcome | , | caller (city) | .");
		MCMDialog dialog = Element<MCMDialog>(Tree()[0], "Tell Greeting");
		Part(dialog.Prompts[0], 2).Text = "dear caller";
		Assert.Empty(Update(dialog));
		Assert.Equal("Text:Welcome | Punctionation:, | Text:dear caller | Variable:(city) | Punctionation:.",
			Parts(Element<MCMDialog>(Tree()[0], "Tell Greeting").Prompts[0]));
	}

	[Fact]
	public void VariableUpdateSavesItsValue()
	{
		MCMBusinessVariable variable = Element<MCMBusinessVariable>(Tree()[0], "city");
		variable.Value = "Boston";
		Assert.Empty(Update(variable));
		Assert.Equal("Boston", Element<MCMBusinessVariable>(Tree()[0], "city").Value);
	}

	[Fact]
	public void UploadedWavMovesIntoTheAudioFolderOnUpdate()
	{
		Directory.CreateDirectory(Path.Combine(Home, "editor", "temp_wav"));
		File.WriteAllBytes(Path.Combine(Home, "editor", "temp_wav", "editor_test.wav"), new byte[] { 1, 2, 3 });
		MCMDialog dialog = Element<MCMDialog>(Tree()[0], "Tell Greeting");
		// TempWavFile names a file in the upload folder. The update moves it into the
		// application's audio folder.
		Part(dialog.Prompts[0], 0).TempWavFile = "editor_test.wav";
		Assert.Empty(Update(dialog));
		// Stored as a full path with backslashes, under Home.
		string wav = Home + @"\audio\en-US\editor_sample\editor_test.wav";
		Assert.Equal(wav, Part(Element<MCMDialog>(Tree()[0], "Tell Greeting").Prompts[0], 0).WavFile);
		Assert.True(File.Exists(Path.Combine(Audio, "editor_test.wav")));
	}

	[Fact]
	public void BrokenScriptGivesLinkerErrorsAndKeepsTheFile()
	{
		Edit(doc =>
		{
			var plan = doc.SelectSingleNode("//script[name='say_goodbye']/plan");
			// The error goes into a different script. The update relinks the whole application, so
			// it fails even though the dialog itself is valid.
			plan.InnerText = plan.InnerText.Replace("Tell(goodbye);", "Tell(goodbye);\n\tundefined_call(;");
		});
		// Shows that a failed relink leaves the file unchanged.
		string before = File.ReadAllText(mcm);
		MCMDialog dialog = Element<MCMDialog>(Tree()[0], "Askfor city");
		Part(dialog.Prompts[0], 0).Text = "Changed";
		ArrayList errors = Update(dialog);
		Assert.NotEmpty(errors);
		Assert.Contains("error", ((LinkerError)errors[0]).Message);
		Assert.Equal(before, File.ReadAllText(mcm));
	}

	// The parser on one application's XML; the lists it fills, by position.
	const int Scripts = 2, Dialogs = 4, Prompts = 5, Variables = 6;

	/// <summary>
	/// Also fills production_applications, so calls into those applications are read as linked
	/// calls.
	/// </summary>
	static ArrayList Parse(string application, int which, string production = "")
	{
		var doc = new XmlDocument();
		doc.LoadXml("<metaphor_project><configuration><linked_application_list><production_applications>" + production
			+ "</production_applications></linked_application_list></configuration><speech_application_list><application>"
			+ application + "</application></speech_application_list></metaphor_project>");
		var lists = Enumerable.Range(0, 7).Select(i => new ArrayList()).ToArray();
		new MCMFileParser().ParseMCMApplication(doc, lists[0], lists[1], lists[2], lists[3], lists[4], lists[5], lists[6], new MCMFile(0, "t", "T", "t.mcm", false));
		return lists[which];
	}

	static MCMPrompt Prompt(string say, params string[] audio) =>
		(MCMPrompt)Parse("<prompt_list><prompt><name>p</name>" + say + "<say_audio_list>"
			+ string.Concat(audio.Select(a => "<say_audio_file>" + a + "</say_audio_file>")) + "</say_audio_list></prompt></prompt_list>", Prompts)[0];

	[Fact]
	public void SayTextSplitsAtBarsParenthesesAndPunctuationWithAudioPerTextPart()
	{
		// Audio files go to the text parts in order. Variable and punctuation parts get "", so
		// three files fit three text parts.
		MCMPrompt prompt = Prompt("<say>Hello|world (name) , | welcome | .</say>", "a.wav", "b.wav", "c.wav");
		Assert.Equal("Text:Hello | Text:world | Variable:(name) | Punctionation:, | Text:welcome | Punctionation:.", Parts(prompt));
		Assert.Equal(new[] { "a.wav", "b.wav", "", "c.wav", "", "" }, prompt.SayTextParts.Cast<TextPart>().Select(p => p.WavFile));
		// A leading bar yields no empty part.
		Assert.Equal("Text:Hi", Parts(Prompt("<say>|Hi</say>")));
		Assert.Equal("", Parts(Prompt("<say_variable>x</say_variable>")));
		// More audio files than text parts throws a plain Exception; Assert.Throws requires that
		// exact type.
		Assert.Throws<Exception>(() => Prompt("<say>Hello</say>", "a.wav", "b.wav"));
	}

	[Fact]
	public void DialogsTakeTheirPromptsIntoTwoSlots()
	{
		ArrayList dialogs = Parse("<dialog_list><dialog><name>askfor(x)</name><prompt_name_list><prompt_name>askfor_x</prompt_name></prompt_name_list></dialog></dialog_list>"
			+ "<prompt_list><prompt><name>askfor_x</name><say>X?</say></prompt><prompt><name>hi</name><say>Hi</say></prompt></prompt_list>", Dialogs);
		MCMDialog askfor = (MCMDialog)dialogs[0];
		// A dialog that lists one prompt gets a second, empty slot named prompt2.
		Assert.Equal(new[] { "askfor_x", "prompt2" }, askfor.Prompts.Select(p => p.Name));
		Assert.Equal("Text:X?", Parts(askfor.Prompts[0]));
		Assert.Empty(askfor.Prompts[1].SayTextParts);
		Assert.Equal(DialogType.AskFor, askfor.DialogType);
		// A prompt on its own makes no dialog.
		Assert.Single(dialogs);
	}

	[Fact]
	public void ScriptsGiveFunctionsWithTheirDialogsCallsAndLinkedCalls()
	{
		// help(x) resolves to my_help's function, and lib.other(1) is linked because lib is a
		// production application. The commented-out call and unknown() give no element.
		ArrayList scripts = Parse("<prompt_list><prompt><name>hi</name><say>Hi</say></prompt></prompt_list>"
			+ "<dialog_list><dialog><name>askfor(x)</name></dialog></dialog_list><script_list>"
			+ "<script><name>start</name><plan>public override void start()\n{\n\t[dialog]AskFor(x);\n\t[prompt]Tell(hi);\n\thelp(x);\n\t// help(x);\n\tlib.other(1);\n\tunknown();\n}</plan></script>"
			+ "<script><name>my_help</name><plan>public void help(int x)\n{\n}</plan></script></script_list>", Scripts, "<application_name>lib</application_name>");
		// Underscores become spaces and the first letter is capitalized.
		Assert.Equal(new[] { "Start", "My help" }, scripts.Cast<MCMScript>().Select(s => s.DisplayName));
		Assert.Equal("Help: x", ((MCMFunction)((MCMScript)scripts[1]).LanguageElements[0]).DisplayName);
		var start = (MCMFunction)((MCMScript)scripts[0]).LanguageElements[0];
		Assert.Equal(new[] { "Dialog:askfor(x)", "Dialog:tell(hi)", "FunctionCall:Help: x", "LinkedFunctionCall:Lib: other: 1" },
			start.LanguageElements.Cast<MCMLanguageElement>().Select(e => e.Type + ":" + (e.Type == ElementType.Dialog ? e.Name : e.DisplayName)));
	}

	[Fact]
	public void OnlyBusinessVariablesAreListedAndAnUnknownTypeFails()
	{
		// Empty category shows as "none" and a_b as "a b". The variable that is not a business
		// variable is left out.
		ArrayList variables = Parse("<variable_list><variable><name>a_b</name><category></category><value_type>integer</value_type><value>5</value><is_business_variable>true</is_business_variable></variable>"
			+ "<variable><name>c</name><category>x</category><value_type>string</value_type><is_business_variable>false</is_business_variable></variable></variable_list>", Variables);
		var variable = (MCMBusinessVariable)variables.Cast<object>().Single();
		Assert.Equal("a b|none|Integer|5", string.Join("|", variable.DisplayName, variable.Category, variable.VariableType, variable.Value));
		// value_type date is not accepted.
		Assert.Throws<ApplicationException>(() => Parse("<variable_list><variable><name>d</name><category>x</category><value_type>date</value_type><is_business_variable>true</is_business_variable></variable></variable_list>", Variables));
	}
}

// The editor served by start-web.sh, as a browser uses it: a business variable of the sample recorded by
// phone three times in a row against the phone-recording stand-in (stubs/PhoneRecording), and given an upload.
public class RecordPromptTests : IDisposable
{
	const string Pages = "http://localhost:8080/MCM_application_editor/Pages/";
	/// <summary>
	/// One cookie container keeps the session, and with it the selected element, across requests.
	/// </summary>
	readonly CookieContainer cookies = new CookieContainer();
	readonly Process recorder;

	public RecordPromptTests()
	{
		// Dispose stops the same server by matching its port, 9005.
		PlaceCallStandIn.Bash("bash start-web.sh /MCM_application_editor /srv/mcm30/MCM_application_editor 9005");
		recorder = Process.Start(new ProcessStartInfo("mono", "stubs/PhoneRecording/bin/PhoneRecording.exe")
			{ WorkingDirectory = ScriptManagerFixture.Root, UseShellExecute = false, RedirectStandardOutput = true });
		// Blocks until the recorder prints its first line, so no test reaches it before it is
		// running.
		recorder.StandardOutput.ReadLine();
	}

	public void Dispose()
	{
		recorder.Kill();
		PlaceCallStandIn.Bash("kill $(pgrep -f 'fastcgi-mono-server4.exe.*tcp:127.0.0.1:9005')");
	}

	string Http(string page, string form = null, string type = "application/x-www-form-urlencoded")
	{
		var request = (HttpWebRequest)WebRequest.Create(Pages + page);
		request.CookieContainer = cookies;
		request.Timeout = 70000;
		if (form != null)
		{
			request.Method = "POST";
			request.ContentType = type;
			using (var writer = new StreamWriter(request.GetRequestStream()))
				writer.Write(form);
		}
		using (WebResponse response = request.GetResponse())
			return new StreamReader(response.GetResponseStream()).ReadToEnd();
	}

	/// <summary>
	/// Takes the first tag where name comes before value. Gives "" when there is none.
	/// </summary>
	static string Value(string page, string name) => Regex.Match(page, "name=\"" + name + "\"[^>]*value=\"([^\"]*)\"").Groups[1].Value;

	static string Field(string page, string name) => name + "=" + Uri.EscapeDataString(Value(page, name));

	// Opens the sample's first business variable, as the tree's link does.
	void SelectVariable()
	{
		// The same steps as the tree's link: the sample's id, its tree, then the detail page,
		// which puts the variable into the session.
		string id = Regex.Match(Http("ManageApplications.aspx"), "<option value=\"(\\d+)\">sample<").Groups[1].Value;
		string tree = Http("MCM_application_tree_ca.aspx?McmFileId=" + id + "&ShowInternalFunctions=false");
		Http("mcm_variable_detail.aspx?id=" + Regex.Match(tree, "mcm_variable_detail.aspx\\?Id=(\\d+)").Groups[1].Value);
	}

	string Upload(string file)
	{
		// The form needs this page's view state and event validation, so it is fetched before each
		// post. The file body is only "RIFF".
		string page = Http("UploadWavFile.aspx?ElementType=5");
		string form = string.Concat(new[] { "__VIEWSTATE", "__EVENTVALIDATION", "hElementType", "bUpload" }.Select(n =>
			"--b\r\nContent-Disposition: form-data; name=\"" + n + "\"\r\n\r\n" + Value(page, n) + "\r\n"));
		return Http("UploadWavFile.aspx?ElementType=5", form + "--b\r\nContent-Disposition: form-data; name=\"fFile\"; filename=\"" + file
			+ "\"\r\nContent-Type: application/octet-stream\r\n\r\nRIFF\r\n--b--\r\n", "multipart/form-data; boundary=b");
	}

	[Fact]
	public void UploadTakesOnlyAWavFile()
	{
		SelectVariable();
		try
		{
			Assert.Contains("successfully uploaded", Upload("upload_test.wav"));
			Assert.DoesNotContain("successfully uploaded", Upload("upload_test.txt"));
			// A rejected file is not written to the upload folder.
			Assert.False(File.Exists("/srv/mcm30/editor/temp_wav/upload_test.txt"));
		}
		finally
		{
			File.Delete("/srv/mcm30/editor/temp_wav/upload_test.wav");
			File.Delete("/srv/mcm30/editor/temp_wav/upload_test.txt");
		}
	}

	[Fact]
	public void ThreePhoneRecordingsInARowAreSaved()
	{
		SelectVariable();
		for (int n = 0; n < 3; n++)
		{
			// Each recording posts the view state of a new GET.
			string page = Http("RecordPrompt.aspx?ElementType=5");
			string form = string.Join("&", Field(page, "__VIEWSTATE"), Field(page, "__EVENTVALIDATION"), Field(page, "bCallMe"), "tbPhone=555-1234");
			Assert.Contains("The phone recording has been saved.", Http("RecordPrompt.aspx?ElementType=5", form));
		}
	}
}
