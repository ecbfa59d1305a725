/*
 * Request with command id 10 holding a type id, a one-byte duration, an offset and a count. The
 * wire layout is 4 + 1 + 4 + 4 = 13 bytes in that order. The duration must stay one byte in both
 * Serialize and Deserialize, or every later field shifts. Exec passes nothing to the handler.
 */
namespace MinoMex.Server
{

	public class NetCmdStatRankings : DataPacket
 {
  public int m_typeId;
  public byte m_duration;
  public int m_offset;
  public int m_count;

  public NetCmdStatRankings()
  {
  }

  public override byte GetCommandId()
  {
   return 10;
  }

  public override void Exec(INetCmdExec e)
  {
  }

  public override void Deserialize(System.IO.BinaryReader r)
  {
   m_typeId = r.ReadInt32();
   m_duration = r.ReadByte();
   m_offset = r.ReadInt32();
   m_count = r.ReadInt32();
  }

  protected override void Serialize(System.IO.BinaryWriter w)
  {
   w.Write(m_typeId);
   w.Write(m_duration);
   w.Write(m_offset);
   w.Write(m_count);
  }

  public override string ToString()
  {
      string str;
      str = "NetCmdStatRankings";
      str += ": TypeId=[";
      str += string.Format("{0}", m_typeId);
      str += "]";
      str += ", Duration=[";
      str += string.Format("{0}", m_duration);
      str += "]";
      str += ", Offset=[";
      str += string.Format("{0}", m_offset);
      str += "]";
      str += ", Count=[";
      str += string.Format("{0}", m_count);
      str += "]";
      return str;
  }
 }
}
