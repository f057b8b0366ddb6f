using System;
using System.Linq;
using com.alrerel.mcm.ScriptManagerCompiledCommon;
using Xunit;

/// <summary>
/// The base of compiled scripts (014) on a script of its own: an NBestFilter over application "app"
/// (variables a, b, c), whose dialog "confirm" is answered in turn from the given answers.
/// </summary>
public class CompiledCommonTests
{
	class Script : NBestFilter
	{
		public int Asked;
		readonly string[] answers;

		public Script(params string[] answers) : base(0.5)
		{
			this.answers = answers;
			dialogMap["confirm"] = new Dialog("confirm", "", new Prompt[0], null, false, "app");
			var dvm = new DialogVariableMap();
			foreach (string name in new[] { "a", "b", "c" })
				dvm.add(new StringVar(name, "", "string", true, false));
			variableMapMap.add("app", dvm);
			Callback = new Answers(this);
		}

		class Answers : CallbackInterface
		{
			readonly Script s;
			public Answers(Script s) : base("") { this.s = s; }
			public override GetVariableResult[] doAskForVariables(Dialog dialog, int varCount, int prompt_index) => new[] { new GetVariableResult { value = s.answers[s.Asked++] } };
			public override void doTell(Prompt prompt) { }
			public override CallbackInterface doClone(MetaphorBase mb) => this;
			public override void reportException(Exception e) { }
			public override string[] doRecord(StringVar name) => null;
			public override string[] doRecord(Prompt prompt) => null;
			public override string[] doRecord(Prompt prompt, string varName) => null;
			public override void doExit() { }
			public override void doCheckForInterrupt() { }
			public override void transferCall(StringVar sv) { }
			public override void callBridge(StringVar sv) { }
			public override void hangup() { }
			public override void exitDialog() { }
		}
	}

	[Fact]
	public void EveryNameOfADialogIsBound()
	{
		var bound = new Script().getBoundDialogVariablesForDialog(new Dialog("askfor(a,b,c)", "", new Prompt[0], null, false, "app"));
		Assert.Equal(new[] { "a", "b", "c" }, bound.Cast<SerializableDV>().Select(v => v.getName()));
	}

	[Fact]
	public void ConfirmOffersEachGuessOnceWithItsOwnConfidence()
	{
		var script = new Script("false", "false");
		var ok = new BooleanVar("ok", "", "boolean", false, false);
		var city = new NBestVar("city", "", "string", true, false) { Values = new[] { "boston" }, RecognitionConfidences = new[] { 0.3 } };
		// The only guess rejected: Confirm gives up instead of asking about it again
		Assert.False(script.Confirm(ref city, "confirm", ref ok, new Prompt()));
		Assert.Equal(1, script.Asked);
		Assert.Empty(city.Values);

		// The next answer's rejected head is dropped; the guess left is sure enough to take unasked
		city.Values = new[] { "boston", "dallas" };
		city.RecognitionConfidences = new[] { 0.2, 0.8 };
		Assert.True(script.Confirm(ref city, "confirm", ref ok, new Prompt()));
		Assert.Equal(1, script.Asked);
		Assert.Equal(new[] { "dallas" }, city.Values);
		Assert.Equal(new[] { 0.8 }, city.RecognitionConfidences);
	}
}
