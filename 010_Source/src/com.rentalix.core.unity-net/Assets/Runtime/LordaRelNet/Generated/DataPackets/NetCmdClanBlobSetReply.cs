/*
 * Answers a blob set as command 187, the id after 186. It carries the blob key and a one-byte
 * m_result and is dispatched to OnNetCmdClanBlobSetReply.
 */
using System;
using System.Runtime.CompilerServices;
using System.IO;

namespace MinoMex.Server
{
  public class NetCmdClanBlobSetReply : DataPacket
  {
    
    public int m_blobKey;
    
    public byte m_result;

    public NetCmdClanBlobSetReply()
    {
    }

    public override byte GetCommandId() 
    { 
      return 187; 
    }
    
    public override void Exec(INetCmdExec e) 
    {
      e.OnNetCmdClanBlobSetReply(this);
    }
    
    /*----- de-serializer -----*/
    public override void Deserialize(BinaryReader r)
    {
      // The payload is 5 bytes: a little-endian Int32 key followed by the result byte. Serialize
      // uses the same order.
      m_blobKey = r.ReadInt32();
      m_result = r.ReadByte();
    }
    
    /*----- serializer -----*/
    protected override void Serialize(BinaryWriter w)
    {
      w.Write(m_blobKey);
      w.Write(m_result);
    }

    public override String ToString()
    {
      String s;
      s = "NetCmdClanBlobSetReply" 
           + ": BlobKey=[" + System.String.Format("{0}", m_blobKey) + "]"
           + ", Result=[" + System.String.Format("{0}", m_result) + "]"
      ;

      return s;
    }
    
  }
}
