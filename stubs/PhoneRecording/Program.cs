// Stand-in for the outside phone-recording service used by the editor's RecordPrompt page.
// It places no call: on POST phone=<number>&voice_gateway=<gateway> it keys a phone_recording_status
// row by the number's digits (call_initiated), answers 200, then writes a short silent wav under
// <Home>\recordings and sets the row to success with that file's path (or error with the message).
//   mono PhoneRecording.exe [listen prefix] [odbc connection string]
using System;
using System.Data.Odbc;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using Microsoft.Win32;

class Program
{
	static string connectionString = "DRIVER={MySQL ODBC 3.51 Driver};SERVER=localhost;USER=root;PASSWORD=;OPTION=3;DATABASE=mcm_editor;";

	static void Main(string[] args)
	{
		string prefix = args.Length > 0 ? args[0] : "http://localhost:8094/record/";
		if (args.Length > 1) connectionString = args[1];
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add(prefix);
		listener.Start();
		Console.WriteLine("phone-recording stand-in listening on " + prefix);
		while (true)
		{
			HttpListenerContext context = listener.GetContext();
			string body = new StreamReader(context.Request.InputStream, Encoding.ASCII).ReadToEnd();
			string phone = HttpUtility.ParseQueryString(body)["phone"] ?? "";
			string digits = "";
			foreach (char c in phone)
				if (char.IsDigit(c)) digits += c;
			if (context.Request.HttpMethod != "POST" || digits.Length == 0)
				context.Response.StatusCode = 400;
			else
			{
				Execute("DELETE FROM phone_recording_status WHERE phone_number = ?", digits);
				Execute("INSERT INTO phone_recording_status (phone_number, status_type, status_text) VALUES (?, ?, ?)", digits, "call_initiated", "");
				new Thread(() => Record(digits)).Start();
			}
			context.Response.Close();
		}
	}

	// The "recording": one second of 8 kHz 16-bit mono silence.
	static void Record(string digits)
	{
		Thread.Sleep(3000);
		try
		{
			string home = Registry.LocalMachine.OpenSubKey(@"Software\Metaphor Solutions\MCM30").GetValue("Home").ToString();
			Directory.CreateDirectory(Path.Combine(home, "recordings"));
			string name = "rec_" + digits + "_" + DateTime.Now.Ticks + ".wav";
			using (BinaryWriter w = new BinaryWriter(File.Create(Path.Combine(home, "recordings", name))))
			{
				int data = 16000;
				w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + data); w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
				w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(16000); w.Write((short)2); w.Write((short)16);
				w.Write(Encoding.ASCII.GetBytes("data")); w.Write(data); w.Write(new byte[data]);
			}
			Execute("UPDATE phone_recording_status SET status_type = ?, status_text = ? WHERE phone_number = ?", "success", home + @"\recordings\" + name, digits);
		}
		catch (Exception e)
		{
			Execute("UPDATE phone_recording_status SET status_type = ?, status_text = ? WHERE phone_number = ?", "error", e.Message, digits);
		}
	}

	static void Execute(string sql, params object[] values)
	{
		using (OdbcConnection conn = new OdbcConnection(connectionString))
		{
			conn.Open();
			OdbcCommand cmd = new OdbcCommand(sql, conn);
			foreach (object value in values)
				cmd.Parameters.AddWithValue("?", value);
			cmd.ExecuteNonQuery();
		}
	}
}
