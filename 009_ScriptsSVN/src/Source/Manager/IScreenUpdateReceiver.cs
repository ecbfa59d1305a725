/// <summary>
/// Gets the screen update of the element it is set on (CGuiElement.ScreenUpdateReceiver).
/// </summary>
public interface IScreenUpdateReceiver
{
    void ScreenUpdate();
}
