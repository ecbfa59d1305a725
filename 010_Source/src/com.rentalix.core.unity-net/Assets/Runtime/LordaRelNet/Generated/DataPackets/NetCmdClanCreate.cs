/*
 * Carries a requested clan name as command 160, the id just before the 161 reply. Its only payload
 * is the name, passed through the shared UTF-8 helpers, and Exec dispatches nothing.
 */
using System;
using System.Runtime.CompilerServices;
using System.IO;

namespace MinoMex.Server
{
  public class NetCmdClanCreate : DataPacket
  {
    
    public string m_clanName;

    public NetCmdClanCreate()
    {
    }

    public override byte GetCommandId() 
    { 
      return 160; 
    }

    public override void Exec(INetCmdExec e) 
    {
    }

    /*----- de-serializer -----*/
    public override void Deserialize(BinaryReader r)
    {
      m_clanName = ReadUtf8(r);
    }
    
    /*----- serializer -----*/
    protected override void Serialize(BinaryWriter w)
    {
      WriteUtf8(w, m_clanName);
    }

    public override String ToString()
    {
      String s;
      // A null m_clanName concatenates as empty, so ToString still prints ClanName=[].
      s = "NetCmdClanCreate" 
           + ": ClanName=[" + (m_clanName) + "]"
      ;

      return s;
    }
  }
}
