/*
 * Holds one business variable read from a project's variable list: its category, VariableType,
 * current value and audio file name, plus a TempWavFile that always starts empty. Category and
 * type are fixed at construction, while Value, WavFile and TempWavFile can be changed by callers.
 */
namespace Alrerel.Common
{
	/// <summary>
	/// Summary description for MCMBusinessVariable.
	/// </summary>
	public class MCMBusinessVariable : MCMLanguageElement
	{
		string category;
		VariableType variableType;
		string variableValue;
		string wavFile;
		string tempWavFile;

		public MCMBusinessVariable(string name, string displayName, string category, VariableType variableType, 
								   string variableValue, string wavFile, MCMFile mcmFile) 
			: base(name, displayName, ElementType.BusinessVariable, mcmFile)
		{
			this.category = category;
			this.variableType = variableType;
			this.variableValue = variableValue;
			this.wavFile = wavFile;
			this.tempWavFile = string.Empty;
		}

		internal MCMBusinessVariable(string name, string displayName, string category, VariableType variableType, 
									string variableValue, string wavFile, MCMFile mcmFile, int id) 
			: base(name, displayName, ElementType.BusinessVariable, mcmFile, id)
		{
			this.category = category;
			this.variableType = variableType;
			this.variableValue = variableValue;
			this.wavFile = wavFile;
			this.tempWavFile = string.Empty;
		}

		public string Category
		{
			get
			{
				return category;
			}
		}

		public string Value
		{
			get
			{
				return variableValue;
			}

			set
			{
				variableValue = value;
			}
		}

		public VariableType VariableType
		{
			get 
			{
				return variableType;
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

		/// <summary>
		/// Copies through the internal constructor so the copy keeps this element's id; TempWavFile
		/// is not copied and starts empty in the clone.
		/// </summary>
		public MCMBusinessVariable Clone()
		{
			return new MCMBusinessVariable(this.name, this.displayName, this.category, this.variableType, this.variableValue, this.wavFile, this.mcmFile, id);
		}
	}
}
