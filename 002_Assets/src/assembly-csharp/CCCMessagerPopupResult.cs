/*
 * Result handed to the messager manager when its popup closes with OK or CANCEL.
 */
using UnityEngine;

public class CCCMessagerPopupResult : CLogicResult
{
    public enum EResult
    {
        OK,
        CANCEL,

        EOL
    }

    public EResult m_ePopupResult;

    public CCCMessagerPopupResult(EResult _Result)
    {
        m_ePopupResult = _Result;
    }
}
