/*
 * Reply with command id 7 carrying one 4-byte time value; Exec forwards it to
 * OnNetCmdServerTimeReply. When NetCmdServerTime.ExecLocal builds it, the value is whole seconds
 * since the Unix epoch.
 */
namespace MinoMex.Server
{

	public class NetCmdServerTimeReply : DataPacket
 {
  public int m_serverTime;

  public NetCmdServerTimeReply()
  {
  }

  public override byte GetCommandId()
  {
   return 7;
  }

  public override void Exec(INetCmdExec e)
  {
   e.OnNetCmdServerTimeReply(this);
  }

  public override void Deserialize(System.IO.BinaryReader r)
  {
   m_serverTime = r.ReadInt32();
  }

  protected override void Serialize(System.IO.BinaryWriter w)
  {
   w.Write(m_serverTime);
  }

  public override string ToString()
  {
      string str;
      str = "NetCmdServerTimeReply";
      str += ": ServerTime=[";
      str += string.Format("{0}", m_serverTime);
      str += "]";
      return str;
  }
 }
}
