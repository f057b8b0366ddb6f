/*
 * Tests the script compiler through its console entry point and its compiler class, then runs a
 * compiled sample in the script manager. Each test instance copies the sample into its own
 * temporary folder, and Dispose removes that folder with everything the compiler wrote there. Main
 * swaps the console output to capture what the entry point prints, so output can be compared as
 * text. The second class compiles the sample, spawns it and answers each action in turn until the
 * session ends.
 */
using System;
using System.IO;
using System.Reflection;
using com.alrerel.mcm.ScriptManagerClientCommon;
using com.alrerel.mcm.ScriptManagerCompiledCommon;
using Xunit;

// The compiler's modes through mcmCompiler's own Main (009), the messages through MidaTec.MCMCompiler (011).
public class MCMCompilerTests : IDisposable
{
	/// <summary>
	/// The Guid gives each test instance its own folder, so compiler outputs from one test never
	/// collide with another's.
	/// </summary>
	readonly string dir = Path.Combine(Path.GetTempPath(), "mcmc" + Guid.NewGuid().ToString("N"));
	readonly string mcm;

	public MCMCompilerTests()
	{
		Directory.CreateDirectory(dir);
		mcm = Path.Combine(dir, "sample.mcm");
		// The sample is found two folders above the test assembly's own folder.
		File.Copy(Path.Combine(Path.GetDirectoryName(typeof(MCMCompilerTests).Assembly.Location), "../../sample/sample.mcm"), mcm);
	}

	public void Dispose() => Directory.Delete(dir, true);

	// Runs MCMCompilerMainline.Main and returns what it printed.
	static string Main(params string[] args)
	{
		var output = new StringWriter();
		TextWriter saved = Console.Out;
		// The finally restores the real console even if Main throws, so later output does not land
		// in this writer.
		Console.SetOut(output);
		try
		{
			// The arguments are wrapped in an object array so the string array reaches Main as its
			// single parameter instead of being spread into separate arguments.
			typeof(MCMCompiler.MCMCompilerMainline).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { args });
		}
		finally { Console.SetOut(saved); }
		return output.ToString();
	}

	string At(string name) => Path.Combine(dir, name);

	// A copy of the sample whose start script names an unknown variable on its plan line 4.
	string BadSample()
	{
		string bad = At("bad.mcm");
		// Renaming city to cty leaves an undeclared name, which the C# compiler reports as CS0103.
		File.WriteAllText(bad, File.ReadAllText(mcm).Replace("[dialog]AskFor(city);", "[dialog]AskFor(cty);"));
		return bad;
	}

	[Fact]
	public void UsageWithoutFile()
	{
		string usage = "Usage: mcmCompiler [-nocompile|-compileonly] <filename>\n";
		// Removing carriage returns lets the comparison pass with either line ending.
		Assert.Equal(usage, Main().Replace("\r", ""));
		Assert.Equal(usage, Main("-compileonly").Replace("\r", ""));
	}

	[Fact]
	public void ConvertTestIsSilent()
	{
		Assert.Equal("", Main("-convertTest"));
	}

	[Fact]
	public void EncodeGivesAsciiLiteralAndDecodeInvertsIt()
	{
		var compiler = new MidaTec.MCMCompiler();
		Assert.Equal("\\u0391\\u03B2\\\"", compiler.encodeString("Αβ\""));
		// The text ends in a literal backslash-u sequence, so the round trip also checks that an
		// escaped backslash is not decoded as a character escape.
		string text = "a\\b\"c\r\n\td\u0001ψ\\u0041";
		Assert.Equal(text, compiler.decodeEncodedString(compiler.encodeString(text)));
	}

	[Fact]
	public void CompileWritesSourceAndAssemblyThatLoadsAs012Does()
	{
		// Empty output means the compile succeeded.
		Assert.Equal("", Main(mcm));
		Assert.True(File.Exists(At("sample.dll.mdb")));
		var app = (MetaphorBase)Activator.CreateInstance(Assembly.LoadFrom(At("sample.dll")).GetType("CompiledMetaphor.Sample"));
		Assert.Equal(new[] { "start", "say_goodbye" }, app.getScriptNames());
		Assert.Equal("false", app.DVM.getDescriptor("confirmed").getVal());
		// The application's map under its name must be the very same object as DVM.
		Assert.Same(app.DVM, app.DVMM.getMap("sample"));
		// The .cs line of the first plan line maps back to line 1 of script start.
		app.Current_application_name = "sample";
		app.mapLineNumber(At("sample.cs"), app.getScriptLineNumbers()[0] + 2, out string script, out int line);
		Assert.Equal(("start", 1), (script, line));
	}

	[Fact]
	public void ScriptErrorIsReportedWithScriptNameAndLine()
	{
		var compiler = new MidaTec.MCMCompiler();
		Assert.False(compiler.process(BadSample(), true, true, true));
		Assert.StartsWith("start(4): error CS0103:", (string)Assert.Single(compiler.Messages));
		// The message names only the file, not its folder.
		Assert.False(compiler.process(At("missing.mcm"), true, true, true));
		Assert.Equal("missing.mcm: file not found", (string)Assert.Single(compiler.Messages));
	}

	[Fact]
	public void NoCompileWritesSourceOnlyAndCompileOnlyMapsItsErrors()
	{
		string bad = BadSample();
		// With -nocompile only the C# source is written, so the bad name goes unreported and no
		// dll appears.
		Assert.Equal("", Main("-nocompile", bad));
		Assert.True(File.Exists(At("bad.cs")));
		Assert.False(File.Exists(At("bad.dll")));
		Assert.StartsWith("start(4): error CS0103:", Main("-compileonly", bad));
		Assert.False(File.Exists(At("bad.dll")));
	}
}

// The compiled sample runs a call in the script manager (012), driven through 013's Requester as the runtime would.
[Collection("ScriptManager")]
public class CompiledSampleInScriptManagerTests
{
	/// <summary>
	/// A unique session id keeps this conversation apart from others on the shared server.
	/// </summary>
	readonly string id = "mcmc-test-" + Guid.NewGuid().ToString("N");

	LeftResponseItem Left(LeftRequestItem request)
	{
		request.SessionId = id;
		return Requester.leftRequest(request);
	}

	[Fact]
	public void SampleTellsAsksAndHangsUp()
	{
		string dir = Path.Combine(Path.GetTempPath(), id);
		Directory.CreateDirectory(dir);
		File.Copy(Path.Combine(ScriptManagerFixture.Root, "sample", "sample.mcm"), Path.Combine(dir, "sample.mcm"));
		Assert.True(new MidaTec.MCMCompiler().process(Path.Combine(dir, "sample.mcm"), true, true, true));

		// The spawn passes no variable values, so the sample starts from its declared defaults.
		LeftResponseItem tell = Left(new LeftRequestItem { Action = Requester.VERB_SPAWN, AssemblyPath = Path.Combine(dir, "sample.dll"),
			ClassName = "CompiledMetaphor.Sample", Values = new string[0], VariableNames = new string[0], LogDBConnectionString = "" });
		Assert.Equal(("doTell", "greeting"), (tell.Action, tell.PROMPT.Name));
		LeftResponseItem ask = Left(new LeftRequestItem { Action = "doTell" });
		Assert.Equal(("doAskForVariables", "askfor(city)", 2), (ask.Action, ask.DIALOG.Name, ask.DIALOG.Prompts.Length));
		// Answering with boston fills city; the next dialog then embeds that value in its prompt.
		ask = Left(new LeftRequestItem { Action = "doAskForVariables", Values = new[] { "boston" } });
		Assert.Equal("askfor(confirmed)", ask.DIALOG.Name);
		Assert.Equal("boston", ((SerializableDV)Assert.Single(ask.embeddedPromptVariables[0])).getVal());
		Assert.Equal("goodbye", Left(new LeftRequestItem { Action = "doAskForVariables", Values = new[] { "true" } }).PROMPT.Name);
		Assert.Equal("doHangup", Left(new LeftRequestItem { Action = "doTell" }).Action);
		Assert.Equal("doExit", Left(new LeftRequestItem { Action = "doHangup" }).Action);
		Directory.Delete(dir, true);
	}
}
