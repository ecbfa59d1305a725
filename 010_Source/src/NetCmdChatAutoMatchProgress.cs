/*
 * Packet with command id 0x53 carrying a 16-bit stage and a 32-bit duration. When executed, it
 * passes itself to OnNetCmdChatAutoMatchProgress.
 */
using System.IO;

namespace MinoMex.Server
{
    public class NetCmdChatAutoMatchProgress : DataPacket
    {
        public short m_stage;
        public int m_duration;

        public NetCmdChatAutoMatchProgress()
        {
        }

        public override byte GetCommandId()
        {
            return (byte)0x53;
        }

        public override void Exec(INetCmdExec e)
        {
            e.OnNetCmdChatAutoMatchProgress(this);
        }

        public override void Deserialize(BinaryReader r)
        {

            // The payload is six bytes, two for the stage and then four for the duration, in the
            // order Serialize uses. DataPacket.Write pads this to 16 bytes.
            m_stage = r.ReadInt16();
            m_duration = r.ReadInt32();

        }

        protected override void Serialize(BinaryWriter w)
        {

            w.Write(m_stage);
            w.Write(m_duration);

        }

        public override string ToString()
        {
            string str = "NetCmdChatAutoMatchProgress";
            str += ": Stage=[";
            str += string.Format("{0}", m_stage);
            str += "]";
            str += ", Duration=[";
            str += string.Format("{0}", m_duration);
            str += "]";
            return str;
        }
    }
}
