/*
 * Tests the call-placement proxy against the stub service under stubs/VGPlaceCallWS. The fixture
 * first tries the service URL and, only if that throws a WebException, serves the stub with
 * start-web.sh on fastcgi port 9007; Dispose kills that server only when the fixture started it.
 * The tests check that each placed call gets a new reference and that status is known for it but
 * not for an unknown reference.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using ElsaVio.com.messagetech.www2;
using Xunit;

// Serves the call-placement stand-in (stubs/VGPlaceCallWS) with start-web.sh unless it already answers,
// and stops the fastcgi server it started.
public class PlaceCallStandIn : IDisposable
{
	public const string Url = "http://127.0.0.1:8080/VGPlaceCallWS/VGPlaceCallWS.asmx";
	readonly bool started;

	public PlaceCallStandIn()
	{
		try { new WebClient().DownloadString(Url); return; } catch (WebException) { }
		Bash("bash start-web.sh /VGPlaceCallWS stubs/VGPlaceCallWS 9007");
		started = true;
	}

	public void Dispose()
	{
		// The pgrep pattern matches only the fastcgi server listening on port 9007.
		if (started) Bash("kill $(pgrep -f 'fastcgi-mono-server4.exe.*tcp:127.0.0.1:9007')");
	}

	public static void Bash(string command)
	{
		string repo = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(PlaceCallStandIn).Assembly.Location), "../.."));
		// The command runs under bash from the repository root, and the fixture waits for it to
		// exit.
		var info = new ProcessStartInfo("bash", "-c \"" + command + "\"") { WorkingDirectory = repo, UseShellExecute = false };
		Process.Start(info).WaitForExit();
	}
}

public class PlaceCallTests : IClassFixture<PlaceCallStandIn>
{
	readonly VGPlaceCall proxy = new VGPlaceCall { Url = PlaceCallStandIn.Url };

	/// <summary>
	/// The arguments are fixed, so distinct references can come only from the service.
	/// </summary>
	string Place() => proxy.MakeCall("cid", "uid", "5551234", "5550000", "http://localhost:8080/", "order-1", "");

	[Fact]
	public void MakeCallReturnsANewReference()
	{
		string first = Place();
		Assert.False(string.IsNullOrEmpty(first));
		Assert.NotEqual(first, Place());
	}

	[Fact]
	public void CallStatusAnswersForAPlacedCall()
	{
		Assert.NotNull(proxy.CallStatus(Place()));
	}

	[Fact]
	public void UnknownReferenceHasNoStatus()
	{
		Assert.Null(proxy.CallStatus("0"));
	}
}
