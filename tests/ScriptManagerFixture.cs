using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

[CollectionDefinition("ScriptManager")]
public class ScriptManagerCollection : ICollectionFixture<ScriptManagerFixture>
{
}

/// <summary>
/// The script manager (012) on its fixed ports 8090/8092: started from its bin folder unless one
/// already listens on 8090, and stopped at the end if this fixture started it. Join with
/// [Collection("ScriptManager")].
/// </summary>
public class ScriptManagerFixture : IDisposable
{
	/// <summary>The repository root: tests/bin/ holds the test assembly.</summary>
	public static readonly string Root = Path.GetFullPath(Path.Combine(
		Path.GetDirectoryName(typeof(ScriptManagerFixture).Assembly.Location), "..", ".."));

	/// <summary>The server this fixture started; null when another was already running.</summary>
	public Process Server { get; private set; }

	public ScriptManagerFixture()
	{
		Start();
	}

	// Binds the port for a moment: a probing connection would end the server (it reads every
	// connection), and Mono's listener table lists closed connections too.
	static bool Listening(int port)
	{
		var probe = new TcpListener(IPAddress.Any, port);
		try
		{
			probe.Start();
			probe.Stop();
			return false;
		}
		catch (SocketException)
		{
			return true;
		}
	}

	public void Start()
	{
		if (Listening(8090))
			return;
		var info = new ProcessStartInfo("mono", "--debug ScriptManager.exe")
		{
			WorkingDirectory = Path.Combine(Root, "com.alrerel.mcm.ScriptManager", "bin"),
			UseShellExecute = false,
			RedirectStandardOutput = true,
		};
		info.EnvironmentVariables["MONO_IOMAP"] = "all";
		var ready = new ManualResetEventSlim();
		Server = Process.Start(info);
		Server.OutputDataReceived += (s, e) => { if (e.Data != null && e.Data.StartsWith("MCM Script Manager ready")) ready.Set(); };
		Server.BeginOutputReadLine();
		if (!ready.Wait(30000))
			throw new Exception("ScriptManager.exe did not get ready");
	}

	public void Dispose()
	{
		if (Server != null && !Server.HasExited)
		{
			Server.Kill();
			Server.WaitForExit();
		}
	}
}
