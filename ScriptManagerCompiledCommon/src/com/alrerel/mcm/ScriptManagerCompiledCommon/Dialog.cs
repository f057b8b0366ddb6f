/*
 * Holds a dialog's name, subject, prompts, focus recognitions, orient-recognition flag and
 * application name. The fields are set by the constructor and are read through getter-only
 * properties, and the class is marked serializable.
 */
using System;

namespace com.alrerel.mcm.ScriptManagerCompiledCommon
{
    [Serializable]
    public class Dialog
    {
        protected string name;
        protected string subject;
        protected Prompt[] prompts;
        protected Recognition[] focusRecognition;
        protected bool disableOrientRecognition;
        protected string applicationName;

        /// <summary>
        /// Leaves every field at its default: null strings and arrays, and a false flag.
        /// </summary>
        public Dialog(){}

        public Dialog(
            string pName, 
            string pSubject,
            Prompt[] pPrompts,
            Recognition[] pFocusRecognition,
            bool pDisableOrientRecognition,
            string pApplicationName)
        {
            name = pName;
            subject = pSubject;
            // The array reference is stored without copying, so later changes to the caller's
            // array show through here.
            prompts = pPrompts;
            focusRecognition = pFocusRecognition;
            disableOrientRecognition = pDisableOrientRecognition;
            applicationName = pApplicationName;
        }

        public string Name => name;
        public string Subject => subject;
        /// <summary>
        /// Returns the stored array itself, so callers can change its elements even though there is
        /// no setter.
        /// </summary>
        public Prompt[] Prompts => prompts;
        public Recognition[] FocusRecognition => focusRecognition;
        public bool DisableOrientRecognition => disableOrientRecognition;
        public string ApplicationName => applicationName;
    }
}
