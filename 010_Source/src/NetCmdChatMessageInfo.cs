/*
 * Packet with command id 0x4A carrying a room id, a from-user name and id, two single-byte type
 * and system-message codes, and the message text. When executed, it hands itself to
 * OnNetCmdChatMessageInfo. Strings are varint-length UTF-8, so the offset of each later field
 * depends on the earlier strings. Deserialize must read the fields in exactly the order Serialize
 * writes them.
 */
using System;
using System.IO;

namespace MinoMex.Server
{
    public class NetCmdChatMessageInfo : DataPacket
    {
        /// <summary>
        /// Named value for comparison with m_sysMsg. This class stores the raw byte and never
        /// checks it against this constant.
        /// </summary>
        public const int SysMsg_UserOffline = 1;
        public int m_roomId;
        public string m_fromUser;
        public int m_fromUserId;
        public byte m_type;
        public byte m_sysMsg;
        public string m_msg;

        public NetCmdChatMessageInfo()
        {
        }

        public override byte GetCommandId()
        {
            return (byte)0x4A;
        }

        public override void Exec(INetCmdExec e)
        {
            e.OnNetCmdChatMessageInfo(this);
        }

        public override void Deserialize(BinaryReader r)
        {

            m_roomId = r.ReadInt32();
            m_fromUser = ReadUtf8(r);
            m_fromUserId = r.ReadInt32();
            // Type and system-message code are each a single unsigned byte, 0 to 255, kept exactly
            // as received.
            m_type = r.ReadByte();
            m_sysMsg = r.ReadByte();
            m_msg = ReadUtf8(r);

        }

        protected override void Serialize(BinaryWriter w)
        {

            w.Write(m_roomId);
            WriteUtf8(w, m_fromUser);
            w.Write(m_fromUserId);
            w.Write(m_type);
            w.Write(m_sysMsg);
            WriteUtf8(w, m_msg);

        }

        public override string ToString()
        {
            string str = "NetCmdChatMessageInfo";
            str += ": RoomId=[";
            str += string.Format("{0}", m_roomId);
            str += "]";
            str += ", FromUser=[";
            str += m_fromUser;
            str += "]";
            str += ", FromUserId=[";
            str += string.Format("{0}", m_fromUserId);
            str += "]";
            str += ", Type=[";
            str += string.Format("{0}", m_type);
            str += "]";
            str += ", SysMsg=[";
            str += string.Format("{0}", m_sysMsg);
            str += "]";
            str += ", Msg=[";
            str += m_msg;
            str += "]";
            return str;
        }
    }
}
