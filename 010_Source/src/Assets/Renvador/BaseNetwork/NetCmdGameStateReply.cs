/*
 * Carries a game-state reply: a frame number, a piece index, a CRC value, a from/to percent pair
 * and two length-prefixed byte blobs. Deserialize reads the fields in exactly the order Serialize
 * writes them, so both methods must change together or the receiving side misreads every later
 * field. Exec leaves the packet unhandled, and ToString reports each blob only by its byte count.
 */
using System;
using System.IO;

namespace MinoMex.Server
{
	public class NetCmdGameStateReply : DataPacket
	{
		public int m_frame;
		public byte m_piece;
		public int m_crc;
		public byte m_fromPercent;
		public byte m_toPercent;
		public byte[] m_data; // serialized
		public byte[] m_clientData; // serialized
		
		public NetCmdGameStateReply()
		{
		}
		
		public override byte GetCommandId()
		{
			return 104;
		}

		public override void Exec(INetCmdExec e)
		{
		}


		public override void Deserialize(BinaryReader r)
		{
			m_frame = r.ReadInt32();
			m_piece = r.ReadByte();
			m_crc = r.ReadInt32();
			m_fromPercent = r.ReadByte();
			m_toPercent = r.ReadByte();
			// The two blobs come after 11 fixed bytes (int 4, byte 1, int 4, byte 1, byte 1), so
			// their length prefixes are read only once those are consumed.
			m_data = ReadBlob(r);
			m_clientData = ReadBlob(r);
		}


		protected override void Serialize(BinaryWriter w)
		{
			w.Write(m_frame);
			w.Write(m_piece);
			w.Write(m_crc);
			w.Write(m_fromPercent);
			w.Write(m_toPercent);
			WriteBlob(w, m_data);
			WriteBlob(w, m_clientData);
		}

		public override string ToString()
		{
			// Automatically generated
			string s = "NetCmdGameStateReply";
			s += ": Frame=["; s += String.Format("{0}", m_frame); s += "]";
			s += ", Piece=["; s += String.Format("{0}", m_piece); s += "]";
			s += ", Crc=["; s += String.Format("{0}", m_crc); s += "]";
			s += ", FromPercent=["; s += String.Format("{0}", m_fromPercent); s += "]";
			s += ", ToPercent=["; s += String.Format("{0}", m_toPercent); s += "]";
			s += ", Data=["; s += String.Format("{0} bytes", (m_data != null)? m_data.Length : 0); s += "]";
			s += ", ClientData=["; s += String.Format("{0} bytes", (m_clientData != null)? m_clientData.Length : 0); s += "]";
			return s;
		}
	}
}
