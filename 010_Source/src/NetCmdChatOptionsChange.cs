/*
 * Packet with command id 0x4C carrying a room id and an options byte blob. Exec does nothing on
 * receipt.
 */
using System.IO;

namespace MinoMex.Server
{
    public class NetCmdChatOptionsChange : DataPacket
    {
        public int m_roomId;
        public byte[] m_options;

        public NetCmdChatOptionsChange()
        {
        }

        public override byte GetCommandId()
        {
            return (byte)0x4C;
        }

        public override void Exec(INetCmdExec e)
        {
        }

        public override void Deserialize(BinaryReader r)
        {

            m_roomId = r.ReadInt32();
            // The blob is a varint byte count followed by the raw bytes. A null array is sent as
            // the single byte 0 and reads back as an empty array.
            m_options = ReadBlob(r);

        }

        protected override void Serialize(BinaryWriter w)
        {

            w.Write(m_roomId);
            WriteBlob(w, m_options);

        }

        public override string ToString()
        {
            string str = "NetCmdChatOptionsChange";
            str += ": RoomId=[";
            str += string.Format("{0}", m_roomId);
            str += "]";
            str += ", Options=[";
            str += string.Format("{0} bytes", m_options != null ? m_options.Length : 0);
            str += "]";
            return str;
        }
    }
}
