/*
 * Carries one linker error's message, line number and script name as read-only strings, set once
 * by the constructor.
 */
using System.Web;

namespace Alrerel.Common
{
    public class LinkerError
    {
        private string message;
        private string lineNumber;
        private string scriptName;

        /// <summary>
        /// Arguments are stored unchecked, so nulls pass through to the getters.
        /// </summary>
        public LinkerError(string message, string lineNumber, string scriptName)
        {
            this.message = message;
            this.lineNumber = lineNumber;
            this.scriptName = scriptName;
        }

        public string Message {
            get { return message; }
        }
        
        public string LineNumber {
            get { return lineNumber; }
        }

        public string ScriptName {
            get { return scriptName; }
        }

    }
}
