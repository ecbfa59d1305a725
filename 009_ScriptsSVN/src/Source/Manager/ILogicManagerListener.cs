/// <summary>
/// Gets a logic's manager actions and its update and post-update calls.
/// </summary>
public interface ILogicManagerListener
{
    void OnLogicAction(CLogic _Logic, CLogicManager.EAction _Action);
    void OnLogicUpdate(CLogic _Logic);
    void OnLogicPostUpdate(CLogic _Logic);
}
