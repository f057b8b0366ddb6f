/*
 * Turns an XML configuration and its application definitions into runtime state. Configuration
 * values are copied into fields of the shared LinkMCM object. Each variable, recognition, dialog,
 * prompt and script becomes an INSERT string run through the DB object, and el-GR tag and literal
 * grammars are also written out as grammar files. LoadConfigurationFromXml and LoadXml both read
 * the public doc field, so a document must be loaded into it before they run. LoadXml then
 * replaces doc with each listed production and development application file and calls
 * LoadApplicationXml for each one. Every inserted row is keyed by mCurrentApplicationName, and
 * recognition rows must be inserted before the orient step reads them back.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Xml;
using System.Web;
using System.Data;

namespace LinkMCM30
{
    public class Xml
    {
		
		protected LinkMCM mLinkMCM;
		/// <summary>
		/// Public and reassigned by LoadXml for every application file, so after LoadXml it holds
		/// the last application loaded rather than the configuration document.
		/// </summary>
		public XmlDataDocument doc;
		
		/// <summary>
		/// Taken from LinkMCM in the constructor; configuration rows go through its session methods
		/// and application rows through its log methods.
		/// </summary>
		protected DB mDB;
		
		/// <summary>
		/// Orient grammar templates, filled by plain string replacement of the placeholder tags
		/// &lt;grammar_attribute/&gt;, &lt;speech_grammar/&gt;, &lt;language/&gt; and
		/// &lt;root_name/&gt;; the inline one wraps the rule text generated for literal and tag
		/// grammars.
		/// </summary>
		protected string s_inline_grammar = "\t<grammar <grammar_attribute/>>\n" +
											"\t<speech_grammar/>\n" +
											"\t</grammar>\n\n";
		/// <summary>
		/// The builtin:grammar source and mode="voice" in this template are rewritten for grammars
		/// whose name starts with dtmf.
		/// </summary>
		protected string s_builtin_grammar = "\t\t<grammar xml:lang=\"<language/>\" src=\"builtin:grammar/<speech_grammar/>\" mode=\"voice\"/>\n\n";
		
		/// <summary>
		/// Chosen instead of the plain builtin and file templates when mVoiceGatewayServer is
		/// "envox"; each differs from its plain form only by the leading usexmlcount property line.
		/// </summary>
		protected string envox_s_builtin_grammar = "\t<property name=\"usexmlcount\" value=\"true\"/>\n" +
													"\t\t<grammar xml:lang=\"<language/>\" src=\"builtin:grammar/<speech_grammar/>\" mode=\"voice\"/>\n\n";
		
		protected string envox_s_file_grammar = "\t<property name=\"usexmlcount\" value=\"true\"/>\n" +
												"\t\t<grammar xml:lang=\"<language/>\" src=\"<speech_grammar/>\"/>\n\n";
		
		protected string s_file_grammar = "\t\t<grammar xml:lang=\"<language/>\" src=\"<speech_grammar/>\"/>\n\n";
		/// <summary>
		/// Put in place of &lt;grammar_attribute/&gt; for literal and tag grammars; the voicegenie
		/// form adds a type attribute, and both still carry &lt;language/&gt; and
		/// &lt;root_name/&gt;, which are replaced afterwards.
		/// </summary>
		protected string voicegenie_grammar_attribute = "type=\"application/grammar-xml\" xml:lang=\"<language/>\" version=\"1.0\" root=\"<root_name/>\" mode=\"voice\" ";
        protected string grammar_attribute = "xml:lang=\"<language/>\" version=\"1.0\" root=\"<root_name/>\" mode=\"voice\"";

        /// <summary>
        /// doc starts empty; the Load methods only read whatever has been loaded into it.
        /// </summary>
        public Xml(LinkMCM cLinkMCM )
        {
            mLinkMCM = cLinkMCM;
			doc = new XmlDataDocument();
			mDB = mLinkMCM.mDB;
        }

        /// <summary>
        /// Reads only from doc, so the configuration must already be loaded there. Missing string
        /// settings become "", missing flags false and missing numbers -1 through the Get helpers,
        /// and a non-numeric number throws from Convert.ToInt32.
        /// </summary>
        public void LoadConfigurationFromXml(string file_path)
        {
			mLinkMCM.mApplicationName = GetStringValue("//application_name");
			mLinkMCM.mIsLinkedApplication = GetBoolValue("//is_linked_application");
			mLinkMCM.mApplicationVersion = GetStringValue("//version");
			mLinkMCM.mApplicationPhoneNumber = GetStringValue("//application_phone_number");
			
			mLinkMCM.mInitSpeechInterfaceFile = GetStringValue("//init_speech_interface_file");
			
			mLinkMCM.mPhoneNetwork = GetStringValue("//phone_network");
			mLinkMCM.mCallDirection = GetStringValue("//call_direction");
			mLinkMCM.mCTIServer = GetStringValue("//cti_server");
			mLinkMCM.mUseECR = GetBoolValue("//use_ecr");
			
			mLinkMCM.mSpeechInterfaceType = GetStringValue("//speech_interface_type");
			mLinkMCM.mVoiceGatewayServer = GetStringValue("//voice_gateway_server");
			mLinkMCM.mVoiceGatewayDomain = GetStringValue("//voice_gateway_domain");
			mLinkMCM.mVoiceGatewayUser = GetStringValue("//voice_gateway_user");
			mLinkMCM.mVoiceGatewayPassword =  GetStringValue("//voice_gateway_password");
			// Fixed value, not read from the XML.
			mLinkMCM.mWebPageType = "asp.net";
			
			mLinkMCM.mSyncAppServer = GetBoolValue("//sync_app_server");
			mLinkMCM.mAppServerPlatform = GetStringValue("//app_server_platform");
			
			mLinkMCM.mSpeechRecognitionType = GetStringValue("//speech_recognition_type");
			mLinkMCM.mTTSType = GetStringValue("//text_to_speech_type");
			mLinkMCM.mDefaultLanguage = GetStringValue("//default_language");
			mLinkMCM.mDefaultVoice = GetStringValue("//default_voice");
			
			mLinkMCM.mDatabaseServer = GetStringValue("//database_server");
			mLinkMCM.mLogDBConnectionString = GetStringValue("//log_db_connection_string");
			mLinkMCM.mSessionDBConnectionString = GetStringValue("//session_db_connection_string");
			String config_path;
			// The two web.config files are rewritten only for a non-empty session connection
			// string; otherwise they are left untouched.
			if(mLinkMCM.mSessionDBConnectionString != null && mLinkMCM.mSessionDBConnectionString.Length > 0)
			{
				config_path = mLinkMCM.GetApplicationHome()+"DorviVel\\web.config";
				UpdateWebConfig(config_path,"ConnectionString",mLinkMCM.mSessionDBConnectionString);
				config_path = mLinkMCM.GetApplicationHome()+"MCM_reports\\web.config";
				UpdateWebConfig(config_path,"ConnectionString",mLinkMCM.mSessionDBConnectionString);
			}
			mLinkMCM.mCallLogType = GetStringValue("//call_log_type");
			mLinkMCM.mInterfaceLog = GetStringValue("//interface_log");
			
			mLinkMCM.mGatewayCacheDuration = GetIntValue("//gateway_cache_duration");
			// GetIntValue returns -1 for a missing or empty element, so an absent setting means
			// MAX_CACHE_DURATION, while an explicit 0 is kept as 0.
			if(mLinkMCM.mGatewayCacheDuration == -1)
				mLinkMCM.mGatewayCacheDuration = mLinkMCM.MAX_CACHE_DURATION;
			
			mLinkMCM.mEnableHtmlDebug = GetBoolValue("//html_debug");
			
			mLinkMCM.mDisableFlexibleDialog = GetBoolValue("//disable_flexible_dialog");
			mLinkMCM.mSessionTimeout =  GetIntValue("//session_timeout");
			// Only non-linked applications with a value from 1 to 5 are rejected: 5 throws, 6 is
			// accepted, and a missing value (-1) or 0 passes.
			if(!mLinkMCM.mIsLinkedApplication && mLinkMCM.mSessionTimeout > 0 && mLinkMCM.mSessionTimeout <= 5)
				throw new System.Exception("Session time out: "+ GetStringValue("//session_timeout")+" sec. is too short. Change this configuration property.");
			
			// load application server list
			XmlNode node = null;
			// Each app_server entry yields at most one app_servers row; the app_server_domain
			// element must be present or InnerText throws.
			XmlNodeList value_nodes = doc.SelectNodes("//app_server_list/app_server");
			if(value_nodes != null && value_nodes.Count > 0)
			{
				StringBuilder sb;
				string app_server_domain;
				string local_ip_address;
				string app_server_user;
				string app_server_machine_name;
				string app_server_password;
				string ex_message;
				foreach(XmlNode value_node in value_nodes)
				{
					// A new builder for each server means a skipped server leaves nothing behind
					// for the next one.
					sb = new StringBuilder("INSERT INTO app_servers (app_server_domain,machine_name,username,password) VALUES ");
					
					node = value_node.SelectSingleNode("app_server_domain");
					app_server_domain = node.InnerText;
					sb.Append("('" + EscapeSqlText(app_server_domain) + "'");
					
					local_ip_address = mLinkMCM.GetLocalIPAddress();
					// An entry whose domain equals this machine's IP address is blanked and then
					// skipped like an empty domain, so the local server never gets a row and never
					// becomes mAppServerDomain.
					if(local_ip_address == app_server_domain)
						app_server_domain = "";
					if(app_server_domain.Length == 0)
					{
						continue;
					}
					node = value_node.SelectSingleNode("app_server_machine_name");
					// Missing machine name, user or password elements are stored as empty strings,
					// keeping four values in column order.
					if(node == null) sb.Append(",''");
					else
					{
						app_server_machine_name =  node.InnerText;
						sb.Append(",'" + EscapeSqlText(app_server_machine_name) + "'");
					}
					node = value_node.SelectSingleNode("app_server_user");
					if(node == null) sb.Append(",''");
					else
					{
						app_server_user = node.InnerText;
						sb.Append(",'" + EscapeSqlText(app_server_user) + "'");
					}
					node = value_node.SelectSingleNode("app_server_password");
					if(node == null) sb.Append(",''");
					else
					{
						app_server_password = node.InnerText;
						sb.Append(",'" + EscapeSqlText(app_server_password) + "'");
					}
					sb.Append(")");
					
					// The first non-local server in document order becomes mAppServerDomain,
					// unless a value is already set.
					if(mLinkMCM.mAppServerDomain == null || mLinkMCM.mAppServerDomain.Length == 0)
						mLinkMCM.mAppServerDomain = app_server_domain;
					
					// Insert errors are caught per server, so a failing row does not stop the
					// servers after it.
					try
					{
						mDB.SessionExecuteNonQuery(sb.ToString());
					}
					catch(System.Exception ex)
					{
						ex_message = ex.Message;
					}
				}
			}
        }

        /// <summary>
        /// Loads the configuration document's own application data first, then every production
        /// application and every development application, in that order.
        /// </summary>
        public void LoadXml()
        {
			// Set before the first load so that rows from the configuration document are keyed by
			// the main application name.
			mLinkMCM.mCurrentApplicationName = mLinkMCM.mApplicationName;
			LoadApplicationXml();
			XmlNodeList production_app_node;
			XmlNodeList development_app_node  ;
			// Both lists are selected from the configuration document before doc is replaced, so
			// the loops keep walking those nodes while doc points at each application file.
			production_app_node  = doc.SelectNodes("//production_applications/application_name");
			development_app_node  = doc.SelectNodes("//development_applications/application_name");
			string app_path = null;
			if(production_app_node != null && production_app_node.Count > 0)
			{
				foreach(XmlNode app in production_app_node)
				{
					mLinkMCM.mCurrentApplicationName = app.InnerText;
					// For example, home path "C:\mcm\" and name "bank" give
					// "C:\mcm\applications\production\bank.mcm".
					app_path = mLinkMCM.mApplicationHomePath+"applications\\production\\"+app.InnerText+".mcm";
					// A fresh document per file keeps the // queries in LoadApplicationXml from
					// seeing nodes of a previously loaded application.
					doc = new XmlDataDocument();
					mLinkMCM.LoadMCMFile(doc, app_path);
					LoadApplicationXml();
				}
			}
			if(development_app_node != null && development_app_node.Count > 0)
			{
				foreach(XmlNode app in development_app_node)
				{
					mLinkMCM.mCurrentApplicationName = app.InnerText;
					// Same as the production loop, but under the development folder.
					app_path = mLinkMCM.mApplicationHomePath+"applications\\development\\"+app.InnerText+".mcm";
					doc = new XmlDataDocument();
					mLinkMCM.LoadMCMFile(doc, app_path);
					LoadApplicationXml();
				}
			}
		}

		/// <summary>
		/// Inserts rows for mCurrentApplicationName from doc in this order: variables,
		/// recognitions, dialogs, prompts, scripts, then one application_list row. Elements read
		/// without a null check, such as name, category, value_type, concept, language, subject,
		/// disable_orient_recognition and plan, must be present, or InnerText throws.
		/// </summary>
		public void LoadApplicationXml()
        {
			XmlNode node = null;
			XmlNodeList value_nodes  = null;

			// load variables
			value_nodes  = doc.SelectNodes("//variable_list/variable");
            if (value_nodes != null && value_nodes.Count > 0)
            {
				StringBuilder sb_variable;
				string variable_name;
				string category;
				string value_type;
				string value;
				string audio_file_path;
				string is_business_variable;
				string business_variable_validation;
				string validation_range;
				foreach(XmlNode variable_node in value_nodes)
				{
					// Values are appended in the same order as this column list, one per column,
					// with the application name first.
					sb_variable  = new StringBuilder("INSERT INTO variable_list (application_name,variable_name,category,value_type,value,string_value_audio,is_business_variable,business_variable_validation,validation_range) VALUES (");

					sb_variable.Append("'"+EscapeSqlText(mLinkMCM.mCurrentApplicationName) + "',");

					node = variable_node.SelectSingleNode("name");
					variable_name = node.InnerText;
					sb_variable.Append("'" + EscapeSqlText(variable_name) + "'");
					node = variable_node.SelectSingleNode("category");
					category = node.InnerText;
					sb_variable.Append(",'" + EscapeSqlText(category) + "'");
					node = variable_node.SelectSingleNode("value_type");
					value_type = node.InnerText;
					sb_variable.Append(",'" + EscapeSqlText(value_type) + "'");
					
					node = variable_node.SelectSingleNode("value");
					if(node == null) sb_variable.Append(",''");
					else
					{
						value = node.InnerText;
						// Escaped inline to the same result as EscapeSqlText; neither replacement
						// creates the other character, so order does not matter: it's becomes
						// it''s.
						value = value.Replace("'", "''");
						value = value.Replace("\\", "\\\\");
						sb_variable.Append(",'" + value + "'");
					}
					
					node = variable_node.SelectSingleNode("string_value_audio");
					if(node == null) sb_variable.Append(",''");
					else
					{
						// The path is turned into an audio URL before it is escaped for SQL.
						audio_file_path = GetAudioUrlFromPath(node.InnerText);
						audio_file_path = audio_file_path.Replace("'", "''");
						audio_file_path = audio_file_path.Replace("\\", "\\\\");
						sb_variable.Append(",'" + audio_file_path + "'");
					}
					
					node = variable_node.SelectSingleNode("is_business_variable");
					if(node == null) sb_variable.Append(",0");
					else
					{
						is_business_variable = node.InnerText;
						// Only the exact text "true" stores 1; "True", "1" or a missing element
						// all store 0.
						is_business_variable = is_business_variable == "true" ? "1" : "0";
						sb_variable.Append("," + is_business_variable);
					}
					
					node = variable_node.SelectSingleNode("business_variable_validation");
					if(node == null) sb_variable.Append(",''");
					else
					{
						business_variable_validation = node.InnerText;
						sb_variable.Append(",'" + EscapeSqlText(business_variable_validation) + "'");
					}

					node = variable_node.SelectSingleNode("validation_range");
					if(node == null) sb_variable.Append(",''");
					else
					{
						validation_range = node.InnerText;
						validation_range = validation_range.Replace("'", "''");
						validation_range = validation_range.Replace("\\", "\\\\");
						sb_variable.Append(",'" + validation_range + "'");
					}
					sb_variable.Append(")");

					mDB.LogExecuteNonQuery(sb_variable.ToString());
				}
			}
			
			
			// load recognitions
			value_nodes = doc.SelectNodes("//recognition_list/recognition");
			if(value_nodes != null && value_nodes.Count > 0)
            {
				StringBuilder sb_recognition;
				string concept;
				string audio_file_path;
				string language;
				string syntax;
				string grammar_type;
				string grammar_variable;
				string grammar;
				string grammar_cache_duration;
				
				StringBuilder sb;
				string grammar_method;
				string ext;
				string grammar_path;
				foreach(XmlNode recognition_node in value_nodes)
				{
					sb_recognition = new StringBuilder("INSERT INTO recognition_list (" +
													"application_name,concept,concept_audio,recognition_language,grammar_method,grammar_syntax,grammar_type,"+
													"grammar_variable,grammar,grammar_cache_duration) VALUES ( ");
					
					sb_recognition.Append("'"+EscapeSqlText(mLinkMCM.mCurrentApplicationName) + "',");
					
					node = recognition_node.SelectSingleNode("concept");
					concept = node.InnerText;
					sb_recognition.Append("'" + EscapeSqlText(concept) + "'");
					node = recognition_node.SelectSingleNode("concept_audio");
					if(node == null) sb_recognition.Append(",''");
					else
					{
						audio_file_path = GetAudioUrlFromPath(node.InnerText);
						audio_file_path = audio_file_path.Replace("'", "''");
						audio_file_path = audio_file_path.Replace("\\", "\\\\");
						sb_recognition.Append(",'" + audio_file_path + "'");
					}
					node = recognition_node.SelectSingleNode("language");
					language = node.InnerText;
					sb_recognition.Append(",'" + EscapeSqlText(language) + "'");
					node = recognition_node.SelectSingleNode("grammar_method");
					grammar_method = node.InnerText;
					sb_recognition.Append(",'" + EscapeSqlText(grammar_method) + "'");
					node = recognition_node.SelectSingleNode("grammar_syntax");
					syntax = node.InnerText;
					sb_recognition.Append(",'" + EscapeSqlText(syntax) + "'");
					node = recognition_node.SelectSingleNode("grammar_type");
					grammar_type = node.InnerText;
					string final_grammar_type = grammar_type;
					// Either the recognition language or the default language being el-gr (any
					// case) turns literal and tag into file. So with default el-GR even an en-US
					// literal grammar is stored as file, and mDefaultLanguage must not be null.
					if(language.ToLower() == "el-gr" || mLinkMCM.mDefaultLanguage.ToLower() == "el-gr")
						if(grammar_type == "literal" || grammar_type == "tag")
							final_grammar_type = "file";
					sb_recognition.Append(",'" + EscapeSqlText(final_grammar_type) + "'");
					
					// GET GRAMMER FROM XML
					node = recognition_node.SelectSingleNode("grammar_variable");
					// A non-empty grammar_variable takes priority: it fills grammar_variable and
					// the grammar column is left empty; otherwise the grammar element is required.
					if(node != null  && node.InnerText.Length > 0)
					{
					    grammar_variable = node.InnerText;
						sb_recognition.Append(",'" + EscapeSqlText(grammar_variable) + "',''");
					}
					else
					{
						node = recognition_node.SelectSingleNode("grammar");
						grammar = node.InnerText;
						// Character reference text left in InnerText is turned into real
						// characters, and carriage returns are dropped, so the grammar can later
						// be split into lines on '\n' alone.
						grammar = grammar.Replace("&#xD;", "");
						grammar = grammar.Replace("&#xA;", "\n");
						grammar = grammar.Replace("&#x9;", "\t");
						grammar = grammar.Replace("\r","");
						
						// Update to generate dynamic grammar
						if((language.ToLower() == "el-gr" || mLinkMCM.mDefaultLanguage.ToLower() == "el-gr") && (grammar_type == "literal" || grammar_type == "tag"))
						{
							ext = null;
							// Unlisted types keep mSpeechRecognitionType as given, so "JSGF" gives
							// the folder name JSGF while the ToLower checks below still pick JSGF
							// output.
							switch(mLinkMCM.mSpeechRecognitionType.ToLower())
							{
								case "osr1":
									ext = "vxml";
									break;
								case "osr3":
									ext = "osr2";
									break;
								case "microsoft":
									ext = "mss";
									break;
								default:
									ext = mLinkMCM.mSpeechRecognitionType;
									break;
							}
							String directory_path;
							// Builds grammars\el-GR\<ext>\tags_and_literals under the home path,
							// creating each missing level.
							directory_path = mLinkMCM.mApplicationHomePath+"grammars\\el-GR";
							if(!Directory.Exists(directory_path))
								Directory.CreateDirectory(directory_path);
							directory_path = directory_path+"\\"+ext;
							if(!Directory.Exists(directory_path))
								Directory.CreateDirectory(directory_path);
							directory_path = directory_path+"\\tags_and_literals";
							if(!Directory.Exists(directory_path))
								Directory.CreateDirectory(directory_path);
							// For concept "balance" and ext "vxml" this is
							// ...\tags_and_literals\balance.grxml; only jsgf uses .sjv.
							grammar_path = directory_path+"\\"+concept;
							if(ext.ToLower() == "jsgf")
								grammar_path += ".sjv";
							else
								grammar_path += ".grxml";
							
							sb = null;
							switch(ext.ToLower())
							{
								case "vxml":
									// SRGS XML with one item per grammar line; the tag form puts
									// the semantic tag in an item attribute.
									sb = new StringBuilder("<?xml version=\"1.0\"?>\n" + 
										   "<grammar xmlns=\"http://www.w3.org/2001/06/grammar\" tag-format=\"swi-semantics/1.0\" xml:lang=\"el-GR\" version=\"1.0\" root=\"ROOT\">\n");
									if(grammar_type == "literal")
									{
										sb.Append("\t<rule id=\"ROOT\" scope=\"public\">\n");
										sb.Append("\t\t<one-of>\n");
										foreach(String grammar_item in grammar.Split('\n'))
										{
											String phrase = grammar_item.Trim();
											sb.Append("\t\t\t<item>"+phrase +"</item>\n");
										}
										sb.Append("\t\t</one-of>\n\t\t</rule>\n");
									}
									else if(grammar_type == "tag")
									{
										sb.Append("\t<rule id=\"ROOT\" scope=\"public\">\n");
										sb.Append("\t\t<one-of>\n");
										foreach(String grammar_item in grammar.Split('\n'))
										{
											String phrase = grammar_item.Trim();
											// For concept "balance" and line "my balance" this
											// writes <item tag="script_request='balance';">my
											// balance</item>.
											sb.Append("\t\t\t<item tag=\"script_request='"+concept+"';\">"+phrase+"</item>\n");
										}
										sb.Append("\t\t</one-of>\n\t\t</rule>\n");
									}
									sb.Append("</grammar>\n");
									break;
								case "osr2":
									// Same SRGS output as vxml except that the tag form uses a
									// child <tag> element instead of an attribute.
									sb = new StringBuilder("<?xml version=\"1.0\"?>\n" + 
										"<grammar xmlns=\"http://www.w3.org/2001/06/grammar\" tag-format=\"swi-semantics/1.0\" xml:lang=\"el-GR\" version=\"1.0\" root=\"ROOT\">\n");
									if(grammar_type == "literal")
									{
										sb.Append("\t<rule id=\"ROOT\" scope=\"public\">\n");
										sb.Append("\t\t<one-of>\n");
										foreach(String grammar_item in grammar.Split('\n'))
										{
											String phrase = grammar_item.Trim();
											sb.Append("\t\t\t<item>"+phrase+"</item>\n");
										}
										sb.Append("\t\t</one-of>\n\t\t</rule>\n");
									}
									else if(grammar_type == "tag")
									{
										sb.Append("\t<rule id=\"ROOT\" scope=\"public\">\n");
										sb.Append("\t\t<one-of>\n");
										foreach(String grammar_item in grammar.Split('\n'))
										{
											String phrase = grammar_item.Trim();
											sb.Append("\t\t\t<item><tag>script_request='"+concept+"'</tag>"+phrase+"</item>\n");
										}
										sb.Append("\t\t</one-of>\n\t\t</rule>\n");
									}
									sb.Append("</grammar>\n");
									break;
								case "jsgf":
									// JSGF text: for literal lines "yes" and "no" the rule becomes
									// public <script_request>= (yes | no) {return ($string)};
									sb = new StringBuilder("#JSGF V1.0 ISO-8859-7 el-GR;\n");
									sb.Append("grammar "+concept+";\n");
									if(grammar_type == "literal")
									{
										sb.Append("public <script_request>= (");
										bool is_first = true;
										foreach(String grammar_item in grammar.Split('\n'))
										{
											// Empty lines are skipped, and is_first keeps a
											// separator from appearing before the first
											// alternative.
											if(grammar_item.Length == 0)
												continue;
											if(is_first) is_first = false;
											else
												sb.Append(" | ");
											
											String phrase = grammar_item.Trim();
											sb.Append(phrase);
										}
										sb.Append(") {return ($string)};");
									}
									else if(grammar_type == "tag")
									{
										sb.Append("public <script_request>= (");
										bool is_first = true;
										foreach(String grammar_item in grammar.Split('\n'))
										{
											if(grammar_item.Length == 0)
												continue;
											if(is_first) is_first = false;
											else
												sb.Append(" | ");
											
											String phrase = grammar_item.Trim();
											sb.Append(phrase);
										}
										// The tag form returns the concept name instead of the
										// spoken string.
										sb.Append(") {"+concept+"};");
									}
									break;
								default:
									// Other recognizers (mss, lumenvox, ...) get the SRGS form of vxml.
									goto case "vxml";
							}
							// JSGF is written in ISO-8859-7 to match its header and every other
							// format in UTF-8 without a byte order mark; false overwrites any
							// existing file.
							StreamWriter sw = new StreamWriter(grammar_path, false, ext.ToLower()=="jsgf" ? Encoding.GetEncoding("iso-8859-7") : new UTF8Encoding(false));
							sw.Write(sb.ToString());
							sw.Close();
							// The leading '/' marks a generated file: the orient step prefixes
							// such paths with the grammar URL, language and recognizer folder.
							grammar = "/tags_and_literals/"+concept;
							if(ext.ToLower() == "jsgf")
								grammar += ".sjv";
							else
								grammar += ".grxml";
						}
						// END of dynamig grammar update
						grammar = grammar.Replace("'", "''");
						sb_recognition.Append(",'','" + grammar.Replace("\\", "\\\\") + "'");
					}
					// An empty or missing element falls back to MAX_CACHE_DURATION; non-numeric
					// text throws from Convert.ToInt32.
					node = recognition_node.SelectSingleNode("grammar_cache_duration");
					if(node != null)
					{
						grammar_cache_duration = node.InnerText;
						if(grammar_cache_duration.Length > 0)
							sb_recognition.Append(","+Convert.ToInt32(grammar_cache_duration).ToString());
						else
						{
							// else default to MAX_CACHE_DURATION
							sb_recognition.Append(","+mLinkMCM.MAX_CACHE_DURATION.ToString());
						}
					}
					else
					{
						// else default to MAX_CACHE_DURATION
						sb_recognition.Append(","+mLinkMCM.MAX_CACHE_DURATION.ToString());
					}
					sb_recognition.Append(")");
					
					mDB.LogExecuteNonQuery(sb_recognition.ToString());
				}
			}
				
			// load dialogs
			StringBuilder sb_dialog;
			// Each dialog becomes one dialog_list row; the full name goes in dialog_name and the
			// text inside its parentheses in bound_variable_list.
			value_nodes = doc.SelectNodes("//dialog_list/dialog");
			if(value_nodes != null && value_nodes.Count > 0)
            {
				string external_dialog_name;
				int index;
				string dialog_name;
				string subject;
				int last_index;
				int length;
				string recognition_concept;
				bool at_least_one;
				string list;
				string is_automatic;
				foreach(XmlNode dialog_node in value_nodes)
				{
					sb_dialog = new StringBuilder("INSERT INTO dialog_list (application_name,dialog_name,"+
					   "bound_variable_list,subject,prompt_list,ignore_user_input,"+
					   "dialog_recognition_list,disable_orient_recognition) VALUES (");
					   
					sb_dialog.Append("'"+EscapeSqlText(mLinkMCM.mCurrentApplicationName) + "',");

					node = dialog_node.SelectSingleNode("name");
					external_dialog_name = node.InnerText;
					sb_dialog.Append("'"+EscapeSqlText(external_dialog_name)+"'");
					// For "askfor(city,date)", '(' is at 6 so index becomes 7, ')' is at 16,
					// length is 9, and dialog_name becomes "city,date".
					index = external_dialog_name.IndexOf("(");
					if(index < 0)
						throw new System.Exception("AskFor dialog name: "+external_dialog_name+" must be of the form 'askfor(v1[,v2,v3])'");
					index ++;
					last_index = external_dialog_name.LastIndexOf(")");
					if(last_index < 0)
						throw new System.Exception("AskFor dialog name: "+external_dialog_name+" must be of the form 'askfor(v1[,v2,v3])'");

					length = last_index - index;
					dialog_name = external_dialog_name.Substring(index, length);
					sb_dialog.Append(",'"+EscapeSqlText(dialog_name)+"'");

					node = dialog_node.SelectSingleNode("subject");
					subject = node.InnerText;
					sb_dialog.Append(",'"+EscapeSqlText(subject)+"'");

					XmlNodeList prompt_nodes;
					prompt_nodes = dialog_node.SelectNodes("prompt_name_list/prompt_name");
					list = null;
					// Prompt names are comma-joined; with none, list stays null and EscapeSqlText
					// stores ''.
					foreach(XmlNode prompt_node in prompt_nodes)
					{
						if(list != null)
							list += ",";
						list += prompt_node.InnerText;
					}
					sb_dialog.Append(",'"+EscapeSqlText(list)+"'");
				
					XmlNodeList focus_nodes;
					at_least_one = false;
					focus_nodes = dialog_node.SelectNodes("focus_recognition_list/recognition_concept");
					list = null;
					foreach(XmlNode focus_node in focus_nodes)
					{
						if(list != null)
							list += ",";
						recognition_concept = focus_node.InnerText;
						// A "*" anywhere in the focus list stores ignore_user_input as 1 with an
						// empty recognition list, dropping the other concepts.
						if(recognition_concept == "*")
							at_least_one = true;
						list += recognition_concept;
					}
					if(at_least_one)
						sb_dialog.Append(",1,''");
					else
						sb_dialog.Append(",0,'"+EscapeSqlText(list)+"'");

					node = dialog_node.SelectSingleNode("disable_orient_recognition");
					is_automatic = node.InnerText;
					// Only "true" stores 1; any other text stores 0.
					is_automatic = is_automatic == "true" ? "1" : "0";
					sb_dialog.Append(","+is_automatic);

					sb_dialog.Append(")");

					mDB.LogExecuteNonQuery(sb_dialog.ToString());
					
				}
			}
			
			// load prompts
			StringBuilder sb_prompt;
			// Each prompt becomes one prompt_list row, but only if it has a say or say_variable
			// value.
			value_nodes = doc.SelectNodes("//prompt_list/prompt");
			if(value_nodes != null && value_nodes.Count > 0)
			{
				string prompt_name;
				string text;
				bool has_prompt;
				string variable;
				string audio_file_path;
				string file_list;
				string language;
				string prompt_audio_cache_duration;
				
				foreach(XmlNode prompt_node in value_nodes)
				{
					has_prompt = false;
					sb_prompt = new StringBuilder("INSERT INTO prompt_list (" +
					   "application_name,prompt_name,say,say_variable,audio_list,language,text_to_speech,volume,audio_cache_duration) VALUES (");

					sb_prompt.Append("'"+EscapeSqlText(mLinkMCM.mCurrentApplicationName) + "',");

					node = prompt_node.SelectSingleNode("name");
					prompt_name = node.InnerText;
					sb_prompt.Append("'"+EscapeSqlText(prompt_name)+"'");
					
					// A non-empty say takes priority; say_variable is then ignored and stored as
					// ''.
					node = prompt_node.SelectSingleNode("say");
					if(node != null && node.InnerText.Length > 0)
					{
						has_prompt = true;
						text = node.InnerText;
						text = text.Replace("'", "''");
						text = text.Replace("\\", "\\\\");
						sb_prompt.Append(",'" + text + "',''");
					}
					
					node = prompt_node.SelectSingleNode("say_variable");
					if(!has_prompt && node != null && node.InnerText.Length > 0)
					{
						has_prompt = true;
						variable = node.InnerText;
						sb_prompt.Append(",'',"+"'" + EscapeSqlText(variable) + "'");
					}
					
					// A prompt with neither value is reported through WriteError and gets no row;
					// loading continues with the next prompt.
					if(!has_prompt)
					{
						mLinkMCM.WriteError("Prompt "+prompt_name+" in the "+mLinkMCM.mCurrentApplicationName+" application does not have either an entry for 'say' or 'say_variable'","",0);
					}
					else
					{
						XmlNodeList audio_file_nodes;
						// With no matching file nodes, file_list stays null and the concatenation
						// below yields ''.
						audio_file_nodes = prompt_node.SelectNodes("say_audio_list/say_audio_file");
						if(audio_file_nodes == null)
							sb_prompt.Append(",''");
						else
						{
							file_list = null;
							foreach(XmlNode audio_file_node in audio_file_nodes)
							{
								if(file_list != null)
									file_list += ",";
								// Every file is converted to an audio URL and escaped before being
								// comma-joined.
								audio_file_path = GetAudioUrlFromPath(audio_file_node.InnerText);
								audio_file_path = audio_file_path.Replace("\\", "\\\\");
								audio_file_path = audio_file_path.Replace("'", "''");
								file_list += audio_file_path;
							}
							sb_prompt.Append(",'" + file_list + "'");
						}
						node = prompt_node.SelectSingleNode("language");
						if(node == null) sb_prompt.Append(",''");
						else
						{
							language = node.InnerText;
							sb_prompt.Append(",'" + EscapeSqlText(language) + "'");
						}

						node = prompt_node.SelectSingleNode("text_to_speech");
						if(node == null) sb_prompt.Append(",''");
						else
							sb_prompt.Append(",'" + EscapeSqlText(node.InnerText) + "'");
						
						node = prompt_node.SelectSingleNode("volume");
						// An empty volume element is stored as '' just like a missing one.
						if(node == null || node.InnerText.Length == 0)
							sb_prompt.Append(",''");
						else
							sb_prompt.Append(",'" + EscapeSqlText(node.InnerText) + "'");

						node = prompt_node.SelectSingleNode("prompt_audio_cache_duration");
						if(node != null)
						{
							prompt_audio_cache_duration = node.InnerText;
							if(prompt_audio_cache_duration.Length > 0)
								sb_prompt.Append(","+Convert.ToInt32(prompt_audio_cache_duration).ToString());
							else
							{
								// else default to MAX_CACHE_DURATION
								sb_prompt.Append(","+mLinkMCM.MAX_CACHE_DURATION.ToString());
							}
						}
						else
						{
							// else default to MAX_CACHE_DURATION
							sb_prompt.Append(","+mLinkMCM.MAX_CACHE_DURATION.ToString());
						}

						sb_prompt.Append(")");
						
						mDB.LogExecuteNonQuery(sb_prompt.ToString());
					}
				}
			}
			
			// load scripts
			StringBuilder sb_script;
			// Collects recognized goal concepts from every script of this application, duplicates
			// included, for the orient grammar.
			ArrayList recognition_goals;
			recognition_goals = new ArrayList();
			value_nodes = doc.SelectNodes("//script_list/script");
			if(value_nodes != null && value_nodes.Count > 0)
            {
				string script_name;
				string variable;
				string list;
				string recognition_concept;
				foreach(XmlNode script_node in value_nodes)
				{
					sb_script = new StringBuilder("INSERT INTO script_list (application_name,script_name,set_dependent_variable,recognized_goal_list,script_plan) VALUES (");

					sb_script.Append("'" + EscapeSqlText(mLinkMCM.mCurrentApplicationName) + "'");

					node = script_node.SelectSingleNode("name");
					script_name = node.InnerText;
					sb_script.Append(",'"+EscapeSqlText(script_name)+"'");

					node = script_node.SelectSingleNode("set_dependent_variable");
					if(node == null) sb_script.Append(",''");
					else
					{
						variable = node.InnerText;
						sb_script.Append(",'"+EscapeSqlText(variable)+"'");
					}
					XmlNodeList goal_nodes;
					goal_nodes = script_node.SelectNodes("recognized_goal_list/recognition_concept");
					// With flexible dialog disabled, the goal column is stored empty and no goals
					// are collected, which also skips the orient grammar below.
					if(!mLinkMCM.mDisableFlexibleDialog && goal_nodes != null)
					{
						list = null;
						foreach(XmlNode goal_node in goal_nodes)
						{
							if(list != null)
								list += ",";
							recognition_concept = goal_node.InnerText;
							recognition_goals.Add(recognition_concept);
							list += recognition_concept;
						}
						sb_script.Append(",'" + EscapeSqlText(list) + "'");
					}
					else
						sb_script.Append(",''");

					node = script_node.SelectSingleNode("plan");
					string plan = node.InnerText;
					// &amp; is decoded last so that "&amp;lt;" becomes "&lt;" and not "<"; SQL
					// escaping comes after all decoding.
					plan = plan.Replace("&#xD;", "");
					plan = plan.Replace("&#xA;", "\n");
					plan = plan.Replace("\r","");
					plan = plan.Replace("&#x9;", "\t");
					plan = plan.Replace("&quot;", "\"");
					plan = plan.Replace("&lt;", "<");
					plan = plan.Replace("&gt;", ">");
					plan = plan.Replace("&amp;", "&");
					plan = plan.Replace("'", "''");
					plan = plan.Replace("\\", "\\\\");
					
					// The flag is only ever set here, never cleared, so it stays true for the
					// later applications loaded by LoadXml.
					int recordIndex = plan.IndexOf("Record(");
					 if(recordIndex >=0) mLinkMCM.mIsRecordingInApp = true;
					
					sb_script.Append(",'"+plan+"')");

					mDB.LogExecuteNonQuery(sb_script.ToString());
				}
			}

			// generate basic_recognition for orient
			StringBuilder sb_application;
			// Builds one grammar fragment for each collected goal and stores their concatenation
			// as this application's orient_grammar.
			if(!mLinkMCM.mDisableFlexibleDialog && recognition_goals.Count > 0)
			{
				string s_grammar_file;
				int count;
				string orient_grammar;
				string s_grammar_file_name;
				
				s_grammar_file = null;
				count = 1;
				orient_grammar = null;
				// A goal listed by several scripts is visited once per listing and adds its
				// fragment each time.
				foreach(String goal in recognition_goals)
				{
					// Reads back the recognition row inserted earlier in this call; only the first
					// matching row is used, and a goal without one adds nothing.
					StringBuilder sb = new StringBuilder("SELECT grammar_type,grammar,recognition_language FROM recognition_list WHERE application_name='"+EscapeSqlText(mLinkMCM.mCurrentApplicationName)+"' AND concept='"+EscapeSqlText(goal)+"'");
					DataRow[] rows  = mDB.LogExecuteSQL(sb.ToString());
					if(rows != null && rows.Length > 0)
					{
						DataRow row = rows[0];
						string grammar_type =  row["grammar_type"].ToString();
						string grammar = row["grammar"].ToString().Trim();
						string recognition_language = row["recognition_language"].ToString();
						if(grammar_type == "file")
						{
							if(mLinkMCM.mVoiceGatewayServer == "envox")
								s_grammar_file = envox_s_file_grammar;
							else
								s_grammar_file = s_file_grammar;
							// A grammar starting with '/' is a generated file path and must be
							// non-empty; others are used as given.
							if(grammar[0] == '/')
							{
								s_grammar_file_name = "<url/>/grammars/";
								// For el-GR with recognition type "osr3", the source becomes
								// <url/>/grammars/el-GR/OSR2/tags_and_literals/balance.grxml;
								// <url/> is left in place here.
								if(recognition_language != null && recognition_language != "default")
									s_grammar_file_name += recognition_language;
								else
									s_grammar_file_name += mLinkMCM.mDefaultLanguage;
								if(mLinkMCM.mSpeechRecognitionType == "osr2" || mLinkMCM.mSpeechRecognitionType == "osr3")
									s_grammar_file_name += "/OSR2";
								else if(mLinkMCM.mSpeechRecognitionType == "jsgf" )
									s_grammar_file_name += "/JSGF";
								else if(mLinkMCM.mSpeechRecognitionType == "lumenvox")
									s_grammar_file_name += "/Lumenvox";
								else
									s_grammar_file_name += "/VXML";
								s_grammar_file = s_grammar_file.Replace("<speech_grammar/>",s_grammar_file_name+grammar);
							}
							else
								s_grammar_file = s_grammar_file.Replace("<speech_grammar/>",grammar);
						}
						else if(grammar_type == "inline")
							s_grammar_file = grammar;
						else if(grammar_type == "builtin")
						{
							if(mLinkMCM.mVoiceGatewayServer == "envox")
								s_grammar_file  = envox_s_builtin_grammar;
							else
								s_grammar_file  = s_builtin_grammar;
							
							// Only a name starting with dtmf is switched: "dtmf?length=4" becomes
							// src="builtin:dtmf/digits?length=4" with mode="dtmf".
							int pos = grammar.IndexOf("dtmf");
							if(pos == 0)
							{
								grammar = grammar.Replace("dtmf","digits");
								s_grammar_file  = s_grammar_file.Replace("mode=\"voice\"","mode=\"dtmf\"");
								s_grammar_file  = s_grammar_file.Replace("builtin:grammar","builtin:dtmf");
							}
							s_grammar_file  = s_grammar_file.Replace("<speech_grammar/>",grammar);
						}
						else if(grammar_type == "literal")
						{
 						  // Splits the trimmed grammar on '\n' into items: "yes\nno" gives items
 						  // yes and no, the final line being added in the else branch, which sets
 						  // indexEnd to -1 to stop the loop.
 						  s_grammar_file = s_inline_grammar;

						  String builtin_grammar = "";
						  builtin_grammar += "\t<rule id=\"<root_name/>\" scope=\"public\">\n";
						  builtin_grammar += "\t\t<one-of>\n";
						  int index1 = 0;
						  int indexEnd;
						  do
						  {
						    indexEnd = grammar.IndexOf("\n",index1);
						    
						    if(indexEnd >= 1)
						    {
						      String gr = grammar.Substring(index1,indexEnd-index1);
						      builtin_grammar += "\t\t\t<item>" + gr + "</item>\n";
						      index1 = indexEnd + 1;
						    }
						    else
						    {
						       if(index1 < grammar.Length)
						       { 
						         String gr = grammar.Substring(index1,grammar.Length-index1);
						          builtin_grammar += "\t\t\t<item>" + gr + "</item>\n";
						         indexEnd = -1;
						       } 
						    }

						  }while(indexEnd >= 1);
						
						  builtin_grammar += "\t\t</one-of>\n";
						  builtin_grammar += "\t\t</rule>\n";

						  s_grammar_file = s_grammar_file.Replace("<speech_grammar/>",builtin_grammar);
						}
						else if(grammar_type == "tag")
						{
						  // Same line split as literal, but each item is tagged with the goal,
						  // e.g. <item tag="user_request='balance';">my balance</item>.
						  s_grammar_file = s_inline_grammar;

						  String builtin_grammar = "";
						  builtin_grammar += "\t<rule id=\"<root_name/>\" scope=\"public\">\n";
						  builtin_grammar += "\t\t<one-of>\n";
						  int index1 = 0;
						  int indexEnd;
						  do
						  {
						    indexEnd = grammar.IndexOf("\n",index1);
						    
						    if(indexEnd >= 1)
						    {
						      String gr = grammar.Substring(index1,indexEnd-index1);
						      builtin_grammar += "\t\t\t<item tag=\"user_request='" + goal + "';\">" + gr + "</item>\n";
						      index1 = indexEnd + 1;
						    }
						    else
						    {
						       if(index1 < grammar.Length)
						       { 
						         String gr = grammar.Substring(index1,grammar.Length-index1);
						         builtin_grammar += "\t\t\t<item tag=\"user_request='" + goal + "';\">" + gr + "</item>\n";
						         indexEnd = -1;
						       } 
						    }

						  }while(indexEnd >= 1);
						
						  builtin_grammar += "\t\t</one-of>\n";
						  builtin_grammar += "\t\t</rule>\n";

						  s_grammar_file = s_grammar_file.Replace("<speech_grammar/>",builtin_grammar);
						}
						
						if(grammar_type == "tag" || grammar_type == "literal")
						{
							if(mLinkMCM.mVoiceGatewayServer == "voicegenie")
								s_grammar_file = s_grammar_file.Replace("<grammar_attribute/>",voicegenie_grammar_attribute);
							else
								s_grammar_file = s_grammar_file.Replace("<grammar_attribute/>",grammar_attribute);
							// count only advances for literal and tag fragments, so the first two
							// of them get roots ORIENT1 and ORIENT2 even if a file grammar lies
							// between them.
							String sCount = count.ToString();
							count ++;
							s_grammar_file = s_grammar_file.Replace("<root_name/>","ORIENT"+sCount);
						}
						
						// The recognition language wins unless it is null or "default", in which
						// case the default language fills every <language/> tag.
						if(recognition_language != null && recognition_language != "default")
							s_grammar_file = s_grammar_file.Replace("<language/>",recognition_language);
						else
							s_grammar_file = s_grammar_file.Replace("<language/>",mLinkMCM.mDefaultLanguage);
						// orient_grammar starts null; concatenating onto null yields just the
						// fragment.
						orient_grammar += s_grammar_file;
					}
				}
				// The orient grammar is escaped once as a whole before being stored with the
				// application row.
				sb_application = new StringBuilder("INSERT INTO application_list (application_name,orient_grammar) VALUES ");
				
				sb_application.Append("('"+EscapeSqlText(mLinkMCM.mCurrentApplicationName)+"'"); 
				if(orient_grammar != null && orient_grammar.Length > 0)
				{
					orient_grammar = orient_grammar.Replace("'", "''");
					orient_grammar = orient_grammar.Replace("\\", "\\\\");
					sb_application.Append(",'" + orient_grammar + "'");
				}
				else
					sb_application.Append(",''"); 
				sb_application.Append(")");
				mDB.LogExecuteNonQuery(sb_application.ToString());
			}
			else
			{
				// Without goals, or with flexible dialog disabled, the application row is inserted
				// without an orient grammar.
				sb_application = new StringBuilder("INSERT INTO application_list (application_name) VALUES ");
				sb_application.Append("('"+EscapeSqlText(mLinkMCM.mCurrentApplicationName)+"')"); 
				mDB.LogExecuteNonQuery(sb_application.ToString());
			}
		}
		
		/// <summary>
		/// Doubles backslashes and single quotes for use inside a quoted SQL literal: O'B\x becomes
		/// O''B\\x; null becomes "".
		/// </summary>
		private static string EscapeSqlText(string value)
		{
			if(value == null)
				return "";
			return value.Replace("\\", "\\\\").Replace("'", "''");
		}
		
		/// <summary>
		/// Rewrites the value attribute that follows the first key="&lt;key&gt; in the file text:
		/// key="ConnectionString" value="old" becomes value="&lt;value_string&gt;", inserted as
		/// given. The whole file is read, changed in memory, and written back.
		/// </summary>
		private void UpdateWebConfig(string config_path, string key, string value_string)
		{
			StreamReader sr = File.OpenText(config_path);
			string cfg_string = sr.ReadToEnd();
			sr.Close();
			
			String sub_string = "key=\""+key;
			int index = cfg_string.IndexOf(sub_string,0);
			index += sub_string.Length;
			sub_string = "value=\"";
			index = cfg_string.IndexOf(sub_string, index);
			index += sub_string.Length;
			int new_index = cfg_string.IndexOf("\"",index);
			// An empty existing value removes nothing, and the new text is just inserted between
			// the quotes.
			if(new_index - index > 0)
				cfg_string = cfg_string.Remove(index, new_index-index);
			cfg_string = cfg_string.Insert(index,value_string);
			
			StreamWriter sw = File.CreateText(config_path);
			sw.Write(cfg_string);
			sw.Close();
		}
		
		/// <summary>
		/// Turns a local audio path into a relative URL below the last audio\ folder. For example,
		/// with default language el-GR, "C:\app\audio\en-US\hi.wav" gives "el-GR/hi.wav". The text
		/// after audio\ must contain another backslash, since the language is taken up to it.
		/// </summary>
		public string GetAudioUrlFromPath(string local_audio_path)
		{
			String home = "audio\\";
			int index = local_audio_path.LastIndexOf(home)  ;
			if(index >= 0)
			{
				index += home.Length;
				String url = local_audio_path.Substring(index,local_audio_path.Length-index);
				index = url.IndexOf("\\");
				String language = url.Substring(0, index);
				// The sounds folder keeps its name; any other language folder is replaced by the
				// default language.
				if(language != "sounds" && mLinkMCM.mDefaultLanguage != language)
				url = mLinkMCM.mDefaultLanguage + url.Substring(index,url.Length-index);
				url = url.Replace("\\\\","/");
				url = url.Replace("\\","/");
				if(url[0] == '/')
					url = url.Remove(0,1);
				// A URL containing a space is URL-encoded as a whole, slashes included.
				if(url.IndexOf(" ") >= 0)
					return HttpUtility.UrlEncode(url);
				else
					return url;
			}
			else
				if(local_audio_path.IndexOf(" ") >= 0)
					return HttpUtility.UrlEncode(local_audio_path);
				else
					return local_audio_path;
		}
		
		/// <summary>
		/// Returns the text of the first node matching xpath in doc, or "" when the node is missing
		/// or empty.
		/// </summary>
		public string GetStringValue(string xpath)
		{
			XmlNode node = doc.SelectSingleNode(xpath);
			return node != null && node.InnerText.Length > 0 ? node.InnerText : "";
		}
        /// <summary>
        /// Only "true" or "enabled" give true; a missing node or any other text gives false.
        /// </summary>
        private bool GetBoolValue(string xpath)
        {
			XmlNode node = doc.SelectSingleNode(xpath);
			return node == null ? false : node.InnerText == "true" || node.InnerText == "enabled" ? true : false;
        }
        /// <summary>
        /// Returns -1 for a missing or empty node, which callers treat as "not set"; non-numeric
        /// text throws from Convert.ToInt32.
        /// </summary>
        private int GetIntValue(string xpath)
        {
			XmlNode node = doc.SelectSingleNode(xpath);
			return node != null && node.InnerText.Length > 0 ? Convert.ToInt32(node.InnerText) : -1;
        }
	}
}
