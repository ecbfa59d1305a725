/*
 * Reports one inventory entry: index, type id, count and a UTF-8 property string, as three 4-byte
 * integers followed by the length-prefixed string. Its layout matches the inventory change packet,
 * whose third integer is m_deltaCount where this one has m_count. Exec passes it to
 * OnNetCmdInventoryReply.
 */
using System;
using System.IO;

namespace MinoMex.Server
{
	public class NetCmdInventoryReply : DataPacket
	{
		public int m_index;
		public int m_typeId;
		public int m_count;
		public string m_prop;
		
		public NetCmdInventoryReply()
		{
		}
		
		public override byte GetCommandId()
		{
			return 49;
		}

		public override void Exec(INetCmdExec e)
		{
			e.OnNetCmdInventoryReply(this);
		}


		public override void Deserialize(BinaryReader r)
		{
			m_index = r.ReadInt32();
			m_typeId = r.ReadInt32();
			m_count = r.ReadInt32();
			m_prop = ReadUtf8(r);
		}


		protected override void Serialize(BinaryWriter w)
		{
			w.Write(m_index);
			w.Write(m_typeId);
			w.Write(m_count);
			WriteUtf8(w, m_prop);
		}

		public override string ToString()
		{
			// Automatically generated
			string s = "NetCmdInventoryReply";
			s += ": Index=["; s += String.Format("{0}", m_index); s += "]";
			s += ", TypeId=["; s += String.Format("{0}", m_typeId); s += "]";
			s += ", Count=["; s += String.Format("{0}", m_count); s += "]";
			s += ", Prop=["; s += m_prop; s += "]";
			return s;
		}
	}
}
