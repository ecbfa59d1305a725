/*
 * Packet with command id 0x2A whose payload is three 32-bit integers, index, type id and delta
 * count. Serialize writes them in that order and Deserialize reads them back in the same order.
 * Exec is empty, so dispatching a received instance does nothing.
 */
using System;
using System.IO;

namespace MinoMex.Server
{
    public class NetCmdBuySell : DataPacket
    {
        public int m_index;
        public int m_typeId;
        public int m_deltaCount;

        public NetCmdBuySell()
        {
        }

        public override byte GetCommandId()
        {
            return (byte)0x2A;
        }

        public override void Exec(INetCmdExec e)
        {
        }

        public override void Deserialize(BinaryReader r)
        {

            // The payload is a fixed 12 bytes, and the fields must be read in exactly the order
            // Serialize writes them.
            m_index = r.ReadInt32();
            m_typeId = r.ReadInt32();
            m_deltaCount = r.ReadInt32();

        }

        protected override void Serialize(BinaryWriter w)
        {

            w.Write(m_index);
            w.Write(m_typeId);
            w.Write(m_deltaCount);

        }

        public override string ToString()
        {
            string str = "NetCmdBuySell";
            str += ": Index=[";
            str += string.Format("{0}", m_index);
            str += "]";
            str += ", TypeId=[";
            str += string.Format("{0}", m_typeId);
            str += "]";
            str += ", DeltaCount=[";
            str += string.Format("{0}", m_deltaCount);
            str += "]";
            return str;
        }
    }
}
