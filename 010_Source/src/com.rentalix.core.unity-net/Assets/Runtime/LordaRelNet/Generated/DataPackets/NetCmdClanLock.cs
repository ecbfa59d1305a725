/*
 * Asks for a clan lock operation as command 174, the id before the 175 reply. It carries a mode
 * byte and two Int32 keys, nine bytes in that order. Exec dispatches nothing.
 */
using System;
using System.Runtime.CompilerServices;
using System.IO;

namespace MinoMex.Server
{
  public class NetCmdClanLock : DataPacket
  {
    
    /// <summary>
    /// The mode values 0, 1 and 2 are constants within byte range, so they can be assigned to
    /// m_mode without a cast.
    /// </summary>
    public const int Test = 0;
    
    public const int Acquire = 1;
    
    public const int Release = 2;
    
    public byte m_mode;
    
    public int m_key;
    
    public int m_key2;
    
    public NetCmdClanLock()
    {
    }

    public override byte GetCommandId() 
    { 
      return 174; 
    }
    
    public override void Exec(INetCmdExec e) 
    {
    }
    
    /*----- de-serializer -----*/
    public override void Deserialize(BinaryReader r)
    {
      m_mode = r.ReadByte();
      m_key = r.ReadInt32();
      m_key2 = r.ReadInt32();
    }
    
    /*----- serializer -----*/
    protected override void Serialize(BinaryWriter w)
    {
      w.Write(m_mode);
      w.Write(m_key);
      w.Write(m_key2);
    }

    public override String ToString()
    {
      String s;
      s = "NetCmdClanLock" 
           + ": Mode=[" + System.String.Format("{0}", m_mode) + "]"
           + ", Key=[" + System.String.Format("{0}", m_key) + "]"
           + ", Key2=[" + System.String.Format("{0}", m_key2) + "]"
      ;

      return s;
    }
    
  }
}
