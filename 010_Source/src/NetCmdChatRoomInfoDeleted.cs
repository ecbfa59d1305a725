/*
 * Packet with command id 0x42 whose payload is a single 32-bit room id, handed to
 * OnNetCmdChatRoomInfoDeleted when executed. DataPacket.Write pads its 4-byte payload to 16, so it
 * goes out as 18 bytes including the two-byte header.
 */
using System.IO;

namespace MinoMex.Server
{
    public class NetCmdChatRoomInfoDeleted : DataPacket
    {
        public int m_roomId;

        public NetCmdChatRoomInfoDeleted()
        {
        }

        public override byte GetCommandId()
        {
            return (byte)0x42;
        }

        public override void Exec(INetCmdExec e)
        {
            e.OnNetCmdChatRoomInfoDeleted(this);
        }

        public override void Deserialize(BinaryReader r)
        {

            m_roomId = r.ReadInt32();

        }

        protected override void Serialize(BinaryWriter w)
        {

            w.Write(m_roomId);

        }

        public override string ToString()
        {
            string str = "NetCmdChatRoomInfoDeleted";
            str += ": RoomId=[";
            str += string.Format("{0}", m_roomId);
            str += "]";
            return str;
        }
    }
}
