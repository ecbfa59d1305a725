/// <summary>
/// Enum holding the message id for PM_S_BridafenVcmBalanceReply.
/// </summary>
public enum CCCMessageId
{
	PM_S_BridafenVcmBalanceReply = -119
}
