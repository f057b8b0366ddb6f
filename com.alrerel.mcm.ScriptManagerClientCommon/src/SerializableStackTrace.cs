using System;
using System.Diagnostics;

namespace com.alrerel.mcm.ScriptManagerClientCommon;

[Serializable]
public class SerializableStackTrace
{
	private int frameCount;

	private SerializableStackFrame[] frames;

	public int FrameCount
	{
		get
		{
			return frameCount;
		}
		set
		{
			frameCount = value;
		}
	}

	public SerializableStackTrace(StackTrace st)
	{
		frameCount = st.FrameCount;
		frames = new SerializableStackFrame[frameCount];
		for (int i = 0; i < frameCount; i++)
		{
			StackFrame frame = st.GetFrame(i);
			frames[i] = new SerializableStackFrame();
			frames[i].Method = frame.GetMethod().Name;
			frames[i].FileName = frame.GetFileName();
			frames[i].LineNumber = frame.GetFileLineNumber();
		}
	}

	public SerializableStackTrace(Exception e)
		: this(new StackTrace(e, fNeedFileInfo: true))
	{
	}

	/// <summary>
	/// Returns null for an index outside 0 to FrameCount - 1 instead of throwing.
	/// </summary>
	public SerializableStackFrame GetFrame(int index)
	{
		if (index >= 0 && index < frameCount)
		{
			return frames[index];
		}
		return null;
	}
}
