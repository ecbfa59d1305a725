/*
 * Describes a change to one inventory entry: an index, a type id, a count delta and a UTF-8
 * property string. The three 4-byte integers come first, followed by the string, in the same order
 * for Serialize and Deserialize. Exec leaves the packet unhandled.
 */
using System;
using System.IO;

namespace MinoMex.Server
{
	public class NetCmdInventoryChange : DataPacket
	{
		public int m_index;
		public int m_typeId;
		/// <summary>
		/// A signed int, so negative values travel as well as positive ones.
		/// </summary>
		public int m_deltaCount;
		public string m_prop;
		
		public NetCmdInventoryChange()
		{
		}
		
		public override byte GetCommandId()
		{
			return 50;
		}

		public override void Exec(INetCmdExec e)
		{
		}


		public override void Deserialize(BinaryReader r)
		{
			m_index = r.ReadInt32();
			m_typeId = r.ReadInt32();
			m_deltaCount = r.ReadInt32();
			m_prop = ReadUtf8(r);
		}


		protected override void Serialize(BinaryWriter w)
		{
			w.Write(m_index);
			w.Write(m_typeId);
			w.Write(m_deltaCount);
			WriteUtf8(w, m_prop);
		}

		public override string ToString()
		{
			// Automatically generated
			string s = "NetCmdInventoryChange";
			s += ": Index=["; s += String.Format("{0}", m_index); s += "]";
			s += ", TypeId=["; s += String.Format("{0}", m_typeId); s += "]";
			s += ", DeltaCount=["; s += String.Format("{0}", m_deltaCount); s += "]";
			s += ", Prop=["; s += m_prop; s += "]";
			return s;
		}
	}
}
