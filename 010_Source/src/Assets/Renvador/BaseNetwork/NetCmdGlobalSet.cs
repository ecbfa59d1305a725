/*
 * Requests that a global value under the key pair m_propKey/m_propKey2 be set, sending both an old
 * and a new value as UTF-8 strings. The two strings are written back to back after the keys, so
 * swapping their order in one method but not the other would silently exchange them. Exec leaves
 * the packet unhandled.
 */
using System;
using System.IO;

namespace MinoMex.Server
{
	public class NetCmdGlobalSet : DataPacket
	{
		public int m_propKey;
		public int m_propKey2;
		public string m_oldVal;
		public string m_newVal;
		
		public NetCmdGlobalSet()
		{
		}
		
		public override byte GetCommandId()
		{
			return 130;
		}

		public override void Exec(INetCmdExec e)
		{
		}


		public override void Deserialize(BinaryReader r)
		{
			m_propKey = r.ReadInt32();
			m_propKey2 = r.ReadInt32();
			m_oldVal = ReadUtf8(r);
			m_newVal = ReadUtf8(r);
		}


		protected override void Serialize(BinaryWriter w)
		{
			w.Write(m_propKey);
			w.Write(m_propKey2);
			WriteUtf8(w, m_oldVal);
			WriteUtf8(w, m_newVal);
		}

		public override string ToString()
		{
			// Automatically generated
			string s = "NetCmdGlobalSet";
			s += ": PropKey=["; s += String.Format("{0}", m_propKey); s += "]";
			s += ", PropKey2=["; s += String.Format("{0}", m_propKey2); s += "]";
			s += ", OldVal=["; s += m_oldVal; s += "]";
			s += ", NewVal=["; s += m_newVal; s += "]";
			return s;
		}
	}
}
