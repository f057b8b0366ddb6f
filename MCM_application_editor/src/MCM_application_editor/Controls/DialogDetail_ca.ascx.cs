/*
 * Edits the main and help prompts of one dialog on two tabs, each page holding a PromptList
 * control. First load finds the dialog by the id query value and keeps it in the session as
 * SelectedDialog, the object WavFileHandler also reads, and every handler works on that object.
 * Switching tabs and pressing update first copy both lists' edits into the dialog's text parts;
 * update then passes the dialog to LinkManager and reports success or a link to the errors.
 */
using System;
using ComponentArt.Web.UI;
using Alrerel.Common;
using System.Collections;
using MCM_application_editor.Classes;
using Microsoft.Win32;
using System.Configuration;

namespace MCM_application_editor.Controls
{
	/// <summary>
	/// DialogDetail WebUserControl
	/// </summary>
	public class DialogDetail_ca : System.Web.UI.UserControl
	{
		/// <summary>
		/// MAIN_PROMPT_IDX and HELP_PROMPT_IDX index both dialog.Prompts and the MultiPage pages,
		/// which are added in the same order; HELP_TAB_ITEM_IDX is the help tab in tbPrompts.
		/// </summary>
		private const int MAIN_PROMPT_IDX	= 0;
		private const int HELP_PROMPT_IDX	= 1;
		private const int HELP_TAB_ITEM_IDX = 1;

		protected System.Web.UI.WebControls.Label lDialog;
		protected System.Web.UI.WebControls.Label lStatus;
		protected System.Web.UI.WebControls.Button bUpdate;
		protected System.Web.UI.WebControls.Panel pDiv;
		protected ComponentArt.Web.UI.TabStrip tbPrompts;
		protected ComponentArt.Web.UI.MultiPage mpPrompts;
		
		private void Page_Load(object sender, System.EventArgs e)
		{
			// The page views hold loaded controls, so they are recreated on every request,
			// postbacks included, for their state and the FindControl lookups to work.
			mpPrompts.Controls.Add(CreatePageView("mainPrompt", "~/Controls/PromptList.ascx"));
			mpPrompts.Controls.Add(CreatePageView("helpPrompt", "~/Controls/PromptList.ascx"));
			lStatus.Visible = false;

			if (!IsPostBack)
			{
				String temp = Request.QueryString["id"];

				if (temp != null)
				{
					MCMDialog dialog = (MCMDialog) TreeNodeIdManager.GetRegisteredElement(Convert.ToInt32(temp));
					lDialog.Text = dialog.DisplayName;

					Session.Remove("SelectedDialog");
					Session.Add("SelectedDialog", dialog);

					// Dialogs of a linked application cannot be saved from here: the update button
					// is hidden.
					if (dialog.MCMFile.IsLinkedApp)
						bUpdate.Visible = false;
				}

				mpPrompts.SelectedIndex = MAIN_PROMPT_IDX;
				PopulateSelectedPage(mpPrompts.SelectedIndex);
			}
			else
				PopulateSelectedPage(mpPrompts.SelectedIndex);
		}

		private PageView CreatePageView(String id, String controlPath)
		{
			PageView pv = new PageView();
			pv.ID = id;
			pv.Controls.Add(LoadControl(controlPath));

			return pv;
		}

		private void PopulateSelectedPage(int selectedIdx)
		{
			Object test = Session["SelectedDialog"];

			if (test != null)
			{
				MCMDialog dialog = (MCMDialog) test;

				// The help tab is hidden for Tell and Record dialogs, and for others whose help
				// prompt has no text parts and no say variable; the || short-circuits, so
				// Prompts[HELP_PROMPT_IDX] is read only for other types. Otherwise tab clicks post
				// back so tbPrompts_ItemSelected can switch pages.
				if (dialog.DialogType == DialogType.Tell || dialog.DialogType == DialogType.Record || (dialog.Prompts[HELP_PROMPT_IDX].SayTextParts.Count == 0 && !dialog.Prompts[HELP_PROMPT_IDX].HasSayVariable))
				{
					tbPrompts.Tabs[HELP_TAB_ITEM_IDX].Enabled = false;
					tbPrompts.Tabs[HELP_TAB_ITEM_IDX].Text = String.Empty;
					tbPrompts.Tabs[HELP_TAB_ITEM_IDX].Visible = false;
					tbPrompts.Tabs[0].Text = "&nbsp;&nbsp;Prompt";
				}
				else
					tbPrompts.AutoPostBackOnSelect = true;

				foreach (PageView pv in mpPrompts.Controls)
				{
					if (pv.Controls[0] is PromptList)
					{
						// Only the page matching selectedIdx is filled: index 0 fills mainPrompt
						// with the main prompt's parts, and any other index fills helpPrompt; main
						// and help are the PromptType words WavFileHandler tests.
						if (selectedIdx == MAIN_PROMPT_IDX)
						{
							if (pv.ID == "mainPrompt")
							{
								((PromptList) pv.Controls[0]).PopulateControl(dialog.Prompts[MAIN_PROMPT_IDX].SayTextParts, "main", dialog.MCMFile.IsLinkedApp);
								break;
							}
						}
						else
						{
							if (pv.ID == "helpPrompt")
							{
								((PromptList) pv.Controls[0]).PopulateControl(dialog.Prompts[HELP_PROMPT_IDX].SayTextParts, "help", dialog.MCMFile.IsLinkedApp);
								break;
							}
						}
					}
				}
			}
		}
		
		#region Web Form Designer generated code
		override protected void OnInit(System.EventArgs e)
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
			this.tbPrompts.ItemSelected += new ComponentArt.Web.UI.TabStrip.ItemSelectedEventHandler(this.tbPrompts_ItemSelected);
			this.bUpdate.Click += new System.EventHandler(this.bUpdate_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		/// <summary>
		/// Runs after Page_Load has refreshed the previously selected page, so both lists still
		/// hold the user's edits, which are saved into the dialog before the view switches.
		/// </summary>
		private void tbPrompts_ItemSelected(object sender, ComponentArt.Web.UI.TabStripTabEventArgs e)
		{
			MCMDialog dialog	= (MCMDialog) Session["SelectedDialog"];
			PageView pvMain		= (PageView) mpPrompts.FindControl("mainPrompt");
			PromptList main		= (PromptList) pvMain.Controls[0];
			main.UpdateDialog(dialog.Prompts[MAIN_PROMPT_IDX].SayTextParts);
			PageView pvHelp		= (PageView) mpPrompts.FindControl("helpPrompt");
			PromptList help		= (PromptList) pvHelp.Controls[0];
			help.UpdateDialog(dialog.Prompts[HELP_PROMPT_IDX].SayTextParts);

			if (tbPrompts.SelectedTab.ID == "tbpMainPrompt")
			{
				mpPrompts.SelectedIndex = MAIN_PROMPT_IDX;
				main.PopulateControl(dialog.Prompts[MAIN_PROMPT_IDX].SayTextParts, "main", dialog.MCMFile.IsLinkedApp);
				// 229, 250, 230 is the same light green (#e5fae6) as WavFileHandler's error page;
				// the help view uses an orange shade.
				pDiv.BackColor = System.Drawing.Color.FromArgb(229, 250, 230);
			}
			else
			{
				mpPrompts.SelectedIndex = HELP_PROMPT_IDX;
				help.PopulateControl(dialog.Prompts[HELP_PROMPT_IDX].SayTextParts, "help", dialog.MCMFile.IsLinkedApp);
				pDiv.BackColor = System.Drawing.Color.FromArgb(248, 218, 177);
			}

			Session["SelectedDialog"] = dialog;
		}

		String GetApplicationHome()
		{
			String subkey = "Software\\Metaphor Solutions\\MCM" + ConfigurationSettings.AppSettings["MCMVersion"];
			using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(subkey))
				return regKey.GetValue("Home").ToString() + "\\";
		}

		private void bUpdate_Click(object sender, System.EventArgs e)
		{
			MCMDialog dialog = (MCMDialog) Session["SelectedDialog"];

			PageView pvHelp	= (PageView) mpPrompts.FindControl("helpPrompt");
			PromptList help = (PromptList) pvHelp.Controls[0];
			help.UpdateDialog(dialog.Prompts[HELP_PROMPT_IDX].SayTextParts);
			
			PageView pvMain	= (PageView) mpPrompts.FindControl("mainPrompt");
			PromptList main = (PromptList) pvMain.Controls[0];
			main.UpdateDialog(dialog.Prompts[MAIN_PROMPT_IDX].SayTextParts);

			ArrayList errors = new ArrayList();

			LinkManager linker = new LinkManager();
			// The delta folder is the application home plus the EditorDeltaFileFolder setting;
			// problems are reported by adding to errors, and an empty list means success.
			linker.UpdateDialog(dialog, dialog.MCMFile, GetApplicationHome() + ConfigurationSettings.AppSettings["EditorDeltaFileFolder"], errors);

			if (errors.Count == 0)
			{
				TreeNodeIdManager.UpdateRegisteredElement(dialog.Id, dialog);
				lStatus.Visible = true;
				lStatus.Text = "Update Successful!";
			}
			else
			{
				Session.Add("LinkerErrorList", errors);
				lStatus.Visible = true;

				String errorScript		= "function showErrorPopup(){";
				// This follows the same popup-link pattern as BusinessVariable: quotes are swapped
				// to single so the script fits inside the href.
				String popupScript		= PopupHelper.GeneratePopupScript("../Pages/LinkerErrorPopup.aspx", "linkerErrorPopup", 400, 300, false).Replace("\"", "'");
				String popupInvocation	= "} showErrorPopup();";

				lStatus.Text = String.Format("Errors Encountered.  Click <a href=\"javascript:{0}{1}{2}\">here</a> to see the error list for details.", errorScript, popupScript, popupInvocation);
			}
		}
	}
}
