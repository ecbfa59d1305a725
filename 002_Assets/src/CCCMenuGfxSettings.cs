/// <summary>
/// Settings screen that lets the player step through the display's supported resolutions and a
/// fixed list of languages, then apply a choice. OnStart builds both lists, finds the entries
/// matching the current resolution and language, and shows them in two text boxes; the prev/next
/// buttons move a clamped index and refresh the text. Applying a resolution switches to fullscreen
/// at once, remembers the previous mode and opens a confirm popup with a 10 second countdown that
/// PostUpdate ticks down. Confirming stores the new mode in CCCMemoryDB, while cancelling or
/// letting the timer run out restores the old one. Applying a language stores it and re-creates the
/// main menu and this screen.
/// </summary>
public class CCCMenuGfxSettings : CCCLogicGuiTutorial
{
    /// <summary>
    /// Wraps one Screen.resolutions entry so it can be shown with an aspect label.
    /// </summary>
    private class CResolutionInfo
    {
        public UnityEngine.Resolution m_Resolution;

        /// <summary>
        /// Formats as "width x height", adding a tag on a new line when the ratio is within 0.05 of
        /// 16:9, 16:10, 4:3 or 5:4; e.g. 1920x1080 gives 1.777 and "1920 x 1080\n(16:9)", while
        /// 2560x1080 (about 2.37) gets no tag.
        /// </summary>
        public string GetDisplayString()
        {
            // The float cast avoids integer division, which would truncate 1920/1080 to 1.
            float aspect = m_Resolution.width / (float)m_Resolution.height;
            string aspectString = string.Empty;
            // Checks run in order and the first match wins; the 4:3 window (1.283-1.383) and the
            // 5:4 window (1.2-1.3) overlap, so ratios from 1.283 to 1.3 are labelled 4:3.
            if (UnityEngine.Mathf.Abs(aspect - 1.777777f) < 0.05f)
            {
                aspectString = "\n(16:9)";
            }
            else if (UnityEngine.Mathf.Abs(aspect - 1.6f) < 0.05f)
            {
                aspectString = "\n(16:10)";
            }
            else if (UnityEngine.Mathf.Abs(aspect - 1.33333f) < 0.05f)
            {
                aspectString = "\n(4:3)";
            }
            else if (UnityEngine.Mathf.Abs(aspect - 1.25f) < 0.05f)
            {
                aspectString = "\n(5:4)";
            }

            return m_Resolution.width + " x " + m_Resolution.height + aspectString;
        }
    }

    /// <summary>
    /// Pairs a language code, as stored in the loca manager and CCCMemoryDB, with the localized
    /// name shown in the text box.
    /// </summary>
    private class CLanguageInfo
    {
        public string m_LangString;
        public string m_DisplayString;

        public string GetDisplayString()
        {
            return m_DisplayString;
        }
    }

    public CCCMenuGfxSettings()
    {
        GuiScene = "Scn_GfxSettings";
        m_ShowLoadingScreen = false;
    }

    /// <summary>
    /// Order matters: the lists must exist before the current-entry searches index into them, and
    /// the indices must be set before the text boxes are filled.
    /// </summary>
    public override void OnStart()
    {
        base.OnStart();
        m_ScrollArea = FindElement("ScrollAreaVertical") as CCMonoBehaviour.CCCGuiScrollAreaVertical;
        m_TBRes = FindElement("GuiTextBox_Resolution") as CGuiTextBox;
        m_TBLang = FindElement("GuiTextBox_Language") as CGuiTextBox;
        BuildResolutionList();
        BuildLanguageList();
        SetCurrentResEntry();
        SetResEntry();
        SetCurrentLangEntry();
        SetLangEntry();
    }

    /// <summary>
    /// Picks the first Screen.resolutions entry whose width and height match the current
    /// resolution. Refresh rate is ignored, so when one size is listed with several rates the first
    /// listed wins. Falls back to index 0 if nothing matches.
    /// </summary>
    private void SetCurrentResEntry()
    {
        m_CurResIdx = 0;
        var currentResolution = UnityEngine.Screen.currentResolution;
        var resolutions = UnityEngine.Screen.resolutions;
        for (int i = 0; i < resolutions.Length; i++)
        {
            if (resolutions[i].width == currentResolution.width && resolutions[i].height == currentResolution.height)
            {
                m_CurResIdx = i;
                CDralaviaDebug.Log("CurResIdx: " + i);
                break;
            }
        }
    }

    /// <summary>
    /// Looks up the loca manager's current code in the list; an unknown code falls back to the
    /// first entry, English.
    /// </summary>
    private void SetCurrentLangEntry()
    {
        m_CurLangIdx = 0;
        var curLang = CDralaviaLocaManager.GetInstance().Language;
        for (int i = 0; i < m_LangEntries.Length; i++)
        {
            if (m_LangEntries[i].m_LangString == curLang)
            {
                m_CurLangIdx = i;
                break;
            }
        }
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
    }

    /// <summary>
    /// Drives the keep-settings countdown while m_fTimer is positive. The popup text is re-fetched
    /// only when the whole-second value changes; e.g. 9.98 truncates to 9, so the message changes
    /// about once a second. When time runs out the previous resolution is restored and this screen
    /// is removed after the current update.
    /// </summary>
    public override void PostUpdate()
    {
        base.PostUpdate();
        if (m_fTimer > 0f)
        {
            m_fTimer -= CUtils.DeltaTimeUnaffected;
            int newTimer = (int)UnityEngine.Mathf.Max(m_fTimer, 0f);
            if (newTimer != m_iLastTimer)
            {
                m_KeepSettingsLogic.ChangeMessage(CDralaviaLocaManager.GetInstance().Get(5001, newTimer));
                m_iLastTimer = newTimer;
            }

            if (m_fTimer <= 0f)
            {
                SetResolution(ref m_LastResolution);
                // Reset to -1 so this block runs only once and later callbacks see no pending
                // confirmation.
                m_fTimer = -1f;
                CLogicManager.Instance.RemoveLogicAfter(this);
            }
        }
    }

    /// <summary>
    /// Dispatches on the button's event identifier; unrecognised identifiers are ignored.
    /// </summary>
    public override void OnGuiButtonReleased(CGuiButton _Button, string _EventIdentifier)
    {
        if (_EventIdentifier == "BtnResPrev")
        {
            ChangeResEntry(-1);

        }
        else if (_EventIdentifier == "BtnResNext")
        {
            ChangeResEntry(1);

        }
        else if (_EventIdentifier == "BtnResApply")
        {
            ChangeResolution(m_ResEntries[m_CurResIdx]);

        }
        else if (_EventIdentifier == "BtnLangPrev")
        {
            ChangeLangEntry(-1);

        }
        else if (_EventIdentifier == "BtnLangNext")
        {
            ChangeLangEntry(1);

        }
        else if (_EventIdentifier == "BtnLangApply")
        {
            ChangeLanguage(m_LangEntries[m_CurLangIdx]);
        }
        else if (_EventIdentifier == "BtnBack")
        {
            CLogicManager.Instance.RemoveLogic(this);
        }
    }

    /// <summary>
    /// Moves the selection by _Dir and clamps it to the list bounds, so it stops at the ends rather
    /// than wrapping; e.g. -1 at index 0 stays 0.
    /// </summary>
    void ChangeLangEntry(int _Dir)
    {
        CDralaviaDebug.Log("ChangeLangEntry: " + _Dir);
        m_CurLangIdx = UnityEngine.Mathf.Clamp(m_CurLangIdx + _Dir, 0, m_LangEntries.Length - 1);
        SetLangEntry();
    }

    public void ChangeResEntry(int _Dir)
    {
        CDralaviaDebug.Log("ChangeResEntry: " + _Dir);
        m_CurResIdx = UnityEngine.Mathf.Clamp(m_CurResIdx + _Dir, 0, m_ResEntries.Length - 1);
        SetResEntry();
    }

    private void SetResEntry()
    {
        m_TBRes.Text = m_ResEntries[m_CurResIdx].GetDisplayString();
    }

    private void SetLangEntry()
    {
        m_TBLang.Text = m_LangEntries[m_CurLangIdx].GetDisplayString();
    }

    /// <summary>
    /// Sets the language both in the running loca manager and in CCCMemoryDB. The main menu is then
    /// removed and re-added, and a new settings screen is added, so their texts are rebuilt in the
    /// new language; this instance itself is not removed here.
    /// </summary>
    private void ChangeLanguage(CLanguageInfo _Entry)
    {
        CDralaviaLocaManager.GetInstance().Language = _Entry.m_LangString;
        CCCMemoryDB.Language = _Entry.m_LangString;
        // Refresh menus
        CLogicManager.Instance.RemoveLogic(typeof(CCCMenuMainOld));
        CLogicManager.Instance.AddLogic<CCCMenuMainOld>();
        CLogicManager.Instance.AddLogic<CCCMenuGfxSettings>();
    }

    /// <summary>
    /// Switches immediately, after saving the resolution in effect so it can be restored. The popup
    /// is added exclusively with only Cancel and a left OK button; its callback and the PostUpdate
    /// countdown decide whether the change stays.
    /// </summary>
    private void ChangeResolution(CResolutionInfo _Entry)
    {
        if (_Entry != null)
        {
            m_LastResolution = UnityEngine.Screen.currentResolution;
            SetResolution(ref _Entry.m_Resolution);
            m_fTimer = 10f;

            var logicParams = new CCCPopupRequesterParams();
            // The first message shows the full 10 seconds; PostUpdate later rewrites it through
            // m_KeepSettingsLogic.
            logicParams.m_PopupMessage = CDralaviaLocaManager.GetInstance().Get(5001, (int)UnityEngine.Mathf.Max(m_fTimer, 0f));
            logicParams.m_PopupHeadline = CDralaviaLocaManager.GetInstance().Get(5000);
            logicParams.m_Identifier = "KeepSettings";
            logicParams.m_bShowCancel = true;
            logicParams.m_bShowOKLeft = true;
            logicParams.m_bShowOK = false;
            logicParams.m_bIsErrorScreen = false;
            logicParams.m_Callback = OnKeepSettingsResult;

            m_KeepSettingsLogic = CLogicManager.Instance.AddLogicExclusive<CCCPopupRequester>(logicParams);
        }
    }

    /// <summary>
    /// Either answer stops the countdown. Accepting reads the now-current mode back from Screen and
    /// stores its width, height and refresh rate in CCCMemoryDB; rejecting restores
    /// m_LastResolution.
    /// </summary>
    private void OnKeepSettingsResult(bool _Result)
    {
        if (_Result)
        {
            m_fTimer = -1f;
            var res = UnityEngine.Screen.currentResolution;
            CCCMemoryDB.ResX = res.width;
            var resY = UnityEngine.Screen.currentResolution;
            CCCMemoryDB.ResY = resY.height;
            CCCMemoryDB.Refresh = UnityEngine.Screen.currentResolution.refreshRate;
        }
        else
        {
            m_fTimer = -1f;
            SetResolution(ref m_LastResolution);
        }
    }

    /// <summary>
    /// Always requests fullscreen at the given width, height and refresh rate.
    /// </summary>
    private void SetResolution(ref UnityEngine.Resolution _Resolution)
    {
        CDralaviaDebug.Log("Changing resolution to: " + _Resolution.width + "x" + _Resolution.height + "@" + _Resolution.refreshRate);
        UnityEngine.Screen.SetResolution(_Resolution.width, _Resolution.height, true, _Resolution.refreshRate);
    }

    /// <summary>
    /// One entry per Screen.resolutions element in the same order, so indices line up with the
    /// search in SetCurrentResEntry.
    /// </summary>
    public void BuildResolutionList()
    {
        var resolutions = UnityEngine.Screen.resolutions;
        m_ResEntries = new CResolutionInfo[resolutions.Length];
        for (int i = 0; i < resolutions.Length; i++)
        {
            m_ResEntries[i] = new CResolutionInfo
            {
                m_Resolution = resolutions[i]
            };
        }
    }

    /// <summary>
    /// Display names are fetched from the loca manager in the language active when the list is
    /// built; the codes are the strings the loca manager is given. English is first, which makes it
    /// the fallback in SetCurrentLangEntry.
    /// </summary>
    public void BuildLanguageList()
    {
        var loca = CDralaviaLocaManager.GetInstance();
        m_LangEntries = new CLanguageInfo[]
        {
            new CLanguageInfo { m_DisplayString = loca.Get(10001), m_LangString = "eng" },
            new CLanguageInfo { m_DisplayString = loca.Get(10000), m_LangString = "ger" },
            new CLanguageInfo { m_DisplayString = loca.Get(10002), m_LangString = "ita" },
            new CLanguageInfo { m_DisplayString = loca.Get(10003), m_LangString = "fre" },
            new CLanguageInfo { m_DisplayString = loca.Get(10004), m_LangString = "spa" },
            new CLanguageInfo { m_DisplayString = loca.Get(10005), m_LangString = "pol" },
            new CLanguageInfo { m_DisplayString = loca.Get(10006), m_LangString = "jap" },
            new CLanguageInfo { m_DisplayString = loca.Get(10007), m_LangString = "dut" },
            new CLanguageInfo { m_DisplayString = loca.Get(10008), m_LangString = "por" },
            new CLanguageInfo { m_DisplayString = loca.Get(10009), m_LangString = "por-br" },
            new CLanguageInfo { m_DisplayString = loca.Get(10010), m_LangString = "rus" },
            new CLanguageInfo { m_DisplayString = loca.Get(10011), m_LangString = "gre" },
            new CLanguageInfo { m_DisplayString = loca.Get(10012), m_LangString = "tur" }
        };
    }

    private CCMonoBehaviour.CCCGuiScrollAreaVertical m_ScrollArea;
    /// <summary>
    /// Popup opened by ChangeResolution; its message is rewritten each countdown second.
    /// </summary>
    private CCCPopupRequester m_KeepSettingsLogic;
    private CGuiTextBox m_TBRes;
    private CGuiTextBox m_TBLang;
    /// <summary>
    /// Mode in effect before the last apply, restored on cancel or timeout.
    /// </summary>
    private UnityEngine.Resolution m_LastResolution;
    private CResolutionInfo[] m_ResEntries;
    private CLanguageInfo[] m_LangEntries;
    private int m_CurLangIdx;
    private int m_CurResIdx;
    /// <summary>
    /// Seconds left to confirm a resolution change; -1 (any value at or below 0) means nothing is
    /// pending.
    /// </summary>
    private float m_fTimer = -1f;
    /// <summary>
    /// Last whole second shown, so the popup text is rebuilt only when it changes.
    /// </summary>
    private int m_iLastTimer = -1;
}
