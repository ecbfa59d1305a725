/*
 * Frames plugin messages for the network as a one-byte plugin id, a one-byte type,
 * subclass-specific payload and a four-byte end token. Send builds a fresh MemoryStream, writes
 * the header, lets the subclass's SerializeData append fields through the protected Write helpers
 * and hands the bytes to a CConnectionManager. Create reads the header and asks a
 * CPluginMessageFactory for an instance registered under that id and type. It then lets
 * DeSerializeData consume the payload through the Read helpers and checks the token and any
 * leftover bytes. The shared m_MemStream is set only during these two calls, so the helpers work
 * only inside SerializeData and DeSerializeData.
 */
using System;
using System.IO;
using System.Text;

/// <summary>
/// Network plugin message with packetlayout:
/// --------------------------------------------------
/// |   PluginId:             1 byte                 |
/// |                                                |
/// |   Type:                 1 byte                 |
/// |                                                |
/// --------------------------------------------------
/// |   specific plugin data                         |
/// |                                                |
/// |   13 14 10 13 magic token                      |
/// --------------------------------------------------
/// </summary>
public abstract class CPluginMessage
{
    /// <summary>
    /// Travels as a single byte, so only values from -128 to 127 survive a round trip through Send
    /// and Create.
    /// </summary>
    public int m_Type;
    protected System.IO.MemoryStream m_MemStream;

    /// <summary>
    /// Written as the first header byte and used by the factory as the outer lookup key, so sender
    /// and receiver must agree on it.
    /// </summary>
    public byte m_PluginId = 101;
    /// <summary>
    /// Only passed as a routing byte to SendPluginMsg and shown by ToString; it is not written into
    /// the message bytes.
    /// </summary>
    public ETargetPlugin m_eTargetPlugin = ETargetPlugin.GATEWAY;


    protected abstract void DeSerializeData();

    protected abstract void SerializeData();


    /// <summary>
    /// Abstract base class for network plugin commands. Should be created using specific implementations.
    /// </summary>
    protected CPluginMessage()
    {
        this.m_Type = 0;
    }

    private static byte[] m_Magic = new byte[] { 13, 14, 10, 13 };

    /// <summary>
    /// Create a message from byte stream
    /// </summary>
    /// <param name="_Data">Byte data</param>
    /// <returns></returns>
    public static CPluginMessage Create(byte[] _Data, CPluginMessageFactory _Factory)
    {
        MemoryStream ms = new MemoryStream(_Data);

        byte pluginId = (byte)ms.ReadByte();
        int iType = ms.ReadByte();
        // The type byte is read unsigned, 0 to 255, and values above 127 are mapped back to
        // negatives. For example, 255 becomes -1, which matches the byte Send writes for an m_Type
        // of -1.
        if (iType > 127)
        {
            iType = iType - 256;
        }

        // An unregistered id and type pair yields null, which is logged and passed on to the
        // caller.
        CPluginMessage instance = _Factory.CreateMessage(pluginId, iType);
        if (instance == null)
        {
            CDralaviaDebug.LogError("Cant create message: pluginId: " + pluginId + " iType: " + iType);
            return null;
        }


        instance.m_MemStream = ms;
        instance.DeSerializeData();

        byte[] lastFourBytes = new byte[4];
        // A wrong or missing token is only logged, and the instance is still returned. If fewer
        // than four bytes remain, the unread slots stay zero and the check fails.
        instance.m_MemStream.Read(lastFourBytes, 0, 4);
        if (lastFourBytes[0] != m_Magic[0] || lastFourBytes[1] != m_Magic[1] || lastFourBytes[2] != m_Magic[2] || lastFourBytes[3] != m_Magic[3])
        {
            CDralaviaDebug.LogError("Deserialize Msg: " + instance.ToString() + "   Magic does not fit!", CDralaviaLogType.tNetwork);
            CDralaviaDebug.LogError("Raw Msg: " + ByteArrayToString(instance.m_MemStream.ToArray()), CDralaviaLogType.tNetwork);
        }

        // Fires when bytes remain after the token, meaning DeSerializeData read less than the
        // sender wrote.
        if (instance.m_MemStream != null && instance.m_MemStream.Position != instance.m_MemStream.Length)
        {
            CDralaviaDebug.LogError(instance.GetType().ToString() + ".DeSerializeData() size does not match stream length!", CDralaviaLogType.tNetwork);
        }
        instance.m_MemStream = null;

        return instance;
    }

    public static string ByteArrayToString(byte[] ba)
    {
        // Two lowercase hex digits per byte, so {13, 14} gives "0d0e".
        StringBuilder hex = new StringBuilder(ba.Length * 2);
        foreach (byte b in ba)
        {
            hex.AppendFormat("{0:x2}", b);
        }
        return hex.ToString();
    }

    public virtual bool Send()
    {
        return Send(CConnectionManager.Instance);
    }

    public virtual bool Send(CConnectionManager connectionManager)
    {
        // Each send uses a new stream; 512 is only the initial capacity, and the stream grows as
        // needed.
        m_MemStream = new System.IO.MemoryStream(512);

        // serialize header

        m_MemStream.Write(BitConverter.GetBytes((short)m_PluginId), 0, 1);
        // Both header values go through BitConverter and only their first byte is written, which
        // is the low byte on little-endian platforms.
        m_MemStream.Write(BitConverter.GetBytes(m_Type), 0, 1);

        SerializeData();

        // Append magic token
        m_MemStream.Write(m_Magic, 0, 4);

        byte[] b = m_MemStream.ToArray();

        bool result = connectionManager.SendPluginMsg((byte)this.m_eTargetPlugin, this.m_PluginId, b);
        if (result)
        {
            CDralaviaDebug.Log("Send: " + ToString() + " with " + m_MemStream.Length + " Bytes data", CDralaviaLogType.tNetwork);
        }
        else
        {
            CDralaviaDebug.Log("Error sending: " + ToString() + " with " + m_MemStream.Length + " Bytes data", CDralaviaLogType.tNetwork);
        }

        m_MemStream = null;
        return result;
    }

    protected void Write(long _Value)
    {
        CUtils.WriteToStream(m_MemStream, _Value);
    }

    protected void Write(int _Value)
    {
        CUtils.WriteToStream(m_MemStream, _Value);
    }

    protected void Write(short _Value)
    {
        CUtils.WriteToStream(m_MemStream, _Value);
    }

    protected void Write(byte _Value)
    {
        CUtils.WriteToStream(m_MemStream, _Value);
    }
    protected void Write(byte[] _Value, int offset, int count)
    {
        CUtils.WriteToStream(m_MemStream, _Value, offset, count);
    }

    protected void Write(char _Value)
    {
        CUtils.WriteToStream(m_MemStream, _Value);
    }

    protected void Write(float _Value)
    {
        CUtils.WriteToStream(m_MemStream, _Value);
    }

    protected void Write(double _Value)
    {
        CUtils.WriteToStream(m_MemStream, _Value);
    }

    protected void Write(bool _Value)
    {
        CUtils.WriteToStream(m_MemStream, _Value);
    }

    protected void Write(string _Value)
    {
        CUtils.WriteToStream(m_MemStream, _Value);
    }

    protected void Write(DateTime _Value)
    {
        // Stored as milliseconds since 1970-01-01 UTC in a double. Subtract does not convert
        // between DateTime kinds, so a local-time value is measured as if it were UTC.
        double d = _Value.Subtract(new System.DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
        Write(d);
    }

    protected long ReadLong()
    {
        return CUtils.ReadFromStreamLong(m_MemStream);
    }

    protected int ReadInt()
    {
        return CUtils.ReadFromStreamInt(m_MemStream);
    }

    protected short ReadShort()
    {
        return CUtils.ReadFromStreamShort(m_MemStream);
    }

    /// <summary>
    /// MemoryStream.ReadByte returns -1 at the end of the stream, which this cast turns into 255.
    /// </summary>
    protected byte ReadByte()
    {
        return (byte)m_MemStream.ReadByte();
    }

    protected int ReadBytes(byte[] _Buffer, int _Offset, int _NumBytes)
    {
        // Returns the count actually read, which can be less than _NumBytes near the end of the
        // stream.
        return m_MemStream.Read(_Buffer, _Offset, _NumBytes);
    }

    protected char ReadChar()
    {
        return CUtils.ReadFromStreamChar(m_MemStream);
    }

    protected float ReadFloat()
    {
        return CUtils.ReadFromStreamFloat(m_MemStream);
    }

    protected double ReadDouble()
    {
        return CUtils.ReadFromStreamDouble(m_MemStream);
    }

    protected bool ReadBool()
    {
        return CUtils.ReadFromStreamBool(m_MemStream);
    }

    protected string ReadString()
    {
        return CUtils.ReadFromStreamString(m_MemStream);
    }

    protected DateTime ReadTime()
    {
        double v = ReadDouble();

        DateTime result;
        {
            System.DateTime dt1970Jan1OffWest;
            try
            {
                // The read milliseconds are added to a fixed UTC tick base. AddMilliseconds throws
                // ArgumentOutOfRangeException when the result falls outside DateTime's range; in
                // that case the error is logged and the base itself is returned.
                dt1970Jan1OffWest = new System.DateTime(621355968000000000L, DateTimeKind.Utc);

                result = dt1970Jan1OffWest.AddMilliseconds(v);
            }
            catch (ArgumentOutOfRangeException)
            {
                CDralaviaDebug.LogError("Error while reading time from server. Maybe no double?");

                result = new System.DateTime(621355968000000000L, DateTimeKind.Utc);
            }
        }

        return result;
    }

    public override string ToString()
    {
        return "NetCmdPlugin: Routing=[" + (byte)this.m_eTargetPlugin + "], Plugin=[" + this.m_PluginId + "], Type=[" + this.m_Type + "], Name=[" + GetType().ToString() + "]";
    }

    public string ToShortString()
    {
        return GetType().ToString();
    }
}


/// <summary>
/// Creates plugin messages from registered plugin ids and types.
/// </summary>
public class CPluginMessageFactory
{
    /// <summary>
    /// The outer key is the plugin id, the inner key is the message type, and the value is the
    /// concrete class; a prototype instance supplies all three.
    /// </summary>
    private System.Collections.Generic.Dictionary<byte, System.Collections.Generic.Dictionary<int, Type>> m_RegisteredClasses = new System.Collections.Generic.Dictionary<byte, System.Collections.Generic.Dictionary<int, Type>>();

    #region DebugInfo

    public static System.Collections.Generic.Dictionary<string, int> s_DebugInfo;

    public class CTimingInfo
    {
        public int m_Count = 0;
        public CTimingInfo()
        { }

        public string ToString()
        {
            return string.Empty;
        }
    }
    public static System.Collections.Generic.Dictionary<string, CTimingInfo> s_TimingInfo;

    #endregion DebugInfo

    public CPluginMessageFactory()
    {

    }

    /// <summary>
    /// Runs the given callback on the new factory so a caller can register all messages in one
    /// expression; a null callback is skipped.
    /// </summary>
    public CPluginMessageFactory(System.Action<CPluginMessageFactory> _Action)
    {
        if (_Action != null)
        {
            _Action(this);
        }
    }

    public void Register(CPluginMessage msg)
    {
        if (!this.m_RegisteredClasses.ContainsKey(msg.m_PluginId))
        {
            this.m_RegisteredClasses.Add(msg.m_PluginId, new System.Collections.Generic.Dictionary<int, Type>());
        }

        // Dictionary.Add throws ArgumentException when a class is already registered for the same
        // plugin id and type.
        this.m_RegisteredClasses[msg.m_PluginId].Add(msg.m_Type, msg.GetType());
    }

    /// <summary>
    /// A request and reply that share both plugin id and type make the second Register call throw.
    /// </summary>
    public void RegisterPair(CPluginMessage _Request, CPluginMessage _Reply)
    {
        Register(_Request);
        Register(_Reply);
    }

    public CPluginMessage CreateMessage(byte _PluginId, int _Type)
    {
        Type t;
        if (this.m_RegisteredClasses.ContainsKey(_PluginId) && this.m_RegisteredClasses[_PluginId].TryGetValue(_Type, out t))
        {
            // Activator.CreateInstance(Type) needs a public parameterless constructor on the
            // registered class and returns a fresh instance for DeSerializeData to fill.
            return (CPluginMessage)Activator.CreateInstance(t);
        }

        return null;
    }
}
