/*
 * Carries one reply as a serializable set of values: recognition results, variable names, counters
 * and outcome flags, mostly through plain get/set properties or public fields. Only Data has
 * logic. It reads and writes the first slot of the array that MultiData exposes, so the two views
 * share one store.
 */
using System;
using com.alrerel.mcm.ScriptManagerCompiledCommon;

namespace com.alrerel.mcm.ScriptManagerClientCommon
{
	[Serializable()]
	public class RightResponseItem
	{
		private string sessionId;
		private string error;
		private DialogVariableMap dialogVariableMap; // the mapping of params and their values for this response (if available)
		private bool interruption;

		private string[] data;
		private string recognizedGoal;
		/// <summary>
		/// Nothing keeps its length in step with data or with the n-best arrays; each is set on its
		/// own.
		/// </summary>
		private double[] recognitionConfidences;
		/// <summary>
		/// Jagged: each inner array may have its own length, set apart from
		/// nBestRecognitionConfidences.
		/// </summary>
		private string[][] nBestStringValues;
		private double[][] nBestRecognitionConfidences;
		private string[] audios;
		private string[] variableNames;
		public int NNoInput;
		public int NNoMatch;

		/// <summary>
		/// These flags are independent fields defaulting to false; nothing stops several being true
		/// together.
		/// </summary>
		public bool CallerHangup;
		public bool ApplicationHangup;
		public bool NoCallerInput;
		public bool NoCallerInputAbort;
		public bool InternalError;
		public bool ApplicationAbortTransfer;
		public bool PhoneTransfer;
		public bool BridgeCall;
		public bool NoRecognitionMatch;
		public bool NoRecognitionAbort;

		// Constructor
		public RightResponseItem()
		{
		}

		public bool IsInterrupted
		{
			get
			{
				return interruption;
			}
			set
			{
				interruption = value;
			}
		}

		public double[] RecognitionConfidences
		{
			get
			{
				return recognitionConfidences;
			}
			set
			{
				recognitionConfidences = value;
			}
		}

		public string SessionId
		{
			get
			{
				return sessionId;
			}
			set
			{
				sessionId = value;
			}
		}

		public string Data
		{
			get
			{
				// Example: on a fresh item this returns null; after MultiData = {"a","b"} it
				// returns "a". An empty array has no first slot, so reading then throws.
				if (data==null)
					return null;
				return data[0];
			}
			set
			{
				// Only a null array is replaced. An existing one keeps its length, so Data = "c"
				// over {"a","b"} gives {"c","b"}.
				if (data==null)
					data = new string[1];
				data[0] = value;
			}
		}

		public string[] MultiData
		{
			get
			{
				return data;
			}
			set
			{
				data = value;
			}
		}

		public DialogVariableMap DIALOG_VARIABLE_MAP
		{
			get
			{
				return dialogVariableMap;
			}
			set
			{
				dialogVariableMap = value;
			}
		}

		public string Error
		{
			get
			{
				return error;
			}
			set
			{
				error = value;
			}
		}

		public string RecognizedGoal
		{
			get
			{
				return recognizedGoal;
			}
			set
			{
				recognizedGoal = value;
			}
		}
		
		public string[][] NBestStringValues
		{
			get
			{
				return nBestStringValues;
			}
			set
			{
				nBestStringValues = value;
			}
		}

		public double[][] NBestRecognitionConfidences
		{
			get
			{
				return nBestRecognitionConfidences;
			}
			set
			{
				nBestRecognitionConfidences = value;
			}
		}

		public string[] Audios
		{
			get
			{
				return audios;
			}
			set
			{
				audios = value;
			}
		}

		public string[] VariableNames
		{
			get
			{
				return variableNames;
			}
			set
			{
				variableNames = value;
			}
		}
	}
}
