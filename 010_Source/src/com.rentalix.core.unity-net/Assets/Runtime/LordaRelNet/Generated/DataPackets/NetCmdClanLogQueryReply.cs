/*
 * Returns clan log entries as command 190 in four parallel arrays: ids and properties as strings,
 * types and users as Int32. Each array travels as its own count, written with the variable-length
 * int helper, followed by its elements. The arrays are read one after another in the order id,
 * type, user, prop. Exec hands the packet to OnNetCmdClanLogQueryReply, and ToString lists every
 * element with its index.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.IO;

namespace MinoMex.Server
{
  public class NetCmdClanLogQueryReply : DataPacket
  {
    
    public string[] m_id;
    
    public int[] m_type;
    
    public int[] m_user;
    
    public string[] m_prop;

    public NetCmdClanLogQueryReply()
    {
    }

    public override byte GetCommandId() 
    { 
      return 190; 
    }
    
    public override void Exec(INetCmdExec e) 
    {
      e.OnNetCmdClanLogQueryReply(this);
    }
    
    /*----- de-serializer -----*/
    public override void Deserialize(BinaryReader r)
    {
      // The four counts are read independently. Entry i of one array lines up with entry i of
      // another only if the sender wrote equal counts.
      int idCount = ReadVarInt(r);
      List<string> ids = new List<string>();
      for (int i = 0; i < idCount; i++)
      {
        ids.Add(ReadUtf8(r));
      }
      // A count of 0 gives an empty array rather than null, so an array that Serialize wrote as
      // null comes back with zero length.
      m_id = ids.ToArray();
      int typeCount = ReadVarInt(r);
      List<int> types = new List<int>();
      for (int i = 0; i < typeCount; i++)
      {
        types.Add(r.ReadInt32());
      }
      m_type = types.ToArray();
      int userCount = ReadVarInt(r);
      List<int> users = new List<int>();
      for (int i = 0; i < userCount; i++)
      {
        users.Add(r.ReadInt32());
      }
      m_user = users.ToArray();
      int propCount = ReadVarInt(r);
      List<string> props = new List<string>();
      for (int i = 0; i < propCount; i++)
      {
        props.Add(ReadUtf8(r));
      }
      m_prop = props.ToArray();
    }
    
    /*----- serializer -----*/
    protected override void Serialize(BinaryWriter w)
    {
      // A null array is written as count 0 with no elements. For example, m_type = {5, 7} writes
      // count 2 and then eight bytes of Int32 data.
      WriteVarInt(w, m_id != null ? m_id.Length : 0);
      if (m_id != null) 
      {
        for (int i = 0; i < m_id.Length; i++)
        {
          WriteUtf8(w, m_id[i]);
        }
      }
      WriteVarInt(w, m_type != null ? m_type.Length : 0);
      if (m_type != null) 
      {
        for (int i = 0; i < m_type.Length; i++)
        {
          w.Write(m_type[i]);
        }
      }
      WriteVarInt(w, m_user != null ? m_user.Length : 0);
      if (m_user != null) 
      {
        for (int i = 0; i < m_user.Length; i++)
        {
          w.Write(m_user[i]);
        }
      }
      WriteVarInt(w, m_prop != null ? m_prop.Length : 0);
      if (m_prop != null) 
      {
        for (int i = 0; i < m_prop.Length; i++)
        {
          WriteUtf8(w, m_prop[i]);
        }
      }
    }

    public override String ToString()
    {
      String s;
      s = "NetCmdClanLogQueryReply" 
           + ": Id=[";
        // Elements print as index:value separated by commas, so m_type = {5, 7} renders as
        // Type=[0:5,1:7]. A null array prints empty brackets.
        for (int i = 0; i < (m_id != null ? m_id.Length : 0); i++)
        {
          if (i != 0)
            s += ",";
          s += System.String.Format("{0}:", i);
          s += (m_id[i]);
        }
      s += "]"
           + ", Type=[";
        for (int i = 0; i < (m_type != null ? m_type.Length : 0); i++)
        {
          if (i != 0)
            s += ",";
          s += System.String.Format("{0}:", i);
          s += System.String.Format("{0}", m_type[i]);
        }
      s += "]"
           + ", User=[";
        for (int i = 0; i < (m_user != null ? m_user.Length : 0); i++)
        {
          if (i != 0)
            s += ",";
          s += System.String.Format("{0}:", i);
          s += System.String.Format("{0}", m_user[i]);
        }
      s += "]"
           + ", Prop=[";
        for (int i = 0; i < (m_prop != null ? m_prop.Length : 0); i++)
        {
          if (i != 0)
            s += ",";
          s += System.String.Format("{0}:", i);
          s += (m_prop[i]);
        }
      s += "]"
      ;
      return s;
    }
    
  }
}
