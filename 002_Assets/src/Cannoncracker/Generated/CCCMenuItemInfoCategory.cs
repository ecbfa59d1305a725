/// <summary>
/// Categories of information a menu item can show, numbered 0 to 4.
/// </summary>
public enum CCCMenuItemInfoCategory
{
    Defense,
    Anchorpoints,
    Buildslots,
    Attackpoints,
    Reloadtime
}
