/*
 * Lists available data sources in a drop-down and checks each choice by trying to connect to it.
 * On the first load it adds a blank entry, then names found on disk: MySQL data subfolders or SQL
 * Server .mdf files, depending on which product the connection string names. A changed selection
 * triggers a test connection, and a failure alerts the user and returns to the blank entry. Value
 * and Clear expose the choice to the host page.
 */
namespace Reports
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.IO;
	using Microsoft.Win32;
	using System.Collections;
	using System.Data.Odbc;

	/// <summary>
	///		Summary description for AppDropDown.
	/// </summary>
	public class AppDropDown : System.Web.UI.UserControl
	{
		public AppDropDown()
		{}

		protected System.Web.UI.WebControls.RequiredFieldValidator requiredApp;

		protected System.Web.UI.WebControls.DropDownList ddlApp;

		/// <summary>
		/// Static, so one list is shared by every instance and request.
		/// </summary>
		private static ArrayList DSNs;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
			if(Page.IsPostBack== false)
			{
				// Index 0 is the blank entry that Clear and a failed connection test select.
				ddlApp.Items.Add(new ListItem());
				string connection_string = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
				// IndexOf must be above zero, so the product name cannot start the string. If
				// neither name appears, DSNs keeps whatever an earlier load stored.
				if(connection_string.IndexOf("MySQL")>0)
					DSNs = GetAllMySqlDSNs();
				else if(connection_string.IndexOf("SQL Server")>0)
					DSNs = GetAllSqlServerDSNs(); 

				foreach(string dataSource in DSNs)
					ddlApp.Items.Add(new ListItem(dataSource));
			}
		}

		private static ArrayList GetAllMySqlDSNs()
		{
			// "data" is appended with no separator, so the registry Location value must end in
			// one.
			string applicationHome = GetMySqlHome();
			applicationHome += "data";
			ArrayList result = new ArrayList();
			AddDnsToArrayList(result, applicationHome);
			result.Sort();
			return result;
		}

		private static ArrayList GetAllSqlServerDSNs()
		{
			string applicationHome = System.Configuration.ConfigurationSettings.AppSettings["SQLServerDataPath"];
			ArrayList result = new ArrayList();
			AddSqlServerDnsToArrayList(result, applicationHome);
			result.Sort();
			return result;
		}

		private static string GetMySqlHome()
		{
			string subKey = @"Software\MySQL AB\MySQL Server 4.1";
			using(RegistryKey mysqlKey = Registry.LocalMachine.OpenSubKey(subKey))
				return mysqlKey.GetValue("Location").ToString();
		}

		private static void AddDnsToArrayList(ArrayList DNSs, string directory)
		{
			string[] subdirectories = Directory.GetDirectories(directory);
			foreach(string subdirectory in subdirectories)
			{
				// Strips the directory and one separator, leaving the bare name, so the directory
				// must be given without a trailing separator; for example "D\data\sales" under
				// "D\data" gives "sales".
				string newSubDir = subdirectory.Remove(0, directory.Length+1);
				DNSs.Add(newSubDir);
			}
		}

		private static void AddSqlServerDnsToArrayList(ArrayList DNSs, string directory)
		{
			string[] subdirectories = Directory.GetFiles(directory, "*.mdf");
			foreach(string subdirectory in subdirectories)
			{
				string newSubDir = subdirectory.Remove(0, directory.Length+1);
                // Also drops the four-character ".mdf" extension, so "sales.mdf" gives "sales".
                newSubDir = newSubDir.Remove(newSubDir.Length-4, 4);
				DNSs.Add(newSubDir);
			}
		}

		#region Web Form Designer generated code
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.ddlApp.SelectedIndexChanged += new System.EventHandler(this.ddlApp_SelectedIndexChanged);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void ddlApp_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			OdbcConnection DB;
			DB= new OdbcConnection();
			// The configured ConnectionString, with the quoted choice in place of metaphor_sessions30.
			DB.ConnectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"].Replace("metaphor_sessions30", QuoteOdbcValue(ddlApp.SelectedValue));

			try
			{
				// Opening and closing at once only proves the source is reachable; no connection
				// is kept.
				DB.Open();
				DB.Close(); // just test if it could be opened
			}
			catch
			{
				// The fixed key registers the alert once per page, and the name is escaped before
				// it enters the script.
				Page.RegisterStartupScript("AppDropDown.InvalidApp", string.Format("<script defer> alert('{0} application log is currently unavailable.') </script>", EncodeJsString(ddlApp.SelectedValue))); 			
				ddlApp.SelectedIndex = 0;
			}
		}

		private static string QuoteOdbcValue(string value)
		{
			if(value.IndexOfAny(new char[] {';', '{', '}'}) < 0 && value.Trim() == value)
				return value;
			return "{" + value.Replace("}", "}}") + "}";
		}

		private static string EncodeJsString(string value)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			foreach(char c in value)
			{
				if(char.IsLetterOrDigit(c) || c == ' ' || c == '_' || c == '-' || c == '.')
					sb.Append(c);
				else
					sb.Append("\\u").Append(((int)c).ToString("x4"));
			}
			return sb.ToString();
		}

		public string Value
		{
			get
			{
				return ddlApp.SelectedValue;
			}
		}


		public void Clear()
		{
			ddlApp.SelectedIndex = 0;
		}
	}
}
