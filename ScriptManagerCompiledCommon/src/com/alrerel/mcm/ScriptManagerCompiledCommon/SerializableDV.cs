using System;

namespace com.alrerel.mcm.ScriptManagerCompiledCommon
{
	/// <summary>
	/// The serializable state of a dialog variable: what crosses the wire between the script, the
	/// script manager and the runtime.
	/// </summary>
	[Serializable]
	public class SerializableDV
	{
		protected string name;
		protected string category;
		protected string valueType;
		protected string stringValueAudio;
		protected string val;
		protected bool isBusinessVariable;
		protected bool isDependentVariable;

		public SerializableDV()
		{
		}

		public virtual string getVal()
		{
			return val;
		}

		public virtual void setVal(string pVal)
		{
			val = pVal;
		}

		public string getName()
		{
			return name;
		}

		/// <summary>
		/// "" when no category was given.
		/// </summary>
		public string getCategory()
		{
			return category == null ? "" : category;
		}

		public string getValueType()
		{
			return valueType;
		}

		public string getStringValueAudio()
		{
			return stringValueAudio;
		}

		public void setStringValueAudio(string pStringValueAudio)
		{
			stringValueAudio = pStringValueAudio;
		}

		public virtual bool IsNBest
		{
			get { return false; }
		}

		/// <summary>
		/// Set once the value is neither null nor "".
		/// </summary>
		public bool IsDependentVariableSet
		{
			get
			{
				string v = getVal();
				return (v != null) && (v.Length > 0);
			}
		}
	}
}
