/// <summary>
/// Popup headline identifiers stored as short, valued 3100 and 3101.
/// </summary>
public enum PopupHeadlines : short
{
    SURE_BACK = 3100,
    MPGIVEUP = 3101
}
