/// <summary>
/// Carries the id of the player whose fortress the visit popup requests.
/// </summary>
public class CCCPopupVisitPlayerFortressParams : CCCPopupRequesterParams 
{
	public int								m_PlayerId;
}
