/*
 * Reply that pairs a mail id with a raw byte body, under command id 147. Exec forwards it to
 * INetCmdExec.OnNetCmdMailTextReply. On the wire the id string comes first, then the blob.
 */
namespace MinoMex.Server
{

	public class NetCmdMailTextReply : DataPacket
 {
  public string m_mailId;
  public byte[] m_body;

  public NetCmdMailTextReply()
  {
  }

  public override byte GetCommandId()
  {
   return 147;
  }

  public override void Exec(INetCmdExec e)
  {
   e.OnNetCmdMailTextReply(this);
  }

  public override void Deserialize(System.IO.BinaryReader r)
  {
   m_mailId = ReadUtf8(r);
   m_body = ReadBlob(r);
  }

  protected override void Serialize(System.IO.BinaryWriter w)
  {
   WriteUtf8(w, m_mailId);
   WriteBlob(w, m_body);
  }

  public override string ToString()
  {
      string str;
      str = "NetCmdMailTextReply";
      str += ": MailId=[";
      str += m_mailId ;
      str += "]";
      str += ", Body=[";
      // Only the body's length is logged, never its bytes; a null body shows as 0 bytes.
      str += string.Format("{0} bytes", m_body != null ? m_body.Length : 0);
      str += "]";
      return str;
  }
 }
}
