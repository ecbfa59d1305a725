/*
 * Describes one mail item: string mail id, sender name and id, the id of the mail it replies to, a
 * date, a type, a status and an opaque header blob. The layout mixes length-prefixed UTF-8 strings
 * with 4-byte integers, and Deserialize reads them in the same order Serialize writes them. Exec
 * hands the packet to OnNetCmdMailInfo, and ToString prints the header only as a byte count.
 */
using System;
using System.IO;

namespace MinoMex.Server
{
	public class NetCmdMailInfo : DataPacket
	{
		public const int Status_Unread = 0;
		public const int Status_Read = 1;
		public const int Status_Replied = 2;
		public const int Status_Timeout = 3;
		public const int Status_Deleted = -1;
		
		public string m_mailId;
		public string m_sender;
		public int m_senderId;
		public string m_replyForId;
		public int m_date;
		public int m_type;
		/// <summary>
		/// An int rather than a byte, so Status_Deleted (-1) is sent intact alongside the statuses
		/// 0 to 3.
		/// </summary>
		public int m_status;
		public byte[] m_header; // serialized
		
		public NetCmdMailInfo()
		{
		}
		
		public override byte GetCommandId()
		{
			return 144;
		}

		public override void Exec(INetCmdExec e)
		{
			e.OnNetCmdMailInfo(this);
		}


		public override void Deserialize(BinaryReader r)
		{
			m_mailId = ReadUtf8(r);
			m_sender = ReadUtf8(r);
			m_senderId = r.ReadInt32();
			m_replyForId = ReadUtf8(r);
			m_date = r.ReadInt32();
			m_type = r.ReadInt32();
			m_status = r.ReadInt32();
			m_header = ReadBlob(r);
		}


		protected override void Serialize(BinaryWriter w)
		{
			WriteUtf8(w, m_mailId);
			WriteUtf8(w, m_sender);
			w.Write(m_senderId);
			WriteUtf8(w, m_replyForId);
			w.Write(m_date);
			w.Write(m_type);
			w.Write(m_status);
			WriteBlob(w, m_header);
		}

		public override string ToString()
		{
			// Automatically generated
			string s = "NetCmdMailInfo";
			s += ": MailId=["; s += m_mailId; s += "]";
			s += ", Sender=["; s += m_sender; s += "]";
			s += ", SenderId=["; s += String.Format("{0}", m_senderId); s += "]";
			s += ", ReplyForId=["; s += m_replyForId; s += "]";
			s += ", Date=["; s += String.Format("{0}", m_date); s += "]";
			s += ", Type=["; s += String.Format("{0}", m_type); s += "]";
			s += ", Status=["; s += String.Format("{0}", m_status); s += "]";
			s += ", Header=["; s += String.Format("{0} bytes", (m_header != null)? m_header.Length : 0); s += "]";
			return s;
		}
	}
}
