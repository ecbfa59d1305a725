/// <summary>
/// Holds one fortress configuration as read from a message, and is only read: SerializeData throws
/// NotSupportedException after writing the base data. DeSerializeData reads a failure byte first
/// and fills the other fields only when that byte is zero. For any other code, those fields keep
/// their default values.
/// </summary>
public class CCCLatestFortressConfiguration : CCCDynamicDataPluginMessage
{
    public byte m_FailureCode;
    public int m_Id;
    public System.DateTime m_Time;
    public int m_PlayerId;
    public int m_Slot;
    public string m_Name;
    public byte[] m_Components;
    public int m_TotalAp;
    public int m_TotalHp;
    public float m_Rating;
    public CCCBasePlayerComponent[] m_VanityItems;

    //------------------------------------------------------------------------
    public CCCLatestFortressConfiguration()
    {
        m_Type = -125;
    }

    //------------------------------------------------------------------------
    protected override void SerializeData()
    {
        base.SerializeData();
        throw new System.NotSupportedException();
    }

    //------------------------------------------------------------------------
    protected override void DeSerializeData()
    {
        base.DeSerializeData();
        m_FailureCode = ReadByte();
        // When the code is nonzero, no body follows, so m_Components and m_VanityItems stay null.
        if( m_FailureCode == 0 )
        {
            m_Id = ReadInt();
            m_Time = ReadTime();
            m_PlayerId = ReadInt();
            m_Slot = ReadInt();
            m_Name = ReadString();

            // The components form a byte block with its length in front. A short read is only
            // logged, and parsing goes on to the next fields.
            int size = ReadInt();
            m_Components = new byte[size];
            if( ReadBytes( m_Components , 0 , size ) != size )
            {
                CDralaviaDebug.LogError( "Error reading m_Components!" );
            }
            
            m_TotalAp = ReadInt();
            m_TotalHp = ReadInt();
            m_Rating = ReadFloat();

            int vsize = ReadInt();
            m_VanityItems = new CCCBasePlayerComponent[vsize];
            for( int i = 0; i < m_VanityItems.Length; ++i )
            {
                int staticId = ReadInt();
                // A static id of -1 marks an empty vanity slot, and that array entry stays null.
                // For example, the ids 5 and -1 give one item followed by one null, so the array
                // length is the slot count.
                if( staticId != -1 )
                {
                    m_VanityItems[i] = new CCCBasePlayerComponent();
                    m_VanityItems[i].StaticId = staticId;
                }
            }
        }
    }
}
