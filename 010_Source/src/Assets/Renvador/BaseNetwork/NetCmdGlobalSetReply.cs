/*
 * Replies to a global set with the key pair, the stored value as a UTF-8 string and a one-byte
 * success flag. The flag comes last, after the variable-length string, so it can only be read once
 * the string has been consumed. Exec forwards the packet to OnNetCmdGlobalSetReply, and ToString
 * prints the flag as a number.
 */
using System;
using System.IO;

namespace MinoMex.Server
{
	public class NetCmdGlobalSetReply : DataPacket
	{
		public int m_propKey;
		public int m_propKey2;
		public string m_propVal;
		public byte m_success;
		
		public NetCmdGlobalSetReply()
		{
		}
		
		public override byte GetCommandId()
		{
			return 131;
		}

		public override void Exec(INetCmdExec e)
		{
			e.OnNetCmdGlobalSetReply(this);
		}


		public override void Deserialize(BinaryReader r)
		{
			m_propKey = r.ReadInt32();
			m_propKey2 = r.ReadInt32();
			m_propVal = ReadUtf8(r);
			m_success = r.ReadByte();
		}


		protected override void Serialize(BinaryWriter w)
		{
			w.Write(m_propKey);
			w.Write(m_propKey2);
			WriteUtf8(w, m_propVal);
			w.Write(m_success);
		}

		public override string ToString()
		{
			// Automatically generated
			string s = "NetCmdGlobalSetReply";
			s += ": PropKey=["; s += String.Format("{0}", m_propKey); s += "]";
			s += ", PropKey2=["; s += String.Format("{0}", m_propKey2); s += "]";
			s += ", PropVal=["; s += m_propVal; s += "]";
			s += ", Success=["; s += String.Format("{0}", m_success); s += "]";
			return s;
		}
	}
}
