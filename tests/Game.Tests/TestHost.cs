using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

// The engine stand-in and the game keep static state, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Shared test set-up: a fresh data folder and engine, and one in-process server stand-in.</summary>
public static class TestHost
{
	public static readonly GameServer Server;

	static TestHost()
	{
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		Server = new GameServer(port);
		Server.Start();
		// Set before the first request, since the default proxy is read once.
		Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
		Environment.SetEnvironmentVariable("no_proxy", null);
	}

	/// <summary>New empty data folder, engine reset, server stores cleared, lite edition on.</summary>
	public static string Fresh()
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		UseDataFolder(dir);
		if (!Server.Running)
			Server.Start();
		Leaderboard.Clear();
		FirebaseTree.Clear();
		LiteUpgrade.lite = true;
		return dir;
	}

	/// <summary>Switches to another player's data folder (their PlayerPrefs and records).</summary>
	public static void UseDataFolder(string dir)
	{
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", dir);
		EngineHost.Reset();
	}

	/// <summary>Steps frames until the condition holds; false when it never does within the bounds.</summary>
	public static bool StepUntil(Func<bool> condition, float maxGameSeconds = 60f, float step = 1f / 30f)
	{
		var watch = Stopwatch.StartNew();
		float elapsed = 0f;
		while (!condition())
		{
			// Server answers come in real time: give them a few real seconds besides the game time.
			if (elapsed > maxGameSeconds && watch.Elapsed.TotalSeconds > 5)
				return false;
			EngineHost.Step(step);
			System.Threading.Thread.Sleep(1);
			elapsed += step;
		}
		return true;
	}

	/// <summary>The start's commands, each followed by a tenth of a second.</summary>
	public static void Do(params string[] commands)
	{
		foreach (string command in commands)
		{
			Program.Command(command);
			EngineHost.Run(0.1f);
		}
	}

	public static string Current => MenuControl.sharedMenu && MenuControl.sharedMenu.currentMenu ? MenuControl.sharedMenu.currentMenu.name : "";

	public static bool At(string menu) => Current == menu;

	/// <summary>The text shown at a path of the start's scenes.</summary>
	public static string Text(string path) => SceneKit.FindPath(path).GetComponent<UnityEngine.UI.Text>().text;
}
