/*
 * Drives the player-info header of the menu: name, honor, level with its progress bar, both
 * currencies, the ammo bar with its text and the energy refill countdown. OnStart caches the
 * widgets from the "GUI_PlayerInfo" screen, builds the bars and publishes the instance through
 * GetInstance. After that, OnUpdate calls refreshUI and UpdateEnergyCounter every frame. Each
 * setter compares against a cached last value and writes its widget only when the value changed,
 * and currency changes also float a "+n" or "-n" text. Ammo purchases come back through
 * OnChildLogicRemoved, which re-runs UpdateAmmoFillbar.
 */
using UnityEngine;
using CCAppStores = EVersionType;

internal class CCCMenuPlayerInfoLogic : CCCLogicGuiTutorial
{
	
    /// <summary>
    /// Seconds the level display stays in its swapped state after the level button is pressed;
    /// refreshUI counts m_xpSwapTimer down from this value.
    /// </summary>
    private const float SWAP_TIMER = 1.0f;
    private CGuiScreen	m_GuiScreen;
    private CGuiTextBox m_TBName;
    private CGuiTextBox m_TBHonor;
    private CGuiTextBox m_TBLevel;
    private CGuiTextBox m_TCVirtual;
    private CGuiTextBox m_TCReal;
    private CGuiImage m_LevelProgress;
    private CGuiButton m_PaymentButton;
    private CProgressBar m_LevelBar;
    private CProgressBarWithBG m_AmmoBar;
    private CGuiTextBox m_AmmoText;
    private CGuiTextBox m_TBEnergyCounter;
    
    /// <summary>
    /// The "last" fields start at values that real readings are not expected to match, so the first
    /// refreshUI writes every widget. For the currencies, int.MaxValue also marks that no earlier
    /// amount exists, which suppresses the diff text on that first write.
    /// </summary>
    private int m_VCLast = int.MaxValue;
    private int m_RCLast = int.MaxValue;
    private int m_LevelLast = int.MaxValue;
    private int m_XpLast = int.MaxValue;
    private float m_ProgressLast = -1.0f;
    private float m_HonorLast = float.MinValue;
    /// <summary>
    /// An empty player name matches this starting value, so it is not written to the text box until
    /// a name different from it arrives.
    /// </summary>
    private string m_PlayerNameLast = string.Empty;
    /// <summary>
    /// Seconds the cheat button has been held; -1 means not held. OnGuiButtonPressed sets it to 0,
    /// OnUpdate adds unaffected delta time while it is non-negative, and a handled release sets it
    /// back to -1.
    /// </summary>
    private float m_BtnPressTime = -1.0f;
    private float m_xpSwapTimer = 0.0f;
    private bool m_xpSwapped = false;
    /// <summary>
    /// While true, refreshUI does nothing, so the widgets keep the values last written, for example
    /// by setVirtualCurrencyHide.
    /// </summary>
    private bool m_bBlockRefresh = false;
    private int m_PremiumAmmoLast = -1;

    /// <summary>
    /// Set at the end of OnStart and cleared in OnEnd, so GetInstance returns null outside that
    /// window.
    /// </summary>
    protected static CCCMenuPlayerInfoLogic m_instance;

    /// <summary>
    /// Scale the name text mesh had when the screen was found. setPlayerName restores it before
    /// each FitToSize, so every fit starts from the original size rather than from the size left by
    /// the previous name.
    /// </summary>
    private Vector2 m_TBNameOrigScale = Vector2.one;

    public	CCCMenuPlayerInfoLogic ()
	{
		GuiScene = "Scn_PlayerInfo";
	}

    public bool BlockRefresh 
    {
        get { return m_bBlockRefresh; }
        set 
        {
            m_bBlockRefresh = value;
        }
    }

    public static CCCMenuPlayerInfoLogic GetInstance()
    {
        return m_instance;
    }

	public override void OnStart ()
	{
		base.OnStart();
		
		// Widget lookups and bar setup happen only for the screen named "GUI_PlayerInfo"; any
		// other screen is ignored.
		foreach (CGuiScreen guiScreen in GuiScreens) 
		{
			if (guiScreen.name.Equals("GUI_PlayerInfo"))
			{
				m_GuiScreen = guiScreen;
				
				m_TBName = CUnityUtils.FindScript<CGuiTextBox> (m_GuiScreen.gameObject, "GuiTextBox_PlayerName");
                m_TBNameOrigScale = m_TBName.m_TextMesh.scale;
                
                m_TBHonor = CUnityUtils.FindScript<CGuiTextBox> (m_GuiScreen.gameObject, "GUITextBox_PlayerHonor");
                    
				m_TBLevel = CUnityUtils.FindScript<CGuiTextBox> (m_GuiScreen.gameObject, "GuiTextBox_PlayerLevel");	
				
				m_TCVirtual = CUnityUtils.FindScript<CGuiTextBox> (m_GuiScreen.gameObject, "GuiTextBox_VCAmount");	
				
				m_TCReal = CUnityUtils.FindScript<CGuiTextBox> (m_GuiScreen.gameObject, "GuiTextBox_RCAmount");
				
				m_LevelProgress = FindElement("Image_Bar_Fill_Level") as CGuiImage;
				m_LevelBar = new CProgressBar();
				m_LevelBar.Init(m_LevelProgress.Sprite, false, CUtils.EUVMode.Stretch, CUtils.EVertMode.Bottom);
		
                // This must run before the tutorial check below, because it is what creates
                // m_AmmoBar, which that check may hide.
                UpdateAmmoFillbar();
				
				// Starts the level bar empty; the refreshUI call at the end of OnStart then sets
				// the real progress.
				SetProgress(0);
				
				m_PaymentButton = CUnityUtils.FindScript<CGuiButton>(m_GuiScreen.gameObject, "GuiButton_AddRC");
                m_xpSwapped = false;
                m_xpSwapTimer = 0.0f;
                
                // The ammo bar is hidden while a tutorial with an index below 20 is running.
                if(CCCTutorialManager.Instance != null &&
                   CCCTutorialManager.Instance.CurrentTutorial != null &&
                   CCCTutorialManager.Instance.CurrentTutorial.Idx < 20)
                {
                    m_AmmoBar.Visible = false;
                }

                CGuiElement honorElement = FindElement("GUIElement_Player_Honor_Pos");
                // Honor is hidden and disabled while the player's level is below the minimum level
                // for multiplayer.
                if(CGameManager.Instance.Level < CCCBaseConfiguration.Instance.MinPlayerLevelMultiplayer)
                {
                    honorElement.RenderActive = false;
                    honorElement.Enabled = false;
                }

                CGuiButton btn = CUnityUtils.FindScript<CGuiButton> (m_GuiScreen.gameObject, "Gui_Button_info");
                if (btn != null)
                {
                    // The info button is shown only for the two store versions compared here; if
                    // the button is not found, nothing changes.
                    btn.RenderActive = (CCCAppInfo.GetCurrentClientVersion() == CCAppStores.GOOGLE_PLAY || CCCAppInfo.GetCurrentClientVersion() == CCAppStores.AMAZONSTORE);
                }
			}
		}
		// Fills every widget at once, then runs one OnUpdate so the timers and energy counter also
		// start from current values; m_instance is assigned last.
		refreshUI();
        OnUpdate();

        m_instance = this;
	}

    public override void OnEnd()
    {
        base.OnEnd();
        m_instance = null;
    }

    /// <summary>
    /// Values above 1 are clamped to 1; values below 0 pass through unchanged.
    /// </summary>
    private void SetProgress(float _Progress)
    {
        if(_Progress > 1.0f)
        {
            _Progress = 1.0f;
        }
        m_LevelBar.SetValueNormalized(_Progress);
    }

	public override void OnGuiButtonPressed (CGuiButton _Button, string _EventIdentifier)
	{
		switch (_EventIdentifier)
		{
			case "BtnLevelSwap":
                // refreshUI looks for the timer at exactly SWAP_TIMER to enter the swapped state.
                m_xpSwapTimer = SWAP_TIMER;
				break;
			
			case "BtnCheat":
            	m_BtnPressTime = 0.0f;
				break;
        }
	}
	
	public override void OnGuiButtonReleased (CGuiButton _Button, string _EventIdentifier)
	{

        // While an editor popup is open, releases are ignored entirely, including the reset of
        // m_BtnPressTime at the end.
        CCCGuiEditor editor = CCCGuiEditor.GetInstance();
        if (editor != null)
        {
            if (editor.AnyPopupActive())
                return;
        }

		switch (_EventIdentifier)
		{
		    case "BtnAddRC":
				CLogicManager.Instance.AddLogicExclusive<CCCPopupPayment>();
			    break;
		    case "BtnInfo":
                // The profile login screen opens only when online mode is allowed but there is no
                // server connection; otherwise the info button does nothing.
                if(CGameManager.Instance.IsOnlineModeAllowed() && !CConnectionManager.Instance.IsConnected())
                {
                    // clicked the info button and we are not connected to the server. maybe we are outside from network so open login screen
                    CLogicManager.Instance.AddLogicExclusive<CCCMenuProfile>();
                }
		        break;
			case "BtnCheat":
				Statistics();
			    break;
            case "BtnAddAmmo":
            {
                CCCEnergyManager.Instance.ShowBuyPremiumEnergyRequest(CCCPopupCurrencyRequest.PopupCurrencyType.ammoNormalFill);
            }
                break;
		}
		// Runs after every identifier, known or not, and ends the hold timer started by
		// "BtnCheat".
		m_BtnPressTime = -1.0f;
	}
	
	private void Statistics()
	{
		// The statistics popup for the local player opens only when the leaderboard manager
		// exists.
		if(CCCLeaderBoardManager.Instance != null)
		{
			var param = new CCCPopupPlayerStatisticsParams();
			param.m_PlayerId = CGameManager.Instance.LocalPlayer.Id;
			param.m_Identifier = "PopupPlayerStatistic";
			CCCPopupPlayerStatistics popup = CLogicManager.Instance.AddLogicExclusive<CCCPopupPlayerStatistics>(param);
		}
	}
	
	public override void OnUpdate ()
	{
		base.OnUpdate();
		refreshUI();
		
		if(m_BtnPressTime >= 0)
		{
			m_BtnPressTime += CUtils.DeltaTimeUnaffected;
		}
        
        UpdateEnergyCounter();
	}

    public override void PostUpdate()
    {
        // The base PostUpdate is skipped while an editor popup is active.
        CCCGuiEditor editor = CCCGuiEditor.GetInstance();
        if (editor != null)
        {
            if (editor.AnyPopupActive())
                return;
        }

        base.PostUpdate();
    }
	
	private void setPlayerName(string name)
	{
		// The name widget is touched only when the name differs from the last one written.
		if (m_PlayerNameLast != name)
		{
            if (m_TBName != null)
            {
                m_TBName.Text = name;
            }
			m_PlayerNameLast = name;
            
            if (m_TBName != null)
            {
                m_TBName.m_TextMesh.scale = m_TBNameOrigScale;
                m_TBName.FitToSize();
            }
		}
	}
	
    private void SetPlayerHonor(float _honor)
    {
        if (m_HonorLast != _honor)
        {
            if (m_TBHonor != null)
            {
                m_TBHonor.Text = _honor.ToString();
            }
            m_HonorLast = _honor;
        }
    }

	private void setLevel(int level, float progress)
	{
		// Level and progress are compared separately, so an XP gain within the same level only
		// moves the bar.
		if (m_LevelLast != level)
		{
			m_TBLevel.Text = level.ToString();
			m_LevelLast = level;				
		}
		
		if (m_ProgressLast != progress)
		{
			SetProgress(progress);
			m_ProgressLast = progress;
		}
	}
	
	void setVirtualCurrency(int amount)
	{
		// Example: a previous amount of 100 and a new amount of 150 set the text to "150" and
		// float a green "+50". Going from 150 to 120 floats a red "-30". On the first call the
		// cache still holds int.MaxValue, so no diff is shown.
		if (m_VCLast != amount )
		{		
			m_TCVirtual.Text = amount.ToString();

            int diff = amount - m_VCLast;
            if(m_VCLast != int.MaxValue)
            {
                ShowDiffText(diff, m_TCVirtual);
            }
			
            m_VCLast = amount;
		}   
	}
    /// <summary>
    /// Updates the coin text and the cache without a diff text. Because the cache now holds this
    /// amount, the next refreshUI sees no change and shows no diff for it either.
    /// </summary>
    public void setVirtualCurrencyHide(int amount)
    {
        if (m_VCLast != amount)
        {
            m_TCVirtual.Text = amount.ToString();
            m_VCLast = amount;
        }
    }
	
	void setRealCurrency(int amount)
	{
		// Same flow as setVirtualCurrency, applied to the premium currency text.
		if (m_RCLast != amount )
		{		
			m_TCReal.Text = amount.ToString();

            int diff = amount - m_RCLast;
            if(m_RCLast != int.MaxValue)
            {
                ShowDiffText(diff, m_TCReal);
            }

            m_RCLast = amount;
		}   
	}

    /// <summary>
    /// Floats a diff next to the ammo text. A zero diff returns before any lookup. If the ammo text
    /// box is not cached, it is looked up with FindElement first and then by scene object name.
    /// </summary>
    public void ShowDiffText(int _Diff)
    {
        if (_Diff == 0)
        {
            return;
        }

        if(m_AmmoText == null)
        {
            m_AmmoText = FindElement("GuiTextBox_AmmoAmount") as CGuiTextBox;
            if (m_AmmoText == null)
            {
                GameObject myElement = GameObject.Find("GuiTextBox_AmmoAmount");
                if(myElement != null)
                {
                    m_AmmoText = myElement.GetComponent<CGuiTextBox>();
                }
                CDralaviaDebug.LogWarning("FindElement not working!");
            }
        }
        ShowDiffText(_Diff,m_AmmoText);

    }

    /// <summary>
    /// Positive values get a "+" prefix and green, while negative values keep the minus from
    /// ToString and stay red: 5 becomes green "+5" and -3 becomes red "-3". The text appears 10
    /// units below the element, on the element's own layer. A zero diff or a null element shows
    /// nothing.
    /// </summary>
    private void ShowDiffText(int _Diff, CGuiElement _Element)
    {
        if (_Diff == 0 || _Element == null)
        {
            return;
        }
        string text;
        Color color = Color.red;

        if (_Diff > 0)
        {
            color = Color.green;
            text = "+";
        }
        else
        {
            text = string.Empty;
        }

        text += _Diff.ToString();

        var position = _Element.transform.position;
        position.y -= 10;

        CCCMatchManagerBase.ShowHitText(text.ToString(), position, color, 2.0f, false, _Element.gameObject.layer, false, TextAnchor.MiddleLeft, false, false);
    }
	
	public void refreshUI()
	{
        // Nothing refreshes without a game manager or while BlockRefresh is set; with no local
        // player, the widgets keep their last values.
        if (CGameManager.Instance != null && !m_bBlockRefresh)
        {
            CCCBasePlayer player = CGameManager.Instance.LocalPlayer;
            if (player != null)
            {
                setPlayerName(player.Name);

                SetPlayerHonor(player.Honour);
                
                    // Trace: "BtnLevelSwap" sets the timer to 1.0. The next refresh, still
                    // unswapped, sees exactly 1.0, enters the block, marks the display swapped and
                    // rewrites the level. Each later refresh subtracts delta time, and once the
                    // timer drops below 0 the block runs again, resetting the timer to 0 and
                    // swapped to false. A change in XP enters the block at any time.
                    if (m_xpSwapped)
                        m_xpSwapTimer -= CUtils.DeltaTime;
                    
                    // update UI on change or on xp swapped
                    if (m_XpLast != player.Xp || ((m_xpSwapped && m_xpSwapTimer < 0) || (!m_xpSwapped && m_xpSwapTimer == SWAP_TIMER)))
                    {
                        if (m_xpSwapTimer == SWAP_TIMER) 
                        {
                            // remember we are swapped now
                            m_xpSwapped = true;
                        }
                        if (m_xpSwapTimer < 0)
                        {
                            m_xpSwapTimer = 0; // reset timer
                            m_xpSwapped = false; // remember we swapped back
                        }
                        // At or above the maximum level, the bar is pinned full instead of using
                        // this level's percentage.
                        if (player.Level < CCCBaseConfiguration.Instance.MaxPlayerLevel)
                            setLevel(player.Level, player.XpPercentageThisLevel);
                        else
                            setLevel(player.Level, 1.0f);
                        // Caching XP here means the block runs again only on an XP change or a
                        // swap transition.
                        m_XpLast = player.Xp;
                    }
                setVirtualCurrency(player.IngameCoins);
                // Premium coins are cast to int before they are compared and displayed.
                setRealCurrency((int)player.PremiumCoins);
            }
        }
	}
	
	/// <summary>
	/// Enables and shows, or disables and hides, the payment button, then runs a full OnUpdate so
	/// the header reflects the new state at once. A missing button only logs a warning.
	/// </summary>
	public void ToggleVisibilityPaymentButton(bool isVisible)
	{
		if(m_PaymentButton != null)
		{
		    m_PaymentButton.Enabled = isVisible;
            m_PaymentButton.RenderActive = isVisible;
            CDralaviaDebug.Log("CCCMenuPlayerInfoLogic: paymentButton found");
		    this.OnUpdate();
		}
		else
		{
		    CDralaviaDebug.LogWarning("CCCMenuPlayerInfoLogic: paymentButton not found");
		}
	}

    public override void OnChildLogicRemoved(CLogicResult _Result)
    {
        // Only an OK result from the popup with identifier "BuyPremiumAmmoRequest" triggers a
        // purchase, and the bar is refreshed only when BuyPremiumEnergy reports success.
        CCCPopupRequesterResult popupResult = _Result as CCCPopupRequesterResult;
        if (popupResult != null)
        {
            if (popupResult.m_ePopupResult == CCCPopupRequesterResult.EResult.OK)
            {
                if (popupResult.m_Identifier == "BuyPremiumAmmoRequest")
                {
                    if (CCCEnergyManager.Instance.BuyPremiumEnergy())
                    {
                        UpdateAmmoFillbar();
                    }
                }
            }
        }
    }

    public void UpdateAmmoFillbar()
    {
        // If either the ammo text or the ammo bar is missing, both are looked up again and the bar
        // is recreated. Each lookup tries FindElement first and falls back to a scene-wide
        // GameObject.Find by the same name. If the fill image cannot be found, the new bar exists
        // but is left uninitialised.
        if(m_AmmoText == null || m_AmmoBar == null)
        {
            CGuiImage m_AmmoProgress = FindElement("Image_Bar_Fill_Ammo") as CGuiImage;
            if(m_AmmoProgress == null)
            {
                CDralaviaDebug.LogWarning("FindElement not working!");
                GameObject myElement = GameObject.Find("Image_Bar_Fill_Ammo");
                if(myElement != null)
                {
                    m_AmmoProgress = myElement.GetComponent<CGuiImage>();
                }
            }
            m_AmmoBar = new CProgressBarWithBG();
            if (m_AmmoProgress != null)
            {
                m_AmmoBar.Init(FindElement("GUIElement_Player_Ammo_Pos"), m_AmmoProgress.Sprite, false, CUtils.EUVMode.Stretch, CUtils.EVertMode.Bottom);
            }
            else
            {
                CDralaviaDebug.LogError("ammo bar image is null!");
            }
            m_AmmoText = FindElement("GuiTextBox_AmmoAmount") as CGuiTextBox;
            if (m_AmmoText == null)
            {
                GameObject myElement = GameObject.Find("GuiTextBox_AmmoAmount");
                if(myElement != null)
                {
                    m_AmmoText = myElement.GetComponent<CGuiTextBox>();
                }
                CDralaviaDebug.LogWarning("FindElement not working!");
            }
        }
        // The energy counter is looked up once and gets the outlined yellow text material when
        // found.
        if(m_TBEnergyCounter == null)
        {
            m_TBEnergyCounter = FindElement("GuiTextBox_EnergyCounter") as CGuiTextBox;
            if (m_TBEnergyCounter == null)
            {
                GameObject myElement = GameObject.Find("GuiTextBox_EnergyCounter");
                if(myElement != null)
                {
                    m_TBEnergyCounter = myElement.GetComponent<CGuiTextBox>();
                }
            }
            if(m_TBEnergyCounter != null)
            {
                m_TBEnergyCounter.GetComponent<Renderer>().material = CCCGlobalMaterials.YellowTextMaterialOutlined;
            }
        }
        
        if(m_TBEnergyCounter != null)
        {
            // Below maximum ammo the countdown is shown, and if the refill timer is not running
            // (Timer at or below 0) it is started here. At or above maximum, the counter is hidden
            // and disabled.
            if (CGameManager.Instance.PremiumAmmos < CCCEnergyManager.Instance.GetMaxEnergy())
            {
                m_TBEnergyCounter.RenderActive = true;
                m_TBEnergyCounter.Enabled = true;

                if (CCCEnergyManager.Instance.Timer <= 0)
                {
                    CDralaviaDebug.LogWarning("Manual timer start!");
                    CCCEnergyManager.Instance.StartEnergyAutoRefillTimer();
                }
            }
            else
            {
                m_TBEnergyCounter.RenderActive = false;
                m_TBEnergyCounter.Enabled = false;
            }
        }

        UpdateAmmoFillbar(m_AmmoBar, m_AmmoText);
    }

    /// <summary>
    /// Static, so any bar and label can be filled from the same ammo values. Example with a maximum
    /// of 5: 3 ammo gives 0.6 × 0.85 = 0.51, 5 ammo gives 0.85, and 6 ammo gives 1.2, which is
    /// clamped to 1.0 without scaling.
    /// </summary>
    public static void UpdateAmmoFillbar(CProgressBar _AmmoBar, CGuiTextBox _text)
    {
        float progress = (float)CGameManager.Instance.PremiumAmmos / (float)CCCEnergyManager.Instance.GetMaxEnergy();
        if (progress > 1.0f)
        {
            progress = 1.0f;
        }
        else
        {
            progress *= 0.85f; // fix to mask area
        }

        if (_AmmoBar != null)
        {
            _AmmoBar.SetValueNormalized(progress);
        }


        if (_text != null)
        {
            // The label is localized text 40, formatted with the current ammo cast to int and the
            // maximum energy.
            _text.Text = CDralaviaLocaManager.GetInstance().Get(40, ((int)CGameManager.Instance.PremiumAmmos).ToString(), CCCEnergyManager.Instance.GetMaxEnergy().ToString());
        }

        // At zero or negative ammo, the label is wrapped in red color tags.
        if (_text != null && CGameManager.Instance.PremiumAmmos <= 0)
        {
            _text.Text = "[color=255,0,0]" + _text.Text + "[colorend]";
        }
        
    }

    /// <summary>
    /// Runs every OnUpdate. It does nothing when the counter or the energy manager is missing, when
    /// the timer is negative, or when the counter is disabled because ammo is full.
    /// </summary>
    private void UpdateEnergyCounter()
    {
        if(m_TBEnergyCounter == null || CCCEnergyManager.Instance == null)
        {
            return;
        }

        if(CCCEnergyManager.Instance.Timer >= 0 && m_TBEnergyCounter.Enabled)
        {
            if(CCCEnergyManager.Instance.Timer > 0)
            {
                // Timer is treated as seconds and converted at 10,000,000 ticks per second, plus
                // one extra second so the display rounds up. A timer of 12.3 becomes 13.3 s and
                // shows 0 minutes 13 seconds; 59.4 becomes 60.4 s and shows 1 minute 0 seconds.
                var timeSpanToDisplay = new System.TimeSpan((long)(CCCEnergyManager.Instance.Timer * 10000000) + 10000000);
                m_TBEnergyCounter.SetTextParameters(timeSpanToDisplay.Minutes,timeSpanToDisplay.Seconds);
            }
            else
            {
                // At exactly zero, only rendering is switched off; UpdateAmmoFillbar is what turns
                // it back on.
                m_TBEnergyCounter.RenderActive = false;
            }
        }
    }
}
