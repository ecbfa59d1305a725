/*
 * Packet with command id 0x4B carrying a room id, a 16-bit slot number and a one-byte own-team
 * value. Exec does nothing on receipt.
 */
using System.IO;

namespace MinoMex.Server
{
    public class NetCmdChatSlotChange : DataPacket
    {
        public int m_roomId;
        public short m_slot;
        public byte m_ownTeam;

        public NetCmdChatSlotChange()
        {
        }

        public override byte GetCommandId()
        {
            return (byte)0x4B;
        }

        public override void Exec(INetCmdExec e)
        {
        }

        public override void Deserialize(BinaryReader r)
        {

            // Seven bytes in total (4 + 2 + 1), read in the order Serialize writes them.
            // DataPacket.Write pads these seven bytes to 16.
            m_roomId = r.ReadInt32();
            m_slot = r.ReadInt16();
            m_ownTeam = r.ReadByte();

        }

        protected override void Serialize(BinaryWriter w)
        {

            w.Write(m_roomId);
            w.Write(m_slot);
            w.Write(m_ownTeam);

        }

        public override string ToString()
        {
            string str = "NetCmdChatSlotChange";
            str += ": RoomId=[";
            str += string.Format("{0}", m_roomId);
            str += "]";
            str += ", Slot=[";
            str += string.Format("{0}", m_slot);
            str += "]";
            str += ", OwnTeam=[";
            str += string.Format("{0}", m_ownTeam);
            str += "]";
            return str;
        }
    }
}
