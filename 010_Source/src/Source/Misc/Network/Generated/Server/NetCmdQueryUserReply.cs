/*
 * Reply with command id 21 describing one user: id, name, status byte, last-online value, a money
 * list, level, clan id and clan rank. Exec forwards it to OnNetCmdQueryUserReply. The money list
 * has a length in front of it, while every other field has a fixed size or its own string
 * encoding. Serialize and Deserialize must therefore keep exactly the same field order, or every
 * field after a mismatch is misread.
 */
namespace MinoMex.Server
{

	public class NetCmdQueryUserReply : DataPacket
 {
  /// <summary>
  /// Named values declared as ints, while m_status itself is a single byte. No value 2 is declared,
  /// and Deserialize accepts any byte.
  /// </summary>
  public const int UnknownUser = 0;
  public const int Offline = 1;
  public const int Online = 3;
  public int m_userId;
  public string m_username;
  public byte m_status;
  public int m_lastOnline;
  public int[] m_money;
  public int m_level;
  public int m_clanId;
  public int m_clanRank;

  public NetCmdQueryUserReply()
  {
  }

  public override byte GetCommandId()
  {
   return 21;
  }

  public override void Exec(INetCmdExec e)
  {
   e.OnNetCmdQueryUserReply(this);
  }

  public override void Deserialize(System.IO.BinaryReader r)
  {
   m_userId = r.ReadInt32();
   m_username = ReadUtf8(r);
   m_status = r.ReadByte();
   m_lastOnline = r.ReadInt32();
   // A negative count throws InvalidDataException before any element is read. A count of 0 gives
   // an empty array rather than null.
   var moneyCount = ReadVarInt(r);
   if (moneyCount < 0)
   {
    throw new System.IO.InvalidDataException();
   }
   System.Collections.Generic.List<int> money = new System.Collections.Generic.List<int>();
   for (var i = 0; i < moneyCount; ++i)
   {
    money.Add(r.ReadInt32());
   }
   m_money = money.ToArray();
   m_level = r.ReadInt32();
   m_clanId = r.ReadInt32();
   m_clanRank = r.ReadInt32();
  }

  protected override void Serialize(System.IO.BinaryWriter w)
  {
   w.Write(m_userId);
   WriteUtf8(w, m_username);
   w.Write(m_status);
   w.Write(m_lastOnline);
   // Null money is sent as count 0. For example, [100, 5] writes count 2 followed by two 4-byte
   // integers.
   WriteVarInt(w, m_money != null ? m_money.Length : 0);
   if (m_money != null)
   {
    for (int i = 0; i < m_money.Length; ++i)
    {
     w.Write(m_money[i]);
    }
   }
   w.Write(m_level);
   w.Write(m_clanId);
   w.Write(m_clanRank);
  }

  public override string ToString()
  {
      string str;
      str = "NetCmdQueryUserReply";
      str += ": UserId=[";
      str += string.Format("{0}", m_userId);
      str += "]";
      str += ", Username=[";
      str += m_username ;
      str += "]";
      str += ", Status=[";
      str += string.Format("{0}", m_status);
      str += "]";
      str += ", LastOnline=[";
      str += string.Format("{0}", m_lastOnline);
      str += "]";
      str += ", Money=[";
      // Money prints as index:value pairs, for example Money=[0:100,1:5].
      for (int i = 0; i < (m_money != null ? m_money.Length : 0); ++i)
      {
          if (i != 0)
          {
              str += ",";
          }
          str += string.Format("{0}:", i);
          str += string.Format("{0}", m_money[i]);
      }
      str += "]";
      str += ", Level=[";
      str += string.Format("{0}", m_level);
      str += "]";
      str += ", ClanId=[";
      str += string.Format("{0}", m_clanId);
      str += "]";
      str += ", ClanRank=[";
      str += string.Format("{0}", m_clanRank);
      str += "]";
      return str;
  }
 }
}
