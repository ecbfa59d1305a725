/*
 * Carries a clan blob as command 185, the id after the 184 request. It holds the clan id, the blob
 * key, the blob bytes and an m_randomId, and Exec forwards the packet to OnNetCmdClanBlobReply.
 */
using System;
using System.Runtime.CompilerServices;
using System.IO;

namespace MinoMex.Server
{
  public class NetCmdClanBlobReply : DataPacket
  {
    
    public int m_clanId;
    
    public int m_blobKey;
    
    public byte[] m_data;
    
    public int m_randomId;

    public NetCmdClanBlobReply()
    {
    }

    public override byte GetCommandId() 
    { 
      return 185; 
    }
    
    public override void Exec(INetCmdExec e) 
    {
      e.OnNetCmdClanBlobReply(this);
    }
    
    /*----- de-serializer -----*/
    public override void Deserialize(BinaryReader r)
    {
      m_clanId = r.ReadInt32();
      m_blobKey = r.ReadInt32();
      // The blob's length is encoded by the ReadBlob helper, so m_randomId sits at a variable
      // offset and can only be read after the whole blob has been consumed.
      m_data = ReadBlob(r);
      m_randomId = r.ReadInt32();
    }
    
    /*----- serializer -----*/
    protected override void Serialize(BinaryWriter w)
    {
      w.Write(m_clanId);
      w.Write(m_blobKey);
      WriteBlob(w, m_data);
      w.Write(m_randomId);
    }

    public override String ToString()
    {
      String s;
      // Data is logged only as a byte count, and that count is 0 when m_data is null.
      s = "NetCmdClanBlobReply" 
           + ": ClanId=[" + System.String.Format("{0}", m_clanId) + "]"
           + ", BlobKey=[" + System.String.Format("{0}", m_blobKey) + "]"
           + ", Data=[" + System.String.Format("{0} bytes", m_data != null ? m_data.Length : 0) + "]"
           + ", RandomId=[" + System.String.Format("{0}", m_randomId) + "]"
      ;

      return s;
    }
    
  }
}
