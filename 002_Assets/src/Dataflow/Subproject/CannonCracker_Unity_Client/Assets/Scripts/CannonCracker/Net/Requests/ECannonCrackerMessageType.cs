/// <summary>
/// Enum holding one message type value, for GetUserOnlineRequest.
/// </summary>
public enum ECannonCrackerMessageType
{
	GetUserOnlineRequest = -31
}
