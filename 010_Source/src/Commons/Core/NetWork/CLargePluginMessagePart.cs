/// <summary>
/// Holds one chunk of a large message. SerializeData writes the id, index and count, then the slice
/// length and up to CHUNK_SIZE bytes of m_Data starting at m_Offset. For example, offset 16384 into
/// 20000 bytes writes a length of 3616.
/// </summary>
public class CLargePluginMessagePart : CPluginMessage
{
    public int m_UUID;

    public int m_Index;

    public int m_Count;

    public byte[] m_Data;

    public int m_Offset;

    public CLargePluginMessagePart()
    {

    }

    protected override void DeSerializeData()
    {

    }

    protected override void SerializeData()
    {
        Write(m_UUID);
        Write(m_Index);
        Write(m_Count);
        int upperBound = m_Offset + CLargePluginMessage.CHUNK_SIZE;
        if (upperBound > m_Data.Length)
        {
            upperBound = m_Data.Length;
        }
        Write(upperBound - m_Offset);
        Write(m_Data, m_Offset, upperBound - m_Offset);

    }
}
