/*
 * Describes one clan inventory slot as command 171. It carries an index, a type id, a count, a
 * property string and m_randomId, and is dispatched to OnNetCmdClanInventory.
 */
using System;
using System.Runtime.CompilerServices;
using System.IO;

namespace MinoMex.Server
{
  public class NetCmdClanInventory : DataPacket
  {
    
    public int m_index;
    
    public int m_typeId;
    
    public int m_count;
    
    public string m_prop;
    
    public int m_randomId;

    public NetCmdClanInventory()
    {
    }

    public override byte GetCommandId() 
    { 
      return 171; 
    }
    
    public override void Exec(INetCmdExec e) 
    {
      e.OnNetCmdClanInventory(this);
    }
    
    /*----- de-serializer -----*/
    public override void Deserialize(BinaryReader r)
    {
      m_index = r.ReadInt32();
      m_typeId = r.ReadInt32();
      m_count = r.ReadInt32();
      // m_prop has a variable length and comes before m_randomId, so the final Int32 can only be
      // read once the string helper has consumed the string's bytes.
      m_prop = ReadUtf8(r);
      m_randomId = r.ReadInt32();
    }
    
    /*----- serializer -----*/
    protected override void Serialize(BinaryWriter w)
    {
      w.Write(m_index);
      w.Write(m_typeId);
      w.Write(m_count);
      WriteUtf8(w, m_prop);
      w.Write(m_randomId);
    }

    public override String ToString()
    {
      String s;
      // Fields print in wire order, and a null m_prop shows as an empty Prop=[].
      s = "NetCmdClanInventory" 
           + ": Index=[" + System.String.Format("{0}", m_index) + "]"
           + ", TypeId=[" + System.String.Format("{0}", m_typeId) + "]"
           + ", Count=[" + System.String.Format("{0}", m_count) + "]"
           + ", Prop=[" + (m_prop) + "]"
           + ", RandomId=[" + System.String.Format("{0}", m_randomId) + "]"
      ;

      return s;
    }
    
  }
}
