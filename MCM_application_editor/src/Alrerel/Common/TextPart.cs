/*
 * Holds one named piece of text with its type, a wav file path, and a second wav path that starts
 * empty and is set separately.
 */
using System;

namespace Alrerel.Common
{
    public class TextPart
    {
        private string name;
        private string text;
        private string wavFile;
        /// <summary>
        /// Starts as an empty string rather than null until a caller assigns TempWavFile, and
        /// changing it leaves wavFile untouched.
        /// </summary>
        private string tempWavFile;
        private TextPartType type;

        public TextPart(string name, string text, string wavFile, TextPartType type)
        {
            this.name = name;
            this.text = text;
            this.wavFile = wavFile;
            this.type = type;
            tempWavFile = string.Empty;
        }

        /// <summary>
        /// Name and Type have no setters, so they keep the constructor's values, while Text and
        /// WavFile can be replaced later.
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
        }
        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                text = value;
            }
        }
        public string WavFile
        {
            get
            {
                return wavFile;
            }
            set
            {
                wavFile = value;
            }
        }
        public TextPartType Type
        {
            get
            {
                return type;
            }
        }
        public string TempWavFile
        {
            get
            {
                return tempWavFile;
            }
            set
            {
                tempWavFile = value;
            }
        }
    }
}
