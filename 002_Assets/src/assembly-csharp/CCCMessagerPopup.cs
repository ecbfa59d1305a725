/*
 * Requester popup for messager messages, shown in the "PopupRequester" scene. When OK or Cancel is
 * released, it reports the matching result to the messager manager and removes itself. Other
 * buttons are ignored, and the base release handler is not called.
 */
using UnityEngine;

public class CCCMessagerPopup : CCCPopupRequester
{
    public CCCMessagerPopup()
    {
        GuiScene = "PopupRequester";
        m_ShowLoadingScreen = false;
    }

    public override void OnGuiButtonReleased(CGuiButton _Button, string _EventIdentifier)
    {
        if (_EventIdentifier == "BtnOk")
        {
            CCCMessagerManager.Instance.PopupClosing(new CCCMessagerPopupResult(CCCMessagerPopupResult.EResult.OK));
            CLogicManager.Instance.RemoveLogic(this);
        }

        if (_EventIdentifier == "BtnCancel")
        {
            CCCMessagerManager.Instance.PopupClosing(new CCCMessagerPopupResult(CCCMessagerPopupResult.EResult.CANCEL));
            CLogicManager.Instance.RemoveLogic(this);
        }
    }
}
