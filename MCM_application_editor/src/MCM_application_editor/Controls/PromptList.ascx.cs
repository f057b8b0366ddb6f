/*
 * Renders a prompt's text parts as rows of a DataList and copies edited text back into those
 * parts. Text and punctuation rows get an editable text box, a validator and, unless read-only,
 * play, upload and record-by-phone links. Each link carries the row's 1-based number, the prompt
 * type and the dialog element type. Variable and dynamic rows show a label only. PopulateControl
 * has to run before UpdateDialog so that rows and parts line up by position.
 */
namespace MCM_application_editor.Controls
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using Alrerel.Common;
	using System.Collections;
	using MCM_application_editor.Classes;

	/// <summary>
	///		Summary description for PromptList.
	/// </summary>
	public class PromptList : System.Web.UI.UserControl
	{
		/// <summary>
		/// Holds promptType so it can be put into each row's link query strings.
		/// </summary>
		protected System.Web.UI.HtmlControls.HtmlInputHidden hPromptType;
		protected System.Web.UI.WebControls.DataList dlTextPart;

		/// <summary>
		/// Running row number, counting variable and dynamic rows too, so TextPartId equals the
		/// part's index plus one.
		/// </summary>
		private int partCount = 0;
		private bool isReadOnly = false;

		public void PopulateControl(ArrayList textParts, string promptType, bool isReadOnly)
		{
			// Set before DataBind because dlTextPart_ItemDataBound reads it for every row.
			this.isReadOnly = isReadOnly;

			hPromptType.Value = promptType;

			// An empty list is shown as a single non-editable Dynamic placeholder row. The
			// caller's list is left unchanged.
			if (textParts.Count == 0)
			{
				TextPart textPart = new TextPart("(A dynamic prompt exists here that can not be edited.)", string.Empty, string.Empty, TextPartType.Dynamic);

				ArrayList textList = new ArrayList();
				textList.Add(textPart);

				dlTextPart.DataSource = textList;
				dlTextPart.DataBind();
			}
			else
			{
				dlTextPart.DataSource = textParts;
				dlTextPart.DataBind();
			}
		}

		/// <summary>
		/// Pairs rows with parts by position, so textParts must be the list that was bound, in the
		/// same order. Hidden panels are still found, so variable rows advance index too. Controls
		/// without a pTextPanel do not advance it.
		/// </summary>
		public void UpdateDialog(ArrayList textParts)
		{
			if (textParts.Count > 0)
			{
				int index = 0;

				foreach (DataListItem dataListItem in dlTextPart.Controls)
				{
					object obj = dataListItem.FindControl("pTextPanel");
					
					if (obj != null)
					{
						if (((TextPart)textParts[index]).Type != TextPartType.Variable &&
							   ((TextPart)textParts[index]).Type != TextPartType.Dynamic)
						{
							Panel panel = (Panel)obj;
							TextBox tbSayText = (TextBox)panel.FindControl("tbSayText");

							((TextPart)textParts[index]).Text = tbSayText.Text;
						}

						index++;
					}
				}
			}
		}

		/// <summary>
		/// Restarts row numbering for each request.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			this.partCount = 0;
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
			this.dlTextPart.ItemDataBound += new System.Web.UI.WebControls.DataListItemEventHandler(this.dlTextPart_ItemDataBound);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void dlTextPart_ItemDataBound(object sender, System.Web.UI.WebControls.DataListItemEventArgs e)
		{
			// Only data rows are counted and filled. Header, footer and separator rows are
			// skipped.
			if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem )
			{
				this.partCount += 1;

				TextPart textPart = (TextPart)e.Item.DataItem;
				
				Panel variablePanel = (Panel)e.Item.FindControl("pVariablePanel");
				Panel textPanel = (Panel)e.Item.FindControl("pTextPanel");

				if (textPart.Type == TextPartType.Variable)
				{
					textPanel.Visible = false;
					variablePanel.Visible = true;

					Label lVariablePartLabel = (Label)e.Item.FindControl("lVariablePartLabel");
					lVariablePartLabel.Text = "Part " + this.partCount.ToString();
					Label lVariableName = (Label)e.Item.FindControl("lVariableName");
					
					// Underscores become spaces and the first and last characters are dropped. For
					// example, "{first_name}" shows "first name". A name shorter than two
					// characters makes Substring throw.
					string variableName = textPart.Name.Replace("_", " ");
					lVariableName.Text = "(variable):&nbsp;" + variableName.Substring(1, variableName.Length - 2);
				}
				else if (textPart.Type == TextPartType.Dynamic)
				{
					textPanel.Visible = false;
					variablePanel.Visible = true;

					Label lVariablePartLabel = (Label)e.Item.FindControl("lVariablePartLabel");
					lVariablePartLabel.Text = "Part " + this.partCount.ToString();
					Label lVariableName = (Label)e.Item.FindControl("lVariableName");
					// Dynamic parts show Name as it stands, without the trimming applied to
					// variables.
					lVariableName.Text = textPart.Name;
				}
				else
				{
					textPanel.Visible = true;
					variablePanel.Visible = false;

					// The validator is switched on only for editable text and punctuation rows.
					Panel regexpPanel = (Panel)e.Item.FindControl("pPromptValidation");
					regexpPanel.Visible = true;
					RegularExpressionValidator revPrompt = (RegularExpressionValidator)e.Item.FindControl("revPrompt");
					revPrompt.Enabled = true;

					Label lTextPartLabel = (Label)e.Item.FindControl("lTextPartLabel");
					lTextPartLabel.Text = "Part " + this.partCount.ToString() + ":";

					TextBox tbSayTextBox = (TextBox)e.Item.FindControl("tbSayText");
					tbSayTextBox.Text = textPart.Text;
					tbSayTextBox.Attributes.Add("onblur", "hideUpdateDiv();");
					// In read-only mode the text is shown but cannot be edited.
					tbSayTextBox.Enabled = !this.isReadOnly;

					if (!isReadOnly)
					{
						//Programmatically create hyperlink for playing the wav file loaded in the textPart
						if (textPart.WavFile.Length > 0 || textPart.TempWavFile.Length > 0)  //we have an uploaded wave file to create a link for
						{
							HyperLink hyperLink = (HyperLink)e.Item.FindControl("hlPlay");
							hyperLink.ToolTip = "Click here to play the wav file associated with this prompt.";
							// Example: the third row with prompt type "X" gives
							// WavDownload.aspx?TextPartId=3&PromptType=X&ElementType= followed by
							// the integer value of ElementType.Dialog.
							hyperLink.NavigateUrl = string.Format("WavDownload.aspx?{0}={1}&{2}={3}&{4}={5}", "TextPartId", this.partCount.ToString(), "PromptType", this.hPromptType.Value, "ElementType", Convert.ToInt32(ElementType.Dialog).ToString());
						} 
						else
						{
							HyperLink hyperLink = (HyperLink)e.Item.FindControl("hlPlay");
							hyperLink.ToolTip = "Click update to add a wav file.";
							// Without any audio file, the link only shows an alert.
							hyperLink.NavigateUrl = "javascript: alert('There is no audio file associated with this dialog.  Click the folder icon to associate a wav file with this dialog.');";
						}

						//Programmatically attach the js call to open the upload window for uploading wave files
						ImageButton ibUpload = (ImageButton) e.Item.FindControl("ibUpload");
						ibUpload.ToolTip = "Click here to upload a new wav file to play for this prompt.";
						string uploadUri = string.Format("../Pages/UploadWavFile.aspx?{0}={1}&{2}={3}&{4}={5}", "TextPartId", this.partCount.ToString(), "PromptType", this.hPromptType.Value, "ElementType", Convert.ToInt32(ElementType.Dialog).ToString());
						// The popup script comes from PopupHelper and uses the same query string
						// as the play link.
						ibUpload.Attributes.Add("onclick", PopupHelper.GeneratePopupScript(uploadUri, "wavupload", 250, 600));

						//Programmatically attach the js call to open the call window for recording wave files
						ImageButton ibCall = (ImageButton) e.Item.FindControl("ibCall");
						ibCall.ToolTip = "Click here to receive a phone call that lets you record the selected prompt.";
						string callUri = string.Format("../Pages/RecordPrompt.aspx?{0}={1}&{2}={3}&{4}={5}", "TextPartId", this.partCount.ToString(), "PromptType", this.hPromptType.Value, "ElementType", Convert.ToInt32(ElementType.Dialog).ToString());
						ibCall.Attributes.Add("onclick", PopupHelper.GeneratePopupScript(callUri, "callme", 250, 600));
					}
					else
					{
						// Read-only rows hide all three audio controls.
						HyperLink hyperLink = (HyperLink)e.Item.FindControl("hlPlay");
						hyperLink.Visible = false;
						ImageButton ibUpload = (ImageButton) e.Item.FindControl("ibUpload");
						ibUpload.Visible = false;
						ImageButton ibCall = (ImageButton) e.Item.FindControl("ibCall");
						ibCall.Visible = false;
					}
				}
			}
		}
	}
}
