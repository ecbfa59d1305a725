/// <summary>
/// Shows the app-rating message box and reacts to its four buttons. "BtnOk" and "BtnNo" both clear
/// CCCMemoryDB.AppRatingActive and set the MiscFlags dirty bit so the change is saved. "BtnOk" then
/// opens the Google Play link. "BtnNo" instead opens a follow-up requester whose OK result leads
/// OnRequester to open the feedback link. "BtnLater" and "BtnClose" only close the popup and leave
/// AppRatingActive unchanged. Each branch removes this logic before any link or follow-up popup.
/// </summary>
public class CCCPopupAppRating : CLogicGui
{
    public CCCPopupAppRating()
    {
        GuiScene = "Scn_Messagebox_AppRating";
    }

    public override void OnStart()
    {
        base.OnStart();
    }

    public override void OnGuiButtonReleased(CGuiButton _Button, string _EventIdentifier)
    {
        if (_EventIdentifier == "BtnOk")
        {
            CCCMemoryDB.AppRatingActive = false;
            CCCMemoryDB.Dirty |= DirtyFlags.MiscFlags;
            UnityEngine.Application.OpenURL(CCCBaseConfiguration.Instance.LinkGooglePlay);
            CLogicManager.Instance.RemoveLogic(this);
        }
        else if (_EventIdentifier == "BtnNo")
        {
            CCCMemoryDB.AppRatingActive = false;
            CCCMemoryDB.Dirty |= DirtyFlags.MiscFlags;
            CLogicManager.Instance.RemoveLogic(this);

            // Only the left OK and Cancel buttons are shown; OnRequester receives true for OK and
            // then opens the feedback URL.
            CCCPopupRequesterParams logicParams = new CCCPopupRequesterParams()
            {
                m_PopupMessage = CDralaviaLocaManager.GetInstance().Get(96),
                m_PopupHeadline = CDralaviaLocaManager.GetInstance().Get(95),
                m_Identifier = "RatingRequest",
                m_bShowCancel = true,
                m_bShowOKLeft = true,
                m_bShowOK = false,
                m_Callback = OnRequester,

                m_bIsErrorScreen = false
            };

            CLogicManager.Instance.AddLogicExclusive<CCCPopupRequester>(logicParams);
        }
        else if (_EventIdentifier == "BtnLater" || _EventIdentifier == "BtnClose")
        {
            // AppRatingActive is not cleared here, unlike the OK and No branches.
            CLogicManager.Instance.RemoveLogic(this);
        }
    }

    public static void OnRequester(bool _result)
    {
        if (_result)
        {
            UnityEngine.Application.OpenURL(CCCBaseConfiguration.Instance.LinkRatingFeedback);
        }
    }
}
