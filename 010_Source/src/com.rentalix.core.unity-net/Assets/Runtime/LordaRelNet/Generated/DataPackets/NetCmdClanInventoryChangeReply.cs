/*
 * Reports an inventory change result as command 173, the id after the 172 request. It carries a
 * result byte, then the same index, type id, count, property and m_randomId layout as the 171
 * inventory packet. The packet is forwarded to OnNetCmdClanInventoryChangeReply.
 */
using System;
using System.Runtime.CompilerServices;
using System.IO;

namespace MinoMex.Server
{
  public class NetCmdClanInventoryChangeReply : DataPacket
  {
    
    public byte m_result;
    
    public int m_index;
    
    public int m_typeId;
    
    public int m_count;
    
    public string m_prop;
    
    public int m_randomId;

    public NetCmdClanInventoryChangeReply()
    {
    }

    public override byte GetCommandId() 
    { 
      return 173; 
    }
    
    public override void Exec(INetCmdExec e) 
    {
      e.OnNetCmdClanInventoryChangeReply(this);
    }
    
    /*----- de-serializer -----*/
    public override void Deserialize(BinaryReader r)
    {
      // The leading result byte shifts every later field by one byte compared with the 171 packet,
      // so the two cannot be read with the same field offsets.
      m_result = r.ReadByte();
      m_index = r.ReadInt32();
      m_typeId = r.ReadInt32();
      m_count = r.ReadInt32();
      m_prop = ReadUtf8(r);
      m_randomId = r.ReadInt32();
    }
    
    /*----- serializer -----*/
    protected override void Serialize(BinaryWriter w)
    {
      w.Write(m_result);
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
      s = "NetCmdClanInventoryChangeReply" 
           + ": Result=[" + System.String.Format("{0}", m_result) + "]"
           + ", Index=[" + System.String.Format("{0}", m_index) + "]"
           + ", TypeId=[" + System.String.Format("{0}", m_typeId) + "]"
           + ", Count=[" + System.String.Format("{0}", m_count) + "]"
           + ", Prop=[" + (m_prop) + "]"
           + ", RandomId=[" + System.String.Format("{0}", m_randomId) + "]"
      ;

      return s;
    }
    
  }
}
