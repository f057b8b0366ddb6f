using System;
using System.IO;
using System.Net.Sockets;
using System.Net;
using System.Threading;
using System.Collections;
using com.alrerel.mcm.ScriptManagerClientCommon;
using com.alrerel.mcm.ScriptManagerCompiledCommon;

namespace com.alrerel.mcm.ScriptManager
{
	/// <summary>
	/// Accepts left and right connections, each carrying one serialized request, and routes
	/// requests with the same session id to one ProcessPair in a table shared by all instances.
	/// </summary>
	public class TcpServer
	{
		private int port;
		protected TcpListener rserver;
		protected TcpListener lserver;
		protected TcpClient rclient;
		protected TcpClient lclient;

        private static Hashtable sessionIdToProcessPair = new System.Collections.Hashtable();
        private static int leftConnectionCount = 0;
        private static int rightConnectionCount = 0;

        /// <summary>
        /// Each field starts with ';', so the result can be appended directly to other status text.
        /// </summary>
        public static String getStatusInfo()
        {
            return ";sessionCount=" + Convert.ToString(sessionIdToProcessPair.Count) +
                ";leftConnectionCount=" + Convert.ToString(leftConnectionCount) +
                ";rightConnectionCount=" + Convert.ToString(rightConnectionCount);
        }

		public int Port 
		{ 
			get { return port; } 
			set { port = value; } 
		}

		public void handleRightConnection(Object state)
		{
            rightConnectionCount++;

            TcpClient RightClient = (TcpClient)state;

			Logger.log("Right Connected!");
			NetworkStream RightStream = RightClient.GetStream();
			Object obj = null;
			try
			{
				obj = Serializer.deserializeObject(RightStream);
			}
			catch (Exception e) when (!(e is EndOfStreamException))
			{
				// a malformed request is dropped below; a connection closed before any request still ends the server
			}
			RightRequestItem RightRequest = obj as RightRequestItem;
			if (RightRequest == null || RightRequest.SessionId == null)
			{
				RightClient.Close();
				return;
			}

			// look up the process pair for the session id, under the table's lock so that a session gets one pair
			Monitor.Enter(sessionIdToProcessPair);
            ProcessPair pp = (ProcessPair) sessionIdToProcessPair[RightRequest.SessionId];
			if (pp == null)
			{
                Logger.log("-- right: creating a process pair for session id " + RightRequest.SessionId);

                pp = new ProcessPair();
                sessionIdToProcessPair[RightRequest.SessionId] = pp;
			}
			Monitor.Exit(sessionIdToProcessPair);

			// One request of a session at a time: both sides share the pair's fields
			Monitor.Enter(pp);
			pp.NewClient = RightClient;
			pp.NewStream = RightStream;
			pp.RightRequest = RightRequest;

			if (pp.handleRightRequest())
			{
				//The session has ended, so clear the process pair(PP) from the hashtable.
				Monitor.Enter(sessionIdToProcessPair);
                // Assigning null keeps the key, so Count in getStatusInfo still includes ended
                // sessions; a later request with this id finds null and gets a new pair.
                sessionIdToProcessPair[RightRequest.SessionId] = null;
				Monitor.Exit(sessionIdToProcessPair);
                Logger.log("right killed pp for " + RightRequest.SessionId);
			}
			Monitor.Exit(pp);
		}

		public void handleLeftConnection(Object state)
		{
            leftConnectionCount++;

            TcpClient LeftClient = (TcpClient)state;

			Logger.log("Left Connected!");

			NetworkStream LeftStream = LeftClient.GetStream();
			Object obj = null;
			try
			{
				obj = Serializer.deserializeObject(LeftStream);
			}
			catch (Exception e) when (!(e is EndOfStreamException))
			{
				// a malformed request is dropped below; a connection closed before any request still ends the server
			}
			LeftRequestItem LeftRequest = obj as LeftRequestItem;
			// only a client on this machine may stop the server; elsewhere exit is an unknown action
			if (LeftRequest != null && LeftRequest.Action == "exit" && IPAddress.IsLoopback(((IPEndPoint)LeftClient.Client.RemoteEndPoint).Address))
			{
				Close();
				// Ends the process, including handlers still running on other pool threads.
				Environment.Exit(0);
			}
			if (LeftRequest == null || LeftRequest.SessionId == null)
			{
				LeftClient.Close();
				return;
			}
			//try to find an existing session, under the table's lock so that a session gets one pair
			Monitor.Enter(sessionIdToProcessPair);
            ProcessPair pp = (ProcessPair) sessionIdToProcessPair[LeftRequest.SessionId];
			if (pp == null)
			{
				Logger.log("left about to create pp for " + LeftRequest.SessionId);

				pp = new ProcessPair();
				sessionIdToProcessPair[LeftRequest.SessionId] = pp;
			}
			Monitor.Exit(sessionIdToProcessPair);

			// One request of a session at a time: both sides share the pair's fields
			Monitor.Enter(pp);
			pp.NewClient = LeftClient;
			pp.NewStream = LeftStream;
			pp.LeftRequest = LeftRequest;

			Logger.log("about to process left request");

			if (pp.handleLeftRequest())
			{
				//The session has ended,
				//so clear the process pair(PP) from the hashtable.
				Monitor.Enter(sessionIdToProcessPair);
                sessionIdToProcessPair[LeftRequest.SessionId] = null;
				Monitor.Exit(sessionIdToProcessPair);
                Logger.log("left killed pp for " + LeftRequest.SessionId);
			}
			Monitor.Exit(pp);
		}

		public void doLeftConnections()
		{
			try 
			{
				this.lserver = new TcpListener(System.Net.IPAddress.Any, port);

				this.lserver.Start();

				Console.WriteLine("MCM Script Manager ready ... ");

				while(true)
				{
					Logger.log("Waiting for a connection ... ");

					this.lclient = this.lserver.AcceptTcpClient();

					// Each connection runs on the thread pool; the loop ends only when accepting
					// throws a SocketException, as it does once the listener is stopped.
					ThreadPool.QueueUserWorkItem(new WaitCallback(handleLeftConnection), this.lclient);
				}
			}
			catch (SocketException e) 
			{
				MetaphorBase.Error("SocketException: " + e);
			}
		}

		public void doRightConnections()
		{
			try 
			{
				this.rserver = new TcpListener(System.Net.IPAddress.Any, port);

				this.rserver.Start();

				while(true)
				{
					Logger.log("Waiting for a connection... ");

					this.rclient = this.rserver.AcceptTcpClient();

					ThreadPool.QueueUserWorkItem(new WaitCallback(handleRightConnection), this.rclient);
				}
			}
			catch (SocketException e) 
			{
				MetaphorBase.Error("SocketException: " + e);
			}
		}	

		/// <summary>
		/// Only the most recently accepted client of each side is held in a field, so earlier
		/// connections are left to their handlers; errors while closing are ignored.
		/// </summary>
		public void Close()
		{
			try 
			{
				if (this.lclient != null)
					this.lclient.Close();
				if (this.rclient != null)
					this.rclient.Close();
				if (this.lserver != null)
					this.lserver.Stop();
				if (this.rserver != null)
					this.rserver.Stop();
			} 
			catch(Exception) 
			{
			}
		}
	}
}
