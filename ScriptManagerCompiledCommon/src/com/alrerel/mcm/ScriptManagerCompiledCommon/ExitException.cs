using System;

namespace com.alrerel.mcm.ScriptManagerCompiledCommon
{
	/// <summary>
	/// Ends the script; the session then exits normally.
	/// </summary>
	public class ExitException : Exception
	{
	}
}
