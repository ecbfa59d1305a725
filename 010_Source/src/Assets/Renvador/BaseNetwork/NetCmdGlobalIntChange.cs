/*
 * Requests a change to a global integer identified by the key pair m_propKey and m_propKey2,
 * carrying a delta together with min and max values. All five fields are 4-byte integers, so the
 * payload is a fixed 20 bytes, written and read in the same order. Exec leaves the packet
 * unhandled.
 */
using System;
using System.IO;

namespace MinoMex.Server
{
	public class NetCmdGlobalIntChange : DataPacket
	{
		public int m_propKey;
		public int m_propKey2;
		public int m_delta;
		public int m_min;
		public int m_max;
		
		public NetCmdGlobalIntChange()
		{
		}
		
		public override byte GetCommandId()
		{
			return 132;
		}

		public override void Exec(INetCmdExec e)
		{
		}


		public override void Deserialize(BinaryReader r)
		{
			m_propKey = r.ReadInt32();
			m_propKey2 = r.ReadInt32();
			m_delta = r.ReadInt32();
			m_min = r.ReadInt32();
			m_max = r.ReadInt32();
		}


		protected override void Serialize(BinaryWriter w)
		{
			w.Write(m_propKey);
			w.Write(m_propKey2);
			w.Write(m_delta);
			w.Write(m_min);
			w.Write(m_max);
		}

		public override string ToString()
		{
			// Automatically generated
			string s = "NetCmdGlobalIntChange";
			s += ": PropKey=["; s += String.Format("{0}", m_propKey); s += "]";
			s += ", PropKey2=["; s += String.Format("{0}", m_propKey2); s += "]";
			s += ", Delta=["; s += String.Format("{0}", m_delta); s += "]";
			s += ", Min=["; s += String.Format("{0}", m_min); s += "]";
			s += ", Max=["; s += String.Format("{0}", m_max); s += "]";
			return s;
		}
	}
}
