/*
 * Carries one response as a serializable set of values: private fields reached through plain
 * get/set properties, plus public fields assigned directly for prompt parameters and variable
 * lists. No member checks or derives anything. Each value, null included, is kept exactly as
 * assigned, so callers must fill whatever they will later read.
 */
using System;
using com.alrerel.mcm.ScriptManagerCompiledCommon;
using System.Collections;
using System.Runtime.Serialization.Formatters.Soap;

namespace com.alrerel.mcm.ScriptManagerClientCommon
{
	/// <summary>
	/// Serializing an instance includes every field, private or public, so each field's type must
	/// itself be serializable or serializing the item throws.
	/// </summary>
	[Serializable()]
	public class LeftResponseItem
	{
		private string sessionId;
		private string action;
		private string error;
		private Dialog dialog;
		private int promptIndex; // index of the next prompt to be sent to the client
		private Prompt prompt; // next prompt to be sent to the client

		private DialogVariableMapMap dialogVariableMapMap; // the mapping of params and their values for this response (if available)
		private bool interruption;

		/// <summary>
		/// Nothing ties this count to the length of stringVars or any other array; the setter
		/// stores whatever it is given.
		/// </summary>
		private int variableCount;
		private string current_application_name;
		private string main_application_name;
		private SerializableStackTrace stackTrace;
		private StringVar[] stringVars;
		public SerializableDV[] sayVariable;
		public SerializableDV[] grammarVariable;
		/// <summary>
		/// Each ArrayList is untyped and its slots start as null, so readers must check and cast
		/// elements themselves.
		/// </summary>
		public ArrayList[] embeddedPromptVariables;
		public ArrayList boundDialogVariable;

		// Params for Prompt
		public DialogVariableMap variablesForPrompt;
		/// <summary>
		/// Defaults to false, like every bool field here, until set.
		/// </summary>
		public bool isBargeIn;
		public SerializableDV abortDialog;
		public SerializableDV abortDialogPhoneTransfer;
		public SerializableDV backgroundAudio;
		public SerializableDV noUserInput;
		public SerializableDV noRecognition;

		// Constructor
		public LeftResponseItem()
		{
		}

		public bool IsInterrupted
		{
			get
			{
				return interruption;
			}
			set
			{
				interruption = value;
			}
		}

		public SerializableStackTrace StackTrace
		{
			get
			{
				return stackTrace;
			}
			set
			{
				stackTrace = value;
			}
		}

		public string Current_application_name
		{
			get
			{
				return current_application_name;
			}
			set
			{
				current_application_name = value;
			}
		}
		
		public string Main_application_name
		{
			get
			{
				return main_application_name;
			}
			set
			{
				main_application_name = value;
			}
		}

		public string SessionId
		{
			get
			{
				return sessionId;
			}
			set
			{
				sessionId = value;
			}
		}

		public string Action
		{
			get
			{
				return action;
			}
			set
			{
				action = value;
			}
		}

		public string Error
		{
			get
			{
				return error;
			}
			set
			{
				error = value;
			}
		}

		/// <summary>
		/// The getter hands back the stored reference itself, so changes made to the returned
		/// Dialog are seen by this item.
		/// </summary>
		public Dialog DIALOG
		{
			get
			{
				return dialog;
			}
			set
			{
				dialog = value;
			}
		}

		/// <summary>
		/// No range check is made, so a negative or past-the-end index is stored as is.
		/// </summary>
		public int PromptIndex
		{
			get
			{
				return promptIndex;
			}
			set
			{
				promptIndex = value;
			}
		}

		public Prompt PROMPT
		{
			get
			{
				return prompt;
			}
			set
			{
				prompt = value;
			}
		}

		public DialogVariableMapMap DIALOG_VARIABLE_MAP_MAP
		{
			get
			{
				return dialogVariableMapMap;
			}
			set
			{
				dialogVariableMapMap = value;
			}
		}

		public int VariableCount
		{
			get
			{
				return variableCount;
			}
			set
			{
				variableCount = value;
			}
		}

		public StringVar[] StringVars
		{
			get
			{
				return stringVars;
			}
			set
			{
				stringVars = value;
			}
		}
	}
}
