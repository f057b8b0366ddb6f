/*
 * Shows the linker errors that an earlier request left in session under "LinkerErrorList", one
 * repeater row per error. Page_Load binds the list, and the ItemDataBound handler then fills each
 * row's message and shows the LineNumber and script panels only for errors that have those values.
 */
#region Using Directives
	using System;
	using System.Collections;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;


	using Alrerel.Common;
	using MCM_application_editor.Classes;
#endregion

namespace MCM_application_editor.Pages {
	/// <summary>
	/// Summary description for LinkerErrorPopup.
	/// </summary>
	public class LinkerErrorPopup : System.Web.UI.Page {
		protected System.Web.UI.WebControls.Repeater rptErrorList;


        private void Page_Load(object sender, System.EventArgs e) {
			// If nothing is stored under this key, the cast gives null and the repeater binds with
			// no rows.
			ArrayList linkerErrorList = (ArrayList)Session["LinkerErrorList"];

			rptErrorList.DataSource = linkerErrorList;
			rptErrorList.DataBind();
        }

        #region Web Form Designer generated code
		protected override void OnInit(EventArgs e) {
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
		private void InitializeComponent() {    
			this.rptErrorList.ItemDataBound += new System.Web.UI.WebControls.RepeaterItemEventHandler(this.rptErrorList_ItemDataBound);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void rptErrorList_ItemDataBound(object sender, RepeaterItemEventArgs e) {
			// Header, footer and separator items carry no DataItem, so only data rows are filled
			// in.
			if(e.Item.ItemType == ListItemType.AlternatingItem || e.Item.ItemType == ListItemType.Item) {
				LinkerError le = (LinkerError)e.Item.DataItem;
				Label lMessage = (Label)e.Item.FindControl("lMessage");
				lMessage.Text = le.Message;

				Label lLineNumber;
				Panel pLineNumber;
				// The panel is only switched to visible here. When LineNumber is empty it keeps
				// the visibility set in the markup.
				if(le.LineNumber.Length > 0) {
					pLineNumber = (Panel)e.Item.FindControl("pLineNumber");
					lLineNumber = (Label)e.Item.FindControl("lLineNumber");

					pLineNumber.Visible = true;
					lLineNumber.Text = le.LineNumber;
				}

                Label lScript;
                Panel pScript;
                // ScriptName is handled the same way: its panel is shown only when the value is
                // non-empty.
                if (le.ScriptName.Length > 0)
                {
                    pScript = (Panel)e.Item.FindControl("pScript");
                    lScript = (Label)e.Item.FindControl("lScript");

                    pScript.Visible = true;
                    lScript.Text = le.ScriptName;
                }
			}
		}
	}
}
