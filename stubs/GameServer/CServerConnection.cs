// Stand-in for the game server's side of one client connection: the NetCmd framing, the RSA login packet, AES-128-CBC
// per direction (one chain each, from the client's key and IV), the NetCmds the client sends, and its plugin messages,
// which CPluginHandlers answers (large ones joined from their parts first).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using MinoMex.Server;

public class CServerConnection
{
	private const int DEFAULT_TIMEOUT = 60000;
	private static byte[] s_Magic = new byte[] { 13, 14, 10, 13 };
	private static Random s_Random = new Random();

	public CServerUser m_User;

	private TcpClient m_Client;
	private NetworkStream m_Stream;
	private string m_Address;
	private NetCmdProcessorRemote m_Processor;
	private object m_SendLock = new object();
	private Dictionary<int, byte[][]> m_Parts = new Dictionary<int, byte[][]>();

	public CServerConnection(TcpClient _Client)
	{
		m_Client = _Client;
		m_Client.ReceiveTimeout = DEFAULT_TIMEOUT;
		m_Stream = _Client.GetStream();
		m_Address = _Client.Client.RemoteEndPoint.ToString();
	}

	public void Run()
	{
		try
		{
			if (Login())
			{
				int cmd;
				while ((cmd = m_Stream.ReadByte()) >= 0)
				{
					int length = ReadLength();
					DataPacket packet = NetCmdDeserializer.Deserialize((byte)cmd, ReadBytes(length), 0, length, false, m_Processor);
					if (packet == null)
					{
						Log("unknown command " + cmd);
						break;
					}
					lock (CGameServer.Users)
					{
						Handle(packet);
					}
				}
			}
		}
		catch (Exception e)
		{
			Log("connection closed: " + e.Message);
		}
		lock (CGameServer.Users)
		{
			CServerMatchmaking.Leave(this);
			if (m_User != null && m_User.m_Connection == this)
			{
				m_User.m_Connection = null;
			}
		}
		Log("disconnected");
		m_Client.Close();
	}

	private bool Login()
	{
		if (m_Stream.ReadByte() != 1)
		{
			return false;
		}
		// the header states the padded plaintext length; the body is one RSA block of the key's size
		ReadLength();
		byte[] block = ReadBytes(CRsaHelper.GetPrivateKey(CGameServer.PrivateKey).Modulus.BitLength / 8);
		NetCmdLogin login = new NetCmdLogin();
		login.Deserialize(new BinaryReader(new MemoryStream(CRsaHelper.RsaDecrypt(block, CGameServer.PrivateKey))));
		m_Processor = new NetCmdProcessorRemote(login);

		NetCmdLoginReply reply = new NetCmdLoginReply();
		lock (CGameServer.Users)
		{
			CServerUser user = CGameServer.Users.FindByLogin(login.m_usernameOrId);
			if (login.m_mode == NetCmdLogin.Mode_NewUser)
			{
				if (user != null)
					reply.m_result = NetCmdLoginReply.Failure_AlreadyRegistered;
				else
					user = CGameServer.Users.Create(login.m_usernameOrId, login.m_passwordOrId);
			}
			else if (login.m_mode != NetCmdLogin.Mode_Password)
				reply.m_result = NetCmdLoginReply.Failure_Other;
			else if (user == null || user.m_Password != login.m_passwordOrId)
				reply.m_result = NetCmdLoginReply.Failure_InvalidUserPass;

			if (reply.m_result == NetCmdLoginReply.Success)
			{
				m_User = user;
				user.m_Connection = this;
				user.m_LastLogin = CGameServer.Now();
				CGameServer.Users.Save(user);
				reply.m_userId = user.m_Id;
			}
		}
		reply.m_version = NetCmdLoginReply.CurrentVersion;
		reply.m_username = login.m_usernameOrId;
		reply.m_serverTime = (int)(CGameServer.Now() / 1000);
		Send(reply);
		Log("login " + login.m_usernameOrId + " mode " + login.m_mode + ": result " + reply.m_result);
		return reply.m_result == NetCmdLoginReply.Success;
	}

	public void Close()
	{
		m_Client.Close();
	}

	private void Handle(DataPacket _Packet)
	{
		if (_Packet is NetCmdPlugin plugin)
		{
			HandlePlugin(plugin);
			return;
		}

		if (_Packet is NetCmdPingPong)
		{
			Send(new NetCmdPingPongReply());
		}
		else if (_Packet is NetCmdServerTime)
		{
			NetCmdServerTimeReply reply = new NetCmdServerTimeReply();
			reply.m_serverTime = (int)(CGameServer.Now() / 1000);
			Send(reply);
		}
		else if (_Packet is NetCmdSetPingTimeout timeout)
		{
			m_Client.ReceiveTimeout = timeout.m_timeout > 0 ? timeout.m_timeout * 1000 : DEFAULT_TIMEOUT;
		}
		else if (_Packet is NetCmdGameInfoRequest request)
		{
			// game id 0 clears the client's list of open games: the server holds none
			if (request.m_enabled != 0)
				Send(new NetCmdGameInfoDeleted());
			// the client asks once logged in, its managers up: the attack reports it has not confirmed yet
			CPluginHandlers.SendAttackReports(m_User);
		}
		else if (!CServerMatchmaking.Handle(this, _Packet))
		{
			Log(_Packet + ": not handled");
			return;
		}
		Log(_Packet.ToString());
	}

	private void HandlePlugin(NetCmdPlugin _Cmd)
	{
		byte[] data = _Cmd.m_data;
		if (data.Length < 6 || !data.Skip(data.Length - 4).SequenceEqual(s_Magic))
		{
			Log("plugin message without trailer");
			return;
		}
		int pluginId = data[0];
		int type = (sbyte)data[1];
		if (_Cmd.m_routing == (byte)ETargetPlugin.GAME_CURRENT && CServerMatchmaking.GamePlugin(this, data))
		{
			Log("plugin " + pluginId + "/" + type + ": in the game");
			return;
		}
		MemoryStream payload = new MemoryStream(data, 2, data.Length - 6);
		Action<CServerConnection, Stream> handler = CPluginHandlers.Get(pluginId, type);
		if (handler == null)
		{
			Log("plugin " + pluginId + "/" + type + ": not handled");
			return;
		}
		if (CPluginHandlers.IsLarge(pluginId, type))
		{
			payload = JoinPart(payload);
			if (payload == null)
				return;
		}
		handler(this, payload);
		Log("plugin " + pluginId + "/" + type + ": " + handler.Method.Name);
	}

	// CLargePluginMessagePart: int uuid, int index, int count, int length, bytes
	private MemoryStream JoinPart(Stream _Part)
	{
		int uuid = CUtils.ReadFromStreamInt(_Part);
		int index = CUtils.ReadFromStreamInt(_Part);
		int count = CUtils.ReadFromStreamInt(_Part);
		byte[] bytes = new byte[CUtils.ReadFromStreamInt(_Part)];
		_Part.ReadExactly(bytes);

		byte[][] parts;
		if (!m_Parts.TryGetValue(uuid, out parts))
		{
			parts = new byte[count][];
			m_Parts[uuid] = parts;
		}
		parts[index] = bytes;
		if (parts.Any(p => p == null))
			return null;
		m_Parts.Remove(uuid);
		return new MemoryStream(parts.SelectMany(p => p).ToArray());
	}

	public void SendPlugin(int _PluginId, int _Type, MemoryStream _Payload)
	{
		MemoryStream data = new MemoryStream();
		data.WriteByte((byte)_PluginId);
		data.WriteByte((byte)_Type);
		_Payload.WriteTo(data);
		data.Write(s_Magic, 0, s_Magic.Length);
		NetCmdPluginReply reply = new NetCmdPluginReply();
		reply.m_data = data.ToArray();
		Send(reply);
	}

	public void SendLargePlugin(int _PluginId, int _Type, MemoryStream _Payload)
	{
		byte[] data = _Payload.ToArray();
		int size = CLargePluginMessage.CHUNK_SIZE;
		int count = (data.Length + size - 1) / size;
		int uuid = s_Random.Next(int.MaxValue);
		for (int i = 0; i < count; i++)
		{
			int length = Math.Min(size, data.Length - i * size);
			MemoryStream part = new MemoryStream();
			CUtils.WriteToStream(part, uuid);
			CUtils.WriteToStream(part, i);
			CUtils.WriteToStream(part, count);
			CUtils.WriteToStream(part, length);
			part.Write(data, i * size, length);
			SendPlugin(_PluginId, _Type, part);
		}
	}

	public void Send(DataPacket _Packet)
	{
		lock (m_SendLock)
		{
			MemoryStream plain = new MemoryStream();
			int length = _Packet.Write(plain);
			int offset = length >= 128 ? 3 : 2;
			byte[] wire = plain.ToArray();
			m_Processor.EncryptCipher.ProcessBytes(wire, offset, length, wire, offset);
			try
			{
				m_Stream.Write(wire, 0, offset + length);
			}
			catch (Exception e) when (e is IOException || e is ObjectDisposedException)
			{
				// the connection is closing: its reader ends it
			}
		}
	}

	private int ReadLength()
	{
		int length = ReadBytes(1)[0];
		if (length >= 128)
		{
			length = (length - 128) * 256 + ReadBytes(1)[0] + 128;
		}
		return length;
	}

	private byte[] ReadBytes(int _Count)
	{
		byte[] bytes = new byte[_Count];
		m_Stream.ReadExactly(bytes, 0, _Count);
		return bytes;
	}

	private void Log(string _Text)
	{
		CGameServer.Log((m_User != null ? "user " + m_User.m_Id : m_Address) + ": " + _Text);
	}
}
