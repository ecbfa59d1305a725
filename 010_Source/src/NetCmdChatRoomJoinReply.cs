/*
 * Packet with command id 0x45 carrying a new room id, a type byte, a result byte and a 16-bit
 * slot, passed to OnNetCmdChatRoomJoinReply when executed. The payload is a fixed 8 bytes, so it
 * always goes out padded to 16.
 */
using System;
using System.IO;

namespace MinoMex.Server
{
    public class NetCmdChatRoomJoinReply : DataPacket
    {

        /// <summary>
        /// Named values for comparison with m_result. This class stores the raw byte and does not
        /// check it against them.
        /// </summary>
        public const int Success = 0;
        public const int Fail_Password = 1;
        public const int Fail_Full = 2;
        public const int Fail_Invalid = 3;

        /// <summary>
        /// Has only one member, NO_ERROR, equal to Success (0). The failure codes exist only as the
        /// int constants above.
        /// </summary>
        public enum ResultCode
        {
            NO_ERROR = Success
        }

        public int m_newRoomId;
        public byte m_type;
        public byte m_result;
        public short m_slot;

        public NetCmdChatRoomJoinReply()
        {
        }

        public override byte GetCommandId()
        {
            return (byte)0x45;
        }

        public override void Exec(INetCmdExec e)
        {
            e.OnNetCmdChatRoomJoinReply(this);
        }

        public override void Deserialize(BinaryReader r)
        {

            m_newRoomId = r.ReadInt32();
            m_type = r.ReadByte();
            m_result = r.ReadByte();
            m_slot = r.ReadInt16();

        }

        protected override void Serialize(BinaryWriter w)
        {

            w.Write(m_newRoomId);
            w.Write(m_type);
            w.Write(m_result);
            w.Write(m_slot);

        }

        public override string ToString()
        {
            string str = "NetCmdChatRoomJoinReply";
            str += ": NewRoomId=[";
            str += string.Format("{0}", m_newRoomId);
            str += "]";
            str += ", Type=[";
            str += string.Format("{0}", m_type);
            str += "]";
            str += ", Result=[";
            str += string.Format("{0}", m_result);
            str += "]";
            str += ", Slot=[";
            str += string.Format("{0}", m_slot);
            str += "]";
            return str;
        }
    }
}
