/*
 * Empty packet with command id 5. It has no fields, Serialize and Deserialize touch no bytes, and
 * Exec does nothing.
 */
namespace MinoMex.Server
{

	public class NetCmdPing : DataPacket
 {

  public NetCmdPing()
  {
  }

  public override byte GetCommandId()
  {
   return 5;
  }

  public override void Exec(INetCmdExec e)
  {
  }

  public override void Deserialize(System.IO.BinaryReader r)
  {
  }

  protected override void Serialize(System.IO.BinaryWriter w)
  {
  }

  public override string ToString()
  {
      string str;
      str = "NetCmdPing";
      return str;
  }
 }
}
