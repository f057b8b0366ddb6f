using System;
using System.IO;
using System.Net;
using System.Xml;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace LinkMCM30
{
	/// <summary>
	/// Links a project file: loads its configuration and applications (and the applications it
	/// links) into the session and application databases, compiles its script into the .dll beside
	/// it and answers a metaphor_project_linker document whose result is "ok" or "errors".
	/// One instance may link many files in turn; Link resets what the loading never clears.
	/// </summary>
	public class LinkMCM
	{
		public string BRANELOR_VERSION = "30";
		public int MAX_CACHE_DURATION = 86400;
		public DB mDB;
		protected Xml mXml;
		protected XmlDocument mResult;

		public string mApplicationName;
		public string mCurrentApplicationName;
		public string mApplicationHomePath;
		public bool mIsLinkedApplication;
		public string mApplicationVersion;
		public string mApplicationPhoneNumber;
		public string mInitSpeechInterfaceFile;
		public string mPhoneNetwork;
		public string mCallDirection;
		public string mCTIServer;
		public bool mUseECR;
		public string mSpeechInterfaceType;
		public string mVoiceGatewayServer;
		public string mVoiceGatewayDomain;
		public string mVoiceGatewayUser;
		public string mVoiceGatewayPassword;
		public string mWebPageType;
		public bool mSyncAppServer;
		public string mAppServerPlatform;
		public string mAppServerDomain;
		public string mSpeechRecognitionType;
		public string mTTSType;
		public string mDefaultLanguage;
		public string mDefaultVoice;
		public string mDatabaseServer;
		public string mLogDBConnectionString;
		public string mSessionDBConnectionString;
		public string mCallLogType;
		public string mInterfaceLog;
		public int mGatewayCacheDuration;
		public bool mEnableHtmlDebug;
		public bool mDisableFlexibleDialog;
		public int mSessionTimeout;
		public bool mIsRecordingInApp;

		/// <summary>
		/// Opens nothing; Link does the work.
		/// </summary>
		public LinkMCM()
		{
		}

		/// <summary>
		/// The rows of each application are replaced, never added to, so linking twice gives the
		/// same rows. Any failure becomes an error entry and ends the link; the result is always
		/// answered.
		/// </summary>
		public XmlDocument Link(string mcmPath)
		{
			mResult = new XmlDocument();
			mResult.AppendChild(mResult.CreateElement("metaphor_project_linker"));
			mAppServerDomain = "";
			mIsRecordingInApp = false;
			mDatabaseServer = null;
			bool session_open = false;
			bool log_open = false;
			try
			{
				mApplicationHomePath = GetApplicationHome();
				mDB = new DB(this);
				mXml = new Xml(this);
				LoadMCMFile(mXml.doc, mcmPath);

				mDatabaseServer = mXml.GetStringValue("//database_server");
				mLogDBConnectionString = mXml.GetStringValue("//log_db_connection_string");
				mSessionDBConnectionString = mXml.GetStringValue("//session_db_connection_string");
				session_open = mDB.OpenSessionDatabase();
				if(!session_open)
				{
					WriteError("The session database metaphor_sessions" + BRANELOR_VERSION + " could not be opened", "", 0);
					return mResult;
				}
				// A changed user or password replaces the server's row instead of failing as a duplicate.
				foreach(XmlNode node in mXml.doc.SelectNodes("//app_server_list/app_server/app_server_domain"))
					mDB.SessionExecuteNonQuery("DELETE FROM app_servers WHERE app_server_domain=?", node.InnerText);

				mXml.LoadConfigurationFromXml(mcmPath);

				// The application's database and the tables of both application schemas, the linker's
				// and the runtime's, are made where missing (CREATE ... IF NOT EXISTS).
				if(mDatabaseServer == "mysql" && mLogDBConnectionString.Length == 0)
					mDB.SessionExecuteNonQuery("CREATE DATABASE IF NOT EXISTS `" + mApplicationName + "` CHARACTER SET utf8mb4");
				log_open = mDB.OpenLogDatabase(mApplicationName);
				if(!log_open)
				{
					WriteError("The database of application " + mApplicationName + " could not be opened", "", 0);
					return mResult;
				}
				foreach(string schema in new string[] {"application.sql", "branelor_application.sql"})
				{
					StreamReader sr = new StreamReader(typeof(LinkMCM).Assembly.GetManifestResourceStream(schema));
					string sql = Regex.Replace(sr.ReadToEnd(), "(?m)^\\s*--.*$", "");
					sr.Close();
					foreach(string statement in sql.Split(';'))
						if(statement.Trim().Length > 0)
							mDB.LogExecuteNonQuery(statement);
				}

				// The dashboard finds the application's database and configuration through these rows.
				mDB.SessionExecuteNonQuery("DELETE FROM call_log_databases WHERE application=?", mApplicationName);
				mDB.SessionExecuteNonQuery("INSERT INTO call_log_databases (application, log_db_connection_string) VALUES (?,?)", mApplicationName, mDB.LogConnectionString);
				mDB.LogExecuteNonQuery("DELETE FROM configuration");
				foreach(XmlNode node in mXml.doc.SelectNodes("/metaphor_project/configuration/*"))
					if(node.SelectSingleNode("*") == null)
						mDB.LogExecuteNonQuery("INSERT INTO configuration (configuration, value) VALUES (?,?)", node.Name, node.InnerText);

				XmlNodeList linked = mXml.doc.SelectNodes("//production_applications/application_name | //development_applications/application_name");
				string[] names = new string[linked.Count + 1];
				names[0] = mApplicationName;
				for(int i = 0; i < linked.Count; i++)
					names[i + 1] = linked[i].InnerText;
				foreach(string table in new string[] {"variable_list", "recognition_list", "dialog_list", "prompt_list", "script_list", "application_list"})
					foreach(string name in names)
						mDB.LogExecuteNonQuery("DELETE FROM " + table + " WHERE application_name=?", name);

				mXml.LoadXml();

				MidaTec.MCMCompiler compiler = new MidaTec.MCMCompiler();
				compiler.process(mcmPath, true, true, true);
				foreach(object message in compiler.Messages)
					AddResultNode("compilerError", message.ToString());
			}
			catch(Exception e)
			{
				WriteError(e.Message, "", 0);
			}
			finally
			{
				if(session_open) mDB.SessionClose();
				if(log_open) mDB.LogClose();
				bool errors = mResult.SelectSingleNode("//error | //compilerError") != null;
				AddResultNode("result", errors ? "errors" : "ok");
			}
			return mResult;
		}

		/// <summary>
		/// Project files are plain XML.
		/// </summary>
		public XmlDocument DecryptMCMFile(string path)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(path);
			return doc;
		}

		public void SaveMCMFile(XmlDocument doc, string path)
		{
			doc.Save(path);
		}

		public void LoadMCMFile(XmlDocument doc, string path)
		{
			doc.Load(path);
		}

		/// <summary>
		/// The registry value Home of this version, ending in a backslash.
		/// </summary>
		public string GetApplicationHome()
		{
			using(RegistryKey regkey = Registry.LocalMachine.OpenSubKey("Software\\Metaphor Solutions\\MCM" + BRANELOR_VERSION))
			return regkey.GetValue("Home").ToString() + "\\";
		}

		/// <summary>
		/// The first IPv4 address of this machine, "" when none is found.
		/// </summary>
		public string GetLocalIPAddress()
		{
			try
			{
				foreach(IPAddress address in Dns.GetHostEntry(Dns.GetHostName()).AddressList)
					if(address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
						return address.ToString();
			}
			catch(Exception)
			{
			}
			return "";
		}

		/// <summary>
		/// Adds an error entry to the result; the script name and line are left out when not known.
		/// </summary>
		public void WriteError(string message, string script_name, int line_number)
		{
			XmlNode error = AddResultNode("error", null);
			AddChild(error, "message", message);
			if(script_name != null && script_name.Length > 0)
				AddChild(error, "script_name", script_name);
			if(line_number > 0)
				AddChild(error, "line_number", line_number.ToString());
		}

		protected XmlNode AddResultNode(string name, string text)
		{
			return AddChild(mResult.DocumentElement, name, text);
		}

		protected XmlNode AddChild(XmlNode parent, string name, string text)
		{
			XmlNode node = mResult.CreateElement(name);
			if(text != null)
				node.InnerText = text;
			return parent.AppendChild(node);
		}
	}
}
