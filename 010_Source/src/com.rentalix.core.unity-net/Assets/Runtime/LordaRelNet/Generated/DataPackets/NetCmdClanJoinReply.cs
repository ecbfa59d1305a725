/*
 * Returns a clan join outcome as command 165. It carries a result byte, the clan id and the user
 * id, nine bytes in that order, and is handed to OnNetCmdClanJoinReply.
 */
using System;
using System.Runtime.CompilerServices;
using System.IO;

namespace MinoMex.Server
{
  public class NetCmdClanJoinReply : DataPacket
  {
    
    /// <summary>
    /// The five result codes, 0 to 4, are int constants compared against the byte m_result, which
    /// holds all of them without loss.
    /// </summary>
    public const int Success = 0;
    
    public const int Failure_AlreadyInClan = 1;
    
    public const int Failure_InvalidRank = 2;
    
    public const int Failure_ClanFull = 3;
    
    public const int Failure_UnknownUser = 4;
    
    public byte m_result;
    
    public int m_clanId;
    
    public int m_userId;
    
    public NetCmdClanJoinReply()
    {
    }

    public override byte GetCommandId() 
    { 
      return 165; 
    }
    
    public override void Exec(INetCmdExec e) 
    {
      e.OnNetCmdClanJoinReply(this);
    }
    
    /*----- de-serializer -----*/
    public override void Deserialize(BinaryReader r)
    {
      // The result comes first, then the clan id, then the user id. Serialize writes the same
      // sequence.
      m_result = r.ReadByte();
      m_clanId = r.ReadInt32();
      m_userId = r.ReadInt32();
    }
    
    /*----- serializer -----*/
    protected override void Serialize(BinaryWriter w)
    {
      w.Write(m_result);
      w.Write(m_clanId);
      w.Write(m_userId);
    }

    public override String ToString()
    {
      String s;
      s = "NetCmdClanJoinReply" 
           + ": Result=[" + System.String.Format("{0}", m_result) + "]"
           + ", ClanId=[" + System.String.Format("{0}", m_clanId) + "]"
           + ", UserId=[" + System.String.Format("{0}", m_userId) + "]"
      ;

      return s;
    }
    
  }
}
