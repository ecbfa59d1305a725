/*
 * Packet with command id 0x4E carrying a room id followed by two length-prefixed UTF-8 strings,
 * command and options, in that wire order. Exec does nothing on receipt.
 */
using System.IO;

namespace MinoMex.Server
{
    public class NetCmdChatAdminCommand : DataPacket
    {
        public int m_roomId;
        public string m_command;
        public string m_options;

        public NetCmdChatAdminCommand()
        {
        }

        public override byte GetCommandId()
        {
            return (byte)0x4E;
        }

        public override void Exec(INetCmdExec e)
        {
        }

        public override void Deserialize(BinaryReader r)
        {

            m_roomId = r.ReadInt32();
            // Each string is a varint byte length followed by its UTF-8 bytes. A null written by
            // Serialize is sent as a zero length and comes back as an empty string, not null.
            m_command = ReadUtf8(r);
            m_options = ReadUtf8(r);

        }

        protected override void Serialize(BinaryWriter w)
        {

            w.Write(m_roomId);
            WriteUtf8(w, m_command);
            WriteUtf8(w, m_options);

        }

        public override string ToString()
        {
            string str = "NetCmdChatAdminCommand";
            str += ": RoomId=[";
            str += string.Format("{0}", m_roomId);
            str += "]";
            str += ", Command=[";
            str += m_command;
            str += "]";
            str += ", Options=[";
            str += m_options;
            str += "]";
            return str;
        }
    }
}
