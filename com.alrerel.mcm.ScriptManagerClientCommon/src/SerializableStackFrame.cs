/*
 * Holds one stack frame as plain serializable values: a method with its file and line, and a
 * script name with its line, each stored as given by get/set properties.
 */
using System;

namespace com.alrerel.mcm.ScriptManagerClientCommon
{
	[Serializable()]
	public class SerializableStackFrame
	{
		private string method;
		private string fileName;
		/// <summary>
		/// Both line numbers stay 0 until set, so 0 cannot be told apart from unset.
		/// </summary>
		private int lineNumber;
		private string scriptName;
		private int scriptLineNumber;

		public SerializableStackFrame()
		{
		}

		public string Method
		{
			get
			{
				return method;
			}
			set
			{
				method = value;
			}
		}
		
		public string FileName
		{
			get
			{
				return fileName;
			}
			set
			{
				fileName = value;
			}
		}

		public int LineNumber
		{
			get
			{
				return lineNumber;
			}
			set
			{
				lineNumber = value;
			}
		}
		
		public string ScriptName
		{
			get
			{
				return scriptName;
			}
			set
			{
				scriptName = value;
			}
		}

		public int ScriptLineNumber
		{
			get
			{
				return scriptLineNumber;
			}
			set
			{
				scriptLineNumber = value;
			}
		}
	}
}
