/*
 * Carries a mode byte, a user id and two key integers, 13 bytes in that order, under command id
 * 32. Exec passes nothing to the handler.
 */
namespace MinoMex.Server
{

	public class NetCmdUserLock : DataPacket
 {
  /// <summary>
  /// Named modes 0, 1 and 2, declared as ints. m_mode is a single byte, and Deserialize accepts any
  /// byte value, not only these three.
  /// </summary>
  public const int Test = 0;
  public const int Acquire = 1;
  public const int Release = 2;
  public byte m_mode;
  public int m_userId;
  public int m_key;
  public int m_key2;

  public NetCmdUserLock()
  {
  }

  public override byte GetCommandId()
  {
   return 32;
  }

  public override void Exec(INetCmdExec e)
  {
  }

  public override void Deserialize(System.IO.BinaryReader r)
  {
   m_mode = r.ReadByte();
   m_userId = r.ReadInt32();
   m_key = r.ReadInt32();
   m_key2 = r.ReadInt32();
  }

  protected override void Serialize(System.IO.BinaryWriter w)
  {
   w.Write(m_mode);
   w.Write(m_userId);
   w.Write(m_key);
   w.Write(m_key2);
  }

  public override string ToString()
  {
      string str;
      str = "NetCmdUserLock";
      str += ": Mode=[";
      str += string.Format("{0}", m_mode);
      str += "]";
      str += ", UserId=[";
      str += string.Format("{0}", m_userId);
      str += "]";
      str += ", Key=[";
      str += string.Format("{0}", m_key);
      str += "]";
      str += ", Key2=[";
      str += string.Format("{0}", m_key2);
      str += "]";
      return str;
  }
 }
}
