/*
 * Fixed-size packet of four 4-byte integers (shop list, index, type id, delta count) under command
 * id 40. Its layout matches NetCmdNpcBuySell's, except that a shop list id takes the first slot.
 * Values are read and written as they are with no range check, so a negative delta count passes
 * through. Exec passes nothing to the handler.
 */
namespace MinoMex.Server
{

	public class NetCmdShopListBuySell : DataPacket
 {
  public int m_shopList;
  public int m_index;
  public int m_typeId;
  public int m_deltaCount;

  public NetCmdShopListBuySell()
  {
  }

  public override byte GetCommandId()
  {
   return 40;
  }

  public override void Exec(INetCmdExec e)
  {
  }

  public override void Deserialize(System.IO.BinaryReader r)
  {
   m_shopList = r.ReadInt32();
   m_index = r.ReadInt32();
   m_typeId = r.ReadInt32();
   m_deltaCount = r.ReadInt32();
  }

  protected override void Serialize(System.IO.BinaryWriter w)
  {
   w.Write(m_shopList);
   w.Write(m_index);
   w.Write(m_typeId);
   w.Write(m_deltaCount);
  }

  public override string ToString()
  {
      string str;
      str = "NetCmdShopListBuySell";
      str += ": ShopList=[";
      str += string.Format("{0}", m_shopList);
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
