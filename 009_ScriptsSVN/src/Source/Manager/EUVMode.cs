/// <summary>
/// How a progress bar's texture follows its fill: stretched, cut off or repeated.
/// </summary>
public enum EUVMode
{
    STRETCH = 0,
    CROP = 1,
    REPEAT = 2,

    Stretch = STRETCH,
    MODE_STRETCH = STRETCH,
    E_UV_MODE_FILL_X_SCALED = STRETCH,
    Clamp = CROP,
    FILL_TRUNCATE = CROP,
    Bottom = CROP,
    Repeat = REPEAT,
}
