using System;
using UnityEngine;
using Dralavia;
using EResult = CCCPopupRequesterResult.EResult;

class CCCMenuMainOld : CEnableableMenu, IDralaviaEventListener
{
    /// <summary>
    /// Set in OnStart after the GUI setup and cleared in OnEnd, so Instance is null before that
    /// point and after the menu ends.
    /// </summary>
    private static CCCMenuMainOld s_Instance = null;

    public CCCMenuMainOld() : base()
    {
        GuiScene = "Scn_Titlescreen";
    }

    public static CCCMenuMainOld Instance
    {
        get
        {
            return s_Instance;
        }
    }
    private CCCMenuMainOldParams m_Params;

    public override void OnParams(CLogicParams _Params)
    {
        base.OnParams(_Params);
        // A null argument keeps the current m_Params, while params of another type set it to null
        // through the as cast.
        if (_Params != null)
        {
            m_Params = _Params as CCCMenuMainOldParams;
        }
    }

    public override void OnStart()
    {
        CGoogleAnalyticsManager.LogScreen("LogInScreen");

        //	Make sure that the configuration is loaded!
        if (CCCBaseConfiguration.Instance == null)
        {
            // Loaded before base.OnStart, so CCCBaseConfiguration.Instance is available when
            // LinkLogoScreen is read for the legal-links button below.
            CCCConfiguration.LoadConfiguration(CCCFileManager.Instance.GetXmlDocument("global_configuration.xml"));
        }

        base.OnStart();

        // The failure flags are static, so each start clears any need-update or wrong-platform
        // state left from an earlier menu instance.
        s_bNeedUpdate = false;
        s_bWrongPlatform = false;

        CGuiTextBox copyright = FindElement("GuiTextBox_Copyright") as CGuiTextBox;
        CGuiButton legalLinks = FindElement("GuiButton_LegalLinks") as CGuiButton;
        if (CCCAppInfo.GetCurrentClientVersion() == EVersionType.VT_KINGDOMRUSH_STEAM)
        {
            copyright.LocaId = 1200101;
            legalLinks.Activated = false; // deactivated button
        }
        else
        {
            copyright.LocaId = 1200100;
            legalLinks.UserData = new CWebViewData(this, CCCBaseConfiguration.Instance.LinkLogoScreen);
        }

        CCCLoadingScreenManager.SetLoadingIcon(false);
        CCCMenuBackground.ShowLogo(true);
        CGuiImage image = FindElement("Image_Background_keyvisual") as CGuiImage;
        CCCMenuBackground.ReverseLetterBox(image);

        if (CAudioManager.Instance != null)
        {
            CAudioManager.Instance.PlayAndFadeIn("msc_menu", PlayType.Loop, 3f);
        }

        // The popup has an empty identifier, so none of the identifier checks in
        // OnChildLogicRemoved match it.
        if ((m_Params != null) && m_Params.m_show)
        {
            CCCPopupRequester.ShowInfo(string.Empty, CDralaviaLocaManager.GetInstance().Get(60011), CDralaviaLocaManager.GetInstance().Get(60001));
        }

        // The email login button renders only while no login state exists.
        if (CCCLoginManager.Instance.GetState() == CCELoginState.NO_LOGIN)
        {
            ShowLoginButton(true);
        }
        else
        {
            ShowLoginButton(false);
        }

        CDralaviaHelper.SetLoadingIndicatorPos(0.5f, 0.5f);

        s_Instance = this;

        // ForceLoginGPGS: a missing value (-1) means first launch and is saved as 1 with
        // auto-authentication on. A stored 2 also auto-authenticates. Any other value, such as the
        // 1 saved on an earlier launch, leaves it off.
        bool doAutoAuthenticate = false;
        if (PlayerPrefs.GetInt("ForceLoginGPGS", -1) == -1)
        {
            CDralaviaDebug.Log("OnStart: ForceLoginGPGS First Start Save 1");
            PlayerPrefs.SetInt("ForceLoginGPGS", 1);
            PlayerPrefs.Save();
            doAutoAuthenticate = true;
        }
        else if (PlayerPrefs.GetInt("ForceLoginGPGS", -1) == 2)
        {
            CDralaviaDebug.Log("OnStart: ForceLoginGPGS Status LoggedIn");
            doAutoAuthenticate = true;
        }

        CDralaviaDebug.Log("OnStart: autoAuthenticate: " + doAutoAuthenticate.ToString());
        CCCMenuAchievements.m_bReportAllAchievements = CGameManager.InitGooglePlayGames(doAutoAuthenticate);
        // Registering here lets OnDralaviaEvent receive social-gaming events; OnEnd removes the
        // listener before ending.
        if (CSocialGamingManager.Instance != null)
        {
            CSocialGamingManager.Instance.AddDralaviaEventListener(this);
        }
    }

    public override void OnEnd()
    {
        if (CSocialGamingManager.Instance != null)
        {
            CSocialGamingManager.Instance.RemoveDralaviaEventListener(this);
        }

        base.OnEnd();

        s_Instance = null;
    }

    /// <summary>
    /// Without _Complete the result is only "Build: " plus the build number. With it, server
    /// version, server directory, address and ip:port follow, e.g. "Build: N (ServerVer:
    /// V)\nServerDir: D\nServerName: A\nServerIp: I:P". The complete form needs
    /// CConnectionManager.Instance.
    /// </summary>
    public static string GetBuildInfoString(bool _Complete)
    {
        string buildInfo = "Build: " + CCCAppInfo.BuildNumber;

        if (_Complete)
        {
            buildInfo += " (ServerVer: " + CCCAppInfo.Version;
            buildInfo += ")\nServerDir: " + CCCAppInfo.ServerName;
            buildInfo += "\nServerName: " + CConnectionManager.Instance.ServerAddress;
            buildInfo += "\nServerIp: " + CConnectionManager.Instance.IpAddress + ":" + CConnectionManager.Instance.ServerPort;
        }

        return buildInfo;
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        if (UpdateEnabled == false)
            return;

        // m_bQuitApp is set when the QuitGame popup returns OK, so the exit runs on the next
        // update after the popup closes.
        if (m_bQuitApp)
        {
            CGameManager.Instance.ApplicationExit();
        }

        // Cleared on every enabled update.
        CCCLoginManager.Instance.NetworkProblems = false;

    }

    public override void OnGuiButtonPressed(CGuiButton _Button, string _EventIdentifier)
    {
        if (m_bDisableAllButtons)
        {
            return;
        }
    }

    /// <summary>
    /// Button actions run on release. While s_bNeedUpdate is set, every button only re-shows the
    /// update popup.
    /// </summary>
    public override void OnGuiButtonReleased(CGuiButton _Button, string _EventIdentifier)
    {
        if (m_bDisableAllButtons)
        {
            return;
        }

        if (s_bNeedUpdate)
        {
            ShowNeedUpdate();
            return;
        }

        if (_EventIdentifier == "BtnLegalLinks")
        {
            (_Button.UserData as CWebViewData).Open();
        }
        else
        {
            CDralaviaDebug.Log( "Button:" + _EventIdentifier );

            if (_EventIdentifier == "BtnStart" || _EventIdentifier == "BtnPirates")
            {
                CGoogleAnalyticsManager.LogEvent("Client", "PressPlay", CCCAppInfo.BuildNumber, 0);
                // After a wrong-platform failure the login manager is reset before a new attempt,
                // and the flag is cleared so the reset happens once.
                if (s_bWrongPlatform)
                {
                    CCCLoginManager.Instance.Reset();
                    s_bWrongPlatform = false;
                }

                // The loading screen appears before the login-started check, so a press during a
                // login already in progress shows it and then returns.
                CCCLoadingScreenManager.ShowScreen(0f, 0f);

                if (CCCLoginManager.LoginStarted())
                {
                    CDralaviaDebug.LogWarning("Begin Login; State:" + CCCLoginManager.Instance.GetState());
                    return;
                }

                // BtnStart uses slot 0 and BtnPirates slot 10; OnSuccessfulLogin passes the slot
                // to the editor logic parameters.
                if (_EventIdentifier == "BtnStart")
                {
                    CCCLoadingScreenManager.SetLoadingIcon(true);
                    CGameManager.Instance.LocalPlayerSlot = 0;
                }
                else if (_EventIdentifier == "BtnPirates")
                {
                    CGameManager.Instance.LocalPlayerSlot = 10;
                }

                // With no login state a temporary account is created; otherwise the last stored
                // player logs in. A false return shows a network error popup.
                if (CCCLoginManager.Instance.GetState() == CCELoginState.NO_LOGIN)
                {
                    CCCLoginManager.Instance.PreLoginCallback = PreLoginCallback;
                    if (!CCCLoginManager.Instance.CreateTempAccount(OnTempAccountCreated))
                    {
                        CCCPopupRequester.ShowError("NetworkUnavailable", CDralaviaLocaManager.GetInstance().Get(60010), CDralaviaLocaManager.GetInstance().Get(60010));
                    }
                }
                else
                {
                    if (!TryLogin())
                    {
                        CCCPopupRequester.ShowError("NetworkUnavailable", CDralaviaLocaManager.GetInstance().Get(60010), CDralaviaLocaManager.GetInstance().Get(60010));
                    }
                }
            }
            else if (_EventIdentifier == "BtnEmailLogin")
            {
                if (s_bWrongPlatform)
                {
                    CCCLoginManager.Instance.Reset();
                    s_bWrongPlatform = false;
                }

                // The profile menu reports back through CCCMenuProfileResult in
                // OnChildLogicRemoved.
                CLogicManager.Instance.AddLogicExclusive<CCCMenuProfile>();
            }
            else if (_EventIdentifier == "BtnOptions")
            {
                CLogicManager.Instance.AddLogicExclusive<CCCMenuSettings>();
            }
            else if (_EventIdentifier == "BtnExitGame")
            {
                CDralaviaDebug.Log("BtnExitGame pressed");
                // The popup is tagged QuitGame, an identifier that OnChildLogicRemoved also
                // checks.
                CCCMenuMainOld.ShowExitPopup(OnQuitPressed);
            }
            else if (_EventIdentifier == "BtnWWW")
            {
            }
        }
    }

    /// <summary>
    /// Static, so any caller can show the exit confirmation as an exclusive popup with its own
    /// callback.
    /// </summary>
    public static void ShowExitPopup(System.Action<bool> _Callback)
    {
        CCCPopupRequesterParams exitReq = new CCCPopupRequesterParams();
        exitReq.m_PopupHeadline = CDralaviaLocaManager.GetInstance().Get(40001); //"Exit Game",
        exitReq.m_PopupMessage = CDralaviaLocaManager.GetInstance().Get(40000); //"Do you really want to exit?",
        exitReq.m_Identifier = "QuitGame";
        exitReq.m_Callback = _Callback;
        CLogicManager.Instance.AddLogicExclusive<CCCPopupRequester>(exitReq);
    }

    private bool m_bQuitApp = false;
    private bool m_bDisableAllButtons = false;
    /// <summary>
    /// Static because the static ShowNeedUpdate and ShowWrongPlatform set them without an instance.
    /// </summary>
    private static bool s_bNeedUpdate = false;
    private static bool s_bWrongPlatform = false;

    public WWW TextureWWW { get; set; }

    /// <summary>
    /// The background changes only after the download has finished with no error; otherwise it
    /// stays as it is.
    /// </summary>
    public void UpdateTexture()
    {
        if (TextureWWW != null && TextureWWW.isDone && TextureWWW.error == null)
        {
            FindElement("Image_Background_keyvisual").GetComponent<Renderer>().material.mainTexture = TextureWWW.texture;
        }
    }

    public static void OnQuitPressed(bool _Ok)
    {
        if (_Ok && CGameManager.Instance != null)
        {
            CGameManager.Instance.ApplicationExit();
        }
    }
    /// <summary>
    /// The last player's login method chooses between temporary-account and email login. The result
    /// arrives in OnTempAccountLogin or OnEmailLogin.
    /// </summary>
    private bool TryLogin()
    {
        CDralaviaDebug.Log("TryLogin");
        CCCLoginManager.Instance.PreLoginCallback = PreLoginCallback;
        if (CCCMemoryDB.LastPlayer.LoginMethod == CCELoginMethod.LM_TEMPORARY)
        {
            CCCLoginManager.Instance.DoTempAccountLogin(CCCMemoryDB.LastPlayer.TempAccountName, CCCMemoryDB.LastPlayer.Password, OnTempAccountLogin);
        }
        else
        {
            CCCLoginManager.Instance.DoEmailLogin(CCCMemoryDB.LastPlayer.Email, CCCMemoryDB.LastPlayer.Password, OnEmailLogin);
        }
        return true;
    }

    /// <summary>
    /// A failure outside the three special states calls CreateTempAccount again with this method as
    /// callback. Retries therefore continue until success or one of those states.
    /// </summary>
    private void OnTempAccountCreated(bool succeeded)
    {
        if (succeeded)
        {
            OnSuccessfulLogin();
        }
        else if (CCCLoginManager.Instance.GetState() == CCELoginState.NEED_UPDATE)
        {
            ShowNeedUpdate();
        }
        else if (CCCLoginManager.Instance.GetState() == CCELoginState.WRONG_PLATFORM)
        {
            ShowWrongPlatform();
        }
        else if (CCCLoginManager.Instance.GetState() == CCELoginState.SERVICE_TERMINATED)
        {
            ShowServiceTerminated();
        }
        else
        {
            CCCLoginManager.Instance.CreateTempAccount(OnTempAccountCreated);
        }
    }

    /// <summary>
    /// A PRE_LOGIN failure shows the NetworkProblems popup, and its OK result in
    /// OnChildLogicRemoved repeats the login. Unlisted states reset the login manager and show the
    /// login button again.
    /// </summary>
    private void OnTempAccountLogin(bool succeeded)
    {
        if (succeeded)
        {
            OnSuccessfulLogin();
        }
        else
        {
            CCCLoadingScreenManager.SetLoadingIcon(false);
            if (CCCLoginManager.Instance.GetState() == CCELoginState.NEED_UPDATE)
            {
                ShowNeedUpdate();
            }
            else if (CCCLoginManager.Instance.GetState() == CCELoginState.WRONG_PLATFORM)
            {
                ShowWrongPlatform();
            }
            else if (CCCLoginManager.Instance.GetState() == CCELoginState.PRE_LOGIN)
            {
                CCCPopupRequester.ShowError("NetworkProblems", CDralaviaLocaManager.GetInstance().Get(60010), CDralaviaLocaManager.GetInstance().Get(60000));
            }
            else if (CCCLoginManager.Instance.GetState() == CCELoginState.SERVICE_TERMINATED)
            {
                ShowServiceTerminated();
            }
            else
            {
                CCCLoginManager.Instance.Reset();
                ShowLoginButton(true);
            }
        }
    }

    /// <summary>
    /// Finds the button by scene object name and toggles only its RenderActive.
    /// </summary>
    private void ShowLoginButton(bool _active)
    {
        ((CGuiButton)(GameObject.Find( "GuiButton_EmailLogin" ).GetComponent<CGuiButton>())).RenderActive = _active;

        CGuiTextBox textBox = (CGuiTextBox)FindElement("GuiTextBox_EmailLogin");
    }

    private void OnEmailLogin(bool succeeded)
    {
        OnEmailLogin(succeeded, this);
    }

    /// <summary>
    /// Static so it can remove any logic passed in on success. Unlisted failures reset the login
    /// manager and open the profile menu exclusively.
    /// </summary>
    private static void OnEmailLogin(bool succeeded, CLogic _Logic)
    {
        if (succeeded)
        {
            OnSuccessfulLogin(_Logic);
        }
        else
        {
            CCCLoadingScreenManager.SetLoadingIcon(false);
            if (CCCLoginManager.Instance.GetState() == CCELoginState.NEED_UPDATE)
            {
                ShowNeedUpdate();
            }
            else if (CCCLoginManager.Instance.GetState() == CCELoginState.WRONG_PLATFORM)
            {
                ShowWrongPlatform();
            }
            else if (CCCLoginManager.Instance.GetState() == CCELoginState.SERVICE_TERMINATED)
            {
                ShowServiceTerminated();
            }
            else
            {
                CCCLoginManager.Instance.Reset();
                CLogicManager.Instance.AddLogicExclusive<CCCMenuProfile>();
            }
        }
    }

    public void OnSuccessfulLogin()
    {
        OnSuccessfulLogin(this);
    }

    /// <summary>
    /// At tutorial index 0 the player fields are created and the first one starts a match directly.
    /// Otherwise, including when no tutorial manager exists, this logic is removed and the editor,
    /// background, player info and editor GUI logics are added.
    /// </summary>
    public static void OnSuccessfulLogin(CLogic _Logic)
    {
        if (CCCTutorialManager.Instance != null && CCCTutorialManager.Instance.GetCurrentTutorialIdx() == 0)
        {
            CCCMenuGameSelection.CreateNewPlayerFields();
            CCCBasePlayerField field = CCCMemoryDB.PlayerFields[0];
            CCMonoBehaviour.CCCGuiLevelItem.StartMatch(field);
        }
        else
        {
            CLogicManager.Instance.RemoveLogic(_Logic);
            CCCCMenuEditorLogicParams param = new CCCCMenuEditorLogicParams(CGameManager.Instance.LocalPlayerSlot);
            CLogicManager.Instance.AddLogic<CCCLogicEditor>(param);
            CLogicManager.Instance.AddLogic<CCCMenuBackground>();
            CLogicManager.Instance.AddLogic<CCCMenuPlayerInfoLogic>();
            CLogicManager.Instance.AddLogic<CCCGuiEditor>();
        }
    }

    /// <summary>
    /// Sets the flag so later button releases re-show this popup, and disconnects first if a
    /// connection is open.
    /// </summary>
    private static void ShowNeedUpdate()
    {
        s_bNeedUpdate = true;
        if (CConnectionManager.Instance.IsConnected())
            CConnectionManager.Instance.Disconnect();

        string identifier = "NeedUpdate";
        string message = CDralaviaLocaManager.GetInstance().Get(60100);
        string header = CDralaviaLocaManager.GetInstance().Get(60101);
        CCCPopupRequester.ShowInfo(identifier, message, header, NeedUpdateCallback);
    }

    /// <summary>
    /// Opens a store page chosen by client version, with a default for other versions, then quits
    /// whatever _bOk is.
    /// </summary>
    private static void NeedUpdateCallback(bool _bOk)
    {
        // get current client version from configuration
        if (CCCAppInfo.GetCurrentClientVersion() == EVersionType.VT_YOUWIN)
        {
            Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.cannongame.lite");
        }
        else if (CCCAppInfo.GetCurrentClientVersion() == EVersionType.VT_KINGDOMRUSH)
        {
            Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.cannongame.global");
		}
        else
        {
            Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.cannongame");
        }
        Application.Quit();
    }

    /// <summary>
    /// Has no callback. The flag makes the next start or email-login press reset the login manager.
    /// </summary>
    private static void ShowWrongPlatform()
    {
        s_bWrongPlatform = true;
        if (CConnectionManager.Instance.IsConnected())
            CConnectionManager.Instance.Disconnect();

        string identifier = "WrongPlatform";
        string message = CDralaviaLocaManager.GetInstance().Get(60102);
        string header = CDralaviaLocaManager.GetInstance().Get(60103);
        CCCPopupRequester.ShowInfo(identifier, message, header);
    }

    /// <summary>
    /// Unlike the update and wrong-platform paths, this sets no flag.
    /// </summary>
    private static void ShowServiceTerminated()
    {
        if (CConnectionManager.Instance.IsConnected())
            CConnectionManager.Instance.Disconnect();

        CCCLoginManager.Instance.ShowServiceTerminatedMessage();
    }

    /// <summary>
    /// Both result casts are checked independently, so each result type is handled whichever menu
    /// produced it.
    /// </summary>
    public override void OnChildLogicRemoved(CLogicResult _Result)
    {
        CCCPopupRequesterResult popupResult = _Result as CCCPopupRequesterResult;
        if (popupResult != null)
        {
            if (popupResult.m_Identifier == "QuitGame" && popupResult.m_ePopupResult == EResult.RESULT_OK)
            {
                m_bQuitApp = true;
            }
            else if (popupResult.m_Identifier == "NetworkProblems" && popupResult.m_ePopupResult == EResult.RESULT_OK)
            {
                // Repeats the TryLogin choice with the stored credentials, feeding the same result
                // callbacks.
                if (CCCMemoryDB.LastPlayer.LoginMethod == CCELoginMethod.LM_TEMPORARY)
                {
                    CCCLoginManager.Instance.DoTempAccountLogin(CCCMemoryDB.LastPlayer.TempAccountName, CCCMemoryDB.LastPlayer.Password, OnTempAccountLogin);
                }
                else
                {
                    CCCLoginManager.Instance.DoEmailLogin(CCCMemoryDB.LastPlayer.Email, CCCMemoryDB.LastPlayer.Password, OnEmailLogin);
                }
            }
        }
        // The first true flag in this order decides the action; a result with all flags false does
        // nothing.
        CCCMenuProfileResult profileResult = _Result as CCCMenuProfileResult;
        if (profileResult != null)
        {
            if (profileResult.LoginSuccess)
            {
                OnSuccessfulLogin();
            }
            else if (profileResult.NeedsUpdate)
            {
                ShowNeedUpdate();
            }
            else if (profileResult.WrongPlatform)
            {
                ShowWrongPlatform();
            }
            else if (profileResult.ServiceTerminated)
            {
                ShowServiceTerminated();
            }
        }
    }

    /// <summary>
    /// Only logs the reported server status.
    /// </summary>
    private void PreLoginCallback(CCCLoginManager.EServersStatus _Status)
    {
        CDralaviaDebug.Log("PreLoginCallback Status:" + _Status);
    }

    //
    // Handler for DRALAVIA event from Google Social Gaming Plugin
    //
    public void OnDralaviaEvent(System.Object aSource, int aEventId, System.Object aEventData)
    {
        // Forwards each event unchanged.
        CCCMenuAchievements.LoginSocialGamingEvent(aSource, aEventId, aEventData);
    }
}
