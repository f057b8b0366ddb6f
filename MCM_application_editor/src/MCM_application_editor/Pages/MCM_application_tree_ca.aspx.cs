/*
 * Builds a ComponentArt tree for the MCM file named by the McmFileId query value, with internal
 * functions shown or hidden by request. When a function-call node is selected, the handler climbs
 * to the node above the "Dialog segments" or "Scripts" group. SelectFunctionNode then expands and
 * selects the dialog segment whose text matches the call, which jumps from a call to the segment
 * it names.
 */
#region Using Directives
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	using ComponentArt.Web.UI;

	using Alrerel.Common;
	using MCM_application_editor.Classes;
#endregion

namespace MCM_application_editor.Pages {
	/// <summary>
	/// Summary description for MCM_application_tree_ca.
	/// </summary>
	public class MCM_application_tree_ca : System.Web.UI.Page {
        protected ComponentArt.Web.UI.TreeView tvwApp;

        private void Page_Load(object sender, System.EventArgs e) {
            if (!IsPostBack) {
                String fileId = Request.QueryString["McmFileId"];
                // When this value is absent it defaults to true. When present, Convert.ToBoolean
                // accepts "true" or "false" in any case and throws on any other text.
                String showHideInternalFunctionsString = Request.QueryString["ShowInternalFunctions"];
                bool showHideInternalFunctions = true;

                // With no file id the tree is left as it was rendered.
                if (fileId != null && fileId.Length > 0) {
                    if (showHideInternalFunctionsString != null)
                        showHideInternalFunctions = Convert.ToBoolean(showHideInternalFunctionsString);

                    int id = Convert.ToInt32(fileId);

                    MCMFile fileData = MCMFileManager.GetFileById(id, this.Page.User.Identity.Name);
                    // Clearing first makes the tree hold only this file's nodes.
                    tvwApp.Nodes.Clear();
                    tvwApp.CssClass = "body";


                    TreeViewNode[] nodeSpecs = fileData.GenerateTreeNodes(showHideInternalFunctions, this.Page.User.Identity.Name);
                    for (int i = 0; i < nodeSpecs.Length; i++) {
                        tvwApp.Nodes.Add(nodeSpecs[i]);
                    }

                    // This check guards index 0 when the file produces no nodes at all.
                    if (nodeSpecs.Length > 0)
                        tvwApp.Nodes[0].Expanded = true;
                }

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
            this.tvwApp.NodeSelected += new ComponentArt.Web.UI.TreeView.NodeSelectedEventHandler(this.tvwApp_NodeSelected);
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion

        private void tvwApp_NodeSelected(object sender, ComponentArt.Web.UI.TreeViewNodeEventArgs e) {
            if (e.Command.Equals("SELECT")) {
                // Node IDs are read as "<type>_<rest>". An ID such as "7_abc" gives the prefix
                // "7", which is cast to ElementType. Requiring the underscore at an index above 0
                // skips IDs that have no prefix before it.
                if (e.Node.ID.IndexOf("_") > 0) {
                    ElementType nodeType = (ElementType)Convert.ToInt32(e.Node.ID.Substring(0, e.Node.ID.IndexOf("_")));
                    if (nodeType == ElementType.FunctionCall) {
                        TreeViewNode appFunctionRootNode = e.Node.ParentNode;

                        // The walk goes up the ancestors until it meets a group node, then takes
                        // that group's parent as the application node. If no ancestor has either
                        // text, the loop ends at null and the selection stays as it was.
                        while (appFunctionRootNode != null) {
                            if (appFunctionRootNode.Text.Equals("Dialog segments") || appFunctionRootNode.Text.Equals("Scripts")) {
                                appFunctionRootNode = appFunctionRootNode.ParentNode;
                                break;
                            }

                            appFunctionRootNode = appFunctionRootNode.ParentNode;
                        }

                        if (appFunctionRootNode != null) {
                            SelectFunctionNode(appFunctionRootNode, e.Node.Text);
                        }
                    }

				}
            }
        }

		/// <summary>
		/// Only the direct children of appNode are searched for the group, and only that group's
		/// direct children are searched for an exact text match. The first match wins. If either is
		/// missing, nothing changes.
		/// </summary>
		private void SelectFunctionNode(TreeViewNode appNode, string functionName) {
			TreeViewNode dsNode = null;
			foreach(TreeViewNode node in appNode.Nodes) {
				if(node.Text == "Dialog segments") {
					dsNode = node;
					break;
				}
			}

			if(dsNode != null) {
				foreach(TreeViewNode node in dsNode.Nodes) {
					if(node.Text.Equals(functionName)) {
						node.Expanded = true;
						tvwApp.SelectedNode = node;
						break;
					}
				}
			}
		}

	}
}
