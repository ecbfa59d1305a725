/*
 * Answers a money change as command 183. A single result byte is its entire payload, and the
 * packet is passed to OnNetCmdClanMoneyChangeReply. This class defines no named result codes, so
 * m_result is carried only as a raw number.
 */
using System;
using System.Runtime.CompilerServices;
using System.IO;

namespace MinoMex.Server
{
  public class NetCmdClanMoneyChangeReply : DataPacket
  {
    
    public byte m_result;
    
    public NetCmdClanMoneyChangeReply()
    {
    }

    public override byte GetCommandId() 
    { 
      return 183; 
    }
    
    public override void Exec(INetCmdExec e) 
    {
      e.OnNetCmdClanMoneyChangeReply(this);
    }
    
    /*----- de-serializer -----*/
    public override void Deserialize(BinaryReader r)
    {
      m_result = r.ReadByte();
    }
    
    /*----- serializer -----*/
    protected override void Serialize(BinaryWriter w)
    {
      w.Write(m_result);
    }

    public override String ToString()
    {
      String s;
      s = "NetCmdClanMoneyChangeReply" 
           + ": Result=[" + System.String.Format("{0}", m_result) + "]"
      ;

      return s;
    }
    
  }
}
