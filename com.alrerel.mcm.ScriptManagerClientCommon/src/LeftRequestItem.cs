/*
 * Holds one serializable request that Requester.leftRequest writes to the socket on port 8090. It
 * carries a session id, an action, an assembly path and class name, variable values and names,
 * recognition results with n-best lists and confidences, audio references, a debug flag, and
 * no-input and no-match counters with event flags. Values and StringValues read and write the same
 * backing array, and Value reads or writes that array's first element, so all three views stay in
 * step.
 */
using System;

namespace com.alrerel.mcm.ScriptManagerClientCommon;

[Serializable]
public class LeftRequestItem
{
	private string sessionId;

	private string action;

	private string assemblyPath;

	private string className;

	private string[] values;

	private string[] variableNames;

	private string logDBConnectionString;

	private string recognizedGoal;

	private bool debugFlag;

	private double[] recognitionConfidences;

	private string[][] nBestStringValues;

	private double[][] nBestRecognitionConfidences;

	private string[] audios;

	public int NNoInput;

	public int NNoMatch;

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

	/// <summary>
	/// Reads element 0 of the shared values array, or returns null when no array is set; an empty
	/// array throws here. The setter allocates a one-element array only when none exists; otherwise
	/// it overwrites element 0 and keeps the rest, so setting Value on a three-element array leaves
	/// elements 1 and 2 as they were.
	/// </summary>
	public string Value
	{
		get
		{
			return values == null ? null : values[0];
		}
		set
		{
			if (values == null)
			{
				values = new string[1] { null };
			}
			values[0] = value;
		}
	}

	public string Action
	{
		get
		{
			return action;
		}
		set
		{
			action = value;
		}
	}

	public string AssemblyPath
	{
		get
		{
			return assemblyPath;
		}
		set
		{
			assemblyPath = value;
		}
	}

	public string ClassName
	{
		get
		{
			return className;
		}
		set
		{
			className = value;
		}
	}

	public string[] StringValues
	{
		get
		{
			return values;
		}
		set
		{
			values = value;
		}
	}

	public string[] Values
	{
		get
		{
			return values;
		}
		set
		{
			values = value;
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

	public string LogDBConnectionString
	{
		get
		{
			return logDBConnectionString;
		}
		set
		{
			logDBConnectionString = value;
		}
	}

	public bool DebugFlag
	{
		get
		{
			return debugFlag;
		}
		set
		{
			debugFlag = value;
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

	/// <summary>
	/// Clears every event flag; the NNoInput and NNoMatch counters start at the int default of
	/// zero.
	/// </summary>
	public LeftRequestItem()
	{
		CallerHangup = ApplicationHangup = NoCallerInput = NoCallerInputAbort = InternalError = ApplicationAbortTransfer = PhoneTransfer = BridgeCall = NoRecognitionMatch = NoRecognitionAbort = false;
	}
}
