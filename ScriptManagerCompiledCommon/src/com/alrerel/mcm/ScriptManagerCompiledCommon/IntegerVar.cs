/*
 * Adds no behaviour of its own: both constructors hand their arguments unchanged to
 * DialogVariable, the second one also passing the audio of the value, so an IntegerVar differs
 * from the other variables only in its type.
 */
using System;

namespace com.alrerel.mcm.ScriptManagerCompiledCommon
{
	[Serializable]
	public class IntegerVar : DialogVariable
	{
		public IntegerVar(string pName, string pCategory, string pValueType, bool pIsBusinessVariable, bool pIsDependentVariable)
			: base(pName, pCategory, pValueType, pIsBusinessVariable, pIsDependentVariable)
		{
		}

		public IntegerVar(string pName, string pCategory, string pValueType, bool pIsBusinessVariable, bool pIsDependentVariable, string pStringValueAudio)
			: base(pName, pCategory, pValueType, pIsBusinessVariable, pIsDependentVariable, pStringValueAudio)
		{
		}
	}
}
