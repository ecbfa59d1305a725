/*
 * Reply with command id 9 carrying a single data blob. Exec forwards it to OnNetCmdPluginReply.
 * ToString reports only the blob's length, with null shown as 0 bytes.
 */
namespace MinoMex.Server
{

	public class NetCmdPluginReply : DataPacket
 {
  public byte[] m_data;

  public NetCmdPluginReply()
  {
  }

  public override byte GetCommandId()
  {
   return 9;
  }

  public override void Exec(INetCmdExec e)
  {
   e.OnNetCmdPluginReply(this);
  }

  public override void Deserialize(System.IO.BinaryReader r)
  {
   m_data = ReadBlob(r);
  }

  protected override void Serialize(System.IO.BinaryWriter w)
  {
   WriteBlob(w, m_data);
  }

  public override string ToString()
  {
      string str;
      str = "NetCmdPluginReply";
      str += ": Data=[";
      str += string.Format("{0} bytes", m_data != null ? m_data.Length : 0);
      str += "]";
      return str;
  }
 }
}
