/*
 * Reports the result of a global integer change: the same key pair, the resulting value as a UTF-8
 * string and the delta. Because the string sits between the keys and the delta, the delta's offset
 * depends on the string length, so Deserialize must read the string before the final integer. Exec
 * forwards the reply to OnNetCmdGlobalIntChangeReply.
 */
using System;
using System.IO;

namespace MinoMex.Server
{
	public class NetCmdGlobalIntChangeReply : DataPacket
	{
		public int m_propKey;
		public int m_propKey2;
		public string m_propVal;
		public int m_delta;
		
		public NetCmdGlobalIntChangeReply()
		{
		}
		
		public override byte GetCommandId()
		{
			return 133;
		}

		public override void Exec(INetCmdExec e)
		{
			e.OnNetCmdGlobalIntChangeReply(this);
		}


		public override void Deserialize(BinaryReader r)
		{
			m_propKey = r.ReadInt32();
			m_propKey2 = r.ReadInt32();
			m_propVal = ReadUtf8(r);
			m_delta = r.ReadInt32();
		}


		protected override void Serialize(BinaryWriter w)
		{
			w.Write(m_propKey);
			w.Write(m_propKey2);
			WriteUtf8(w, m_propVal);
			w.Write(m_delta);
		}

		public override string ToString()
		{
			// Automatically generated
			string s = "NetCmdGlobalIntChangeReply";
			s += ": PropKey=["; s += String.Format("{0}", m_propKey); s += "]";
			s += ", PropKey2=["; s += String.Format("{0}", m_propKey2); s += "]";
			s += ", PropVal=["; s += m_propVal; s += "]";
			s += ", Delta=["; s += String.Format("{0}", m_delta); s += "]";
			return s;
		}
	}
}
