using System;

namespace com.alrerel.mcm.ScriptManagerCompiledCommon
{
	/// <summary>
	/// Ends the script; the session goes on in the application named newAppName.
	/// </summary>
	public class TransferDialogException : Exception
	{
		public string newAppName;
	}
}
