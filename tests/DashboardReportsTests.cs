using System;
using System.Collections.Specialized;
using System.Data.Odbc;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Web;
using System.Web.Configuration;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using Reports;
using WelneNix.Classes;
using WelneNix.Controls;
using Xunit;

// The dashboard (006) and the reports site (008) on MariaDB test databases loaded from the writers' schema:
// drtest_sessions (003 and 010 session.sql) and drtest_app (003 and 010 application.sql).
public class DashboardReportsFixture : IDisposable
{
	public DashboardReportsFixture()
	{
		// Until HttpRuntime is up, each read of the settings gives a fresh copy and a setting made in one is lost.
		System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(HttpRuntime).TypeHandle);
		string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../.."));
		foreach (string db in new[] { "drtest_sessions", "drtest_app" })
		{
			Mariadb("", "DROP DATABASE IF EXISTS " + db + "; CREATE DATABASE " + db);
			string kind = db == "drtest_app" ? "application" : "session";
			foreach (string part in new[] { "LinkMCM30", "com.alrerel.mcm.BRANELOR" })
				Mariadb(db, File.ReadAllText(Path.Combine(root, part, "src/sql", kind + ".sql")));
		}
	}

	public void Dispose() => Mariadb("", "DROP DATABASE drtest_sessions; DROP DATABASE drtest_app");

	static void Mariadb(string db, string sql)
	{
		var p = Process.Start(new ProcessStartInfo("mariadb", "-uroot " + db) { RedirectStandardInput = true, UseShellExecute = false });
		p.StandardInput.Write(sql);
		p.StandardInput.Close();
		p.WaitForExit();
		Assert.Equal(0, p.ExitCode);
	}
}

public class DashboardReportsTests : IClassFixture<DashboardReportsFixture>, IDisposable
{
	const string Dsn = "DRIVER={MySQL ODBC 3.51 Driver};SERVER=localhost;USER=root;PASSWORD=;OPTION=3;DATABASE=";
	readonly string savedConnection = WebConfigurationManager.AppSettings["ConnectionString"];

	public void Dispose()
	{
		Setting("ConnectionString", savedConnection);
		pages.Clear();
	}

	// web.config's appSettings: the sessions database for 006, metaphor_sessions30 (swapped by WebForm1) for 008.
	// Once System.Web is in use, the settings come through WebConfigurationManager.
	static void Setting(string key, string value)
	{
		NameValueCollection s = WebConfigurationManager.AppSettings;
		typeof(NameObjectCollectionBase).GetProperty("IsReadOnly", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(s, false);
		s[key] = value;
	}

	static void Sql(string db, string sql)
	{
		using (var c = new OdbcConnection(Dsn + db + ";"))
		{
			c.Open();
			foreach (string statement in sql.Split(new[] { "; " }, StringSplitOptions.None))
				new OdbcCommand(statement, c).ExecuteNonQuery();
		}
	}

	static object Get(object o, string field) => Field(o.GetType(), field).GetValue(o);
	static void Set(object o, string field, object value) => Field(o.GetType(), field).SetValue(o, value);
	static FieldInfo Field(Type t, string name) => t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public) ?? Field(t.BaseType, name);
	static object Call(object o, string method, params object[] args) =>
		o.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, args.Length == 0 ? null : args);

	static HttpContext context;
	static readonly System.Collections.Generic.List<Page> pages = new System.Collections.Generic.List<Page>();

	// A request with a session, as the server gives the pages (HttpContext.Current stays unset: with it, the settings are looked up by request path).
	static HttpContext Web(string query = "")
	{
		var ctx = new HttpContext(new HttpRequest("page.aspx", "http://localhost/DorviVel/Pages/page.aspx", query), new HttpResponse(new StringWriter()));
		SessionStateUtility.AddHttpSessionStateToContext(ctx, new HttpSessionStateContainer("t", new SessionStateItemCollection(),
			new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
		foreach (Page p in pages)
		{
			Set(p, "_context", ctx);
			Set(p, "_request", ctx.Request);
			Set(p, "_response", ctx.Response);
		}
		return context = ctx;
	}

	// A user control with its fields filled the way its .ascx declares them.
	static T Control<T>(params (string id, Control c)[] fields) where T : UserControl, new()
	{
		var uc = new T { Page = new Page() };
		pages.Add(uc.Page);
		foreach (var f in fields)
		{
			f.c.ID = f.id;
			Set(uc, f.id, f.c);
			uc.Controls.Add(f.c);
		}
		Call(uc, "InitializeComponent");
		return uc;
	}

	class Template : ITemplate
	{
		readonly Func<Control>[] make;
		public Template(params Func<Control>[] make) { this.make = make; }
		public void InstantiateIn(Control c) { foreach (var m in make) c.Controls.Add(m()); }
	}

	static void Dashboard(string sql)
	{
		Setting("ConnectionString", Dsn + "drtest_sessions;");
		Sql("drtest_sessions", "DELETE FROM sessions; DELETE FROM call_log_databases; DELETE FROM app_servers");
		Sql("drtest_app", "DELETE FROM configuration");
		if (sql != null) Sql("drtest_sessions", sql);
	}

	const string TwoCalls = "INSERT INTO sessions (session_id, application, interface_type, call_start_date_time, script_output, is_recognition_on, " +
		"event_type, turn_number, user_input, recognition_confidence, recognition_matched) VALUES " +
		"('s1', 'drtest_app', 'html', '2026-03-07 10:00:00', 'Welcome', 1, 'noinput', 2, 'yes', 0.87, 1), " +
		"('s2', 'drtest_app', 'vxml', '2026-03-07 10:05:00', 'Say a number', 0, NULL, 1, NULL, 0.5, 1)";

	[Fact]
	public void SessionCountSamplesTheLiveCalls()
	{
		Dashboard(TwoCalls);
		Assert.Equal(2, PerformanceMonitor.GetNumberOfSessions());
	}

	[Fact]
	public void SamplingGoesOnWhileTheSessionsDatabaseCannotBeRead()
	{
		foreach (string q in new[] { "cpuValues", "memoryValues", "sessionValues" })
			Field(typeof(PerformanceMonitor), q).SetValue(null, new System.Collections.Queue());
		Field(typeof(PerformanceMonitor), "cpuCounter").SetValue(null, new PerformanceCounter("Processor", "% Processor Time", "_Total"));
		Field(typeof(PerformanceMonitor), "memoryCounter").SetValue(null, new PerformanceCounter("Memory", "Pages/sec"));
		Setting("ConnectionString", Dsn + "drtest_missing;");
		typeof(PerformanceMonitor).GetMethod("GatherStatistics", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { null });
		Assert.Single(PerformanceMonitor.CPUUtilization);
		Assert.Empty(PerformanceMonitor.SessionUtilization);
		PerformanceMonitor.Destroy();
	}

	DashboardHeader Header()
	{
		var h = Control<DashboardHeader>(("tbRefreshRate", new TextBox()), ("ddDatabase", new DropDownList()), ("ddLogLevel", new DropDownList()),
			("bSetRefresh", new Button()), ("ddAppServers", new DropDownList()), ("lLogLevel", new Label()));
		Web();
		return h;
	}

	[Fact]
	public void HeaderListsApplicationsAndAppServersAndShowsTheLogLevelOfTheChosenOne()
	{
		Dashboard("INSERT INTO call_log_databases VALUES ('drtest_app', '" + Dsn + "drtest_app;'); " +
			"INSERT INTO app_servers (app_server_domain, username, password) VALUES ('host2', 'u', 'p')");
		Sql("drtest_app", "INSERT INTO configuration VALUES ('call_log_type', 'session_turn_level')");
		var h = Header();
		Call(h, "Page_Load", null, EventArgs.Empty);
		var apps = (DropDownList)Get(h, "ddDatabase");
		Assert.Equal(new[] { "select one", "drtest_app" }, new[] { apps.Items[0].Text, apps.Items[1].Text });
		Assert.Equal("host2", ((DropDownList)Get(h, "ddAppServers")).Items[1].Value);
		Assert.Equal("10", ((TextBox)Get(h, "tbRefreshRate")).Text);
		Assert.False(((DropDownList)Get(h, "ddLogLevel")).Visible);

		apps.SelectedValue = "drtest_app";
		Call(h, "ddDatabase_SelectedIndexChanged", null, EventArgs.Empty);
		Assert.Equal("session_turn_level", ((DropDownList)Get(h, "ddLogLevel")).SelectedValue);
		Assert.True(((DropDownList)Get(h, "ddLogLevel")).Visible);
		Assert.Null(context.Response.RedirectLocation);
	}

	[Fact]
	public void ChoosingAnAppServerOpensItWithItsAccountEscapedInTheAddress()
	{
		Dashboard("INSERT INTO app_servers (app_server_domain, username, password) VALUES ('host2', 'ops', 'p@ss:1')");
		var h = Header();
		Call(h, "Page_Load", null, EventArgs.Empty);
		((DropDownList)Get(h, "ddAppServers")).SelectedValue = "host2";
		Call(h, "ddAppServers_SelectedIndexChanged", null, EventArgs.Empty);
		Assert.Contains("top.location.href = 'http://ops:p%40ss%3A1@host2/", (string)Get(Get(h.Page.ClientScript, "startupScriptBlocks"), "Script"));
	}

	[Theory]
	[InlineData("INSERT INTO configuration VALUES ('call_log_type', 'all')", "The current call log type configured for the selected application is invalid.")]
	[InlineData(null, "Unable to determine the log level")]
	public void ChoosingAnApplicationWithoutAValidLogLevelOpensTheErrorPage(string configuration, string message)
	{
		Dashboard("INSERT INTO call_log_databases VALUES ('drtest_app', '" + Dsn + "drtest_app;')");
		if (configuration != null) Sql("drtest_app", configuration);
		var h = Header();
		((DropDownList)Get(h, "ddLogLevel")).DataSource = new[] { "session_level", "session_turn_level" };
		((DropDownList)Get(h, "ddLogLevel")).DataBind();
		((DropDownList)Get(h, "ddDatabase")).Items.Add("drtest_app");
		Call(h, "ddDatabase_SelectedIndexChanged", null, EventArgs.Empty);
		Assert.Contains("Pages/Error.aspx?error=" + message, context.Response.RedirectLocation);
	}

	[Fact]
	public void ChangingTheLogLevelUpdatesTheApplicationsConfiguration()
	{
		Dashboard("INSERT INTO call_log_databases VALUES ('drtest_app', '" + Dsn + "drtest_app;')");
		Sql("drtest_app", "INSERT INTO configuration VALUES ('call_log_type', 'session_turn_level')");
		var h = Header();
		((DropDownList)Get(h, "ddDatabase")).Items.Add("drtest_app");
		((DropDownList)Get(h, "ddLogLevel")).Items.Add("session_level");
		Call(h, "ddLogLevel_SelectedIndexChanged", null, EventArgs.Empty);
		var ds = OdbcHelper.ExecuteDataset(Dsn + "drtest_app;", "select value from configuration where configuration='call_log_type'");
		Assert.Equal("session_level", ds.Tables[0].Rows[0][0]);
	}

	DashboardDetailHeader Detail()
	{
		var list = new DataList
		{
			ItemTemplate = new Template(Array.ConvertAll("lSessionId lApplication lInterface lCallStart lTurn lTurnEnd lPrompt lRecoOn lUserInput lRecoConf lMatched lEventType lEventValue".Split(' '),
				id => (Func<Control>)(() => new Label { ID = id })))
		};
		var d = Control<DashboardDetailHeader>(("lActiveSessions", new Label()), ("lEarliestCallStart", new Label()), ("lLatestCallStart", new Label()),
			("lbtShowDetails", new LinkButton()), ("dlSessions", list));
		Web();
		return d;
	}

	[Fact]
	public void DetailCountsTheCallsAndTheirEarliestAndLatestStart()
	{
		Dashboard(TwoCalls);
		var d = Detail();
		Call(d, "GenerateHeaderStatistics");
		Assert.Equal("2", ((Label)Get(d, "lActiveSessions")).Text);
		Assert.Equal(new DateTime(2026, 3, 7, 10, 0, 0).ToString(), ((Label)Get(d, "lEarliestCallStart")).Text);
		Assert.Equal(new DateTime(2026, 3, 7, 10, 5, 0).ToString(), ((Label)Get(d, "lLatestCallStart")).Text);

		Dashboard(null);
		Call(d, "GenerateHeaderStatistics");
		Assert.Equal(new[] { "0", "n/a", "n/a" }, new[] { ((Label)Get(d, "lActiveSessions")).Text, ((Label)Get(d, "lEarliestCallStart")).Text, ((Label)Get(d, "lLatestCallStart")).Text });
	}

	[Fact]
	public void ShowDetailsListsEachCallWithRecognitionFieldsOnlyWhenRecognitionIsOn()
	{
		Dashboard(TwoCalls);
		var d = Detail();
		Call(d, "lbtShowDetails_Click", null, EventArgs.Empty);
		var list = (DataList)Get(d, "dlSessions");
		Func<int, string, string> cell = (i, id) => ((Label)list.Items[i].FindControl(id)).Text;
		Assert.Equal("true", context.Session["showDetail"]);
		Assert.Equal("Hide Details", ((LinkButton)Get(d, "lbtShowDetails")).Text);
		Assert.Equal(2, list.Items.Count);
		Assert.Equal(new[] { "s1", "drtest_app", "html", "2", "Welcome", "Y", "yes", "0.87", "Y", "noinput" },
			new[] { cell(0, "lSessionId"), cell(0, "lApplication"), cell(0, "lInterface"), cell(0, "lTurn"), cell(0, "lPrompt"), cell(0, "lRecoOn"), cell(0, "lUserInput"), cell(0, "lRecoConf"), cell(0, "lMatched"), cell(0, "lEventType") });
		Assert.Equal(new[] { "s2", "N", "", "" }, new[] { cell(1, "lSessionId"), cell(1, "lRecoOn"), cell(1, "lRecoConf"), cell(1, "lMatched") });
	}

	[Fact]
	public void ChartBarHeightsScaleValuesClampedToTheRange()
	{
		var rpt = new Repeater
		{
			HeaderTemplate = new Template(() => new System.Web.UI.WebControls.Image { ID = "iSpacer" }),
			ItemTemplate = new Template(() => new System.Web.UI.WebControls.Image { ID = "iBar" })
		};
		var chart = Control<ChartControl>(("lHeading", new Label()), ("lXAxisMax", new Label()), ("lXAxisMin", new Label()), ("lXAxisLabel", new Label()),
			("lYAxisMin", new Label()), ("lYAxisMax", new Label()), ("rptBar", rpt));
		chart.GenerateChart("CPU %", new[] { 40, 150, -5 }, "100%", "0%", "", 100, 0, "0 s", "-3 s", 75);
		Func<int, System.Web.UI.WebControls.Image> bar = i => (System.Web.UI.WebControls.Image)rpt.Items[i].FindControl("iBar");
		Assert.Equal(new[] { 30, 75, 0 }, new[] { (int)bar(0).Height.Value, (int)bar(1).Height.Value, (int)bar(2).Height.Value });
		Assert.Equal(new[] { "40", "150", "-5" }, new[] { bar(0).ToolTip, bar(1).ToolTip, bar(2).ToolTip });
		Assert.Equal(3, (int)bar(0).Width.Value);
	}

	[Fact]
	public void ErrorPageShowsTheEncodedMessageWithLineBreaks()
	{
		var page = new WelneNix.Pages.Error();
		pages.Add(page);
		Web("error=" + HttpUtility.UrlEncode("Tom & \"Jerry\"\r\nnext"));
		var label = new Label();
		Set(page, "lErrorMessage", label);
		Call(page, "Page_Load", null, EventArgs.Empty);
		Assert.Equal("Tom &amp; &quot;Jerry&quot;<br>next", label.Text);
	}

	// 008: the reports site.

	static AppDropDown Apps(string chosen)
	{
		Setting("ConnectionString", Dsn + "metaphor_sessions30;");
		var list = new DropDownList();
		if (chosen != null)
		{
			list.Items.Add(new ListItem());
			list.Items.Add(chosen);
			list.SelectedValue = chosen;
		}
		return Control<AppDropDown>(("ddlApp", list));
	}

	[Fact]
	public void ApplicationListHoldsABlankItemThenTheDatabasesSorted()
	{
		var apps = Apps(null);
		Call(apps, "Page_Load", null, EventArgs.Empty);
		var items = ((DropDownList)Get(apps, "ddlApp")).Items;
		Assert.Equal("", items[0].Value);
		Assert.Equal("", apps.Value);
		int app = items.IndexOf(items.FindByValue("drtest_app")), sessions = items.IndexOf(items.FindByValue("drtest_sessions"));
		Assert.True(app > 0 && sessions == app + 1);
	}

	[Fact]
	public void ChoosingAnUnreachableApplicationAlertsAndReselectsTheBlankItem()
	{
		var apps = Apps("drtest_missing");
		Call(apps, "ddlApp_SelectedIndexChanged", null, EventArgs.Empty);
		Assert.Equal("", apps.Value);
		Assert.True(apps.Page.IsStartupScriptRegistered("AppDropDown.InvalidApp"));

		apps = Apps("drtest_app");
		Call(apps, "ddlApp_SelectedIndexChanged", null, EventArgs.Empty);
		Assert.Equal("drtest_app", apps.Value);
	}

	static DateRange Range(string start, string end) =>
		Control<DateRange>(("txtStartDate", new TextBox { Text = start }), ("txtEndDate", new TextBox { Text = end }));

	static void Seconds(DateTime local, double value) => Assert.Equal(new DateTimeOffset(local).ToUnixTimeSeconds(), value, 3);

	[Fact]
	public void DateRangeGivesSecondsSince1970FromTheStartOfTheFirstDayToTheEndOfTheLast()
	{
		var r = Range("3/7/2005", "3/8/2005");
		Seconds(new DateTime(2005, 3, 7), r.StartDateValue);
		Seconds(new DateTime(2005, 3, 8, 23, 59, 0), r.EndDateValue);
		Assert.Equal(new[] { "3/7/2005 00:00", "3/8/2005 23:59" }, new[] { r.StartDate, r.EndDate });

		r = Range("3/7/2005 14:30", "3/8/2005 00:00");
		Seconds(new DateTime(2005, 3, 7, 14, 30, 0), r.StartDateValue);
		Seconds(new DateTime(2005, 3, 8, 23, 59, 59), r.EndDateValue);
	}

	[Fact]
	public void DateRangeTakesTheDaylightSavingOffsetOfEachDate()
	{
		string tz = Environment.GetEnvironmentVariable("TZ");
		Environment.SetEnvironmentVariable("TZ", "America/New_York");
		TimeZoneInfo.ClearCachedData();
		try
		{
			var r = Range("1/15/2026", "7/15/2026");
			Assert.Equal(new[] { 1768453200.0, 1784174340.0 }, new[] { Math.Round(r.StartDateValue), Math.Round(r.EndDateValue) });
		}
		finally
		{
			Environment.SetEnvironmentVariable("TZ", tz);
			TimeZoneInfo.ClearCachedData();
		}
	}

	[Theory]
	[InlineData("13/5/2005", "12/5/2005")]
	[InlineData("2/30/2005", "2/28/2005")]
	[InlineData("4/0/2005", "4/1/2005")]
	[InlineData("2/29/2004", "2/29/2004")]
	public void FilterDateClampsMonthAndDay(string date, string expected)
	{
		Assert.Equal(expected, new DateRange().FilterDate(date));
	}

	static T Report<T>(string app, string start, string end) where T : Page, new()
	{
		var page = new T();
		Set(page, "apdAppDropDown", Apps(app));
		Set(page, "dtrDateRange", Range(start, end));
		foreach (string f in new[] { "Message", "Chart", "Pie" })
			Set(page, f, f == "Message" ? (Control)new Label() : new dotnetCHARTING.Chart { Visible = false });
		page.Validate();
		return page;
	}

	static string[] Bars(Page page)
	{
		var c = (dotnetCHARTING.Chart)Get(page, "Chart");
		Assert.True(c.Visible && ((dotnetCHARTING.Chart)Get(page, "Pie")).Visible);
		return Array.ConvertAll(c.SeriesCollection.ToArray(), s => s.Name + "=" + s.Elements[0].YValue);
	}

	[Fact]
	public void CallReportCountsFinishedCallsByOutcomeInTheRangeAndTheCostOfAutomation()
	{
		Sql("drtest_app", "DELETE FROM call_sessions; INSERT INTO call_sessions (session_id, call_start_date_time, call_duration, call_outcome) VALUES " +
			"('a', '2026-03-07 09:00', 120, 'completed'), ('b', '2026-03-08 23:00', 60, 'completed'), ('c', '2026-03-08 12:00', 30, 'hangup'), " +
			"('d', '2026-03-08 12:30', 0, NULL), ('e', '2026-03-09 00:00', 600, 'transfer')");
		var page = Report<MCM_reports.WebForm1>("drtest_app", "3/7/2026", "3/8/2026");
		Set(page, "chkShowCostOfAutomation", new CheckBox { Checked = true });
		Set(page, "txtCostPerMinute", new TextBox { Text = "0.5" });
		Call(page, "btnPreviewReport_Click", null, EventArgs.Empty);
		Assert.Equal(new[] { "completed=2", "hangup=1" }, Bars(page));
		Assert.Equal("Cost of automation: 1.75", ((Label)Get(page, "Message")).Text);

		page = Report<MCM_reports.WebForm1>("drtest_app", "3/1/2026", "3/2/2026");
		Set(page, "chkShowCostOfAutomation", new CheckBox());
		Call(page, "btnPreviewReport_Click", null, EventArgs.Empty);
		Assert.Equal("No calls between 3/1/2026 00:00 and 3/2/2026 23:59.", ((Label)Get(page, "Message")).Text);
		Assert.False(((dotnetCHARTING.Chart)Get(page, "Chart")).Visible);
	}

	[Fact]
	public void EventStatisticsCountsEventsByTypeInKeyOrderWithTheFourHueColours()
	{
		Sql("drtest_app", "DELETE FROM call_session_events; INSERT INTO call_session_events (session_id, event_type, event_date_time) VALUES " +
			"('a', 'nomatch', '2026-03-07 09:00'), ('a', 'noinput', '2026-03-07 09:01'), ('b', 'nomatch', '2026-03-07 12:00'), ('c', 'hangup', '2026-03-09 12:00')");
		var page = Report<MCM_reports.EventStatistics>("drtest_app", "3/7/2026", "3/7/2026");
		Call(page, "btnPreviewReport_Click", null, EventArgs.Empty);
		Assert.Equal(new[] { "noinput=1", "nomatch=2" }, Bars(page));
		var series = ((dotnetCHARTING.Chart)Get(page, "Chart")).SeriesCollection;
		Assert.Equal(new[] { System.Drawing.Color.FromArgb(49, 255, 49).ToArgb(), System.Drawing.Color.FromArgb(255, 255, 0).ToArgb() },
			new[] { series[0].DefaultElement.Color.ToArgb(), series[1].DefaultElement.Color.ToArgb() });
		Assert.Contains("drtest_app", ((dotnetCHARTING.Chart)Get(page, "Pie")).Title);

		page = Report<MCM_reports.EventStatistics>("mysql", "3/7/2026", "3/7/2026");
		Call(page, "btnPreviewReport_Click", null, EventArgs.Empty);
		Assert.Equal("mysql holds no call log.", ((Label)Get(page, "Message")).Text);
	}

	// A database that is gone; the configured account, which the server refuses.
	[Theory]
	[InlineData("drtest_missing", "USER=root")]
	[InlineData("drtest_app", "USER=drtest_nobody")]
	public void AnApplicationThatCannotBeOpenedIsShownUnavailable(string app, string user)
	{
		Page[] reports = { Report<MCM_reports.EventStatistics>(app, "3/7/2026", "3/7/2026"), Report<MCM_reports.WebForm1>(app, "3/7/2026", "3/7/2026") };
		Setting("ConnectionString", (Dsn + "metaphor_sessions30;").Replace("USER=root", user));
		foreach (Page page in reports)
		{
			Call(page, "btnPreviewReport_Click", null, EventArgs.Empty);
			Assert.Equal(app + " application log is currently unavailable.", ((Label)Get(page, "Message")).Text);
		}
		var apps = (AppDropDown)Get(reports[0], "apdAppDropDown");
		Call(apps, "ddlApp_SelectedIndexChanged", null, EventArgs.Empty);
		Assert.Equal("", apps.Value);
	}
}
