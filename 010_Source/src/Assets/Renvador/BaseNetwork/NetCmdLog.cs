/*
 * Packs a log event into a compact record: one header byte holding the sizes of four small arrays,
 * an event-type byte, then the arrays themselves. Serialize fills the header from the array
 * lengths before writing anything, and Deserialize uses it to size each array before reading its
 * elements, so the header must precede the payload. Positions are 2-byte unsigned values, floats
 * take 4 bytes, integers use the varint encoding and strings are length-prefixed UTF-8.
 */
using System;
using System.IO;

namespace MinoMex.Server
{
	public class NetCmdLog : DataPacket
	{
		/// <summary>
		/// Bits 0-1 hold the position count, bits 2-3 the float count, bits 4-5 the integer count
		/// and bit 6 the string count.
		/// </summary>
		public byte m_prefixArraySizes;
		public byte m_eventType;
		public ushort[] m_pos;
		public float[] m_fVal;
		public int[] m_iVal; // varints
		public string[] m_sVal;
		
		public NetCmdLog()
		{
		}
		
		public override byte GetCommandId()
		{
			return 4;
		}

		public override void Exec(INetCmdExec e)
		{
		}


		public override void Deserialize(BinaryReader r)
		{
			m_prefixArraySizes = r.ReadByte();
			m_eventType = r.ReadByte();
			// Each shift and mask extracts one count; a header of 70 (binary 1000110) gives 2
			// positions, 1 float, 0 integers and 1 string.
			m_pos = new ushort[(m_prefixArraySizes >> (0-0)) & 3]; for (int _i = 0; _i < m_pos.Length; _i++) m_pos[_i] = r.ReadUInt16();
			m_fVal = new float[(m_prefixArraySizes >> (2-0)) & 3]; for (int _i = 0; _i < m_fVal.Length; _i++) m_fVal[_i] = r.ReadSingle();
			m_iVal = new int[(m_prefixArraySizes >> (4-0)) & 3]; for (int _i = 0; _i < m_iVal.Length; _i++) m_iVal[_i] = ReadVarInt(r);
			m_sVal = new string[(m_prefixArraySizes >> (6-0)) & 1]; for (int _i = 0; _i < m_sVal.Length; _i++) m_sVal[_i] = ReadUtf8(r);
		}


		protected override void Serialize(BinaryWriter w)
		{
			// The assertions keep every length within its field's bits, since a longer array would
			// spill into a neighbouring count or be lost; positions and integers are held to 2
			// although their 2-bit fields could hold 3.
			CDralaviaDebug.Assert(m_pos == null || (m_pos.Length >= 0 && m_pos.Length <= 2));
			m_prefixArraySizes |= (byte)(((m_pos != null) ? m_pos.Length : 0) << (0));
			CDralaviaDebug.Assert(m_fVal == null || (m_fVal.Length >= 0 && m_fVal.Length <= 3));
			m_prefixArraySizes |= (byte)(((m_fVal != null) ? m_fVal.Length : 0) << (2));
			CDralaviaDebug.Assert(m_iVal == null || (m_iVal.Length >= 0 && m_iVal.Length <= 2));
			m_prefixArraySizes |= (byte)(((m_iVal != null) ? m_iVal.Length : 0) << (4));
			CDralaviaDebug.Assert(m_sVal == null || (m_sVal.Length >= 0 && m_sVal.Length <= 1));
			m_prefixArraySizes |= (byte)(((m_sVal != null) ? m_sVal.Length : 0) << (6));
			w.Write(m_prefixArraySizes);
			w.Write(m_eventType);
			if (m_pos != null) { for (int _i = 0; _i < m_pos.Length; _i++) w.Write(m_pos[_i]); }
			if (m_fVal != null) { for (int _i = 0; _i < m_fVal.Length; _i++) w.Write(m_fVal[_i]); }
			if (m_iVal != null) { for (int _i = 0; _i < m_iVal.Length; _i++) WriteVarInt(w, m_iVal[_i]); }
			if (m_sVal != null) { for (int _i = 0; _i < m_sVal.Length; _i++) WriteUtf8(w, m_sVal[_i]); }
		}

		public override string ToString()
		{
			// Automatically generated
			string s = "NetCmdLog";
			s += ": EventType=["; s += String.Format("{0}", m_eventType); s += "]";
			s += ", Pos=["; for (int _i = 0; _i < ((m_pos != null)? m_pos.Length : 0); _i++) { if (_i != 0) s += ","; s += String.Format("{0}:", _i); s += String.Format("{0}", m_pos[_i]); } s += "]";
			s += ", FVal=["; for (int _i = 0; _i < ((m_fVal != null)? m_fVal.Length : 0); _i++) { if (_i != 0) s += ","; s += String.Format("{0}:", _i); s += String.Format("{0}", m_fVal[_i]); } s += "]";
			s += ", IVal=["; for (int _i = 0; _i < ((m_iVal != null)? m_iVal.Length : 0); _i++) { if (_i != 0) s += ","; s += String.Format("{0}:", _i); s += String.Format("{0}", m_iVal[_i]); } s += "]";
			s += ", SVal=["; for (int _i = 0; _i < ((m_sVal != null)? m_sVal.Length : 0); _i++) { if (_i != 0) s += ","; s += String.Format("{0}:", _i); s += m_sVal[_i]; } s += "]";
			return s;
		}
	}
}
