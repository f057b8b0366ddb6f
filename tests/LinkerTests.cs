using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Diagnostics;
using System.IO;
using System.Xml;
using Xunit;

// The linker (003) as 004, 005 and 001 use it, into MariaDB, and the two forms' buttons; each test links its
// own copy of the sample under its own application name, so its database is its own.
public class LinkerTests : IDisposable
{
	const string Server = "DRIVER={MySQL ODBC 3.51 Driver};SERVER=localhost;USER=root;PASSWORD=;OPTION=3;DATABASE=";
	// Under the home folder: Mono's folder dialog picks a folder there, not one under /tmp
	readonly string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "link" + Guid.NewGuid().ToString("N"));
	/// <summary>
	/// Names the test created, so Dispose can drop their databases.
	/// </summary>
	readonly List<string> apps = new List<string>();

	public LinkerTests() => Directory.CreateDirectory(dir);

	public void Dispose()
	{
		Directory.Delete(dir, true);
		foreach (string name in apps)
			Query("mysql", "DROP DATABASE IF EXISTS " + name);
		// Every test application name starts with "linker".
		Query("metaphor_sessions30", "DELETE FROM call_log_databases WHERE application LIKE 'linker%'");
		Query("metaphor_sessions30", "DELETE FROM app_servers WHERE app_server_domain='linkertest.host'");
	}

	// A copy of the sample as <name>.mcm with application_name <name>, changed by edit; its database is dropped.
	string Sample(string name, Action<XmlDocument> edit = null)
	{
		var doc = new XmlDocument();
		doc.Load(Path.Combine(Path.GetDirectoryName(typeof(LinkerTests).Assembly.Location), "../../sample/sample.mcm"));
		doc.SelectSingleNode("//application_name").InnerText = name;
		edit?.Invoke(doc);
		string path = Path.Combine(dir, name + ".mcm");
		doc.Save(path);
		// Drops a database left by an earlier run before the test links.
		Query("mysql", "DROP DATABASE IF EXISTS " + name);
		apps.Add(name);
		return path;
	}

	/// <summary>
	/// The fragment may hold several siblings. It goes under the first node matching parent.
	/// </summary>
	static void Add(XmlDocument doc, string parent, string xml)
	{
		var fragment = doc.CreateDocumentFragment();
		fragment.InnerXml = xml;
		doc.SelectSingleNode(parent).AppendChild(fragment);
	}

	static string Query(string db, string sql)
	{
		using (var connection = new OdbcConnection(Server + db + ";"))
		{
			connection.Open();
			// Convert.ToString turns a null scalar into "".
			return Convert.ToString(new OdbcCommand(sql, connection).ExecuteScalar());
		}
	}

	static string Result(XmlDocument result, string xpath) => result.SelectSingleNode(xpath)?.InnerText;

	[Fact]
	public void LinkLoadsSampleIntoDatabasesAndCompilesIt()
	{
		string mcm = Sample("linkertest");
		var linker = new LinkMCM30.LinkMCM();
		Assert.Equal("<metaphor_project_linker><result>ok</result></metaphor_project_linker>", linker.Link(mcm).OuterXml);
		// The compiled assembly is written beside the .mcm file.
		Assert.True(File.Exists(Path.Combine(dir, "linkertest.dll")));
		// A second link replaces the rows instead of adding to them.
		Assert.Equal("ok", Result(linker.Link(mcm), "/metaphor_project_linker/result"));
		string counts = "SELECT CONCAT_WS(',',(SELECT COUNT(*) FROM variable_list),(SELECT COUNT(*) FROM recognition_list),(SELECT COUNT(*) FROM dialog_list),"
			+ "(SELECT COUNT(*) FROM prompt_list),(SELECT COUNT(*) FROM script_list),(SELECT COUNT(*) FROM application_list))";
		// After two links the counts are still one link's rows.
		Assert.Equal("7,2,2,5,2,1", Query("linkertest", counts));
		Assert.Equal("0", Query("linkertest", "SELECT COUNT(*) FROM call_sessions"));
		// The prompts are stored comma-separated, in the dialog's order.
		Assert.Equal("askfor_city_1,askfor_city_2", Query("linkertest", "SELECT prompt_list FROM dialog_list WHERE dialog_name='askfor(city)'"));
		Assert.Equal("session_turn_level", Query("linkertest", "SELECT value FROM configuration WHERE configuration='call_log_type'"));
		Assert.Equal(Server + "linkertest;", Query("metaphor_sessions30", "SELECT log_db_connection_string FROM call_log_databases WHERE application='linkertest'"));
	}

	[Fact]
	public void LinkOfBrokenScriptAnswersErrorsWithScriptAndLine()
	{
		string mcm = Sample("linkerbroken", doc => doc.SelectSingleNode("//script[name='say_goodbye']/plan").InnerText = "public void say_goodbye()\n{\n\t[prompt]Tell(goodbye);\n\tint x = cty;\n}");
		XmlDocument result = new LinkMCM30.LinkMCM().Link(mcm);
		Assert.StartsWith("say_goodbye(4): error CS0103:", Result(result, "//compilerError"));
		Assert.Equal("errors", Result(result, "/metaphor_project_linker/result"));
		// A database server the DB does not know stops the link at once.
		result = new LinkMCM30.LinkMCM().Link(Sample("linkernodb", doc => doc.SelectSingleNode("//database_server").InnerText = "oracle"));
		Assert.Equal("Database server oracle is not supported", Result(result, "//error/message"));
		Assert.Equal("errors", Result(result, "/metaphor_project_linker/result"));
	}

	[Fact]
	public void DecryptAndSaveKeepPlainXml()
	{
		var linker = new LinkMCM30.LinkMCM();
		string mcm = Sample("linkerfile"), copy = Path.Combine(dir, "copy.mcm");
		XmlDocument doc = linker.DecryptMCMFile(mcm);
		linker.SaveMCMFile(doc, copy);
		// The saved copy reads back the same, and it starts with an XML declaration, so it is
		// plain XML.
		Assert.Equal(doc.OuterXml, linker.DecryptMCMFile(copy).OuterXml);
		Assert.StartsWith("<?xml", File.ReadAllText(copy));
	}

	// Under Xvfb in a child process: makes the form, invokes its button handler, answers the chosen path in the
	// file or folder dialog the handler opens, and prints the form's text box (or the handler's exception).
	const string ClickScript = """
		using System.Reflection; using System.Windows.Forms;
		var flags = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;
		string[] a = Environment.GetEnvironmentVariable("CLICK").Split('|');
		var form = (Form)Activator.CreateInstance(Type.GetType(a[0])); form.Show();
		var timer = new Timer { Interval = 1000 };
		timer.Tick += (s, e) => { timer.Stop(); foreach (Form d in new System.Collections.ArrayList(Application.OpenForms)) if (d != form) {
			var all = new System.Collections.Generic.List<Control> { d }; Button ok = null;
			for (int i = 0; i < all.Count; i++) { foreach (Control c in all[i].Controls) all.Add(c); var p = all[i].GetType().GetProperty("SelectedPath", flags);
				if (p != null) p.SetValue(all[i], a[3]); if (all[i] is ComboBox) all[i].Text = a[3]; if (all[i] is Button && (all[i].Text == "OK" || all[i].Text == "Open")) ok = (Button)all[i]; }
			ok.PerformClick(); } };
		timer.Start();
		try { form.GetType().GetMethod(a[1], flags).Invoke(form, new object[] { null, EventArgs.Empty }); } catch (TargetInvocationException x) { Console.Write("[" + x.InnerException.Message + "]"); }
		Console.Write("[" + ((Control)form.GetType().GetField(a[2], flags).GetValue(form)).Text + "]");
		""";

	/// <summary>
	/// form is "Type, Assembly", and its assembly name picks the .exe to reference. box names the
	/// form's text field, and pick is the path the dialog gets.
	/// </summary>
	string Click(string form, string handler, string box, string pick)
	{
		string bin = Path.GetDirectoryName(typeof(LinkerTests).Assembly.Location), script = Path.Combine(dir, "click.csx");
		File.WriteAllText(script, ClickScript);
		// -a picks a free display, so parallel runs do not collide.
		var start = new ProcessStartInfo("xvfb-run", "-a csharp -r:" + Path.Combine(bin, form.Split(',')[1].Trim() + ".exe") + " -r:System.Windows.Forms " + script)
			{ UseShellExecute = false, RedirectStandardOutput = true };
		// Lets the form's assembly find its dependencies in the test output folder.
		start.EnvironmentVariables["MONO_PATH"] = bin;
		// Joined with "|", so no argument may contain "|".
		start.EnvironmentVariables["CLICK"] = string.Join("|", form, handler, box, pick);
		using (Process child = Process.Start(start))
		{
			// All output is read before waiting, so a full pipe cannot block the child.
			string output = child.StandardOutput.ReadToEnd();
			child.WaitForExit();
			return output;
		}
	}

	[Fact]
	public void LinkMcmFileButtonShowsResultThenDone()
	{
		string output = Click("LinkMcmApps30.AppForm, LinkMcmApps30", "LinkMcFileButton_Click", "LogTextBox", Sample("linkerform"));
		Assert.Matches("<result>ok</result>\\s*</metaphor_project_linker>\nDone.]", output);
	}

	// Without a licence the first file's check refuses in the log and nothing is linked.
	[Fact]
	public void LinkMcmDirectoryButtonRefusesWithoutLicence()
	{
		// Made only so the folder holds a file to link.
		Sample("linkerdir");
		string output = Click("LinkMcmApps30.AppForm, LinkMcmApps30", "LinkMcmDirectoryButton_Click", "LogTextBox", dir);
		Assert.EndsWith("[Invalid MCM license.\nDone.]", output);
		Assert.False(File.Exists(Path.Combine(dir, "linkerdir.dll")));
	}

	// The licence check comes before the folder dialog.
	[Fact]
	public void ConfigEditorUpdateRefusesWithoutLicence()
	{
		// A folder is passed, but the dialog is never answered because the check fails first.
		Assert.Contains("[Invalid License to run MCM]", Click("ConfigEditor.Form1, ConfigEditor", "Update_button_Click", "richTextBox1", dir));
	}

	[Fact]
	public void AppServerWithEmptyFieldsAndPromptWithSayAndVariableAreStored()
	{
		string mcm = Sample("linkerrows", doc =>
		{
			// CONCAT_WS skips NULLs, so the empty middle field in "m1,,p1" shows that the empty
			// user is stored as "".
			Add(doc, "//configuration", "<app_server_list><app_server><app_server_domain>linkertest.host</app_server_domain>"
				+ "<app_server_machine_name>m1</app_server_machine_name><app_server_user/><app_server_password>p1</app_server_password></app_server></app_server_list>");
			// In the XML this is one backslash. The say text keeps its quote and backslash, and
			// say_variable is stored empty when say is given.
			Add(doc, "//prompt_list", "<prompt><name>both</name><say>It's \\ here</say><say_variable>city</say_variable><say_audio_list/></prompt>");
		});
		Assert.Equal("ok", Result(new LinkMCM30.LinkMCM().Link(mcm), "/metaphor_project_linker/result"));
		Assert.Equal("m1,,p1", Query("metaphor_sessions30", "SELECT CONCAT_WS(',',machine_name,username,password) FROM app_servers WHERE app_server_domain='linkertest.host'"));
		Assert.Equal("It's \\ here|", Query("linkerrows", "SELECT CONCAT(say,'|',say_variable) FROM prompt_list WHERE prompt_name='both'"));
	}

	[Fact]
	public void GreekLiteralBecomesGrammarFileAndLiteralGoalsGiveOneItemPerLine()
	{
		const string love = "<recognition><concept>love</concept><language>el-GR</language><grammar_method>static</grammar_method>"
			+ "<grammar_syntax>srgs</grammar_syntax><grammar_type>literal</grammar_type><grammar>σ'αγαπώ\nναι</grammar></recognition>";
		string mcm = Sample("linkergrammar", doc =>
		{
			Add(doc, "//recognition_list", love);
			// The leading newline must not give an empty item.
			doc.SelectSingleNode("//recognition[concept='cities']/grammar").InnerText = "\nboston\nnew york";
			Add(doc, "//script[name='start']", "<recognized_goal_list><recognition_concept>cities</recognition_concept><recognition_concept>love</recognition_concept></recognized_goal_list>");
		});
		var linker = new LinkMCM30.LinkMCM();
		Assert.Equal("ok", Result(linker.Link(mcm), "/metaphor_project_linker/result"));
		string orient = Query("linkergrammar", "SELECT orient_grammar FROM application_list");
		Assert.Contains("<item>boston</item>\n\t\t\t<item>new york</item>", orient);
		// The URL (through the upper-case link of the setup) names the file the linker wrote.
		Assert.Contains("src=\"<url/>/grammars/el-GR/OSR2/tags_and_literals/love.grxml\"", orient);
		string grammar = File.ReadAllText(linker.GetApplicationHome() + "grammars/el-GR/OSR2/tags_and_literals/love.grxml");
		Assert.Contains("<item>σ'αγαπώ</item>", grammar);
		// After linking, a literal grammar is recorded as a file.
		Assert.Equal("file", Query("linkergrammar", "SELECT grammar_type FROM recognition_list WHERE concept='love'"));
		// A recognizer without a form of its own (microsoft, written under mss) gets the SRGS file as well.
		mcm = Sample("linkergrammarmss", doc => { doc.SelectSingleNode("//speech_recognition_type").InnerText = "microsoft"; Add(doc, "//recognition_list", love); });
		Assert.Equal("ok", Result(linker.Link(mcm), "/metaphor_project_linker/result"));
		Assert.Contains("<item>ναι</item>", File.ReadAllText(linker.GetApplicationHome() + "grammars/el-GR/mss/tags_and_literals/love.grxml"));
	}
}
