/// <summary>
/// Passes the CCCTutorial whose texts, arrows and images the popup shows.
/// </summary>
internal class CCCPopupTutorialParams : CLogicParams
{
	public CCCTutorial		m_Tutorial;
}
