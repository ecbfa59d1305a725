/// <summary>
/// Where a progress bar's fill starts: at the bar's start edge or around its centre.
/// </summary>
public enum EVertMode
{
    EDGE = 0,
    CENTER = 1,

    Normal = EDGE,
    Bottom = EDGE,
    TOP = EDGE,
    MID_TO_BOT = EDGE,
    FILL_TRUNCATE = EDGE,
    MODE_STRETCH = EDGE,
    Repeat = EDGE,
    Center = CENTER,
    E_VERT_MODE_CENTERED_Y = CENTER,
}
