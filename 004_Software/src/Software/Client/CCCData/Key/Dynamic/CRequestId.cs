/// <summary>
/// Hands out request ids counting up from zero, resetting to zero at int.MaxValue.
/// </summary>
internal class CRequestId
{
	static private int s_CurrentRequestId = 0;
	
	static internal int GetRequestId()
	{
		if (s_CurrentRequestId == int.MaxValue)
		{
			s_CurrentRequestId = 0;
		}
		return s_CurrentRequestId++;
	}
}
