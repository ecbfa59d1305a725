/*
 * Command 168 carries no fields. Serialize and Deserialize write and read nothing, so the packet
 * is known only by its command id. Exec dispatches nothing, and ToString returns just the class
 * name.
 */
using System;
using System.Runtime.CompilerServices;
using System.IO;

namespace MinoMex.Server
{
  public class NetCmdClanDelete : DataPacket
  {
    
    public NetCmdClanDelete()
    {
    }

    public override byte GetCommandId() 
    { 
      return 168; 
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
      s = "NetCmdClanDelete" 
      ;

      return s;
    }
  }
}
