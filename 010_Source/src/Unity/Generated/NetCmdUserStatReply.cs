/*
 * Packet 19 repeats NetCmdUserStat's user id, type id and duration, then adds an int value. Exec
 * passes it to OnNetCmdUserStatReply.
 */
using System.IO;

using MinoMex.Server;

namespace MinoMex.Server
{
	public class NetCmdUserStatReply : DataPacket
	{
		public int m_userId ;
		public int m_typeId ;
		public byte m_duration ;
		public int m_value ;

		public NetCmdUserStatReply()
			: base()
		{
		}

		public override byte GetCommandId()
		{
			return 19;
		}
		
		public override void Exec(INetCmdExec e)
		{
			e.OnNetCmdUserStatReply(this);
		}
		
		public override void Deserialize(BinaryReader r )
		{
			m_userId = r.ReadInt32();
			m_typeId = r.ReadInt32();
			// The one-byte duration sits between ints with no padding. The layout is therefore
			// 4+4+1+4 = 13 bytes, and the value starts at offset 9.
			m_duration = r.ReadByte();
			m_value = r.ReadInt32();
		}
		
		protected override void Serialize(BinaryWriter w)
		{
			w.Write(m_userId);
			w.Write(m_typeId);
			w.Write(m_duration);
			w.Write(m_value);
		}
		
		public override string ToString()
		{
			string s = "NetCmdUserStatReply";
			s += ": UserId=["; s += string.Format("{0}", m_userId); s += "]";
			s += ", TypeId=["; s += string.Format("{0}", m_typeId); s += "]";
			s += ", Duration=["; s += string.Format("{0}", m_duration); s += "]";
			s += ", Value=["; s += string.Format("{0}", m_value); s += "]";
			return s;
		}
	}
	
}
