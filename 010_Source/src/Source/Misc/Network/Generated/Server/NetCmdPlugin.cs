/*
 * Carries a routing byte, a plugin byte and a data blob, written in that order, under command id
 * 8. Exec passes nothing to the handler.
 */
namespace MinoMex.Server
{

	public class NetCmdPlugin : DataPacket
 {
     /// <summary>
     /// These integer constants all fit in a byte, the same width as m_routing, but none of this
     /// class's methods refer to them.
     /// </summary>
     public const int Gateway = 1;
     public const int Game_Any = 16;
     public const int Game_All = 17;
     public const int Game_Current = 18;
     public const int Chat_Any = 32;
     public const int Chat_All = 33;
  public byte m_routing;
  public byte m_plugin;
  public byte[] m_data;
  /// <summary>
  /// This field is not part of the wire format. Serialize and Deserialize skip it, so decoding
  /// never sets it.
  /// </summary>
  public CPluginMessage m_PluginMessage;

  public NetCmdPlugin()
  {
  }

  public override byte GetCommandId()
  {
   return 8;
  }

  public override void Exec(INetCmdExec e)
  {
  }

  public override void Deserialize(System.IO.BinaryReader r)
  {
   m_routing = r.ReadByte();
   m_plugin = r.ReadByte();
   m_data = ReadBlob(r);
  }

  protected override void Serialize(System.IO.BinaryWriter w)
  {
   w.Write(m_routing);
   w.Write(m_plugin);
   WriteBlob(w, m_data);
  }

  public override string ToString()
  {
      string str;
      str = "NetCmdPlugin";
      str += ": Routing=[";
      str += string.Format("{0}", m_routing);
      str += "]";
      str += ", Plugin=[";
      str += string.Format("{0}", m_plugin);
      str += "]";
      str += ", Data=[";
      str += string.Format("{0} bytes", m_data != null ? m_data.Length : 0);
      str += "]";
      return str;
  }
 }
}
