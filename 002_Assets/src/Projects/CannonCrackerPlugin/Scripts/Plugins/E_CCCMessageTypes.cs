/// <summary>
/// Two message types for a first login, with the ids -20 and -21.
/// </summary>
public enum E_CCCMessageTypes
{
	RC_FirstLogin_V2 = -20,
	RQ_FirstLogin_V2 = -21
}
