/// <summary>
/// Told when a button of its group is selected or deselected (CGuiButton.GroupCallback).
/// </summary>
public interface CGuiButtonGroupCallback
{
    void OnSelection(CGuiButton _Button, bool _bSelected);
}
