/*
 * Fills a drop-down with the current user's MCM files and steers the sibling frames by emitting
 * startup scripts. A user who fails the access check has the parent window sent to the in-use page
 * and gets no list. Choosing a file loads the tree page into fTree with internal functions hidden.
 * The show/hide image flips a hidden field and reloads the tree, passing the value read before the
 * flip.
 */
#region Using directives
	using System;
	using System.Collections;
	using System.Web;
 	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
    using System.Web.Services;

	using System.Xml.Serialization;
	using ComponentArt.Web.UI;
	using Alrerel.Common;
	using MCM_application_editor.Classes;
#endregion

namespace MCM_application_editor.Pages {
	/// <summary>
	/// Summary description for MCM_application_list.
	/// </summary>
	public class MCM_application_list : System.Web.UI.Page {
		protected System.Web.UI.WebControls.ImageButton lnkShowHide;
		protected System.Web.UI.HtmlControls.HtmlInputHidden hHideShow;
		protected System.Web.UI.WebControls.DropDownList ddApplications;

        /// <summary>
        /// Determines whether or not a user is allowed access to a file.
        /// </summary>        
        private bool AllowAccess() {
            string user_name = this.Page.User.Identity.Name;
            string client_ip = Request.UserHostAddress;

            return UserAuthentication.AllowUserAccess(user_name, client_ip);
        }

		private void Page_Load(object sender, System.EventArgs e) {
            // On denial the parent window is redirected, and no list is built on this request.
            if (!AllowAccess())
                RegisterStartupScript("startup", @"<script lanuage=""javascript"">parent.location='MCM_application_editor_in_use.htm';</script>");
            else if (!IsPostBack) {
                // On any change, the browser first points the detail frame back at the help page.
                ddApplications.Attributes.Add("onchange", "parent.fDetail.location = 'MCM_editor_help.aspx';");

                // check to see if list of MCM application files should be re-populated
                MCMFileManager.RepopulateFiles(this.Page.User.Identity.Name);
                ArrayList applist = MCMFileManager.GetMCMFiles(this.Page.User.Identity.Name);
                ddApplications.DataSource = applist;
                ddApplications.DataTextField = "Name";
                ddApplications.DataValueField = "Id";
                ddApplications.DataBind();
                // The placeholder is inserted after DataBind because binding replaces the existing
                // items. Its value "0" marks it as "no file".
                ddApplications.Items.Insert(0, new ListItem("select an application ->", "0"));
                lnkShowHide.Visible = false;
            }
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
		private void InitializeComponent()
		{    
			this.ddApplications.SelectedIndexChanged += new System.EventHandler(this.ddApplications_SelectedIndexChanged);
			this.lnkShowHide.Click += new System.Web.UI.ImageClickEventHandler(this.lnkShowHide_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
		
		private void ddApplications_SelectedIndexChanged(object sender, System.EventArgs e) {
			int id = Convert.ToInt32(ddApplications.SelectedValue);

            // The placeholder is removed on the first selection. Checking its value "0" means this
            // happens only once, even if the placeholder itself was the one chosen.
            if (ddApplications.Items[0].Value.Equals("0"))
                ddApplications.Items.RemoveAt(0);

			// An id of 0 comes from the placeholder, so the tree is not loaded.
			if(id > 0) {
				RegisterStartupScript("startscript", string.Format(@"<script language=""javascript"">parent.fTree.location='{0}?{1}={2}&{3}=false';</script>", "MCM_application_tree_ca.aspx", "McmFileId", id.ToString(), "ShowInternalFunctions"));
			}
		}

		private void lnkShowHide_Click(object sender, System.Web.UI.ImageClickEventArgs e) {
			string hideShow = hHideShow.Value;
			int id = Convert.ToInt32(ddApplications.SelectedValue);

			// Trace: when the field holds "false", the URL carries ShowInternalFunctions=false,
			// the field becomes "true" and the image becomes show_detail. The next click then
			// sends true.
			if(hideShow.Equals("false")) {
				lnkShowHide.ImageUrl="../Images/show_detail.gif";
				lnkShowHide.ToolTip = "Click here to view the MCM's data interfaces and internal functions.";
				hHideShow.Value = "true";
			}
			else {
				lnkShowHide.ImageUrl="../Images/hide_detail.gif";
				lnkShowHide.ToolTip = "Click here to hide the MCM's data interfaces and internal functions.";
				hHideShow.Value = "false";
			}

			RegisterStartupScript("startscript", string.Format(@"<script language=""javascript"">parent.fTree.location='{0}?{1}={2}&{3}={4}';</script>", "MCM_application_tree_ca.aspx", "McmFileId", id.ToString(), "ShowInternalFunctions", hideShow));
		}
	}
}
