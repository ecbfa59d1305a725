/// <summary>
/// Decides whether a button may be used (registered with CGuiButton.AddButtonFilter).
/// </summary>
public interface IGuiButtonFilter
{
    bool ButtonAllowed(CGuiButton _Button);
}
