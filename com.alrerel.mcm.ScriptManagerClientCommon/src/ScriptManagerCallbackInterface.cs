/*
 * Carries out a script's telephony actions by sending each one as a RightRequestItem through
 * Requester.rightRequest and acting on the RightResponseItem that comes back. Every request is
 * filled the same way from the shared MetaphorBase mb: session id, an Action verb, the current and
 * main application names, a stack trace in debug mode and, except in doCheckForInterrupt, mb's
 * conditional dialog variable map. Each reply first goes through checkForEvent, which runs mb's
 * handlers for any event flags. Only when no event was found does an interrupted reply become an
 * InterruptionException. Recognized values are returned to the caller, while confidences and the
 * no-input and no-match counts are written back into mb.
 */
using com.alrerel.mcm.ScriptManagerCompiledCommon;
using System;
using System.Collections;
using System.Diagnostics;

namespace com.alrerel.mcm.ScriptManagerClientCommon;

public class ScriptManagerCallbackInterface : CallbackInterface
{
	/// <summary>
	/// Supplies the script state sent with each request and receives the results and event calls;
	/// doClone builds a new instance with the same session id around whichever MetaphorBase it is
	/// given.
	/// </summary>
	protected MetaphorBase mb;

	public ScriptManagerCallbackInterface(string pSessionId, MetaphorBase pmb)
		: base(pSessionId)
	{
		mb = pmb;
	}

	public override CallbackInterface doClone(MetaphorBase pmb)
	{
		return new ScriptManagerCallbackInterface(sessionId, pmb);
	}

	/// <summary>
	/// Returns null unless mb.DebugFlag is set. StackTrace(1, true) skips this method's own frame,
	/// so frame 0 is the callback that called it, such as doTell, and file names and line numbers
	/// are captured. Each frame's file and line are then passed to mb.mapLineNumber, which supplies
	/// the script name and script line stored back on the frame.
	/// </summary>
	protected SerializableStackTrace getStackTrace()
	{
		if (mb.DebugFlag)
		{
			SerializableStackTrace result = new SerializableStackTrace(new StackTrace(1, fNeedFileInfo: true));
			for (int i = 0; i < result.FrameCount; i++)
			{
				SerializableStackFrame frame = result.GetFrame(i);
				string scriptName = null;
				int scriptLineNumber = 0;
				mb.mapLineNumber(frame.FileName, frame.LineNumber, out scriptName, out scriptLineNumber);
				frame.ScriptName = scriptName;
				frame.ScriptLineNumber = scriptLineNumber;
			}
			return result;
		}
		return null;
	}

	/// <summary>
	/// Sends one prompt, with one-element sayVariable and embeddedPromptVariables arrays that line
	/// up with it. Event handlers run before the interruption test, and because of the
	/// short-circuit, an interrupted reply that also carries an event returns normally.
	/// </summary>
	public override void doTell(Prompt prompt)
	{
		RightRequestItem request = new RightRequestItem();
		request.SessionId = sessionId;
		request.Action = Requester.VERB_DO_TELL;
		request.PROMPT = prompt;
		request.DIALOG_VARIABLE_MAP_MAP = mb.ConditionalDVMM;
		request.Current_application_name = mb.Current_application_name;
		request.Main_application_name = mb.MainApplicationName;
		request.StackTrace = getStackTrace();
		request.sayVariable = new SerializableDV[1] { mb.getSayVariableForPrompt(prompt) };
		request.embeddedPromptVariables = new ArrayList[1] { mb.getEmbeddedPromptVariablesForPrompt(prompt) };
		RightResponseItem response = Requester.rightRequest(request, mb.DebugFlag);
		if (!checkForEvent(response) && response != null && response.IsInterrupted)
		{
			throw new InterruptionException();
		}
	}

	/// <summary>
	/// Returns one GetVariableResult per requested variable, or null when checkForEvent found an
	/// event in the reply.
	/// </summary>
	public override GetVariableResult[] doAskForVariables(Dialog dialog, int varCount, int prompt_index)
	{
		RightRequestItem request = new RightRequestItem();
		request.SessionId = sessionId;
		request.Current_application_name = mb.Current_application_name;
		request.Main_application_name = mb.MainApplicationName;
		request.StackTrace = getStackTrace();
		request.Action = Requester.VERB_DO_GET_VARIABLES;
		request.DIALOG = dialog;
		request.PromptIndex = prompt_index;
		request.DIALOG_VARIABLE_MAP_MAP = mb.ConditionalDVMM;
		request.VariableCount = varCount;
		// Barge-in and the abort, abort-with-transfer, background-audio, no-input and
		// no-recognition settings are looked up by name in mb.parentDVM.
		request.isBargeIn = mb.getVarDrivenBool("barge_in", mb.parentDVM);
		request.abortDialog = mb.getSDV("abort_dialog", mb.parentDVM);
		request.abortDialogPhoneTransfer = mb.getSDV("abort_dialog_phone_transfer", mb.parentDVM);
		request.backgroundAudio = mb.getSDV("background_audio", mb.parentDVM);
		request.noUserInput = mb.getSDV("no_user_input", mb.parentDVM);
		request.noRecognition = mb.getSDV("no_recognition", mb.parentDVM);
		request.boundDialogVariable = mb.getBoundDialogVariablesForDialog(dialog);
		request.grammarVariable = mb.getGrammarVariablesForDialog(dialog);
		// Both per-prompt arrays get one slot per entry in dialog.Prompts, and slots for null
		// prompts stay null, so index i always refers to Prompts[i].
		request.sayVariable = new SerializableDV[dialog.Prompts.Length];
		request.embeddedPromptVariables = new ArrayList[dialog.Prompts.Length];
		for (int i = 0; i < dialog.Prompts.Length; i++)
		{
			Prompt prompt = dialog.Prompts[i];
			if (prompt != null)
			{
				request.sayVariable[i] = mb.getSayVariableForPrompt(dialog.Prompts[i]);
				request.embeddedPromptVariables[i] = mb.getEmbeddedPromptVariablesForPrompt(dialog.Prompts[i]);
			}
		}
		RightResponseItem response = Requester.rightRequest(request, mb.DebugFlag);
		if (checkForEvent(response))
		{
			return null;
		}
		// A recognized goal is checked before interruption, so a reply that carries both raises
		// RecognizedGoalException.
		if (response != null && response.RecognizedGoal != null)
		{
			throw new RecognizedGoalException(response.RecognizedGoal);
		}
		if (response != null && response.IsInterrupted)
		{
			throw new InterruptionException();
		}
		// Stores the recognition confidences in mb and copies the no-input and no-match counts
		// into mb's n_no_user_inputs and n_no_grammar_matches variables before the results are
		// built.
		mb.setTopRecognitionConfidence(response.RecognitionConfidences, response.NBestRecognitionConfidences);
		mb.setVarDrivenInt("n_no_user_inputs", response.NNoInput);
		mb.setVarDrivenInt("n_no_grammar_matches", response.NNoMatch);
		GetVariableResult[] results = new GetVariableResult[varCount];
		// Missing n-best and audio arrays are replaced by arrays of varCount null entries so the
		// loop below can index them; with varCount 2 and Audios null, both results get a null
		// audio. MultiData is not replaced and must hold at least varCount entries.
		if (response.NBestStringValues == null)
		{
			response.NBestStringValues = new string[varCount][];
		}
		if (response.NBestRecognitionConfidences == null)
		{
			response.NBestRecognitionConfidences = new double[varCount][];
		}
		if (response.Audios == null)
		{
			response.Audios = new string[varCount];
		}
		for (int j = 0; j < varCount; j++)
		{
			results[j] = new GetVariableResult();
			results[j].value = response.MultiData[j];
			results[j].nBestValues = response.NBestStringValues[j];
			results[j].nBestRecognitionConfidences = response.NBestRecognitionConfidences[j];
			results[j].audio = response.Audios[j];
			// variableName is filled only where the reply lists a name at that index; with
			// varCount 3 and two names, results[2].variableName keeps its default.
			if (response.VariableNames != null && response.VariableNames.Length > j)
			{
				results[j].variableName = response.VariableNames[j];
			}
		}
		return results;
	}

	public override void reportException(Exception e)
	{
		RightRequestItem request = new RightRequestItem();
		request.SessionId = sessionId;
		request.Current_application_name = mb.Current_application_name;
		request.Main_application_name = mb.MainApplicationName;
		request.StackTrace = getStackTrace();
		request.Action = Requester.VERB_REPORT_EXCEPTION;
		// Data joins the exception message and its stack trace with a '|' separator. The reply is
		// checked only for events, and an interrupted flag is not acted on.
		request.Data = e.Message + "|" + e.StackTrace;
		request.DIALOG_VARIABLE_MAP_MAP = mb.ConditionalDVMM;
		RightResponseItem response = Requester.rightRequest(request, mb.DebugFlag);
		checkForEvent(response);
	}

	/// <summary>
	/// Returns null when the reply carried an event; otherwise it returns a two-element array
	/// holding the first MultiData entry and then the first Audios entry. Neither array is replaced
	/// when null, so the reply must carry both.
	/// </summary>
	public override string[] doRecord(StringVar name)
	{
		RightRequestItem request = new RightRequestItem();
		request.SessionId = sessionId;
		request.Current_application_name = mb.Current_application_name;
		request.Main_application_name = mb.MainApplicationName;
		request.StackTrace = getStackTrace();
		request.Action = Requester.VERB_DO_RECORD;
		request.DIALOG_VARIABLE_MAP_MAP = mb.ConditionalDVMM;
		RightResponseItem response = Requester.rightRequest(request, mb.DebugFlag);
		if (checkForEvent(response))
		{
			return null;
		}
		if (response != null && response.IsInterrupted)
		{
			throw new InterruptionException();
		}
		string[] strs = new string[2];
		strs[0] = response.MultiData[0];
		strs[1] = response.Audios[0];
		mb.setVarDrivenInt("n_no_user_inputs", response.NNoInput);
		mb.setVarDrivenInt("n_no_grammar_matches", response.NNoMatch);
		return strs;
	}

	/// <summary>
	/// Uses the same reply handling as the other overloads, with the prompt sent alongside
	/// one-element sayVariable and embeddedPromptVariables arrays.
	/// </summary>
	public override string[] doRecord(Prompt prompt)
	{
		RightRequestItem request = new RightRequestItem();
		request.SessionId = sessionId;
		request.Action = Requester.VERB_DO_RECORD;
		request.PROMPT = prompt;
		request.DIALOG_VARIABLE_MAP_MAP = mb.ConditionalDVMM;
		request.Current_application_name = mb.Current_application_name;
		request.Main_application_name = mb.MainApplicationName;
		request.StackTrace = getStackTrace();
		request.sayVariable = new SerializableDV[1] { mb.getSayVariableForPrompt(prompt) };
		request.embeddedPromptVariables = new ArrayList[1] { mb.getEmbeddedPromptVariablesForPrompt(prompt) };
		RightResponseItem response = Requester.rightRequest(request, mb.DebugFlag);
		if (checkForEvent(response))
		{
			return null;
		}
		if (response != null && response.IsInterrupted)
		{
			throw new InterruptionException();
		}
		string[] strs = new string[2];
		strs[0] = response.MultiData[0];
		strs[1] = response.Audios[0];
		mb.setVarDrivenInt("n_no_user_inputs", response.NNoInput);
		mb.setVarDrivenInt("n_no_grammar_matches", response.NNoMatch);
		return strs;
	}

	/// <summary>
	/// Adds the bound dialog variable that mb finds under varName to the prompt-based record
	/// request.
	/// </summary>
	public override string[] doRecord(Prompt prompt, string varName)
	{
		RightRequestItem request = new RightRequestItem();
		request.SessionId = sessionId;
		request.Action = Requester.VERB_DO_RECORD;
		request.PROMPT = prompt;
		request.DIALOG_VARIABLE_MAP_MAP = mb.ConditionalDVMM;
		request.Current_application_name = mb.Current_application_name;
		request.Main_application_name = mb.MainApplicationName;
		request.StackTrace = getStackTrace();
		request.boundDialogVariable = mb.getBoundDialogVariableByName(varName);
		request.sayVariable = new SerializableDV[1] { mb.getSayVariableForPrompt(prompt) };
		request.embeddedPromptVariables = new ArrayList[1] { mb.getEmbeddedPromptVariablesForPrompt(prompt) };
		RightResponseItem response = Requester.rightRequest(request, mb.DebugFlag);
		if (checkForEvent(response))
		{
			return null;
		}
		if (response != null && response.IsInterrupted)
		{
			throw new InterruptionException();
		}
		string[] strs = new string[2];
		strs[0] = response.MultiData[0];
		strs[1] = response.Audios[0];
		mb.setVarDrivenInt("n_no_user_inputs", response.NNoInput);
		mb.setVarDrivenInt("n_no_grammar_matches", response.NNoMatch);
		return strs;
	}

	/// <summary>
	/// The reply is not inspected, so neither events nor interruption are acted on after the exit
	/// request.
	/// </summary>
	public override void doExit()
	{
		RightRequestItem request = new RightRequestItem();
		request.SessionId = sessionId;
		request.Current_application_name = mb.Current_application_name;
		request.Main_application_name = mb.MainApplicationName;
		request.StackTrace = getStackTrace();
		request.Action = Requester.VERB_DO_EXIT;
		request.Data = "exit normally";
		request.DIALOG_VARIABLE_MAP_MAP = mb.ConditionalDVMM;
		Requester.rightRequest(request, mb.DebugFlag);
	}

	/// <summary>
	/// Sends only the identifying fields, the verb and the debug stack trace, with no dialog
	/// variable map or prompt. It raises InterruptionException when the reply is interrupted and
	/// carries no event.
	/// </summary>
	public override void doCheckForInterrupt()
	{
		RightRequestItem request = new RightRequestItem();
		request.SessionId = sessionId;
		request.Current_application_name = mb.Current_application_name;
		request.Main_application_name = mb.MainApplicationName;
		request.StackTrace = getStackTrace();
		request.Action = Requester.VERB_DO_CHECK_FOR_INTERRUPT;
		RightResponseItem response = Requester.rightRequest(request, mb.DebugFlag);
		if (!checkForEvent(response) && response != null && response.IsInterrupted)
		{
			throw new InterruptionException();
		}
	}

	/// <summary>
	/// The transfer target travels as the single entry of StringVars, and callBridge below sends
	/// its target the same way.
	/// </summary>
	public override void transferCall(StringVar sv)
	{
		RightRequestItem request = new RightRequestItem();
		request.SessionId = sessionId;
		request.Action = Requester.VERB_DO_TRANSFER_CALL;
		request.StringVars = new StringVar[1] { sv };
		request.DIALOG_VARIABLE_MAP_MAP = mb.ConditionalDVMM;
		request.Current_application_name = mb.Current_application_name;
		request.Main_application_name = mb.MainApplicationName;
		request.StackTrace = getStackTrace();
		RightResponseItem response = Requester.rightRequest(request, mb.DebugFlag);
		if (!checkForEvent(response) && response != null && response.IsInterrupted)
		{
			throw new InterruptionException();
		}
	}

	public override void callBridge(StringVar sv)
	{
		RightRequestItem request = new RightRequestItem();
		request.SessionId = sessionId;
		request.Action = Requester.VERB_DO_CALL_BRIDGE;
		request.StringVars = new StringVar[1] { sv };
		request.DIALOG_VARIABLE_MAP_MAP = mb.ConditionalDVMM;
		request.Current_application_name = mb.Current_application_name;
		request.Main_application_name = mb.MainApplicationName;
		request.StackTrace = getStackTrace();
		RightResponseItem response = Requester.rightRequest(request, mb.DebugFlag);
		if (!checkForEvent(response) && response != null && response.IsInterrupted)
		{
			throw new InterruptionException();
		}
	}

	public override void hangup()
	{
		RightRequestItem request = new RightRequestItem();
		request.SessionId = sessionId;
		request.Action = Requester.VERB_DO_HANGUP;
		request.DIALOG_VARIABLE_MAP_MAP = mb.ConditionalDVMM;
		request.Current_application_name = mb.Current_application_name;
		request.Main_application_name = mb.MainApplicationName;
		request.StackTrace = getStackTrace();
		RightResponseItem response = Requester.rightRequest(request, mb.DebugFlag);
		if (!checkForEvent(response) && response != null && response.IsInterrupted)
		{
			throw new InterruptionException();
		}
	}

	public override void exitDialog()
	{
	}

	/// <summary>
	/// Returns false for a null reply without calling any handler. Each flag is tested on its own,
	/// so a reply with several flags set runs every matching handler in the fixed order below and
	/// returns true. For example, CallerHangup and InternalError both set calls OnCallerHangup,
	/// then OnInternalError.
	/// </summary>
	public bool checkForEvent(RightResponseItem rresponse)
	{
		bool eventFound = false;
		if (rresponse == null)
		{
			return eventFound;
		}
		if (rresponse.CallerHangup)
		{
			mb.OnCallerHangup();
			eventFound = true;
		}
		if (rresponse.ApplicationHangup)
		{
			mb.OnApplicationHangup();
			eventFound = true;
		}
		if (rresponse.NoCallerInput)
		{
			mb.OnNoCallerInput();
			eventFound = true;
		}
		if (rresponse.NoCallerInputAbort)
		{
			mb.OnNoCallerInputAbort();
			eventFound = true;
		}
		if (rresponse.InternalError)
		{
			mb.OnInternalError();
			eventFound = true;
		}
		if (rresponse.ApplicationAbortTransfer)
		{
			mb.OnApplicationAbortTransfer();
			eventFound = true;
		}
		if (rresponse.PhoneTransfer)
		{
			mb.OnPhoneTransfer();
			eventFound = true;
		}
		if (rresponse.BridgeCall)
		{
			mb.OnBridgeCall();
			eventFound = true;
		}
		if (rresponse.NoRecognitionMatch)
		{
			mb.OnNoRecognitionMatch();
			eventFound = true;
		}
		if (rresponse.NoRecognitionAbort)
		{
			mb.OnNoRecognitionAbort();
			eventFound = true;
		}
		return eventFound;
	}
}
