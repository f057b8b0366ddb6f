/*
 * Describes one dialog variable: name, category, value type, business and dependent flags, and an
 * optional audio string, all kept in fields inherited from SerializableDV. Values come from the
 * constructor arguments, and only Rep and Audio can be changed afterwards. The class is marked
 * serializable.
 */
using System;

namespace com.alrerel.mcm.ScriptManagerCompiledCommon
{
    [Serializable]
    public class DialogVariable : SerializableDV
    {
        /// <summary>
        /// Does not assign stringValueAudio, so it keeps whatever SerializableDV gives it. Use the
        /// six-argument overload or the Audio setter to supply audio.
        /// </summary>
        public DialogVariable(string pName, string pCategory, string pValueType, bool pIsBusinessVariable, bool pIsDependentVariable)
        {
            name = pName;
            category = pCategory;
            valueType = pValueType;
            isBusinessVariable = pIsBusinessVariable;
            isDependentVariable = pIsDependentVariable;
        }

        public DialogVariable(string pName, string pCategory, string pValueType, bool pIsBusinessVariable, bool pIsDependentVariable, string pStringValueAudio)
        {
            name = pName;
            category = pCategory;
            valueType = pValueType;
            isBusinessVariable = pIsBusinessVariable;
            isDependentVariable = pIsDependentVariable;
            stringValueAudio = pStringValueAudio;
        }

        /// <summary>
        /// Reads and writes the inherited val field, which neither constructor sets.
        /// </summary>
        public string Rep
        {
            get => val;
            set => val = value;
        }

        public string Audio
        {
            get => stringValueAudio;
            set => stringValueAudio = value;
        }

        /// <summary>
        /// These have no setters here, so these values stay as the constructor set them unless
        /// SerializableDV changes them.
        /// </summary>
        public string Name => name;
        public string Category => category;
        public string ValueType => valueType;
        public bool IsBusinessVariable => isBusinessVariable;
        public bool IsDependentVariable => isDependentVariable;
    }
}
