/*
 * Answers an integer property change as command 181. It repeats both keys and the delta and
 * carries the property value as a string. Exec sends the packet to OnNetCmdClanIntChangeReply.
 */
using System;
using System.Runtime.CompilerServices;
using System.IO;

namespace MinoMex.Server
{
  public class NetCmdClanIntChangeReply : DataPacket
  {
    
    public int m_propKey;
    
    public int m_propKey2;
    
    public string m_propVal;
    
    public int m_delta;

    public NetCmdClanIntChangeReply()
    {
    }

    public override byte GetCommandId() 
    { 
      return 181; 
    }
    
    public override void Exec(INetCmdExec e) 
    {
      e.OnNetCmdClanIntChangeReply(this);
    }
    
    /*----- de-serializer -----*/
    public override void Deserialize(BinaryReader r)
    {
      m_propKey = r.ReadInt32();
      m_propKey2 = r.ReadInt32();
      // The string sits between fixed ints, so the position of m_delta depends on the encoded
      // length of m_propVal. Reading must keep this exact order.
      m_propVal = ReadUtf8(r);
      m_delta = r.ReadInt32();
    }
    
    /*----- serializer -----*/
    protected override void Serialize(BinaryWriter w)
    {
      w.Write(m_propKey);
      w.Write(m_propKey2);
      WriteUtf8(w, m_propVal);
      w.Write(m_delta);
    }

    public override String ToString()
    {
      String s;
      // PropVal is printed as it is, and shows empty when null.
      s = "NetCmdClanIntChangeReply" 
           + ": PropKey=[" + System.String.Format("{0}", m_propKey) + "]"
           + ", PropKey2=[" + System.String.Format("{0}", m_propKey2) + "]"
           + ", PropVal=[" + (m_propVal) + "]"
           + ", Delta=[" + System.String.Format("{0}", m_delta) + "]"
      ;

      return s;
    }
    
  }
}
