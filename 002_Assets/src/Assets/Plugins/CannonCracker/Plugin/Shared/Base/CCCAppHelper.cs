/// <summary>
/// Helper for excludes in extern plugin code
/// </summary>
public class CCCAppHelper
{
    #region Exclude Plugins from build
    /// <summary>
    /// Each value maps to bit (value - 1) of the flags passed to IsEnabledPlugin. Bugsnag = 1 uses
    /// bit 0 and PlayGames = 7 uses bit 6.
    /// </summary>
    public enum PluginType
    {
        Bugsnag = 1,
        Logs = 2,
        FacebookComplete = 3,
        FacebookVisual = 4,
        LinePost = 5,
        Gamecenter = 6,
        PlayGames = 7,
    }

    /// <summary>
    /// Bits 0 and 1 switch Bugsnag and Logs on when set. Bits 2 to 6 switch their plugins off when
    /// set. Example: _flags = 5 sets bits 0 and 2, which gives Bugsnag true, Logs false,
    /// FacebookComplete false and FacebookVisual true.
    /// </summary>
    public static bool IsEnabledPlugin(int _flags, PluginType _type)
    {
        bool res = false;
        if (_type == PluginType.Bugsnag)
        {
            res = !((_flags & (int)(1 << 0)) == 0);
        }
        else if (_type == PluginType.Logs)
        {
            res = !(((_flags & (int)(1 << 1))) == 0);
        }
        else if (_type == PluginType.FacebookComplete)
        {
            res = (((_flags & (int)(1 << 2))) == 0);
        }
        else if (_type == PluginType.FacebookVisual)
        {
            res = (((_flags & (int)(1 << 3))) == 0);
        }
        else if (_type == PluginType.LinePost)
        {
            res = (((_flags & (int)(1 << 4))) == 0);
        }
        else if (_type == PluginType.Gamecenter)
        {
            res = (((_flags & (int)(1 << 5))) == 0);
        }
        else if (_type == PluginType.PlayGames)
        {
            res = (((_flags & (int)(1 << 6))) == 0);
        }

        // A type outside the enum matches no branch and returns false.
        return res;
    }
    #endregion
}
