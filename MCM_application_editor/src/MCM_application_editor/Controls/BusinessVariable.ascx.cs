/*
 * Edits one business variable from the element tree. The first load finds it by the id query
 * value, stores it in the session as SelectedVariable (which WavFileHandler also reads) and fills
 * the form; every postback copies the entered value back into that session object. bUpdate_Click
 * then passes it to LinkManager and shows success or a link to the error list. String variables
 * get an audio panel with play, upload and phone-record actions; other types get a format
 * validator.
 */
using System;
using System.Web.UI.WebControls;
using Alrerel.Common;
using System.Collections;
using MCM_application_editor.Classes;
using Microsoft.Win32;
using System.Configuration;

namespace MCM_application_editor.Controls
{
	/// <summary>
	/// Business Variable WebUserControl
	/// </summary>
	public class BusinessVariable : System.Web.UI.UserControl
	{
		/// <summary>
		/// Bound to the markup controls with the same IDs; a rename here must match the .ascx.
		/// </summary>
		protected System.Web.UI.WebControls.Label lCategory;
		protected System.Web.UI.WebControls.Label lType;
		protected System.Web.UI.WebControls.TextBox tbValue;
		protected System.Web.UI.WebControls.Button bUpdate;
		protected System.Web.UI.WebControls.RegularExpressionValidator revInteger;
		protected System.Web.UI.WebControls.RegularExpressionValidator revFloat;
		protected System.Web.UI.WebControls.RegularExpressionValidator revBool;
		protected System.Web.UI.WebControls.Panel pStringType;
		protected System.Web.UI.WebControls.TextBox tbStringAudio;
		protected System.Web.UI.WebControls.ImageButton ibCall;
		protected System.Web.UI.WebControls.ImageButton ibUpload;
		protected System.Web.UI.WebControls.HyperLink hlPlay;
		protected System.Web.UI.WebControls.Panel pOther;
		protected System.Web.UI.WebControls.Label lStatus;
		protected System.Web.UI.WebControls.RegularExpressionValidator revInt2;
		protected System.Web.UI.WebControls.RegularExpressionValidator revPrompt;
		protected System.Web.UI.WebControls.Label lName;

		private void Page_Load(object sender, System.EventArgs e)
		{
			if (!Page.IsPostBack)
			{
				String temp = Request.QueryString["id"];

				if (temp != null)
				{
					tbValue.Attributes.Add("onblur", "hideUpdateDiv();");
					tbStringAudio.Attributes.Add("onblur", "hideUpdateDiv();");

					MCMBusinessVariable variable = (MCMBusinessVariable) TreeNodeIdManager.GetRegisteredElement(Convert.ToInt32(temp));
					Session.Add("SelectedVariable", variable);
					PopulateControl(variable);

					// Variables from a linked application are shown read-only: editing, saving and
					// audio actions are hidden or disabled.
					if (variable.MCMFile.IsLinkedApp)
					{
						tbValue.Enabled = false;
						tbStringAudio.Enabled = false;
						bUpdate.Visible = false;
						hlPlay.Visible = false;
						ibCall.Visible = false;
						ibUpload.Visible = false;
					}
				}
			}
			else
			{
				// Runs on every postback, including the one raised by bUpdate, so the typed text
				// is already in the session object when bUpdate_Click reads it.
				MCMBusinessVariable temp = (MCMBusinessVariable) Session["SelectedVariable"];
				UpdateVariable(temp);
				PopulateControl(temp);
			}
		}

		private void PopulateControl(MCMBusinessVariable variable)
		{
			lName.Text		= variable.DisplayName;
			lCategory.Text	= variable.Category;
			lType.Text		= variable.VariableType.ToString().ToLower();
			tbValue.Text	= variable.Value;

			// reset all validators
			revBool.Enabled = false;
			revFloat.Enabled = false;
			revInteger.Enabled = false;
			lStatus.Visible = false;

			if (variable.VariableType == VariableType.String)
			{
				pStringType.Visible = true;
				pOther.Visible		= false;
				tbStringAudio.Text  = variable.Value;

				// A play link is offered when either a stored or a pending temporary wav file
				// exists; WavFileHandler prefers the temporary one.
				if (variable.WavFile.Length > 0 || variable.TempWavFile.Length > 0)
				{
					hlPlay.ToolTip		= "Click here to play the wav file associated with this prompt.";
					hlPlay.NavigateUrl	= String.Format("WavDownload.aspx?{0}={1}", "ElementType", Convert.ToInt32(ElementType.BusinessVariable).ToString());
				}
				else
				{
					hlPlay.ToolTip		= "Click update to add a wav file.";
					hlPlay.NavigateUrl = "javascript: alert('There is no audio file associated with this business variable.  Click the folder icon to associate a wav file with this business variable.');";
				}

				String popupScript = String.Format("../Pages/UploadWavFile.aspx?{0}={1}", "ElementType", Convert.ToInt32(ElementType.BusinessVariable).ToString());
				// The popup script ends with return false;, so clicking the image button opens the
				// window without posting the form back.
				ibUpload.Attributes.Add("onclick", PopupHelper.GeneratePopupScript(popupScript, "wavupload", 250, 600));

				ibCall.ToolTip			= "Click here to receive a phone call that lets you record the selected prompt.";
				popupScript				= String.Format("../Pages/RecordPrompt.aspx?{0}={1}", "ElementType", Convert.ToInt32(ElementType.BusinessVariable).ToString());
				ibCall.Attributes.Add("onclick", PopupHelper.GeneratePopupScript(popupScript, "callme", 250, 600));

				revPrompt.Enabled = true;
			}
			else
			{
				pStringType.Visible = false;
				pOther.Visible		= true;

				switch(variable.VariableType)
				{
					case VariableType.Boolean:
						revBool.Enabled = true;
						break;
					case VariableType.Float:
						revFloat.Enabled = true;
						break;
					case VariableType.Integer:
						revInteger.Enabled = true;
						break;
					default:
						break;
				}
			}
		}

		private void UpdateVariable(MCMBusinessVariable variable)
		{
			// String variables are edited in tbStringAudio, all others in tbValue; PopulateControl
			// fills both boxes with the same value.
			variable.Value = (variable.VariableType == VariableType.String) ? tbStringAudio.Text : tbValue.Text;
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
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.bUpdate.Click += new System.EventHandler(this.bUpdate_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		/// <summary>
		/// Reads Home from the HKLM key named with the MCMVersion setting and adds a trailing
		/// backslash, so a folder setting can be appended.
		/// </summary>
		String GetApplicationHome()
		{
			String subkey = "Software\\Metaphor Solutions\\MCM" + ConfigurationSettings.AppSettings["MCMVersion"];
			using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(subkey))
				return regKey.GetValue("Home").ToString() + "\\";
		}

		private void bUpdate_Click(object sender, System.EventArgs e)
		{
			MCMBusinessVariable temp = (MCMBusinessVariable) Session["SelectedVariable"];
			UpdateVariable(temp);

			ArrayList errors = new ArrayList();

			LinkManager linker = new LinkManager();
			// The delta folder is the application home plus the EditorDeltaFileFolder setting;
			// LinkManager reports problems by adding them to errors.
			linker.UpdateBusinessVariable(temp, temp.MCMFile, GetApplicationHome() + ConfigurationSettings.AppSettings["EditorDeltaFileFolder"], errors);

			if (errors.Count == 0)
			{
				TreeNodeIdManager.UpdateRegisteredElement(temp.Id, temp);
				lStatus.Visible = true;
				lStatus.Text = "Update Successful!";
			}
			else
			{
				// Session.Add overwrites any list left under LinkerErrorList by an earlier update.
				Session.Add("LinkerErrorList", errors);
				lStatus.Visible = true;

				String errorScript		= "function showErrorPopup(){";
				// includeReturn is false, and double quotes become single quotes because the
				// script goes inside the double-quoted href below, wrapped in a function that is
				// defined and called at once.
				String popupScript		= PopupHelper.GeneratePopupScript("../Pages/LinkerErrorPopup.aspx", "linkerErrorPopup", 400, 300, false).Replace("\"", "'");
				String popupInvocation	= "} showErrorPopup();";

				lStatus.Text = String.Format("Errors Encountered.  Click <a href=\"javascript:{0}{1}{2}\">here</a> to see the error list for details.", errorScript, popupScript, popupInvocation);
			}
		}
	}
}
