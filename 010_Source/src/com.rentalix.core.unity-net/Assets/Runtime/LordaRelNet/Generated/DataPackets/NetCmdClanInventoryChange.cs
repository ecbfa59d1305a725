/*
 * Requests a change to one clan inventory slot as command 172, the id before the 173 reply. It
 * carries m_randomId, the slot index, and the new type, count and property. Exec dispatches
 * nothing.
 */
using System;
using System.Runtime.CompilerServices;
using System.IO;

namespace MinoMex.Server
{
  public class NetCmdClanInventoryChange : DataPacket
  {
    
    public int m_randomId;
    
    public int m_index;
    
    public int m_newTypeId;
    
    public int m_newCount;
    
    public string m_newProp;
    
    public NetCmdClanInventoryChange()
    {
    }

    public override byte GetCommandId() 
    { 
      return 172; 
    }
    
    public override void Exec(INetCmdExec e) 
    {
    }
    
    /*----- de-serializer -----*/
    public override void Deserialize(BinaryReader r)
    {
      // Unlike the 171 inventory packet, m_randomId comes first here, so the two layouts are not
      // interchangeable.
      m_randomId = r.ReadInt32();
      m_index = r.ReadInt32();
      m_newTypeId = r.ReadInt32();
      m_newCount = r.ReadInt32();
      // The property string is last, so its length alone decides where the payload ends.
      m_newProp = ReadUtf8(r);
    }
    
    /*----- serializer -----*/
    protected override void Serialize(BinaryWriter w)
    {
      w.Write(m_randomId);
      w.Write(m_index);
      w.Write(m_newTypeId);
      w.Write(m_newCount);
      WriteUtf8(w, m_newProp);
    }

    public override String ToString()
    {
      String s;
      s = "NetCmdClanInventoryChange" 
           + ": RandomId=[" + System.String.Format("{0}", m_randomId) + "]"
           + ", Index=[" + System.String.Format("{0}", m_index) + "]"
           + ", NewTypeId=[" + System.String.Format("{0}", m_newTypeId) + "]"
           + ", NewCount=[" + System.String.Format("{0}", m_newCount) + "]"
           + ", NewProp=[" + (m_newProp) + "]"
      ;

      return s;
    }
    
  }
}
