using System;
using System.Collections;

namespace com.alrerel.mcm.ScriptManagerCompiledCommon
{
	/// <summary>
	/// The variable maps of an application and its linked applications, by application name.
	/// </summary>
	[Serializable]
	public class DialogVariableMapMap
	{
		protected Hashtable map;

		public DialogVariableMapMap()
		{
			map = new Hashtable();
		}

		/// <summary>
		/// null when the application is not present.
		/// </summary>
		public DialogVariableMap getMap(string applicationName)
		{
			return (DialogVariableMap)map[applicationName];
		}

		public ICollection Keys
		{
			get { return map.Keys; }
		}

		/// <summary>
		/// Replaces the map of an application already present.
		/// </summary>
		public void add(string applicationName, DialogVariableMap dvm)
		{
			map[applicationName] = dvm;
		}
	}
}
