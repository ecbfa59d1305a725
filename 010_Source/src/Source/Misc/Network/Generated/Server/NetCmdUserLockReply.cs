/*
 * Reply with command id 33 carrying a user id, two keys and an owner id as four 4-byte integers,
 * 16 bytes in that order. Exec forwards it to OnNetCmdUserLockReply, and ToString prints all four.
 * Its first three fields share names with NetCmdUserLock's, but it has no mode byte.
 */
namespace MinoMex.Server
{

	public class NetCmdUserLockReply : DataPacket
 {
  public int m_userId;
  public int m_key;
  public int m_key2;
  public int m_ownerId;

  public NetCmdUserLockReply()
  {
  }

  public override byte GetCommandId()
  {
   return 33;
  }

  public override void Exec(INetCmdExec e)
  {
   e.OnNetCmdUserLockReply(this);
  }

  public override void Deserialize(System.IO.BinaryReader r)
  {
   m_userId = r.ReadInt32();
   m_key = r.ReadInt32();
   m_key2 = r.ReadInt32();
   m_ownerId = r.ReadInt32();
  }

  protected override void Serialize(System.IO.BinaryWriter w)
  {
   w.Write(m_userId);
   w.Write(m_key);
   w.Write(m_key2);
   w.Write(m_ownerId);
  }

  public override string ToString()
  {
      string str;
      str = "NetCmdUserLockReply";
      str += ": UserId=[";
      str += string.Format("{0}", m_userId);
      str += "]";
      str += ", Key=[";
      str += string.Format("{0}", m_key);
      str += "]";
      str += ", Key2=[";
      str += string.Format("{0}", m_key2);
      str += "]";
      str += ", OwnerId=[";
      str += string.Format("{0}", m_ownerId);
      str += "]";
      return str;
  }
 }
}
