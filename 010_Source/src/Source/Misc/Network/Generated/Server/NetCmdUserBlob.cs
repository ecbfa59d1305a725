/*
 * Request with command id 28 naming a user id and a blob key as two 4-byte integers, written in
 * that order. Exec passes nothing to the handler, and ToString prints both values.
 */
namespace MinoMex.Server
{

	public class NetCmdUserBlob : DataPacket
 {
  public int m_userId;
  public int m_blobKey;

  public NetCmdUserBlob()
  {
  }

  public override byte GetCommandId()
  {
   return 28;
  }

  public override void Exec(INetCmdExec e)
  {
  }

  public override void Deserialize(System.IO.BinaryReader r)
  {
   m_userId = r.ReadInt32();
   m_blobKey = r.ReadInt32();
  }

  protected override void Serialize(System.IO.BinaryWriter w)
  {
   w.Write(m_userId);
   w.Write(m_blobKey);
  }

  public override string ToString()
  {
      string str;
      str = "NetCmdUserBlob";
      str += ": UserId=[";
      str += string.Format("{0}", m_userId);
      str += "]";
      str += ", BlobKey=[";
      str += string.Format("{0}", m_blobKey);
      str += "]";
      return str;
  }
 }
}
