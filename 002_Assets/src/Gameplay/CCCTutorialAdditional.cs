/*
 * Extends a tutorial with a numeric identifier and saves its Active flag and trigger states. The
 * V2 format writes a count and a per-trigger key, so saved states are matched by key rather than
 * by list order.
 */
using System.IO;
using Dralavia.Xml;

public class CCCTutorialAdditional : CCCTutorial
{
	private int m_Identifier;
	
	public CCCTutorialAdditional( XmlNode _Node ) : base(_Node)
	{
		var refAttrib = _Node.Attributes;
		var go = refAttrib.GetNamedItem("identifier");

		// A missing identifier, or the value "additional", leaves it at 0.
		if ( go != null && go.InnerText != "additional")
		{
			m_Identifier = System.Convert.ToInt32(go.InnerText);
		}
	}
	
	public int Identifier
	{
		get
		{
			return m_Identifier;
		}
	}
	
	public void Serialize(MemoryStream _Ms)
	{
		CUtils.WriteToStream(_Ms, Active);
		CUtils.WriteToStream(_Ms, m_Triggers.Count);
		foreach (CTrigger trigger in Triggers)
		{
			trigger.Serialize(_Ms);
		}
	}
	
	/// <summary>
	/// Reads one flag per current trigger with no count, so the saved triggers must match this list
	/// in number and order.
	/// </summary>
	public void DeSerialize_V1(MemoryStream _Ms)
	{
		Active = CUtils.ReadFromStreamBool(_Ms);
		foreach (CTrigger trigger in Triggers)
		{
			trigger.DeSerialize_V1(_Ms);
		}
	}
	
	public void DeSerialize_V2(MemoryStream _Ms)
	{
		Active = CUtils.ReadFromStreamBool(_Ms);
		var numTriggers = CUtils.ReadFromStreamInt(_Ms);
		for (int i = 0; i < numTriggers; ++i)
		{
			int triggerHash = CUtils.ReadFromStreamInt(_Ms);
			// An unknown key still has its flag consumed by Skip_V2, so the next record starts at
			// the right byte.
			CTrigger trigger = GetTrigger(triggerHash);
			if (trigger != null)
			{
				trigger.DeSerialize_V2(_Ms);
			}
			else
			{
				CTrigger.Skip_V2(_Ms);
			}
		}
	}
	
	private CTrigger GetTrigger(int triggerHash)
	{
		for (int i = 0; i < m_Triggers.Count; ++i)
		{
			if (m_Triggers[i].GetHashCode () == triggerHash)
			{
				return m_Triggers[i];
			}
		}
		return null;
	}
	
	/// <summary>
	/// Reads one whole saved record without an instance, for records that have no tutorial to load
	/// into.
	/// </summary>
	internal static void Skip_V2(MemoryStream _ms)
	{
		CUtils.ReadFromStreamBool(_ms);
		var numTriggers = CUtils.ReadFromStreamInt(_ms);
		for (int i = 0; i < numTriggers; ++i)
		{
			CUtils.ReadFromStreamInt(_ms); // skip hash
			CTrigger.Skip_V2(_ms);
		}
	}
}
