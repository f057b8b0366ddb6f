/*
 * Starts the process. It reads the logging switch and two port numbers from the application
 * settings. It then runs the left TcpServer's doLeftConnections on its own thread and calls the
 * right TcpServer's doRightConnections on the main thread.
 */
namespace com.alrerel.mcm.ScriptManager
{
    using System;
    using com.alrerel.mcm.ScriptManagerClientCommon;
    using System.Configuration;

    public class ScriptManagerMainline
    {
        [STAThread]
        static void Main(string[] args)
        {
            string[] strings_logging = ConfigurationSettings.AppSettings.GetValues("logging");
            // Logging is on only when the first "logging" value, trimmed, equals TRUE in any
            // letter case, such as " true "; a missing key leaves it off.
            if (strings_logging != null && strings_logging[0] != null && strings_logging[0].Trim().ToUpper() == "TRUE")
                Logger.setLoggingEnabled(true);
            else
                Logger.setLoggingEnabled(false);

            string[] strings_leftPort = ConfigurationSettings.AppSettings.GetValues("leftPort");
            // A missing key or a non-numeric value makes startup throw here, before any server
            // starts.
            int leftPort = Int32.Parse(strings_leftPort[0]);

            string[] strings_rightPort = ConfigurationSettings.AppSettings.GetValues("rightPort");
            int rightPort = Int32.Parse(strings_rightPort[0]);

            TcpServer leftServer = new TcpServer();
            leftServer.Port = leftPort;
            System.Threading.Thread leftThread = new System.Threading.Thread(leftServer.doLeftConnections);
            leftThread.Start();

            TcpServer rightServer = new TcpServer();
            rightServer.Port = rightPort;
            rightServer.doRightConnections();
        } // end Main() 

    }
}
