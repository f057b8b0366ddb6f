/*
 * Passes its constructor arguments to DialogVariable and adds Value, a property that reads and
 * writes through getVal and setVal, so a script can use the string as a property.
 */
using System;

namespace com.alrerel.mcm.ScriptManagerCompiledCommon
{
	[Serializable]
	public class StringVar : DialogVariable
	{
		public StringVar(string pName, string pCategory, string pValueType, bool pIsBusinessVariable, bool pIsDependentVariable)
			: base(pName, pCategory, pValueType, pIsBusinessVariable, pIsDependentVariable)
		{
		}

		public StringVar(string pName, string pCategory, string pValueType, bool pIsBusinessVariable, bool pIsDependentVariable, string pStringValueAudio)
			: base(pName, pCategory, pValueType, pIsBusinessVariable, pIsDependentVariable, pStringValueAudio)
		{
		}

		public string Value
		{
			get { return getVal(); }
			set { setVal(value); }
		}
	}
}
