using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Data;
using System.Data.Odbc;
using System.Collections.Generic;
using com.alrerel.mcm.ScriptManagerClientCommon;
using com.alrerel.mcm.ScriptManagerCompiledCommon;

namespace com.alrerel.mcm.BRANELOR
{

	public class DB
	{
		// Database connections
		public OdbcConnection LogDB;
		public OdbcConnection SessionDB;

		// General DB variables
		protected OdbcCommand cmd;
		protected DataTable table;
		protected OdbcDataAdapter adapter;

		protected Interface mInterface;
		protected Constants	mConstants;

		public DB(Interface cInterface)
		{
			mConstants = new Constants();
			mInterface = cInterface;
			OpenSessionDatabase();
		}

		public DataRow[] SessionExecuteSQL(string sql)
		{
			adapter = new OdbcDataAdapter();
			// The session connection is reopened lazily when it is missing or closed; the log
			// connection and the scalar call get no such check.
			if (SessionDB == null || SessionDB.State == ConnectionState.Closed)	OpenSessionDatabase();
			adapter.SelectCommand = new OdbcCommand(sql, SessionDB);
			table = new DataTable();
			adapter.Fill(table);
			// All rows come back in their loaded order; the state filter includes every row Fill
			// adds.
			return table.Select(null,null,DataViewRowState.Added | DataViewRowState.ModifiedCurrent | DataViewRowState.Unchanged);
		}

		public DataRow[] LogExecuteSQL(string sql)
		{
			adapter = new OdbcDataAdapter();
			adapter.SelectCommand = new OdbcCommand(sql, LogDB);
			table = new DataTable();
			adapter.Fill(table);
			return table.Select(null,null,DataViewRowState.Added | DataViewRowState.ModifiedCurrent | DataViewRowState.Unchanged);
		}

		public string LogExecuteNonQuery(string sql, params object[] values)
		{
			cmd = new OdbcCommand(sql,LogDB);
			foreach (object _value in values)
				cmd.Parameters.AddWithValue("@p" + cmd.Parameters.Count, _value);
			cmd.ExecuteNonQuery();
			return null;
		}

		public string SessionExecuteNonQuery(string sql)
		{
			if (SessionDB == null || SessionDB.State == ConnectionState.Closed) OpenSessionDatabase();
			cmd = new OdbcCommand(sql,SessionDB);
			cmd.ExecuteNonQuery();
			return null;
		}		

		public string SessionExecuteScalar(string sql)
		{
			cmd = new OdbcCommand(sql,SessionDB);
			object _c = cmd.ExecuteScalar();
			if (_c == null)
				return null;
			else
				return _c.ToString();
		}

		public string LogExecuteScalar(string sql)
		{
			cmd = new OdbcCommand(sql,LogDB);
			object _c = cmd.ExecuteScalar();
			if (_c == null)
				return null;
			else
				return _c.ToString();
		}

		public bool OpenLogDatabase(string speech_app_name)
		{
			if (mInterface.mDatabaseServer == null && mInterface.mLogDBConnectionString == null)
				return false;
			LogDB = new System.Data.Odbc.OdbcConnection();
			if (mInterface.mLogDBConnectionString != null && mInterface.mLogDBConnectionString.Length > 0)
				LogDB.ConnectionString = mInterface.mLogDBConnectionString;
			else if (mInterface.mDatabaseServer == "mysql")
			{
				LogDB.ConnectionString = "DRIVER={MySQL ODBC 3.51 Driver};"
							+ "SERVER=localhost;"
							+ "USER=root;"
							+ "PASSWORD=;"
							+ "OPTION=3;"
							+ "DATABASE=" + speech_app_name + ";";
			}
			else if (mInterface.mDatabaseServer == "sql_server")
			{
				LogDB.ConnectionString = "Driver={SQL Server};"
							+ "Server=localhost;"
							+ "Database=" + speech_app_name + ";"
							+ "Uid=sa;"
							+ "Pwd=password;";
			}
			else
				throw new Exception("Database server " + mInterface.mDatabaseServer + " is not supported");
			// On failure the error is written through LogDB, the connection that has just failed
			// to open; that insert fails in turn and false is returned.
			try
			{
				LogDB.Open();
			}
			catch (Exception e)
			{
				string date_time = DateTime.Now.ToString("u");
				// The "u" format ends in 'Z'; removing it leaves a plain "yyyy-MM-dd HH:mm:ss"
				// value.
				date_time = date_time.Remove(date_time.Length-1,1);
				OdbcCommand _cmd = new OdbcCommand("INSERT INTO event_log (date_time,event) VALUES (?,?)",LogDB);
				_cmd.Parameters.AddWithValue("@date_time", date_time);
				_cmd.Parameters.AddWithValue("@event", "Error: Failed to connect to data source: " + e.Message);
				try { _cmd.ExecuteNonQuery(); } catch (Exception) {}
				return false;
			}
			return true;
		}

		public bool OpenSessionDatabase()
		{
			// Returns false without a connection when neither a server type nor a connection
			// string is set; a connection string of non-zero length overrides the server type.
			if (mInterface.mDatabaseServer == null && mInterface.mSessionDBConnectionString == null)
				return false;
			SessionDB = new System.Data.Odbc.OdbcConnection();
			if (mInterface.mSessionDBConnectionString != null && mInterface.mSessionDBConnectionString.Length > 0)
				SessionDB.ConnectionString = mInterface.mSessionDBConnectionString;
			else if (mInterface.mDatabaseServer == "mysql")
			{
				SessionDB.ConnectionString = "DRIVER={MySQL ODBC 3.51 Driver};"
							+ "SERVER=localhost;"
							+ "USER=root;"
							+ "PASSWORD=;"
							+ "OPTION=3;"
							+ "DATABASE=metaphor_sessions" + mInterface.mConstants.BRANELOR_VERSION + ";";
			}
			else if (mInterface.mDatabaseServer == "sql_server")
			{
				SessionDB.ConnectionString = "Driver={SQL Server};"
							+ "Server=localhost;"
							+ "Database=metaphor_sessions" + mInterface.mConstants.BRANELOR_VERSION + ";"
							+ "Uid=sa;"
							+ "Pwd=password;";
			}
			else
				throw new Exception("Database server " + mInterface.mDatabaseServer + " is not supported");
			try
			{
				SessionDB.Open();
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}

		public void Close()
		{
			// Both connections must exist; LogDB is only created by OpenLogDatabase, so calling
			// this before it throws.
			SessionDB.Close();
			LogDB.Close();
		}

	} // DB

	public class Html
	{
		protected Interface	mInterface;

		protected string	DEBUG_HTML_TEMPLATE_FILE;
		public string		CONVERSATION_HTML_TEMPLATE_FILE;
		protected string	SCRIPT_HTML_TEMPLATE_FILE;
		protected string	VARIABLE_HTML_TEMPLATE_FILE;
		protected string	TITLE_HTML_FILE;

		public string		CONVERSATION_HTML_FILE				= "MCM_conversation.htm";
		protected string		SCRIPT_HTML_FILE					= "MCM_script_right_top_frame.htm";
		protected string		VARIABLE_HTML_FILE					= "MCM_variables_right_bottom_frame.htm";

		protected Constants		mConstants;

		// VariableDB
		public struct VariableDB
		{
			public string name;
			public string category;
			public string value_type;
			public string variable_value;
			public string string_value_audio;
			public string is_business_variable;
			public string nbest;
			public string nbest_value0;
			public string nbest_confidence0;
			public string nbest_value1;
			public string nbest_confidence1;
			public string nbest_value2;
			public string nbest_confidence2;
			public string nbest_value3;
			public string nbest_confidence3;
			public string nbest_value4;
			public string nbest_confidence4;
		}

		// We return this from prompt say variables out of a prompt
		protected string			mSayFromInputException;

		// Rows of the current recognition list
		protected DataRow[] mCurrRows;

		public Html(Interface cInterface)
		{
			mConstants				= new Constants();
			mInterface				= cInterface;
			DEBUG_HTML_TEMPLATE_FILE = "BRANELOR_html" + mConstants.BRANELOR_VERSION + "/MCM_debug_template.htm";
			CONVERSATION_HTML_TEMPLATE_FILE = "BRANELOR_html" + mConstants.BRANELOR_VERSION + "/MCM_conversation_template.htm";
			SCRIPT_HTML_TEMPLATE_FILE = "BRANELOR_html" + mConstants.BRANELOR_VERSION + "/MCM_script_right_top_frame_template.htm";
			VARIABLE_HTML_TEMPLATE_FILE = "BRANELOR_html" + mConstants.BRANELOR_VERSION + "/MCM_variables_right_bottom_frame_template.htm";
			TITLE_HTML_FILE			= "BRANELOR_html" + mConstants.BRANELOR_VERSION + "/MCM_top_frame.htm";
		}

		// Builds the html output for the current turn
		public string SetOutput()
		{
			// Format it
			string _output = mInterface.mOutput;

			string _task = null;
			if (!mInterface.mDialogDone)
			{
				if (mSayFromInputException == null || mSayFromInputException.Length == 0)
					_task = mInterface.mDialog.Name.Substring(0,mInterface.mDialog.Name.IndexOf("("));
			}

			string _response = null;
			string _say_with_variables = null;
			if (!mInterface.mDialogDone)
			{
				// Get the response
				int i_prompt = mInterface.mResponse.PromptIndex;
				if (mSayFromInputException != null && mSayFromInputException.Length > 0)
					_say_with_variables = mSayFromInputException;
				else if (_task == "transfercall")
				{
					_say_with_variables = "Transferring the call to " + mInterface.mResponse.StringVars[0].Value;
					mInterface.mDialogDone = true;
				}
				else if (_task == "callbridge")
				{
					_say_with_variables = "Calling the bridge line " +  mInterface.mResponse.StringVars[0].Value;
					mInterface.mDialogDone = true;
				}
				else if (mInterface.mResponse.sayVariable[i_prompt] != null)
					_say_with_variables = mInterface.mResponse.sayVariable[i_prompt].getVal();
				else
					_say_with_variables = mInterface.mDialog.Prompts[i_prompt].Say;
				// ProcessHTMLResponse always returns null and reports errors by
				// throwing, so the "Bad prompt" branch only runs if that changes.
				string _output_exception = ProcessHTMLResponse(i_prompt, _say_with_variables, out _response);
				if (_output_exception != null)
				{
					string _prompt_exception = "Bad prompt: ";
					_prompt_exception += _output_exception;
					return _output.Replace("<response/>",_prompt_exception);
				}
			}
			// Check for end of call
			if (mInterface.mDialogDone)
			{
				if (_response == null)
					mInterface.mOutput = _output.Replace("<response/>","End");
				else
					mInterface.mOutput = _output.Replace("<response/>",_response);
				// Both transfer tasks set the dialog done, so they reach this end-of-call path and
				// their message replaces the response.
				return StopHTMLResponse();
			}
			else
			{
				// Continue the call
				_output = _output.Replace("<response/>",_response);
				mInterface.mLog.AddTextToLog(_response);

				// Application name
				_output = _output.Replace("<application/>",mInterface.mCurrentApplicationName);

				// Noinput
				_output = _output.Replace("<n_noinput/>",mInterface.mNNoVoiceInputs.ToString());

				// Grammar
				string _grammar;
				if (mInterface.mRecognitionExists)
				{
					_grammar = GetGrammarNames();
					_grammar = "Grammars: " + _grammar;
					_grammar += " Enter output of speech grammars";
				}
				else if (_task == "transfer_call" || _task == "call_bridge")
				{
					mInterface.mOutput = _output;
					StopHTMLResponse();
					_grammar = "end";
				}
				else
				{
					_grammar = "No grammars, just hit enter";
					// Remove the exception stuff
					int _start_index = _output.IndexOf("<!--exceptionStart-->",0);
					if (_start_index >= 0)
					{
						int _end_index = _output.IndexOf("<!--exceptionEnd-->",_start_index);
						if (_end_index >= 0)
							_output = _output.Remove(_start_index,_end_index - _start_index + 2);	// Add remaining number of characters in the string
					}
					_output = _output.Replace("--exceptionEnd-->","");
				}
				_output = _output.Replace("<grammar/>",_grammar);

				// Stuff for the html debugger
				if (mInterface.mEnableHtmlDebug && mInterface.mResponse != null)
				{
					// The html debug folder
					string _html_debug_folder = mInterface.mApplicationHomePath
						+ "BRANELOR_html" + mConstants.BRANELOR_VERSION;
					_html_debug_folder += "\\";

					// Remove the previously generated files from this directory
					RemoveMatchingFiles(_html_debug_folder);

					// Prefix of the generated files
					string _html_debug_prefix = mInterface.mSessionID + mInterface.mSessionTurn;
					_html_debug_prefix = "~" + _html_debug_prefix;
					if (mInterface.mKeepSameTurn)
					{
						Guid _turn_guid = Guid.NewGuid();
						// Keeping the same turn would reuse the file names, so the last 12
						// hexadecimal digits of a new GUID make this turn's debug files unique.
						string _increment = _turn_guid.ToString().Substring(24,12);
						_html_debug_prefix += _increment;
					}

					// Output the conversation
					string _conversation_html_file_abs = _html_debug_folder
						+ _html_debug_prefix + CONVERSATION_HTML_FILE;
					StreamWriter _file = new StreamWriter(_conversation_html_file_abs);
					_file.Write(_output);
					_file.Close();

					// Output the script to the script frame
					string _lb = "&nbsp;";
					string _script_right_top = "<b><font size=\"4\">Plan Script</font></b><BR>\n";

					// Get the script from StackTrace in case something spawned a new dialog
					int _script_index = 0;
					while (_script_index < mInterface.mStackTrace.FrameCount)
					{
						if (mInterface.mStackTrace.GetFrame(_script_index).ScriptName != null)
							break;
						_script_index++;
					}
					// When no stack frame has a script name, frame 2 is used, which requires at
					// least three frames.
					if (_script_index >= mInterface.mStackTrace.FrameCount)
						_script_index = 2;
					string _script_name = mInterface.mStackTrace.GetFrame(_script_index).ScriptName;
					int _line_no = mInterface.mStackTrace.GetFrame(_script_index).ScriptLineNumber;
					_script_right_top += "<b><font size=\"3\">'" + mInterface.mCurrentApplicationName
						+ "' application: '" + _script_name + "' script</font></b><BR><BR>\n"
						+ "<font size=\"2\">\n";
					StringBuilder _script = new StringBuilder(mInterface.GetScriptFromDatabase(mInterface.mCurrentApplicationName,_script_name));
					_script.Replace("\t","   ");

					// Jump to a section - insert and look for [m]
					int _pos = 0;
					int _index = 0;
					int _cur_line = 1;
					string marker = "[m]";
					string have_jumped = "[a]";
					string _hightlight_start = "[start_hightlight]";
					int before_highlight_index = 0;

					// Walks the script one line at a time, prefixing every line with the "[m]"
					// marker except the current script line, which gets "[a]" instead; that
					// position is kept as the place where the highlight starts.
					do
					{
						if (_cur_line == _line_no)
						{
							_script.Insert(_pos,have_jumped);
							before_highlight_index = _pos;
							// For the current line the loop continues while a newline follows; on
							// the last line IndexOf returns -1 and the do/while ends.
							_index = _script.ToString().IndexOf("\n",_pos);
						}
						else
						{
							// A line with no trailing newline ends the loop without a marker, so
							// the last line is unmarked unless it is the current line.
							_index = _script.ToString().IndexOf("\n",_pos);
							if (_index < 0)
								break;

							_script.Insert(_pos,marker);
							// The newline is searched again because inserting the marker shifted
							// every later position by the marker's length.
							_index = _script.ToString().IndexOf("\n",_pos);
						}
						_pos = _index + 1;
						_cur_line++;
					} while (_index >= 0);

					// Highlight the current line
					_script.Insert(before_highlight_index,_hightlight_start);
					int _end_pos = _script.ToString().IndexOf("\n",before_highlight_index);
					if (_end_pos > 0)
						_script.Insert(_end_pos,"[end_hightlight]");
					else
						_script.Append("[end_hightlight]");

					// Go back 4 lines, looking for the break (we want to jump five lines back,
					// and we want the first 5 lines)
					int _lines_back_index = before_highlight_index;
					for (int i=0;i<4;i++)
					{
						_pos = _lines_back_index;
						_lines_back_index = _script.ToString().LastIndexOf(marker,_pos);
						// Reaching index 0 or finding no marker stops the walk at the start of the
						// script.
						if (_lines_back_index <= 0)
						{
							_lines_back_index = 0;
							break;	// at the beginning
						}
						// We don't want to anchor at the <a> at the end of the line so put at end of previous one
						_lines_back_index--;
					}
					// The anchor is only inserted once it is more than 30 characters into the
					// script; the same test guards its replacement below, so both checks must stay
					// identical.
					if (_lines_back_index > 30) //  there are at least 5 lines
						_script.Insert(_lines_back_index,"[anchor]");
					// << is not HTML so we have to convert it
					_script.Replace("<","lt;");
					_script.Replace(">","gt;");
					_script.Replace("\n",_lb + "<BR>\n");
					// Spaces become non-breaking spaces only after the newline replacement, so the
					// "<BR>" tags are not affected; any tags added after this line must contain no
					// spaces unless they are inserted later.
					_script.Replace(" ",_lb);
					if (_lines_back_index > 30) //  there are at least 5 lines
						_script.Replace("[anchor]","<a name=\"break\"></a>");

					_script.Replace("[start_hightlight]","<font color=\"#CC0000\">");
					_script.Replace("[end_hightlight]","</font>");
			
					// Replace the markers with the margin images
					_script.Replace(marker,"<!--<line/>--><img  border=\"0\" src=\"../images/passive_margin.gif\">");
					_script.Replace(have_jumped,"<img  border=\"0\" src=\"../images/arrow.gif\">");

					// Number the lines (alert, remove, insert)
					_pos = 0;
					int line_no = 1;
					string set_pos = "<line/>";
					do
					{
						// Numbering starts at 1 and counts only lines given the passive marker, so
						// the current line with the arrow gets no number.
						_index = _script.ToString().IndexOf(set_pos,_pos);
						if (_index >= 0)
						{
							_script.Remove(_index,set_pos.Length);
							_script.Insert(_index,line_no.ToString());
							line_no++;
						}
						// When nothing is found the index is -1, which sets the position to 0 and
						// ends the loop through the while test.
						_pos = _index + 1;
					} while (_index >= 0);

					// Remove the '[prompt]', '[dialog]' from the script and the square bracket
					_script.Replace("[prompt]", "");
					_script.Replace("[dialog]", "");
					_script.Replace("[record]", "");

					// Put the script in the template
					_script_right_top += _script + "</font>\n";
					string _script_html_file_abs = mInterface.mApplicationHomePath + SCRIPT_HTML_TEMPLATE_FILE;
					StreamReader _stream_reader = File.OpenText(_script_html_file_abs);
					string _template = _stream_reader.ReadToEnd();
					_stream_reader.Close();
					_template = _template.Replace("<plan_script/>",_script_right_top);

					// Place in the html output file
					string _script_html_file = _html_debug_folder
						+ _html_debug_prefix + SCRIPT_HTML_FILE;
					_file = new StreamWriter(_script_html_file);
					_file.Write(_template);
					_file.Close();

					// Output the variables to the variables frame
					StringBuilder _variable_values = new StringBuilder("<b><font size=\"4\">Application Variables</font></b><BR>");
                    _variable_values.Append("<b><font size=\"3\">'" + mInterface.mApplicationName
						+ "' application:</font></b><BR>\n<font size=\"2\">\n");
					DisplayApplicationVariablesInHtml(mInterface.mApplicationName, mInterface.mResponse, ref _variable_values);
                    foreach (string app in mInterface.mResponse.DIALOG_VARIABLE_MAP_MAP.Keys)
                    {
                        if (app == mInterface.mApplicationName)
                            continue;
                        _variable_values.Append("<b><font size=\"3\">'" + app
                            + "' application:</font></b><BR>\n<font size=\"2\">\n");
                        DisplayApplicationVariablesInHtml(app, mInterface.mResponse, ref _variable_values);
                    }
					_variable_values.Append("</font>\n");

					// Put it in the template
					_script_html_file_abs = mInterface.mApplicationHomePath + VARIABLE_HTML_TEMPLATE_FILE;
					_stream_reader = File.OpenText(_script_html_file_abs);
					StringBuilder _variable_template = new StringBuilder(_stream_reader.ReadToEnd());
					_stream_reader.Close();
					_variable_template.Replace("<variables/>",_variable_values.ToString());

					// Put in the output file
					string _variable_html_file = _html_debug_folder + _html_debug_prefix + VARIABLE_HTML_FILE;
					_file = new StreamWriter(_variable_html_file);
					_file.Write(_variable_template.ToString());
					_file.Close();

					// The debug template becomes the output
					_script_html_file_abs = mInterface.mApplicationHomePath + DEBUG_HTML_TEMPLATE_FILE;
					_stream_reader = File.OpenText(_script_html_file_abs);
					_output = _stream_reader.ReadToEnd();
					_stream_reader.Close();
					_output = _output.Replace("<ID/>",_html_debug_prefix);
				}	// if (mInterface.mEnableHtmlDebug)
			}
			return _output;
		}

		/// <summary>
		/// Displays the variables
		/// </summary>
		/// application = the application whose variables are shown
		/// response
		/// variable_values = the values output to the variables frame
		private void DisplayApplicationVariablesInHtml(string application, LeftResponseItem response, ref StringBuilder variable_values)
		{
				string _lb = "&nbsp;";
				string _var_lb = _lb + _lb + _lb;

				// Order by alphabetical order
                SortedList _dvm = new SortedList();
                DialogVariableMap _dialogVariableMap = response.DIALOG_VARIABLE_MAP_MAP.getMap(application);
                foreach (string key in _dialogVariableMap.Keys)
                {
                    SerializableDV dv = _dialogVariableMap.getDescriptor(key);
                    // SortedList keeps the keys in order so variables are listed alphabetically; a
                    // duplicate key would throw, but keys from a single map are distinct.
                    _dvm.Add(key, dv);
                }
				IDictionaryEnumerator _id = _dvm.GetEnumerator();
				while (_id.MoveNext())
				{
					try
					{
						SerializableDV _dv = (SerializableDV) _id.Value;

						string _name = _dv.getName();	// We only have the map, not the key to the map

						string _variable_value_type;
						string _variable_value;
						if (!_dv.IsNBest)
							_variable_value	= _dv.getVal();
						else
							_variable_value = null;
						_variable_value_type = _dv.getValueType();
						if (_dv.getCategory().Length == 0)
							variable_values.Append(_var_lb + _lb + _name + " ("+_variable_value_type+") = ");
						else
							variable_values.Append(_var_lb + _lb + _name + " ("+_variable_value_type+": " + _dv.getCategory() + ") = ");
						if (_dv.IsNBest)
						{
							// Get the nbest confidences
							NBestVar nbv = (NBestVar) _dv;
							variable_values.Append("<BR>\n" + _var_lb + _var_lb + _var_lb + "nbest: ");
							int num_vals = nbv.Values.Length;
							for (int i=0;i<num_vals;i++)
							{
								string _variable_value_i = nbv.Values[i];
								// Assumes the confidences array is at least as long as the values
								// array.
								string _variable_value_confidence_i = nbv.RecognitionConfidences[i].ToString();
								variable_values.Append("<BR>\n" + _var_lb + _var_lb + _var_lb + _var_lb + "(" + i + ") = "
									+ _variable_value_i +" - conf: " + _variable_value_confidence_i);
							}
						}
						else if (_variable_value_type == "string" && _dv.getVal().Length > 0)
						{
							string _var_value = _dv.getVal().Replace("<", "lt;");	// Otherwise IE get's really confused - could be text - so it could put it as markup
							_var_value = _var_value.Replace(">", "gt;");
							variable_values.Append(_var_value);
							string _audio_value = _dv.getStringValueAudio();
							if (_audio_value != null && _audio_value.Length > 0)
								variable_values.Append("<BR>\n" + _var_lb + _var_lb + _var_lb + _var_lb + "(audio) = " + _audio_value);
						}
						else
							variable_values.Append(_dv.getVal());
						variable_values.Append("<BR>\n");
					}
					catch (Exception e)
					{
						string err = e.Message;
					}
				}
				variable_values.Append("<BR>\n");
		}

		// Generate the html
		private string ProcessHTMLResponse(int i_prompt, string RawResponse, out string HTMLResponse)
		{
			int index = 0;
			int _pos = index;
			// Trimming keeps a leading space from yielding an empty first token, which would end
			// the loop before any output.
			RawResponse = RawResponse.Trim();
			HTMLResponse			= "";
			char [] all_delims			= "|() ".ToCharArray();
			String token;
			bool _parentheses = false;
			Tokens _tokens = new Tokens(RawResponse,_pos,all_delims);
			int i_embed = 0;

			// As long as the response still contains characters
			do
			{
				token = _tokens.GetToken();
				if (token == "|")
				{
					if (_parentheses)
						throw new Exception("Error: in ProcessHTMLResponse: '|' is not allowed in a variable");
				}
				else if (token == "(")
				{
					if (_parentheses)
						throw new Exception("Error: in ProcessHTMLResponse: unmatched ()");
					_parentheses = true;
				}
				else if (token == ")")
				{
					if (!_parentheses)
						throw new Exception("Error: in ProcessHTMLResponse: unmatched ()");
					_parentheses = false;
				}
				else if (token.Length > 0) // if not whitespace
				{
					// Get rid of any extraneous whitespace (doesn't seem to happen)
					token = token.Trim();

					// Check for alternates/variables
					if (_parentheses)
					{
						string _value_string;
						string _value_type;
						string _value_audio;

						// Check for nbest
						int index_of = token.IndexOf(".");
						if (index_of >= 0)
						{ // if '.', then nbest
							string variable = token.Substring(0, index_of);
							index_of++;	// start after the '.'
							double _confidence;
							string num_string = token.Substring(index_of, token.Length - index_of);
							// The text after the '.' must be an integer; otherwise Convert throws.
							// It indexes the n-best values and confidences and must be within
							// their length.
							int num = Convert.ToInt32(num_string);

							// The var name should already be unescaped here
							// Use definitely put nbest vars into queue in the same order they will be recited in output
							if (mInterface.mResponse != null)
							{
								// Embedded variables are taken in order of their appearance in the
								// prompt, so i_embed counts every parenthesised variable, whether
								// n-best or plain.
								NBestVar nv = (NBestVar) mInterface.mResponse.embeddedPromptVariables[i_prompt][i_embed++];
								_value_string = nv.Values[num];
								_confidence = nv.RecognitionConfidences[num];
							}
							else
								mInterface.mVariable.GetNBestValue(mInterface.mCurrentApplicationName,variable,num,out _value_string,out _confidence);
						}
						else
						{
							if (mInterface.mResponse != null)
							{
								SerializableDV dv = (SerializableDV) mInterface.mResponse.embeddedPromptVariables[i_prompt][i_embed++];
								_value_string = dv.getVal();
								_value_type = dv.getCategory();
								_value_audio = dv.getStringValueAudio();
							}
							else
								mInterface.mVariable.GetValueParams(mInterface.mCurrentApplicationName,token,out _value_string,out _value_type,out _value_audio);

							// Convert for audio
							if (_value_type == "telephone")
							{
								// Dashes go in from left to right, each counting the dashes
								// already inserted: a 10-digit "5551234567" becomes
								// "555-123-4567", and a 12-digit value also gets a third dash at
								// index 11.
								if (_value_string.Length >= 7)
									_value_string = _value_string.Insert(3,"-");
								if (_value_string.Length >= 11)
									_value_string = _value_string.Insert(7,"-");
								if (_value_string.Length > 12)
									_value_string = _value_string.Insert(11,"-");
							}
							else if (_value_type == "currency")
							{
								int _dot_index = _value_string.LastIndexOf(".");
								int _value_length = _value_string.Length;
								// Pads or cuts the value to exactly two decimals: "12." becomes
								// "12.00", "12.5" becomes "12.50", and "12.345" becomes "12.34"
								// without rounding. A value with no dot is left as it is.
								if (_dot_index >= 0 && _value_length != _dot_index + 3)
								{
									if (_value_length == _dot_index + 1)
										_value_string += "00";
									else if (_value_length == _dot_index + 2)
										_value_string += "0";
									else
										_value_string = _value_string.Substring(0,_dot_index+3);
								}
							}
						}

						// Put the variable into the outputput
						_value_string = _value_string.Replace("<","lt;");	// Html really confused - puts labels around it!
						_value_string = _value_string.Replace(">","gt;");
						if (HTMLResponse == null || HTMLResponse.Length == 0)
							HTMLResponse = _value_string;
						else
							HTMLResponse = HTMLResponse + " " + _value_string;
					}
					else
					{
						token = token.Replace("<","lt;");	// Html really confused - puts labels around it!
						token = token.Replace(">","gt;");
						if (HTMLResponse == null || HTMLResponse.Length == 0)
							HTMLResponse = token;
						else
							HTMLResponse = HTMLResponse + " " + token;
					}
				} // else if not whitespace (1)
				else break; // End of file encountered
			} while (token.Length > 0);
			return null;
		}

		// Set the output for the failure and end states
		public string StopHTMLResponse()
		{
			string _output = mInterface.mOutput;

			// Get rid of the form tag
			int _form_index = _output.IndexOf("<form",0);
			if (_form_index >= 0)
			{
				// Removes the opening form tag up to its closing quote and '>' (two characters),
				// which assumes the tag ends with a quoted attribute.
				int _end_form = _output.IndexOf("\">",_form_index);
				if (_end_form >= 0)
					_output = _output.Remove(_form_index,_end_form - _form_index + 2);
			}

			// Get rid of </form>
			_output = _output.Replace("</form>","");

			// Get rid of onload
			_form_index = _output.IndexOf("onload",0);
			if (_form_index >= 0)
			{
				// Removes from "onload" up to and including the ';' before the closing quote; the
				// quote itself stays.
				int _end_form = _output.IndexOf(";\"",_form_index);
				if (_end_form >= 0)
					_output = _output.Remove(_form_index,_end_form - _form_index + 1);
			}

			// Get rid of the exception stuff
			int _exception_start_index = _output.IndexOf("<!--exceptionStart-->",0);
			if (_exception_start_index >= 0)
			{
				int _exception_end_index = _output.IndexOf("<!--exceptionEnd-->",_exception_start_index);
				if (_exception_end_index >= 0)
					_output = _output.Remove(_exception_start_index,_exception_end_index - _exception_start_index + 2);	// Add remaining number of characters in the string
			}
			return _output.Replace("--exceptionEnd-->","");
		}

		// NOMATCH condition
		public string NoMatch()
		{
			// The no match condition can be reset because we got a match and a rejection (properties unavailable
			// brings us to this condition). So better to go check the table.
			mInterface.mNNoGrammarMatches = 0;
			string sql = "SELECT n_no_grammar_matches FROM current_dialog WHERE"
				+ " session_id='"
				+ SqlQuote(mInterface.mSessionID)
				+ "'";
			mInterface.mNNoGrammarMatches = Convert.ToInt32(mInterface.mDB.SessionExecuteScalar(sql));
			mInterface.mNNoGrammarMatches++;
			mInterface.mSessionTurn++;
			// The counters are raised before the script manager runs the event, so the event
			// handler sees the new counts.
			mInterface.CallScriptManager("event",0,false,0,null,null,null,"no_recognition_match");
			return SetOutput();
		}

		// NOINPUT condition
		public string NoInput()
		{
			mInterface.mSessionTurn++;
			mInterface.CallScriptManager("event",0,false,0,null,null,null,"no_caller_input");
			return SetOutput();
		}

		// NOINPUT max_no_input condition - disconnect on the no_caller_input_abort
		public string NoInputExit()
		{
			// Set the response and the credentials to end the call on the browser
			string _output_no_input = mInterface.mApplicationHomePath + CONVERSATION_HTML_TEMPLATE_FILE;
			StreamReader _read_file = File.OpenText(_output_no_input);
			string _output = _read_file.ReadToEnd();
			_read_file.Close();
			_output = _output.Replace("<session_id/>",mInterface.mSessionID);
			if (mInterface.mSessionDBConnectionString != null && mInterface.mSessionDBConnectionString.Length > 0)
				_output = _output.Replace("<session_connect/>",mInterface.mSessionDBConnectionString);
			else
				_output = _output.Replace("<session_connect/>",mInterface.mDatabaseServer);

			mInterface.CallScriptManager("event",0,false,0,null,null,null,"no_caller_input_abort");
			// A call outcome set by the abort event handler is kept; the default is used only when
			// none was set.
			if (mInterface.mCallOutcome == null || mInterface.mCallOutcome.Length == 0)
				mInterface.mCallOutcome = "caller stopped talking";
			// Session analysis has to run here, after the outcome is set, so that the outcome is
			// not overwritten at the end of the call.
			mInterface.mLog.SessionAnalysis();	// Moved call disconnected to here, otherwise analysis overwrites it (after end of call)
			mInterface.mOutput = _output.Replace("<response/>","Caller not responding -> disconnect");
			return StopHTMLResponse();
		}

		// Get the grammar names from the dialog or the current_recognition_list
		private string GetGrammarNames()
		{
			string _grammar_type;
			string _h = "";
			string _concept;
			int i = 0;

			// Grammars are in the display order
			if (mInterface.mDialog != null)
			{
				foreach (com.alrerel.mcm.ScriptManagerCompiledCommon.Recognition _r in mInterface.mDialog.FocusRecognition)
				{
					_grammar_type = _r.GrammarType;
					_concept = _r.Concept;
					if (i == 0)
					{
						_h = _concept + " (" + _grammar_type + ")";
						i++;
					}
					else
						_h = _h + ", " + _concept + " (" + _grammar_type + ")";
				}
			}
			else
			{
				// Grammars are in the database
				string sql = "SELECT concept,grammar_type FROM current_recognition_list WHERE session_id='"
								 + SqlQuote(mInterface.mSessionID)
								 + "'";
				mCurrRows = mInterface.mDB.SessionExecuteSQL(sql);
				foreach (DataRow row in mCurrRows)
				{
					_grammar_type = row["grammar_type"].ToString();
					_concept = row["concept"].ToString();
					if (i == 0)
					{
						_h = _concept + " (" + _grammar_type  + ")";
						i++;
					}
					else
						_h = _h + ", " + _concept  + " (" + _grammar_type  + ")";
				}
			}
			return _h;
		}

		// Escape a value for use inside a quoted SQL literal
		private static string SqlQuote(string value)
		{
			// Doubles single quotes so the value stays inside a quoted SQL literal; null becomes
			// the empty string.
			return (value ?? "").Replace("'", "''");
		}


		// Remove the generated debug files (their names start with '~')
		private void RemoveMatchingFiles(string dir_path)
		{
			DirectoryInfo _dir = new DirectoryInfo(dir_path);
			FileSystemInfo[] _fsi = _dir.GetFileSystemInfos();
			foreach (FileSystemInfo i in _fsi)
			{
				// Only entries whose names start with '~' are deleted, which spares the template
				// files in the same folder.
				if (i.Name.StartsWith("~"))
					File.Delete(i.FullName);
			}
		}


	} // class Html
}	// namespace
