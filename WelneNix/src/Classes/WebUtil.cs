/*
 * Builds the relative error-page URL, carrying the message in the error query parameter, and the
 * CRLF-joined text that Error.aspx shows with line breaks.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace WelneNix.Classes
{
	/// <summary>
	/// Summary description for WebUtil.
	/// </summary>
	public class WebUtil
	{
		private WebUtil()
		{
		}

		public static string CreateErrorRedirectURL(string message)
		{
			return string.Format("{0}?{1}={2}", "../Pages/Error.aspx", Constants.Tokens.ERROR_MESSAGE, message);
		}

		public static string CreateExceptionBasedMessage(string header, string body)
		{
			return string.Format("{0}\r\n{1}", header, body);
		}
	}
}
