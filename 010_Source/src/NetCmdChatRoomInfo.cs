/*
 * Packet with command id 0x41 describing one room: id, name, one-byte type, one-byte password
 * flag, current and maximum user counts as 16-bit values, and a room options string. Executing it
 * passes the instance to OnNetCmdChatRoomInfo.
 */
using System;
using System.IO;

namespace MinoMex.Server
{
    public class NetCmdChatRoomInfo : DataPacket
    {

        /// <summary>
        /// Named integer values from 0 to 7, plus 66 for HiddenGameLobby. Each is below 256, so
        /// each fits the one-byte m_type when cast.
        /// </summary>
        public const int GlobalChat = 0;
        public const int SystemChat = 1;
        public const int NormalGameLobby = 2;
        public const int HiddenGameLobby = 66;
        public const int GroupChat = 3;
        public const int ClanChat = 4;
        public const int MapChat = 5;
        public const int PrivateChat = 6;
        public const int SystemMessage = 7;

        public int m_roomId;
        public string m_roomname;
        public byte m_type;
        /// <summary>
        /// The password flag travels as a byte rather than a bool. Deserialize keeps whatever value
        /// arrives, so nonzero values other than 1 are not normalized.
        /// </summary>
        public byte m_hasPassword;
        public short m_numUsers;
        public short m_maxUsers;
        public string m_roomOptions;

        public NetCmdChatRoomInfo()
        {
        }

        public override byte GetCommandId()
        {
            return (byte)0x41;
        }

        public override void Exec(INetCmdExec e)
        {
            e.OnNetCmdChatRoomInfo(this);
        }

        public override void Deserialize(BinaryReader r)
        {

            m_roomId = r.ReadInt32();
            m_roomname = ReadUtf8(r);
            m_type = r.ReadByte();
            m_hasPassword = r.ReadByte();
            // User counts are read as signed 16-bit values. They sit after the type and password
            // bytes, the same place Serialize writes them.
            m_numUsers = r.ReadInt16();
            m_maxUsers = r.ReadInt16();
            m_roomOptions = ReadUtf8(r);

        }

        protected override void Serialize(BinaryWriter w)
        {

            w.Write(m_roomId);
            WriteUtf8(w, m_roomname);
            w.Write(m_type);
            w.Write(m_hasPassword);
            w.Write(m_numUsers);
            w.Write(m_maxUsers);
            WriteUtf8(w, m_roomOptions);

        }

        public override string ToString()
        {
            string str = "NetCmdChatRoomInfo";
            str += ": RoomId=[";
            str += string.Format("{0}", m_roomId);
            str += "]";
            str += ", Roomname=[";
            str += m_roomname;
            str += "]";
            str += ", Type=[";
            str += string.Format("{0}", m_type);
            str += "]";
            str += ", HasPassword=[";
            str += string.Format("{0}", m_hasPassword);
            str += "]";
            str += ", NumUsers=[";
            str += string.Format("{0}", m_numUsers);
            str += "]";
            str += ", MaxUsers=[";
            str += string.Format("{0}", m_maxUsers);
            str += "]";
            str += ", RoomOptions=[";
            str += m_roomOptions;
            str += "]";
            return str;
        }
    }
}
