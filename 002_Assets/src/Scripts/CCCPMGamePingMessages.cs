/*
 * Round-trip ping to the game plugin: the sender writes Time.time, the echo reads that value back,
 * and the difference is logged as latency.
 */
using UnityEngine;


public class CCCPMGamePingOther : CPluginMessage
{
	public float m_TimeStamp;
	
	public CCCPMGamePingOther()
	{
		m_eTargetPlugin = ETargetPlugin.ePluginGame;
		
		m_Type = -3;
        m_PluginId = 102;
	}
	
	protected override void SerializeData()
	{
		Write(m_TimeStamp);
	}
	
	protected override void DeSerializeData()
	{
		m_TimeStamp = ReadFloat();
		
		// For example, a ping sent at 12.0 and read back at 12.25 logs 0.25s.
		CDralaviaDebug.LogWarning("Ping Reply took: " + (Time.time - m_TimeStamp) + "s", CDralaviaLogType.Network);
	}
}
