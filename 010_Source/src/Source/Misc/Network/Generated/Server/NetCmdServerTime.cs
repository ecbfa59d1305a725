/*
 * Empty request with command id 6; Exec does nothing. When processing is local, ExecLocal answers
 * with a reply holding the current time as whole seconds since the Unix epoch.
 */
using System;
namespace MinoMex.Server
{

	public class NetCmdServerTime : DataPacket
 {

  public NetCmdServerTime()
  {
  }

  public override byte GetCommandId()
  {
   return 6;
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
      str = "NetCmdServerTime";
      return str;
  }
  
  public override void ExecLocal(NetCmdProcessorLocal _NetCmdProcessor)
  {
	  NetCmdServerTimeReply netCmdServerTimeReply = new NetCmdServerTimeReply();
	  DateTime epochStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
	  // Ticks count 100-nanosecond units, so dividing by 10,000,000 gives seconds. Both tick
	  // values are divided before subtracting, so a moment 90.7 seconds after the epoch yields 90.
	  netCmdServerTimeReply.m_serverTime = (int)(DateTime.UtcNow.Ticks / 10000000L - epochStart.Ticks / 10000000L);
	  _NetCmdProcessor.AddReply(netCmdServerTimeReply);
  }
 }
}
