/*
 * Sends one request object to a local socket server and reads back one reply, opening a new TCP
 * connection for each call and closing it afterwards. leftRequest talks to port 8090 with a single
 * connection attempt and exchanges a LeftRequestItem for a LeftResponseItem. rightRequest talks to
 * port 8092 through the retries in openClient, sets a receive timeout, and exchanges a
 * RightRequestItem for a RightResponseItem. The VERB_ strings are the Action values that the
 * callback code puts into requests.
 */
using System;
using System.Net.Sockets;
using System.Threading;

namespace com.alrerel.mcm.ScriptManagerClientCommon;

public class Requester
{
	public static string VERB_END = "end";

	public static string VERB_SPAWN = "spawn";

	public static string VERB_INTERRUPT = "interrupt";

	public static string VERB_DO_CHECK_FOR_INTERRUPT = "doCheckForInterrupt";

	public static string VERB_DO_TELL = "doTell";

	public static string VERB_DO_TELL_NO_WAIT = "doPromptNoWait";

	public static string VERB_DO_RECORD = "doRecord";

	public static string VERB_DO_GET_VARIABLES = "doAskForVariables";

	public static string VERB_DO_EXIT = "doExit";

	public static string VERB_REPORT_EXCEPTION = "reportException";

	public static string VERB_DO_TRANSFER_CALL = "doTransferCall";

	public static string VERB_DO_CALL_BRIDGE = "doCallBridge";

	public static string VERB_DO_HANGUP = "doHangup";

	public static string VERB_EVENT = "event";

	public static LeftResponseItem leftRequest(LeftRequestItem request)
	{
		int port = 8090;
		TcpClient c = null;
		try
		{
			c = new TcpClient("localhost", port);
			NetworkStream netStream = c.GetStream();
			Serializer.serializeObject(netStream, request);
			LeftResponseItem result = (LeftResponseItem)Serializer.deserializeObject(netStream);
			netStream.Close();
			return result;
		}
		catch (Exception e)
		{
			// Any failure, whether in connecting or in serializing either object, surfaces as a
			// new Exception whose message carries the original message text.
			throw new Exception("Error: Socket exception from leftRequest: " + e.Message);
		}
		finally
		{
			// A failure while closing the socket is reported as its own exception with a separate
			// message.
			if (c != null)
			{
				try
				{
					c.Close();
				}
				catch (Exception innerException)
				{
					throw new Exception("Error: Exception from leftRequest socket close: " + innerException.Message);
				}
			}
		}
	}

	/// <summary>
	/// Tries up to three times and sleeps 2000 ms after each failed attempt except the last. The
	/// sequence fail, sleep, fail, sleep, fail brings numTries to 0 and ends the loop with c still
	/// null, so the method throws with the last error text after about four seconds of waiting.
	/// </summary>
	protected static TcpClient openClient(string server, int port)
	{
		string lastException = null;
		TcpClient c = null;
		int numTries = 3;
		bool noError = false;
		while (!noError)
		{
			try
			{
				c = new TcpClient(server, port);
				noError = true;
			}
			catch (Exception e)
			{
				lastException = e.Message;
				numTries--;
				if (numTries == 0)
				{
					noError = true;
				}
				else
				{
					Thread.Sleep(2000);
				}
			}
		}
		if (c == null)
		{
			throw new Exception("Error: could not open socket to script manager: " + lastException);
		}
		return c;
	}

	public static RightResponseItem rightRequest(RightRequestItem request, bool debug)
	{
		int port = 8092;
		TcpClient c = null;
		try
		{
			c = openClient("localhost", port);
			if (debug)
			{
				// ReceiveTimeout is in milliseconds, so 1800000 allows thirty minutes for the
				// reply in debug mode and 300000 allows five minutes otherwise.
				c.ReceiveTimeout = 1800000;
			}
			else
			{
				c.ReceiveTimeout = 300000;
			}
			NetworkStream netStream = c.GetStream();
			Serializer.serializeObject(netStream, request);
			netStream.Flush();
			RightResponseItem result = (RightResponseItem)Serializer.deserializeObject(netStream);
			netStream.Close();
			return result;
		}
		catch (Exception e)
		{
			throw e;
		}
		finally
		{
			if (c != null)
			{
				try
				{
					c.Close();
				}
				catch (Exception innerException)
				{
					throw new Exception("Error: Exception from rightRequest socket close: " + innerException.Message);
				}
			}
		}
	}
}
