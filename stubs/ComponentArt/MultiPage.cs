// This project's stand-in for ComponentArt.Web.UI.MultiPage and PageView (used by the MCM application editor): renders every
// PageView as a <div>, the unselected ones hidden (display:none) so their inputs still post back.
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ComponentArt.Web.UI
{
	[ParseChildren(true), PersistChildren(false)]
	public class MultiPage : WebControl
	{
		public MultiPage() : base(HtmlTextWriterTag.Div) { }

		public int SelectedIndex
		{
			get { object o = ViewState["SelectedIndex"]; return o == null ? 0 : (int)o; }
			set { ViewState["SelectedIndex"] = value; }
		}

		protected override void RenderContents(HtmlTextWriter w)
		{
			for (int i = 0; i < Controls.Count; i++)
			{
				WebControl pv = (WebControl)Controls[i];
				if (i == SelectedIndex) pv.Style.Remove("display"); else pv.Style["display"] = "none";
				pv.RenderControl(w);
			}
		}
	}

	public class PageView : WebControl
	{
		public PageView() : base(HtmlTextWriterTag.Div) { }
	}
}
