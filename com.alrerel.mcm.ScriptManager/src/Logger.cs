/*
 * Writes log lines to the console only after setLoggingEnabled(true); logging starts off.
 */
namespace com.alrerel.mcm.ScriptManager
{
    using System;

    public class Logger
    {
        static bool loggingEnabled = false;

        public static void setLoggingEnabled(bool val) { loggingEnabled = val; }

        public static void log(String s) { if (loggingEnabled) Console.WriteLine(s); }
    }
}
