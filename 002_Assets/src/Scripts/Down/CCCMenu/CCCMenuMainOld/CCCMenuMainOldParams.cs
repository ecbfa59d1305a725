/*
 * Carries the flag that makes the main menu show an info popup on start.
 */
using UnityEngine;

internal class CCCMenuMainOldParams : CLogicParams
{
    public bool m_show;
    public CCCMenuMainOldParams()
        : this(false)
    {
    }

    public CCCMenuMainOldParams(bool showConnectionLost)
    {
        m_show = showConnectionLost;
    }
}
