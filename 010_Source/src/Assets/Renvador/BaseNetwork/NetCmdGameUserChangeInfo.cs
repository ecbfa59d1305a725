using System;
using System.IO;

namespace MinoMex.Server
{
	/// <summary>
	/// Message sent by client to server with changes to its player info
	/// </summary>
	public class NetCmdGameUserChangeInfo : DataPacket
	{
		public byte[] m_playerInfo; // serialized
		
		public NetCmdGameUserChangeInfo()
		{
		}
		
		public override byte GetCommandId()
		{
			return 115;
		}

		/// <summary>
		/// Exec is empty, so receiving this command here runs no handler.
		/// </summary>
		public override void Exec(INetCmdExec e)
		{
		}


		/// <summary>
		/// The whole payload is one length-prefixed blob, and this class does not look inside it.
		/// </summary>
		public override void Deserialize(BinaryReader r)
		{
			m_playerInfo = ReadBlob(r);
		}


		protected override void Serialize(BinaryWriter w)
		{
			WriteBlob(w, m_playerInfo);
		}

		public override string ToString()
		{
			// Automatically generated
			string s = "NetCmdGameUserChangeInfo";
			s += ": PlayerInfo=["; s += String.Format("{0} bytes", (m_playerInfo != null)? m_playerInfo.Length : 0); s += "]";
			return s;
		}
	}
}
