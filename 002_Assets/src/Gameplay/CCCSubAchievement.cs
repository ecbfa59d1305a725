/*
 * Tracks one step of an achievement. The step's condition name, target and rewards come from an
 * XML node, and its progress and state are saved to and restored from a MemoryStream. Events whose
 * name matches m_Condition move m_CurrentValue. When it reaches m_Value, the step becomes
 * ReadyToClaim, is reported through CSocialGamingManager, and marks CCCAchievementManager dirty.
 * Claim then hands out the rewards once.
 */
using System.IO;
using Dralavia.Xml;
using System;
public class CCCSubAchievement
{
	/// <summary>
	/// The event and claim methods only move a step forward: Open, then ReadyToClaim, then Claimed.
	/// Active shares value 0 with Open.
	/// </summary>
	public enum EState
	{
		Open = 0,
		ReadyToClaim = 1,
		Claimed = 2,
		EOL = 3,
		Active = Open,
	}

	public string m_Condition;
	public int m_Value;
	public int m_CurrentValue;
	public int m_RewardRC;
	public int m_RewardVC;
	public int m_RewardXP;
	public int m_DescriptionTextId;
	public float m_Priority;

	public EState m_eState;
	
	public int m_Id;
	public CCCAchievement m_AchievementParent;
	
	/// <summary>
	/// Every attribute is optional, and a missing one leaves its field at 0 or null. A present but
	/// non-numeric value makes Convert throw. Priority alone is parsed with the invariant culture,
	/// so "0.5" reads the same in every locale.
	/// </summary>
	public CCCSubAchievement(XmlNode _SubAchievement, CCCAchievement _parent)
	{
		m_eState = EState.Open;
		m_CurrentValue = 0;
		
		m_AchievementParent = _parent;
		
		var attr = _SubAchievement.Attributes;
		var item = attr.GetNamedItem("condition");
		if (item != null)
		{
			m_Condition = item.InnerText;	
		}
		item = attr.GetNamedItem("id");
		if (item != null)
		{
			m_Id = Convert.ToInt32(item.InnerText);
		}
		item = attr.GetNamedItem("value");
		if (item != null)
		{
			m_Value = Convert.ToInt32(item.InnerText);
		}
		item = attr.GetNamedItem("reward_rc");
		if (item != null)
		{
			m_RewardRC = Convert.ToInt32(item.InnerText);	
		}
		item = attr.GetNamedItem("reward_vc");
		if (item != null)
		{
			m_RewardVC = Convert.ToInt32(item.InnerText);	
		}
		item = attr.GetNamedItem("reward_xp");
		if (item != null)
		{
			m_RewardXP = Convert.ToInt32(item.InnerText);	
		}
		item = attr.GetNamedItem("priority");
		if (item != null)
		{
			m_Priority = Convert.ToSingle(item.InnerText, System.Globalization.CultureInfo.InvariantCulture);	
		}
		item = attr.GetNamedItem("description");
		if (item != null)
		{
			m_DescriptionTextId = Convert.ToInt32(item.InnerText);
		}
	}
    
    public String State
    {
        get
        {
            return m_eState.ToString();
        }
    }
	
	/// <summary>
	/// Reads the two ints that Serialize writes after m_Id: progress, then state. The caller must
	/// already have consumed the id.
	/// </summary>
	public void DeSerialize_V1(MemoryStream _ms)
	{
		m_CurrentValue = CUtils.ReadFromStreamInt(_ms);
		var eState = CUtils.ReadFromStreamInt(_ms);
		m_eState = (EState)eState;		
	}
    
	public void DeSerialize_V3(MemoryStream _ms)
    {
        m_CurrentValue = CUtils.ReadFromStreamInt(_ms);
        var eState = CUtils.ReadFromStreamInt(_ms);
        m_eState = (EState)eState;		
    }
    
	/// <summary>
	/// Consumes the same two ints without an instance, so the stream stays aligned past a record
	/// that is not loaded.
	/// </summary>
	public static void Skip_V3(MemoryStream _ms)
    {
        CUtils.ReadFromStreamInt(_ms);
        CUtils.ReadFromStreamInt(_ms);
    }
	
	public void Serialize(MemoryStream _ms)
	{
        CUtils.WriteToStream(_ms, m_Id);
		CUtils.WriteToStream(_ms, m_CurrentValue);
		CUtils.WriteToStream(_ms, (int)m_eState);
	}
	
	/// <summary>
	/// Returns true whenever the name matches, even when the step is no longer Open and nothing
	/// changes. The value replaces progress, so a smaller one lowers it.
	/// </summary>
	public bool OnAbsoluteEvent(string _EventName, int _Value)
	{
		if(m_Condition == _EventName)
		{
			if(m_eState == EState.Open)
			{
				m_CurrentValue = _Value;
				this.CheckCondition();
			}
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Suppose m_Value is 10 and progress is 7. An event of 5 gives 12, which CheckCondition clamps
	/// to 10 before setting ReadyToClaim.
	/// </summary>
	public bool OnRelativeEvent(string _EventName, int _Value)
	{
		if(m_Condition == _EventName)
		{
			if(m_eState == EState.Open)
			{
				m_CurrentValue += _Value;
				this.CheckCondition();
			}
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// The state is set before reporting because ReportToSocialGamingPortal refuses Open steps.
	/// </summary>
	private void CheckCondition()
	{
		switch(m_eState)
		{
			case EState.Open:
				if(m_CurrentValue >= m_Value)
				{
					m_CurrentValue = m_Value;
					m_eState = EState.ReadyToClaim;
                    ReportToSocialGamingPortal();
                    CCCAchievementManager.Instance.SetDirty();
				}
				break;
		}
	}

	public bool IsClaimable()
	{
		return m_eState == EState.ReadyToClaim;
	}
	
	public bool IsFinished()
	{
		return m_eState == EState.Claimed;
	}
	
	/// <summary>
	/// Only the first call in ReadyToClaim pays out. Every other call returns false with all three
	/// outputs set to 0.
	/// </summary>
	public bool Claim(out int _VC, out int _RC, out int _XP)
	{
		if(m_eState == EState.ReadyToClaim)
		{
			_VC = m_RewardVC;
			_RC = m_RewardRC;
			_XP = m_RewardXP;
			
			m_eState = EState.Claimed;
			
			CCCAchievementManager.Instance.SetDirty();
			
			return true;
		}
		else
		{
			_VC = 0;
			_RC = 0;
			_XP = 0;
			return false;
		}
	}
	
	public string GetDescriptionText()
	{
		return CDralaviaLocaManager.GetInstance().Get(m_DescriptionTextId, m_Value);
	}
    
    /// <summary>
    /// Returns true only when a report is sent; a missing manager or parent yields false. The key
    /// is the parent Id times 10 plus m_Id, so parent 4 with step 2 looks up entry 42.
    /// </summary>
    public bool ReportToSocialGamingPortal()
    {
        if(m_eState == EState.Claimed || m_eState == EState.ReadyToClaim)
        {
            CDralaviaDebug.Log("ReportToSocialGamingPortal");
            if(CSocialGamingManager.Instance != null)
            {
                if(m_AchievementParent != null)
                {
                    EAchievement eAchievement = (EAchievement)(m_AchievementParent.Id*10 + m_Id);
                    CDralaviaDebug.Log("Report: " + eAchievement + "; idx: " + (int)eAchievement);
                    CSocialGamingManager.Instance.ReportAchievement(CCCGlobals.Achievements[eAchievement]);
                    return true;
                }
                else
                {
                    CDralaviaDebug.LogError("achievement parent null");
                }
            }
        }
        else
        {
            CDralaviaDebug.Log("ReportToSocialGamingPortal: achievement not reported; state " + m_eState);
        }
        return false;
    }
}
