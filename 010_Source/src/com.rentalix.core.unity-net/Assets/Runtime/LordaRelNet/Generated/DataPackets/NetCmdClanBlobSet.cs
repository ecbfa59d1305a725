/*
 * Sends blob bytes under a blob key as command 186. The fields go in the order m_randomId, then
 * the key, then the blob. Exec dispatches nothing.
 */
using System;
using System.Runtime.CompilerServices;
using System.IO;

namespace MinoMex.Server
{
  public class NetCmdClanBlobSet : DataPacket
  {
    
    public int m_randomId;
    
    public int m_blobKey;
    
    public byte[] m_data;
    
    public NetCmdClanBlobSet()
    {
    }

    public override byte GetCommandId() 
    { 
      return 186; 
    }
    
    public override void Exec(INetCmdExec e) 
    {
    }
    
    /*----- de-serializer -----*/
    public override void Deserialize(BinaryReader r)
    {
      m_randomId = r.ReadInt32();
      m_blobKey = r.ReadInt32();
      // The blob is the last field, so it is read after the two fixed ints, and its encoded length
      // decides where the payload ends.
      m_data = ReadBlob(r);
    }
    
    /*----- serializer -----*/
    protected override void Serialize(BinaryWriter w)
    {
      w.Write(m_randomId);
      w.Write(m_blobKey);
      WriteBlob(w, m_data);
    }

    public override String ToString()
    {
      String s;
      // ToString reports only the blob size, never its contents.
      s = "NetCmdClanBlobSet" 
           + ": RandomId=[" + System.String.Format("{0}", m_randomId) + "]"
           + ", BlobKey=[" + System.String.Format("{0}", m_blobKey) + "]"
           + ", Data=[" + System.String.Format("{0} bytes", m_data != null ? m_data.Length : 0) + "]"
      ;

      return s;
    }
    
  }
}
