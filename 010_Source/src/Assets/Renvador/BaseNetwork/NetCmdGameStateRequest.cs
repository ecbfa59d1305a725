/*
 * Carries a game-state request: a frame number, a piece index and a from/to percent range, written
 * as 7 bytes (4 + 1 + 1 + 1) by Serialize and read back in the same order by Deserialize. Exec
 * hands the packet to the executor's OnNetCmdGameStateRequest handler. The reply packet repeats
 * these fields, with a CRC inserted after the piece.
 */
using System;
using System.IO;

namespace MinoMex.Server
{
	public class NetCmdGameStateRequest : DataPacket
	{
		public int m_frame;
		public byte m_piece;
		public byte m_fromPercent;
		public byte m_toPercent;
		
		public NetCmdGameStateRequest()
		{
		}
		
		public override byte GetCommandId()
		{
			return 103;
		}

		public override void Exec(INetCmdExec e)
		{
			e.OnNetCmdGameStateRequest(this);
		}


		public override void Deserialize(BinaryReader r)
		{
			m_frame = r.ReadInt32();
			m_piece = r.ReadByte();
			m_fromPercent = r.ReadByte();
			m_toPercent = r.ReadByte();
		}


		protected override void Serialize(BinaryWriter w)
		{
			w.Write(m_frame);
			w.Write(m_piece);
			w.Write(m_fromPercent);
			w.Write(m_toPercent);
		}

		public override string ToString()
		{
			// Automatically generated
			string s = "NetCmdGameStateRequest";
			s += ": Frame=["; s += String.Format("{0}", m_frame); s += "]";
			s += ", Piece=["; s += String.Format("{0}", m_piece); s += "]";
			s += ", FromPercent=["; s += String.Format("{0}", m_fromPercent); s += "]";
			s += ", ToPercent=["; s += String.Format("{0}", m_toPercent); s += "]";
			return s;
		}
	}
}
