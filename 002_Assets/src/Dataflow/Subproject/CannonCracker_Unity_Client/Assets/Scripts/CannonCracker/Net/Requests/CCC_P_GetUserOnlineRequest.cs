
/// <summary>
/// Builds a social-plugin request: serializing writes the count of m_UserIds, then each id in
/// order; m_UserIds must be set first, and deserialization reads nothing.
/// </summary>
public class CCCGetUserOnlineRequest : CPluginMessage
{
	public int[] m_UserIds;
	
	public CCCGetUserOnlineRequest() : base()
	{
		m_Type = (int)ECannonCrackerMessageType.GetUserOnlineRequest;
		m_eTargetPlugin = ETargetPlugin.DynamicData;
		m_PluginId = (int)EDynamicDataPlugins.DDM_18_Social;
	}

	protected override void SerializeData()
	{
		Write(m_UserIds.Length);
		foreach (int userId in m_UserIds)
		{
			Write(userId);
		}
	}

	protected override void DeSerializeData()
	{
	}
}
