/*
 * Packet with command id 0x40 whose entire payload is one byte, m_enabled. Exec does nothing on
 * receipt.
 */
using System.IO;

namespace MinoMex.Server
{
    public class NetCmdChatRoomInfoRequest : DataPacket
    {
        public byte m_enabled;

        public NetCmdChatRoomInfoRequest()
        {
        }

        public override byte GetCommandId()
        {
            return (byte)0x40;
        }

        public override void Exec(INetCmdExec e)
        {
        }

        public override void Deserialize(BinaryReader r)
        {

            // Any byte value is kept as received. The class does not limit it to 0 or 1, and the
            // payload pads to 16 bytes when written.
            m_enabled = r.ReadByte();

        }

        protected override void Serialize(BinaryWriter w)
        {

            w.Write(m_enabled);

        }

        public override string ToString()
        {
            string str = "NetCmdChatRoomInfoRequest";
            str += ": Enabled=[";
            str += string.Format("{0}", m_enabled);
            str += "]";
            return str;
        }
    }
}
