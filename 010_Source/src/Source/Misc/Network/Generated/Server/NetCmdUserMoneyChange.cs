/*
 * Carries a one-byte type, a signed 4-byte delta and a UTF-8 log string, in that order on the
 * wire, under command id 26. Exec passes nothing to the handler. Because the delta is an int, a
 * negative value round-trips unchanged through Serialize and Deserialize.
 */
namespace MinoMex.Server
{

	public class NetCmdUserMoneyChange : DataPacket
 {
  public byte m_type;
  public int m_delta;
  public string m_log;

  public NetCmdUserMoneyChange()
  {
  }

  public override byte GetCommandId()
  {
   return 26;
  }

  public override void Exec(INetCmdExec e)
  {
  }

  public override void Deserialize(System.IO.BinaryReader r)
  {
   m_type = r.ReadByte();
   m_delta = r.ReadInt32();
   m_log = ReadUtf8(r);
  }

  protected override void Serialize(System.IO.BinaryWriter w)
  {
   w.Write(m_type);
   w.Write(m_delta);
   WriteUtf8(w, m_log);
  }

  public override string ToString()
  {
      string str;
      str = "NetCmdUserMoneyChange";
      str += ": Type=[";
      str += string.Format("{0}", m_type);
      str += "]";
      str += ", Delta=[";
      str += string.Format("{0}", m_delta);
      str += "]";
      str += ", Log=[";
      str += m_log ;
      str += "]";
      return str;
  }
 }
}
