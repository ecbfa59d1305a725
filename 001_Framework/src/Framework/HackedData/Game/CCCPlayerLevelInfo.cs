using System;

/// Helper class for player level calculation
public class CCCPlayerLevelInfo
{
	private int m_Xp ;
    /// <summary>
    /// -1 marks the level as not yet calculated; the Xp setter resets it to -1.
    /// </summary>
    private int m_Level = -1;
    private int m_XpThisLevel = -1;
    private int m_XpNeededThisLevel = -1;
	private int m_XpTotalNeededNextLevel = -1 ;

	/// the total needed xp of the next level
	public int XpTotalNeededNextLevel{ get { if ( m_Level < 0 ) CalcValues( m_Xp ) ; return m_XpTotalNeededNextLevel ; } }
	
	/// xp earned for the current shown level
    public int XpThisLevel { get { if ( m_Level < 0 ) CalcValues(m_Xp); return m_XpThisLevel; } }
    
    /// total needed xp for the component level
    public int XpNeededThisLevel { get { if ( m_Level < 0 ) CalcValues(m_Xp); return m_XpNeededThisLevel; } }

	/// percentage of the player level progress
	public float PercentLevelDone{ get { return ( float ) XpThisLevel / ( float ) XpNeededThisLevel ; } }

	/// the total amount of player xp
    public int Xp { get { return m_Xp; } set { m_Level = -1; m_Xp = value; } }
	/// the total player level
    public int Level { get { if (m_Level >= 0)return m_Level; m_Level=CalcValues(m_Xp); return m_Level; } }

    /// <summary>
    /// Steps up one level at a time until the Xp is used up. Example with XPSizeOfNumbers 10,
    /// XPGrowthLevelUp 2 and base 0: levels need 100 and then 400. Xp 450 gives level 2, 350 of
    /// 400, and a next-level total of 500.
    /// </summary>
    private int CalcValues(int m_Xp)
    {
        int XpTemp = m_Xp;
        int Level = 0;
		m_XpTotalNeededNextLevel = 0 ;
		
        while (XpTemp >= 0)
        {
            Level++;
			CCCBaseConfiguration _Config = CCCBaseConfiguration .Instance ;
            m_XpNeededThisLevel = (int)(Math.Pow(Level * _Config .XPSizeOfNumbers,_Config .XPGrowthLevelUp) + _Config.XPBaseXpLevelUp);
            m_XpThisLevel = XpTemp;
            XpTemp = XpTemp - m_XpNeededThisLevel;
			m_XpTotalNeededNextLevel += m_XpNeededThisLevel ;
			// At MaxPlayerLevel the loop stops even when Xp is left over, and the next-level total
			// becomes int.MaxValue.
			if ( Level == CCCBaseConfiguration.Instance.MaxPlayerLevel ) { m_XpTotalNeededNextLevel = int.MaxValue ; break ; }
        }
        return Level;
    }
}
