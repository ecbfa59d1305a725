/*
 * Checks the network formats without running the game. The first test writes a plugin packet,
 * encrypts its body with a cipher set up from a login command, and reads it back through a second
 * processor holding the same key and IV. The second test builds a plugin message payload by hand
 * and has the message factory turn it into a typed reply.
 */
using System.IO;
using MinoMex.Server;
using Xunit;

namespace CannonCracker.Tests
{
    public class NetworkTests
    {
        [Fact]
        public void PluginPacketIsEncryptedAndReadBack()
        {
            NetCmdLogin login = new NetCmdLogin();
            for (int i = 0; i < 16; i++)
            {
                // Both processors are built from the same login command, so the receiver's cipher
                // can undo the sender's.
                login.m_Key[i] = (byte)(i * 7 + 1);
                login.m_IV[i] = (byte)(i * 3 + 5);
            }
            NetCmdProcessorRemote sender = new NetCmdProcessorRemote(login);
            NetCmdProcessorRemote receiver = new NetCmdProcessorRemote(login);
            NetCmdPlugin packet = new NetCmdPlugin();
            packet.m_routing = 1;
            packet.m_plugin = 101;
            // A 300-byte body makes the written length at least 128, which takes the 3-byte offset
            // below.
            packet.m_data = new byte[300];
            for (int i = 0; i < packet.m_data.Length; i++)
            {
                packet.m_data[i] = (byte)i;
            }

            MemoryStream plain = new MemoryStream();
            int length = packet.Write(plain);
            // The body starts 3 bytes in when the length is 128 or more and 2 bytes in otherwise.
            // Only the length bytes after that offset are encrypted, in place, and the bytes
            // before them stay as written.
            int offset = length >= 128 ? 3 : 2;
            byte[] wire = plain.ToArray();
            sender.EncryptCipher.ProcessBytes(wire, offset, length, wire, offset);

            // The first byte stays unencrypted and selects the command the deserializer builds;
            // the result must cast to NetCmdPlugin.
            NetCmdPlugin read = (NetCmdPlugin)NetCmdDeserializer.Deserialize(wire[0], wire, offset, length, false, receiver);

            Assert.Equal(1, read.m_routing);
            Assert.Equal(101, read.m_plugin);
            Assert.Equal(packet.m_data, read.m_data);
        }

        [Fact]
        public void PluginMessageIsCreatedByItsFactoryFromBigEndianPayload()
        {
            // Only the balancing data check reply is registered, so that is the one type the
            // factory can create.
            CPluginMessageFactory factory = new CPluginMessageFactory(f => f.Register(new CCCBalancingDataCheckReply()));
            MemoryStream payload = new MemoryStream();
            // Plugin id and message type come first as single bytes. Then CUtils writes the count
            // 2 and, for each file, its name and its up-to-date flag.
            payload.WriteByte((byte)CConnectionPlugin.PluginIds.ExchangeShapeTeaser);
            payload.WriteByte(unchecked((byte)CCCMessageTypes.C2STransport_ExchangeShapeTeaser_RE_FileCheck));
            CUtils.WriteToStream(payload, 2);
            CUtils.WriteToStream(payload, "texts.xml");
            CUtils.WriteToStream(payload, true);
            CUtils.WriteToStream(payload, "fields.xml");
            CUtils.WriteToStream(payload, false);
            payload.Write(new byte[] { 13, 14, 10, 13 }, 0, 4);

            CCCBalancingDataCheckReply reply = (CCCBalancingDataCheckReply)CPluginMessage.Create(payload.ToArray(), factory);

            Assert.Equal(2, reply.m_Files.Length);
            Assert.Equal("texts.xml", reply.m_Files[0].Filename);
            Assert.True(reply.m_Files[0].UpToDate);
            Assert.Equal("fields.xml", reply.m_Files[1].Filename);
            Assert.False(reply.m_Files[1].UpToDate);
        }
    }
}
