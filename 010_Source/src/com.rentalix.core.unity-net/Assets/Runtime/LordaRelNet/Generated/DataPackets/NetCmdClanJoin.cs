/*
 * Names a user for a clan join as command 164, the id before the 165 reply. Its 4-byte payload is
 * the user id alone, and Exec dispatches nothing.
 */
using System;
using System.Runtime.CompilerServices;
using System.IO;

namespace MinoMex.Server
{
  public class NetCmdClanJoin : DataPacket
  {
    
    public int m_userId;

    public NetCmdClanJoin()
    {
    }

    public override byte GetCommandId() 
    { 
      return 164; 
    }
    
    public override void Exec(INetCmdExec e) 
    {
    }
    
    /*----- de-serializer -----*/
    public override void Deserialize(BinaryReader r)
    {
      m_userId = r.ReadInt32();
    }
    
    /*----- serializer -----*/
    protected override void Serialize(BinaryWriter w)
    {
      w.Write(m_userId);
    }

    public override String ToString()
    {
      String s;
      s = "NetCmdClanJoin" 
           + ": UserId=[" + System.String.Format("{0}", m_userId) + "]"
      ;

      return s;
    }
  }
}
