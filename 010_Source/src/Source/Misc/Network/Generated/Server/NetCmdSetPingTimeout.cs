/*
 * Carries one timeout integer, read and written as 4 bytes, under command id 12. Exec and
 * ExecLocal both do nothing, so local processing queues no reply for this packet.
 */
namespace MinoMex.Server
{

	public class NetCmdSetPingTimeout : DataPacket
 {
  public int m_timeout;

  public NetCmdSetPingTimeout()
  {
  }

  public override byte GetCommandId()
  {
   return 12;
  }

  public override void Exec(INetCmdExec e)
  {
  }

  public override void Deserialize(System.IO.BinaryReader r)
  {
   m_timeout = r.ReadInt32();
  }

  protected override void Serialize(System.IO.BinaryWriter w)
  {
   w.Write(m_timeout);
  }

  public override string ToString()
  {
      string str;
      str = "NetCmdSetPingTimeout";
      str += ": Timeout=[";
      str += string.Format("{0}", m_timeout);
      str += "]";
      return str;
  }
  
  public override void ExecLocal(NetCmdProcessorLocal _NetCmdProcessor)
  {
  }
 }
}
