/*
 * Fixed-size packet of four 4-byte integers (npc, index, type id, delta count), giving 16 bytes of
 * payload in declaration order, under command id 41. Deserialize does no validation, so a negative
 * delta count passes through unchanged. Exec passes nothing to the handler.
 */
namespace MinoMex.Server
{

	public class NetCmdNpcBuySell : DataPacket
 {
  public int m_npc;
  public int m_index;
  public int m_typeId;
  public int m_deltaCount;

  public NetCmdNpcBuySell()
  {
  }

  public override byte GetCommandId()
  {
   return 41;
  }

  public override void Exec(INetCmdExec e)
  {
  }

  public override void Deserialize(System.IO.BinaryReader r)
  {
   m_npc = r.ReadInt32();
   m_index = r.ReadInt32();
   m_typeId = r.ReadInt32();
   m_deltaCount = r.ReadInt32();
  }

  protected override void Serialize(System.IO.BinaryWriter w)
  {
   w.Write(m_npc);
   w.Write(m_index);
   w.Write(m_typeId);
   w.Write(m_deltaCount);
  }

  public override string ToString()
  {
      string str;
      str = "NetCmdNpcBuySell";
      str += ": Npc=[";
      str += string.Format("{0}", m_npc);
      str += "]";
      str += ", Index=[";
      str += string.Format("{0}", m_index);
      str += "]";
      str += ", TypeId=[";
      str += string.Format("{0}", m_typeId);
      str += "]";
      str += ", DeltaCount=[";
      str += string.Format("{0}", m_deltaCount);
      str += "]";
      return str;
  }
 }
}
