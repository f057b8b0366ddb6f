using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace WelneNix.Pages
{
	/// <summary>
	/// Summary description for Error.
	/// </summary>
	public class Error : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label lErrorMessage;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// HTML-encoding happens before CRLF becomes <br>, so only those breaks render as
			// markup. A missing parameter shows an empty message.
			lErrorMessage.Text = Server.HtmlEncode(Request.QueryString[WelneNix.Constants.Tokens.ERROR_MESSAGE] ?? string.Empty).Replace("\r\n","<br>");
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
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
