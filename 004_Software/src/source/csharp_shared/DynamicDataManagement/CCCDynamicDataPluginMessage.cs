/// <summary>
/// Message for Dynamic Data Plugin
/// </summary>
public class CCCDynamicDataPluginMessage :  CPluginMessage
{
	/// <summary>
	/// The shown derived messages call the base methods first, so this int leads each payload in
	/// both directions.
	/// </summary>
	public int m_RequestId;
 
	public CCCDynamicDataPluginMessage() : base()
	{
		m_PluginId = (int)CConnectionPlugin.PluginIds.DynamicData;
		// Sends every message of this family to the DynamicData plugin on the backend.
		m_eTargetPlugin = ETargetPlugin.BackendPlugin;
	}

	protected override void DeSerializeData()
	{
		m_RequestId = ReadInt();
	}

	protected override void SerializeData()
	{
		Write(m_RequestId);
	}
}
