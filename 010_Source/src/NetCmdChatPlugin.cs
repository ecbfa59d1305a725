/*
 * Packet with command id 0x4F carrying a room id, a one-byte plugin code and a byte blob, in that
 * order. Exec does nothing on receipt.
 */
using System.IO;

namespace MinoMex.Server
{
    public class NetCmdChatPlugin : DataPacket
    {
        public int m_roomId;
        public byte m_plugin;
        public byte[] m_data;

        public NetCmdChatPlugin()
        {
        }

        public override byte GetCommandId()
        {
            return (byte)0x4F;
        }

        public override void Exec(INetCmdExec e)
        {
        }

        public override void Deserialize(BinaryReader r)
        {

            m_roomId = r.ReadInt32();
            m_plugin = r.ReadByte();
            // The blob length uses the same varint as strings. A 50-byte blob costs one length
            // byte, 0x32, and a 100-byte blob costs two, 0x80 0x64.
            m_data = ReadBlob(r);

        }

        protected override void Serialize(BinaryWriter w)
        {

            w.Write(m_roomId);
            w.Write(m_plugin);
            WriteBlob(w, m_data);

        }

        public override string ToString()
        {
            string str = "NetCmdChatPlugin";
            str += ": RoomId=[";
            str += string.Format("{0}", m_roomId);
            str += "]";
            str += ", Plugin=[";
            str += string.Format("{0}", m_plugin);
            str += "]";
            str += ", Data=[";
            // Only the blob's byte count is logged, not its contents.
            str += string.Format("{0} bytes", m_data != null ? m_data.Length : 0);
            str += "]";
            return str;
        }
    }
}
