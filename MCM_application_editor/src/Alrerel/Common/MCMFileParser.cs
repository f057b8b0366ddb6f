/*
 * Turns a project XML document into the editor's object model by filling caller-supplied lists
 * with dialogs, prompts, business variables, linked application names, scripts and functions.
 * ParseMCMApplication is the public entry and fixes the order of work: it hashes dialogs first,
 * then prompts add a tell(...) dialog to that hash for each non-askfor prompt, and then dialogs
 * receive prompt clones. Only after every script's functions are collected are function bodies
 * scanned for [dialog] and [prompt] markers and for calls. Script plans are read line by line with
 * brace counting. Prompt say text is split on '|' and parentheses into text, punctuation and
 * variable parts, which are paired with audio files in order. Malformed input surfaces as
 * exceptions from ConvertToVariableType, from PopulateTextPartWavFiles, and from Hashtable.Add on
 * duplicate keys.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;
using System.Text;
using System.Collections.Specialized;

namespace Alrerel.Common
{
	/// <summary>
	/// Summary description for MCMFileParser.
	/// </summary>
	public class MCMFileParser
	{
        StringCollection reservedWords;  
        StringCollection internalFunctions;
       StringCollection punctuationMarks;

        public MCMFileParser()
        {
            reservedWords = new StringCollection();
            reservedWords.Add("if");
            reservedWords.Add("else if");
            reservedWords.Add("for");
            reservedWords.Add("while");
            reservedWords.Add("do");
            reservedWords.Add("switch");
            reservedWords.Add("default");
            reservedWords.Add("case");
            reservedWords.Add("break");

            internalFunctions = new StringCollection();
            internalFunctions.Add("AskFor");
            internalFunctions.Add("Tell");
            internalFunctions.Add("Record");
            internalFunctions.Add("TransferCall");
            internalFunctions.Add("CallBridge");
            internalFunctions.Add("TransferDialog");
            internalFunctions.Add("SetEvent");
            internalFunctions.Add("ExitDialog");
            internalFunctions.Add("OnApplicationAbortTransfer");
            internalFunctions.Add("OnApplicationHangup");
            internalFunctions.Add("OnBridgeCall");
            internalFunctions.Add("OnInternalError");
            internalFunctions.Add("OnNoCallerInput");
            internalFunctions.Add("OnNoCallerInputAbort");
            internalFunctions.Add("OnNoRecognitionAbort");
            internalFunctions.Add("OnNoRecognitionMatch");
            internalFunctions.Add("OnPhoneTransfer");
            internalFunctions.Add("GetStreetGrammarFromZipcode");
            internalFunctions.Add("GetLastNameGrammarFromLetters");
            internalFunctions.Add("GetLocalIPAddress");
            internalFunctions.Add("GetMCMConfiguration");
            internalFunctions.Add("GetMCMHomePath");
            internalFunctions.Add("OpenLogDatabase");
            internalFunctions.Add("OpenSessionDatabase");

            // Single characters that AddTextOrPunctuationPart classifies as Punctionation when one
            // stands alone as a whole segment.
            punctuationMarks = new StringCollection();
            punctuationMarks.Add(",");
            punctuationMarks.Add(".");
            punctuationMarks.Add("?");
        }

		// Functions

		public void ParseMCMApplication(XmlDocument mcmXmlDoc,
										ArrayList linkedProductionApps,
										ArrayList linkedDevelopmentApps,
										ArrayList scripts,
										ArrayList functions,
										ArrayList dialogs, 
										ArrayList prompts,
										ArrayList businessVariables,
										MCMFile mcmFile)
		{
			// Dialog keys match regardless of case, so the later [dialog] and [prompt] lookups
			// find entries however they are cased; the prompt hash uses default case-sensitive
			// keys.
			Hashtable dialogsHash = new Hashtable(StringComparer.OrdinalIgnoreCase);
			Hashtable promptsHash = new Hashtable();

			mcmFile.DefaultLanguage = ParseDefaultLanguage(mcmXmlDoc);
			// Order matters here. GeneratePromptList adds tell(...) entries to dialogsHash and
			// fills promptsHash, which FillDialogsWithPromptDetail needs. Linked application names
			// must be known before any script line is classified as a call.
			GenerateDialogList(mcmXmlDoc, dialogs, dialogsHash, mcmFile);
			GeneratePromptList(mcmXmlDoc, prompts, promptsHash, dialogsHash, mcmFile);
			FillDialogsWithPromptDetail(dialogs, promptsHash);
			GenerateBusinessVariableList(mcmXmlDoc, businessVariables, mcmFile);
			GenerateLinkedApplicationList(mcmXmlDoc, linkedProductionApps, linkedDevelopmentApps);

            // The script named 'start' is parsed first so it comes first in the scripts list; the
            // second query below takes every other script in document order.
            XmlNode scriptNode = mcmXmlDoc.SelectSingleNode("/metaphor_project/speech_application_list/application/script_list/script[name = 'start']");
            if (scriptNode != null)
            {
                MCMScript script = GetScriptFunctions(linkedProductionApps,
                                                      linkedDevelopmentApps,
                                                      scriptNode,
                                                      functions,
                                                      dialogsHash,
                                                      mcmFile);

                if (script != null)
                    scripts.Add(script);
            }

            XmlNodeList scriptNodeList = mcmXmlDoc.SelectNodes("/metaphor_project/speech_application_list/application/script_list/script[name != 'start']");
            MCMScript scriptFile;
            foreach (XmlNode aScriptNode in scriptNodeList)
            {
                scriptFile = GetScriptFunctions(linkedProductionApps,
                                                linkedDevelopmentApps,
                                                aScriptNode,
                                                functions,
                                                dialogsHash,
                                                mcmFile);
                if (scriptFile != null)
                    scripts.Add(scriptFile);
            }

            // Calls are resolved in a second pass, after every script's functions are in the
            // functions list, so a call to a function defined in a later script is still
            // recognised.
            foreach (MCMScript scriptFile2 in scripts)
            {
                foreach (MCMFunction function in scriptFile2.LanguageElements)
                {
                    GetDialogsAndFunctionCalls(function,
                                               linkedProductionApps,
                                               linkedDevelopmentApps,
                                               functions,
                                               dialogsHash,
                                               mcmFile);
                }
            }
        }

		/// <summary>
		/// Collects production and development linked application names as plain strings;
		/// LineIsFunctionCall checks call prefixes against both lists.
		/// </summary>
		private void GenerateLinkedApplicationList(XmlDocument mcmXmlDoc, ArrayList linkedProductionApps, ArrayList linkedDevelopmentApps)
		{
			XmlNodeList appList = mcmXmlDoc.SelectNodes("metaphor_project/configuration/linked_application_list/production_applications/application_name");
			foreach (XmlNode app in appList)
				linkedProductionApps.Add(app.InnerText);

			appList = mcmXmlDoc.SelectNodes("metaphor_project/configuration/linked_application_list/development_applications/application_name");
			foreach (XmlNode app in appList)
				linkedDevelopmentApps.Add(app.InnerText);
		}

		/// <summary>
		/// Only variables flagged is_business_variable = 'true' are kept. The name, category and
		/// value_type children must exist, while value and string_value_audio are optional and
		/// become empty strings. An empty category becomes "none", and the display name is the
		/// variable name with underscores turned into spaces.
		/// </summary>
		private void GenerateBusinessVariableList(XmlDocument mcmXmlDoc, ArrayList businessVariables, MCMFile mcmFile)
		{
			XmlNodeList variableList = mcmXmlDoc.SelectNodes("/metaphor_project/speech_application_list/application/variable_list/variable[is_business_variable = 'true']");

            foreach (XmlNode variableNode in variableList)
			{
				VariableType variableType = ConvertToVariableType(variableNode.SelectSingleNode("value_type").InnerText);
				string category = variableNode.SelectSingleNode("category").InnerText;

				if (category.Length == 0)
					category = "none";
				
				XmlNode valueNode     = variableNode.SelectSingleNode("value");
				string variableValue  = (valueNode != null) ? valueNode.InnerText : string.Empty;
				string variableName   = variableNode.SelectSingleNode("name").InnerText;
				XmlNode valueWavNode  = variableNode.SelectSingleNode("string_value_audio");
				string variableWavFile = string.Empty;
				if (valueWavNode != null)
					variableWavFile = valueWavNode.InnerText;

                businessVariables.Add(new MCMBusinessVariable(variableName, ReplaceUnderscores(variableName), category, variableType,variableValue, variableWavFile, mcmFile));
			}
		}
		

		/// <summary>
		/// Maps the exact, case-sensitive value_type text to VariableType; any other text, such as
		/// "Integer" or an empty string, throws ApplicationException and stops the whole parse.
		/// </summary>
		private VariableType ConvertToVariableType(string type)
		{
			switch (type)
			{
				case "string":
					return VariableType.String;
				case "boolean":
					return VariableType.Boolean;
				case "integer":
					return VariableType.Integer;
                case "float":
                    return VariableType.Float;
				default:
					throw new ApplicationException("Unknown variable type: " + type);
			}
		}

		/// <summary>
		/// Dialogs keep XML order in the list. Hashtable.Add throws ArgumentException on a repeated
		/// name, and because the hash ignores case, names that differ only in case also collide.
		/// </summary>
		private void GenerateDialogList(XmlDocument mcmXmlDoc, ArrayList dialogs, Hashtable dialogHash, MCMFile mcmFile)
		{
            XmlNodeList dialogNodeList = mcmXmlDoc.SelectNodes("/metaphor_project/speech_application_list/application/dialog_list/dialog");

            foreach (XmlNode dialogNode in dialogNodeList)
				dialogs.Add(ParseDialog(dialogNode, mcmFile));	

			foreach (MCMDialog dialog in dialogs)
				dialogHash.Add(dialog.Name, dialog);
        }

		private void GeneratePromptList(XmlDocument mcmXmlDoc, ArrayList prompts, Hashtable promptHash, Hashtable dialogHash, MCMFile mcmFile)
		{
            XmlNodeList promptNodeList = mcmXmlDoc.SelectNodes("/metaphor_project/speech_application_list/application/prompt_list/prompt");

			foreach (XmlNode promptNode in promptNodeList)
				prompts.Add(ParsePrompt(promptNode, mcmFile));
			
			foreach (MCMPrompt prompt in prompts)
			{
				// A repeated prompt name throws here, as does a generated tell(...) key that a
				// dialog from the XML already uses.
				promptHash.Add(prompt.Name, prompt);

				// Each prompt whose name does not contain "askfor_" also becomes a standalone
				// dialog. For example, prompt welcome_msg, shown as "Welcome msg", yields key
				// tell(welcome_msg) shown as "Tell Welcome msg". These dialogs go only into the
				// hash, never into the dialogs list, and keep the placeholder prompt2 in their
				// second slot.
				if (prompt.Name.IndexOf("askfor_") < 0)
				{
					string dialogName = "tell(" + prompt.Name + ")";
					string dialogDisplayName = "Tell " + prompt.DisplayName;
					MCMDialog dialog = new MCMDialog(dialogName, dialogDisplayName, mcmFile);
					dialog.Prompts[0] = prompt.Clone();
					dialogHash.Add(dialogName, dialog);
				}
			}
		}

		/// <summary>
		/// Spaces are stripped from the name. The display name capitalises the first character,
		/// turns underscores into spaces and drops the parentheses, so askfor(account_number) is
		/// shown as "Askfor account number". Each listed prompt name is written into the next of
		/// the dialog's two slots, in order.
		/// </summary>
		private MCMDialog ParseDialog(XmlNode dialogNode, MCMFile mcmFile)
		{
			string name = RemoveWhiteSpace(dialogNode.SelectSingleNode("name").InnerText);
			string displayName = ReplaceUnderscores(name.Substring(0,1).ToUpper() + name.Substring(1));
			displayName = displayName.Replace("(", " ");
			displayName = displayName.Replace(")", "");

			XmlNodeList promptNameList = dialogNode.SelectNodes("prompt_name_list/prompt_name");
			MCMDialog dialog = new MCMDialog(name, displayName, mcmFile);

			int count = 0;
			foreach (XmlNode promptNameNode in promptNameList)
			{
				string promptName = promptNameNode.InnerText;
				dialog.Prompts[count++].SetPromptName(promptName, "");
			}

			return dialog;
		}

		private void FillDialogsWithPromptDetail(ArrayList dialogs, Hashtable prompts)
		{
			foreach (MCMDialog dialog in dialogs)
			{
				// Dialogs from the XML whose name starts with tell( keep their slots as parsed.
				if (dialog.Name.IndexOf("tell(") == 0)
					continue;

				// The write index advances only when a slot's name is found in the prompt hash, so
				// matches are packed from slot 0. If only the second slot matches, its clone lands
				// in slot 0 and slot 1 stays as it was.
				int count = 0;
                foreach (MCMPrompt prompt in dialog.Prompts)
                {
                    MCMPrompt prompt2 = (MCMPrompt)prompts[prompt.Name];
                    if (prompt2 != null)
                        dialog.Prompts[count++] = prompt2.Clone();
				}
			}
		}

		/// <summary>
		/// hasSayVariable records only whether a say_variable child exists. A missing say element
		/// counts as empty text, which yields no text parts, so any say_audio_file node would then
		/// make PopulateTextPartWavFiles throw.
		/// </summary>
		private MCMPrompt ParsePrompt(XmlNode promptNode, MCMFile mcmFile)
		{
			string name = RemoveWhiteSpace(promptNode.SelectSingleNode("name").InnerText);
			string displayName = ReplaceUnderscores(name.Substring(0,1).ToUpper() + name.Substring(1));
			bool hasSayVariable = (promptNode.SelectSingleNode("say_variable") != null) ? true : false;

			MCMPrompt prompt = new MCMPrompt(name, displayName, mcmFile, hasSayVariable);
			string sayPrompt = promptNode.SelectSingleNode("say")?.InnerText ?? "";
			ArrayList sayTextParts = GenerateTextParts(sayPrompt); 
			PopulateTextPartWavFiles(promptNode, sayTextParts, "say_audio_list/say_audio_file", prompt);
			foreach (TextPart textPart in sayTextParts)
				prompt.AddSayTextPart(textPart);

			return prompt;
		}

		/// <summary>
		/// Pairs the n-th audio node with the n-th Text or Punctionation part, skipping Variable
		/// parts. With parts "Hello", (amount) and "dollars." and two audio nodes, the first node
		/// goes to "Hello" and the second to "dollars.". A third node would find no part, leave
		/// populateCount below sampleCount and throw. Fewer nodes than parts, including none, is
		/// accepted and leaves the later parts unchanged.
		/// </summary>
		private void PopulateTextPartWavFiles(XmlNode promptNode, ArrayList textParts, string xPathQuery, MCMPrompt prompt)
		{
			XmlNodeList wavNodeList = promptNode.SelectNodes(xPathQuery);

			int sampleCount = 0;
			int populateCount = 0;
			foreach (XmlNode wavNode in wavNodeList)
			{
				int count = 0;
				sampleCount++;
				foreach (TextPart textPart in textParts)
				{
					if (textPart.Type == TextPartType.Text || textPart.Type == TextPartType.Punctionation)
					{
						count++;
						if (count == sampleCount)
						{
							textPart.WavFile = wavNode.InnerText;
							populateCount++;
						}
					}
				}
			}

			if (populateCount != sampleCount)
				throw new Exception("Number of wav file nodes did not patch number of parsed text counts in dialog " + prompt.Name);
		}

		// This function generates the actual prompt. It parses out the non-literal
		// fields and creates a one for one mapping between text and wav files which
		// is used later when building the prompt
		private ArrayList GenerateTextParts(string prompt)
		{
			// A '|' ends a literal segment, and '(' up to the next ')' becomes one Variable part
			// with the parentheses included. Trace for "Hello|(amount) dollars.": '|' emits Text
			// "Hello"; '(' at index 6 finds empty text before it and emits nothing; ')' at index
			// 13 emits Variable "(amount)"; the tail gives Text "dollars.". A '|' inside
			// parentheses is not a separator, because the variable branch looks only for ')'.
			ArrayList textParts = new ArrayList();
			int start = 0;
			bool variable = false;
			char[] chars = prompt.ToCharArray();
			for (int i = 0; i < chars.Length; ++i)
			{
				if (variable)
				{
					if (chars[i] == ')')
					{
						textParts.Add(new TextPart(prompt.Substring(start, i - start + 1), string.Empty, string.Empty, TextPartType.Variable));
						variable = false;
						start = i+1;
					}
				}
				else if (chars[i] == '(')
				{
					if (i > 0)
					{
						string text = prompt.Substring(start, i - start).Trim();
						AddTextOrPunctuationPart(text, textParts);
					}
					variable = true;
					start = i;
				}
				else if (chars[i] == '|')
				{
					string text = prompt.Substring(start, i - start).Trim();
					AddTextOrPunctuationPart(text, textParts);
					start = i+1;
				}
			}

			// Text that ends inside an unclosed '(' is stored as a Variable part instead of
			// literal text.
			if (variable)
				textParts.Add(new TextPart(prompt.Substring(start, prompt.Length - start - 1).Trim(), string.Empty, string.Empty, TextPartType.Variable));
			else
			{
				string text = prompt.Substring(start, prompt.Length - start).Trim();
				AddTextOrPunctuationPart(text, textParts);
			}

			return textParts;
		}

		/// <summary>
		/// Empty segments are dropped, so consecutive separators such as "||" add nothing. Only a
		/// segment that is exactly one of the punctuationMarks characters becomes Punctionation, so
		/// "Hi." stays Text. Literal text goes in the TextPart's second argument, where variable
		/// parts use the first.
		/// </summary>
		private void AddTextOrPunctuationPart(string text, ArrayList textParts)
		{
			if (text.Length > 0)
			{
				if (text.Length == 1)
				{
					if (punctuationMarks.Contains(text))
						textParts.Add(new TextPart(string.Empty, text, string.Empty, TextPartType.Punctionation));
					else
						textParts.Add(new TextPart(string.Empty, text, string.Empty, TextPartType.Text));
				}
				else
					textParts.Add(new TextPart(string.Empty, text, string.Empty, TextPartType.Text));
			}
		}

		/// <summary>
		/// The first character of the name is upper-cased and underscores in the rest become
		/// spaces, so order_entry is named "Order entry". A plan that yields no function definition
		/// returns null, and ParseMCMApplication leaves it out of the scripts list.
		/// </summary>
		private MCMScript GetScriptFunctions(ArrayList linkedProductionApps,
											 ArrayList linkedDevelopmentApps,
											 XmlNode scriptNode, 
											 ArrayList functions, 
											 Hashtable dialogsHash, 
											 MCMFile mcmFile)
		{
			string name = scriptNode.SelectSingleNode("name").InnerText;
			name = name.Substring(0,1).ToUpper() + ReplaceUnderscores(name.Substring(1));
			string displayName = ReplaceUnderscores(name);
			MCMScript script = new MCMScript(name, displayName, mcmFile);	
			string plan = scriptNode.SelectSingleNode("plan").InnerText;
			script.Source = plan;

			GetFunctionDefinitions(linkedProductionApps, linkedDevelopmentApps, plan, functions, script, dialogsHash, mcmFile);

			if (script.LanguageElements.Count > 0)
				return script;
			else
				return null;
		}

		/// <summary>
		/// Scans the plan one trimmed line at a time. A line that passes LineIsFunctionDefinition
		/// opens a definition. The next non-empty line hands the shared reader to
		/// GetFunctionDefinition, which consumes lines until the braces balance, so this loop
		/// resumes after the function's closing brace. Lines outside definitions are ignored.
		/// </summary>
		private void GetFunctionDefinitions(ArrayList linkedProductionApps,
											ArrayList linkedDevelopmentApps,
											string plan, 
											ArrayList functions, 
											MCMScript script,
											Hashtable dialogsHash,
											MCMFile mcmFile)
		{
			StringReader scriptReader = new StringReader(plan);
			StringBuilder functionBuffer = null;
			bool isFunctionDefinition = false;
			string linked_app_name = string.Empty;
			ElementType elemType = ElementType.BusinessVariable;

			string line = scriptReader.ReadLine();
			int braceCount = 0;
			while (line != null)
			{
				line = line.Replace("\t", " ");
				line = line.Trim();

				if (line.Length > 0)
				{
					if (isFunctionDefinition)
					{
						// braceCount is passed by value, so GetFunctionDefinition's counting does
						// not flow back, while the buffer is appended in place.
						GetFunctionDefinition(scriptReader, functionBuffer, line, braceCount);

						MCMFunction functionElement = CreateFunction(linkedProductionApps,
																		 linkedDevelopmentApps,
																		 functionBuffer.ToString(), 
																		 dialogsHash, 
																		 mcmFile);

						// Each function goes both into the shared list, which LineIsFunctionCall
						// later searches, and into its own script.
						functions.Add(functionElement);
						script.AddLanguageElement(functionElement);
						isFunctionDefinition = false;
						braceCount = 0;
					}
					else if (LineIsFunctionDefinition(line))
					{
						isFunctionDefinition = true;
						// A signature that spans lines is joined until ")" appears or the plan
						// ends.
						while (line.IndexOf(")") < 0 && scriptReader.Peek() >= 0)
							line += scriptReader.ReadLine();

						line = line.Replace("\t", "");
						// An opening brace on the signature line starts the count at 1; otherwise
						// the '{' on a following line raises it from 0.
						braceCount = ((line.IndexOf("{") > 0)) ? 1 : 0;
						functionBuffer = new StringBuilder(line + "\n");
					}
				}

				line = scriptReader.ReadLine();
			}
		}

		/// <summary>
		/// Adds elements to the function in source order, one for each marker line or recognised
		/// call line; only the first call on a line is examined.
		/// </summary>
		private void GetDialogsAndFunctionCalls(MCMFunction function,
											    ArrayList linkedProductionApps,
												ArrayList linkedDevelopmentApps,
												ArrayList functions,
												Hashtable dialogsHash, 
												MCMFile mcmFile)
		{
			StringReader functionReader = new StringReader(function.Source);
			string functionCall = string.Empty;
			string linked_app_name = string.Empty;
			ElementType elemType = ElementType.FunctionCall;

			string line = functionReader.ReadLine();
            string name = null;
			while (line != null)
			{
				line = line.Replace("\t", " ");
				line = line.Trim();

				if (line.Length > 0)
				{
					// Text after the first 8 characters is the dialog key; the hash ignores case.
					// An unknown name adds a null element.
					if (line.IndexOf("[dialog]") >= 0)
					{
						name = RemoveWhiteSpace(line.Substring(8)).ToLower();
						name = name.Replace(";", ""); // Total kludge to get around issue of semi-colon getting imported with call
						MCMLanguageElement element = (MCMDialog)dialogsHash[name];
						function.AddLanguageElement(element);
					}
					else if (line.IndexOf("[prompt]") >= 0)
					{
						name = RemoveWhiteSpace(line.Substring(8)).ToLower();
						name = name.Replace(";", ""); // Total kludge to get around issue of semi-colon getting imported with call
						MCMLanguageElement element = (MCMDialog)dialogsHash[name];
						function.AddLanguageElement(element);
					}
					else if (LineIsFunctionCall(line, ref functionCall, ref linked_app_name, functions, linkedProductionApps, linkedDevelopmentApps))
					{
						// A call prefixed by a linked application name is stored with that prefix
						// and typed LinkedFunctionCall, so Billing.lookup(x) is shown as "Billing:
						// lookup: x". Any other recognised call becomes a FunctionCall with text
						// from GetFunctionDisplayName.
						if (linked_app_name != null && linked_app_name.Length > 0)
						{
							string linkedFunctionCall = linked_app_name + "." + functionCall;
							function.AddLanguageElement(new MCMLanguageElement(linkedFunctionCall, GetLinkedFunctionDisplayName(linkedFunctionCall), ElementType.LinkedFunctionCall, mcmFile));
						}
						else
						{
							function.AddLanguageElement(new MCMLanguageElement(functionCall, GetFunctionDisplayName(functionCall), ElementType.FunctionCall, mcmFile));
						}
					}
				}

				line = functionReader.ReadLine();
			}
		}

		/// <summary>
		/// Exact, case-sensitive comparison of the rebuilt call text with each function name,
		/// argument names included: a call foo(a,b) matches a definition named foo(a,b) but not
		/// foo(x,y).
		/// </summary>
		private bool IsFunction(string name, ArrayList functions)
		{
			foreach (MCMFunction function in functions)
				if (function.Name == name)
					return true;

			return false;
		}

		/// <summary>
		/// Exact, case-sensitive membership test against one list of linked application names.
		/// </summary>
		private bool IsLinkedApplication(string name, ArrayList linkedApps)
		{
			foreach (string app in linkedApps)
				if (name == app)
					return true;

			return false;
		}
	
		/// <summary>
		/// The first line of the collected text is the signature, and the whole text, signature
		/// included, becomes the function's Source.
		/// </summary>
		private MCMFunction CreateFunction(ArrayList linkedProductionApps, 
										   ArrayList linkedDevelopmentApps, 
										   string function, 
										   Hashtable dialogsHash, 
										   MCMFile mcmFile)
		{
			StringReader reader = new StringReader(function);
			string definition = reader.ReadLine();
			string functionName = string.Empty;
			string displayName = string.Empty;

			if (definition != null)
			{
				functionName = GetFunctionNameFromDefinition(definition);
				displayName = GetFunctionDisplayName(functionName);
			}

			return new MCMFunction(functionName, displayName, function, mcmFile);
		}
	
        /// <summary>
        /// Worked examples: "start()" has adjacent parentheses and becomes "Start"; "[2]menu_one()"
        /// first loses its "[2]" prefix and becomes "Menu one"; "Get_Order(id,count)" becomes "Get
        /// Order: id,count". Text with no parentheses, such as "alpha.beta", gives -1 minus -1,
        /// takes the else branch and becomes "Alpha: beta".
        /// </summary>
        private string GetFunctionDisplayName(string name)
        {
            int openParen = name.IndexOf("(");
            int closeParen = name.IndexOf(")");
            int openBracket = name.IndexOf("[");
            int closeBracket = name.IndexOf("]");

            // Remove menu order stuff at the front if necessary, from parsing functions
            if (closeBracket > 0 && openParen > 0 && closeBracket < openParen)
                name = name.Substring(closeBracket + 1);

            string displayName = name.Substring(0,1).ToUpper() + name.Substring(1);

            if ((closeParen - openParen) == 1) // This means it is a single function
                return ReplaceUnderscores(displayName.Substring(0, displayName.IndexOf("(")));
            else
            {
                displayName = displayName.Replace(".", ": ");
                if (displayName.IndexOf("(") > 0)
                {
                    displayName = displayName.Replace("(", ": ");
                    displayName = displayName.Replace(")", "");
                }

                return ReplaceUnderscores(displayName);
            }
        }

		/// <summary>
		/// The extra replacements matter for calls with empty argument lists: Billing.lookup()
		/// comes back from GetFunctionDisplayName as "Billing.lookup", which this turns into
		/// "Billing: lookup".
		/// </summary>
		private string GetLinkedFunctionDisplayName(string name)
		{
			string str = GetFunctionDisplayName(name);
			str = str.Replace(".", ": ");
			if (str.IndexOf("(") > 0)
			{
				str = str.Replace("(", ": ");
				str = str.Replace(")", "");
				return str;
			}
			return str;
		}

		/// <summary>
		/// Appends each non-empty trimmed line, so indentation and blank lines are not kept. Braces
		/// are counted only outside double-quoted text, and the rest of a line after "//" is
		/// ignored. It returns once a line leaves the count at 0, or when the reader runs out.
		/// Example starting from 0: "{" gives 1, "x = 1;" keeps 1, and "}" gives 0 and ends the
		/// body.
		/// </summary>
		private void GetFunctionDefinition(StringReader reader, StringBuilder functionBuffer, string line, int _braceCount)
		{
			while (line != null)
			{
				line = line.Replace("\t", " ");

				line = line.Trim();
				if (line.Length == 0)
					line = reader.ReadLine();
				else
				{
					functionBuffer = functionBuffer.Append(line + "\n");

					bool inString = false;
					char[] chars = line.ToCharArray();
					for (int i = 0; i < chars.Length; ++i)
					{
						if (chars[i] == '\"')
							inString = !inString;

						if (!inString)
						{
							if (chars[i] == '/')
							{
								if (i < chars.Length-1 && chars[i+1] == '/')
									break;
							}
							else if (chars[i] == '{')
								_braceCount++;
							else if (chars[i] == '}')
								_braceCount--;
						}
					}

					if (_braceCount == 0)
						return;

					line = reader.ReadLine();
				}
			}
		}

		/// <summary>
		/// Drops modifier and type keywords and joins the remaining tokens up to the first ')', so
		/// "public void Get_Order(StringVar id, int count) {" yields "Get_Order(id,count)". Spaces
		/// vanish because tokens are joined directly, and the empty tokens that Split() produces
		/// around padded punctuation add nothing.
		/// </summary>
		private string GetFunctionNameFromDefinition(string line)
		{
			string definition = null;

			line = line.Replace("(", " ( ");
			line = line.Replace(",", " , ");
			line = line.Replace(")", " ) ");

			string[] lineParts = line.Split();

			foreach (string linePart in lineParts)
			{
				if (linePart == "public" || linePart == "ref" || linePart == "void" || linePart == "bool" || linePart == "override" || linePart == "int" || linePart == "out" || 
					linePart == "double" || linePart == "string" || linePart == "StringVar" || linePart == "BooleanVar" || linePart == "RealVar" || linePart == "NBestVar" || linePart == "IntegerVar")
					continue;

				if (linePart == "(" || linePart == ")")
				{
					definition += linePart;
					if (linePart == ")")
					{
						break;
					}
				}
				else
					definition += linePart;
			}

			return definition;
		}

		/// <summary>
		/// Returns the trimmed text before the first '('; a line without '(' makes Substring throw
		/// ArgumentOutOfRangeException.
		/// </summary>
		private string GetFunctionName(string line)
		{
		    int index = line.IndexOf("(");
            return line.Substring(0, index).Trim();
		}

		private bool LineIsFunctionCall(string line, ref string functionCall, ref string linked_app_name, ArrayList functions, ArrayList linkedProductionApps, ArrayList linkedDevelopmentApps)
		{
			// Reset on every call because the caller reuses the same variables for every line.
			linked_app_name = null;
			line = line.Replace("(", " ( ");
			line = line.Replace(")", " ) ");
			line = line.Replace(".", " . ");
			line = line.Replace(",", " , ");
			string[] lineParts = line.Split(' ');
			bool isString = false;
			string last = null;
			bool hasParentheses = false;

			foreach (string part in lineParts)
			{
				if (part == "//")
					return false;

				if (part == "public")
					return false;
 
				if (part == "/*")
					return false;

				if (part == "\"")
					isString = !isString;

				// Filter for return values
				else if (part == "*/" || part == "ref" || part == "void" || part == "bool" || part == "override" || part == "int" || part == "out" ||
					part == "double" || part == "string" || part == "StringVar" || part == "BooleanVar" || part == "RealVar" || part == "NBestVar" || part == "IntegerVar")
					continue;

				else if (!isString && part == "(" )
				{
					functionCall = last + part;
					hasParentheses = true;
				}
				// Don't know if we have a linked application yet -- potential not an app name
				else if (!isString && part == ")")
				{
					functionCall = functionCall + part;
					if (linked_app_name != null && linked_app_name.Length > 0)
						return true;
					else
						return IsFunction(functionCall, functions);
				
				}
				// ( occured, which means could still be a function call. Keep parsing till ')' and we find out
				else if (!isString && hasParentheses != false)
					functionCall = functionCall + part;
				else if (!isString && part == ".")
				{
					// A '.' records the preceding token as the linked application only if that
					// token is in either linked list, so ordinary member access does not set it.
					if (IsLinkedApplication(last, linkedProductionApps) || IsLinkedApplication(last, linkedDevelopmentApps))
						linked_app_name = last;
				}

				if (!isString)
					last = part;
			}

			return false;
		}

		/// <summary>
		/// True when a token exactly equal to "public" is followed later on the line by a token
		/// with '(' after its first character, as in "public void start()"; a "//" token before
		/// that returns false.
		/// </summary>
		private bool LineIsFunctionDefinition(string line)
		{
			string[] lineParts = line.Split(' ');
			bool isPublic = false;

			foreach (string part in lineParts)
			{
				if (part == "//")
					return false;
				if (part == "public")
					isPublic = true;
				else if (isPublic && part.IndexOf("(") > 0)
					return true;
			}

			return false;
		}


		/// <summary>
		/// True if any space-separated token begins with "start", so "startup()" also matches.
		/// </summary>
		private bool IsStartFunction(string line)
		{
			string[] lineParts = line.Split(' ');

			foreach (string part in lineParts)
				if (part.IndexOf("start") == 0)
					return true;

			return false;
		}

		/// <summary>
		/// Removes spaces only; tabs and other whitespace stay.
		/// </summary>
		private string RemoveWhiteSpace(string name)
		{
			return name.Replace(" ", string.Empty);
		}

		private string ReplaceUnderscores(string name)
		{
			return name.Replace("_", " ");
		}

		private string GetLinkedFunctionName(string line)
		{
			return line.Replace(" ", string.Empty);
		}

		/// <summary>
		/// Returns an empty string when the project has no default_language element.
		/// </summary>
		private string ParseDefaultLanguage(XmlDocument mcmXmlDocument)
		{
			XmlNode languageNode = mcmXmlDocument.SelectSingleNode("/metaphor_project/configuration/default_language");
			if (languageNode != null)
				return languageNode.InnerText;
			else
				return String.Empty;
		}
	}
}
