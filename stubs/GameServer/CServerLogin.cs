// Stand-in for the game server's reading of the login packet: NetCmdLogin's own Deserialize stops before the AES key and IV the client appends.
using System.IO;
using MinoMex.Server;

public class CServerLogin : NetCmdLogin
{
	public override void Deserialize(BinaryReader _Reader)
	{
		base.Deserialize(_Reader);
		m_Key = ReadBlob(_Reader);
		m_IV = ReadBlob(_Reader);
	}
}
