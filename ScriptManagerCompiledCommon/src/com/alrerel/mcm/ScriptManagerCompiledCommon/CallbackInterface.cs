using System;

namespace com.alrerel.mcm.ScriptManagerCompiledCommon
{
	/// <summary>
	/// How a script reaches the caller: each action is carried out by whoever runs the script.
	/// </summary>
	public abstract class CallbackInterface
	{
		protected string sessionId;

		protected CallbackInterface(string pSessionId)
		{
			sessionId = pSessionId;
		}

		public abstract CallbackInterface doClone(MetaphorBase mb);
		public abstract void doTell(Prompt prompt);
		public abstract GetVariableResult[] doAskForVariables(Dialog dialog, int varCount, int prompt_index);
		public abstract void reportException(Exception e);
		/// <summary>
		/// Each doRecord returns {value, audio}.
		/// </summary>
		public abstract string[] doRecord(StringVar name);
		public abstract string[] doRecord(Prompt prompt);
		public abstract string[] doRecord(Prompt prompt, string varName);
		public abstract void doExit();
		public abstract void doCheckForInterrupt();
		public abstract void transferCall(StringVar sv);
		public abstract void callBridge(StringVar sv);
		public abstract void hangup();
		public abstract void exitDialog();
	}
}
