/*
 * Streams a prompt's wav file to the browser as a download. ElementType in the request picks the
 * source: for a dialog, the session's SelectedDialog, with PromptType and TextPartId choosing a
 * text part of its main or help prompt; otherwise, the session's SelectedVariable. A pending
 * temporary file wins over the stored WavFile, and any failure inside the try yields an HTML error
 * page.
 */
using System;
using System.Web;
using Microsoft.Win32;
using System.Configuration;
using System.IO;
using System.Text;
using System.Web.SessionState;
using Alrerel.Common;

namespace MCM_application_editor.Classes
{
	/// <summary>
	/// IRequiresSessionState gives ProcessRequest access to the session objects set by the editor
	/// controls.
	/// </summary>
	public class WavFileHandler : System.Web.IHttpHandler, System.Web.SessionState.IRequiresSessionState
	{

		public void ProcessRequest(HttpContext context)
		{
			String filename = String.Empty;
			// Read outside the try, so a missing value converts to 0 but non-numeric text throws
			// without the error page.
			ElementType elementType = (ElementType) Convert.ToInt32(context.Request["ElementType"]);

			try
			{
				if (elementType == ElementType.Dialog)
				{
					MCMDialog tempDialog = (MCMDialog) context.Session["SelectedDialog"];
			
					String promptType = context.Request.QueryString["PromptType"];
					// TextPartId is 1-based: TextPartId=1 selects index 0.
					int textPartIndex = Convert.ToInt32(context.Request.QueryString["TextPartId"]) - 1;

					// Only the exact text main selects Prompts[0]; any other PromptType value
					// selects Prompts[1], the help prompt.
					if (promptType.Equals("main"))
					{
						TextPart textPart = (TextPart) tempDialog.Prompts[0].SayTextParts[textPartIndex];

						// Temporary files live in the application home plus the
						// EditorTempWavFolder setting; a stored WavFile is used as a full path as
						// it stands.
						if (textPart.TempWavFile.Length > 0)
							filename = String.Format("{0}\\{1}", GetApplicationHome() + ConfigurationSettings.AppSettings["EditorTempWavFolder"], textPart.TempWavFile);
						else
							filename = textPart.WavFile;
					}
					else
					{
						TextPart textPart = (TextPart) tempDialog.Prompts[1].SayTextParts[textPartIndex];

						if (textPart.TempWavFile.Length > 0)
							filename = String.Format("{0}\\{1}", GetApplicationHome() + ConfigurationSettings.AppSettings["EditorTempWavFolder"], textPart.TempWavFile);
						else
							filename = textPart.WavFile;
					}
				}
				else
				{
					MCMBusinessVariable tempVariable = (MCMBusinessVariable)context.Session["SelectedVariable"];

					if (tempVariable.TempWavFile.Length > 0)
						filename = String.Format("{0}\\{1}", GetApplicationHome() + ConfigurationSettings.AppSettings["EditorTempWavFolder"], tempVariable.TempWavFile);
					else
						filename = tempVariable.WavFile;
				}

				// this is the logic the handler uses to stream the bytes of the wav file accross the internet
				FileStream fStream = System.IO.File.Open(filename, FileMode.Open, FileAccess.Read);
				byte[] outBuffer = new byte[fStream.Length];
				fStream.Read(outBuffer, 0, ((int) fStream.Length));
				fStream.Close();

				context.Response.Clear();
				// The download name is the text after the last backslash, so C:\wav\hello.wav
				// gives hello.wav; with no backslash, -1 + 1 keeps the whole name.
				context.Response.AddHeader("Content-Disposition", "attachment; filename=" + filename.Substring(filename.LastIndexOf("\\") + 1));
				context.Response.AddHeader("Content-Length", outBuffer.Length.ToString());
				context.Response.ContentType = "application/octet-stream";
				context.Response.BinaryWrite(outBuffer);
			}
			catch
			{
				context.Response.Write(FormatErrorHTML(filename, elementType));
				context.Response.Flush();
				context.Response.End();
			}
		}

		public bool IsReusable
		{
			get
			{
				return false;
			}
		}

		public String GetApplicationHome()
		{
			// Reads Home from the HKLM key whose name ends in the MCMVersion setting, adding a
			// trailing backslash so folder settings can be appended.
			String subkey = "Software\\Metaphor Solutions\\MCM" + ConfigurationSettings.AppSettings["MCMVersion"];
			using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(subkey))
				return regKey.GetValue("Home").ToString() + "\\";
		}

		private String FormatErrorHTML(String filename, ElementType elementType)
		{
			StringBuilder sb = new StringBuilder();
			String erroredType = (elementType == ElementType.Dialog) ? "dialog" : "business variable";

			sb = sb.Append("<html><head><link rel=\"stylesheet\" type=\"text/css\" href=\"../CSS/style_ie.css\"</head>");
			sb = sb.Append("<body style=\"background-color: #e5fae6\">");
			sb = sb.Append("<table>");
			sb = sb.Append("<tr><td><br/></td></tr>");
			sb = sb.Append("<tr><td class=\"l3Head\">Could not find file</td></tr>");
			sb = sb.AppendFormat("<tr><td class=\"body\">The audio file reference does not exist.  The file was {0}.  Please contact the system administrator.</td></tr>", filename);
			sb = sb.Append("<tr><td><br/></td></tr>");
			sb = sb.AppendFormat("<tr><td class=\"body\">Please hit the browser's back button to return to the {0} you were updating.</td></tr>", erroredType);			
			sb = sb.Append("</table>");
			sb = sb.Append("<body></html>");

			return sb.ToString();
		}
	}
}
