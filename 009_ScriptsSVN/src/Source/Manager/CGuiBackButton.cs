/// <summary>
/// A button that the device's back key clicks too (the newest usable one of the screens that get input).
/// </summary>
public class CGuiBackButton : CGuiButton
{
}
