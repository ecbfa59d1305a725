/// <summary>
/// Buff kinds a boost can apply; XP is 0 and the others follow in order from 1.
/// </summary>
public enum BoostBuffType
{
    XP = 0,
    VC,
    HONOR,
    Defense,
    Offense,
}
