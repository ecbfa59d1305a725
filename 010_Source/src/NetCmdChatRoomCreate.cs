/*
 * Packet with command id 0x43 carrying a room name, a password, a one-byte type, two 16-bit user
 * limits, a room options string, an options blob and a match data string. Deserialize reads these
 * in the same sequence Serialize writes them. Strings and the blob are varint-length prefixed, so
 * reordering one method without the other misaligns every later field. Exec does nothing on
 * receipt.
 */
using System;
using System.IO;

namespace MinoMex.Server
{
    public class NetCmdChatRoomCreate : DataPacket
    {
        public string m_roomname;
        public string m_password;
        public byte m_type;
        public short m_maxUsers;
        public short m_maxMatchUsers;
        public string m_roomOptions;
        public byte[] m_options;
        public string m_matchData;

        public NetCmdChatRoomCreate()
        {
        }

        public override byte GetCommandId()
        {
            return (byte)0x43;
        }

        public override void Exec(INetCmdExec e)
        {
        }

        public override void Deserialize(BinaryReader r)
        {

            // The name comes first and has no fixed width, so it sets the offset of every later
            // field. A 5-byte name takes 6 bytes on the wire: one length byte plus the text.
            m_roomname = ReadUtf8(r);
            m_password = ReadUtf8(r);
            m_type = r.ReadByte();
            m_maxUsers = r.ReadInt16();
            m_maxMatchUsers = r.ReadInt16();
            m_roomOptions = ReadUtf8(r);
            m_options = ReadBlob(r);
            m_matchData = ReadUtf8(r);

        }

        protected override void Serialize(BinaryWriter w)
        {

            WriteUtf8(w, m_roomname);
            WriteUtf8(w, m_password);
            w.Write(m_type);
            w.Write(m_maxUsers);
            w.Write(m_maxMatchUsers);
            WriteUtf8(w, m_roomOptions);
            WriteBlob(w, m_options);
            WriteUtf8(w, m_matchData);

        }

        /// <summary>
        /// Strings print as they are, while the blob prints only as a byte count, as in Options=[3
        /// bytes].
        /// </summary>
        public override string ToString()
        {
            string str = "NetCmdChatRoomCreate";
            str += ": Roomname=[";
            str += m_roomname;
            str += "]";
            str += ", Password=[";
            str += m_password;
            str += "]";
            str += ", Type=[";
            str += string.Format("{0}", m_type);
            str += "]";
            str += ", MaxUsers=[";
            str += string.Format("{0}", m_maxUsers);
            str += "]";
            str += ", MaxMatchUsers=[";
            str += string.Format("{0}", m_maxMatchUsers);
            str += "]";
            str += ", RoomOptions=[";
            str += m_roomOptions;
            str += "]";
            str += ", Options=[";
            str += string.Format("{0} bytes", m_options != null ? m_options.Length : 0);
            str += "]";
            str += ", MatchData=[";
            str += m_matchData;
            str += "]";
            return str;
        }
    }
}
