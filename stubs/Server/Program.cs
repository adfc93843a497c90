// Stands in for the game's servers (leaderboard and Firebase database): one loopback HTTP
// server keeping everything in memory. Usage: Server [port]  (default 8085).
using System;
using System.Threading;

static class Program
{
	public static void Main(string[] args)
	{
		int port = args.Length > 0 ? int.Parse(args[0]) : 8085;
		GameServer server = new GameServer(port);
		server.Start();
		Console.WriteLine("listening on 127.0.0.1:" + server.Port);
		Thread.Sleep(Timeout.Infinite);
	}
}
