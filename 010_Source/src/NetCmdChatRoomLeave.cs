/*
 * Packet with command id 0x46 whose payload is only a 32-bit room id, written and read as four
 * bytes. Exec does nothing, so a received instance triggers no handler.
 */
using System.IO;

namespace MinoMex.Server
{
    public class NetCmdChatRoomLeave : DataPacket
    {
        public int m_roomId;

        public NetCmdChatRoomLeave()
        {
        }

        public override byte GetCommandId()
        {
            return (byte)0x46;
        }

        public override void Exec(INetCmdExec e)
        {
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
            string str = "NetCmdChatRoomLeave";
            str += ": RoomId=[";
            str += string.Format("{0}", m_roomId);
            str += "]";
            return str;
        }
    }
}
