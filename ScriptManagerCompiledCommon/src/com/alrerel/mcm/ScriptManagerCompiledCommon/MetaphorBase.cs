/*
 * Base class for dialog scripts. It keeps maps of dialog variables, prompts and dialogs, and it
 * sends each spoken prompt, question and recording to a CallbackInterface, which must be set
 * through Callback before any of those calls. When ParentApp is set, the turn counter, the
 * previous dialog, the debug flag and the log connection string are read through the parent, so
 * linked instances share one conversation state. The AskFor overloads find a Dialog, record it as
 * PreviousDialog, ask the callback for values and assign them with assignVariable. The no-input
 * and no-match handlers ask PreviousDialog again a limited number of times, then abort.
 */
using System;
using System.Collections;
using System.Xml.Serialization;

namespace com.alrerel.mcm.ScriptManagerCompiledCommon
{
	public abstract class MetaphorBase
	{
		/// <summary>
		/// When not null, MainApplicationName, DVMM, parentDVM, LogDBConnectionString, the
		/// DebugFlag getter, Turn and PreviousDialog use the parent's fields instead of this
		/// instance's own.
		/// </summary>
		protected MetaphorBase parentApp;
		protected DialogVariableMap variableMap;
		/// <summary>
		/// Maps an application name to its DialogVariableMap; getDVMForDialog and getDVMForPrompt
		/// look maps up here by ApplicationName.
		/// </summary>
		protected DialogVariableMapMap variableMapMap;
		protected Hashtable promptMap;
		/// <summary>
		/// Keyed both by phrases such as "askfor(a,b)" and by dialog name, which the error handlers
		/// look up through PreviousDialog.
		/// </summary>
		protected Hashtable dialogMap;
		protected Hashtable recognitionMap;
		protected String sessionId;
		protected String logDBConnectionString;
		protected CallbackInterface cbi;
		/// <summary>
		/// Maps a variable name to the script that computes it; filled by addSetDependentVariable
		/// and read by dependsOn.
		/// </summary>
		protected Hashtable setDependentVariableToScript;
		/// <summary>
		/// Maps a goal name to its script; filled by addRecognizedGoal and invoked by
		/// callRecognizedGoalScript.
		/// </summary>
		protected Hashtable recognizedGoalToScript;
		protected bool debugFlag;
		protected String current_application_name;
		/// <summary>
		/// Raised by Tell, Record and every AskFor overload, and logged by SetEvent.
		/// </summary>
		protected int turn;
		/// <summary>
		/// Name of the last dialog asked; Initialize sets it to "start", and the error handlers use
		/// it to find the dialog to ask again.
		/// </summary>
		protected String previous_dialog;
		
		/// <summary>
		/// mapLineNumber reads this together with getScriptNames as parallel arrays, and its
		/// backward search assumes the start lines are in ascending order.
		/// </summary>
		public abstract int[] getScriptLineNumbers();
		public abstract String[] getScriptNames();
		protected abstract void initializeDescriptors();
		public abstract void start();
		
		/// <summary>
		/// Gives the parent's application name when linked; Current_application_name always gives
		/// this instance's own.
		/// </summary>
		public String MainApplicationName
		{
			get
			{
				if (parentApp != null)
					return parentApp.current_application_name;
				else
					return current_application_name;
			}
		}
		
		public DialogVariableMapMap DVMM
		{
			get
			{
				if (parentApp != null)
					return parentApp.variableMapMap;
				else
					return variableMapMap;
			}
		}
		
		/// <summary>
		/// Gives the shared map only while DebugFlag, resolved through the parent, is true;
		/// otherwise it gives null.
		/// </summary>
		public DialogVariableMapMap ConditionalDVMM
		{
			get
			{
				if (DebugFlag)
					return DVMM;
				else
					return null;
			}
		}
		
		/// <summary>
		/// All maps start empty, with no parent and debug off; sessionId, cbi and the application
		/// name stay null until they are set.
		/// </summary>
		public MetaphorBase()
		{
			parentApp = null;
			variableMap = new DialogVariableMap();
			variableMapMap = new DialogVariableMapMap();
			promptMap = new Hashtable();
			dialogMap = new Hashtable();
			recognitionMap = new Hashtable();
			setDependentVariableToScript = new Hashtable();
			recognizedGoalToScript = new Hashtable();
			debugFlag = false;
		}
		
		public MetaphorBase ParentApp
		{
			get
			{
				return parentApp;
			}
			set
			{
				parentApp = value;
			}
		}

		/// <summary>
		/// setVarDrivenInt writes through this, so a linked instance changes the parent's variables
		/// rather than its own.
		/// </summary>
		public DialogVariableMap parentDVM
		{
			get
			{
				if (parentApp != null)
					return parentApp.variableMap;
				else
					return variableMap;
			}
		}

		/// <summary>
		/// PreviousDialog goes through the parent when linked, but turn = 0 resets only this
		/// instance's field. Values are matched to names by position, and only names found in this
		/// instance's own map are set: values {"1","2"} with names {"a","b","c"} set a=1 and b=2.
		/// If there are more values than names, nothing is set. A null or empty connection string
		/// keeps the existing one.
		/// </summary>
		public virtual void Initialize(String[] values, String[] variableNames, String DBConnectionString)
		{
			PreviousDialog= "start";
			turn = 0;
			if ((values != null) && (variableNames != null) && (variableNames.Length >= values.Length))
			{
				for (int i = 0; i < values.Length; i++)
				{
					String value = values[i];
					String name = variableNames[i];
					SerializableDV var = variableMap.getDescriptor(name);
					if (var != null)
						var.setVal(value);
				}
			}

			if ((DBConnectionString != null) && (DBConnectionString.Length > 0))
				logDBConnectionString = DBConnectionString;
		}

		public static void Debug(String s)
		{
			Console.WriteLine(s);
		}

		public static void Error(String s)
		{
			Console.WriteLine(s);
		}
		
		public String Current_application_name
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

		public CallbackInterface Callback
		{
			set
			{
				this.cbi = value;
			}
		}

		public String SessionId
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

		/// <summary>
		/// The getter reads the parent's flag when linked, but the setter always writes this
		/// instance's own field.
		/// </summary>
		public bool DebugFlag
		{
			get
			{
				if (parentApp != null)
					return parentApp.debugFlag;
				else
					return debugFlag;
			}
			set
			{
				debugFlag = value;
			}
		}

		public String LogDBConnectionString
		{
			get
			{
				if (parentApp != null)
					return parentApp.logDBConnectionString;
				else
					return logDBConnectionString;
			}
		}
		
		/// <summary>
		/// Reads and writes the parent's counter when linked, so all linked instances count turns
		/// together.
		/// </summary>
		public int Turn
		{
			get
			{
				if (parentApp != null)
					return parentApp.turn;
				else
					return turn;
			}
			set
			{
				if (parentApp != null)
					parentApp.turn = value;
				else
					turn = value;
			}
		}

		public String PreviousDialog
		{
			get
			{
				if (parentApp != null)
					return parentApp.previous_dialog;
				else
					return previous_dialog;
			}
			set
			{
				if (parentApp != null)
					parentApp.previous_dialog= value;
				else
					previous_dialog = value;
			}
		}

		public virtual void handleLinkedApps()
		{
		}
		
		/// <summary>
		/// Counts one turn, then passes the prompt to the callback.
		/// </summary>
		public void Tell (Prompt prompt)
		{
			Turn++;
			cbi.doTell(prompt);
		}
		
		/// <summary>
		/// The prompt is named variable_name + "_prompt", and its text is the variable's value with
		/// one audio entry. It replaces any earlier prompt stored under that name. The variable
		/// must exist in this instance's own map.
		/// </summary>
		public Prompt CreatePromptFromVariable(String variable_name)
		{
			String[] av = new String[1];
			SerializableDV dv = variableMap.getDescriptor(variable_name);
			av[0] = dv.getStringValueAudio();
			Prompt prompt = new Prompt(variable_name + "_prompt",dv.getVal(), av,
														   "", "", "", "", "",
														   current_application_name);
			// register this new prompt object in case we encounter "Update" marks
			this.promptMap[variable_name + "_prompt"] = prompt;
			return prompt;
		}

		public Prompt CreatePromptFromVariable(StringVar variable)
		{
			String[] av = new String[1];
			av[0] = variable.getStringValueAudio();
			Prompt prompt = new Prompt(variable.Name + "_prompt",variable.getVal(), av,
														   "", "", "", "", "",
														   current_application_name);
			// register this new prompt object in case we encounter "Update" marks
			this.promptMap[variable.Name + "_prompt"] = prompt;
			return prompt;
		}
		
		#region AskForFunctions
		public void AskFor(DialogVariable variable)
		{
			AskFor(variable, 0 /* don't skip prompts */);
		}
		
		/// <summary>
		/// Looks up "askfor(name)". This adds one to Turn, and the three-argument overload adds
		/// another, so each call advances Turn by 2.
		/// </summary>
		public void AskFor(DialogVariable variable, int prompt_index)
		{
			Turn++;
			String dialogPhrase = "askfor(" + variable.Name + ")";
			Dialog dialog = (Dialog)dialogMap[dialogPhrase];
			AskFor(dialog, variable, prompt_index);
		}
		
		/// <summary>
		/// Checks that the value type matches the variable type. An NBestVar needs n-best values
		/// and no audio. Any other variable must not receive n-best values, and only a StringVar
		/// may take audio. Any mismatch throws System.Exception before anything is assigned.
		/// </summary>
		protected void assignVariable(DialogVariable variable, GetVariableResult gvr)
		{
			// assume variable is either NBestVar, StringVar, or IntVar or FloatVar
			if ((variable is NBestVar) && (gvr.nBestValues == null))
				throw new System.Exception("Trying to assign ordinary value to NBest variable " + variable.Name);
			else if (!(variable is NBestVar) && (gvr.nBestValues != null))
				throw new System.Exception("Trying to assign NBest value to variable " + variable.Name);
			else if ((variable is NBestVar) && (gvr.nBestValues != null))
			{
				if (gvr.audio != null)
					throw new System.Exception("Trying to assign audio for NBest variable " + variable.Name);
				// assume first entry is the highest confidence one and represent
				// input as first entry
				NBestVar nbestvar = (NBestVar)variable;
				// Values and confidences are replaced together so their indexes stay aligned.
				nbestvar.Values = gvr.nBestValues;
				nbestvar.RecognitionConfidences = gvr.nBestRecognitionConfidences;
			}
			else
			{	// ordinary case
				
				// need to set dialog variable to user's input.
				variable.Rep = gvr.value;
				
				if (variable is StringVar)
				{
					if (gvr.audio != null)
					{
						StringVar svar = (StringVar)variable;
						svar.Audio = gvr.audio;
					}
				}
				else
				{
					if (gvr.audio != null)
						throw new System.Exception("Trying to assign audio for non-String variable " + variable.Name);
				}
			}
		}
		/// <summary>
		/// PreviousDialog is set before the question so that a no-input or no-match handler asks
		/// this same dialog again. A null result leaves v1 unchanged. After a recognized-goal
		/// script runs, this returns normally without assigning anything.
		/// </summary>
		public void AskFor(Dialog dialog, DialogVariable v1, int prompt_index)
		{
			Turn++;
			try
			{
				PreviousDialog = dialog.Name;
				GetVariableResult[] gvrs = doAskForVariables(dialog, 1, prompt_index);
				if (gvrs != null)
				{
					assignVariable(v1, gvrs[0]);
				}
			}
			catch (RecognizedGoalException rge)
			{
				// call appropriate script
				callRecognizedGoalScript(rge.RecognizedGoal);
			}
		}
		/// <summary>
		/// Same as the one-variable form; the results are assigned in order to v1 and v2.
		/// </summary>
		public void AskFor(Dialog dialog, DialogVariable v1,
				DialogVariable v2, int prompt_index)
		{
			Turn++;
			try
			{
				PreviousDialog = dialog.Name;
				GetVariableResult[] gvrs = doAskForVariables(dialog, 2, prompt_index);
				if (gvrs != null)
				{
					assignVariable(v1, gvrs[0]);
					assignVariable(v2, gvrs[1]);
				}
			}
			catch (RecognizedGoalException rge)
			{
				// call appropriate script
				callRecognizedGoalScript(rge.RecognizedGoal);
			}
		}
		
		/// <summary>
		/// Same as the one-variable form, with three results assigned in order.
		/// </summary>
		public void AskFor(Dialog dialog, DialogVariable v1,
					DialogVariable v2, DialogVariable v3, int prompt_index)
		{
			Turn++;
			try
			{
				PreviousDialog = dialog.Name;
				GetVariableResult[] gvrs = doAskForVariables(dialog, 3, prompt_index);
				if (gvrs != null)
				{
					assignVariable(v1, gvrs[0]);
					assignVariable(v2, gvrs[1]);
					assignVariable(v3, gvrs[2]);
				}
			}
			catch (RecognizedGoalException rge)
			{
				// call appropriate script
				callRecognizedGoalScript(rge.RecognizedGoal);
			}
		}
		
		public void AskFor(DialogVariable v1,
				DialogVariable v2, DialogVariable v3)
		{
			AskFor(v1, v2, v3, 0);
		}
		/// <summary>
		/// The key is built from the names in order, for example "askfor(a,b,c)". A missing key
		/// gives a null dialog, and dialog.Name then throws. Turn advances once here.
		/// </summary>
		public void AskFor(DialogVariable v1,
					   DialogVariable v2, DialogVariable v3, int prompt_index)
		{
			Turn++;
			try
			{
				String dialogPhrase = "askfor(" + v1.Name +
										   "," + v2.Name +
										   "," + v3.Name + ")";
				Dialog dialog = (Dialog)dialogMap[dialogPhrase];
				PreviousDialog = dialog.Name;
				GetVariableResult[] gvrs =
					  doAskForVariables(dialog, 3, prompt_index);
				if (gvrs != null)
				{
					assignVariable(v1, gvrs[0]);
					assignVariable(v2, gvrs[1]);
					assignVariable(v3, gvrs[2]);
				}
			}
			catch (RecognizedGoalException rge)
			{
				// call appropriate script
				callRecognizedGoalScript(rge.RecognizedGoal);
			}
		}
		
		public void AskFor(DialogVariable v1,
					   DialogVariable v2)
		{
			AskFor(v1, v2, 0);
		}
		
		/// <summary>
		/// Two-variable version of the key lookup, for example "askfor(a,b)".
		/// </summary>
		public void AskFor(DialogVariable v1,
					   DialogVariable v2, int prompt_index)
		{
			Turn++;
			try
			{
				String dialogPhrase = "askfor(" + v1.Name +
										   "," + v2.Name + ")";
				Dialog dialog = (Dialog)dialogMap[dialogPhrase];
				PreviousDialog = dialog.Name;
				GetVariableResult[] gvrs =
					  doAskForVariables(dialog, 2, prompt_index);
				if (gvrs != null)
				{
					assignVariable(v1, gvrs[0]);
					assignVariable(v2, gvrs[1]);
				}
			}
			catch (RecognizedGoalException rge)
			{
				// call appropriate script
				callRecognizedGoalScript(rge.RecognizedGoal);
			}
		}
		#endregion
		
		public void CheckForInterrupt()
		{
			cbi.doCheckForInterrupt();
		}
		
		/// <summary>
		/// The callback returns a two-element array: element 0 is the value and element 1 is the
		/// audio.
		/// </summary>
		public	void	Record(StringVar dv)
		{
			Turn++;
			String[] rep_audio = cbi.doRecord(dv);
			dv.Rep   = rep_audio[0];
			dv.Audio = rep_audio[1];
		}

		/// <summary>
		/// Passes only the variable's name to the callback; the returned array is read the same way
		/// as in the one-argument form.
		/// </summary>
		public	void	Record(Prompt prompt, StringVar dv)
		{
			Turn++;
			String[] rep_audio = cbi.doRecord(prompt, dv.getName());
			dv.Rep   = rep_audio[0];
			dv.Audio = rep_audio[1];
		}

		/// <summary>
		/// Copies the value and audio of each descriptor in dvm into the descriptor of the same
		/// name in this instance's own map. Names that are not in the own map are skipped, and a
		/// null dvm changes nothing.
		/// </summary>
		public void updateDVM(DialogVariableMap dvm)
		{
			if (dvm == null)
				return;
			foreach (Object o in dvm.Keys)
			{
				String name = (String)o;
				SerializableDV ssdv = dvm.getDescriptor(name);
				SerializableDV tsdv = variableMap.getDescriptor(name);
				if (tsdv != null)
				{
					tsdv.setVal(ssdv.getVal());
					tsdv.setStringValueAudio(ssdv.getStringValueAudio());
				}
			}
		}
		
		public DialogVariableMap DVM
		{
			get
			{
				return variableMap;
			}
		}

		/// <summary>
		/// Uses this instance's own variableMapMap, not the parent's that DVMM would return.
		/// </summary>
		public DialogVariableMap getDVMForDialog(Dialog dialog)
		{
			return variableMapMap.getMap(dialog.ApplicationName);
		}

		public DialogVariableMap getDVMForPrompt(Prompt prompt)
		{
			return variableMapMap.getMap(prompt.ApplicationName);
		}
		
		public void exit()
		{
			cbi.doExit();
		}
		
		protected GetVariableResult[] doAskForVariables(Dialog dialog, int varCount,
					int prompt_index)
		{
			return cbi.doAskForVariables(dialog, varCount, prompt_index);
		}
		
		public void reportException(Exception e)
		{
			cbi.reportException(e);
		}

		public void Hangup()
		{
			cbi.hangup();
		}

		/// <summary>
		/// Mixes values from the parent (connection string, Turn, PreviousDialog when linked) with
		/// this instance's own session id and application name.
		/// </summary>
		public void SetEvent(String type, String value_string)
		{
			DatabaseAccess.setEvent(LogDBConnectionString, sessionId,
						Turn,
						Current_application_name, PreviousDialog,
						type, value_string);
		}

		/// <summary>
		/// ExitException unwinds the running script up to whatever catches it.
		/// </summary>
		public void ExitDialog()
		{
			throw new ExitException();
		}

		/// <summary>
		/// The target name travels in the exception's newAppName field.
		/// </summary>
		public void TransferDialog(String name)
		{
			TransferDialogException ide = new TransferDialogException();
			ide.newAppName = name;
			throw ide;
		}
		
		public void TransferApplication(String name)
		{
			TransferDialog(name);
		}

		public void TransferCall(StringVar sv)
		{
			cbi.transferCall(sv);
		}

		public void CallBridge(StringVar sv)
		{
			cbi.callBridge(sv);
		}
		
		protected void addSetDependentVariable(string sdv, SetDependentVariableScript sdvs)
		{
			setDependentVariableToScript[sdv] = sdvs;
		}
		
		/// <summary>
		/// Runs the registered script only while the variable's dependent value is not yet set. If
		/// no script was registered, the lookup gives null and invoking it throws.
		/// </summary>
		public void dependsOn(DialogVariable dv)
		{
			SetDependentVariableScript sdvs = (SetDependentVariableScript)setDependentVariableToScript[dv.Name];
			if (!dv.IsDependentVariableSet)
				sdvs();
		}
		
		protected void addRecognizedGoal(string rg, RecognizedGoalScript rgs)
		{
			recognizedGoalToScript[rg] = rgs;
		}
		
		/// <summary>
		/// A goal with no registered script gives a null delegate, and invoking it throws.
		/// </summary>
		public void callRecognizedGoalScript(string goal)
		{
			RecognizedGoalScript rgs = (RecognizedGoalScript)recognizedGoalToScript[goal];
			rgs();
		}
		
		/// <summary>
		/// Prefers the first confidence of the first n-best entry and falls back to rc[0]. For nbrc
		/// {{0.8,0.6}} it stores "0.8". The value is written only if "top_recognition_confidence"
		/// exists.
		/// </summary>
		public void setTopRecognitionConfidence(double[] rc, double[][] nbrc)
		{
				if ((rc != null) || ((nbrc != null) && (nbrc[0] != null)))
				{
					String topRCString = "";
					if ((nbrc != null) && (nbrc[0] != null))
						topRCString = Convert.ToString(nbrc[0][0]);
					else
						topRCString = Convert.ToString(rc[0]);

					SerializableDV topRCVar = variableMap.getDescriptor("top_recognition_confidence");
					if (topRCVar != null)
						topRCVar.setVal(topRCString);
				}
		}

		public void mapLineNumber(String fileName, int lineNumber, out String scriptName, out int scriptLineNumber)
		{
				// initialization
				scriptName = null;
				scriptLineNumber = -1;
				if ((fileName == null) || (!fileName.EndsWith(current_application_name + ".cs")))
					return;
				int[] lineNumbers = getScriptLineNumbers();
				String[] scriptNames = getScriptNames();
				if ((lineNumbers == null) || (lineNumbers.Length == 0))
					return;
				int i = lineNumbers.Length - 1;
				// search backwards
				for (; (i >= 0) && (lineNumbers[i] > lineNumber); i--);
				
					if ((i >= 0) && (lineNumber >= lineNumbers[i]))
					{
						scriptLineNumber = lineNumber - lineNumbers[i] - 1;
						scriptName = scriptNames[i];
					}
		}
		
		/// <summary>
		/// A blank or whitespace-only SayVariable gives null. Otherwise the name is looked up in
		/// the map for the prompt's application.
		/// </summary>
		public SerializableDV getSayVariableForPrompt(Prompt prompt)
		{
			if ((prompt.SayVariable != null) && (prompt.SayVariable.Trim().Length > 0))
			{
				SerializableDV sdv = getDVMForPrompt(prompt).getDescriptor(prompt.SayVariable);
				return sdv;
			}
			else
				return null;
		}

		/// <summary>
		/// Say takes priority over the value of SayVariable. Every name in parentheses is looked
		/// up: "Hi (name), you owe (amount)" yields the descriptors for "name" and "amount". An
		/// unclosed "(" stops the scan.
		/// </summary>
		public ArrayList getEmbeddedPromptVariablesForPrompt(Prompt prompt)
		{
			ArrayList variables = new ArrayList();
			String tmp = null;
			if ((prompt.Say != null) && (prompt.Say.Length > 0))
				tmp = prompt.Say;
			else if ((prompt.SayVariable != null) && (prompt.SayVariable.Length > 0))
			{
				SerializableDV sdv = getDVMForPrompt(prompt).getDescriptor(prompt.SayVariable);
				tmp = sdv.getVal();
			}
			if (tmp != null)
			{
				int start = -1;
				int end = -1;
				while ((start = tmp.IndexOf("(")) >= 0)
				{
					end = tmp.IndexOf(")",start);
					if (end < 0)
						break;
					String varname = tmp.Substring(start + 1,end-start-1);
					varname = varname.Trim();
					SerializableDV sdv = getDVMForPrompt(prompt).getDescriptor(varname);
					variables.Add(sdv);
					tmp = tmp.Substring(end + 1);
				}
			}
			return variables;
		}
		
		public ArrayList getBoundDialogVariableByName(String varName)
		{
			ArrayList variables = new ArrayList();
			SerializableDV sdv = variableMap.getDescriptor(varName);
			variables.Add(sdv);
			return variables;
		}
		
		/// <summary>
		/// Splits the name between "(" and ")" on commas and trims each part, so "askfor(a, b)"
		/// yields the descriptors for "a" and "b". The segment after the last comma is handled
		/// after the loop.
		/// </summary>
		public ArrayList getBoundDialogVariablesForDialog(Dialog dialog)
		{
			ArrayList variables = new ArrayList();
			String str = dialog.Name;
			int start = str.IndexOf("(");
			int end = -1;
			while ((end = str.IndexOf(",",start + 1)) >= 0)
			{
				String varname = str.Substring(start + 1,end-start-1);
				varname = varname.Trim();
				SerializableDV sdv = getDVMForDialog(dialog).getDescriptor(varname);
				variables.Add(sdv);
				start = end;
			}
			end = str.IndexOf(")",start);
			String vname = str.Substring(start + 1,end-start-1);
			vname = vname.Trim();
			SerializableDV v = getDVMForDialog(dialog).getDescriptor(vname);
			variables.Add(v);
			return variables;
		}
		
		/// <summary>
		/// The result lines up with FocusRecognition by index. A null recognition or a null
		/// GrammarVariable leaves a null slot, and with no FocusRecognition the result is null.
		/// </summary>
		public SerializableDV[] getGrammarVariablesForDialog(Dialog dialog)
		{
			SerializableDV[] variables = null;
			if (dialog.FocusRecognition != null)
			{
				variables = new SerializableDV[dialog.FocusRecognition.Length];
				for (int i = 0; i < variables.Length; i++)
				{
					variables[i] = null;
					if (dialog.FocusRecognition[i] != null)
					{
						String grammarVariable = dialog.FocusRecognition[i].GrammarVariable;
						if (grammarVariable != null)
							variables[i] = getDVMForDialog(dialog).getDescriptor(grammarVariable);
					}
				}
			}
			return variables;
		} // end getGrammarVariablesForDialog
		
		/// <summary>
		/// A non-blank SayVariable adds only that descriptor. Otherwise each name in parentheses in
		/// Say is added, and the value of SayVariable is not read.
		/// </summary>
		public void updateDialogVariableMapForPrompt(DialogVariableMap varDvm, Prompt prompt)
		{
			if ((prompt.SayVariable != null) && (prompt.SayVariable.Trim().Length > 0))
			{
				SerializableDV sdv = getDVMForPrompt(prompt).getDescriptor(prompt.SayVariable);
				varDvm.add(sdv);
			}
			else if (prompt.Say != null)
			{
				String tmp = prompt.Say;
				int start = -1;
				int end = -1;
				while ((start = tmp.IndexOf("(")) >= 0)
				{
					end = tmp.IndexOf(")",start);
					if (end < 0)
						break;
					String varname = tmp.Substring(start + 1,end-start-1);
					varname = varname.Trim();
					SerializableDV sdv = getDVMForPrompt(prompt).getDescriptor(varname);
					varDvm.add(sdv);
					tmp = tmp.Substring(end + 1);
				}
			}
		}
		
		/// <summary>
		/// Writes through parentDVM and silently skips unknown names.
		/// </summary>
		public void setVarDrivenInt(String name, int val)
		{
			SerializableDV sdv = parentDVM.getDescriptor(name);
			if (sdv != null)
				sdv.setVal(Convert.ToString(val));
		}
		
		/// <summary>
		/// Returns true when the variable is missing. Otherwise the value is parsed with
		/// Convert.ToBoolean, which throws on text other than true or false.
		/// </summary>
		public Boolean getVarDrivenBool(String name, DialogVariableMap dvm)
		{
			Boolean returnBoolean = true;
			SerializableDV sdv = dvm.getDescriptor(name);
			if (sdv != null)
				returnBoolean = Convert.ToBoolean(sdv.getVal());
			return returnBoolean;
		} // end getVarDrivenBool
		
		public SerializableDV getSDV(String name, DialogVariableMap dvm)
		{
			return dvm.getDescriptor(name);
		}
		
		/// <summary>
		/// The default hangup and abort handlers all throw ExitException; subclasses may override
		/// them.
		/// </summary>
		public virtual void OnCallerHangup()
		{
			throw new ExitException();
		}
		
		public virtual void OnApplicationHangup()
		{
			throw new ExitException();
		}
		
		/// <summary>
		/// The post-increment compares the old count, so counts 0 and 1 lead to another question
		/// and the third missed input aborts. The raised count is stored before the question is
		/// asked again. The "no_user_input" prompt is always spoken. When the dialog has more than
		/// one prompt, the question starts at index 1.
		/// </summary>
		public virtual void OnNoCallerInput()
		{
			DialogVariable dv = (DialogVariable)variableMap.getDescriptor("n_no_user_inputs");
			int noUserInputsCount = Convert.ToInt32(dv.getVal());
			if (noUserInputsCount++ >= 2)
				OnNoCallerInputAbort();
			else
			{
				dv.setVal(noUserInputsCount.ToString());
				variableMap.add(dv);
				Dialog dialog = (Dialog)dialogMap[PreviousDialog];
				int non_null_prompt_index = 0;
				Tell(CreatePromptFromVariable("no_user_input"));
				if (dialog.Prompts.Length > 1)
					non_null_prompt_index = 1; // Don't say the prompt later again
				// For "askfor(a,b)", start is 7 and the length is 11-1-7=3, which gives "a,b". The
				// parts are not trimmed, and a dialog with more than three variables is not asked
				// again.
				int start = dialog.Name.IndexOf("(") + 1;
				String variables = dialog.Name.Substring(start,dialog.Name.Length - 1 - start);
				String[] variablList = variables.Split(new char[] {','});
				DialogVariable[] variableListDvList = new DialogVariable[variablList.Length];
				int vlCount = 0;
				foreach (String tmp in variablList)
				{
					variableListDvList[vlCount++] = (DialogVariable)getDVMForDialog(dialog).getDescriptor(tmp);
				}
				if (variablList.Length == 1)
					AskFor(dialog, variableListDvList[0], non_null_prompt_index);
				else if (variablList.Length == 2)
					AskFor(dialog, variableListDvList[0], variableListDvList[1], non_null_prompt_index);
				else if (variablList.Length == 3)
					AskFor(dialog, variableListDvList[0], variableListDvList[1], variableListDvList[2], non_null_prompt_index);
			} // not too many no input errors
			
		} // end OnNoCallerInput
		
		public virtual void OnNoCallerInputAbort()
		{
			throw new ExitException();
		}
		
		public virtual void OnInternalError()
		{
			throw new ExitException(); // into the top loop interrupt handler
		}
		
		public virtual void OnApplicationAbortTransfer()
		{
			throw new ExitException();
		}
		
		public virtual void OnPhoneTransfer()
		{
			throw new ExitException();
		}
		
		public virtual void OnBridgeCall()
		{
			throw new ExitException();
		}

		/// <summary>
		/// Works like OnNoCallerInput with the counter "n_no_grammar_matches". The difference is
		/// that "no_recognition_prompt" is spoken only for single-prompt dialogs, while
		/// multi-prompt dialogs are asked again from index 1.
		/// </summary>
		public virtual void OnNoRecognitionMatch()
		{
			DialogVariable dv = (DialogVariable)variableMap.getDescriptor("n_no_grammar_matches");
			int noGrammarMatchesCount = Convert.ToInt32(dv.getVal());
			if (noGrammarMatchesCount++ >= 2)
				OnNoRecognitionAbort();
			else
			{
				dv.setVal(noGrammarMatchesCount.ToString());
				variableMap.add(dv);
				Dialog dialog = (Dialog)dialogMap[PreviousDialog];
				int non_null_prompt_index = 0;
				if (dialog.Prompts.Length == 1)
					Tell(CreatePromptFromVariable("no_recognition_prompt"));
				else if (dialog.Prompts.Length > 1)
					non_null_prompt_index = 1; // Don't say the prompt later again
				int start = dialog.Name.IndexOf("(") + 1;
				String variables = dialog.Name.Substring(start,dialog.Name.Length - 1 - start);
				String[] variablList = variables.Split(new char[] {','});
				DialogVariable[] variableListDvList = new DialogVariable[variablList.Length];
				int vlCount = 0;
				foreach (String tmp in variablList)
				{
					variableListDvList[vlCount++] = (DialogVariable)getDVMForDialog(dialog).getDescriptor(tmp);
				}
				if (variablList.Length == 1)
					AskFor(dialog, variableListDvList[0], non_null_prompt_index);
				else if (variablList.Length == 2)
					AskFor(dialog, variableListDvList[0], variableListDvList[1], non_null_prompt_index);
				else if (variablList.Length == 3)
					AskFor(dialog, variableListDvList[0], variableListDvList[1], variableListDvList[2], non_null_prompt_index);
			} // not too many grammar match errors
		} // end OnNoRecognitionMatch
		
		/// <summary>
		/// Says "abort_dialog", then transfers the call when "abort_dialog_phone_transfer" has a
		/// non-empty value, and otherwise exits.
		/// </summary>
		public virtual void OnNoRecognitionAbort()
		{
			Tell(CreatePromptFromVariable("abort_dialog"));
			StringVar svar = (StringVar)variableMap.getDescriptor("abort_dialog_phone_transfer");
			if ((svar != null) && (svar.getVal().Length > 0))
				TransferCall(svar);
			else
				throw new ExitException();
		}
	} // end MetaphorBase
} // end com.alrerel.mcm.ScriptManagerCompiledCommon
