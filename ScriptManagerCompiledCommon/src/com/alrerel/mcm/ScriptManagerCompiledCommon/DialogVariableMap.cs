using System;
using System.Collections;

namespace com.alrerel.mcm.ScriptManagerCompiledCommon
{
	/// <summary>
	/// The variables of one application, by name.
	/// </summary>
	[Serializable]
	public class DialogVariableMap
	{
		protected Hashtable map;

		public DialogVariableMap()
		{
			map = new Hashtable();
		}

		/// <summary>
		/// null when the name is null or not present.
		/// </summary>
		public SerializableDV getDescriptor(string name)
		{
			if (name == null)
				return null;
			return (SerializableDV)map[name];
		}

		public ICollection Keys
		{
			get { return map.Keys; }
		}

		/// <summary>
		/// Keyed by the variable's name; replaces a variable of the same name.
		/// </summary>
		public void add(SerializableDV dv)
		{
			map[dv.getName()] = dv;
		}
	}
}
