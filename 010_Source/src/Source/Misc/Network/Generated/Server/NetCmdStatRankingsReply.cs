/*
 * Reply with command id 11. It starts with a type id, a one-byte duration and an offset as fixed
 * fields, followed by three arrays, each with its own length in front: values, user ids and
 * usernames. Exec forwards it to OnNetCmdStatRankingsReply. The three lengths are read
 * independently, and nothing in this class checks that they match.
 */
namespace MinoMex.Server
{

	public class NetCmdStatRankingsReply : DataPacket
 {
  public int m_typeId;
  public byte m_duration;
  public int m_offset;
  public int[] m_value;
  public int[] m_userId;
  public string[] m_username;

  public NetCmdStatRankingsReply()
  {
  }

  public override byte GetCommandId()
  {
   return 11;
  }

  public override void Exec(INetCmdExec e)
  {
   e.OnNetCmdStatRankingsReply(this);
  }

  public override void Deserialize(System.IO.BinaryReader r)
  {
   m_typeId = r.ReadInt32();
   m_duration = r.ReadByte();
   m_offset = r.ReadInt32();
   // Each count is a variable-length integer. A negative count throws InvalidDataException before
   // any element is read, and 0 gives an empty array.
   var valueCount = ReadVarInt(r);
   if (valueCount < 0)
   {
    throw new System.IO.InvalidDataException();
   }
   System.Collections.Generic.List<int> value = new System.Collections.Generic.List<int>();
   for (var i = 0; i < valueCount; ++i)
   {
    value.Add(r.ReadInt32());
   }
   m_value = value.ToArray();
   var userIdCount = ReadVarInt(r);
   if (userIdCount < 0)
   {
    throw new System.IO.InvalidDataException();
   }
   System.Collections.Generic.List<int> userId = new System.Collections.Generic.List<int>();
   for (var i = 0; i < userIdCount; ++i)
   {
    userId.Add(r.ReadInt32());
   }
   m_userId = userId.ToArray();
   var usernameCount = ReadVarInt(r);
   if (usernameCount < 0)
   {
    throw new System.IO.InvalidDataException();
   }
   System.Collections.Generic.List<string> username = new System.Collections.Generic.List<string>();
   for (var i = 0; i < usernameCount; ++i)
   {
    // Usernames are decoded one at a time with ReadUtf8, so unlike the integer arrays, their size
    // in bytes depends on each string.
    username.Add(ReadUtf8(r));
   }
   m_username = username.ToArray();
  }

  protected override void Serialize(System.IO.BinaryWriter w)
  {
   w.Write(m_typeId);
   w.Write(m_duration);
   w.Write(m_offset);
   // Null arrays are written with count 0. For example, values [50, 40], user ids [3, 8] and names
   // [a, b] write count 2 with two integers, count 2 with two integers, then count 2 with two
   // strings.
   WriteVarInt(w, m_value != null ? m_value.Length : 0);
   if (m_value != null)
   {
    for (int i = 0; i < m_value.Length; ++i)
    {
     w.Write(m_value[i]);
    }
   }
   WriteVarInt(w, m_userId != null ? m_userId.Length : 0);
   if (m_userId != null)
   {
    for (int i = 0; i < m_userId.Length; ++i)
    {
     w.Write(m_userId[i]);
    }
   }
   WriteVarInt(w, m_username != null ? m_username.Length : 0);
   if (m_username != null)
   {
    for (int i = 0; i < m_username.Length; ++i)
    {
     WriteUtf8(w, m_username[i]);
    }
   }
  }

  public override string ToString()
  {
      string str;
      str = "NetCmdStatRankingsReply";
      str += ": TypeId=[";
      str += string.Format("{0}", m_typeId);
      str += "]";
      str += ", Duration=[";
      str += string.Format("{0}", m_duration);
      str += "]";
      str += ", Offset=[";
      str += string.Format("{0}", m_offset);
      str += "]";
      str += ", Value=[";
      // Each array prints as index:value pairs, for example Value=[0:50,1:40]. A null array prints
      // as empty brackets.
      for (int i = 0; i < (m_value != null ? m_value.Length : 0); ++i)
      {
          if (i != 0)
          {
              str += ",";
          }
          str += string.Format("{0}:", i);
          str += string.Format("{0}", m_value[i]);
      }
      str += "]";
      str += ", UserId=[";
      for (int i = 0; i < (m_userId != null ? m_userId.Length : 0); ++i)
      {
          if (i != 0)
          {
              str += ",";
          }
          str += string.Format("{0}:", i);
          str += string.Format("{0}", m_userId[i]);
      }
      str += "]";
      str += ", Username=[";
      for (int i = 0; i < (m_username != null ? m_username.Length : 0); ++i)
      {
          if (i != 0)
          {
              str += ",";
          }
          str += string.Format("{0}:", i);
          str += m_username[i] ;
      }
      str += "]";
      return str;
  }
 }
}
