// Stand-in for the game server: serves the server list over HTTP and the game protocol over TCP, on localhost only.
// Start: GameServer [--port 10001] [--http 10080] [--data ./serverdata]
using System;
using System.Collections.Generic;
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
	public static string NewsUrl;

	private static List<TcpListener> s_Listeners = new List<TcpListener>();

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
		Start(port, httpPort, data);
		Thread.Sleep(Timeout.Infinite);
	}

	// Serves the server list on _HttpPort and the game on _Port (localhost), keeping its users in _Data.
	public static void Start(int _Port, int _HttpPort, string _Data)
	{
		StartupTime = Now();
		PrivateKey = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "server_private_key.txt")).Trim();
		Users = new CServerUsers(_Data);
		NewsUrl = "http://localhost:" + _HttpPort + "/news";

		HttpListener http = new HttpListener();
		http.Prefixes.Add("http://localhost:" + _HttpPort + "/");
		http.Start();
		new Thread(() => ServeHttp(http, _Port)) { IsBackground = true }.Start();

		foreach (IPAddress address in Dns.GetHostAddresses("localhost"))
		{
			TcpListener listener = new TcpListener(address, _Port);
			try
			{
				listener.Start();
			}
			catch (SocketException)
			{
				continue;
			}
			s_Listeners.Add(listener);
			new Thread(() => Accept(listener)) { IsBackground = true }.Start();
		}
		Log("Game server stand-in: server list http://localhost:" + _HttpPort + "/, game port " + _Port + ", data " + Path.GetFullPath(_Data));
	}

	// Stops the game port: no new connections, the open ones are closed (the server list stays).
	public static void Stop()
	{
		foreach (TcpListener listener in s_Listeners)
			listener.Stop();
		s_Listeners.Clear();
		lock (Users)
		{
			foreach (CServerUser user in Users.All)
				if (user.m_Connection != null)
					user.m_Connection.Close();
		}
	}

	// The news the server holds: the file news.html beside it, served at /news (none when it is empty).
	public static string News()
	{
		string file = Path.Combine(AppContext.BaseDirectory, "news.html");
		return File.Exists(file) ? File.ReadAllText(file) : string.Empty;
	}

	private static void ServeHttp(HttpListener _Http, int _Port)
	{
		while (true)
		{
			HttpListenerContext context = _Http.GetContext();
			bool news = context.Request.Url.AbsolutePath == "/news";
			byte[] body = Encoding.UTF8.GetBytes(news ? News() : "text:online\nlocalhost:" + _Port + "\n");
			context.Response.ContentType = news ? "text/html" : "text/plain";
			context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.Close();
			Log("http " + context.Request.Url.AbsolutePath + (news ? ": news" : ": server list"));
		}
	}

	private static void Accept(TcpListener _Listener)
	{
		try
		{
			while (true)
			{
				TcpClient client = _Listener.AcceptTcpClient();
				new Thread(new CServerConnection(client).Run) { IsBackground = true }.Start();
			}
		}
		catch (SocketException)
		{
		}
	}
}
