/*
 * Carries only a mail id as a UTF-8 string, under command id 146. Exec passes nothing to the
 * handler, and ToString shows the id between brackets.
 */
namespace MinoMex.Server
{

	public class NetCmdMailText : DataPacket
 {
  public string m_mailId;

  public NetCmdMailText()
  {
  }

  public override byte GetCommandId()
  {
   return 146;
  }

  public override void Exec(INetCmdExec e)
  {
  }

  public override void Deserialize(System.IO.BinaryReader r)
  {
   m_mailId = ReadUtf8(r);
  }

  protected override void Serialize(System.IO.BinaryWriter w)
  {
   WriteUtf8(w, m_mailId);
  }

  public override string ToString()
  {
      string str;
      str = "NetCmdMailText";
      str += ": MailId=[";
      str += m_mailId ;
      str += "]";
      return str;
  }
 }
}
