/// <summary>
/// Added by the standalone start; nothing asks it for anything.
/// </summary>
public class CScreenManager : CDralaviaManagerBase
{
}
