/*
 * Carries a blob key and a data blob under command id 30. Unlike NetCmdUserBlob, it has no user id
 * field. The key is written as 4 bytes before the blob, and Exec passes nothing to the handler.
 */
namespace MinoMex.Server
{

	public class NetCmdUserBlobSet : DataPacket
 {
  public int m_blobKey;
  public byte[] m_data;

  public NetCmdUserBlobSet()
  {
  }

  public override byte GetCommandId()
  {
   return 30;
  }

  public override void Exec(INetCmdExec e)
  {
  }

  public override void Deserialize(System.IO.BinaryReader r)
  {
   m_blobKey = r.ReadInt32();
   m_data = ReadBlob(r);
  }

  protected override void Serialize(System.IO.BinaryWriter w)
  {
   w.Write(m_blobKey);
   WriteBlob(w, m_data);
  }

  public override string ToString()
  {
      string str;
      str = "NetCmdUserBlobSet";
      str += ": BlobKey=[";
      str += string.Format("{0}", m_blobKey);
      str += "]";
      str += ", Data=[";
      str += string.Format("{0} bytes", m_data != null ? m_data.Length : 0);
      str += "]";
      return str;
  }
 }
}
