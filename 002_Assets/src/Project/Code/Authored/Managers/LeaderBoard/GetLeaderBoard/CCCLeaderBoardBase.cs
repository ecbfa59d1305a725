/// <summary>
/// Abstract cached leaderboard entry holding the change callback; subclasses must merge refresh and
/// search replies.
/// </summary>
public abstract class CCCLeaderBoardBase : CCCCachedEntryBase{	
	public ILeaderBoardCallback m_Callback	= null;
	
	public CCCLeaderBoardBase(float _fTimeOut) : base(_fTimeOut){
	}
	
	public abstract void JoinSearchResult(CPluginMessage _Msg);
	public abstract void UpdateFromMessage(float _CurrentTime, CPluginMessage _Msg);
}
