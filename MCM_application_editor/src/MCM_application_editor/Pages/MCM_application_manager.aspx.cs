/*
 * Gives a version drop-down and two buttons. The list is filled with fixed entries on first load.
 * Each button click shows a fixed result message in its own label and hides the other button's
 * label, so at most one result is visible after a click.
 */
#region Using Directives
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
#endregion

namespace MCM_application_editor.Pages {
	/// <summary>
	/// Summary description for MCM_application_manager.
	/// </summary>
	public class MCM_application_manager : System.Web.UI.Page {
		protected System.Web.UI.WebControls.Button bApply;
		protected System.Web.UI.WebControls.DropDownList ddFileVersions;
		protected System.Web.UI.WebControls.Button bRollback;
		protected System.Web.UI.WebControls.Label lRollbackResults;
		protected System.Web.UI.WebControls.Label lApplyResults;

		private void Page_Load(object sender, System.EventArgs e) {
			// Entries are added only on the first request. On postbacks the drop-down gets them
			// back from view state, so adding them again would give duplicates.
			if(!IsPostBack) {
				ddFileVersions.Items.Add(new ListItem("Outlook v1.1"));
				ddFileVersions.Items.Add(new ListItem("Outlook v1.2"));
				ddFileVersions.Items.Add(new ListItem("Outlook v2.0"));
				ddFileVersions.Items.Add(new ListItem("Flowers v1.1"));
				ddFileVersions.Items.Add(new ListItem("Flowers v1.2"));
				ddFileVersions.Items.Add(new ListItem("Flowers v1.3"));
				ddFileVersions.Items.Add(new ListItem("Flowers v1.4"));
			}
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e) {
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
			this.bApply.Click += new System.EventHandler(this.bApply_Click);
			this.bRollback.Click += new System.EventHandler(this.bRollback_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void bApply_Click(object sender, System.EventArgs e) {
			lApplyResults.Visible = true;
			lApplyResults.Text = "Master file update applied successfully!";
			// Hiding the rollback label leaves only the result of the latest action on screen.
			lRollbackResults.Visible = false;
		}

		private void bRollback_Click(object sender, System.EventArgs e) {
			lRollbackResults.Visible = true;
			lRollbackResults.Text = "Application successfully rolled back!";
			// This is the mirror of the apply handler, so an earlier apply message is cleared.
			lApplyResults.Visible = false;
		}
	}
}
