using System;

namespace com.alrerel.mcm.ScriptManagerCompiledCommon
{
	/// <summary>
	/// The caller's answer for one variable of a dialog.
	/// </summary>
	public class GetVariableResult
	{
		public string value;
		public string[] nBestValues;
		public double[] nBestRecognitionConfidences;
		public string audio;
		public string variableName;
	}
}
