using System;

namespace com.alrerel.mcm.ScriptManagerCompiledCommon
{
	/// <summary>
	/// The session was interrupted; the script thread ends quietly.
	/// </summary>
	public class InterruptionException : Exception
	{
	}
}
