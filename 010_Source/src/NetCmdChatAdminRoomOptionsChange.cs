/*
 * Packet with command id 0x4D carrying a room id, a password string, two 16-bit user limits and
 * two further strings, room options and match data. Deserialize reads exactly the sequence
 * Serialize writes, mixing fixed-width integers with varint-prefixed UTF-8 strings. Any field
 * added or moved must therefore change both methods together. Exec does nothing.
 */
using System.IO;

namespace MinoMex.Server
{
    public class NetCmdChatAdminRoomOptionsChange : DataPacket
    {
        public int m_roomId;
        public string m_password;
        public short m_maxUsers;
        public short m_maxMatchUsers;
        public string m_roomOptions;
        public string m_matchData;

        public NetCmdChatAdminRoomOptionsChange()
        {
        }

        public override byte GetCommandId()
        {
            return (byte)0x4D;
        }

        public override void Exec(INetCmdExec e)
        {
        }

        public override void Deserialize(BinaryReader r)
        {

            m_roomId = r.ReadInt32();
            m_password = ReadUtf8(r);
            // Both limits are signed 16-bit values, so each one spans -32768 to 32767 on the wire.
            m_maxUsers = r.ReadInt16();
            m_maxMatchUsers = r.ReadInt16();
            m_roomOptions = ReadUtf8(r);
            m_matchData = ReadUtf8(r);

        }

        protected override void Serialize(BinaryWriter w)
        {

            w.Write(m_roomId);
            WriteUtf8(w, m_password);
            w.Write(m_maxUsers);
            w.Write(m_maxMatchUsers);
            WriteUtf8(w, m_roomOptions);
            WriteUtf8(w, m_matchData);

        }

        /// <summary>
        /// A null string field prints as nothing between its brackets, because appending null to a
        /// string adds no characters.
        /// </summary>
        public override string ToString()
        {
            string str = "NetCmdChatAdminRoomOptionsChange";
            str += ": RoomId=[";
            str += string.Format("{0}", m_roomId);
            str += "]";
            str += ", Password=[";
            str += m_password;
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
            str += ", MatchData=[";
            str += m_matchData;
            str += "]";
            return str;
        }
    }
}
