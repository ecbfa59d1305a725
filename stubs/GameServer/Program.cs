// Stand-in for the game server: serves the server list over HTTP and the game protocol over TCP, on localhost only.
// Start: GameServer [--port 10001] [--http 10080] [--data ./serverdata]
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public class CGameServer
{
	public static CServerUsers Users;
	public static string PrivateKey;
	public static double StartupTime;

	public static double Now()
	{
		return (DateTime.UtcNow - DateTime.UnixEpoch).TotalMilliseconds;
	}

	public static void Log(string _Line)
	{
		Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " " + _Line);
	}

	public static void Main(string[] _Args)
	{
		int port = 10001;
		int httpPort = 10080;
		string data = "serverdata";
		for (int i = 0; i + 1 < _Args.Length; i += 2)
		{
			if (_Args[i] == "--port") port = int.Parse(_Args[i + 1]);
			else if (_Args[i] == "--http") httpPort = int.Parse(_Args[i + 1]);
			else if (_Args[i] == "--data") data = _Args[i + 1];
		}

		StartupTime = Now();
		PrivateKey = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "server_private_key.txt")).Trim();
		Users = new CServerUsers(data);

		HttpListener http = new HttpListener();
		http.Prefixes.Add("http://localhost:" + httpPort + "/");
		http.Start();
		new Thread(() => ServeServerList(http, port)) { IsBackground = true }.Start();

		foreach (IPAddress address in Dns.GetHostAddresses("localhost"))
		{
			TcpListener listener = new TcpListener(address, port);
			try
			{
				listener.Start();
			}
			catch (SocketException)
			{
				continue;
			}
			new Thread(() => Accept(listener)) { IsBackground = true }.Start();
		}
		Log("Game server stand-in: server list http://localhost:" + httpPort + "/, game port " + port + ", data " + Path.GetFullPath(data));
		Thread.Sleep(Timeout.Infinite);
	}

	private static void ServeServerList(HttpListener _Http, int _Port)
	{
		while (true)
		{
			HttpListenerContext context = _Http.GetContext();
			byte[] body = Encoding.UTF8.GetBytes("text:online\nlocalhost:" + _Port + "\n");
			context.Response.ContentType = "text/plain";
			context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.Close();
			Log("http " + context.Request.Url.AbsolutePath + ": server list");
		}
	}

	private static void Accept(TcpListener _Listener)
	{
		while (true)
		{
			TcpClient client = _Listener.AcceptTcpClient();
			new Thread(new CServerConnection(client).Run) { IsBackground = true }.Start();
		}
	}
}
