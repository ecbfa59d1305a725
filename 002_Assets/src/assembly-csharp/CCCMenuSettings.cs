/*
 * Runs the options screen. On start it finds the screen's buttons, sets their initial states and
 * web-view links, parks the sliding button panel at its middle fade value and clips that panel to
 * a frame. Button presses toggle music and effects mute. Button releases switch panels, open child
 * popups or web views, and log in or out of Facebook. Logout, progress reset and account editing
 * go through confirmation popups, and their identifiers come back through OnChildLogicRemoved,
 * which carries out the confirmed action. Holding the music button for five seconds swaps the info
 * text for the detailed build string.
 */
using System;
using UnityEngine;

class CCCMenuSettings : CEnableableMenu
{
    private CGuiScreen m_GuiScreen;

    private CGuiButton m_BtnMusic;
    private CGuiButton m_BtnSfx;
    private CGuiButton m_BtnFacebook;
    private CGuiButton m_BtnCoupon;
    private CGuiTextBox m_TBGameInfo;

    private int m_LocaIdMusic;
    private int m_LocaIdEffects;

    private CGuiElement m_BtnsRoot;
    /// <summary>
    /// Fade component on the buttons root; the release handlers drive it to 1.0, 0.5 or 0.0 for the
    /// profile, settings and legal buttons.
    /// </summary>
    private CFadeInComponentPosition m_Fader;

    private CGuiButton m_BtnTradeLaw;
    private CGuiButton m_BtnSettlementLaw;

    private CGuiButton m_BtnLoginFB;
    private CGuiButton m_BtnPrivacy;
    private CGuiButton m_BtnTermsOfUse;
    private CGuiButton m_BtnContact;
    private CGuiButton m_BtnHelp;

    /// <summary>
    /// -1 means idle. A music press sets it to 0, OnUpdate then adds frame time, and a music
    /// release at 5 seconds or more shows the detailed build info and sets it back to -1.
    /// </summary>
    private float m_InfoTimer = -1;

    public CCCMenuSettings()
    {
        // Scene loaded for this menu; no loading screen is shown when it opens.
        GuiScene = "Scn_Options";
        m_ShowLoadingScreen = false;
    }
    
    public override void OnStart()
    {
        base.OnStart();
        CGoogleAnalyticsManager.LogScreen("Settings");
        
        // If more than one screen carries this name, the last match is kept.
        foreach (CGuiScreen screen in GuiScreens)
        {
            if (screen.name.Equals("GUI_Options"))
            {
                m_GuiScreen = screen;
            }
        }

        m_BtnMusic = FindElement("GUIButton_Music") as CGuiButton;
        m_BtnSfx = FindElement("GUIButton_Sfx") as CGuiButton;
        m_BtnCoupon = FindElement("GUIButton_Coupon") as CGuiButton;
        
        m_BtnFacebook = FindElement("GUIButton_Facebook") as CGuiButton;
        m_BtnLoginFB = FindElement("GUIButton_FBConnect") as CGuiButton;
        // The Facebook login button is hidden and disabled when there is no Facebook manager or
        // sharing is not ready.
        if (m_BtnLoginFB != null)
        {
            if (CCCFacebookPrime31Manager.Instance == null || CShareManager.IsShareReadyFB() == false)
            {
                m_BtnLoginFB.RenderActive = false;
                m_BtnLoginFB.Enabled = false;
            }    
        }
        
        m_BtnPrivacy = FindElement("GUIButton_PrivacyPolicy") as CGuiButton;
        
        m_BtnTradeLaw = FindElement("GUIButton_TradeLaw") as CGuiButton;
        m_BtnSettlementLaw = FindElement("GUIButton_SettlementLaw") as CGuiButton;
        m_BtnTermsOfUse = FindElement("GUIButton_TermsOfUse") as CGuiButton;
        m_BtnContact = FindElement("GUIButton_Feedback") as CGuiButton;
        m_BtnHelp = FindElement("GUIButton_Help") as CGuiButton;
        
        m_BtnsRoot = FindElement("GUIElement_Buttons");
        // The panel starts at 0.5, the same value BtnSettings fades to, so the settings panel is
        // the one shown first.
        m_Fader = m_BtnsRoot.gameObject.GetComponent<CFadeInComponentPosition>();
        m_Fader.FadeTo(0.5f, true);

        m_TBGameInfo = FindElement("Textbox_GameinfoGuiTextBox") as CGuiTextBox;
        // Passing false gives the short build string; the detailed one only appears through the
        // music-button timer.
        m_TBGameInfo.Text = CCCMenuMainOld.GetBuildInfoString(false);
        
        // Both calls below depend on the lookups above; SetupButtonClipping needs m_BtnsRoot to be
        // set.
        InitButtonStates();

        SetupButtonClipping();
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        // The timer only counts while it is non-negative, so it stays idle until a music press
        // starts it.
        if (m_InfoTimer >= 0)
        {
            m_InfoTimer += CUtils.DeltaTime;
        }
    }

    public override void OnEnd()
    {
        base.OnEnd();        
        // Closes any web view this menu may have opened and marks the local player data dirty in
        // the memory DB.
        CDralaviaWebView.DeInit();
        CCCMemoryDB.Dirty |= DirtyFlags.LOCAL_PLAYER;
    }

    public override void OnGuiButtonPressed(CGuiButton _Button, string _EventIdentifier)
    {
        base.OnGuiButtonPressed(_Button, _EventIdentifier);

        // Mute toggles on press, not release; Selected then shows whether the category is audible
        // after the toggle.
        if (_EventIdentifier.Equals("BtnEffects"))
        {
            _Button.Selected = ToggleCategoryMute(AudioCategory.GAME_SFX);
        }
        else if (_EventIdentifier.Equals("BtnMusic"))
        {
            _Button.Selected = ToggleCategoryMute(AudioCategory.MENU_MUSIC);
            // Starts the hold timer; the matching release branch at the end of OnGuiButtonReleased
            // checks it.
            m_InfoTimer = 0;
        }
    }

    public override void OnGuiButtonReleased(CGuiButton _Button, string _EventIdentifier)
    {
        base.OnGuiButtonReleased(_Button, _EventIdentifier);
        
        if (_EventIdentifier.Equals("BtnBack"))
        {            
            // Back removes this menu's own logic.
            CLogicManager.Instance.RemoveLogic(this);
        }
        else if (_EventIdentifier.Equals("BtnCredits"))
        {
            CLogicManager.Instance.AddLogicExclusive<CCCMenuCredits>();
        }
        else if (_EventIdentifier.Equals("BtnCoupon"))
        {
            CLogicManager.Instance.AddLogicExclusive<CCCPopupCouponBridafenLogic>();
        }
        else if (_EventIdentifier.Equals("BtnProfile"))
        {
            // Profile, settings and legal share one fader, so each of them only changes the fade
            // target.
            m_Fader.FadeTo(1.0f);                        
        }
        else if (_EventIdentifier.Equals("BtnSettings"))
        {
            m_Fader.FadeTo(0.5f);            
        }
        else if (_EventIdentifier.Equals("BtnLegal"))
        {
            m_Fader.FadeTo(0.0f);            
        }
        else if (_EventIdentifier.Equals("BtnPlayername"))
        {
            CLogicManager.Instance.AddLogicExclusive<CCCPopupChangeUsername>();
        }
        else if (_EventIdentifier.Equals("BtnFBConnect"))
        {
            if (CCCFacebookPrime31Manager.Instance != null)
            {
                CDralaviaDebug.Log("BtnFBConnect Click");
                // When connected, logs out and clears the leaderboard's Facebook friends. When not
                // connected, starts a login whose callback refreshes the button label.
                if (IsFBConnected())
                {
                    CCCFacebookPrime31Manager.Instance.Logout();
                    if (CCCLeaderBoardManager.Instance != null)
                    {
                        CDralaviaDebug.Log("ClearFacebookFriends");
                        CCCLeaderBoardManager.Instance.ClearFacebookFriends();
                        CCCLeaderBoardManager.Instance.ResetFacebookFriendsTimer();
                    }
                    else
                    {
                        CDralaviaDebug.LogError("CCCLeaderBoardManager null!");
                    }
                    UpdateFBConnectButton();
                }
                else
                {
                    CDralaviaDebug.Log("FB Try Login");
                    CCCFacebookPrime31Manager.Instance.Login(() => UpdateFBConnectButton());
                }
            }
        }
        else if (_EventIdentifier.Equals("BtnLogout"))
        {
            // With no email stored, a warning popup comes first; confirming it leads to
            // ShowConfirmLogout with an empty email.
            if (CGameManager.Instance.LocalPlayer.Email == string.Empty)
            {
                ShowLogoutWarning();
            }
            else
            {
                ShowConfirmLogout(CGameManager.Instance.LocalPlayer.Email);
            }            
        }
        else if (_EventIdentifier.Equals("BtnResetProgress"))
        {
            // The identifier set here is what OnChildLogicRemoved matches to run the reset once
            // the player confirms.
            CCCPopupRequesterParams Params = new CCCPopupRequesterParams();

            Params.m_bShowCancel = true;
            Params.m_bShowOK = false;
            Params.m_bShowOKLeft = true;
            Params.m_Identifier = "ConfirmResetProgress";
            Params.m_PopupHeadline = CDralaviaLocaManager.GetInstance().Get(1002074);
            Params.m_PopupMessage = CDralaviaLocaManager.GetInstance().Get(1002075);

            CLogicManager.Instance.AddLogicExclusive<CCCPopupRequester>(Params);
        }
        else if (_EventIdentifier.Equals("BtnEditAccount"))
        {
            CCCPopupRequesterParams Params = new CCCPopupRequesterParams();
            Params.m_bShowCancel = true;
            Params.m_bShowOK = false;
            Params.m_bShowOKLeft = true;
            Params.m_bSwitchPosition_BtnOkLeftAndBtnCancel = true;
            Params.m_Identifier = "ConfirmEditAccount";
            Params.m_PopupHeadline = CDralaviaLocaManager.GetInstance().Get(1002076);
            Params.m_PopupMessage = CDralaviaLocaManager.GetInstance().Get(1002077);

            CLogicManager.Instance.AddLogicExclusive<CCCPopupRequester>(Params);
        }
        else if (_EventIdentifier.Equals("BtnHelp"))
        {
            (_Button.UserData as CWebViewData).Open();
        }
        else if (_EventIdentifier.Equals("BtnFeedback"))
        {
            (_Button.UserData as CWebViewData).Open();
        }
        else if (_EventIdentifier.Equals("BtnFacebook"))
        {
            (_Button.UserData as CWebViewData).Open();
        }
        else if (_EventIdentifier.Equals("BtnSupport"))
        {
            (_Button.UserData as CWebViewData).Open();
        }
        else if (_EventIdentifier.Equals("BtnTradeLaw"))
        {
            (_Button.UserData as CWebViewData).Open();
        }
        else if (_EventIdentifier.Equals("BtnSettlementLaw"))
        {
            (_Button.UserData as CWebViewData).Open();
        }
        else if (_EventIdentifier.Equals("BtnPrivacy"))
        {
            (_Button.UserData as CWebViewData).Open(); 
        }
        else if (_EventIdentifier.Equals("BtnTermsOfUse"))
        {
            (_Button.UserData as CWebViewData).Open();
        }
        else if (_EventIdentifier.Equals("BtnMusic"))
        {
            // Runs only if the music button was held for at least 5 seconds since its press set
            // the timer to 0.
            if (m_InfoTimer >= 5.0f)
            {
                m_InfoTimer = -1;                
                m_TBGameInfo.Text = CCCMenuMainOld.GetBuildInfoString(true);
            }
        }
    }

    private void ShowLogoutWarning()
    {
        CCCPopupRequesterParams Params = new CCCPopupRequesterParams();

        Params.m_bShowCancel = true;
        Params.m_bShowOK = false;
        Params.m_bShowOKLeft = true;
        Params.m_bSwitchPosition_BtnOkLeftAndBtnCancel = true;
        Params.m_Identifier = "LogoutWarning";
        Params.m_PopupHeadline = CDralaviaLocaManager.GetInstance().Get(99000);
        Params.m_PopupMessage = CDralaviaLocaManager.GetInstance().Get(99001);        

        CLogicManager.Instance.AddLogicExclusive<CCCPopupRequester>(Params);
    }

    /// <summary>
    /// Picks the confirmation text: an empty email gives the no-email message (1002073), otherwise
    /// the email is formatted into message 1002071.
    /// </summary>
    private void ShowConfirmLogout(string _EMail)
    {
        CCCPopupRequesterParams Params = new CCCPopupRequesterParams();

        Params.m_bShowCancel = true;
        Params.m_bShowOK = false;
        Params.m_bShowOKLeft = true;
        Params.m_Identifier = "ConfirmLogout";
        Params.m_PopupHeadline = CDralaviaLocaManager.GetInstance().Get(1002072);
        if (_EMail == string.Empty)
        {
            Params.m_PopupMessage = CDralaviaLocaManager.GetInstance().Get(1002073);
        }
        else
        {
            Params.m_PopupMessage = CDralaviaLocaManager.GetInstance().Get(1002071, _EMail);
        }        

        CLogicManager.Instance.AddLogicExclusive<CCCPopupRequester>(Params);
    }

    /// <summary>
    /// Acts only on requester popups closed with OK; a cancel or any other result type does
    /// nothing.
    /// </summary>
    public override void OnChildLogicRemoved(CLogicResult _Result)
    {
        if (_Result is CCCPopupRequesterResult)
        {
            CCCPopupRequesterResult popupResult = (CCCPopupRequesterResult) _Result;
            if (popupResult.m_ePopupResult == CCCPopupRequesterResult.EResult.OK)
            {
                if (popupResult.m_Identifier == "LogoutWarning")
                {
                    // Confirming the warning opens the real logout confirmation with the no-email
                    // text.
                    ShowConfirmLogout(string.Empty);
                }
                else if (popupResult.m_Identifier == "ConfirmLogout")
                {
                    CCCKPIManager.Instance.AddLogout(CGameManager.Instance.LocalPlayer);
                    CCCLoginManager.Instance.LogoutPermanently();
                }
                else if (popupResult.m_Identifier == "ConfirmResetProgress")
                {
                    CCCKPIManager.Instance.AddReset(CGameManager.Instance.LocalPlayer);                    
                    CCCLoginManager.Instance.ResetProgressAndLogout();
                }
                else if (popupResult.m_Identifier == "ConfirmEditAccount")
                {
                    CLogicManager.Instance.AddLogicExclusive<CCCPopupChangeLoginCredentials>();
                }

                // Of the identifiers handled here, only "LogoutWarning" starts with "Log", so
                // confirming it also removes any waiting-for-payment popup.
                if (popupResult.m_Identifier.StartsWith("Log"))
                {
                    CLogicManager.Instance.RemoveLogic(typeof(CCCPopupWaitingForPayment));
                }
            }
        }
    }

    private void InitButtonStates()
    {
        if (CAudioManager.Instance != null)
        {
            // Selected means audible, so the state is the inverse of the category's mute flag.
            m_BtnMusic.Selected = !CAudioManager.Instance.GetCategoryMute(AudioCategory.MENU_MUSIC);
            m_BtnSfx.Selected = !CAudioManager.Instance.GetCategoryMute(AudioCategory.GAME_SFX);
        }
        // The coupon button is shown and usable only when the configured coupon system is
        // BRIDAFEN.
        if (CCCBaseConfiguration.Instance != null && (CCCBaseConfiguration.ECouponSystem)CCCBaseConfiguration.Instance.CouponSystem == CCCBaseConfiguration.ECouponSystem.BRIDAFEN)
        {
            m_BtnCoupon.RenderActive = true;
            m_BtnCoupon.Enabled = true;
        }
        else
        {
            m_BtnCoupon.RenderActive = false;
            m_BtnCoupon.Enabled = false;
        }

        UpdateFBConnectButton();
        object[] _Params = null;
        EVersionType Version = (EVersionType) CCCAppInfo.GetCurrentClientVersion();

        // set webviews for this screen
        m_BtnPrivacy.LocaId = 6060;
        string _Country = CGameManager.Instance.LocalPlayer.Country;
        // The privacy link is a format string that receives the player's country as its argument.
        m_BtnPrivacy.UserData = new CWebViewData(this, string.Format(CCCBaseConfiguration.Instance.LinkPrivacy, _Country));
        m_BtnTermsOfUse.LocaId = 6050;
        m_BtnTermsOfUse.UserData = new CWebViewData(this, CCCBaseConfiguration.Instance.LinkEula);
        m_BtnContact.LocaId = 6009;
        m_BtnContact.UserData = new CWebViewData(this, CCCBaseConfiguration.Instance.LinkContact);
        // Format arguments for the help body text: player id, platform, operating system, build
        // number and device model.
        _Params = new object[]
        {
            CGameManager.Instance.LocalPlayer.Id,
            Application.platform,
            SystemInfo.operatingSystem,
            CCCAppInfo.BuildNumber,
            SystemInfo.deviceModel
        };
        m_BtnHelp.UserData = new CWebViewData(this, CCCBaseConfiguration.Instance.LinkHelp, CDralaviaLocaManager.GetInstance().Get(6030), CDralaviaLocaManager.GetInstance().Get(6031, _Params));
        m_BtnFacebook.UserData =  new CWebViewData(this, CCCBaseConfiguration.Instance.FBLink);
        // The trade-law and settlement-law buttons are deactivated on this screen.
        m_BtnTradeLaw.Activated = false;
        m_BtnSettlementLaw.Activated = false;
    }

    /// <summary>
    /// Sets the login button's label to 6021 when a Facebook session is valid and to 6020
    /// otherwise.
    /// </summary>
    private void UpdateFBConnectButton()
    {
        if (IsFBConnected())
        {
            m_BtnLoginFB.LocaId = 6021;
        }
        else
        {
            m_BtnLoginFB.LocaId = 6020;
        }
    }

    /// <summary>
    /// Returns whether the category is audible after the toggle; without an audio manager nothing
    /// changes and it returns false, which deselects the button.
    /// </summary>
    private bool ToggleCategoryMute(AudioCategory _audioCat)
    {
        if (CAudioManager.Instance != null)
        {
            CAudioManager.Instance.ToggleCategoryMute(_audioCat);
            return !CAudioManager.Instance.GetCategoryMute(_audioCat);
        }
        return false;
    }

    /// <summary>
    /// Turns the clip element's centre into its lower-left corner. For example, size 200x100
    /// centred at (0,0) gives the rect (-100,-50,200,100), which then clips the sliding button
    /// panel.
    /// </summary>
    private void SetupButtonClipping()
    {
        CGuiElement guiElement = FindElement("GuiElement_Clip");
        Vector3 pos = guiElement.GetRelativeAnchor() + guiElement.transform.position;
        pos.x -= guiElement.Size.x * 0.5f;
        pos.y -= guiElement.Size.y * 0.5f;
        Rect rect = new Rect(pos.x, pos.y, guiElement.Size.x, guiElement.Size.y);
        CClippingSettings clipping = new CClippingSettings(rect);
        clipping.Apply(m_BtnsRoot.gameObject);
    }

    /// <summary>
    /// Returns false, rather than throwing, when no Facebook manager exists.
    /// </summary>
    private bool IsFBConnected()
    {
        return (CCCFacebookPrime31Manager.Instance != null && CCCFacebookPrime31Manager.Instance.IsSessionValid());
    }
}
