/*
 * Request to store a fortress configuration in a slot, sent after the request ID as time, slot,
 * name, config bytes, AP, HP and vanity item IDs.
 */
using System;

public class CCCAddFortressConfigurationRequest : CCCDynamicDataPluginMessage
{
	public DateTime m_Time;
	public int m_Slot;
	public string m_Name;
	public int m_ConfigLen;
	public byte[] m_Config;
	public int m_TotalAp;
	public int m_TotalHp;
	public CCCBasePlayerComponent[] m_VanityItems;

	public CCCAddFortressConfigurationRequest()
	{
		m_Type = CCCMessageTypes.C2CDynamicData_RQ_AddFortressConfiguration;
	}

	protected override void SerializeData()
	{
		base.SerializeData();
		Write(m_Time);
		Write(m_Slot);
		Write(m_Name);
		Write(m_ConfigLen);
		// Only the first m_ConfigLen bytes of m_Config are sent, which matches the length written
		// just before.
		Write(m_Config, 0, m_ConfigLen);
		Write(m_TotalAp);
		Write(m_TotalHp);
		// A null array is written as a count of zero; a null item keeps its place as -1, e.g.
		// items with StaticId 7 and then null give 2, 7, -1.
		if (m_VanityItems != null)
		{
			Write(m_VanityItems.Length);
			foreach (CCCBasePlayerComponent item in m_VanityItems)
			{
				if (item == null)
				{
					Write(-1);
				}
				else
				{
					Write(item.StaticId);
				}
			}
		}
		else
		{
			Write(0);
		}
	}
}
