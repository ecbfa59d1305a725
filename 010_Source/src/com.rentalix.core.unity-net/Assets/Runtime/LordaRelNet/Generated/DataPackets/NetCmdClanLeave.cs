/*
 * Command 162 carries no payload. Reading and writing are empty, so only the command id tells it
 * apart. It sits next to the 163 reply, and Exec dispatches nothing.
 */
using System;
using System.Runtime.CompilerServices;
using System.IO;

namespace MinoMex.Server
{
  public class NetCmdClanLeave : DataPacket
  {
    
    public NetCmdClanLeave()
    {
    }

    public override byte GetCommandId() 
    { 
      return 162; 
    }

    public override void Exec(INetCmdExec e) 
    {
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
      s = "NetCmdClanLeave" 
      ;

      return s;
    }
  }
}
