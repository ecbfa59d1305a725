/// <summary>
/// Decodes a list of fight records. DeSerializeData reads the base message data, then a count, then
/// that many fixed-layout records, each turned into a CCCBaseFight and stored in m_Fights. Writing
/// sends only the base message data and none of the fight fields.
/// </summary>
public class CCCGetFightsReply : CCCDynamicDataPluginMessage
{
    public int m_Count;
    public CCCBaseFight[] m_Fights;

    //------------------------------------------------------------------------
    public CCCGetFightsReply()
    {
        m_Type = -115;
    }

    //------------------------------------------------------------------------
    protected override void DeSerializeData()
    {
        base.DeSerializeData();

        // The count comes before the records and sets the array size, so a count of zero leaves
        // m_Fights as an empty array rather than null.
        m_Count = ReadInt();
        m_Fights = new CCCBaseFight[m_Count];
        for( int count = 0; count < m_Count; ++count )
        {
            m_Fights[count] = new CCCBaseFight();
            // The stream carries no field tags, so the reads must stay in exactly this order;
            // moving any line shifts every later value. The category arrives as a plain int and is
            // cast straight to FightCategory.
            m_Fights[count].Id = ReadInt();
            m_Fights[count].Category = ( FightCategory )ReadInt();
            m_Fights[count].StartTime = ReadTime();
            m_Fights[count].EndTime = ReadTime();
            m_Fights[count].WinnerId = ReadInt();
            m_Fights[count].LoserId = ReadInt();
            m_Fights[count].WinnerXp = ReadInt();
            m_Fights[count].LoserXp = ReadInt();
            m_Fights[count].WinnerShotsHit = ReadInt();
            m_Fights[count].LoserShotsHit = ReadInt();
            m_Fights[count].WinnerShotsMissed = ReadInt();
            m_Fights[count].LoserShotsMissed = ReadInt();
            m_Fights[count].WinnerTotalShots = ReadInt();
            m_Fights[count].LoserTotalShots = ReadInt();
            m_Fights[count].FirstHitPlayerId = ReadInt();
            m_Fights[count].FirstDestructionPlayerId = ReadInt();
            m_Fights[count].WinnerFortressConfigurationId = ReadInt();
            m_Fights[count].LoserFortressConfigurationId = ReadInt();
        }
    }

    //------------------------------------------------------------------------
    protected override void SerializeData()
    {
        base.SerializeData();
    }
}
