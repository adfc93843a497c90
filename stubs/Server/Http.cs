// Stands in for the game's servers: a tiny HTTP/1.1 server on 127.0.0.1. Requests come
// through http_proxy (absolute URI) or directly (origin form) and are routed by path.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;

public class GameServer
{
	// The one lock of the in-memory store: every request, and FirebaseTree's direct callers (the tests).
	internal static readonly object store = new object();

	TcpListener listener;
	public int Port;
	public bool Running;

	public GameServer(int port)
	{
		Port = port;
	}

	public void Start()
	{
		listener = new TcpListener(IPAddress.Loopback, Port);
		listener.Start();
		Running = true;
		Port = ((IPEndPoint)listener.LocalEndpoint).Port;
		TcpListener own = listener;
		new Thread(() => Accept(own)) { IsBackground = true }.Start();
	}

	public void Stop()
	{
		listener.Stop();
		Running = false;
	}

	static void Accept(TcpListener own)
	{
		while (true)
		{
			TcpClient client;
			try { client = own.AcceptTcpClient(); }
			catch (Exception) { return; }
			ThreadPool.QueueUserWorkItem(_ => Serve(client));
		}
	}

	static void Serve(TcpClient client)
	{
		using (client)
		{
			try
			{
				NetworkStream stream = client.GetStream();
				string head = ReadHead(stream);
				string[] lines = head.Split("\r\n");
				string[] request = lines[0].Split(' ');
				int length = 0;
				for (int i = 1; i < lines.Length; i++)
				{
					int colon = lines[i].IndexOf(':');
					if (colon > 0 && lines[i].Substring(0, colon).Trim().Equals("Content-Length", StringComparison.OrdinalIgnoreCase))
						length = int.Parse(lines[i].Substring(colon + 1).Trim());
				}
				byte[] body = new byte[length];
				for (int read = 0; read < length; )
				{
					int n = stream.Read(body, read, length - read);
					if (n == 0) break;
					read += n;
				}
				int status;
				string text = Route(request[0], request[1], Encoding.UTF8.GetString(body), out status);
				Respond(stream, status, text);
			}
			catch (Exception e)
			{
				try { Respond(client.GetStream(), 500, e.Message); } catch (Exception) { }
			}
		}
	}

	static string ReadHead(Stream stream)
	{
		MemoryStream head = new MemoryStream();
		int b;
		while ((b = stream.ReadByte()) != -1)
		{
			head.WriteByte((byte)b);
			long n = head.Length;
			byte[] buf = head.GetBuffer();
			if (n >= 4 && buf[n - 4] == '\r' && buf[n - 3] == '\n' && buf[n - 2] == '\r' && buf[n - 1] == '\n')
				break;
		}
		return Encoding.ASCII.GetString(head.ToArray());
	}

	static string Route(string method, string target, string body, out int status)
	{
		// Proxy form carries the whole address; origin form only the path and query.
		Uri uri = target.StartsWith("/") ? new Uri(new Uri("http://localhost"), target) : new Uri(target);
		string path = Uri.UnescapeDataString(uri.AbsolutePath);
		NameValueCollection query = HttpUtility.ParseQueryString(uri.Query);
		lock (store)
		{
			if (path.EndsWith(".json") || path.Contains("/Vs/"))
				return FirebaseTree.Handle(method, path, query, body, out status);
			return Leaderboard.Handle(path, query, out status);
		}
	}

	static void Respond(Stream stream, int status, string text)
	{
		byte[] body = Encoding.UTF8.GetBytes(text ?? "");
		string reason = status == 200 ? "OK" : status == 404 ? "Not Found" : status == 400 ? "Bad Request" : "Error";
		string head = "HTTP/1.1 " + status + " " + reason + "\r\nContent-Type: text/plain; charset=utf-8\r\nContent-Length: "
			+ body.Length + "\r\nConnection: close\r\n\r\n";
		byte[] headBytes = Encoding.ASCII.GetBytes(head);
		stream.Write(headBytes, 0, headBytes.Length);
		stream.Write(body, 0, body.Length);
		stream.Flush();
	}
}
