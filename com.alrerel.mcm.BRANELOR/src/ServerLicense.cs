/*
 * Checks the server's product license and reports the outcome. The license XML is read either from
 * an encrypted file under the application home folder or from a license table in the session
 * database. It is then tested against the evaluation period, clock rollback, expiry date,
 * concurrent call count, version and allowed application. Init must be called first with the
 * shared Interface, because failures either set its mLicenseError (html interface type) or throw.
 * A "link" check also stamps today's date into the license and writes it back to both the file and
 * the database, and a later "run" check reads the database copy.
 */
using System;
using System.IO;
using System.Web;
using System.Data;
using System.Data.Odbc;
using System.Xml;
using System.Diagnostics;
using System.Text;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace com.alrerel.mcm.BRANELOR
{
    public class ServerLicense
    {
        /// <summary>
        /// Supplies BRANELOR_VERSION, used as an integer for the version check and as part of the
        /// registry key for the home folder.
        /// </summary>
        protected Constants mConstants;
        protected Interface mInterface;
		/// <summary>
		/// Set by ReadLicenseFile to whichever key decrypted the file, so a "link" check
		/// re-encrypts with that same key to lic_path, which ReadLicenseFile also sets.
		/// </summary>
		protected string password;
		protected string lic_path;

		public ServerLicense()
        {
            mConstants = new Constants(); 
        }

        public void Init(Interface cInterface)
        {
            mInterface = cInterface;
        }

		/// <summary>
		/// Fills the serial number of the volume whose root is given; only that serial is used
		/// here.
		/// </summary>
		[DllImport("kernel32.dll")]//Windows function to get volume serial number
		private static extern long GetVolumeInformation
		(
		  string PathName,
		  StringBuilder VolumeNameBuffer,
          uint VolumeNameSize,
		  ref uint VolumeSerialNumber,
          ref uint MaximumComponentLength,
          ref uint FileSystemFlags,
		  StringBuilder FileSystemNameBuffer,
          uint FileSystemNameSize
		);

		/// <summary>
		/// Runs IsServerLicenseOK with an empty request type, so the license comes from the file
		/// and is not rewritten. Returns an XML string holding the version, an optional event or
		/// error, and a result of "ok" or "error".
		/// </summary>
		public string CheckLicense(string fileName)
		{
			XmlDocument xmldoc = new XmlDocument();
			System.Xml.XmlNode licenseCheckNode = xmldoc.CreateNode(System.Xml.XmlNodeType.Element, "metaphor_license_check", "");
			// Inserting a dot at index 1 turns a version such as "45" into "4.5" for display.
			string branelor_version = mConstants.BRANELOR_VERSION.Insert(1, ".");
			System.Xml.XmlNode branelorVersionNode = xmldoc.CreateNode(System.Xml.XmlNodeType.Element, "version", "");
			branelorVersionNode.InnerText = branelor_version;
			licenseCheckNode.AppendChild(branelorVersionNode);
			System.Xml.XmlNode resultNode = xmldoc.CreateNode(System.Xml.XmlNodeType.Element, "result", "");
			string appID = null;
			// The application id is the file name without its folder, e.g. "apps\demo.xml" gives
			// apploc 4, then 5, and the id "demo.xml".
			int apploc = fileName.LastIndexOfAny("/\\".ToCharArray());
			if (apploc >= 0)
			{
				apploc++;
				appID = fileName.Substring(apploc, (fileName.Length - apploc));
			}
			else
				appID = fileName;
			if (!IsServerLicenseOK(appID, ""))
			{
				branelor_version = mConstants.BRANELOR_VERSION;
				branelor_version = branelor_version.Insert(1, ".");
				System.Xml.XmlNode errorNode = xmldoc.CreateNode(System.Xml.XmlNodeType.Element, "error", "");
				// IsServerLicenseOK returns false at once when Init was never called, so there is
				// no Interface to hold an error text.
				if (null == mInterface)
					errorNode.InnerText = "Error: CheckLicense has not been correctly initialized";
				else
					errorNode.InnerText = mInterface.mLicenseError;
				licenseCheckNode.AppendChild(errorNode);
				resultNode.InnerText = "error";
			}
			else
			{
				// mLicenseMessage is set only by a "link" check, so it carries a near-expiry
				// warning left on the shared Interface.
				if (null != mInterface.mLicenseMessage)
					if (mInterface.mLicenseMessage.Length > 0)
					{
						System.Xml.XmlNode eventNode = xmldoc.CreateNode(System.Xml.XmlNodeType.Element, "event", "");
						eventNode.InnerText = mInterface.mLicenseMessage;
						licenseCheckNode.AppendChild(eventNode);
					}
				resultNode.InnerText = "ok";
			}
			licenseCheckNode.AppendChild(resultNode);
			xmldoc.AppendChild(licenseCheckNode);
			StringWriter sw = new StringWriter();
			xmldoc.Save(sw);
			return sw.ToString();
		}

		/// <summary>
		/// request_type "run" reads the database copy, enforces the called-number and
		/// concurrent-session limits and skips the application check. "link" adds an expiry warning
		/// and writes the updated license back. Any other value only reads the file. Every
		/// exception inside the try, including the specific ones thrown there, ends in the generic
		/// "not valid" message. The specific texts survive only through mLicenseError on the html
		/// path.
		/// </summary>
		public bool IsServerLicenseOK(string current_application_id, string request_type)
		{
			string xmlString = null;
			XmlDocument docXML = null;
			if (mInterface == null)
				return false;
			try
			{
				bool is_eval = false;
				if (request_type == "run")
					xmlString = GetLicenseFromDatabase();
				else
				{
					// Returns null only when the file is missing and the interface type is html,
					// and mLicenseError already holds the reason.
					xmlString = ReadLicenseFile(ref is_eval);
					if (xmlString == null) return false;
				}

				docXML = new XmlDocument();
                docXML.LoadXml(xmlString);

				System.Xml.XmlNode node = docXML.SelectSingleNode("//type");	  
				string license_type = node.InnerText;
				// is_eval may already be true because the file opened with the evaluation key; a
				// type containing "eval" also marks it.
				if (license_type.IndexOf("eval") >= 0)
					is_eval = true;
				// Evaluation and "dev" licenses may run non-html interfaces only when the called
				// number is at most one character long.
				if (request_type == "run")
					if (is_eval || (license_type.IndexOf("dev") >= 0))
						if ((mInterface.mSpeechInterfaceType != null) &&
						    (mInterface.mSpeechInterfaceType != "html") &&
						    (mInterface.mCalledPhone.Length > 1))
			                throw new Exception("Your license can not run an application" +
			                    " with a DNIS greater than 1 digit. To purchase an BRANELOR license" +
			                    " with DNIS greater than 1 digit" +
			                                    " go to https://www.licensing.example/MCM/MCMPurchase.aspx");

				if (is_eval)
				{
					// Registry values "1" and "2" hold tick counts for the start and end of the
					// evaluation period. A missing key leaves eval_regkey null, and the resulting
					// exception falls to the generic message.
					string eval_reg = @"CLSID\{54321316-14C5-39F6-8E05-375B637BC0EC}";
					RegistryKey eval_regkey = Registry.ClassesRoot.OpenSubKey(eval_reg);
					string time_value = eval_regkey.GetValue("1").ToString();
					DateTime start_time = new DateTime(Convert.ToInt64(time_value));
					if (DateTime.Now < start_time)
						{
						string more = " To purchase an BRANELOR license" +
			                          " go to https://www.licensing.example/MCM/MCMPurchase.aspx.";
						throw new Exception("Time clock was tampered with."+ more);
						}
					time_value = eval_regkey.GetValue("2").ToString();
					DateTime stop_time = new DateTime(Convert.ToInt64(time_value));
					if (DateTime.Now > stop_time)
						{
						string more = " To purchase an BRANELOR license" +
			                          " go to https://www.licensing.example/MCM/MCMPurchase.aspx.";
						throw new Exception("BRANELOR evaluation license has expired."+ more);
						}
				}
				// An empty time_stamp rejects the license. A last-use date later than now is taken
				// as a clock set back.
				node = docXML.SelectSingleNode("//time_stamp");
				if (node.InnerText.Length == 0)
					{
					string more = " To purchase an BRANELOR license" +
		                          " go to https://www.licensing.example/MCM/MCMPurchase.aspx.";
					throw new Exception("Evaluation license is only valid once."+ more);
					}
				DateTime valid_time = DateTime.Parse(node.InnerText);
				if (DateTime.Now < valid_time)
					{
					string more = " To purchase an BRANELOR license" +
		                          " go to https://www.licensing.example/MCM/MCMPurchase.aspx.";
					throw new Exception("Wrong time clock."+ more);
					}
				// Stamps today's date, which is persisted only by a "link" check after the try.
				node.InnerText = DateTime.Now.ToShortDateString();
				node = docXML.SelectSingleNode("//expiration_date");	  
				string expire = node.InnerText;
				DateTime expire_date = DateTime.Parse(expire);
				DateTime start_date = DateTime.Now;
				// A date-only expiration parses to midnight, so the license fails from the start
				// of that day.
				if (start_date > expire_date)
					{
					string more = " To purchase an BRANELOR license" +
		                          " go to https://www.licensing.example/MCM/MCMPurchase.aspx.";
                    string message = "The expiration date of this license: "
                        + expire_date.ToString()
                        + " has been exceeded." + more;
					if (mInterface.mSpeechInterfaceType == "html")
                           {
						mInterface.mLicenseError = message;
						return false;
                           }
					throw new Exception(message);
					}
				if (request_type == "link")
				{
					// ts.Days truncates. With 3.5 days left, Days is 3 and the message says 4
					// days. Under 24 hours gives Days 0 and "1 day".
					TimeSpan ts = expire_date - start_date;
					string more = " To purchase an BRANELOR license" +
		                          " go to https://www.licensing.example/MCM/MCMPurchase.aspx.";
					if ((ts.Days > 0) && (ts.Days < 5))
					{
						int days = ts.Days + 1;
						mInterface.mLicenseMessage = "Your BRANELOR license will expire in " +
                            days.ToString() + " days." + more;
					}
					else if (ts.Days == 0)
						mInterface.mLicenseMessage = "Your BRANELOR license will expire in 1 day." + more;
				}

				node = docXML.SelectSingleNode("//licenses");	  
				int licenses = Convert.ToInt32(node.InnerText);
				// Only non-html sessions count, and only while the session database is open. A
				// count equal to licenses still passes.
				if ((request_type == "run") && (mInterface.mDB.SessionDB.State == ConnectionState.Open))
				{
					string select = "SELECT COUNT(*) FROM sessions WHERE interface_type NOT LIKE 'html'";
                    int conns = Convert.ToInt32(mInterface.mDB.SessionExecuteScalar(select));
					if (conns > licenses)
					{
						string more = " To purchase an BRANELOR license" +
		                          " go to https://www.licensing.example/MCM/MCMPurchase.aspx.";
                        string message = "The number of concurrent calls allowed by this license: "
                            + licenses.ToString() +
                               " has been exceeded." + more;
						if (mInterface.mSpeechInterfaceType == "html")
                               {
							mInterface.mLicenseError = message;
							return false;
                               }
						throw new Exception(message);
					}
				}

				node = docXML.SelectSingleNode("//version");
				int license_version = Convert.ToInt32(node.InnerText);
				// The license version must be at least the program's integer version.
				int branelor_version = Convert.ToInt32(mConstants.BRANELOR_VERSION);
				if (branelor_version > license_version)
				{
					string more = " To purchase an BRANELOR license" +
		                          " go to https://www.licensing.example/MCM/MCMPurchase.aspx.";
                    string message = "The version of this license: "
                        + license_version.ToString()
                        + " has been exceeded." + more;
					if (mInterface.mSpeechInterfaceType == "html")
                           {
						mInterface.mLicenseError = message;
						return false;
                           }
					throw new Exception(message);
				}
				bool applicationOK = false;
				// The application list is checked only for non-"run" requests with a non-empty id.
				// An entry of "*" allows any application.
				if ((request_type == "run") || (current_application_id == null) || (current_application_id.Length == 0))
					applicationOK = true;
				else if (current_application_id.Length > 0)
				{
					System.Xml.XmlNodeList nodes = docXML.SelectNodes("//application");
					foreach (System.Xml.XmlNode wConstraint in nodes)
					{
						string allowed_id = wConstraint.InnerText;
						if ((allowed_id == "*") || (allowed_id == current_application_id))
						{
							applicationOK = true;
							break;
						}
					}
				}
				if (applicationOK == false)
				{
					string more = " To purchase an BRANELOR license" +
		                          " go to https://www.licensing.example/MCM/MCMPurchase.aspx.";
					string message = "The application: " + current_application_id
                        + " is not allowed by your MCM license." + more;
					if (mInterface.mSpeechInterfaceType == "html")
                           {
						mInterface.mLicenseError = message;
						return false;
                           }
					throw new Exception(message);
				}
			}
			catch (Exception) {
				string more = " To purchase an BRANELOR license" +
	                          " go to https://www.licensing.example/MCM/MCMPurchase.aspx.";
				string message = "The MCM license file is not valid." + more;
				if (mInterface.mSpeechInterfaceType == "html")
                       {
					mInterface.mLicenseError = message;
					return false;
                       }
				throw new Exception(message);
			}	  
			// After every check passes, "link" saves the document with its new time_stamp to the
			// file under the same password and replaces the database copy.
			if (request_type == "link")
			{
				StringWriter sw = new StringWriter();
				docXML.Save(sw);
				xmlString = sw.ToString();
				sw.Close();
				EncryptAndWriteFile(password, xmlString, lic_path);
				SaveLicenseToDatabase(xmlString);
			}
			return true;
		}

        /// <summary>
        /// Starts the notification program from the home bin folder and releases the handle without
        /// waiting for it.
        /// </summary>
        private void LicenseNotification()
        {
            Process license_notification_process = new Process();
            string branelor_home = GetApplicationHome();
            license_notification_process.StartInfo.FileName = branelor_home + @"bin\LicenseNotification.exe";
            license_notification_process.Start();
            license_notification_process.Close();
        }

		/// <summary>
		/// Empties the license table and stores one row. MySQL encrypts the text in the server with
		/// AES_ENCRYPT. SQL Server stores the characters in reverse order as single bytes, e.g.
		/// "&lt;a&gt;" becomes the bytes of "&gt;a&lt;", and a character above 255 makes
		/// Convert.ToByte throw. Any other server type leaves the table empty.
		/// </summary>
		public void SaveLicenseToDatabase(string xml)
		{
			string del = "DELETE  FROM license";
			mInterface.mDB.SessionExecuteSQL(del);
			if (mInterface.mDatabaseServer == "mysql")
			{
				string ins = "INSERT INTO license(mcm_license) VALUES ( AES_ENCRYPT(?,'<db-license-key>'))";
				OdbcCommand insCmd = new OdbcCommand(ins, mInterface.mDB.SessionDB);
				insCmd.Parameters.Add(new OdbcParameter("lic", xml));
				insCmd.ExecuteNonQuery();
			}
			else if (mInterface.mDatabaseServer == "sql_server")
            {
                char[] chars = xml.ToCharArray();
                byte[] ba = new byte[chars.Length];
				int k = chars.Length - 1;
				for (int j = 0; j < chars.Length; j++)
					ba[j] = Convert.ToByte(chars[k--]);
                OdbcCommand cmd = new OdbcCommand("INSERT INTO license(mcm_license) VALUES (?)", mInterface.mDB.SessionDB);
                OdbcParameter wParam = new OdbcParameter("lic", ba);
                cmd.Parameters.Add(wParam);
                cmd.ExecuteNonQuery();
            }
		}

		/// <summary>
		/// Reverses SaveLicenseToDatabase for the same two server types. Any other type returns
		/// null, which fails LoadXml and gives the generic error.
		/// </summary>
		private string GetLicenseFromDatabase()
		{
			string license = null;
			string xmlString = null;
			if (mInterface.mDatabaseServer == "mysql")
			{
				license = "SELECT AES_DECRYPT(mcm_license,'<db-license-key>') FROM license";
				xmlString = mInterface.mDB.SessionExecuteScalar(license);
			}
			else if (mInterface.mDatabaseServer == "sql_server")
			{
				license = "SELECT mcm_license FROM license";
                OdbcCommand cmd = new OdbcCommand(license, mInterface.mDB.SessionDB);
                byte[] enc = (byte[])cmd.ExecuteScalar();
                int i, j = enc.Length - 1;
                StringBuilder sb = new StringBuilder();
                for (i = 0; i < enc.Length; i++)
                    sb.Append(Convert.ToChar(enc[j--]));
				xmlString = sb.ToString();
			}
			return xmlString;
		}


		/// <summary>
		/// Builds the file path and the machine key from the C: volume serial and a fixed suffix.
		/// It tries that key first and falls back to the evaluation key, and if both fail the
		/// exception propagates. is_eval and password record which key worked.
		/// </summary>
		public string ReadLicenseFile(ref bool is_eval)
		{
			string xmlString = null;
			string branelor_home = GetApplicationHome();
			lic_path = branelor_home + @"bin\BRANELOR.lic";
			string serial = GetVolumeSerial("C");
			if (!File.Exists(lic_path))
			{
				string more = " To purchase an BRANELOR license" +
	                          " go to https://www.licensing.example/MCM/MCMPurchase.aspx.";
				string message = "There is no BRANELOR license file." + more;
				if (mInterface.mSpeechInterfaceType == "html")
                       {
					mInterface.mLicenseError = message;
					return null;
                       }
				throw new Exception(message);
			}
			password = serial + "<license-password>";
			// The key text is cut to its first 16 characters, e.g. a 10-digit serial keeps 6
			// suffix characters.
			if (password.Length > 16)
				password = password.Remove(16, password.Length - 16);
			try
			{
				xmlString = ReadAndDecryptFile(password, lic_path);
				is_eval = false;
			}
			catch
			{
				password = "<eval-license-password>";
				xmlString = ReadAndDecryptFile(password, lic_path);
				is_eval = true;
			}
			return xmlString;
		}

		private string GetApplicationHome()
		{
			// The registry key name ends in the version constant, and its "Home" value gets a
			// trailing backslash so file names can be appended.
			string branelor_cwr = @"Software\Metaphor Solutions\MCM" + mConstants.BRANELOR_VERSION;
			RegistryKey branelor_regkey = Registry.LocalMachine.OpenSubKey(branelor_cwr);
			return branelor_regkey.GetValue("Home").ToString() + @"\";
		}

		/// <summary>
		/// Decrypts the file with AES-128. The key is the password's UTF-8 bytes padded to 16 with
		/// each position's index, e.g. a 14-byte password gets bytes 14 and 15. The IV is fixed and
		/// shared with EncryptAndWriteFile. A wrong key yields text not starting with '&lt;' and an
		/// exception, which ReadLicenseFile uses to try the other key.
		/// </summary>
		private string ReadAndDecryptFile(string password, string path)
		{

			FileStream fsr = File.OpenRead(path);
			long length = fsr.Length;
			RijndaelManaged wmanager = new RijndaelManaged();
			byte[] bipw = System.Text.Encoding.UTF8.GetBytes(password);
			byte[] keyval = new byte[16];
			int i;
			for (i = 0; i < bipw.Length; i++)
				keyval[i] = bipw[i];
			for (i = bipw.Length; i < 16; i++)
				keyval[i] = Convert.ToByte(i);
			byte[] ivalue = { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09,0x10,0x11,0x12,0x13,0x14,0x15,0x16 };
			CryptoStream csr = new CryptoStream(fsr, wmanager.CreateDecryptor(keyval, ivalue), CryptoStreamMode.Read);
			int len = (int)length;
			byte[] readBuffer = new byte[len];
			int read = 0;
			string lic = null;
			do
			{
				try
				{
					read = csr.Read(readBuffer, 0, len);
					if (read > 0)
						lic += System.Text.Encoding.UTF8.GetString(readBuffer, 0, read);
				}
				catch (System.Exception)
				{
					// When decryption fails, usually at the final padding, the whole buffer is
					// decoded and cut after its last '>' to keep the XML.
					lic += System.Text.Encoding.UTF8.GetString(readBuffer);
					lic = lic.Substring(0, (lic.LastIndexOf(">") + 1));
				}
			}
			while (read > 0);
			if (lic[0] != '<')
			{
				fsr.Close();
				throw new Exception("Can not read license file");
			}
			try
			{
				// Close can throw while finishing the final block; the text is already read, so
				// this is ignored.
				csr.Close();
			}
			catch (Exception)
			{
			}
			fsr.Close();
			return lic;
		}

		/// <summary>
		/// Encrypts with the same key derivation and IV as ReadAndDecryptFile, so that method can
		/// read the result. The text is written in UTF-8 chunks of at most 512 characters.
		/// </summary>
		private void EncryptAndWriteFile(string password, string text, string path)
		{
			FileStream fsw = File.OpenWrite(path);
			int len = text.Length;
			RijndaelManaged wmanager = new RijndaelManaged();
			byte[] bipw = System.Text.Encoding.UTF8.GetBytes(password);
			byte[] keyval = new byte[16];
			int i;
			for (i = 0; i < bipw.Length; i++)
				keyval[i] = bipw[i];
			for (i = bipw.Length; i < 16; i++)
				keyval[i] = Convert.ToByte(i);
			byte[] ivalue = { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09,0x10,0x11,0x12,0x13,0x14,0x15,0x16 };
			CryptoStream csw = new CryptoStream(fsw, wmanager.CreateEncryptor(keyval, ivalue), CryptoStreamMode.Write);
			int maxwrite = 512;
			byte[] wlen = new byte[maxwrite];
			int pos = 0;
			while (pos < len)
			{
				int slen = Convert.ToInt32((len - pos) > maxwrite ? maxwrite : (len - pos));
				string intext = text.Substring(pos, slen);
				wlen = System.Text.Encoding.UTF8.GetBytes(intext);
				csw.Write(wlen, 0, wlen.Length);
				pos += slen;
			}
			csw.Close();
			fsw.Close();
		}

		/// <summary>
		/// Appends ":\" to the letter, e.g. "C" becomes "C:\". serNum starts at 0 and the call's
		/// return value is not checked.
		/// </summary>
		public string GetVolumeSerial(string strDriveLetter)
		{
		  uint serNum  = 0;
		  uint maxCompLen = 0;
		  StringBuilder VolLabel = new StringBuilder(256); // Label
		  uint VolFlags = 0;
		  StringBuilder FSName = new StringBuilder(256); // File System Name
		  strDriveLetter += @":\";
		  long Ret = GetVolumeInformation(strDriveLetter, VolLabel, (uint)VolLabel.Capacity, ref serNum, ref maxCompLen, ref VolFlags, FSName, (uint)FSName.Capacity);
		  return Convert.ToString(serNum);
		}
	}
}
