/*
 * Queries a user's inventory for a list of type ids: the user id, then a varint count, then that
 * many 4-byte integers. Serialize writes a null list as count 0, so a null array arrives as an
 * empty one.
 */
using System;
using System.IO;

namespace MinoMex.Server
{
	public class NetCmdInventoryQuery : DataPacket
	{
		public int m_userId;
		public int[] m_types;
		
		public NetCmdInventoryQuery()
		{
		}
		
		public override byte GetCommandId()
		{
			return 51;
		}

		public override void Exec(INetCmdExec e)
		{
		}


		public override void Deserialize(BinaryReader r)
		{
			m_userId = r.ReadInt32();
			int typeCount = ReadVarInt(r);
			// Rejects a negative count and, on seekable streams, a count above the remaining bytes
			// divided by 4, before allocating; with 10 bytes left, 3 types are refused since only
			// 2 fit. Non-seekable streams get only the negative check.
			if (typeCount < 0 || (r.BaseStream.CanSeek && typeCount > (r.BaseStream.Length - r.BaseStream.Position) / sizeof(int)))
				throw new InvalidDataException("Invalid array length in NetCmdInventoryQuery: " + typeCount);
			m_types = new int[typeCount]; for (int _i = 0; _i < m_types.Length; _i++) m_types[_i] = r.ReadInt32();
		}


		protected override void Serialize(BinaryWriter w)
		{
			w.Write(m_userId);
			WriteVarInt(w, (m_types != null)? m_types.Length : 0); if (m_types != null) for (int _i = 0; _i < m_types.Length; _i++) w.Write(m_types[_i]);
		}

		public override string ToString()
		{
			// Automatically generated
			string s = "NetCmdInventoryQuery";
			s += ": UserId=["; s += String.Format("{0}", m_userId); s += "]";
			s += ", Types=["; for (int _i = 0; _i < ((m_types != null)? m_types.Length : 0); _i++) { if (_i != 0) s += ","; s += String.Format("{0}:", _i); s += String.Format("{0}", m_types[_i]); } s += "]";
			return s;
		}
	}
}
