using System;

namespace com.alrerel.mcm.ScriptManagerCompiledCommon
{
	/// <summary>
	/// The caller stated a goal instead of answering; the script registered for it runs.
	/// </summary>
	public class RecognizedGoalException : Exception
	{
		protected string recognizedGoal;

		public RecognizedGoalException(string pRecognizedGoal)
		{
			recognizedGoal = pRecognizedGoal;
		}

		public string RecognizedGoal
		{
			get { return recognizedGoal; }
		}
	}
}
