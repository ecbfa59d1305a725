/// <summary>
/// Builds a fight query. SerializeData writes the base data, then the player id, the maximum count
/// and the category; reading adds nothing beyond the base fields.
/// </summary>
public class CCCGetFightsRequest : CCCDynamicDataPluginMessage
{
    public int m_PlayerId;
    public int m_Max;
    public FightCategory m_Category;

    //------------------------------------------------------------------------
    public CCCGetFightsRequest()
    {
        m_Type = -116;
    }

    //------------------------------------------------------------------------
    protected override void DeSerializeData()
    {
        base.DeSerializeData();
    }

    //------------------------------------------------------------------------
    protected override void SerializeData()
    {
        base.SerializeData();
        Write( m_PlayerId );
        Write( m_Max );
        // The category enum goes out as its underlying int value.
        Write( ( int )m_Category );
    }
}
