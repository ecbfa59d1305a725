/// <summary>
/// Message type codes for the reset-progress and news query requests and replies.
/// </summary>
public enum EType
{
	CCCResetCompleteProgressReply = -24,
	CCCResetCompleteProgressRequest = -25,
	CCCQueryNewsReply = -28,
	CCCQueryNewsRequest = -29
}
