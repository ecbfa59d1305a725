/*
 * Packet with command id 0x44 carrying a room id, a password string and an options blob. Exec does
 * nothing on receipt.
 */
using System.IO;

namespace MinoMex.Server
{
    public class NetCmdChatRoomJoin : DataPacket
    {
        public int m_roomId;
        public string m_password;
        public byte[] m_options;

        public NetCmdChatRoomJoin()
        {
        }

        public override byte GetCommandId()
        {
            return (byte)0x44;
        }

        public override void Exec(INetCmdExec e)
        {
        }

        public override void Deserialize(BinaryReader r)
        {

            m_roomId = r.ReadInt32();
            // Password and options are both varint-length prefixed. ReadLength throws
            // EndOfStreamException for a length longer than what remains in a seekable stream,
            // before the body bytes are read.
            m_password = ReadUtf8(r);
            m_options = ReadBlob(r);

        }

        protected override void Serialize(BinaryWriter w)
        {

            w.Write(m_roomId);
            WriteUtf8(w, m_password);
            WriteBlob(w, m_options);

        }

        public override string ToString()
        {
            string str = "NetCmdChatRoomJoin";
            str += ": RoomId=[";
            str += string.Format("{0}", m_roomId);
            str += "]";
            str += ", Password=[";
            str += m_password;
            str += "]";
            str += ", Options=[";
            str += string.Format("{0} bytes", m_options != null ? m_options.Length : 0);
            str += "]";
            return str;
        }
    }
}
