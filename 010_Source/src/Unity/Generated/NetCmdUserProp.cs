/*
 * Packet 22 carries a user id and two int keys, each a 4-byte int in the order shown. Exec is
 * empty, so the packet is sent but never dispatched here.
 */
using System.IO;

using MinoMex.Server;

namespace MinoMex.Server
{
	public class NetCmdUserProp : DataPacket
	{
		public int m_userId ;
		public int m_propKey ;
		public int m_propKey2 ;

		public NetCmdUserProp()
			: base()
		{
		}

		public override byte GetCommandId()
		{
			return 22;
		}
		
		public override void Exec(INetCmdExec e)
		{
		}
		
		/// <summary>
		/// The stream has no field tags, so this read order must mirror Serialize.
		/// NetCmdUserPropReply repeats these three fields before its value.
		/// </summary>
		public override void Deserialize(BinaryReader r )
		{
			m_userId = r.ReadInt32();
			m_propKey = r.ReadInt32();
			m_propKey2 = r.ReadInt32();
		}
		
		protected override void Serialize(BinaryWriter w)
		{
			w.Write(m_userId);
			w.Write(m_propKey);
			w.Write(m_propKey2);
		}
		
		public override string ToString()
		{
			string s = "NetCmdUserProp";
			s += ": UserId=["; s += string.Format("{0}", m_userId); s += "]";
			s += ", PropKey=["; s += string.Format("{0}", m_propKey); s += "]";
			s += ", PropKey2=["; s += string.Format("{0}", m_propKey2); s += "]";
			return s;
		}
	}
	
}
