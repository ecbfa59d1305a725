/*
 * Reports the outcome of a clan create as command 161. It carries a result byte and a clan id and
 * is forwarded to OnNetCmdClanCreateReply.
 */
using System;
using System.Runtime.CompilerServices;
using System.IO;

namespace MinoMex.Server
{
  public class NetCmdClanCreateReply : DataPacket
  {
    
    /// <summary>
    /// The result codes are int constants while m_result is a byte, so a comparison widens the
    /// byte. All four values, 0 to 3, fit in it.
    /// </summary>
    public const int Success = 0;
    
    public const int Failure_AlreadyInClan = 1;
    
    public const int Failure_ClanExists = 2;
    
    public const int Failure_Other = 3;
    
    public byte m_result;
    
    public int m_clanId;
    
    public NetCmdClanCreateReply()
    {
    }

    public override byte GetCommandId() 
    { 
      return 161; 
    }
    
    public override void Exec(INetCmdExec e) 
    {
      e.OnNetCmdClanCreateReply(this);
    }
    
    /*----- de-serializer -----*/
    public override void Deserialize(BinaryReader r)
    {
      // The result is read before the clan id, giving a 5-byte payload.
      m_result = r.ReadByte();
      m_clanId = r.ReadInt32();
    }
    
    /*----- serializer -----*/
    protected override void Serialize(BinaryWriter w)
    {
      w.Write(m_result);
      w.Write(m_clanId);
    }

    public override String ToString()
    {
      String s;
      s = "NetCmdClanCreateReply" 
           + ": Result=[" + System.String.Format("{0}", m_result) + "]"
           + ", ClanId=[" + System.String.Format("{0}", m_clanId) + "]"
      ;

      return s;
    }
    
  }
}
