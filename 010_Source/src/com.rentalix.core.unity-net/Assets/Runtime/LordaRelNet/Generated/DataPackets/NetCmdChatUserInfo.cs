/*
 * Describes one user in a chat room as command 72. Deserialize fills the public fields from a
 * BinaryReader in exactly the order Serialize writes them. Exec hands the packet to the handler's
 * OnNetCmdChatUserInfo, and ToString renders every field for logging. The fixed-width fields use
 * the little-endian layout of BinaryReader and BinaryWriter, while the string and the byte array
 * go through the shared ReadUtf8, WriteUtf8, ReadBlob and WriteBlob helpers.
 */
using System;
using System.Runtime.CompilerServices;
using System.IO;

namespace MinoMex.Server
{
  public class NetCmdChatUserInfo : DataPacket
  {
    
    public const int Class_User = 0;
    
    public const int Class_Admin = 1;
    
    public const int Class_SuperAdmin = 2;
    
    public const int Flag_AutoMatched = 1;
    
    /// <summary>
    /// 30000 is below the 32767 ceiling of the short m_slot, so it fits there without overflow.
    /// </summary>
    public const int Slot_AutoMatched = 30000;
    
    public int m_roomId;
    
    public int m_userId;
    
    public short m_slot;
    
    public byte m_team;
    
    public string m_username;
    
    public byte[] m_options;
    
    public byte m_class;
    
    public byte m_flags;
    
    public NetCmdChatUserInfo()
    {
    }

    public override byte GetCommandId() 
    { 
      return 72; 
    }
    
    public override void Exec(INetCmdExec e) 
    {
      e.OnNetCmdChatUserInfo(this);
    }
    
    /*----- de-serializer -----*/
    public override void Deserialize(BinaryReader r)
    {
      // Read order must mirror Serialize: int32, int32, int16, byte, string, blob, byte, byte.
      // Swapping any two of them misaligns every later field.
      m_roomId = r.ReadInt32();
      m_userId = r.ReadInt32();
      m_slot = r.ReadInt16();
      m_team = r.ReadByte();
      m_username = ReadUtf8(r);
      m_options = ReadBlob(r);
      m_class = r.ReadByte();
      m_flags = r.ReadByte();
    }
    
    /*----- serializer -----*/
    protected override void Serialize(BinaryWriter w)
    {
      w.Write(m_roomId);
      w.Write(m_userId);
      w.Write(m_slot);
      w.Write(m_team);
      WriteUtf8(w, m_username);
      WriteBlob(w, m_options);
      w.Write(m_class);
      w.Write(m_flags);
    }

    public override String ToString()
    {
      String s;
      // A null m_options prints as 0 bytes instead of throwing, and a null m_username concatenates
      // as an empty string.
      s = "NetCmdChatUserInfo" 
           + ": RoomId=[" + System.String.Format("{0}", m_roomId) + "]"
           + ", UserId=[" + System.String.Format("{0}", m_userId) + "]"
           + ", Slot=[" + System.String.Format("{0}", m_slot) + "]"
           + ", Team=[" + System.String.Format("{0}", m_team) + "]"
           + ", Username=[" + (m_username) + "]"
           + ", Options=[" + System.String.Format("{0} bytes", m_options != null ? m_options.Length : 0) + "]"
           + ", Class=[" + System.String.Format("{0}", m_class) + "]"
           + ", Flags=[" + System.String.Format("{0}", m_flags) + "]"
      ;

      return s;
    }
    
  }
}
