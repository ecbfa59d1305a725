/*
 * Reply with command id 14 carrying one integer; Exec forwards it to OnNetCmdPingPongReply.
 */
namespace MinoMex.Server
{

	public class NetCmdPingPongReply : DataPacket
 {
  private static System.Action<bool> s_OnPingOfDeath;

  public int m_unused;

  /// <summary>
  /// The handler is static, so one handler is shared by every instance. Assigning null turns off
  /// the check in Deserialize.
  /// </summary>
  public static System.Action<bool> OnPingOfDeath { get { return s_OnPingOfDeath; } set { s_OnPingOfDeath = value; } }

  public NetCmdPingPongReply()
  {
  }

  public override byte GetCommandId()
  {
   return 14;
  }

  public override void Exec(INetCmdExec e)
  {
   e.OnNetCmdPingPongReply(this);
  }

  public override void Deserialize(System.IO.BinaryReader r)
  {
   m_unused = r.ReadInt32();

   // Despite the field's name, this value is checked. The handler fires during deserialization,
   // before Exec runs, and only when the value read is exactly int.MaxValue.
   if ((m_unused == int.MaxValue) && (s_OnPingOfDeath != null))
    s_OnPingOfDeath.Invoke(true);

  }

  protected override void Serialize(System.IO.BinaryWriter w)
  {
   w.Write(m_unused);
  }

  public override string ToString()
  {
      string str;
      str = "NetCmdPingPongReply";
      str += ": Unused=[";
      str += string.Format("{0}", m_unused);
      str += "]";
      return str;
  }
 }
}
