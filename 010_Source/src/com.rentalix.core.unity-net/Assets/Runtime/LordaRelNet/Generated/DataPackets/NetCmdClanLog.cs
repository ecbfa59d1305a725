/*
 * Carries a clan log entry as command 188: an Int32 type followed by a property string written
 * through the UTF-8 helper. Exec dispatches nothing.
 */
using System;
using System.Runtime.CompilerServices;
using System.IO;

namespace MinoMex.Server
{
  public class NetCmdClanLog : DataPacket
  {
    
    public int m_type;
    
    public string m_prop;
    
    public NetCmdClanLog()
    {
    }
    
    public override byte GetCommandId() 
    { 
      return 188; 
    }
    
    public override void Exec(INetCmdExec e) 
    {
    }
    
    /*----- de-serializer -----*/
    public override void Deserialize(BinaryReader r)
    {
      // The fixed Int32 comes before the string, so the string's length alone fixes where the
      // payload ends.
      m_type = r.ReadInt32();
      m_prop = ReadUtf8(r);
    }
    
    /*----- serializer -----*/
    protected override void Serialize(BinaryWriter w)
    {
      w.Write(m_type);
      WriteUtf8(w, m_prop);
    }

    public override String ToString()
    {
      String s;
      s = "NetCmdClanLog" 
           + ": Type=[" + System.String.Format("{0}", m_type) + "]"
           + ", Prop=[" + (m_prop) + "]"
      ;

      return s;
    }
    
  }
}
