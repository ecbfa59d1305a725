/*
 * Request with command id 20 carrying a username string and a user id integer, in that order on
 * the wire. Exec passes nothing to the handler, and ToString prints both values between brackets.
 */
namespace MinoMex.Server
{

	public class NetCmdQueryUser : DataPacket
 {
  public string m_username;
  public int m_userId;

  public NetCmdQueryUser()
  {
  }

  public override byte GetCommandId()
  {
   return 20;
  }

  public override void Exec(INetCmdExec e)
  {
  }

  public override void Deserialize(System.IO.BinaryReader r)
  {
   m_username = ReadUtf8(r);
   m_userId = r.ReadInt32();
  }

  protected override void Serialize(System.IO.BinaryWriter w)
  {
   WriteUtf8(w, m_username);
   w.Write(m_userId);
  }

  public override string ToString()
  {
      string str;
      str = "NetCmdQueryUser";
      str += ": Username=[";
      str += m_username ;
      str += "]";
      str += ", UserId=[";
      str += string.Format("{0}", m_userId);
      str += "]";
      return str;
  }
 }
}
