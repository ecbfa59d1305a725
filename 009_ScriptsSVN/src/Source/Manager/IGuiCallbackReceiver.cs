/// <summary>
/// Receives the events of GUI buttons and elements.
/// </summary>
public interface IGuiCallbackReceiver
{
    void OnGuiEvent(string _EventName, bool _bEventStart);
    void OnGuiButtonEvent(CGuiButton _Button, CStateObjects.EState _eState, string _EventIdentifier);
}
