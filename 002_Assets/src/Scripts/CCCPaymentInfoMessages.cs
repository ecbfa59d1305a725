/// <summary>
/// Plugin-101 messages for fetching shop data: the request carries an identifier, currency and
/// platform, and the reply returns those along with count-prefixed arrays of offers and events,
/// each element deserializing itself from the shared stream.
/// </summary>
public class CCCPaymentInfoReply : CPluginMessage
{
	public int m_RequestIdentifier;
	public string m_Currency;
	public string m_Platform;
    public CCCIxtaNoOffer[] m_Offers;
    public CCCIxtaNoEvent[] m_Events;

	public CCCPaymentInfoReply()
	{
		m_Type = -40;
        m_PluginId = 101;
        m_eTargetPlugin = ETargetPlugin.ePluginClient;
	}
	
	protected override void SerializeData()
	{
		// not used
	}
	protected override void DeSerializeData()
	{
		m_RequestIdentifier = ReadInt();
		m_Currency = ReadString();
		m_Platform = ReadString();
        
		// Each array is preceded by an int count, and a count of 0 yields an empty array. Elements
		// are read in sequence because each DeSerialize call advances m_MemStream.
		int count = ReadInt();
		m_Offers = new CCCIxtaNoOffer[count];
		for (int i = 0; i < count; i++)
		{
			m_Offers[i] = new CCCIxtaNoOffer();
			m_Offers[i].DeSerialize(m_MemStream);
		}

        count = ReadInt();
        m_Events = new CCCIxtaNoEvent[count];
        for (int i = 0; i < count; i++)
        {
            m_Events[i] = new CCCIxtaNoEvent();
            m_Events[i].DeSerialize(m_MemStream);
        }
	}
}

public class CCCPaymentInfoRequest : CPluginMessage
{
    public int m_Identifier;
    public string m_Currency;
    public string m_Platform;

	public CCCPaymentInfoRequest()
	{
		m_Type = -41;
        m_PluginId = 101;
        m_eTargetPlugin = ETargetPlugin.ePluginClient;
    }
	
	protected override void SerializeData()
	{
        Write(m_Identifier);
        Write(m_Currency);
        Write(m_Platform);
	}
	/// <summary>
	/// Reads in the same order that SerializeData writes.
	/// </summary>
	protected override void DeSerializeData()
	{
        m_Identifier = ReadInt();
        m_Currency = ReadString();
		m_Platform = ReadString();
	}
}
