/*
 * Packet with command id 0x49 carrying a room id, a to-user id and a UTF-8 message string, in that
 * wire order. Exec does nothing on receipt.
 */
using System.IO;

namespace MinoMex.Server
{
    public class NetCmdChatMessage : DataPacket
    {
        public int m_roomId;
        public int m_toUser;
        public string m_msg;

        public NetCmdChatMessage()
        {
        }

        public override byte GetCommandId()
        {
            return (byte)0x49;
        }

        public override void Exec(INetCmdExec e)
        {
        }

        public override void Deserialize(BinaryReader r)
        {

            m_roomId = r.ReadInt32();
            m_toUser = r.ReadInt32();
            // The message comes last, prefixed by its varint byte length. ReadUtf8 throws
            // EndOfStreamException if that length exceeds the bytes left in a seekable stream.
            m_msg = ReadUtf8(r);

        }

        protected override void Serialize(BinaryWriter w)
        {

            w.Write(m_roomId);
            w.Write(m_toUser);
            WriteUtf8(w, m_msg);

        }

        public override string ToString()
        {
            string str = "NetCmdChatMessage";
            str += ": RoomId=[";
            str += string.Format("{0}", m_roomId);
            str += "]";
            str += ", ToUser=[";
            str += string.Format("{0}", m_toUser);
            str += "]";
            str += ", Msg=[";
            str += m_msg;
            str += "]";
            return str;
        }
    }
}
