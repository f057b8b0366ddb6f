// This project's stand-in for ComponentArt.Web.UI.TabStrip (used by the MCM application editor): renders the visible tabs
// (Text is HTML) as a row; with AutoPostBackOnSelect the enabled ones are postback links carrying
// their index, and the postback selects that tab and raises ItemSelected.
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ComponentArt.Web.UI
{
	[ParseChildren(true), PersistChildren(false)]
	public class TabStrip : WebControl, IPostBackEventHandler
	{
		public delegate void ItemSelectedEventHandler(object sender, TabStripTabEventArgs e);
		public event ItemSelectedEventHandler ItemSelected;

		readonly TabStripTabCollection tabs = new TabStripTabCollection();

		[PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public TabStripTabCollection Tabs { get { return tabs; } }

		public bool AutoPostBackOnSelect { get; set; }

		int SelectedIndex
		{
			get { object o = ViewState["SelectedIndex"]; return o == null ? 0 : (int)o; }
			set { ViewState["SelectedIndex"] = value; }
		}

		public TabStripTab SelectedTab { get { return SelectedIndex < tabs.Count ? tabs[SelectedIndex] : null; } }

		public TabStrip() : base(HtmlTextWriterTag.Div) { }

		public void RaisePostBackEvent(string eventArgument)
		{
			Page.ClientScript.ValidateEvent(UniqueID, eventArgument);
			SelectedIndex = int.Parse(eventArgument);
			if (ItemSelected != null)
				ItemSelected(this, new TabStripTabEventArgs());
		}

		protected override void RenderContents(HtmlTextWriter w)
		{
			for (int i = 0; i < tabs.Count; i++)
			{
				TabStripTab tab = tabs[i];
				if (!tab.Visible)
					continue;
				string css = i == SelectedIndex ? "tab selected" : "tab";
				if (AutoPostBackOnSelect && tab.Enabled && i != SelectedIndex)
					w.Write("<a class=\"{0}\" href=\"{1}\">{2}</a> ", css, Page.ClientScript.GetPostBackClientHyperlink(this, i.ToString(), true), tab.Text);
				else
					w.Write("<span class=\"{0}\">{1}</span> ", css, tab.Text);
			}
		}
	}

	public class TabStripTabCollection : List<TabStripTab> { }

	public class TabStripTab
	{
		public TabStripTab() { Enabled = true; Visible = true; }
		public string ID { get; set; }
		public string Text { get; set; }
		public bool Enabled { get; set; }
		public bool Visible { get; set; }
	}

	public class TabStripTabEventArgs : System.EventArgs { }
}
