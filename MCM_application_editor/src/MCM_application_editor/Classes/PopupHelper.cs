/*
 * Builds JavaScript for opening and closing popups, meant for client onclick attributes.
 */
using System;

namespace MCM_application_editor.Classes
{
	public class PopupHelper
	{
		private PopupHelper()
		{
		}

		public static String GeneratePopupScript(String url, String name, int height, int width)
		{
			return GeneratePopupScript(url, name, height, width, true);
		}

		public static String GeneratePopupScript(String url, String name, int height, int width, bool includeReturn)
		{
			String script = "window.open(\"{0}\", \"{1}\", \"height={2}, width={3}, left=200, top=200, menubar=no, status=no, location=no, toolbar=no, scrollbars=yes, resizable=yes\");{4}";
			// Spaces are stripped from the window name; with includeReturn the trailing return
			// false; cancels the clicked control's default action, such as an image button's
			// postback.
			return String.Format(script, url, name.Replace(" ", String.Empty), height.ToString(), width.ToString(), includeReturn ? "return false;" : String.Empty);
		}

		public static String GenerateClosePopupScript()
		{
			return "window.close();";
		}

		public static String GenerateClosePopupScript(bool resubmitForm)
		{
			if (!resubmitForm)
				return GenerateClosePopupScript();
			
			// Submitting the opener's first form makes the page that opened the popup post back.
			return GenerateClosePopupScript() + "opener.document.forms[0].submit();";
		}
	}
}
