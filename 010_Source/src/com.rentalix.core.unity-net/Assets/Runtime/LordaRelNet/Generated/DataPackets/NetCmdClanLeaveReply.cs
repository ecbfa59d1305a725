/*
 * Command 163 has no payload at all, so the packet's arrival is the whole message. Exec still
 * passes it to OnNetCmdClanLeaveReply, so the handler runs even though there are no fields.
 */
using System;
using System.Runtime.CompilerServices;
using System.IO;

namespace MinoMex.Server
{
  public class NetCmdClanLeaveReply : DataPacket
  {
    
    public NetCmdClanLeaveReply()
    {
    }

    public override byte GetCommandId() 
    { 
      return 163; 
    }
    
    public override void Exec(INetCmdExec e) 
    {
      e.OnNetCmdClanLeaveReply(this);
    }
    
    /*----- de-serializer -----*/
    public override void Deserialize(BinaryReader r)
    {
    }
    
    /*----- serializer -----*/
    protected override void Serialize(BinaryWriter w)
    {
    }

    public override String ToString()
    {
      String s;
      s = "NetCmdClanLeaveReply" 
      ;

      return s;
    }
  }
}
