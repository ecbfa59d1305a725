/// <summary>
/// Request that sends one fight record to the dynamic data backend. After the request ID it writes
/// the category as an int, then each fight field in a fixed order.
/// </summary>
public class CCCAddFightRequest : CCCDynamicDataPluginMessage
{
	public CCCBaseFight m_Fight;

	public CCCAddFightRequest()
	{
		m_Type = CCCMessageTypes.C2CDynamicData_RQ_AddFight;
	}

	protected override void SerializeData()
	{	
		base.SerializeData();
		
		// This field order is the wire format, and m_Fight must be non-null when the message is
		// serialised.
		Write((int)m_Fight.Category);
		Write(m_Fight.StartTime);
		Write(m_Fight.EndTime);
		Write(m_Fight.WinnerId);
		Write(m_Fight.LoserId);
		Write(m_Fight.WinnerXp);
		Write(m_Fight.LoserXp);
		Write(m_Fight.WinnerHonour);
		Write(m_Fight.LoserHonour);
		Write(m_Fight.WinnerShotsHit);
		Write(m_Fight.LoserShotsHit);
		Write(m_Fight.WinnerShotsMissed);
		Write(m_Fight.LoserShotsMissed);
		Write(m_Fight.WinnerTotalShots);
		Write(m_Fight.LoserTotalShots);
		Write(m_Fight.FirstHitPlayerId);
		Write(m_Fight.FirstDestructionPlayerId);
		Write(m_Fight.WinnerFortressConfigurationId);
		Write(m_Fight.LoserFortressConfigurationId);
		Write(m_Fight.PlayingPlayer);
	}
}
