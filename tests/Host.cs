// The host's part for the tests: the device's settings, the frame loop, the server stand-in, the console.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Host
{
	public static string served = Path.Combine(Path.GetTempPath(), "served-" + Guid.NewGuid().ToString("N"));
	static string serverUrl;

	// Before any test: SupportLanguage keeps the language it first finds, so every test runs on a zh_CN device.
	[ModuleInitializer]
	internal static void Setup()
	{
		Environment.SetEnvironmentVariable("LANG", "zh_CN.UTF-8");
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "persistent-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Application.persistentDataPath);
		Directory.CreateDirectory(served);
	}

	// The server stand-in, started once, serving the folder "served".
	public static string ServerUrl
	{
		get
		{
			if (serverUrl == null)
			{
				int port = FreePort();
				GameServer.Start(new string[] { port.ToString(), served });
				serverUrl = "http://127.0.0.1:" + port + "/";
			}
			return serverUrl;
		}
	}

	public static int FreePort()
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	// Runs 20 ms frames, in step with the clock, for up to ten seconds until done() holds.
	public static bool RunUntil(Func<bool> done)
	{
		for (int i = 0; i < 500 && !done(); i++)
		{
			Application.RunFrame(0.02f);
			Thread.Sleep(20);
		}
		return done();
	}

	public static void Frames(int count, float delta)
	{
		for (int i = 0; i < count; i++)
			Application.RunFrame(delta);
	}

	// What the action writes to the console (Debug's log).
	public static string Log(Action action)
	{
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try
		{
			action();
		}
		finally
		{
			Console.SetOut(console);
		}
		return log.ToString();
	}
}
