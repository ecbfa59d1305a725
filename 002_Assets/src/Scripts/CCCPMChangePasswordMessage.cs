/// <summary>
/// Plugin message pair for a password change: the request writes the new password and then the
/// send-email flag, and the reply carries no payload, so it reads nothing back.
/// </summary>
public class CCCPMChangePasswordReply : CPluginMessage
{
    public CCCPMChangePasswordReply()
	{
		m_Type = -36;
        m_eTargetPlugin = ETargetPlugin.ePluginClient;
	}

	protected override void DeSerializeData()
	{
	}

	protected override void SerializeData()
	{
		// not used
	}
}

public class CCCPMChangePasswordRequest : CPluginMessage
{
    public string m_NewPassword;

	public bool m_SendEmail;

	public CCCPMChangePasswordRequest()
	{
		m_Type = -37;
        m_eTargetPlugin = ETargetPlugin.ePluginClient;
	}

	protected override void DeSerializeData()
	{
		// not used
	}

	protected override void SerializeData()
	{
		// These writes set the wire order, so the receiver must read the string before the bool.
		Write(m_NewPassword);
		Write(m_SendEmail);
    }
}
