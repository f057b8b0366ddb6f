/*
 * Popup page that saves an uploaded audio file into a temporary folder under the MCM home
 * directory and attaches its name to either a dialog text part or a business variable held in
 * session. On the first request, Page_Load copies the text part number, prompt type and element
 * type from the query string into hidden fields, and every later click reads those fields. On
 * upload, if a file with that name already exists beside the current wav file or in the MCM file's
 * audio folder, FileExists saves that path in view state, and the page shows yes/no buttons in
 * place of the file input. Yes makes the saved path the permanent wav file, and no forgets it. On
 * success, a startup script resubmits the opener's detail frame and closes the window.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using LinkMCM30;
using Alrerel.Common;

using System.IO;
using System.Configuration;
using Microsoft.Win32;
namespace MCM_application_editor.Pages
{
public class UploadWavFile : System.Web.UI.Page
{
	protected System.Web.UI.WebControls.Button bUpload;
	/// <summary>
	/// These hidden fields carry the query string values into postbacks, where the click handlers
	/// read them.
	/// </summary>
	protected System.Web.UI.HtmlControls.HtmlInputHidden hTextPartId;
	protected System.Web.UI.HtmlControls.HtmlInputHidden hPromptType;
	protected System.Web.UI.WebControls.Label lError;
	protected System.Web.UI.WebControls.Panel pError;
	protected System.Web.UI.HtmlControls.HtmlInputHidden hElementType;
	protected System.Web.UI.WebControls.RegularExpressionValidator revFile;
	protected System.Web.UI.HtmlControls.HtmlInputHidden hFileName;
	protected System.Web.UI.WebControls.RegularExpressionValidator revNoSpace;
	protected System.Web.UI.WebControls.Button bUseExisting;
	protected System.Web.UI.WebControls.Button bDoNotUseExisting;
	protected System.Web.UI.WebControls.Panel pFile;
	protected System.Web.UI.HtmlControls.HtmlInputFile fFile;
  
	private void Page_Load(object sender, System.EventArgs e)
	{
		// This runs only on the first request; on postbacks the hidden fields keep their posted
		// values and the panels keep whatever visibility the last click set.
		if (!IsPostBack)
		{
			hTextPartId.Value = Request.QueryString["TextPartId"];
			hPromptType.Value = Request.QueryString["PromptType"];
			hElementType.Value = Request.QueryString["ElementType"];
			pError.Visible = false;
			pFile.Visible = true;
		}
	}

	#region Web Form Designer generated code
	override protected void OnInit(EventArgs e)
	{
		//
		// CODEGEN: This call is required by the ASP.NET Web Form Designer.
		//
		InitializeComponent();
		base.OnInit(e);
	}
	
	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{    
		this.bUseExisting.Click += new System.EventHandler(this.bUseExisting_Click);
		this.bDoNotUseExisting.Click += new System.EventHandler(this.bDoNotUseExisting_Click);
		this.bUpload.Click += new System.EventHandler(this.bUpload_Click);
		this.Load += new System.EventHandler(this.Page_Load);
	}
	#endregion
	
	private void bUpload_Click(object sender, System.EventArgs e)
	{
		// Page.IsValid includes the revFile and revNoSpace validators; if validation fails,
		// nothing is written.
		if (Page.IsValid && fFile.PostedFile != null) 
		{
			// Get a reference to PostedFile object
        HttpPostedFile myFile = fFile.PostedFile;

			// A zero-length posting, such as when no file was chosen, does nothing and shows no
			// message.
			if (myFile.ContentLength > 0)
			{
				// Get size of uploaded file
				int nFileLen = myFile.ContentLength;
						
				// Allocate a buffer for reading of the file
				byte[] myData = new byte[nFileLen];

				// Read uploaded file from the Stream
				myFile.InputStream.Read(myData, 0, nFileLen);

				// The temp folder is the registry home, which ends in a backslash, followed by the
				// configured relative folder; CheckDirectory creates it if it is missing.
				CheckDirectory(GetApplicationHome() + ConfigurationSettings.AppSettings[Constants.EDITOR_TEMP_WAV_FOLDER]);

				// For example, home C:\MCM\ plus setting Temp and client file D:\rec\hi.wav gives
				// C:\MCM\Temp\hi.wav.
				string newWavFilePath = String.Format("{0}\\{1}", GetApplicationHome() + ConfigurationSettings.AppSettings[Constants.EDITOR_TEMP_WAV_FOLDER], GetUploadFileName(myFile));

				// The file is written before the existence check below, and any earlier temp copy
				// with the same name is overwritten, so the upload stays in the temp folder even
				// when the user then chooses the existing file.
				FileStream newFile = File.Create(newWavFilePath);
				// Write data into the new file
				newFile.Write(myData, 0, myData.Length);
				newFile.Flush();
				newFile.Close();
					
				// Any element type other than Dialog is treated as a business variable.
				ElementType controlType = (ElementType)Convert.ToInt32(hElementType.Value);
				if (controlType == ElementType.Dialog)
				{
				
					MCMDialog selectedDialog = (MCMDialog)Session[Constants.Tokens.SELECTED_DIALOG];
					// TextPartId is 1-based while SayTextParts is indexed from 0, so part 1 is
					// SayTextParts[0].
					int textPartIndex = Convert.ToInt32(hTextPartId.Value) - 1;
					// Prompt 0 is used when PromptType is "main", and prompt 1 for any other
					// value.
					TextPart selectedTextPart = null;
					
					// Get the selected TextPart
					if (hPromptType.Value.Equals("main"))
						selectedTextPart = (TextPart)selectedDialog.Prompts[0].SayTextParts[textPartIndex];
					else  
						selectedTextPart = (TextPart)selectedDialog.Prompts[1].SayTextParts[textPartIndex];

					
					// If the file exists
					if (FileExists(myFile, selectedTextPart.WavFile, selectedDialog.MCMFile))
					{
						// Switches to the yes/no panel; FileExists has already put the clashing
						// path in view state for bUseExisting_Click.
						pError.Visible = true;
						pFile.Visible = false;
						lError.Text = "A file with that name already exists.  Click the yes button if you would like to use the existing file.  Click the no button if you would like to select a different file.";
					}
					else
					{
						pError.Visible = false;
						pFile.Visible = true;
						// Only the bare file name is stored as the temp wav file, and WavFile is
						// left unchanged here.
						selectedTextPart.TempWavFile = GetUploadFileName(myFile);
						// The script reports success, resubmits the first form of the opener's
						// fDetail frame so it picks up the changed session object, then closes
						// this popup.
						RegisterStartupScript("startscript", string.Format("<script language=\"javascript\">{0}{1}{2}</script>"
							,"alert(\"The file was successfully uploaded.  Don't forget to click the update button to update the application with the new audio file.\");"
							,"opener.parent.fDetail.document.forms[0].submit();"
							,"window.close();"));
					}
				}
				else
				{
					MCMBusinessVariable selectedBusinessVariable = (MCMBusinessVariable)Session[Constants.Tokens.SELECTED_VARIABLE];
					bool firstFile = (selectedBusinessVariable.WavFile.Length == 0) && (selectedBusinessVariable.TempWavFile.Length == 0);
					
					// If the file exists
					if (FileExists(myFile, selectedBusinessVariable.WavFile, selectedBusinessVariable.MCMFile))
					{
						pError.Visible = true;
						pFile.Visible = false;
						lError.Text = "A file with that name already exists.  Click the yes button if you would like to use the existing file.  Click the no button if you would like to select a different file.";
					}
					else
					{
						selectedBusinessVariable.TempWavFile = GetUploadFileName(myFile);
						RegisterStartupScript("startscript", string.Format("<script language=\"javascript\">{0}{1}{2}</script>"
							,"alert(\"The file was successfully uploaded\");"
							,"opener.parent.fDetail.document.forms[0].submit();"
							,"window.close();"));
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Reads the Home value of the HKLM key for the configured MCMVersion and appends a backslash;
	/// if the key or value is missing, it throws instead of returning a default.
	/// </summary>
	private string GetApplicationHome()
	{
		string strRegKey = "Software\\Metaphor Solutions\\MCM" + ConfigurationSettings.AppSettings["MCMVersion"];
		using (RegistryKey rk = Registry.LocalMachine.OpenSubKey(strRegKey))
			return rk.GetValue("Home").ToString() + "\\";
	}
	
	/// <summary>
	/// Creates the folder and any missing parents when it is absent; a failure propagates out of
	/// the upload click.
	/// </summary>
	private void CheckDirectory(string path)
	{
		if (!Directory.Exists(path))
		{
			try 
			{
				DirectoryInfo di = Directory.CreateDirectory(path);
			}
			catch (Exception e)
			{
				throw e;
			}
		}
	}

	/// <summary>
	/// Cutting after the last backslash and then calling Path.GetFileName leaves only the name, so
	/// C:\Audio\hello.wav gives hello.wav. Empty, "." or ".." names throw an ArgumentException,
	/// which the click handler does not catch.
	/// </summary>
	private string GetUploadFileName(HttpPostedFile file)
	{
		string fileName = Path.GetFileName(file.FileName.Substring(file.FileName.LastIndexOf("\\") + 1));
		if (fileName.Length == 0 || fileName == "." || fileName == "..")
			throw new ArgumentException("Invalid file name.");
		return fileName;
	}

	/// <summary>
	/// Checks the folder of the current wav file first, then the MCM file's audio folder; the first
	/// match is saved in view state. When there is no current wav file, only the audio folder is
	/// checked.
	/// </summary>
	private bool FileExists(HttpPostedFile file, string wavFilePath, MCMFile mcmFile)
	{
		// See if the file exists in the same directory as the selected file
		if (wavFilePath.Length > 0)
		{
			// The directory keeps its trailing backslash; if wavFilePath has no backslash,
			// LastIndexOf returns -1, the directory is empty, and the name is checked relative to
			// the process working directory.
			string directory = wavFilePath.Substring(0, wavFilePath.LastIndexOf("\\")+1);
			string fileName = GetUploadFileName(file);
			if (File.Exists(directory+fileName))
			{
				this.ViewState.Add(Constants.Tokens.EXISTING_WAV_FILE, directory+fileName);
				return true;
			}
			else if (File.Exists(mcmFile.AudioFolder+"\\"+fileName))
			{
				this.ViewState.Add(Constants.Tokens.EXISTING_WAV_FILE, mcmFile.AudioFolder+"\\"+fileName);
				return true;
			}
			else
				return false;
		}
		else
		{
			// The file doesn't exist, see if the files exists in the default directory
			string fileName = GetUploadFileName(file);
			if (File.Exists(mcmFile.AudioFolder+"\\"+fileName))
			{
				this.ViewState.Add(Constants.Tokens.EXISTING_WAV_FILE, mcmFile.AudioFolder+"\\"+fileName);
				return true;
			}
			else
				return false;
		}
	}

	/// <summary>
	/// Runs on the postback after a clash. It needs the view state entry saved during the upload
	/// click, and it re-reads the same hidden fields and session object. The chosen path becomes
	/// the permanent WavFile, and any pending temp name is cleared.
	/// </summary>
	private void bUseExisting_Click(object sender, System.EventArgs e)
	{
		string existingWavFile = (string)ViewState[Constants.Tokens.EXISTING_WAV_FILE];
		ElementType controlType = (ElementType)Convert.ToInt32(hElementType.Value);
		if (controlType == ElementType.Dialog)
		{
			MCMDialog selectedDialog = (MCMDialog)Session[Constants.Tokens.SELECTED_DIALOG];
			int textPartIndex = Convert.ToInt32(hTextPartId.Value) - 1;
			TextPart selectedTextPart = null;
					
			// Get the selected TextPart
			if (hPromptType.Value.Equals("main"))
				selectedTextPart = (TextPart)selectedDialog.Prompts[0].SayTextParts[textPartIndex];
			else  
				selectedTextPart = (TextPart)selectedDialog.Prompts[1].SayTextParts[textPartIndex];
			selectedTextPart.WavFile = existingWavFile;
			selectedTextPart.TempWavFile = string.Empty;
			RegisterStartupScript("startscript", string.Format("<script language=\"javascript\">{0}{1}{2}</script>"
				,"alert(\"The existing file will be used for the prompt.  Don't forget to click the update button to save your changes.\");"
				,"opener.parent.fDetail.document.forms[0].submit();"
				,"window.close();"));									
		}
		else
		{
			MCMBusinessVariable selectedBusinessVariable = (MCMBusinessVariable)Session[Constants.Tokens.SELECTED_VARIABLE];
			selectedBusinessVariable.WavFile = existingWavFile;
			selectedBusinessVariable.TempWavFile = string.Empty;
			RegisterStartupScript("startscript", string.Format("<script language=\"javascript\">{0}{1}{2}</script>"
				,"alert(\"The existing file will be used for the prompt.  Don't forget to click the update button to save your changes.\");"
				,"opener.parent.fDetail.document.forms[0].submit();"
				,"window.close();"));				
		}
	}

	/// <summary>
	/// Forgets the saved path and shows the file input again so that a different file can be
	/// uploaded.
	/// </summary>
	private void bDoNotUseExisting_Click(object sender, System.EventArgs e)
	{
		this.ViewState.Remove(Constants.Tokens.EXISTING_WAV_FILE);
		pError.Visible = false;
		pFile.Visible = true;	
	}

}
}
