// This project's stand-in for ComponentArt.Web.UI.TreeView (used by the MCM application editor): renders the nodes as nested
// <ul>/<li> (data-node-id, css class, image, link or text) with a client-side toggle; hidden children
// unless Expanded. No postback: NodeSelected is declared for the pages' wiring only.
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ComponentArt.Web.UI
{
	public class TreeView : WebControl
	{
		public delegate void NodeSelectedEventHandler(object sender, TreeViewNodeEventArgs e);
#pragma warning disable 67
		public event NodeSelectedEventHandler NodeSelected;
#pragma warning restore 67

		TreeViewNodeCollection nodes;
		public TreeViewNodeCollection Nodes { get { return nodes ?? (nodes = new TreeViewNodeCollection(null)); } }
		public TreeViewNode SelectedNode { get; set; }

		public TreeView() : base(HtmlTextWriterTag.Div) { }

		protected override void RenderContents(HtmlTextWriter w)
		{
			RenderNodes(w, Nodes, true);
		}

		void RenderNodes(HtmlTextWriter w, TreeViewNodeCollection list, bool shown)
		{
			w.Write(shown ? "<ul class=\"tv\">" : "<ul class=\"tv\" style=\"display:none\">");
			foreach (TreeViewNode n in list)
			{
				string css = (n.CssClass ?? "") + (n == SelectedNode ? " selected" : "");
				w.Write("<li data-node-id=\"{0}\" class=\"{1}\">", HttpUtility.HtmlAttributeEncode(n.ID), HttpUtility.HtmlAttributeEncode(css.Trim()));
				if (n.Nodes.Count > 0)
					w.Write("<span class=\"tg\" onclick=\"var u=this.parentNode.lastChild,o=u.style.display=='none';u.style.display=o?'':'none';this.innerHTML=o?'-':'+';\">{0}</span>", n.Expanded ? "-" : "+");
				else
					w.Write("<span class=\"tg\"></span>");
				if (!string.IsNullOrEmpty(n.ImageUrl))
					w.Write("<img src=\"{0}\"{1}{2} alt=\"\"/>", HttpUtility.HtmlAttributeEncode(n.ImageUrl),
						n.ImageWidth > 0 ? " width=\"" + n.ImageWidth + "\"" : "", n.ImageHeight > 0 ? " height=\"" + n.ImageHeight + "\"" : "");
				if (!string.IsNullOrEmpty(n.NavigateUrl))
					w.Write("<a href=\"{0}\"{1}>{2}</a>", HttpUtility.HtmlAttributeEncode(n.NavigateUrl),
						string.IsNullOrEmpty(n.Target) ? "" : " target=\"" + HttpUtility.HtmlAttributeEncode(n.Target) + "\"", HttpUtility.HtmlEncode(n.Text));
				else
					w.Write("<span>{0}</span>", HttpUtility.HtmlEncode(n.Text));
				if (n.Nodes.Count > 0)
					RenderNodes(w, n.Nodes, n.Expanded);
				w.Write("</li>");
			}
			w.Write("</ul>");
		}
	}

	public class TreeViewNode
	{
		TreeViewNodeCollection nodes;
		public string Text { get; set; }
		public string ID { get; set; }
		public string CssClass { get; set; }
		public string ImageUrl { get; set; }
		public string NavigateUrl { get; set; }
		public string Target { get; set; }
		public int ImageHeight { get; set; }
		public int ImageWidth { get; set; }
		public bool Expanded { get; set; }
		public TreeViewNode ParentNode { get; internal set; }
		public TreeViewNodeCollection Nodes { get { return nodes ?? (nodes = new TreeViewNodeCollection(this)); } }
	}

	public class TreeViewNodeCollection : IEnumerable
	{
		readonly List<TreeViewNode> list = new List<TreeViewNode>();
		readonly TreeViewNode owner;
		internal TreeViewNodeCollection(TreeViewNode owner) { this.owner = owner; }

		public int Count { get { return list.Count; } }
		public TreeViewNode this[int index] { get { return list[index]; } }
		public void Add(TreeViewNode node) { node.ParentNode = owner; list.Add(node); }
		public void Clear() { list.Clear(); }
		public IEnumerator GetEnumerator() { return list.GetEnumerator(); }
	}

	public class TreeViewNodeEventArgs : System.EventArgs
	{
		public string Command { get; set; }
		public TreeViewNode Node { get; set; }
	}
}
