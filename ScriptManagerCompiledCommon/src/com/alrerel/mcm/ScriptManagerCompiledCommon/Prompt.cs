/*
 * Holds one prompt's settings as plain text values. The constructor stores all nine values, and
 * read-only properties hand them back. The class has no setters, so values change only through the
 * protected fields, for example in a subclass.
 */
using System;
namespace com.alrerel.mcm.ScriptManagerCompiledCommon
{
    /// <summary>
    /// Runtime serialization covers every field, and all of them are strings or string arrays.
    /// </summary>
    [Serializable]
    public class Prompt 
    {
        protected string name;
        protected string say;
        protected string[] sayAudio;
        protected string sayVariable;
        protected string tts;
        protected string ttsLanguage;
        protected string ttsVolume;
        protected string dialogAudioCacheDuration;
        protected string applicationName;

        /// <summary>
        /// Every field stays null here, so each property returns null until a subclass assigns it.
        /// </summary>
        public Prompt  () { }
        /// <summary>
        /// Values are stored as given, with no checks, so nulls and empty strings pass through
        /// unchanged.
        /// </summary>
        public Prompt (string  pName, string pSay, string[] pSayAudio, string pSayVariable, string pTts, string pTtsLanguage, string pTtsVolume, string pDialogAudioCacheDuration, string pApplicationName)
        {
            name = pName;
            say = pSay;
            // Only the array reference is stored, so later changes the caller makes to its
            // elements show through SayAudio.
            sayAudio = pSayAudio;
            sayVariable = pSayVariable;
            tts = pTts;
            ttsLanguage = pTtsLanguage;
            ttsVolume = pTtsVolume;
            dialogAudioCacheDuration = pDialogAudioCacheDuration;
            applicationName = pApplicationName;
        }
        public string Name
        {
            get { return name; }
        }
        public string Say
        {
            get { return say; }
        }
        /// <summary>
        /// Returns the stored array itself, so a caller can change its elements inside this prompt.
        /// </summary>
        public string[] SayAudio
        {
            get { return sayAudio; }
        }
        public string SayVariable
        {
            get { return sayVariable; }
        }
        public string Tts
        {
            get { return tts; }
        }
        public string TtsLanguage
        {
            get { return ttsLanguage; }
        }
        /// <summary>
        /// The volume stays a string and is never parsed here.
        /// </summary>
        public string TtsVolume
        {
            get { return ttsVolume; }
        }
        public string DialogAudioCacheDuration
        {
            get { return dialogAudioCacheDuration; }
        }
        public string ApplicationName
        {
            get { return applicationName; }
        }
    }
}
