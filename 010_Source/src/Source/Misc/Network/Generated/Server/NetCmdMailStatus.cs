/*
 * Carries a mail id, a status integer and a timeout. On the wire they appear as a UTF-8 string
 * followed by two 4-byte integers, and Deserialize must read them in that same order. The command
 * id is 148, and Exec passes nothing to the handler.
 */
namespace MinoMex.Server
{

	public class NetCmdMailStatus : DataPacket
 {
  public string m_mailId;
  public int m_status;
  public int m_timeout;

  public NetCmdMailStatus()
  {
  }

  public override byte GetCommandId()
  {
   return 148;
  }

  public override void Exec(INetCmdExec e)
  {
  }

  public override void Deserialize(System.IO.BinaryReader r)
  {
   m_mailId = ReadUtf8(r);
   // Status and timeout are read as they are, with no range check.
   m_status = r.ReadInt32();
   m_timeout = r.ReadInt32();
  }

  protected override void Serialize(System.IO.BinaryWriter w)
  {
   WriteUtf8(w, m_mailId);
   w.Write(m_status);
   w.Write(m_timeout);
  }

  public override string ToString()
  {
      string str;
      str = "NetCmdMailStatus";
      str += ": MailId=[";
      str += m_mailId ;
      str += "]";
      str += ", Status=[";
      str += string.Format("{0}", m_status);
      str += "]";
      str += ", Timeout=[";
      str += string.Format("{0}", m_timeout);
      str += "]";
      return str;
  }
 }
}
