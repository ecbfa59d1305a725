/*
 * Requests a clan money change as command 182, the id before the 183 reply. It carries an array of
 * Int32 deltas, a type and a log string. The array is written as a variable-length count followed
 * by its elements, then come the fixed type and the string. Exec dispatches nothing.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.IO;

namespace MinoMex.Server
{
  public class NetCmdClanMoneyChange : DataPacket
  {
    
    public int[] m_delta;
    
    public int m_type;
    
    public string m_log;
    
    public NetCmdClanMoneyChange()
    {
    }

    public override byte GetCommandId() 
    { 
      return 182; 
    }
    
    public override void Exec(INetCmdExec e) 
    {
    }
    
    /*----- de-serializer -----*/
    public override void Deserialize(BinaryReader r)
    {
      // A count of 0 produces an empty array, so a null m_delta comes back after a round trip with
      // zero length rather than as null.
      int deltaCount = ReadVarInt(r);
      List<int> deltas = new List<int>();
      for (int i = 0; i < deltaCount; i++)
      {
        deltas.Add(r.ReadInt32());
      }
      m_delta = deltas.ToArray();
      m_type = r.ReadInt32();
      m_log = ReadUtf8(r);
    }
    
    /*----- serializer -----*/
    protected override void Serialize(BinaryWriter w)
    {
      WriteVarInt(w, m_delta != null ? m_delta.Length : 0);
      if (m_delta != null) 
      {
        for (int i = 0; i < m_delta.Length; i++)
        {
          w.Write(m_delta[i]);
        }
      }
      w.Write(m_type);
      WriteUtf8(w, m_log);
    }

    public override String ToString()
    {
      String s;
      s = "NetCmdClanMoneyChange" 
           + ": Delta=[";
        // Deltas print with their index, so {10, -3} becomes Delta=[0:10,1:-3].
        for (int i = 0; i < (m_delta != null ? m_delta.Length : 0); i++)
        {
          if (i != 0)
            s += ",";
          s += System.String.Format("{0}:", i);
          s += System.String.Format("{0}", m_delta[i]);
        }
      s += "]"
           + ", Type=[" + System.String.Format("{0}", m_type) + "]"
           + ", Log=[" + (m_log) + "]"
      ;

      return s;
    }
    
  }
}
