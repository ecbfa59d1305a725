/*
 * Asks for clan log entries as command 189, the id before the 190 reply. It carries a starting id
 * string and an Int32 count, and Exec dispatches nothing.
 */
using System;
using System.Runtime.CompilerServices;
using System.IO;

namespace MinoMex.Server
{
  public class NetCmdClanLogQuery : DataPacket
  {
    
    public string m_fromId;
    
    public int m_count;
    
    public NetCmdClanLogQuery()
    {
    }

    public override byte GetCommandId() 
    { 
      return 189; 
    }
    
    public override void Exec(INetCmdExec e) 
    {
    }
    
    /*----- de-serializer -----*/
    public override void Deserialize(BinaryReader r)
    {
      // m_fromId is a string rather than an int, so it is read through the UTF-8 helper before the
      // count.
      m_fromId = ReadUtf8(r);
      m_count = r.ReadInt32();
    }
    
    /*----- serializer -----*/
    protected override void Serialize(BinaryWriter w)
    {
      WriteUtf8(w, m_fromId);
      w.Write(m_count);
    }

    public override String ToString()
    {
      String s;
      s = "NetCmdClanLogQuery" 
           + ": FromId=[" + (m_fromId) + "]"
           + ", Count=[" + System.String.Format("{0}", m_count) + "]"
      ;

      return s;
    }
    
  }
}
