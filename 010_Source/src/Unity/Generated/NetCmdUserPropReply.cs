/*
 * Packet 23 repeats NetCmdUserProp's user id and two keys, then adds a string value. Exec passes
 * the packet to OnNetCmdUserPropReply.
 */
using System.IO;

using MinoMex.Server;

namespace MinoMex.Server
{
	public class NetCmdUserPropReply : DataPacket
	{
		public int m_userId ;
		public int m_propKey ;
		public int m_propKey2 ;
		public string m_propVal ;

		public NetCmdUserPropReply()
			: base()
		{
		}

		public override byte GetCommandId()
		{
			return 23;
		}
		
		public override void Exec(INetCmdExec e)
		{
			e.OnNetCmdUserPropReply(this);
		}
		
		public override void Deserialize(BinaryReader r )
		{
			m_userId = r.ReadInt32();
			m_propKey = r.ReadInt32();
			m_propKey2 = r.ReadInt32();
			// The string is decoded by the base ReadUtf8 helper after the three fixed 4-byte ints.
			m_propVal = ReadUtf8(r);
		}
		
		protected override void Serialize(BinaryWriter w)
		{
			w.Write(m_userId);
			w.Write(m_propKey);
			w.Write(m_propKey2);
			WriteUtf8(w, m_propVal);
		}
		
		public override string ToString()
		{
			string s = "NetCmdUserPropReply";
			s += ": UserId=["; s += string.Format("{0}", m_userId); s += "]";
			s += ", PropKey=["; s += string.Format("{0}", m_propKey); s += "]";
			s += ", PropKey2=["; s += string.Format("{0}", m_propKey2); s += "]";
			// Concatenating a null m_propVal appends nothing, so a null value prints as
			// PropVal=[].
			s += ", PropVal=["; s += m_propVal; s += "]";
			return s;
		}
	}
	
}
