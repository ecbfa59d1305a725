/*
 * Carries a one-byte type and a 4-byte amount, 5 bytes in that order, under command id 27. Exec
 * forwards it to OnNetCmdUserMoney, and ToString prints both values.
 */
namespace MinoMex.Server
{
 public class NetCmdUserMoney : DataPacket
 {
  public byte m_type;
  public int m_amount;

  public NetCmdUserMoney()
  {
  }

  public override byte GetCommandId()
  {
   return 27;
  }

  public override void Exec(INetCmdExec e)
  {
   e.OnNetCmdUserMoney(this);
  }

  public override void Deserialize(System.IO.BinaryReader r)
  {
   m_type = r.ReadByte();
   m_amount = r.ReadInt32();
  }

  protected override void Serialize(System.IO.BinaryWriter w)
  {
   w.Write(m_type);
   w.Write(m_amount);
  }

  public override string ToString()
  {
      string str;
      str = "NetCmdUserMoney";
      str += ": Type=[";
      str += string.Format("{0}", m_type);
      str += "]";
      str += ", Amount=[";
      str += string.Format("{0}", m_amount);
      str += "]";
      return str;
  }
 }
}
