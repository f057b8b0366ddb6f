/*
 * Lazily compiles three small applications once per run, then drives sessions against the shared
 * script manager and checks each answer. Spawn starts hello with the start variables job, name and
 * number, and job selects the branch that hello's start script runs. Left sends each later action
 * under this instance's session id. Most tests follow the conversation until doExit, so no session
 * stays open. The last tests cover bad connections, message types and server exit, and
 * ExitStopsTheServer restarts the server afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.Serialization;
using com.alrerel.mcm.ScriptManagerClientCommon;
using com.alrerel.mcm.ScriptManagerCompiledCommon;
using Xunit;

/// <summary>
/// Sessions through the running script manager and 013's Requester, playing the runtime's (left)
/// side. The scripts are small applications compiled here by the compiler (011) into hello.dll, bye.dll and
/// ciao.dll; the start variable "job" picks what hello does.
/// </summary>
[Collection("ScriptManager")]
public class ScriptManagerTests
{
	// One .mcm per application ({0}), compiled by the compiler (011); {1} is the body of its start script.
	const string Mcm = @"<metaphor_project><configuration><application_name>{0}</application_name></configuration>
<speech_application_list><application><variable_list>
<variable><name>job</name><category/><value_type>string</value_type></variable>
<variable><name>name</name><category/><value_type>string</value_type></variable>
<variable><name>number</name><category/><value_type>string</value_type></variable>
<variable><name>rec</name><category/><value_type>string</value_type></variable></variable_list>
<dialog_list><dialog><name>askfor(name)</name><subject/><prompt_name_list><prompt_name>hi</prompt_name></prompt_name_list>
<disable_orient_recognition>false</disable_orient_recognition></dialog></dialog_list>
<prompt_list><prompt><name>hi</name><say>Hello</say></prompt></prompt_list>
<script_list><script><name>start</name><plan>public override void start()
{{
{1}
}}</plan></script></script_list></application></speech_application_list></metaphor_project>";

	/// <summary>
	/// Lazy runs this compile once per run, on first use of Scripts.Value, and every later test
	/// reuses the same folder; the default Lazy mode also keeps concurrent first uses from
	/// compiling twice.
	/// </summary>
	static readonly Lazy<string> Scripts = new Lazy<string>(() =>
	{
		string dir = Path.Combine(Path.GetTempPath(), "scriptmanager-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		// The array alternates application names and start script bodies, so the loop steps by
		// two.
		var plans = new[] {
			"hello", @"switch (job.Value)
	{
		case ""tell"": Tell(hi); Tell(CreatePromptFromVariable(name)); break;
		case ""askfor"": AskFor(name); Tell(CreatePromptFromVariable(name)); break;
		case ""record"": Record(rec); Tell(CreatePromptFromVariable(rec)); break;
		case ""transfer"": TransferCall(number); break;
		case ""bridge"": CallBridge(number); break;
		case ""hangup"": Hangup(); break;
		case ""interrupt"": CheckForInterrupt(); Tell(hi); break;
		case ""dialog"": name.Value = ""Ann""; TransferDialog(""bye""); break;
		case ""fail"": throw new System.Exception(""boom"");
		case ""lost"": TransferDialog(""gone""); break;
		case ""slow"": Tell(hi); Tell(CreatePromptFromVariable(name)); System.Threading.Thread.Sleep(1000); break;
	}",
			"bye", @"Tell(CreatePromptFromVariable(name)); TransferDialog(""ciao"");",
			"ciao", "Tell(CreatePromptFromVariable(name));" };
		for (int i = 0; i < plans.Length; i += 2)
		{
			string mcm = Path.Combine(dir, plans[i] + ".mcm");
			// Doubled braces in the template become the literal braces of the start method once
			// string.Format fills in the name and body.
			File.WriteAllText(mcm, string.Format(Mcm, plans[i], plans[i + 1]));
			var compiler = new MidaTec.MCMCompiler();
			// If the compile fails, the compiler's messages become the assertion message.
			Assert.True(compiler.process(mcm, true, true, true), string.Join("\n", compiler.Messages.ToArray()));
		}
		return dir;
	});

	readonly ScriptManagerFixture fixture;
	readonly string id = "sm-test-" + Guid.NewGuid().ToString("N");

	public ScriptManagerTests(ScriptManagerFixture fixture)
	{
		this.fixture = fixture;
	}

	LeftResponseItem Spawn(string job)
	{
		// Values line up with VariableNames by index: job, then name Bob, then number 5551234; rec
		// is left unset.
		return Requester.leftRequest(new LeftRequestItem
		{
			SessionId = id,
			Action = Requester.VERB_SPAWN,
			AssemblyPath = Path.Combine(Scripts.Value, "hello.dll"),
			ClassName = "CompiledMetaphor.Hello",
			Values = new[] { job, "Bob", "5551234" },
			VariableNames = new[] { "job", "name", "number" },
			LogDBConnectionString = "",
		});
	}

	LeftResponseItem Left(string action, string[] values = null, string[] audios = null)
	{
		return Requester.leftRequest(new LeftRequestItem { SessionId = id, Action = action, Values = values, Audios = audios });
	}

	[Fact]
	public void SpawnRunsTheScriptUpToItsFirstAction()
	{
		LeftResponseItem first = Spawn("tell");
		Assert.Equal("doTell", first.Action);
		Assert.Equal("Hello", first.PROMPT.Say);
		Assert.Equal(id, first.SessionId);
		Assert.Equal("hello", first.Current_application_name);
		Assert.Equal("hello", first.Main_application_name);
		// The interrupt reaches the session that is still waiting after its first Tell.
		Assert.Equal("interrupt sent", Left(Requester.VERB_INTERRUPT).Action);
	}

	[Fact]
	public void TellIsAnsweredAndTheScriptGoesOnToItsEnd()
	{
		Spawn("tell");
		// Answering the first Tell gives the next prompt, built from name, and answering that one
		// ends the script.
		Assert.Equal("Bob", Left("doTell").PROMPT.Say);
		Assert.Equal("doExit", Left("doTell").Action);
	}

	[Fact]
	public void AskForSendsTheDialogAndTheAnswerReachesTheVariable()
	{
		LeftResponseItem ask = Spawn("askfor");
		Assert.Equal("doAskForVariables", ask.Action);
		Assert.Equal("askfor(name)", ask.DIALOG.Name);
		Assert.Equal(1, ask.VariableCount);
		// Before the answer, the bound variable still holds its spawn value.
		Assert.Equal("Bob", ((SerializableDV)ask.boundDialogVariable[0]).getVal());
		Assert.Equal("Carl", Left("doAskForVariables", new[] { "Carl" }).PROMPT.Say);
		Assert.Equal("doExit", Left("doTell").Action);
	}

	[Fact]
	public void RecordKeepsTheValueAndTheAudio()
	{
		Assert.Equal("doRecord", Spawn("record").Action);
		// The recorded value and audio file name come back in the prompt built from rec.
		LeftResponseItem tell = Left("doRecord", new[] { "yes" }, new[] { "rec.wav" });
		Assert.Equal("yes", tell.PROMPT.Say);
		Assert.Equal("rec.wav", tell.PROMPT.SayAudio[0]);
		Assert.Equal("doExit", Left("doTell").Action);
	}

	[Theory]
	[InlineData("transfer", "doTransferCall")]
	[InlineData("bridge", "doCallBridge")]
	public void TransferCallAndCallBridgeCarryTheNumber(string job, string action)
	{
		LeftResponseItem transfer = Spawn(job);
		Assert.Equal(action, transfer.Action);
		// The number variable travels with the transfer action.
		Assert.Equal("5551234", transfer.StringVars[0].Value);
		Assert.Equal("doExit", Left(action).Action);
	}

	[Fact]
	public void TransferDialogGoesOnInTheNextApplicationsWithTheValues()
	{
		// hello -> bye -> ciao: each new dll is found by renaming the current one in the path
		LeftResponseItem bye = Spawn("dialog");
		Assert.Equal("bye", bye.Current_application_name);
		Assert.Equal("Ann", bye.PROMPT.Say);
		LeftResponseItem ciao = Left("doTell");
		Assert.Equal("ciao", ciao.Current_application_name);
		Assert.Equal("Ann", ciao.PROMPT.Say);
		Assert.Equal("doExit", Left("doTell").Action);
	}

	[Fact]
	public void EventWithoutValuesRunsTheScriptsHandler()
	{
		Spawn("tell");
		// A hangup event that carries no values ends the session.
		var hangup = new LeftRequestItem { SessionId = id, Action = Requester.VERB_EVENT, CallerHangup = true };
		Assert.Equal("doExit", Requester.leftRequest(hangup).Action);
	}

	[Fact]
	public void InterruptEndsTheWaitingScript()
	{
		// CheckForInterrupt is answered at once; the script goes on to its Tell
		Assert.Equal("doTell", Spawn("interrupt").Action);
		Assert.Equal("interrupt sent", Left(Requester.VERB_INTERRUPT).Action);
		LeftResponseItem next = Left("doTell");
		// The answer to the pending Tell now reports the interruption instead of another action.
		Assert.Equal("interruption", next.Action);
		Assert.True(next.IsInterrupted);
	}

	[Fact]
	public void HangupIsAnsweredAndTheScriptEnds()
	{
		Assert.Equal("doHangup", Spawn("hangup").Action);
		Assert.Equal("doExit", Left("doHangup").Action);
	}

	[Fact]
	public void PromptsWithoutWaitThenFetchAndEnd()
	{
		Spawn("tell");
		// DO_TELL_NO_WAIT is acknowledged at once; an empty action then fetches the prompt the
		// script has produced.
		Assert.Equal("promptAcknowledgement", Left(Requester.VERB_DO_TELL_NO_WAIT).Action);
		// the script's next Tell may come before this fetch
		Assert.Equal("Bob", Left("").PROMPT.Say);
		Assert.Equal("promptAcknowledgement", Left(Requester.VERB_DO_TELL_NO_WAIT).Action);
		Assert.Equal("doExit", Left(Requester.VERB_END).Action);
	}

	[Fact]
	public void ScriptFailuresAndWrongRequestsAreAnsweredWithAnError()
	{
		LeftResponseItem failed = Spawn("fail");
		Assert.Equal("reportException", failed.Action);
		// The error text starts with the exception message followed by a bar.
		Assert.StartsWith("boom|", failed.Error);
		// the failed session is gone, so there is nothing to interrupt
		Assert.StartsWith("No right thread", Left(Requester.VERB_INTERRUPT).Error);
		// An unknown action is named in the error.
		Assert.StartsWith("Action bogus unrecognized", Left("bogus").Error);
		// a transfer to an application that is not there ends the session with its error too
		Assert.Equal("reportException", Spawn("lost").Action);
	}

	[Fact]
	public void EndAfterPromptsWithoutWaitWaitsForTheScriptsExit()
	{
		Spawn("slow");
		Assert.Equal("promptAcknowledgement", Left(Requester.VERB_DO_TELL_NO_WAIT).Action);
		// the second prompt, once it has come, is answered the same way while the script goes on
		while (Left(Requester.VERB_DO_TELL_NO_WAIT).Error != null)
			System.Threading.Thread.Sleep(50);
		// END waits for the sleeping script to finish before answering doExit.
		Assert.Equal("doExit", Left(Requester.VERB_END).Action);
	}

	[Fact]
	public void RequestsItCannotTakeLeaveTheServerRunning()
	{
		// a runtime's request sent to the scripts' port gets no answer
		using (var client = new TcpClient("localhost", 8092))
		{
			Serializer.serializeObject(client.GetStream(), new LeftRequestItem { SessionId = id, Action = Requester.VERB_SPAWN });
			// A read of zero bytes means the server closed the connection without answering.
			Assert.Equal(0, client.GetStream().Read(new byte[4], 0, 4));
		}
		// exit from another address than loopback is an unknown action
		IPAddress other = NetworkInterface.GetAllNetworkInterfaces().SelectMany(n => n.GetIPProperties().UnicastAddresses)
			.Select(u => u.Address).FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a));
		if (other != null)
			using (var client = new TcpClient())
			{
				client.Connect(other, 8090);
				Serializer.serializeObject(client.GetStream(), new LeftRequestItem { SessionId = id, Action = "exit" });
				Assert.StartsWith("Action exit unrecognized", ((LeftResponseItem)Serializer.deserializeObject(client.GetStream())).Error);
			}
		// A normal spawn still works, which shows the server survived both requests.
		Assert.Equal("reportException", Spawn("fail").Action);
	}

	[Fact]
	public void MessagesHoldOnlyTheItemsTypes()
	{
		// Port 0 lets the system choose a free port.
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		using (var sender = new TcpClient("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port))
		using (var receiver = listener.AcceptTcpClient())
		{
			Serializer.serializeObject(sender.GetStream(), new System.Collections.Specialized.NameValueCollection());
			// The deserializer rejects a type that is not one of the message item types.
			Assert.Throws<SerializationException>(() => Serializer.deserializeObject(receiver.GetStream()));
		}
		listener.Stop();
	}

	[Fact]
	public void AnExceptionsTraceStartsWhereItWasThrown()
	{
		try
		{
			throw new InvalidOperationException();
		}
		catch (Exception e)
		{
			// Frame 0 is the method that threw, here this test method.
			Assert.Equal(nameof(AnExceptionsTraceStartsWhereItWasThrown), new SerializableStackTrace(e).GetFrame(0).Method);
		}
	}

	[Fact]
	public void ExitStopsTheServer()
	{
		if (fixture.Server == null)
			return; // a server this run did not start is left running
		// The server stops without replying, so the request throws.
		Assert.Throws<Exception>(() => Left("exit"));
		Assert.True(fixture.Server.WaitForExit(10000));
		Assert.Equal(0, fixture.Server.ExitCode);
		// Restarting leaves a server for the rest of the collection; Start finds port 8090 free
		// again once the old process has exited.
		fixture.Start();
	}
}
