/*
 * Checks whether the program named by the first argument has a server license valid for install,
 * and writes yes or no to the file named by the second.
 */
using System;
using System.IO;

namespace MCMLicenseCheck
{
	class LicenseCheck
	{
		[STAThread]
		static void Main(string[] args)
		{
            if(args.Length != 2) Console.WriteLine("Usage: MCMLicenseCheck <program name> <output file>");
            else
            {
                // Stays no unless the check below succeeds.
                string lOK = "no";

                com.alrerel.mcm.BRANELOR.Interface _branelor = new com.alrerel.mcm.BRANELOR.Interface();
                _branelor.mSpeechInterfaceType = "html";

                if (_branelor.IsServerLicenseOK(args[0], "install")) lOK = "yes";

                // Write errors are ignored, so the program exits quietly even when no answer was
                // written.
                try
                {
                    StreamWriter outfile = new StreamWriter(args[1]);
                    outfile.WriteLine(lOK);
                    outfile.Close();
                }
                catch (Exception)
                {
                }
            }
		}
	}
}
