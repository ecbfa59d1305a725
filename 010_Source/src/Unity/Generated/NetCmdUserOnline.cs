/*
 * Packet 17 carries two lists of int ids, online and offline. Each list is written as a varint
 * count followed by 4-byte ints. Decoding checks each count before allocating, and Exec hands the
 * decoded packet to OnNetCmdUserOnline.
 */
using System.IO;

using MinoMex.Server;

namespace MinoMex.Server
{
	public class NetCmdUserOnline : DataPacket
	{
		public int[] m_online ;
		public int[] m_offline ;

		public NetCmdUserOnline()
			: base()
		{
		}

		public override byte GetCommandId()
		{
			return 17;
		}
		
		public override void Exec(INetCmdExec e)
		{
			e.OnNetCmdUserOnline(this);
		}
		
		public override void Deserialize(BinaryReader r )
		{
			// The online list is read first, so the order must match Serialize.
			m_online = new int[ReadInt32Count(r)];
			for( int i = 0; i < m_online.Length; ++i )
			{
				m_online[i] = r.ReadInt32();
			}
			m_offline = new int[ReadInt32Count(r)];
			for( int i = 0; i < m_offline.Length; ++i )
			{
				m_offline[i] = r.ReadInt32();
			}
		}
		
		private int ReadInt32Count(BinaryReader r)
		{
			// The count is validated as a long so that negative or oversized varints are caught
			// before the cast to int. On a seekable stream the count must also fit in the
			// remaining bytes: with 10 bytes left at most 2 ints fit, so a count of 3 throws
			// InvalidDataException before any allocation.
			long count = ReadVarInt(r);
			if (count < 0 || count > int.MaxValue ||
				(r.BaseStream.CanSeek && count > (r.BaseStream.Length - r.BaseStream.Position) / sizeof(int)))
			{
				throw new InvalidDataException("Invalid array length: " + count);
			}
			return (int)count;
		}
		
		protected override void Serialize(BinaryWriter w)
		{
			// A null array is written as count 0, so after a round trip it comes back as an empty
			// array, not null.
			WriteVarInt(w, m_online != null ? m_online.Length : 0);
			if(m_online != null)
			{
				for( int i = 0; i < m_online.Length; ++i )
				{
					w.Write(m_online[i]);
				}
			}
			WriteVarInt(w, m_offline != null ? m_offline.Length : 0);
			if(m_offline != null)
			{
				for( int i = 0; i < m_offline.Length; ++i )
				{
					w.Write(m_offline[i]);
				}
			}
		}
		
		public override string ToString()
		{
			string s = "NetCmdUserOnline";
			// Each entry is printed as index:value. For example, online ids {5,9} give
			// "Online=[0:5,1:9]".
			s += ": Online=["; for(int i = 0; i < (m_online != null ? m_online.Length : 0); ++i) { if(i != 0) { s += ","; } s += string.Format("{0}:", i); s += string.Format("{0}", m_online[i]); } s += "]";
			s += ", Offline=["; for(int i = 0; i < (m_offline != null ? m_offline.Length : 0); ++i) { if(i != 0) { s += ","; } s += string.Format("{0}:", i); s += string.Format("{0}", m_offline[i]); } s += "]";
			return s;
		}
	}
	
}
