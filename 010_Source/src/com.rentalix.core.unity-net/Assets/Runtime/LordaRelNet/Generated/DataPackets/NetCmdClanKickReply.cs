/*
 * Reports a kick outcome as command 167. It carries a result byte followed by the user id, five
 * bytes in all, and is dispatched to OnNetCmdClanKickReply.
 */
using System;
using System.Runtime.CompilerServices;
using System.IO;

namespace MinoMex.Server
{
  public class NetCmdClanKickReply : DataPacket
  {
    
    /// <summary>
    /// The result codes are int constants 0 to 2, matched against the byte m_result.
    /// </summary>
    public const int Success = 0;
    
    public const int Failure_NotInClan = 1;
    
    public const int Failure_InvalidRank = 2;
    
    public byte m_result;
    
    public int m_userId;
    
    public NetCmdClanKickReply()
    {
    }

    public override byte GetCommandId() 
    { 
      return 167; 
    }
    
    public override void Exec(INetCmdExec e) 
    {
      e.OnNetCmdClanKickReply(this);
    }
    
    /*----- de-serializer -----*/
    public override void Deserialize(BinaryReader r)
    {
      // The order, result then user id, must match Serialize.
      m_result = r.ReadByte();
      m_userId = r.ReadInt32();
    }
    
    /*----- serializer -----*/
    protected override void Serialize(BinaryWriter w)
    {
      w.Write(m_result);
      w.Write(m_userId);
    }

    public override String ToString()
    {
      String s;
      s = "NetCmdClanKickReply" 
           + ": Result=[" + System.String.Format("{0}", m_result) + "]"
           + ", UserId=[" + System.String.Format("{0}", m_userId) + "]"
      ;

      return s;
    }
    
  }
}
