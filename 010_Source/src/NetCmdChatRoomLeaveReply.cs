/*
 * Packet with command id 0x47 carrying a room id, a type byte and a result byte, handed to
 * OnNetCmdChatRoomLeaveReply when executed.
 */
using System;
using System.IO;

namespace MinoMex.Server
{
    public class NetCmdChatRoomLeaveReply : DataPacket
    {

        /// <summary>
        /// Named integer values 0 to 2. The class never compares m_type or m_result against them;
        /// it only carries the raw bytes.
        /// </summary>
        public const int Normal = 0;
        public const int Kick = 1;
        public const int NotInRoom = 2;

        public int m_roomId;
        public byte m_type;
        public byte m_result;

        public NetCmdChatRoomLeaveReply()
        {
        }

        public override byte GetCommandId()
        {
            return (byte)0x47;
        }

        public override void Exec(INetCmdExec e)
        {
            e.OnNetCmdChatRoomLeaveReply(this);
        }

        public override void Deserialize(BinaryReader r)
        {

            // The payload is six bytes in a fixed order, id then type then result, matching
            // Serialize.
            m_roomId = r.ReadInt32();
            m_type = r.ReadByte();
            m_result = r.ReadByte();

        }

        protected override void Serialize(BinaryWriter w)
        {

            w.Write(m_roomId);
            w.Write(m_type);
            w.Write(m_result);

        }

        public override string ToString()
        {
            string str = "NetCmdChatRoomLeaveReply";
            str += ": RoomId=[";
            str += string.Format("{0}", m_roomId);
            str += "]";
            str += ", Type=[";
            str += string.Format("{0}", m_type);
            str += "]";
            str += ", Result=[";
            str += string.Format("{0}", m_result);
            str += "]";
            return str;
        }
    }
}
