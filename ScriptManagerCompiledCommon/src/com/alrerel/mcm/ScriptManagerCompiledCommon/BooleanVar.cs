/*
 * Lets a dialog variable's stored string be used directly as a bool. Both constructors only
 * forward to DialogVariable, and the second one also passes an audio value.
 */
using System;

namespace com.alrerel.mcm.ScriptManagerCompiledCommon
{
	[Serializable]
	public class BooleanVar : DialogVariable
	{
		public BooleanVar(string pName, string pCategory, string pValueType, bool pIsBusinessVariable, bool pIsDependentVariable)
			: base(pName, pCategory, pValueType, pIsBusinessVariable, pIsDependentVariable)
		{
		}

		public BooleanVar(string pName, string pCategory, string pValueType, bool pIsBusinessVariable, bool pIsDependentVariable, string pStringValueAudio)
			: base(pName, pCategory, pValueType, pIsBusinessVariable, pIsDependentVariable, pStringValueAudio)
		{
		}

		/// <summary>
		/// True only for the value "true" in any case; null and "" are false.
		/// </summary>
		public static implicit operator bool(BooleanVar v)
		{
			// The case-insensitive comparison means "TRUE" also converts to true, while "yes" or
			// "1" convert to false.
			return String.Compare(v.getVal(), "true", true) == 0;
		}
	}
}
