/*
 * Carries one request from a running script to the script manager on port 8092, identified by its
 * session id and an Action verb from Requester. Each callback in ScriptManagerCallbackInterface
 * fills only the fields its verb needs and leaves the rest at null, zero or false. Tell and record
 * send a prompt with one-element sayVariable and embeddedPromptVariables arrays. Asking sends a
 * dialog with per-prompt arrays, a variable count and a prompt index. Transfer and bridge send a
 * one-element StringVars, and exceptions and exit send Data text.
 */
using com.alrerel.mcm.ScriptManagerCompiledCommon;
using System;
using System.Collections;

namespace com.alrerel.mcm.ScriptManagerClientCommon;

[Serializable]
public class RightRequestItem
{
	private string sessionId;

	private string data;

	private string action;

	private Dialog dialog;

	private int promptIndex;

	private Prompt prompt;

	private DialogVariableMapMap dialogVariableMapMap;

	private int variableCount;

	private string current_application_name;

	private string main_application_name;

	private SerializableStackTrace stackTrace;

	private StringVar[] stringVars;

	public SerializableDV[] sayVariable;

	public SerializableDV[] grammarVariable;

	/// <summary>
	/// Indexed in parallel with sayVariable, with one entry per prompt; slots belonging to null
	/// prompts stay null.
	/// </summary>
	public ArrayList[] embeddedPromptVariables;

	public ArrayList boundDialogVariable;

	public bool isBargeIn;

	public SerializableDV abortDialog;

	public SerializableDV abortDialogPhoneTransfer;

	public SerializableDV backgroundAudio;

	public SerializableDV noUserInput;

	public SerializableDV noRecognition;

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

	public string Data
	{
		get
		{
			return data;
		}
		set
		{
			data = value;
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
