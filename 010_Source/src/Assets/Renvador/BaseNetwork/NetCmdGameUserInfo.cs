/*
 * Describes one player slot in a game: game id, slot index, username, user id, team, a status byte
 * and an opaque player-info blob. Serialize and Deserialize walk the same field order, mixing
 * fixed-width integers with length-prefixed UTF-8 and blob fields, so that order is the wire
 * format. Exec routes the packet to OnNetCmdGameUserInfo.
 */
using System;
using System.IO;

namespace MinoMex.Server
{
	public class NetCmdGameUserInfo : DataPacket
	{
		public const int Status_Empty = 0;
		public const int Status_Joining = 1;
		public const int Status_InGame = 2;
		
		public int m_gameId;
		public byte m_slotIndex;
		public string m_username;
		public int m_userId;
		public byte m_team;
		/// <summary>
		/// Holds one of the Status_* values; the field is a single byte, which the constants 0 to 2
		/// fit, so values above 255 cannot be sent.
		/// </summary>
		public byte m_status; // Empty, Joining, InGame
		public byte[] m_playerInfo; // serialized
		
		public NetCmdGameUserInfo()
		{
		}
		
		public override byte GetCommandId()
		{
			return 114;
		}

		public override void Exec(INetCmdExec e)
		{
			e.OnNetCmdGameUserInfo(this);
		}


		public override void Deserialize(BinaryReader r)
		{
			m_gameId = r.ReadInt32();
			m_slotIndex = r.ReadByte();
			m_username = ReadUtf8(r);
			m_userId = r.ReadInt32();
			m_team = r.ReadByte();
			m_status = r.ReadByte();
			m_playerInfo = ReadBlob(r);
		}


		protected override void Serialize(BinaryWriter w)
		{
			w.Write(m_gameId);
			w.Write(m_slotIndex);
			WriteUtf8(w, m_username);
			w.Write(m_userId);
			w.Write(m_team);
			w.Write(m_status);
			WriteBlob(w, m_playerInfo);
		}

		public override string ToString()
		{
			// Automatically generated
			string s = "NetCmdGameUserInfo";
			s += ": GameId=["; s += String.Format("{0}", m_gameId); s += "]";
			s += ", SlotIndex=["; s += String.Format("{0}", m_slotIndex); s += "]";
			s += ", Username=["; s += m_username; s += "]";
			s += ", UserId=["; s += String.Format("{0}", m_userId); s += "]";
			s += ", Team=["; s += String.Format("{0}", m_team); s += "]";
			s += ", Status=["; s += String.Format("{0}", m_status); s += "]";
			s += ", PlayerInfo=["; s += String.Format("{0} bytes", (m_playerInfo != null)? m_playerInfo.Length : 0); s += "]";
			return s;
		}
	}
}
