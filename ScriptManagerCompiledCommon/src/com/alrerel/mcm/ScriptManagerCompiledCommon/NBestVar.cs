/*
 * Keeps no separate string value: getVal and setVal turn the alternatives array into the
 * '|'-joined string and back, while the confidences are set only through their property.
 */
using System;

namespace com.alrerel.mcm.ScriptManagerCompiledCommon
{
	/// <summary>
	/// Holds the recognizer's alternatives, best first, with their confidences in step. The value
	/// is the alternatives joined with '|'.
	/// </summary>
	[Serializable]
	public class NBestVar : DialogVariable
	{
		protected string[] values;
		protected double[] recognitionConfidences;

		public NBestVar(string pName, string pCategory, string pValueType, bool pIsBusinessVariable, bool pIsDependentVariable)
			: base(pName, pCategory, pValueType, pIsBusinessVariable, pIsDependentVariable)
		{
		}

		public NBestVar(string pName, string pCategory, string pValueType, bool pIsBusinessVariable, bool pIsDependentVariable, string pStringValueAudio)
			: base(pName, pCategory, pValueType, pIsBusinessVariable, pIsDependentVariable, pStringValueAudio)
		{
		}

		public string[] Values
		{
			get { return values; }
			set { values = value; }
		}

		public double[] RecognitionConfidences
		{
			get { return recognitionConfidences; }
			set { recognitionConfidences = value; }
		}

		public override bool IsNBest
		{
			get { return true; }
		}

		public override string getVal()
		{
			return values == null ? null : String.Join("|", values);
		}

		/// <summary>
		/// Example: setVal("ten|tin") gives {"ten","tin"} and getVal returns "ten|tin". setVal("")
		/// gives one empty alternative, whose joined value is "" again. The confidences are left as
		/// they were.
		/// </summary>
		public override void setVal(string pVal)
		{
			values = pVal == null ? null : pVal.Split('|');
		}
	}
}
