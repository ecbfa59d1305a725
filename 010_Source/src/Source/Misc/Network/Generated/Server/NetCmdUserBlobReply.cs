/*
 * Reply with command id 29 carrying a user id and a blob key, followed by the blob data. Exec
 * forwards it to OnNetCmdUserBlobReply. The two fixed-size integers come first and the
 * variable-length blob comes last, and Deserialize reads them in that same order. ToString logs
 * only the data's length.
 */
namespace MinoMex.Server
{

	public class NetCmdUserBlobReply : DataPacket
 {
  public int m_userId;
  public int m_blobKey;
  public byte[] m_data;

  public NetCmdUserBlobReply()
  {
  }

  public override byte GetCommandId()
  {
   return 29;
  }

  public override void Exec(INetCmdExec e)
  {
   e.OnNetCmdUserBlobReply(this);
  }

  public override void Deserialize(System.IO.BinaryReader r)
  {
   m_userId = r.ReadInt32();
   m_blobKey = r.ReadInt32();
   m_data = ReadBlob(r);
  }

  protected override void Serialize(System.IO.BinaryWriter w)
  {
   w.Write(m_userId);
   w.Write(m_blobKey);
   WriteBlob(w, m_data);
  }

  public override string ToString()
  {
      string str;
      str = "NetCmdUserBlobReply";
      str += ": UserId=[";
      str += string.Format("{0}", m_userId);
      str += "]";
      str += ", BlobKey=[";
      str += string.Format("{0}", m_blobKey);
      str += "]";
      str += ", Data=[";
      str += string.Format("{0} bytes", m_data != null ? m_data.Length : 0);
      str += "]";
      return str;
  }
 }
}
