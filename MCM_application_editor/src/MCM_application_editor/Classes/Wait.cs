using System;
using System.Web;

namespace MCM_application_editor.Classes
{
	public class Wait
	{

		private const String MAIN_IMAGE = "images/logo.bmp";
		private const int PROGRESS_BAR_SIZE = 10;
		private const String PROGRESS_BAR_STEP = "images/pro.bmp";
		private const String PROGRESS_BAR_ACTIVE_STEP = "images/pro2.bmp";
	
		public Wait()
		{

		}

		/// <summary>
		/// Sends a "please wait" to the browser and immediately flushes the response.
		/// </summary>
		public static void Send_Wait_Info(HttpResponse Response)
		{

			// Create our Main IMG and our table/table cells for the wait DISPLAY
			Response.Write("<div id=\"mydiv\" align=\"center\">");
 			Response.Write("<img src=\"images/logo.bmp\">");
			Response.Write("<div id=\"mydiv2\" align=\"center\">");
			for (int i = 1; i <= PROGRESS_BAR_SIZE; i++)
				Response.Write("<img id='pro" + i.ToString() + "' src='images/pro.bmp'>&nbsp;");
			Response.Write("</div>");
			Response.Write("</div>");

			// Create a client script to move the highlighter across the progress bar
			Response.Write("<script language=javascript>");
			// The script needs the images to be named pro1 to proN, matching the loop above.
			Response.Write("var counter=1;var countermax = " + PROGRESS_BAR_SIZE + ";var waitTimer;function ShowWait()");
			// Each tick lights the current step and resets the previous one, wrapping from
			// countermax back to 1; on step 1 the last step is reset.
			Response.Write("{ document.getElementById('pro' + counter).setAttribute(\"src\",\"images/pro2.bmp\"); if (counter == 1) document.getElementById('pro' + countermax).setAttribute(\"src\",\"images/pro.bmp\");else {var x=counter - 1; document.getElementById('pro' + x).setAttribute(\"src\",\"images/pro.bmp\");} counter++;if (counter > countermax) counter=1;}");
			Response.Write("function Start_Wait(){mydiv.style.visibility = \"visible\";waitTimer=window.setInterval(\"ShowWait()\",1000);}");
			Response.Write("function Stop_Wait(){ mydiv.style.visibility = \"hidden\";window.clearInterval(waitTimer);}");
			Response.Write("Start_Wait();</script>");
			
			// Send the content
			Response.Flush();
		}
	}
}
