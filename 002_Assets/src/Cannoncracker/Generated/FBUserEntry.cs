/// <summary>
/// Holds one user's ID, honour, Facebook ID and level. DeSerializeData reads them as int, int,
/// long, int in that order, and the stream must match that order. Fields that are never read keep
/// their defaults, int.MinValue or 0.
/// </summary>
public class FBUserEntry
{
	public FBUserEntry()
	{
	}

	public void DeSerializeData(System.IO.MemoryStream _MS)
	{
		this.m_UserId = CUtils.ReadFromStreamInt(_MS);
		this.m_Honour = CUtils.ReadFromStreamInt(_MS);
		this.m_FacebookId = CUtils.ReadFromStreamLong(_MS);
		this.m_Level = CUtils.ReadFromStreamInt(_MS);
	}
	
	public int			m_UserId		= int.MinValue;
	
	public int			m_Honour		= int.MinValue;
	
	public long			m_FacebookId	= 0;
	
	public int			m_Level			= int.MinValue;
}
