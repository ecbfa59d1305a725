/*
 * Carries the answer to a login: a result code, a failure message, a version, a session id, the
 * user's id and name, the server time, clan id and rank, and three further version integers.
 * Deserialize reads them in the order Serialize writes them, mixing a single byte, 2-byte and
 * 4-byte integers with length-prefixed UTF-8 strings. Exec passes the reply to OnNetCmdLoginReply,
 * and ToString masks the session id.
 */
using System;
using System.IO;

namespace MinoMex.Server
{
	public class NetCmdLoginReply : DataPacket
	{
		public const int CurrentVersion = 34;
		public const int Success = 0;
		public const int Failure_InvalidUserPass = 1;
		public const int Failure_AccountBlocked = 2;
		public const int Failure_SystemFull = 3;
		public const int Failure_AlreadyLoggedIn = 4;
		public const int Failure_Other = 5;
		public const int Failure_AlreadyRegistered = 6;
		public const int Success_TempPass = 7;
		
		/// <summary>
		/// Holds one of the Success/Failure constants, 0 to 7, all of which fit in the single byte
		/// sent.
		/// </summary>
		public byte m_result;
		public string m_failureMessage;
		/// <summary>
		/// Only 2 bytes on the wire, unlike the three m_version_N integers that follow later at 4
		/// bytes each; CurrentVersion fits either width.
		/// </summary>
		public short m_version;
		public string m_sessionId;
		public int m_userId;
		public string m_username;
		public int m_serverTime; // utc
		public int m_clanId;
		public int m_clanRank;
		public int m_version_0;
		public int m_version_1;
		public int m_version_2;
		
		public NetCmdLoginReply()
		{
		}
		
		public override byte GetCommandId()
		{
			return 2;
		}

		public override void Exec(INetCmdExec e)
		{
			e.OnNetCmdLoginReply(this);
		}


		public override void Deserialize(BinaryReader r)
		{
			m_result = r.ReadByte();
			m_failureMessage = ReadUtf8(r);
			m_version = r.ReadInt16();
			m_sessionId = ReadUtf8(r);
			m_userId = r.ReadInt32();
			m_username = ReadUtf8(r);
			m_serverTime = r.ReadInt32();
			m_clanId = r.ReadInt32();
			m_clanRank = r.ReadInt32();
			m_version_0 = r.ReadInt32();
			m_version_1 = r.ReadInt32();
			m_version_2 = r.ReadInt32();
		}


		protected override void Serialize(BinaryWriter w)
		{
			w.Write(m_result);
			WriteUtf8(w, m_failureMessage);
			w.Write(m_version);
			WriteUtf8(w, m_sessionId);
			w.Write(m_userId);
			WriteUtf8(w, m_username);
			w.Write(m_serverTime);
			w.Write(m_clanId);
			w.Write(m_clanRank);
			w.Write(m_version_0);
			w.Write(m_version_1);
			w.Write(m_version_2);
		}

		public override string ToString()
		{
			// Automatically generated
			string s = "NetCmdLoginReply";
			s += ": Result=["; s += String.Format("{0}", m_result); s += "]";
			s += ", FailureMessage=["; s += m_failureMessage; s += "]";
			s += ", Version=["; s += String.Format("{0}", m_version); s += "]";
			// Masking keeps the session id itself out of the returned string; a null id adds
			// nothing between the brackets.
			s += ", SessionId=["; s += (m_sessionId != null)? "***" : null; s += "]";
			s += ", UserId=["; s += String.Format("{0}", m_userId); s += "]";
			s += ", Username=["; s += m_username; s += "]";
			s += ", ServerTime=["; s += String.Format("{0}", m_serverTime); s += "]";
			s += ", ClanId=["; s += String.Format("{0}", m_clanId); s += "]";
			s += ", ClanRank=["; s += String.Format("{0}", m_clanRank); s += "]";
			s += ", Version_0=["; s += String.Format("{0}", m_version_0); s += "]";
			s += ", Version_1=["; s += String.Format("{0}", m_version_1); s += "]";
			s += ", Version_2=["; s += String.Format("{0}", m_version_2); s += "]";
			return s;
		}
	}
}
