/*
 * Asks for one clan property as command 176, the id before the 177 reply. It carries a clan id and
 * two property keys, three Int32 values making a 12-byte payload. Exec dispatches nothing.
 */
using System;
using System.Runtime.CompilerServices;
using System.IO;

namespace MinoMex.Server
{
  public class NetCmdClanProp : DataPacket
  {
    
    public int m_clanId;
    
    public int m_propKey;
    
    public int m_propKey2;
    
    public NetCmdClanProp()
    {
    }

    public override byte GetCommandId() 
    { 
      return 176; 
    }
    
    public override void Exec(INetCmdExec e) 
    {
    }
    
    /*----- de-serializer -----*/
    public override void Deserialize(BinaryReader r)
    {
      // The read order, clan id then key then key2, must stay identical to Serialize.
      m_clanId = r.ReadInt32();
      m_propKey = r.ReadInt32();
      m_propKey2 = r.ReadInt32();
    }
    
    /*----- serializer -----*/
    protected override void Serialize(BinaryWriter w)
    {
      w.Write(m_clanId);
      w.Write(m_propKey);
      w.Write(m_propKey2);
    }

    public override String ToString()
    {
      String s;
      s = "NetCmdClanProp" 
           + ": ClanId=[" + System.String.Format("{0}", m_clanId) + "]"
           + ", PropKey=[" + System.String.Format("{0}", m_propKey) + "]"
           + ", PropKey2=[" + System.String.Format("{0}", m_propKey2) + "]"
      ;

      return s;
    }
    
  }
}
