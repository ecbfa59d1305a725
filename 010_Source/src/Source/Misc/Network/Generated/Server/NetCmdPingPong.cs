/*
 * Empty packet with command id 13 and no payload. Exec does nothing, but ExecLocal answers it when
 * processing is local.
 */
namespace MinoMex.Server
{

	public class NetCmdPingPong : DataPacket
 {

  public NetCmdPingPong()
  {
  }

  public override byte GetCommandId()
  {
   return 13;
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
      str = "NetCmdPingPong";
      return str;
  }
  
  public override void ExecLocal(NetCmdProcessorLocal _NetCmdProcessor)
  {
	  // The reply is queued here, not dispatched; NetCmdProcessorLocal.Update hands it to the
	  // handler on its next pass.
	  NetCmdPingPongReply netCmdPingPongReply = new NetCmdPingPongReply();
	  _NetCmdProcessor.AddReply(netCmdPingPongReply);
  }
 }
}
