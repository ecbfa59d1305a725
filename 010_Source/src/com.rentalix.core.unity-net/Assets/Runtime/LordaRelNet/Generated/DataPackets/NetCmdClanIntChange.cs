/*
 * Carries an integer change for a clan property as command 180, next to the 181 reply. The payload
 * is two property keys, a delta, and m_min and m_max. All five are little-endian Int32 values,
 * making a fixed 20-byte payload. Exec dispatches nothing.
 */
using System;
using System.Runtime.CompilerServices;
using System.IO;

namespace MinoMex.Server
{
  public class NetCmdClanIntChange : DataPacket
  {
    
    public int m_propKey;
    
    public int m_propKey2;
    
    public int m_delta;
    
    public int m_min;
    
    public int m_max;
    
    public NetCmdClanIntChange()
    {
    }

    public override byte GetCommandId() 
    { 
      return 180; 
    }
    
    public override void Exec(INetCmdExec e) 
    {
    }
    
    /*----- de-serializer -----*/
    public override void Deserialize(BinaryReader r)
    {
      // Reading follows the write order: key, key2, delta, min, max. This class only carries m_min
      // and m_max and never compares them with m_delta.
      m_propKey = r.ReadInt32();
      m_propKey2 = r.ReadInt32();
      m_delta = r.ReadInt32();
      m_min = r.ReadInt32();
      m_max = r.ReadInt32();
    }
    
    /*----- serializer -----*/
    protected override void Serialize(BinaryWriter w)
    {
      w.Write(m_propKey);
      w.Write(m_propKey2);
      w.Write(m_delta);
      w.Write(m_min);
      w.Write(m_max);
    }

    public override String ToString()
    {
      String s;
      s = "NetCmdClanIntChange" 
           + ": PropKey=[" + System.String.Format("{0}", m_propKey) + "]"
           + ", PropKey2=[" + System.String.Format("{0}", m_propKey2) + "]"
           + ", Delta=[" + System.String.Format("{0}", m_delta) + "]"
           + ", Min=[" + System.String.Format("{0}", m_min) + "]"
           + ", Max=[" + System.String.Format("{0}", m_max) + "]"
      ;

      return s;
    }
    
  }
}
