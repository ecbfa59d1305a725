/*
 * Builds one achievement from an XML node: its id, name id and icon name, plus one sub-achievement
 * per child node, sorted by priority. Progress events go to every sub-achievement, and the
 * achievement reports whether any of them returned true. Saved state is written as the id, a count
 * and each sub-achievement in order. It is read back by matching sub-achievement ids, so unknown
 * entries can be skipped.
 */
using Dralavia.Xml;
using System;
using System.IO;
using UnityEngine;

public class CCCAchievement
{
	private string m_IconName = string.Empty;

	private int m_NameId = -1;

	private int m_Id = -1;

	private CCCSubAchievement[] m_SubAchievements;

	public string IconName
	{
		get
		{
			return m_IconName;
		}
	}

	public int NameId
	{
		get
		{
			return m_NameId;
		}
	}

	public int Id
	{
		get
		{
			return m_Id;
		}
	}

	public CCCAchievement(XmlNode _Achievement)
	{
		// Missing attributes keep the defaults of -1 and an empty name; a non-numeric id or name
		// makes Convert.ToInt32 throw.
		XmlAttributeCollection attributes = _Achievement.Attributes;
		XmlNode attribute = attributes.GetNamedItem("id");
		if (attribute != null)
		{
			m_Id = Convert.ToInt32(attribute.InnerText);
		}
		attribute = attributes.GetNamedItem("name");
		if (attribute != null)
		{
			m_NameId = Convert.ToInt32(attribute.InnerText);
		}
		attribute = attributes.GetNamedItem("icon");
		if (attribute != null)
		{
			m_IconName = attribute.InnerText;
		}
		int index = 0;
		m_SubAchievements = new CCCSubAchievement[_Achievement.ChildNodes.Count];
		foreach (XmlNode childNode in _Achievement.ChildNodes)
		{
			m_SubAchievements[index] = new CCCSubAchievement(childNode, this);
			index++;
		}
		// Array.Sort is not stable, so sub-achievements with equal priority keep no defined order.
		Array.Sort(m_SubAchievements, CompareByPriority);
	}

	public static int CompareByPriority(CCCSubAchievement _l, CCCSubAchievement _r)
	{
		if (_l.m_Priority < _r.m_Priority)
		{
			return -1;
		}
		if (_l.m_Priority > _r.m_Priority)
		{
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Returns the first sub-achievement in priority order that is active or ready to claim, or
	/// null if there is none.
	/// </summary>
	public CCCSubAchievement GetActiveSubAchievement()
	{
		for (int i = 0; i < m_SubAchievements.Length; i++)
		{
			if (m_SubAchievements[i].m_eState == CCCSubAchievement.EState.Active || m_SubAchievements[i].m_eState == CCCSubAchievement.EState.ReadyToClaim)
			{
				return m_SubAchievements[i];
			}
		}
		return null;
	}

	public CCCSubAchievement[] GetSubAchievements()
	{
		return m_SubAchievements;
	}

	public CCCSubAchievement GetLastSubAchievement()
	{
		if (m_SubAchievements != null && m_SubAchievements.Length > 0)
		{
			return m_SubAchievements[m_SubAchievements.Length - 1];
		}
		return null;
	}

	/// <summary>
	/// Every sub-achievement receives the event; there is no early exit after the first true.
	/// </summary>
	public bool OnAbsoluteEvent(string _EventName, int _Value)
	{
		bool result = false;
		for (int i = 0; i < m_SubAchievements.Length; i++)
		{
			result |= m_SubAchievements[i].OnAbsoluteEvent(_EventName, _Value);
		}
		return result;
	}

	public bool OnRelativeEvent(string _EventName)
	{
		return OnRelativeEvent(_EventName, 1);
	}

	public bool OnRelativeEvent(string _EventName, int _Value)
	{
		bool result = false;
		for (int i = 0; i < m_SubAchievements.Length; i++)
		{
			result |= m_SubAchievements[i].OnRelativeEvent(_EventName, _Value);
		}
		return result;
	}

	public CCCSubAchievement FirstClaimable()
	{
		for (int i = 0; i < m_SubAchievements.Length; i++)
		{
			if (m_SubAchievements[i].IsClaimable())
			{
				return m_SubAchievements[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Older format without ids: entries are read in the current priority order, one per
	/// sub-achievement.
	/// </summary>
	public void DeSerialize_V1(MemoryStream _ms)
	{
		for (int i = 0; i < m_SubAchievements.Length; i++)
		{
			m_SubAchievements[i].DeSerialize_V1(_ms);
		}
	}

	/// <summary>
	/// Reading starts at the count, so the achievement id that Serialize writes first must already
	/// have been consumed. Entries whose ids are not present here are skipped, which keeps the
	/// stream aligned.
	/// </summary>
	public void DeSerialize_V3(MemoryStream _ms)
	{
		int subAchievementCount = CUtils.ReadFromStreamInt(_ms);
		for (int i = 0; i < subAchievementCount; i++)
		{
			int subAchievementId = CUtils.ReadFromStreamInt(_ms);
			CCCSubAchievement subAchievement = GetSubAchievement(subAchievementId);
			if (subAchievement != null)
			{
				subAchievement.DeSerialize_V3(_ms);
			}
			else
			{
				CCCSubAchievement.Skip_V3(_ms);
			}
		}
	}

	/// <summary>
	/// Consumes one achievement's saved sub-achievement data without needing an instance, reading
	/// each id and skipping its body.
	/// </summary>
	public static void Skip_V3(MemoryStream _ms)
	{
		int subAchievementCount = CUtils.ReadFromStreamInt(_ms);
		for (int i = 0; i < subAchievementCount; i++)
		{
			CUtils.ReadFromStreamInt(_ms);
			CCCSubAchievement.Skip_V3(_ms);
		}
	}

	private CCCSubAchievement GetSubAchievement(int _Id)
	{
		for (int i = 0; i < m_SubAchievements.Length; i++)
		{
			if (m_SubAchievements[i].m_Id == _Id)
			{
				return m_SubAchievements[i];
			}
		}
		return null;
	}

	public void Serialize(MemoryStream _ms)
	{
		CUtils.WriteToStream(_ms, m_Id);
		CUtils.WriteToStream(_ms, m_SubAchievements.Length);
		for (int i = 0; i < m_SubAchievements.Length; i++)
		{
			m_SubAchievements[i].Serialize(_ms);
		}
	}

	/// <summary>
	/// Also returns true when there are no sub-achievements.
	/// </summary>
	public bool IsFinished()
	{
		for (int i = 0; i < m_SubAchievements.Length; i++)
		{
			if (!m_SubAchievements[i].IsFinished())
			{
				return false;
			}
		}
		return true;
	}
}
