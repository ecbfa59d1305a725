/*
 * Builds the login request: an identifier, a mode, a password or id, two CRC values, a secondary
 * flag, a startup id and two blobs named Key and IV, all written in one fixed order and read back
 * in the same order. ExecLocal does not wait for a server: it builds a success reply on the spot
 * and queues it on the local processor.
 */
using System;
using System.IO;

namespace MinoMex.Server
{
	public class NetCmdLogin : DataPacket
	{
		public const int Mode_Password = 0;
		public const int Mode_Session = 1;
		public const int Mode_NewUser = 2;
		public const int Mode_ResetPassword = 3;
		
		public string m_usernameOrId;
		public byte m_mode;
		public string m_passwordOrId;
		public uint m_exeCrc;
		public uint m_dataCrc;
		public byte m_isSecondary;
		public string m_startupId;
		/// <summary>
		/// These 16-byte arrays are only defaults; Deserialize replaces both with whatever lengths
		/// the incoming blobs carry.
		/// </summary>
		public byte[] m_Key = new byte[16];
		public byte[] m_IV = new byte[16];
		
		public NetCmdLogin()
		{
		}
		
		public override byte GetCommandId()
		{
			return 1;
		}

		public override void Exec(INetCmdExec e)
		{
		}


		public override void Deserialize(BinaryReader r)
		{
			m_usernameOrId = ReadUtf8(r);
			m_mode = r.ReadByte();
			m_passwordOrId = ReadUtf8(r);
			m_exeCrc = r.ReadUInt32();
			m_dataCrc = r.ReadUInt32();
			m_isSecondary = r.ReadByte();
			m_startupId = ReadUtf8(r);
			m_Key = ReadBlob(r);
			m_IV = ReadBlob(r);
		}


		protected override void Serialize(BinaryWriter w)
		{
			WriteUtf8(w, m_usernameOrId);
			w.Write(m_mode);
			WriteUtf8(w, m_passwordOrId);
			w.Write(m_exeCrc);
			w.Write(m_dataCrc);
			w.Write(m_isSecondary);
			WriteUtf8(w, m_startupId);
			WriteBlob(w, m_Key);
			WriteBlob(w, m_IV);
		}

		public override string ToString()
		{
			// Automatically generated
			string s = "NetCmdLogin";
			s += ": UsernameOrId=["; s += m_usernameOrId; s += "]";
			s += ", Mode=["; s += String.Format("{0}", m_mode); s += "]";
			// The password shows as *** when present, and Key and IV are left out of the string
			// entirely.
			s += ", PasswordOrId=["; s += (m_passwordOrId != null)? "***" : null; s += "]";
			s += ", ExeCrc=["; s += String.Format("{0}", m_exeCrc); s += "]";
			s += ", DataCrc=["; s += String.Format("{0}", m_dataCrc); s += "]";
			s += ", IsSecondary=["; s += String.Format("{0}", m_isSecondary); s += "]";
			s += ", StartupId=["; s += m_startupId; s += "]";
			return s;
		}

		/// <summary>
		/// Called by the sender
		/// </summary>
		/// <param name="_Processor">The processor to add follow-up packets to</param>
		public override void ExecLocal(NetCmdProcessorLocal _Processor)
		{
			// Skip authentication when running as standalone
			NetCmdLoginReply r = new NetCmdLoginReply();
			r.m_result = NetCmdLoginReply.Success;
			// The reply gets user id int.MinValue and echoes the requested name back as the
			// username, with no credential check.
			r.m_userId = int.MinValue;
			r.m_username = this.m_usernameOrId;
			_Processor.AddReply(r);
		}
	}
}
