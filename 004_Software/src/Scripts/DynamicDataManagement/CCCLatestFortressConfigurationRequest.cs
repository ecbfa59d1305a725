/// <summary>
/// Requests the latest fortress configuration for one player and slot. It can only be written, as
/// the player id and then the slot after the base data; reading it throws NotSupportedException.
/// </summary>
public class CCCLatestFortressConfigurationRequest : CCCDynamicDataPluginMessage
{
    public int m_PlayerId;
    public int m_Slot;

    //------------------------------------------------------------------------
    public CCCLatestFortressConfigurationRequest()
    {
        m_Type = -126;
    }

    //------------------------------------------------------------------------
    protected override void SerializeData()
    {
        base.SerializeData();
        Write( m_PlayerId );
        // Both values are untagged ints, so their order is the only thing that tells them apart.
        Write( m_Slot );
    }

    //------------------------------------------------------------------------
    protected override void DeSerializeData()
    {
        base.DeSerializeData();
        throw new System.NotSupportedException();
    }
}
