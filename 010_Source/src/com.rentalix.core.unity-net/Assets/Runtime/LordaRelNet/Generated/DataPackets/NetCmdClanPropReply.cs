/*
 * Returns a clan property as command 177. It carries the clan id and both keys laid out as in the
 * 176 request, then the value as a string, and Exec forwards it to OnNetCmdClanPropReply.
 */
using System;
using System.Runtime.CompilerServices;
using System.IO;

namespace MinoMex.Server
{
  public class NetCmdClanPropReply : DataPacket
  {
    
    public int m_clanId;
    
    public int m_propKey;
    
    public int m_propKey2;
    
    public string m_propVal;
    
    public NetCmdClanPropReply()
    {
    }

    public override byte GetCommandId() 
    { 
      return 177; 
    }
    
    public override void Exec(INetCmdExec e) 
    {
      e.OnNetCmdClanPropReply(this);
    }
    
    /*----- de-serializer -----*/
    public override void Deserialize(BinaryReader r)
    {
      m_clanId = r.ReadInt32();
      m_propKey = r.ReadInt32();
      m_propKey2 = r.ReadInt32();
      // The value starts at byte offset 12, after the three fixed ints, and its encoded length
      // ends the payload.
      m_propVal = ReadUtf8(r);
    }
    
    /*----- serializer -----*/
    protected override void Serialize(BinaryWriter w)
    {
      w.Write(m_clanId);
      w.Write(m_propKey);
      w.Write(m_propKey2);
      WriteUtf8(w, m_propVal);
    }

    public override String ToString()
    {
      String s;
      // A null m_propVal prints as empty brackets.
      s = "NetCmdClanPropReply" 
           + ": ClanId=[" + System.String.Format("{0}", m_clanId) + "]"
           + ", PropKey=[" + System.String.Format("{0}", m_propKey) + "]"
           + ", PropKey2=[" + System.String.Format("{0}", m_propKey2) + "]"
           + ", PropVal=[" + (m_propVal) + "]"
      ;

      return s;
    }
    
  }
}
