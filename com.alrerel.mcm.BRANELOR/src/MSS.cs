/*
 * Builds the XML replies sent to the speech front end for a call by filling fixed string
 * templates. Each template holds self-closing placeholder tags such as <prompt/> or <grammar/>,
 * which are replaced with values read from the shared Interface object. SetOutput is the per-turn
 * path: it writes session data, turns the current prompt into text and audio tags through
 * ProcessMSSResponse, AddMSSSayAsPrompt and AddMSSAudio, lists the recognition grammars, and adds
 * record or transfer directives. Hangup and Error build the closing replies; both settle
 * mInterface.mCallOutcome and run session analysis before answering. Every reply starts with
 * xml_header and ends with ending.
 */
using System;
using System.Data;
using System.Text;
using System.Web;
using com.alrerel.mcm.ScriptManagerCompiledCommon;

namespace com.alrerel.mcm.BRANELOR {

	/// <summary>
	/// Keeps no per-turn state of its own apart from mSayFromInputException, so each reply depends
	/// on the Interface state at the moment the method is called.
	/// </summary>
	public class MSS {
		/// <summary>
		/// Shared call state: the dialog, response values, session identifiers, logging and call
		/// outcome. Every method reads it, and SetOutput, Hangup and Error also write to it.
		/// </summary>
		protected Interface mInterface;
		protected DataRow[] mCurrRows;
		/// <summary>
		/// Prompt text for the final turn. SetOutput emits it only when the dialog is done and this
		/// string is non-empty.
		/// </summary>
		public string mSayFromInputException;

		/// <summary>
		/// The templates below are filled with String.Replace on their placeholder tags. Prompt and
		/// grammar bodies sit in CDATA, so inserted markup such as audio tags or inline grammars
		/// passes through unescaped.
		/// </summary>
		protected string xml_header = "<?xml version=\"1.0\" encoding=\"utf-8\" ?>\n" +
			"<MCM_interface>\n";
		protected string prompt = "<prompt><![CDATA[<prompt/>]]></prompt>\n";
		protected string no_input_prompt = "<no_input_prompt><![CDATA[<prompt/>]]></no_input_prompt>\n";
		/// <summary>
		/// Filled by AddMSSAudio. When &lt;url/&gt; is left in place, the final replace pass in
		/// SetOutput fills it from mSpeechUrlHome.
		/// </summary>
		protected string audio =
			"<salt:content href=\"<url/>/audio/<audio_file/>\"/>";
		protected string recognition_exists = "<recognition_exists>true</recognition_exists>\n";
		protected string no_recognition = "<recognition_exists>false</recognition_exists>\n";
		protected string grammar =
			"<grammar type=\"<grammar_type/>\" mode=\"voice\"><![CDATA[<grammar/>]]></grammar>\n";
		/// <summary>
		/// file_grammar and dtmf_grammar put &lt;url/&gt; before the grammar path, so relative
		/// paths become absolute only after the closing replace in SetOutput.
		/// </summary>
		protected string file_grammar =
			"<grammar type=\"file\"><![CDATA[<url/><grammar/>]]></grammar>\n";
		protected string dtmf_grammar =
			"<grammar type=\"dtmf\"><![CDATA[<url/><grammar/>]]></grammar>\n";
		protected string dialog_done = "<is_dialog_done>true</is_dialog_done>\n";
		protected string dialog_not_done = "<is_dialog_done>false</is_dialog_done>\n";
		protected string transfer_call = "<transfer_call><phone/></transfer_call>\n";
		protected string record = "<record>true</record>\n";
		protected string session_turn = "<session_turn><session_turn/></session_turn>\n";
		protected string session_ID = "<session_ID><session_ID/></session_ID>\n";
		protected string session_connect_tag = "<session_db_connection_string><session_connect/></session_db_connection_string>\n";
		/// <summary>
		/// Opening of an SRGS grammar with one root rule, Rule1. The literal and tag branches of
		/// SetOutput place a one-of list of items between this and inline_grammar_end.
		/// </summary>
		protected string inline_grammar_begin = "<grammar xml:lang=\"en-US\" tag-format=\"semantics-ms/1.0\" " +
                                 "version=\"1.0\" mode=\"voice\" " +
                                 "root=\"Rule1\" " +
                                 "xmlns=\"http://www.w3.org/2001/06/grammar\" " +
                                 "xmlns:sapi=\"http://schemas.microsoft.com/Speech/2002/06/SRGSExtensions\">\n" +
                                 "<rule id=\"Rule1\">\n";
		protected string inline_grammar_end = "\t</rule>\n" + "</grammar>\n";
		protected string ending = "</MCM_interface>\n";

		public MSS(Interface cInterface) {
			mInterface = cInterface;
		}

		/// <summary>
		/// Builds the reply for the current turn. When the dialog is done it returns only the done
		/// flag and the optional mSayFromInputException prompt. Otherwise it writes the session
		/// connection string, ID and turn, then the prompt, then the grammar list when recognition
		/// is expected, then a record or transfer directive. Finally it fills any remaining
		/// &lt;url/&gt;, &lt;session_connect/&gt; and &lt;session_id/&gt; placeholders across the
		/// whole buffer.
		/// </summary>
		public string SetOutput() {
			StringBuilder sb = new StringBuilder(xml_header);
			string xml_tag = null;
            if (mInterface.mDialogDone) {
                sb.Append (dialog_done);
                if (mSayFromInputException != null && mSayFromInputException.Length > 0) {
                    xml_tag = prompt;
                    xml_tag = xml_tag.Replace("<prompt/>", mSayFromInputException);
                    sb.Append (xml_tag);
                }
                sb.Append(ending);
                return sb.ToString();
            } else {
                string sessionConnect = session_connect_tag;
                sessionConnect = sessionConnect.Replace("<session_connect/>", mInterface.mSessionDBConnectionString);
                sb.Append(sessionConnect);
                string sessionID = session_ID;
                sessionID = sessionID.Replace("<session_ID/>", mInterface.mSessionID);
                sb.Append(sessionID);
                string sessionTurn = session_turn;
                sessionTurn = sessionTurn.Replace("<session_turn/>",
                    mInterface.mSessionTurn.ToString());
                sb.Append(sessionTurn);
                // The prompt text comes from a runtime say variable at PromptIndex when one is
                // set, else from the dialog's static Say text. The audio list always comes from
                // the dialog prompt at the same index.
                int promptIndex = mInterface.mResponse.PromptIndex;
                string rawResponse = null;
                if (mInterface.mResponse.sayVariable[promptIndex] != null)
                    rawResponse = mInterface.mResponse.sayVariable[promptIndex].getVal();
                else 
                    rawResponse = mInterface.mDialog.Prompts[promptIndex].Say;
                string response = ProcessMSSResponse(promptIndex, rawResponse, mInterface.mDialog.Prompts[promptIndex].SayAudio);
                xml_tag = prompt;
                xml_tag = xml_tag.Replace("<prompt/>", response);
                sb.Append(xml_tag);
                // The dialog type is the part of Name before the first '(', so "transfercall(...)"
                // gives "transfercall". A Name without '(' makes IndexOf return -1, and Substring
                // then throws.
                int index = mInterface.mDialog.Name.IndexOf("(");
                string dialogType = mInterface.mDialog.Name.Substring(0, index);
                // The transfer number is read from the first string variable here, before the
                // grammar list is written, and is used near the end of the method.
                SerializableDV dvTransfer = dialogType == "transfercall" ? mInterface.mResponse.StringVars[0] : null;
                if (mInterface.mRecognitionExists) {
                    sb.Append(recognition_exists);
                    sb.Append("<grammar_list>\n");
                    // If the first recognition's Grammar is "*", the whole list becomes one empty
                    // grammar of type ignore_user_input and no other entry is examined.
                    if (mInterface.mDialog.FocusRecognition[0].Grammar == "*") {
                        xml_tag = grammar;
                        xml_tag = xml_tag.Replace("<grammar_type/>", "ignore_user_input");
                        xml_tag = xml_tag.Replace("<grammar/>", "");
                        sb.Append(xml_tag);
                    } else {
                        int i = 0;
                        for (; i < mInterface.mDialog.FocusRecognition.Length; i++) {
                            Recognition recognition = mInterface.mDialog.FocusRecognition[i];
                            string response_grammar = null;
                            // A recognition with a GrammarVariable takes its grammar from the
                            // response's grammarVariable at the same index i, so the two arrays
                            // must line up. Otherwise the static Grammar is used.
                            if (recognition.GrammarVariable != null &&
                                recognition.GrammarVariable.Length > 0) {
                                SerializableDV dv = mInterface.mResponse.grammarVariable[i];
                                response_grammar = dv.getVal();
                            } else 
                                response_grammar = recognition.Grammar;
                            if (recognition.GrammarType == "file") {
                                xml_tag = file_grammar;
                                // A path starting with '/' is placed under a language folder. For
                                // example, Language "fr-FR" with grammar "/menu.grxml" gives
                                // "/grammars/fr-FR/MSS/menu.grxml", later prefixed with
                                // mSpeechUrlHome. An empty Language or "default" uses
                                // mDefaultLanguage. Other paths are inserted as given, and an
                                // empty grammar string throws on the index here.
                                if (response_grammar[0] == '/') {
                                    string localGrammarUrl = "/grammars/";
                                    if (recognition.Language.Length > 0 && 
                                        recognition.Language != "default")
                                        localGrammarUrl += recognition.Language +
                                        "/MSS";
                                    else
                                        localGrammarUrl += mInterface.mDefaultLanguage +
                                        "/MSS";
                                    xml_tag = xml_tag.Replace("<grammar/>", localGrammarUrl + response_grammar);
                                }
                                else
                                    xml_tag = xml_tag.Replace("<grammar/>", response_grammar);
                                sb.Append(xml_tag);
                            } else if (recognition.GrammarType == "builtin") {
                                // Builtin names without "dtmf" map to named builtin grammars. Any
                                // name containing "dtmf" goes to the DTMF file branch.
                                int index1 = response_grammar.IndexOf ("dtmf");
                                if (index1 < 0) {
                                    xml_tag = grammar;
                                    if (response_grammar == "boolean")
                                        xml_tag = xml_tag.Replace ("<grammar/>", "YesNo");
                                    else if (response_grammar == "currency")
                                        xml_tag = xml_tag.Replace ("<grammar/>", "Currency");
                                    else if (response_grammar == "date") {
                                        // date and time are served as file grammars under the
                                        // en-US folder whatever the recognition language. Their
                                        // <grammar_type/> is already replaced here, so the builtin
                                        // replace at the end of this block leaves them unchanged.
                                        xml_tag = xml_tag.Replace ("<grammar_type/>", "file");
                                        string date_grammar = mInterface.mSpeechUrlHome +
                                           "/grammars/en-US/MSS/common/date.grxml";
                                        xml_tag = xml_tag.Replace ("<grammar/>", date_grammar);
                                    } else if (response_grammar == "number")
                                        xml_tag = xml_tag.Replace ("<grammar/>", "Number");
                                    else if (response_grammar == "phone") 
                                        xml_tag = xml_tag.Replace ("<grammar/>", "USPhoneNumber");
                                    else if (response_grammar == "time") {
                                        xml_tag = xml_tag.Replace ("<grammar_type/>", "file");
                                        string time_grammar = mInterface.mSpeechUrlHome +
                                              "/grammars/en-US/MSS/common/time.grxml";
                                        xml_tag = xml_tag.Replace ("<grammar/>", time_grammar);
                                    } else if (response_grammar == "digits?length=1")
                                        xml_tag = xml_tag.Replace ("<grammar/>", "Digit1");
                                    else if (response_grammar == "digits?length=2")
                                        xml_tag = xml_tag.Replace ("<grammar/>", "Digit2");
                                    else if (response_grammar == "digits?length=3")
                                        xml_tag = xml_tag.Replace ("<grammar/>", "Digit3");
                                    else if (response_grammar == "digits?length=4")
                                        xml_tag = xml_tag.Replace ("<grammar/>", "Digit4");
                                    else if (response_grammar == "digits?length=5")
                                        xml_tag = xml_tag.Replace ("<grammar/>", "Digit5");
                                    else if (response_grammar == "digits?length=6")
                                        xml_tag = xml_tag.Replace ("<grammar/>", "Digit6");
                                    else if (response_grammar == "digits?length=7")
                                        xml_tag = xml_tag.Replace ("<grammar/>", "Digit7");
                                    else if (response_grammar == "digits?length=8")
                                        xml_tag = xml_tag.Replace ("<grammar/>", "Digit8");
                                    else if (response_grammar == "digits?length=9")
                                        xml_tag = xml_tag.Replace ("<grammar/>", "Digit9");
                                    else if (response_grammar == "digits?length=10")
                                        xml_tag = xml_tag.Replace ("<grammar/>", "Digit10");
                                    else if (response_grammar == "digits") {
                                        // Plain "digits" emits ten alternatives. Digit1 to Digit9
                                        // are appended inside the loop, each from a fresh
                                        // template, while Digit10 stays in xml_tag for the shared
                                        // append after the branch.
                                        for (int k = 1; k <= 10; k++) {
                                            string digit_length = "Digit" + k.ToString ();
                                            xml_tag = xml_tag.Replace ("<grammar/>", digit_length);
                                            xml_tag = xml_tag.Replace ("<grammar_type/>", "builtin");
                                            if (k == 10)
                                                break;
                                            sb.Append (xml_tag);
                                            xml_tag = grammar;
                                        }
                                    }
                                    xml_tag = xml_tag.Replace ("<grammar_type/>", "builtin");
                                } else {
                                    xml_tag = dtmf_grammar;
                                    string dtmfMSSHome = "/grammars/dtmf/MSS/dtmf";
                                    string toMatch = "dtmf?length=";
                                    // "dtmf?length=N" maps to one file: "dtmf?length=4" gives
                                    // "<url/>/grammars/dtmf/MSS/dtmf4.grxml". The prefix must
                                    // start the string. Exactly "dtmf" emits dtmf1 to dtmf10 the
                                    // same way as digits, with the tenth written by the append
                                    // below.
                                    int index2 = response_grammar.IndexOf(toMatch);
                                    if (index2 == 0) {
                                        index2 = toMatch.Length;
                                        string nStr = response_grammar.Substring(index2, response_grammar.Length - index2);
                                        xml_tag = xml_tag.Replace("<grammar/>", dtmfMSSHome + nStr + ".grxml");
                                    } else if (response_grammar == "dtmf") {
                                        for (int k = 1; k <= 10; k++) {
                                            xml_tag = xml_tag.Replace("<grammar/>", dtmfMSSHome + k.ToString() + ".grxml");
                                            if (k == 10)
                                                break;
                                            sb.Append(xml_tag);
                                            xml_tag = dtmf_grammar;
                                        }
                                    }
                                }
                                // One append serves both builtin branches and writes the last or
                                // only tag built above.
                                sb.Append(xml_tag);
                            } else if (recognition.GrammarType == "literal") {
                                // Literal grammars list one phrase per line, and each phrase
                                // returns itself as the semantic value. For example, "yes\nno"
                                // gives items yes and no with $._value "yes" and "no".
                                xml_tag = grammar;
                                string responseString = inline_grammar_begin;
                                responseString += "\t\t<one-of>\n";
                                int startPtr = 0;
                                int nlPtr;
                                string grammarString;
                                // Walks newline positions from startPtr. A trailing newline ends
                                // the list without an empty item, because startPtr then equals the
                                // length. The test is nlPtr >= 1, so a newline at index 0 is not a
                                // split point and the whole text becomes one item. A blank line
                                // later in the text yields an empty item.
                                do {
                                    nlPtr = response_grammar.IndexOf("\n", startPtr);
                                    if (nlPtr >= 1) { // found item
                                        grammarString = response_grammar.Substring(startPtr, nlPtr - startPtr);
                                        responseString += "\t\t\t<item>" + grammarString + "<tag>$._value=\"" + grammarString + "\"</tag></item>\n";
                                        startPtr = nlPtr + 1;
                                    } else { // at end of list
                                        if (startPtr < response_grammar.Length) { // output item at end of list
                                            grammarString = response_grammar.Substring(startPtr, response_grammar.Length - startPtr);
                                            responseString += "\t\t\t<item>" + grammarString + "<tag>$._value=\"" + grammarString + "\"</tag></item>\n";
                                            // Setting nlPtr to -1 ends the loop after the last
                                            // item that has no trailing newline.
                                            nlPtr = -1;
                                        }
                                    }
                                } while (nlPtr >= 1);
                                responseString += "\t\t</one-of>\n";
                                responseString += inline_grammar_end;
                                xml_tag = xml_tag.Replace("<grammar/>", responseString);
                                xml_tag = xml_tag.Replace("<grammar_type/>", "inline");
                                sb.Append(xml_tag);
                            } else if (recognition.GrammarType == "tag") {
                                // Splits lines the same way as the literal branch, but every
                                // phrase returns the recognition's Concept, so several wordings
                                // map to one value.
                                xml_tag = grammar;
                                string responseString = inline_grammar_begin;
                                responseString += "\t\t<one-of>\n";
                                int startPtr = 0;
                                int nlPtr;
                                string grammarString;
                                do {
                                    nlPtr = response_grammar.IndexOf("\n", startPtr);
                                    if (nlPtr >= 1) { // found item
                                        grammarString = response_grammar.Substring(startPtr, nlPtr - startPtr);
                                        responseString += "\t\t\t<item>" + grammarString + "<tag>$._value=\"" + recognition.Concept + "\"</tag></item>\n";
                                        startPtr = nlPtr + 1;
                                    } else { // at end of list
                                        if (startPtr < response_grammar.Length) { // output item at end of list
                                            grammarString = response_grammar.Substring(startPtr, response_grammar.Length - startPtr);
                                            responseString += "\t\t\t<item>" + grammarString + "<tag>$._value=\"" + recognition.Concept + "\"</tag></item>\n";
                                            nlPtr = -1;
                                        }
                                    }
                                } while (nlPtr >= 1);
                                responseString += "\t\t</one-of>\n";
                                responseString += inline_grammar_end;
                                xml_tag = xml_tag.Replace("<grammar/>", responseString);
                                xml_tag = xml_tag.Replace("<grammar_type/>", "inline");
                                sb.Append(xml_tag);
                            }
                        }
                    }
                    sb.Append("</grammar_list>\n");
                }
                // "record" adds the record flag. "transfercall" marks the outcome as a transfer,
                // runs session analysis at once, and emits the number with separators removed, so
                // "(555) 123-4567" becomes "5551234567".
                if (dialogType == "record") {
                    sb.Append (record);
                } else if (dialogType == "transfercall") {
                    mInterface.mCallOutcome = "application abort transferred";
                    mInterface.mLog.SessionAnalysis();
                    xml_tag = transfer_call;
                    string dialNum = dvTransfer.getVal ();
                    dialNum = dialNum.Replace (",", "");
                    dialNum = dialNum.Replace (" ", "");
                    dialNum = dialNum.Replace (")", "");
                    dialNum = dialNum.Replace ("(", "");
                    dialNum = dialNum.Replace ("-", "");
                    dialNum = dialNum.Replace (".", "");
                    xml_tag = xml_tag.Replace ("<phone/>", dialNum);
                    sb.Append (xml_tag);
                }
                sb.Append(ending);
                // Runs over everything appended so far, including prompt audio tags and the file
                // or DTMF grammar paths that still hold <url/>.
                sb.Replace("<url/>", mInterface.mSpeechUrlHome);
                sb.Replace("<session_connect/>", mInterface.mSessionDBConnectionString);
                sb.Replace("<session_id/>", mInterface.mSessionID);
                return sb.ToString();
            }
		}

		/// <summary>
		/// Turns a prompt string into spoken text and audio tags. The lexer splits on '|', '(' and
		/// ')'. Text outside parentheses is literal and takes the next audio_list entry in order;
		/// '|' only separates literal segments so each can have its own audio. Text inside
		/// parentheses is a variable, taken from embeddedPromptVariables[i_prompt] by position
		/// through i_vars, not by the name written in the text. Returns null when no token is
		/// produced.
		/// </summary>
		private string ProcessMSSResponse(int i_prompt, string RawResponse, string[] audio_list) {
			string retVal;
			string say_as_category = null;
			string audio_prompt = null;
			string audio_file;
			int j=0;
			RawResponse = RawResponse.Trim ();
			string response = null;		
			char[] delimeters = "|()".ToCharArray ();
			string token;
			bool inVar = false;
			Tokens lexer = new Tokens (RawResponse, 0, delimeters);
			int i_vars=0;
			// Whitespace-only tokens are skipped. A nested '(', a stray ')' or a '|' inside
			// parentheses throws.
			do {
				token = lexer.GetToken ();
				if (token.Length > 0 && token.Trim ().Length == 0)
					continue; // skip
				if (token == "|") {
					if (inVar)
						throw new Exception ("Error: in ProcessMSSResponse: '|' is not allowed in a variable");
				} else if (token == "(") {
					if (inVar)
						throw new Exception ("Error: in ProcessMSSResponse: unmatched ()");
					inVar = true; // start of a variable
				} else if (token == ")") {
					if (!inVar)
						throw new Exception ("Error: in ProcessMSSResponse: unmatched ()");
					inVar = false; // end of a variable
				} else if (token != null && token.Length > 0) {
					token = token.Trim ();
					if (inVar) { // if we are processing a variable
						say_as_category = null;
						int index = token.IndexOf(".");
						// "name.N" selects the N-th n-best alternative of the next NBestVar, so
						// "(city.1)" yields Values[1]. These values carry no category or audio and
						// are added as plain text.
						if (index >= 0) { // single nBest variable
							string varName = token.Substring (0, index);
							index += 1;
							string iStr = token.Substring (index, token.Length - index);
							int i = Convert.ToInt32 (iStr);
							NBestVar dv = (NBestVar) mInterface.mResponse.embeddedPromptVariables [i_prompt] [i_vars++];
							retVal = dv.Values [i];
							double conf = dv.RecognitionConfidences [i];
						} else { // not nBest 
							// get speech value
							SerializableDV dv = (SerializableDV) mInterface.mResponse.embeddedPromptVariables [i_prompt] [i_vars++];
							// For other variables, an n-best value stored as "a|b|c" is reduced to
							// its first entry "a". Category and audio come from the variable
							// itself.
							if (dv.IsNBest) {
								string val = dv.getVal ();
								string[] valArray = val.Split ('|');
								retVal = valArray [0];
							} else
								retVal = dv.getVal ();
							// reference to category below
							say_as_category = dv.getCategory ();
							// reference to audio below
							audio_prompt = dv.getStringValueAudio();
						}
						// A variable with an audio file is played through AddMSSAudio. Without
						// one, it is formatted by AddMSSSayAsPrompt when it has a category, else
						// added as plain text. audio_prompt is cleared after use so it cannot
						// carry over to the next variable.
						if (audio_prompt == null || audio_prompt.Length == 0) { // no audio
							if (say_as_category != null && say_as_category.Length > 0)
								response += AddMSSSayAsPrompt (retVal, say_as_category);
							else {
								response += " " + retVal;
								mInterface.mLog.AddTextToLog (retVal);
							}
						} else {
							response += AddMSSAudio (retVal, audio_prompt);
							audio_prompt = null;
						}
					} else { // not in variable
						// check list of audio
						if (audio_list != null && audio_list.Length > 0 && j < audio_list.Length) {
							audio_file = audio_list [j++];
							if (audio_file.Length > 0) {
								response = response + AddMSSAudio (token, audio_file);
							} else {
								response += " " + token;
							}
						} else {
							response += " " + token;
						}
					}
				} else {
					// An empty token from the lexer marks the end of input.
					break;
				}
			} while (token.Length > 0);
			return response;
		}

		/// <summary>
		/// Logs the value, formats it for speech and returns it with a leading space. Categories
		/// other than those handled below pass through unchanged.
		/// </summary>
		private string AddMSSSayAsPrompt(string text, string category) {
			mInterface.mLog.AddTextToLog (text);
			if (category == "telephone") {
				// For telephone, a space is inserted after every character, then commas group the
				// digits. "5551234567" becomes "5 5 5 1 2 3 4 5 6 7" (19 characters) and then "5 5
				// 5, 1 2 3, 4 5 6 7". The length checks decide how many commas are added, so
				// longer inputs also get a comma at position 19.
				for (int i = 1;i < text.Length;i+=2) {
					text = text.Insert (i, " ");
				}
				if (text.Length >= 13)
					text = text.Insert (5, ",");
				if (text.Length >= 20)
					text = text.Insert (12, ",");
				if (text.Length > 21)
					text = text.Insert (19, ",");
			} else if (category == "number:digits") {
				// For number:digits, each character is spaced, so "1234" becomes "1 2 3 4".
				for (int i = 1;i < text.Length;i+=2) {
					text = text.Insert (i, " ");
				}
			} else if (category == "currency") {
				// For currency, a value with a decimal point is forced to two decimals: "12.5"
				// becomes "12.50", "12." becomes "12.00", and "12.345" is cut to "12.34". A value
				// without a point is left as is.
				int index = text.LastIndexOf (".");
				int len = text.Length;
				if (index >= 0)
				{
					if (len != index + 3)
					{
						if (len == index + 1)
							text += "00";
						else if (len == index + 2)
							text += "0";
						else
							text = text.Substring (0, index + 3);
					}
				}	
			}
			return " " + text;
		}

		/// <summary>
		/// Logs the text and returns an audio tag for the file. With no file it returns the text
		/// with a leading space.
		/// </summary>
		private string AddMSSAudio(string text, string local_audio_file) {
			mInterface.mLog.AddTextToLog (text);
			if (local_audio_file != null && local_audio_file.Length > 0) {
				string response = audio;
				// A value starting with "http" replaces the whole path part of the tag. Any other
				// value is resolved through GetAudioUrlFromLocalPath and keeps the <url/> prefix
				// for the final replace in SetOutput. The audio template has no <string/>
				// placeholder, so the text ends up only in the log.
				if (local_audio_file.IndexOf ("http") == 0) {
					response = response.Replace ("<url/>/audio/<audio_file/>", local_audio_file);
				} else {
					string audio_file = mInterface.GetAudioUrlFromLocalPath (local_audio_file);
					response = response.Replace ("<audio_file/>", audio_file);
				}
				response = response.Replace ("<string/>", text);
				return response;
			} else
				return " " + text;
		}

		/// <summary>
		/// Builds the last reply when the call ends, choosing an XML comment from the recorded
		/// outcome. An empty outcome means the caller hung up first: the caller_hangup event goes
		/// to the script manager and the outcome is set before logging. Any other unlisted outcome
		/// leaves xml_tag null, and StringBuilder.Append(null) adds nothing.
		/// </summary>
		public string Hangup() {
			string xml_tag = null;
            if (mInterface.mCallOutcome == null || mInterface.mCallOutcome.Length == 0)
            {
                mInterface.CallScriptManager("event", 0, false, 0, null, null, null, "caller_hangup");
                mInterface.mCallOutcome = "caller hung up";
                xml_tag = "<!-- return from catch user hangup -->\n";
            } else if (mInterface.mCallOutcome == "completed") {
				xml_tag = "<!-- return from normal agent hangup -->\n";
			} else if (mInterface.mCallOutcome == "application abort transferred") {
				xml_tag = "<!-- return from phone transfer hangup -->\n";
			} else if (mInterface.mCallOutcome == "caller stopped talking") {
				xml_tag = "<!-- return from agent hangup because caller stopped talking -->\n";
			}
			// Session analysis runs for every outcome. A transferred call also gets a session-turn
			// record when the call log type is "all" or "session_turn_level".
			mInterface.mLog.SessionAnalysis();
			if (mInterface.mCallLogType == "all" || mInterface.mCallLogType == "session_turn_level") {
                if (mInterface.mCallOutcome == "application abort transferred")
                    mInterface.mLog.AddSessionTurn();
            }
			StringBuilder sb = new StringBuilder(xml_header);
			sb.Append (xml_tag);
			sb.Append (ending);
			return sb.ToString ();
		}

		/// <summary>
		/// Sends the internal_error event and records "internal error" only if no outcome is set
		/// yet, so an earlier outcome such as a transfer is kept. Then runs session analysis and
		/// returns the description as the prompt.
		/// </summary>
		public string Error(string error_description) {
            mInterface.CallScriptManager("event", 0, false, 0, null, null, null, "internal_error");
			if (mInterface.mCallOutcome == null || mInterface.mCallOutcome.Length == 0)
				mInterface.mCallOutcome = "internal error";
            mInterface.mLog.SessionAnalysis();
			StringBuilder sb = new StringBuilder(xml_header);
			sb.Append(prompt.Replace("<prompt/>", error_description));
			sb.Append(ending);
			return sb.ToString();
		}
	}

}
