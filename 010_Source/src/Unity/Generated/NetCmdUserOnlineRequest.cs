/*
 * Packet 16 carries a single byte flag, m_enabled, written and read as one raw byte. Its Exec is
 * empty, so receiving it reaches no INetCmdExec handler.
 */
using System.IO;

using MinoMex.Server;

namespace MinoMex.Server
{
	public class NetCmdUserOnlineRequest : DataPacket
	{
		public byte m_enabled ;

		public NetCmdUserOnlineRequest()
			: base()
		{
		}

		public override byte GetCommandId()
		{
			return 16;
		}
		
		public override void Exec(INetCmdExec e)
		{
		}
		
		public override void Deserialize(BinaryReader r )
		{
			m_enabled = r.ReadByte();
		}
		
		protected override void Serialize(BinaryWriter w)
		{
			w.Write(m_enabled);
		}
		
		public override string ToString()
		{
			string s = "NetCmdUserOnlineRequest";
			s += ": Enabled=["; s += string.Format("{0}", m_enabled); s += "]";
			return s;
		}
	}
	
}
