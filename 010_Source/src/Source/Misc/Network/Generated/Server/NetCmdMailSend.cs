/*
 * Holds a mail: an id, a list of receiver ids, a reply-to id, two timeouts, a type, and header and
 * body byte blobs. Serialize writes the fields in declaration order. Deserialize reads them back
 * in exactly that order, so a new field must go at the same position in both methods. The packet
 * is tagged with command id 145, and Exec passes nothing to the handler.
 */
namespace MinoMex.Server
{

	public class NetCmdMailSend : DataPacket
 {
  public string m_mailId;
  public int[] m_receiverId;
  public string m_replyForId;
  public int m_timeout;
  public int m_timeoutReply;
  public int m_type;
  public byte[] m_header;
  public byte[] m_body;

  public NetCmdMailSend()
  {
  }

  public override byte GetCommandId()
  {
   return 145;
  }

  public override void Exec(INetCmdExec e)
  {
  }

  public override void Deserialize(System.IO.BinaryReader r)
  {
   m_mailId = ReadUtf8(r);
   // The receiver list has a variable-length count in front of it. A negative count is rejected
   // before any element is read, and a count of 0 gives an empty array.
   var receiverIdCount = ReadVarInt(r);
   if (receiverIdCount < 0)
   {
    throw new System.IO.InvalidDataException();
   }
   System.Collections.Generic.List<int> receiverId = new System.Collections.Generic.List<int>();
   for (var i = 0; i < receiverIdCount; ++i)
   {
    receiverId.Add(r.ReadInt32());
   }
   m_receiverId = receiverId.ToArray();
   m_replyForId = ReadUtf8(r);
   m_timeout = r.ReadInt32();
   m_timeoutReply = r.ReadInt32();
   m_type = r.ReadInt32();
   m_header = ReadBlob(r);
   m_body = ReadBlob(r);
  }

  protected override void Serialize(System.IO.BinaryWriter w)
  {
   WriteUtf8(w, m_mailId);
   // A null array is sent as count 0, so after Deserialize it comes back as an empty array, not
   // null. For receivers [7, 9], the stream gets count 2 followed by two 4-byte integers.
   WriteVarInt(w, m_receiverId != null ? m_receiverId.Length : 0);
   if (m_receiverId != null)
   {
    for (int i = 0; i < m_receiverId.Length; ++i)
    {
     w.Write(m_receiverId[i]);
    }
   }
   WriteUtf8(w, m_replyForId);
   w.Write(m_timeout);
   w.Write(m_timeoutReply);
   w.Write(m_type);
   WriteBlob(w, m_header);
   WriteBlob(w, m_body);
  }

  public override string ToString()
  {
      string str;
      str = "NetCmdMailSend";
      str += ": MailId=[";
      str += m_mailId ;
      str += "]";
      str += ", ReceiverId=[";
      // Each receiver prints as index:value, so [7, 9] gives ReceiverId=[0:7,1:9]. A null array
      // prints as empty brackets.
      for (int i = 0; i < (m_receiverId != null ? m_receiverId.Length : 0); ++i)
      {
          if (i != 0)
          {
              str += ",";
          }
          str += string.Format("{0}:", i);
          str += string.Format("{0}", m_receiverId[i]);
      }
      str += "]";
      str += ", ReplyForId=[";
      str += m_replyForId ;
      str += "]";
      str += ", Timeout=[";
      str += string.Format("{0}", m_timeout);
      str += "]";
      str += ", TimeoutReply=[";
      str += string.Format("{0}", m_timeoutReply);
      str += "]";
      str += ", Type=[";
      str += string.Format("{0}", m_type);
      str += "]";
      str += ", Header=[";
      str += string.Format("{0} bytes", m_header != null ? m_header.Length : 0);
      str += "]";
      str += ", Body=[";
      str += string.Format("{0} bytes", m_body != null ? m_body.Length : 0);
      str += "]";
      return str;
  }
 }
}
