/*
 * Answers a lock request as command 175. It carries a user id and two keys, three Int32 values
 * that make a 12-byte payload, and is forwarded to OnNetCmdClanLockReply.
 */
using System;
using System.Runtime.CompilerServices;
using System.IO;

namespace MinoMex.Server
{
  public class NetCmdClanLockReply : DataPacket
  {
    
    public int m_userId;
    
    public int m_key;
    
    public int m_key2;
    
    public NetCmdClanLockReply()
    {
    }

    public override byte GetCommandId() 
    { 
      return 175; 
    }
    
    public override void Exec(INetCmdExec e) 
    {
      e.OnNetCmdClanLockReply(this);
    }
    
    /*----- de-serializer -----*/
    public override void Deserialize(BinaryReader r)
    {
      // Unlike the request, the reply has no mode byte and starts with m_userId. Its keys
      // therefore sit at offsets 4 and 8 instead of 1 and 5.
      m_userId = r.ReadInt32();
      m_key = r.ReadInt32();
      m_key2 = r.ReadInt32();
    }
    
    /*----- serializer -----*/
    protected override void Serialize(BinaryWriter w)
    {
      w.Write(m_userId);
      w.Write(m_key);
      w.Write(m_key2);
    }

    public override String ToString()
    {
      String s;
      s = "NetCmdClanLockReply" 
           + ": UserId=[" + System.String.Format("{0}", m_userId) + "]"
           + ", Key=[" + System.String.Format("{0}", m_key) + "]"
           + ", Key2=[" + System.String.Format("{0}", m_key2) + "]"
      ;

      return s;
    }
    
  }
}
