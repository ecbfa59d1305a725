/*
 * Packet with command id 0x51 and an empty payload, whose Exec, Deserialize and Serialize all do
 * nothing. Through DataPacket.Write it becomes just the two header bytes, id 0x51 and length 0.
 */
using System.IO;

namespace MinoMex.Server
{
    public class NetCmdChatAutoMatchAbort : DataPacket
    {
        public NetCmdChatAutoMatchAbort()
        {
        }

        public override byte GetCommandId()
        {
            return (byte)0x51;
        }

        public override void Exec(INetCmdExec e)
        {
        }

        public override void Deserialize(BinaryReader r)
        {

        }

        protected override void Serialize(BinaryWriter w)
        {

        }

        public override string ToString()
        {
            string str = "NetCmdChatAutoMatchAbort";
            return str;
        }
    }
}
