/*
 * Packet with command id 0x52 and no payload fields. Its only behavior is Exec, which hands the
 * instance to OnNetCmdChatAutoMatchAbortReply on the supplied INetCmdExec. On the wire it is the
 * two bytes 0x52 and 0.
 */
using System.IO;

namespace MinoMex.Server
{
    public class NetCmdChatAutoMatchAbortReply : DataPacket
    {

        public NetCmdChatAutoMatchAbortReply()
        {
        }

        public override byte GetCommandId()
        {
            return (byte)0x52;
        }

        public override void Exec(INetCmdExec e)
        {
            e.OnNetCmdChatAutoMatchAbortReply(this);
        }

        public override void Deserialize(BinaryReader r)
        {
        }

        protected override void Serialize(BinaryWriter w)
        {
        }

        public override string ToString()
        {
            string str = "NetCmdChatAutoMatchAbortReply";
            return str;
        }
    }
}
