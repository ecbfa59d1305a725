/// <summary>
/// Integer message type codes in pairs of _RE_ and _RQ_ ids, where each _RQ_ code is one below its
/// _RE_ partner. For example, FileCheck has _RE_ -50 and _RQ_ -51.
/// </summary>
public static class CCCMessageTypes
{
	public const int C2STransport_ExchangeShapeTeaser_RE_FileCheck = -50;
	public const int C2STransport_ExchangeShapeTeaser_RQ_FileCheck = -51;
	public const int C2STransport_ExchangeShapeTeaser_RE_FileContents = -52;
	public const int C2STransport_ExchangeShapeTeaser_RQ_FileContents = -53;
	public const int C2CDynamicData_RE_AddFight = -117;
	public const int C2CDynamicData_RQ_AddFight = -118;
	public const int C2CDynamicData_RE_AddPlayerComponent = -121;
	public const int C2CDynamicData_RQ_AddPlayerComponent = -122;
	public const int C2CDynamicData_RE_AddFortressConfiguration = -123;
	public const int C2CDynamicData_RQ_AddFortressConfiguration = -124;
}
