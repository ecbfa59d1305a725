using System;
using System.IO;
using MinoMex.Server;

/// <summary>
/// Base class for plugin messages
/// </summary>
/// <remarks>
/// Send()
/// Called user defined, can be overwritten, controls lifetime of the instance and calls Send(CConnectionManager).
/// Send(CConnectionManager)
/// Called from user defined methods, should not be overwritten.
/// SerializeData()
/// Called from Send(CConnectionManager) for user defined serialization of the data before sending.
/// DeSerializeData()
/// Called from Create() for user defined deserialization of the data after receiving.
/// </remarks>
public abstract class CPluginMessage
{
    /// <summary>
    /// Plugin message id
    /// </summary>
    public int m_Type;
    /// <summary>
    /// Id of the plugin
    /// </summary>
    public byte m_PluginId = 101;

    /// <summary>
    /// Target Plugin on gateway, default is GATEWAY
    /// </summary>
    public ETargetPlugin m_eTargetPlugin = (ETargetPlugin)ETargetPlugin.GATEWAY;

    /// <summary>
    /// Stream for serialization and deserialization
    /// </summary>
    protected MemoryStream m_MemStream;

    /// <summary>
    /// Empty constructor
    /// </summary>
    protected CPluginMessage()
    {
        m_Type = 0;
    } // Constructor

    /// <summary>
    /// Internal plugin message factory: read data from memory stream and deserialize plugin message
    /// </summary>
    /// <param name="_Data">Raw message data</param>
    /// <param name="_Factory">Factory used to create the message instance</param>
    /// <returns>Deserialized plugin message</returns>
    public static CPluginMessage Create(byte[] _Data, CPluginMessageFactory _Factory)
    {
        // Wire layout: plugin id byte, type byte, the subclass's fields, then the 4-byte m_Magic.
        MemoryStream memStream = new MemoryStream(_Data);

        // ReadByte returns -1 on an empty stream, so empty data gives plugin id 255 and type -1.
        byte pluginId = (byte)memStream.ReadByte();
        int type = memStream.ReadByte();

        // -128 - 127 range properly
        if (type > 127) type -= 256;

        CPluginMessage msg = _Factory.CreateMessage(pluginId, type);

        if (msg == null)
        {
            CDralaviaDebug.LogError("Cant create message: pluginId: " + pluginId + " iType: " + type);
            return null;
        }

        // calculate timings for data requests
        _Factory.EndRequest(msg);

        int curSize = 0;
        _Factory.s_DebugInfo.TryGetValue("Recv: " + msg.ToString(), out curSize);
        // Keeps a running total of received bytes per message description.
        _Factory.s_DebugInfo["Recv: " + msg.ToString()] = curSize + (int)memStream.Length;

        msg.m_MemStream = memStream;

        msg.DeSerializeData();

        // XNet2: Magic should always be right inside the message if you wrote it with Send(CConnectionManager)
        byte[] magicFromData = new byte[4];
        msg.m_MemStream.Read(magicFromData, 0, 4);
        // A wrong magic is only logged. The message is still returned.
        if (magicFromData[0] != m_Magic[0] || magicFromData[1] != m_Magic[1] || magicFromData[2] != m_Magic[2] || magicFromData[3] != m_Magic[3])
        {
            CDralaviaDebug.LogError("Deserialize Msg: " + msg.ToString() + "   Magic does not fit!", CDralaviaLogType.Error);
            CDralaviaDebug.LogError("Raw Msg: " + ByteArrayToString(msg.m_MemStream.ToArray()), CDralaviaLogType.Error);
        }

        // warning if data is shorter or longer than actually read
        if (msg.m_MemStream != null && msg.m_MemStream.Position != msg.m_MemStream.Length)
        {
            CDralaviaDebug.LogError(msg.GetType().ToString() + ".DeSerializeData() size does not match stream length!", CDralaviaLogType.Error);
        }

        // The Read and Write helpers work only inside DeSerializeData and SerializeData, while
        // m_MemStream is set.
        msg.m_MemStream = null;

        return msg;
    } // Create

    /// <summary>
    /// Converts byte array to string without any separator between bytes
    /// </summary>
    /// <param name="ba">byte array</param>
    /// <returns>converted string</returns>
    public static string ByteArrayToString(byte[] ba)
    {
        System.Text.StringBuilder hex = new System.Text.StringBuilder(ba.Length * 2);

        foreach (byte b in ba)
        {
            // Two lowercase hex digits per byte; for example, {10, 255} gives "0aff".
            hex.AppendFormat("{0:x2}", b);
        }

        return hex.ToString();
    } // ByteArrayToString

    /// <summary>
    /// Converts byte array to string without any separator between bytes
    /// </summary>
    /// <param name="ba">byte array</param>
    /// <param name="_Length">length of subarray to convert, starts at index 0</param>
    /// <returns>converted string</returns>
    public static string ByteArrayToString(byte[] ba, int _Length)
    {
        System.Text.StringBuilder hex = new System.Text.StringBuilder(ba.Length * 2);

        // No bounds check; a _Length past the array end throws IndexOutOfRangeException.
        for (int i = 0; i < _Length; i++)
        {
            hex.AppendFormat("{0:x2}", ba[i]);
        }

        return hex.ToString();
    } // ByteArrayToString

    /// <summary>
    /// Converts byte array to string without any separator between bytes
    /// </summary>
    /// <param name="ba">byte array</param>
    /// <param name="_Start">start index of subarray to convert</param>
    /// <param name="_Length">length of subarray to convert</param>
    /// <returns>converted string</returns>
    public static string ByteArrayToString(byte[] ba, int _Start, int _Length)
    {
        System.Text.StringBuilder hex = new System.Text.StringBuilder(ba.Length * 2);

        // No bounds check; _Start + _Length past the array end throws IndexOutOfRangeException.
        for (int i = _Start; i < _Start + _Length; i++)
        {
            hex.AppendFormat("{0:x2}", ba[i]);
        }

        return hex.ToString();
    } // ByteArrayToString

    /// <summary>
    /// External call method for serialization, calling Send(CConnectionManager) and managing lifetime of the
    /// instance correctly. The truly interesting method is Send(CConnectionManager).
    /// </summary>
    /// <returns>Message successfully send or not</returns>
    public virtual bool Send()
    {
        // Sends through the shared connection manager. Overrides may add lifetime handling but
        // should still end in Send(CConnectionManager).
        return Send(CConnectionManager.Instance);
    }

    /// <summary>
    /// Use this method for serialization from within user defined methods like Send() or your own Methods.
    /// 
    /// Don't overwrite this method, overwrite SerializeData() to fill class variables with your data
    /// and Send() to manage the lifetime of your instance correctly.
    /// </summary>
    /// <param name="connectionManager">Connection manager to send the message</param>
    /// <returns>Messages were sent successfully or not</returns>
    public virtual bool Send(CConnectionManager connectionManager)
    {
        // start with lenght 512 so we only have to reallocate extra long messages
        m_MemStream = new MemoryStream(512);
        // Only the first byte of BitConverter output is written. On little-endian platforms that
        // is the low byte.
        m_MemStream.Write(BitConverter.GetBytes((int)m_PluginId), 0, 1);
        m_MemStream.Write(BitConverter.GetBytes(m_Type), 0, 1);

        SerializeData();

        // Written last so Create can find it right after the subclass's fields.
        m_MemStream.Write(m_Magic, 0, 4);

        byte[] content = m_MemStream.ToArray();

        CDralaviaDebug.Log("Send: " + ToShortString());

        bool isSuccess = connectionManager.SendPluginMsg((byte)m_eTargetPlugin, m_PluginId, content, this);

        if (isSuccess)
        {
            // Timing starts only for messages that were actually handed to the connection manager.
            connectionManager.NetObject.PluginMessageFactory.BeginRequest(this, connectionManager);

            int curSize = 0;
            connectionManager.NetObject.PluginMessageFactory.s_DebugInfo.TryGetValue("Send: " + ToString(), out curSize);
            connectionManager.NetObject.PluginMessageFactory.s_DebugInfo["Send: " + ToString()] = curSize + (int)m_MemStream.Length;
        }
        else
        {
            CDralaviaDebug.Log("Error sending: " + ToString() + " with " + m_MemStream.Length + " Bytes data", CDralaviaLogType.Error);
        }

        m_MemStream = null;

        return isSuccess;
    } // Send

    /// <summary>
    /// Magic value appended to every message and checked after deserialization
    /// </summary>
    private static byte[] m_Magic = new byte[] { 13, 14, 10, 13 };

    internal void OnExecLocal(NetCmdProcessorLocal _Processor)
    {
        ExecLocal(_Processor);
    } // OnExecLocal

    /// <summary>
    /// Processes the message in unity on client side without sending it, e.g. to test functionality.
    /// 
    /// Overwrite this method; it is called from OnExecLocal.
    /// </summary>
    protected virtual void ExecLocal(NetCmdProcessorLocal _Processor)
    {
        // Throws unless a subclass overrides it, so local execution works only for messages that
        // implement it.
        throw new NotImplementedException("CPluginMessage Type: " + this.GetType().ToString());
    } // ExecLocal

    /// <summary>
    /// Write value long to stream
    /// </summary>
    /// <param name="_Value">Value to write</param>
    protected void Write(long _Value)
    {
        CUtils.WriteToStream(m_MemStream, _Value);
    } // Write

    /// <summary>
    /// Write value integer to stream
    /// </summary>
    /// <param name="_Value">Value to write</param>
    protected void Write(Int32 _Value)
    {
        CUtils.WriteToStream(m_MemStream, _Value);
    } // Write

    /// <summary>
    /// Write value short (int16) to stream
    /// </summary>
    /// <param name="_Value">Value to write</param>
    protected void Write(Int16 _Value)
    {
        CUtils.WriteToStream(m_MemStream, _Value);
    } // Write

    /// <summary>
    /// Write value byte to stream
    /// </summary>
    /// <param name="_Value">Value to write</param>
    protected void Write(byte _Value)
    {
        CUtils.WriteToStream(m_MemStream, _Value);
    } // Write

    /// <summary>
    /// Write sub array of byte array to stream
    /// </summary>
    /// <param name="_Value">Value to write</param>
    /// <param name="offset"></param>
    /// <param name="count"></param>
    protected void Write(byte[] _Value, int offset, int count)
    {
        CUtils.WriteToStream(m_MemStream, _Value, offset, count);
    } // Write

    /// <summary>
    /// Write value char to stream
    /// </summary>
    /// <param name="_Value">Value to write</param>
    protected void Write(char _Value)
    {
        CUtils.WriteToStream(m_MemStream, _Value);
    } // Write

    /// <summary>
    /// Write value float to stream
    /// </summary>
    /// <param name="_Value">Value to write</param>
    protected void Write(float _Value)
    {
        CUtils.WriteToStream(m_MemStream, _Value);
    } // Write

    /// <summary>
    /// Write value double to stream
    /// </summary>
    /// <param name="_Value">Value to write</param>
    protected void Write(double _Value)
    {
        CUtils.WriteToStream(m_MemStream, _Value);
    } // Write

    /// <summary>
    /// Write value bool to stream
    /// </summary>
    /// <param name="_Value">Value to write</param>
    protected void Write(bool _Value)
    {
        CUtils.WriteToStream(m_MemStream, _Value);
    } // Write

    /// <summary>
    /// Write value string to stream
    /// </summary>
    /// <param name="_Value">Value to write</param>
    protected void Write(string _Value)
    {
        CUtils.WriteToStream(m_MemStream, _Value);
    } // Write

    /// <summary>
    /// Write value date time to stream
    /// </summary>
    /// <param name="_Value">Value to write</param>
    protected void Write(DateTime _Value)
    {
        // DateTime.Subtract ignores Kind, so a local time is written as if it were UTC.
        double timeDouble = _Value.Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;

        this.Write(timeDouble);
    }

    /// <summary>
    /// Read long value from stream
    /// </summary>
    /// <returns>Value from stream</returns>
    protected long ReadLong()
    {
        return CUtils.ReadFromStreamLong(m_MemStream);
    } // ReadLong

    /// <summary>
    /// Read integer value (Int32) from stream
    /// </summary>
    /// <returns>Value from stream</returns>
    protected Int32 ReadInt()
    {
        return CUtils.ReadFromStreamInt(m_MemStream);
    } // ReadInt

    /// <summary>
    /// Read short value (Int16) from stream
    /// </summary>
    /// <returns>Value from stream</returns>
    protected Int16 ReadShort()
    {
        return CUtils.ReadFromStreamShort(m_MemStream);
    } // ReadShort

    /// <summary>
    /// Read byte value byte from stream
    /// </summary>
    /// <returns>Value from stream</returns>
    protected byte ReadByte()
    {
        // At the end of the stream, ReadByte's -1 becomes 255.
        return (byte)m_MemStream.ReadByte();
    } // ReadByte

    /// <summary>
    /// Read bytes
    /// </summary>
    /// <param name="_Buffer">The byte array from which the bytes should be put into</param>
    /// <param name="_Offset">From which position in the buffer the filling should start</param>
    /// <param name="_NumBytes">How many bytes should be read</param>
    /// <returns></returns>
    protected int ReadBytes(byte[] _Buffer, int _Offset, int _NumBytes)
    {
        // Returns the number of bytes actually copied, which can be less than _NumBytes near the
        // end of the stream.
        return m_MemStream.Read(_Buffer, _Offset, _NumBytes);
    }

    /// <summary>
    /// Read char value from stream
    /// </summary>
    /// <returns>Value from stream</returns>
    protected char ReadChar()
    {
        return CUtils.ReadFromStreamChar(m_MemStream);
    } // ReadChar

    /// <summary>
    /// Read float value from stream
    /// </summary>
    /// <returns>Value from stream</returns>
    protected float ReadFloat()
    {
        return CUtils.ReadFromStreamFloat(m_MemStream);
    } // ReadFloat

    /// <summary>
    /// Read double value from stream
    /// </summary>
    /// <returns>Value from stream</returns>
    protected double ReadDouble()
    {
        return CUtils.ReadFromStreamDouble(m_MemStream);
    } // ReadDouble

    /// <summary>
    /// Read bool value from stream
    /// </summary>
    /// <returns>Value from stream</returns>
    protected bool ReadBool()
    {
        return CUtils.ReadFromStreamBool(m_MemStream);
    } // ReadBool

    /// <summary>
    /// Read string value from stream
    /// </summary>
    /// <returns>Value from stream</returns>
    protected string ReadString()
    {
        return CUtils.ReadFromStreamString(m_MemStream);
    } // ReadString

    protected DateTime ReadTime()
    {
        // Reads the milliseconds written by Write(DateTime) and adds them to a fixed UTC base
        // value.
        double millisecs = this.ReadDouble();
        try
        {
            DateTime dt_orig = new DateTime(621355968000000000L, DateTimeKind.Utc);

            return dt_orig.AddMilliseconds(millisecs);
        }
        catch (ArgumentOutOfRangeException)
        {
            // Out-of-range input returns the base value instead of throwing.
            CDralaviaDebug.LogError("Error while reading time from server. Maybe no double?");
            return new DateTime(621355968000000000L, DateTimeKind.Utc);
        }
    }

    /// <summary>
    /// Number of bytes left to be read from stream
    /// </summary>
    /// <returns>Number of bytes left to be read from stream</returns>
    protected int BytesLeft()
    {
        // Callers can loop on this to read trailing variable-length data.
        return (int)(m_MemStream.Length - m_MemStream.Position);
    } // BytesLeft

    public override string ToString()
    {
        return "NetCmdPlugin: Routing=[" + (byte)m_eTargetPlugin + "], Plugin=[" + m_PluginId + "], Type=[" + m_Type + "], Name=[" + this.GetType().ToString() + "]";
    }

    public string ToShortString()
    {
        return this.GetType().ToString();
    }

    protected abstract void DeSerializeData();

    protected abstract void SerializeData();
} // CPluginMessage
