/*
 * Carries a clan id and a blob key as command 184. Its fixed 8-byte payload is two little-endian
 * Int32 values, read and written in the same order. Exec is empty, so receiving this packet
 * triggers no handler.
 */
using System;
using System.Runtime.CompilerServices;
using System.IO;

namespace MinoMex.Server
{
  public class NetCmdClanBlob : DataPacket
  {
    
    public int m_clanId;
    
    public int m_blobKey;
    
    public NetCmdClanBlob()
    {
    }

    public override byte GetCommandId() 
    { 
      return 184; 
    }
    
    public override void Exec(INetCmdExec e) 
    {
    }
    
    /*----- de-serializer -----*/
    public override void Deserialize(BinaryReader r)
    {
      m_clanId = r.ReadInt32();
      m_blobKey = r.ReadInt32();
    }
    
    /*----- serializer -----*/
    protected override void Serialize(BinaryWriter w)
    {
      w.Write(m_clanId);
      w.Write(m_blobKey);
    }

    public override String ToString()
    {
      String s;
      s = "NetCmdClanBlob" 
           + ": ClanId=[" + System.String.Format("{0}", m_clanId) + "]"
           + ", BlobKey=[" + System.String.Format("{0}", m_blobKey) + "]"
      ;

      return s;
    }
    
  }
}
