/// <summary>
/// Logic parameters carrying one gameEndMode flag, which stays false unless the caller sets it.
/// </summary>
public class CMenuCreditsParams : CLogicParams
{
    public CMenuCreditsParams()
    {
        gameEndMode = false;
    }
	
	public bool gameEndMode { get; set; }
}
