/*
 * Packet 25 carries a stat type id and a delta as two 4-byte ints. It has no user id, unlike
 * NetCmdUserStat, and its Exec is empty.
 */
using System.IO;

using MinoMex.Server;

namespace MinoMex.Server
{
	public class NetCmdUserStatChange : DataPacket
	{
		public int m_typeId ;
		/// <summary>
		/// The delta is a signed int, so negative values are written and read unchanged.
		/// </summary>
		public int m_delta ;

		public NetCmdUserStatChange()
			: base()
		{
		}

		public override byte GetCommandId()
		{
			return 25;
		}
		
		public override void Exec(INetCmdExec e)
		{
		}
		
		public override void Deserialize(BinaryReader r )
		{
			m_typeId = r.ReadInt32();
			m_delta = r.ReadInt32();
		}
		
		protected override void Serialize(BinaryWriter w)
		{
			w.Write(m_typeId);
			w.Write(m_delta);
		}
		
		public override string ToString()
		{
			string s = "NetCmdUserStatChange";
			s += ": TypeId=["; s += string.Format("{0}", m_typeId); s += "]";
			s += ", Delta=["; s += string.Format("{0}", m_delta); s += "]";
			return s;
		}
	}
	
}
