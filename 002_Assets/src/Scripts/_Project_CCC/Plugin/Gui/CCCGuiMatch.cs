/*
 * Runs the in-match HUD as a GUI logic. OnStart wires the scene elements: cannon damage bar, menu
 * button, the how-to-shoot hint, and for campaign matches a battle-time bar with three stars.
 * OnUpdate refreshes them each frame. Ending a match is split in two steps: the static Trigger
 * methods only set static flags, and online they also send a leave request.
 * CheckBacktToChooseFortressOrFinishMatch, run from OnUpdate, reads those flags and rebuilds the
 * logic stack. OnChildLogicRemoved chains the popups that follow the results screen, and it
 * restores Time.timeScale where button handlers set it to 0.
 */
using UnityEngine;
using System;

public class CCCGuiMatch : CCCLogicGuiTutorial
{
    /// <summary>
    /// When this equals typeof(CCCGuiEditor), returning to fortress selection also adds a
    /// CCCGuiEditor logic; any other type adds nothing extra.
    /// </summary>
    public Type m_NextLogic = null;

    public CGuiTextBox m_TBHowToShoot;
    /// <summary>
    /// Set in OnStart and cleared in OnEnd, so the static ShowHowToShoot reaches the live HUD or
    /// does nothing.
    /// </summary>
    private static CCCGuiMatch s_Instance;
    private bool m_GuiReady;
    /// <summary>
    /// Identifier given to the leave-match requester, and matched again in OnChildLogicRemoved to
    /// recognise its result.
    /// </summary>
    public static string m_sLeaveMatchIdentifier = "InfoLeaveMatch";

    /// <summary>
    /// When false, OnUpdate calls base.PostUpdate instead of base.OnUpdate; the rest of the HUD
    /// update still runs.
    /// </summary>
    public bool m_bUpdate = true;

    public bool GuiReady
    {
        get { return m_GuiReady; }
        set { m_GuiReady = value; }
    }

    #region Battle Time
    public CGuiElement m_BattleTime;
    public CGuiImageSliced m_BattleTimeFillBar;
    /// <summary>
    /// Total attack points of the opponent's fortress. -1 means the battle-time stars have not been
    /// set up yet.
    /// </summary>
    public int m_BattleTimeAttackPoints = -1;
    public bool m_BattleTimeEnabled = false;
    /// <summary>
    /// Index 0 is the time to beat for three stars and index 1 the time for two. They are compared
    /// with the match duration in milliseconds.
    /// </summary>
    public float[] m_BattleTimeStarTimeout = null;
    /// <summary>
    /// Index 0 holds GuiElement_Star3, 1 holds Star2 and 2 holds Star1.
    /// </summary>
    public CGuiElement[] m_BattleTimeStars = null;
    /// <summary>
    /// One flag each for stars 0 and 1, so each star's animation is started only once.
    /// </summary>
    public bool[] m_BattleTimeStarsReached = null;
    /// <summary>
    /// Latches after the loss handling in OnUpdate, so that block runs only once.
    /// </summary>
    protected bool m_BattleTimeStarsLose = false;
    #endregion

	public CCCGuiMatch() : base()
    {
        GuiScene = "Scn_InGameGui";

        // The coupon wait state and the static fight are reset here because static fields keep
        // their values from the previous match.
        m_bWaitForCouponData = false;
        m_WaitForCouponDataTimer = null;

        CCCGuiMatch.static_Fight = null;
	}

	public override void OnParams(CLogicParams _Params)
    {
		CCCGuiMatchParams GuiMatchParams = _Params as CCCGuiMatchParams;

		if ( GuiMatchParams != null )
        {
			m_NextLogic = GuiMatchParams.m_NextLogic;
		}
        else
        {
			// Without CCCGuiMatchParams the match returns to the editor by default.
			m_NextLogic = typeof(CCCGuiEditor);
		}
	}

    private GameObject ActiveWeaponGameobject;
    private GameObject AddAmmoGameobject;
    private GameObject BuffElementsGameobject;

    /// <summary>
    /// Starts the CCC GUI match.
    /// Unload unused assets to free memory.
    /// </summary>
    public override void OnStart()
    {
		CDralaviaDebug.Log("Starting CCCGuiMatch", CDralaviaLogType.NONE);
        Resources.UnloadUnusedAssets();

        if (GuiScreens != null && GuiScreens.Count > 0)
        {
            //prepare player one vars       
            m_Ctrl1 = CCCMatchManager.Instance.GetController(CCCMatchManager.Instance.LocalPlayerType);
            // m_WpnCtrl is null when the local controller is not a CCCWeaponController; OnUpdate
            // then shows the damage bar as 0 of 1.
            m_WpnCtrl = m_Ctrl1 as CCCWeaponController;
            GameObject cannonDmgBarObj = GameObject.Find("Image_dmg");
            if (cannonDmgBarObj != null)
            {
                m_CannonDmgBar = new CProgressBar();
                m_CannonDmgBar.Init(cannonDmgBarObj.GetComponent<tk2dSprite>(), true, EUVMode.Bottom, EVertMode.Center);
            }
            // Static end-of-match flags are cleared so values left from an earlier match cannot
            // end this one. This only happens when the logic has GUI screens.
            m_bBackToChooseFortress = false;
            m_bFinishMatch = false;				
        }

        if (Application.platform == RuntimePlatform.Android)
        {
            //disable menu button on Android
            GameObject buttonMenu = GameObject.Find("Btn_Menu");
            if (buttonMenu != null)
            {
                buttonMenu.SetActive(false);
            }
        }           
        
        //reset match timeouts
        if (CCCMatchManager.Instance != null)
        {
            CCCMatchManager.Instance.ResetConnectionTimers();
        }

        CGuiButton btnMenu = FindElement("GuiButton_Menu") as CGuiButton;
        // The menu button is hidden and disabled while the base tutorial is active.
        bool show_btnMenu = !(CCCTutorialManager.Instance != null && CCCTutorialManager.Instance.IsBaseTutorialActive());
        btnMenu.RenderActive = show_btnMenu;
        btnMenu.Enabled = show_btnMenu;

		//TutorialHowToShoot
		m_TBHowToShoot = FindElement("GuiTextBox_HowToShoot") as CGuiTextBox;
		// The hint starts hidden; TutorialListener shows it when tutorial step 1 is announced.
		ShowHowToShoot_(false);
        if (CCCTutorialManager.Instance != null)
        {
            CCCTutorialManager.Instance.OnTutorialListener = TutorialListener;
        }

        s_Instance = this;

        #region Battle Time
        m_BattleTime = FindElement("BattleTime");
        // The fill bar is looked up in every match, but it is only driven while
        // m_BattleTimeEnabled is true.
        m_BattleTimeFillBar = CUnityUtils.FindGameObject(m_BattleTime.gameObject, "Image_Bar_Fill_Time").GetComponent<CGuiImageSliced>();
        if (IsCampaignMatch())
        {
            m_BattleTime.gameObject.SetActive(true);
            m_BattleTime.RenderActive = true;
            m_BattleTime.enabled = true;
            m_BattleTimeEnabled = true;
            //find all stars
            m_BattleTimeStars = new CGuiElement[3];
            m_BattleTimeStars[0] = CUnityUtils.FindGameObject(m_BattleTime.gameObject, "GuiElement_Star3").GetComponent<CGuiElement>();
            m_BattleTimeStars[1] = CUnityUtils.FindGameObject(m_BattleTime.gameObject, "GuiElement_Star2").GetComponent<CGuiElement>();
            m_BattleTimeStars[2] = CUnityUtils.FindGameObject(m_BattleTime.gameObject, "GuiElement_Star1").GetComponent<CGuiElement>();
            //set those stars invisible
            for (int iStar = 0; iStar < 3; ++iStar)
            {
                m_BattleTimeStars[iStar].RenderActive = false;
                m_BattleTimeStars[iStar].enabled = false;
            }
        }
        else
        {
            m_BattleTime.gameObject.SetActive(false);
            m_BattleTime.RenderActive = false;
            m_BattleTime.enabled = false;
            m_BattleTimeEnabled = false;
        }
        #endregion

        CCCTutorialManager.UnblockTutorials();
	}

    /// <summary>
    /// Determines whether this instance is campaign match.
    /// True if otherPlayer not set and aifortessId is filled with ids
    /// </summary>
    private bool IsCampaignMatch()
    {
        // A campaign match is not synchronous online multiplayer, has no other player, and has a
        // nonzero AI fortress id.
        return CGameManager.MatchModus != MatchType.SyncOnlineMultiplayer && CGameManager.Instance.OtherPlayer == null && CGameManager.Instance.AIFortressId != 0;
    }

    private void TutorialListener(int _NextTutorial)
    {
        if (_NextTutorial == 1)
        {
            ShowHowToShoot_(true);
        }
    }

	private void ShowHowToShoot_(bool _Show)
    {
		if ( m_TBHowToShoot != null )
        {
			m_TBHowToShoot.RenderActive = _Show;
			// The hint is only shown or hidden; it never accepts input.
			m_TBHowToShoot.Enabled = false;
		}
	}

	public static void ShowHowToShoot(bool _Show)
    {
		if ( s_Instance != null )
        {
			s_Instance.ShowHowToShoot_(_Show);
		}
	}

    /// <summary>
    /// Tries the set info true if all match info ready 
    /// </summary>
    private void TrySetInfo()
    {
        // Called every frame from OnUpdate until the controllers and local player are ready.
        // m_bInfoSet then latches even if the name plates could not be filled.
        if (!m_bInfoSet && CCCMatchManager.Instance != null)
        {
            CCCBasePlayer LocalPlayer = CGameManager.Instance.LocalPlayer;

            if (CCCMatchManager.Instance.ControllerReady && LocalPlayer != null)
            {
                m_bInfoSet = true;
                bool bPlayerInfoSet = false;
                bool bEnemyInfoSet = false;
                // Name plates are filled only when another player is present. Otherwise both flags
                // stay false and the layout below is shifted.
                if (CGameManager.Instance.OtherPlayer != null) //multiplayer
                {
                    CGuiElement PlayerInfoPos = FindElement("GUIElement_Player_NameLevel_Pos");
                    float ProgressValue = getProgress();
                    bPlayerInfoSet = SetInfo(PlayerInfoPos, LocalPlayer.Name, LocalPlayer.Level, ProgressValue, false);

                    CGuiElement EnemyInfoPos = FindElement("GUIElement_Enemy_NameLevel_Pos");
                    bEnemyInfoSet = false;

                    CCCBasePlayer OtherPlayer = CGameManager.Instance.OtherPlayer;
                    if (OtherPlayer != null)
                    {
                        // getProgress takes no player and reads the game manager's own level and
                        // XP values. A negative result is clamped to 0 for the enemy plate.
                        ProgressValue = getProgress();
                        if (ProgressValue < 0)
                            ProgressValue = 0;
                        bEnemyInfoSet = SetInfo(EnemyInfoPos, OtherPlayer.Name, OtherPlayer.Level, ProgressValue, true);
                    }
                    else
                    {
                        bEnemyInfoSet = SetInfo(EnemyInfoPos, CCCMatchManager.Instance.EnemyName,
                            CCCMatchManager.Instance.EnemyLevel, -1, true);
                    }
                }

                // If either plate stayed unset, the menu button and the ammo display are moved to
                // local y 340.
                if (!bPlayerInfoSet || !bEnemyInfoSet)
                {
                    CGuiElement menuButton = FindElement("GuiButton_Menu");
                    Vector3 pos;
                    if (menuButton != null)
                    {
                        pos = menuButton.transform.localPosition;
                        pos.y = 340;
                        menuButton.transform.localPosition = pos;
                    }

                    CGuiElement ammoPosElement = FindElement("GUIElement_Player_Ammo_Pos");
                    if (ammoPosElement != null)
                    {
                        Vector3 ammoPos = ammoPosElement.transform.localPosition;
                        ammoPos.y = 340;
                        ammoPosElement.transform.localPosition = ammoPos;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns -1 for a negative level and 1 at the configured maximum level, so the bar shows full
    /// there. Otherwise it returns the XP fraction of the current level.
    /// </summary>
    private float getProgress()
    {
        int nLvl = CGameManager.Instance.Level;
        if (nLvl < 0)
            return -1;
        if (nLvl == CCCBaseConfiguration.Instance.MaxPlayerLevel)
            return 1;
        return CGameManager.Instance.XpPercentageThisLevel;
    }

    /// <summary>
    /// Progress above 1 is clamped to 1, so 1.3 shows as a full bar. A negative level hides the
    /// plate and returns false, which TrySetInfo uses to shift the layout.
    /// </summary>
    public bool SetInfo(CGuiElement _InfoRoot, string _PlayerName, int _PlayerLevel, float _PlayerProgress, bool _PlacedOnRightSide)
    {

        if (_PlayerProgress > 1)
            _PlayerProgress = 1;

        if (_PlayerLevel >= 0)
        {
            CGuiTextBox NameTB = CUnityUtils.FindScript<CGuiTextBox>(_InfoRoot.gameObject, "GuiTextBox_PlayerName");
            CGuiTextBox LevelTB = CUnityUtils.FindScript<CGuiTextBox>(_InfoRoot.gameObject, "GuiTextBox_PlayerLevel");
            CGuiImage LevelProgress = CUnityUtils.FindScript<CGuiImage>(_InfoRoot.gameObject, "Image_Bar_Fill_Level");
            CProgressBar pb = new CProgressBar();
            pb.Init(LevelProgress.Sprite, false, EUVMode.Bottom, EVertMode.Center);
            pb.SetValueNormalized(_PlayerProgress);

            NameTB.Text = CGameManager.ClampUsername(_PlayerName);
            NameTB.FitToSize();
            LevelTB.Text = _PlayerLevel.ToString();
            LevelTB.FitToSize();

            if (_PlacedOnRightSide)
            {
                Vector2 Bounds = NameTB.m_TextMesh.GetMeshDimensionsForString(NameTB.m_TextMesh.text, true);
                CGuiImage LevelStarImage = CUnityUtils.FindScript<CGuiImage>(_InfoRoot.gameObject, "Image_Symbol_Levelstar");

                Vector3 LevelStarImagePos = LevelStarImage.transform.localPosition;
                // On the right-side plate the level star sits left of the name at x = -(name width
                // + 37); a name 120 units wide puts it at -157.
                LevelStarImagePos.x = -(Bounds.x + 37);
                LevelStarImage.transform.localPosition = LevelStarImagePos;
            }

            _InfoRoot.RenderActive = true;
            _InfoRoot.Enabled = true;
            return true;
        }
        else
        {
            _InfoRoot.RenderActive = false;
            _InfoRoot.Enabled = false;
            return false;
        }
    }

	public override void OnEnd()
    {
		CCCGuiMatch.s_Instance = null;

		// Unless the match is returning to fortress selection, menu music fades in over 2 seconds
		// and the match sound fades out.
		if ( CCCGuiMatch.m_bBackToChooseFortress == false )
        {
			StartMenuSound(2);
            if (CAudioManager.Instance != null)
            {
                CAudioManager.Instance.FadeOutAndDestroyGameObject(CCCLogicMatch.soundname, 2);
            }
		}
        base.OnEnd();
	}

    CCCWeaponController m_controller = null;

    private CProgressBar m_CannonDmgBar = null;
    private CCCController m_Ctrl1;
    private CCCWeaponController m_WpnCtrl;

    bool m_bInfoSet = false;
    bool m_bHUDSet = false;

	public override void OnUpdate()
    {
        // Order matters: base update first, then name plates, damage bar, end-of-match checks,
        // coupon timer and battle time.
        if (m_bUpdate)
            base.OnUpdate();
        else
            base.PostUpdate();

        TrySetInfo();

        //------ cannon hp bar ---------------------------
        if(m_CannonDmgBar != null)
        {            
            if (m_WpnCtrl != null && m_WpnCtrl.ActiveWeaponScript != null && m_WpnCtrl.ActiveWeaponScript.ComponentFull != null)
            {
                // The bar range is 0 to the active weapon's full Hp and shows its current Hp.
                m_CannonDmgBar.SetBorders(0, m_WpnCtrl.ActiveWeaponScript.ComponentFull.Hp);
                m_CannonDmgBar.SetValue(m_WpnCtrl.ActiveWeaponScript.ComponentFull.CurrentHp);
            }
            else
            {
                m_CannonDmgBar.SetBorders(0, 1);
                m_CannonDmgBar.SetValue(0);
            }
        }
        //------------------------------------------------ 
        if (!CGameManager.s_bLeavingToMenu)
        {
            CheckBacktToChooseFortressOrFinishMatch();
        }   

        //Hide gui when ingame-timer is over
        if (CCCMatchManager.Instance != null && CCCMatchManager.Instance.MatchFinished)
        {
            if (ActiveWeaponGameobject != null)
                ActiveWeaponGameobject.SetActive(false);
            if (AddAmmoGameobject != null)
                AddAmmoGameobject.SetActive(false);
            if (BuffElementsGameobject != null)
                BuffElementsGameobject.SetActive(false);
        }
        //-------------------------------------------------

        if (m_WaitForCouponDataTimer != null)
        {
            m_WaitForCouponDataTimer.Update(Time.deltaTime);
            if (m_WaitForCouponDataTimer.CheckAndReset())
            {
                TriggerEndGameAndBackToChooseFortress();
                m_bShowCoupon = false;
                m_bWaitForCouponData = false;
                m_bCouponDataReady = false;
                m_WaitForCouponDataTimer = null;
            }
        }

        #region Battle Time. Showing starts
        if (m_BattleTimeEnabled && CCCMatchManager.Instance != null)
        {
            // Setup waits until the opponent's full component is known. It runs once, because
            // afterwards m_BattleTimeAttackPoints is no longer -1.
            if (m_BattleTimeAttackPoints == -1 && CCCMatchManager.Instance.OtherPlayerFullComponent != null)
            {
                //the first time is set up
                m_BattleTimeAttackPoints = CCCFortressConfigurationManager.Instance.GetTotalAp(CCCMatchManager.Instance.OtherPlayerFullComponent);

                //find border for stars
                m_BattleTimeStarTimeout = new float[2];
                m_BattleTimeStarTimeout[0] = CGameManager.Instance.CalculateStarsTimeToBeat(3, m_BattleTimeAttackPoints);
                m_BattleTimeStarTimeout[1] = CGameManager.Instance.CalculateStarsTimeToBeat(2, m_BattleTimeAttackPoints);
                //set those stars invisible
                m_BattleTimeStarsReached = new bool[2];
                m_BattleTimeStarsReached[0] = false;
                m_BattleTimeStarsReached[1] = false;
                for (int iStar = 0; iStar < 3; ++iStar)
                {
                    if (iStar != 2)
                    {
                        //set those stars position in their relative position. 
                        // Map [0.. StarTimeout[1]] -> [right..middle]
                        m_BattleTimeStars[iStar].transform.localPosition = new Vector3(((-0.5f / m_BattleTimeStarTimeout[1]) * m_BattleTimeStarTimeout[iStar] + 1.0f) * 437.0f, 0f, -100f);
                    }
                    m_BattleTimeStars[iStar].RenderActive = true;
                    m_BattleTimeStars[iStar].enabled = true;
                }
            }
            if (m_BattleTimeAttackPoints != -1 && CCCMatchManager.Instance.Fight != null && CCCMatchManager.Instance.MatchStarted)
            {
                float timeInMillis = CCCMatchManager.Instance.MatchDuration * 1000.0f;
                // fill = 0.25 + max((1 - 0.5·d/t2)·6.75, 0), where d is the match duration in ms,
                // and is never below 0.4. With t2 = 60000: d = 0 gives 7.0, d = 30000 gives
                // 5.3125, and d ≥ 120000 gives 0.25, raised to 0.4.
                float fillValue = 0.25f + Math.Max(((-0.5f / m_BattleTimeStarTimeout[1]) * timeInMillis + 1.0f) * 6.75f, 0f);
                if (fillValue < 0.4f)
                {
                    fillValue = 0.4f;
                }
                m_BattleTimeFillBar.SlicedSprite.scale = new Vector3(fillValue, m_BattleTimeFillBar.SlicedSprite.scale.y, m_BattleTimeFillBar.SlicedSprite.scale.z);
                for (int iStar = 0; iStar < 2; ++iStar)
                {
                    // Times are compared in whole seconds. With a 30000 ms limit, 30999 ms gives
                    // 30 > 30, which is false; 31000 ms triggers the star's animation.
                    if((int)timeInMillis / 1000 > (int)m_BattleTimeStarTimeout[iStar] / 1000 && !m_BattleTimeStarsReached[iStar])
                    {
                        StartBattleTimeStarsAnimations(iStar);
                        m_BattleTimeStarsReached[iStar] = true;
                    }                    
                }
            }
            // On a local loss, the star animations not yet played start, and star 2's animation
            // always plays. The latch below makes this run once per match.
            if (CCCMatchManager.Instance.MatchFinished && CCCGuiMatch.static_Fight != null && !m_BattleTimeStarsLose)
            {
                if (CCCGuiMatch.static_Fight.LoserId == CGameManager.Instance.LocalPlayer.Id)
                {
                    for (int iStar = 0; iStar < 2; ++iStar)
                    {
                        if (!m_BattleTimeStarsReached[iStar])
                        {
                            StartBattleTimeStarsAnimations(iStar);
                        }
                    }
                    StartBattleTimeStarsAnimations(2);
                }
                m_BattleTimeStarsLose = true;
            }
        }
        #endregion
    }

    private void StartBattleTimeStarsAnimations(int _index)
    {
        CDralaviaDebug.Log("StartBattleTimeStarsAnimations " + _index);
        // An index outside the star array, or a missing array, only logs an error.
        if ( _index < 0 || m_BattleTimeStars == null || _index >= m_BattleTimeStars.Length)
        {
            CDralaviaDebug.LogError("Index invalid!", CDralaviaLogType.GSA);
            return;
        }
        // Plays every Animation found under the star, then the score-bar sound.
        Animation[] anims = m_BattleTimeStars[_index].GetComponentsInChildren<Animation>();
        foreach (Animation anim in anims)
        {
            anim.Play();
        }        
        if (CAudioManager.Instance != null)
        {
            CAudioManager.Instance.Play("sfx_gui_battle_scorebar", PlayType.Single);
        }
    }

    private void CheckBacktToChooseFortressOrFinishMatch()
    {
        bool localOrder = true;

        // Returning to fortress selection shows the loading screen and replaces all logics with
        // the editor, background and player info logics. It then clears the flag and sets
        // s_bLeavingToMenu so OnUpdate stops calling this.
        if (CCCGuiMatch.m_bBackToChooseFortress && CCCGuiMatch.m_bRematch == false)
        {
            CDralaviaDebug.Log("CheckBacktToChooseFortressOrFinishMatch()");
            CCCLoadingScreenManager.ShowScreen(0, 0);
            
            CLogicManager.Instance.RemoveAllLogics();

            CCCCMenuEditorLogicParams EditorLogicParams = new CCCCMenuEditorLogicParams(CGameManager.Instance.LocalPlayerSlot);

            CLogicManager.Instance.AddLogic<CCCLogicEditor>(EditorLogicParams);
            CLogicManager.Instance.AddLogic<CCCMenuBackground>();

            CLogicManager.Instance.AddLogic<CCCMenuPlayerInfoLogic>();
            if(m_NextLogic == typeof(CCCGuiEditor))
                CLogicManager.Instance.AddLogic<CCCGuiEditor>();



            CCCGuiMatch.m_bBackToChooseFortress = false;
            CGameManager.s_bLeavingToMenu |= localOrder;
            this.StartMenuSound(0);
        }
        else if (CCCGuiMatch.m_bBackToChooseFortress && CCCGuiMatch.m_bRematch == true)
        {
            CLogicManager.Instance.RemoveAllLogics();

            CCCCMatchLogicParams matchLogicParams = new CCCCMatchLogicParams(CGameManager.Instance.SceneName, CGameManager.Instance.ScenarioId, CGameManager.Instance.Field);
            //starte ein Richtiges Match
            CCCGuiMatchParams guiMatchParams = new CCCGuiMatchParams(typeof(CCCGuiEditor));

            CLogicManager.Instance.AddLogic<CCCLogicMatch>(matchLogicParams);
            CLogicManager.Instance.AddLogic<CCCGuiMatch>(guiMatchParams);

            CCCGuiMatch.m_bRematch = false;
            CGameManager.Instance.Rematch = true;
        }

		//do this after pressing back button, because then GameManager has time to interpret match results
		if ( CCCGuiMatch.m_bFinishMatch == true && CCCTutorialManager.ActionAllowed( "#FINISH_MATCH#") )
        {
            CCCMenuGameResultsParams gameResultsParams = new CCCMenuGameResultsParams(CCCGuiMatch.static_Fight);
			CLogicManager.Instance.AddLogicExclusive<CCCMenuGameResults>(gameResultsParams);
			m_bFinishMatch = false;
            
            // Coupon users who just levelled up to exactly the coupon's level trigger a server
            // sync. OnSyncFinished decides whether the coupon popup is shown.
            if(CGameManager.Instance.LocalPlayerCouponData != null && CGameManager.Instance.LocalPlayerCouponData.IsCouponUser &&
                CGameManager.Instance.HasLeveldUp && CGameManager.Instance.LocalPlayer.Level == CGameManager.Instance.LocalPlayerCouponData.Level)
            {
                m_bWaitForCouponData = true;
                m_bCouponDataReady = false;
                m_bShowCoupon = false;
                CGameManager.Instance.SyncPlayerInfoWithServer();
                CGameManager.Instance.OnSyncPlayerInfoFinished = OnSyncFinished;
            }

		}

        // The coupon popup opens once, when the level-up popup has closed and the synced coupon
        // data reports it reached.
        if (m_bShowCoupon && m_bCouponDataReady)
        {
            CLogicManager.Instance.AddLogicExclusive<CCCPopupCouponLogic>();
            m_bShowCoupon = false;
        }
	}

    bool m_bWaitForCouponData = false;
    bool m_bCouponDataReady = false;
    CTimer m_WaitForCouponDataTimer = null;

    /// <summary>
    /// Ends the coupon wait. Only a reached coupon marks the data ready and stops the fallback
    /// timer; otherwise a running timer later returns to fortress selection.
    /// </summary>
    private void OnSyncFinished()
    {
        CDralaviaDebug.Log("OnSyncFinished");
        m_bWaitForCouponData = false;
        if (CGameManager.Instance.LocalPlayerCouponData != null && CGameManager.Instance.LocalPlayerCouponData.Reached)
        {
            m_bCouponDataReady = true;
            m_WaitForCouponDataTimer = null;
        }
        CGameManager.Instance.OnSyncPlayerInfoFinished = null;
    }

    #region Cient - Cannon Fortress Plugin - communication
    public override void OnChildLogicRemoved(CLogicResult _Result)
    {
		if ( _Result != null )
        {
            // Results are chained: the results screen leads to level-up if online and levelled up,
            // and otherwise back to fortress selection.
            if ( _Result.GetType() == typeof(CCCMenuGameResultsResult) )
            {
                CCCMenuGameResultsResult gameResultsResult = _Result as CCCMenuGameResultsResult;
                if (gameResultsResult != null)
                {
                    if (CGameManager.Instance != null && CGameManager.Instance.HasLeveldUp && CConnectionManager.Instance.IsConnected())                    
                        CGameManager.Instance.ShowLevelUp();                    
                    else                    
                        CCCGuiMatch.TriggerEndGameAndBackToChooseFortress();                    
                }
			}
            else if (_Result.GetType() == typeof(CCCPopupLevelUpResult))
            {
                CCCPopupLevelUpResult lvlResult = _Result as CCCPopupLevelUpResult;
                if (lvlResult != null)
                {
                    // With no coupon pending, the game goes straight back. Otherwise the coupon
                    // popup is requested and a CTimer(1) is started as a fallback.
                    if(!m_bWaitForCouponData && !m_bCouponDataReady)
                        CCCGuiMatch.TriggerEndGameAndBackToChooseFortress();                        
                    else
                    {
                        m_bShowCoupon = true;
                        m_WaitForCouponDataTimer = new CTimer(1);
                    }
                }
            }
            else if (_Result.GetType() == typeof(CCCPopupCouponResult))
            {
                CCCPopupCouponResult couponResult = _Result as CCCPopupCouponResult;
                if (couponResult != null)
                {
                    CCCGuiMatch.TriggerEndGameAndBackToChooseFortress();
                }
            }
            else if (_Result.GetType() == typeof(CCCPopupRequesterResult))
            {
                CCCPopupRequesterResult requestResult = _Result as CCCPopupRequesterResult;
                if (requestResult != null && requestResult.m_Identifier == CCCGuiMatch.m_sLeaveMatchIdentifier)
                {
                    // Any leave-match answer unpauses the game. Choosing to leave online also
                    // sends a cancel packet; a send failure is only logged.
                    if (Time.timeScale == 0f)
                        Time.timeScale = 1f;
                    if (requestResult.m_ePopupResult == CCCPopupRequesterResult.EResult.OK_LEFT) //leave
                    {
                        if (CGameManager.Instance != null && CGameManager.MatchModus == MatchType.SyncOnlineMultiplayer)
                        {
                            CCCPMMatchCancel packet = new CCCPMMatchCancel();
                            if (!packet.Send())
                            {
                                CDralaviaDebug.LogError("Could not send game cancel message!");
                            }
                        }

                        CCCGuiMatch.TriggerEndGameAndBackToChooseFortress();
                        this.StartMenuSound(2);
                        CAudioManager.Instance.FadeOutAndDestroyGameObject(CCCLogicMatch.soundname, 2);
                    }

                    // Garbage collection and asset unloading run after the leave popup whatever
                    // the answer was.
                    System.GC.Collect();
                    Resources.UnloadUnusedAssets();
                }
                else if (requestResult != null && requestResult.m_Identifier == "BuyPremiumAmmoRequest")
                {
                    if (requestResult.m_ePopupResult == CCCPopupRequesterResult.EResult.OK_LEFT) //buy
                    {
                        bool successful = CCCEnergyManager.Instance.BuyPremiumEnergy();
                        // The premium ammo text is refreshed and the game unpaused only when the
                        // purchase succeeds.
                        if (successful)
                        {
                            m_controller.UpdateGuiTextPremiumAmmo();
                            if (Time.timeScale == 0f)
                                Time.timeScale = 1f;
                        }
                    }
                }
                if (requestResult != null)
                {
                    // Info and currency popups, and a cancelled ammo purchase, unpause the game if
                    // it was paused.
                    if (requestResult.m_Identifier == "InfoIdent" || 
                        requestResult.m_Identifier == "NotEnoughRC" || 
                        requestResult.m_Identifier == "NotEnoughVC" || 
                        requestResult.m_Identifier == "VCToRC" || 
                        ( requestResult.m_Identifier == "BuyPremiumAmmoRequest" && requestResult.m_ePopupResult == CCCPopupRequesterResult.EResult.CANCEL))
                    {
                        if (Time.timeScale == 0f)
                        {
                            Time.timeScale = 1f;
                            m_controller.UpdateGuiTextPremiumAmmo();
                        }
                    }
                }
			}
		}
	}
    #endregion

    public override void OnGuiButtonReleased(CGuiButton _Button, string _EventIdentifier)
    {
        // Button releases are ignored until GuiReady is true.
        if (!GuiReady)
        {
            return;
        }
        // The local weapon controller is fetched on the first accepted button release.
        if (m_controller == null)
            GetMatchController();

        if (_EventIdentifier == "Btn_BackToEditor")
        {
            CCCPopupRequesterParams reqParams = new CCCPopupRequesterParams();
            reqParams.m_SceneName = "Scn_IngamePause";

            // Outside synchronous online multiplayer the game pauses behind the leave popup.
            // Online it keeps running and shows a give-up headline instead.
            if (CGameManager.MatchModus != MatchType.SyncOnlineMultiplayer)
            {
                CDralaviaDebug.Log("Set Timescale to 0");
                Time.timeScale = 0f;
                reqParams.m_PopupHeadline = CDralaviaLocaManager.GetInstance().Get((short)PopupHeadlines.SURE_BACK);
            }
            else
                reqParams.m_PopupHeadline = CDralaviaLocaManager.GetInstance().Get((short)PopupHeadlines.MPGIVEUP);
            
            reqParams.m_Identifier = m_sLeaveMatchIdentifier;
            reqParams.m_bShowCancel = true;
            reqParams.m_bShowOKLeft = true;

            CLogicManager.Instance.AddLogicExclusive<CCCPopupRequester>(reqParams);
        }
        else if (_EventIdentifier == "Btn_ActiveWeapon")
        {
            // Premium fire needs a remaining option. A broken or cooling-down weapon, or none at
            // all, is switched first. If HostRequestShoot returns true, one option is spent and
            // the weapon is switched again.
            if (m_controller != null && CGameManager.Instance.PremiumFireOption > 0)
            {
                if (m_controller.ActiveWeaponScript == null || 
                    (m_controller.ActiveWeaponScript != null && (m_controller.ActiveWeaponScript.ComponentStatus == ComponentStatus.BRK
                    || m_controller.ActiveWeaponScript.WeaponStatus == WeaponStatus.CDW)))
                {
                    m_controller.SwitchWeapon();
                }
                //check if local player is allowed to fire/not CDW                
                bool HoldPosition = m_controller.HostRequestShoot();
                //reload go to alternative weapon
                if (HoldPosition)
                {
                    CGameManager.Instance.PremiumFireOption -= 1;
                    m_controller.SwitchWeapon();
                    m_controller.UpdateGuiTextPremiumFireOption();
                }
            }
        }
        else if (_EventIdentifier == "Btn_AddAmmo" || _EventIdentifier == "BtnAddAmmo")
        {
            if (CGameManager.MatchModus != MatchType.SyncOnlineMultiplayer)
            {
                CDralaviaDebug.Log("Set Timescale to 0");
                Time.timeScale = 0f;
            }
            CCCEnergyManager.Instance.ShowBuyPremiumEnergyRequest(CCCPopupCurrencyRequest.PopupCurrencyType.ammoNormalFill);
        }
        else if (_EventIdentifier.Contains("Btn_Buff") && m_controller != null)
        {
            string postfix = CUnityUtils.GetPostfix(_EventIdentifier, '_');
            int index = 0;
            try
            {
                index = System.Convert.ToInt32(postfix);
            }
            catch (System.Exception) { }
            m_controller.HostRequestActivateBuff(index);
        }
    }

    public void StartMenuSound(float fadeDuration)
    {
        if (CAudioManager.Instance != null)
        {
            CAudioManager.Instance.ActivateGlobalAudioListener();
            CAudioManager.Instance.PlayAndFadeIn("msc_menu", PlayType.Infinitely, fadeDuration);
        }
    }

    /// <summary>
    /// Static flags shared between the static Trigger methods and the running instance; OnUpdate
    /// consumes them on the next frame.
    /// </summary>
    private static bool m_bBackToChooseFortress = false;
    private static bool m_bFinishMatch = false;
    private static bool m_bShowCoupon = false;
    private static CCCBaseFight static_Fight = null;


    public static bool m_bRematch = false;
    /// <summary>
    /// Only requests the return; the logic switch happens in the next OnUpdate. It also drops any
    /// pending player-info sync callback.
    /// </summary>
    public static void TriggerEndGameAndBackToChooseFortress()
    {
        if (CGameManager.Instance != null && CGameManager.MatchModus == MatchType.SyncOnlineMultiplayer)
        {
            CConnectionManager.Instance.SendLeaveGameRequest();
        }

        m_bBackToChooseFortress = true;
        if (CGameManager.Instance != null)
        {
            CGameManager.Instance.OnSyncPlayerInfoFinished = null;
        }
    }

    /// <summary>
    /// Stores the fight for the results screen and the battle-time loss check, sets the finish flag
    /// and fires the #END_MATCH# tutorial trigger.
    /// </summary>
    public static void TriggerEndGameAndGoToResult(CCCBaseFight fight)
    {
        if (CGameManager.Instance != null && CGameManager.MatchModus == MatchType.SyncOnlineMultiplayer)
        {
            CConnectionManager.Instance.SendLeaveGameRequest();
        }

        m_bFinishMatch = true;
        static_Fight = fight;
        CCCTutorialManager.ActivateTrigger("#END_MATCH#");
    }

    public CGuiElement GetGuiElementActiveWeapon()
    {
        // The getters cache the found object so OnUpdate can hide it when the match finishes.
        ActiveWeaponGameobject = GameObject.Find("Img_ActiveWeapon");

        CGuiElement guiElement = null;
        if (ActiveWeaponGameobject != null)
        {
            guiElement = ActiveWeaponGameobject.GetComponent<CGuiElement>();
        }
        return guiElement;
    }

    public CGuiElement GetGuiElementAddAmmo()
    {
        AddAmmoGameobject = GameObject.Find("GuiElement_Ammo");

        CGuiElement guiElement = null;
        if (AddAmmoGameobject != null)
        {
            guiElement = AddAmmoGameobject.GetComponent<CGuiElement>();
        }
        return guiElement;
    }

    public CGuiElement GetGuiElementBuffs()
    {
        BuffElementsGameobject = GameObject.Find("GuiBuffElements");

        CGuiElement guiElement = null;
        if (BuffElementsGameobject != null)
        {
            guiElement = BuffElementsGameobject.GetComponent<CGuiElement>();
        }
        return guiElement;
    }

    private CGuiElement GuiElementWind;

    public CGuiElement GetGuiElementWind()
    {
        // Searched again on each call until it is found, then cached.
        if (GuiElementWind == null)
        {            
            GuiElementWind = FindElement("HUD_Wind");
        }
        return GuiElementWind;
    }

    private void GetMatchController()
    {
        // An explicit cast, so a controller of another type throws InvalidCastException.
        m_controller = (CCCWeaponController)CGameManager.MatchManager.GetController(CGameManager.MatchManager.LocalPlayerType);
    }
}

/// <summary>
/// Carries the logic type that OnParams stores for the return to fortress selection.
/// </summary>
public class CCCGuiMatchParams : CLogicParams
{
	public System.Type m_NextLogic;

	public CCCGuiMatchParams(Type nextLogic) : base()
    {
		m_NextLogic = nextLogic;
	}

}
