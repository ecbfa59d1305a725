/*
 * Carries a single UTF-8 message string under command id 3. Exec forwards it to
 * OnNetCmdServerMessage. ToString shows the text between brackets, and a null message prints as
 * empty brackets because string concatenation treats null as empty.
 */
namespace MinoMex.Server
{

	public class NetCmdServerMessage : DataPacket
 {
  public string m_msg;

  public NetCmdServerMessage()
  {
  }

  public override byte GetCommandId()
  {
   return 3;
  }

  public override void Exec(INetCmdExec e)
  {
   e.OnNetCmdServerMessage(this);
  }

  public override void Deserialize(System.IO.BinaryReader r)
  {
   m_msg = ReadUtf8(r);
  }

  protected override void Serialize(System.IO.BinaryWriter w)
  {
   WriteUtf8(w, m_msg);
  }

  public override string ToString()
  {
      string str;
      str = "NetCmdServerMessage";
      str += ": Msg=[";
      str += m_msg ;
      str += "]";
      return str;
  }
 }
}
