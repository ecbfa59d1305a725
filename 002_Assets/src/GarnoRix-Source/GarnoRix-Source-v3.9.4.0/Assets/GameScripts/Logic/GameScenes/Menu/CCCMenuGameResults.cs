/*
 * Drives the post-match results screen. It takes a fight record through OnParams, then OnStart
 * fills in the win or loss texts, currency, XP, honour, time and campaign stars, and sets up the
 * share and replay buttons. OnParams must run before OnStart, because every result lookup depends
 * on m_Params; without it only the buttons are set up. OnUpdate then counts the treasure-room
 * bonus up from zero, at once in multiplayer or after the last star animation has ended. Button
 * releases close the logic, request a rematch, or start a Facebook or Line share whose callbacks
 * update a per-channel status that blocks repeated shares.
 */
using System;

using UnityEngine;

internal class CCCMenuGameResults : CCCLogicGuiTutorial
{
    private CCCMenuGameResultsParams m_Params;
    /// <summary>
    /// One slot per possible star. UpdateStars fills only the earned ones, so the slots for
    /// unearned stars stay null.
    /// </summary>
    private CGuiImage[] m_Stars = new CGuiImage[3];
    private CGuiScreen guiScreen;
    /// <summary>
    /// Treasure-room currency is held back from the VC text and counted up separately in OnUpdate.
    /// Only positive values animate.
    /// </summary>
    private int m_TreasureBonus = 0;
    /// <summary>
    /// Count-up progress, advanced by CUtils.DeltaTime on each update and clamped to the range 0 to
    /// 1.
    /// </summary>
    private float m_fLerpValue = 0.0f;
    private CGuiTextBox m_BonusText;
    private int m_NumStars;
    private CGuiElement m_BonusRoot;
    /// <summary>
    /// Set only in the multiplayer branch of OnStart. OnUpdate treats a non-null value as leave to
    /// show the bonus without waiting for the star animations.
    /// </summary>
    private CGuiElement m_StarsRoot;
    private CGuiButton m_BtnFBShare;
    private CGuiButton m_BtnShare;

    /// <summary>
    /// Per-channel share state: None allows a share, ShareResult accepting the request sets Active,
    /// and the finish callbacks move it to Done or back to None.
    /// </summary>
    private ShareStatus m_bSharedFB       = ShareStatus.None;
    private ShareStatus m_bSharedLine     = ShareStatus.None;



    public CCCMenuGameResults()
    {
        m_ShowLoadingScreen = false;

        GuiScene = "Scn_Gameresults";
        Result = new CCCMenuGameResultsResult();
    }

    public override void OnParams(CLogicParams _Params)
    {
        base.OnParams(_Params);

        // Parameters of any other type are ignored and m_Params is left as it was, so if no
        // matching params ever arrive, OnStart skips the whole result section.
        CCCMenuGameResultsParams oParams = _Params as CCCMenuGameResultsParams;
        if (oParams != null)
        {
            m_Params = oParams;
        }
    }

    public override void OnStart()
    {
        base.OnStart();

        if (CGameManager.Instance != null && CGameManager.Instance.Field != null)
        {
            // The level index is appended to the trigger name, so level 3 fires "#LEVEL_DONE#3".
            CCCTutorialManager.ActivateTrigger("#LEVEL_DONE#" + CGameManager.Instance.Field.LevelIndex);
        }
        else
        {
            CDralaviaDebug.LogError("GameManager or Field is null");
        }

        CCCGuiMatch.ShowHowToShoot(false);
        CCCMenuBackground.ShowLogo(false);

        // Picks the screen named GUI_Gameresults, or the last one if several match. Every lookup
        // in the result section below goes through it.
        foreach (CGuiScreen screen in GuiScreens)
        {
            if (screen.name.Equals("GUI_Gameresults"))
            {
                guiScreen = screen;
            }
        }

        if (m_Params != null)
        {
            CGuiImage cImageSymbolHonor = CUnityUtils.FindScript<CGuiImage>(guiScreen.gameObject, "Image_Symbol_Honor");
            // Online sync matches, and any match with an opponent player, count as multiplayer.
            // There honour is shown and the star block is hidden; otherwise stars are awarded
            // instead.
            if (CGameManager.MatchModus == MatchType.SyncOnlineMultiplayer || CGameManager.Instance.OtherPlayer != null)
            {
                cImageSymbolHonor.RenderActive = true;
                m_StarsRoot = CUnityUtils.FindScript<CGuiElement>(guiScreen.gameObject, "GUIElement_Bonusstars");
                m_StarsRoot.RenderActive = false;
                m_StarsRoot.Enabled = false;
            }
            else
            {
                cImageSymbolHonor.RenderActive = false;
                UpdateStars();
            }

            m_BonusText = CUnityUtils.FindScript<CGuiTextBox>(guiScreen.gameObject, "GuiTextBox_Result_Treasure");
            m_BonusRoot = CUnityUtils.FindScript<CGuiElement>(guiScreen.gameObject, "Image_Symbol_Treasure");
            m_BonusRoot.RenderActive = false;

            // Match duration in milliseconds, taken from the fight's start and end ticks. For
            // example, an end 95,000 ms after the start is shown as "1:35" by FormatTime.
            int time = (int)(m_Params.m_Fight.EndTime.Ticks / TimeSpan.TicksPerMillisecond - m_Params.m_Fight.StartTime.Ticks / TimeSpan.TicksPerMillisecond);

            if (m_Params.m_Fight.WinnerId == CGameManager.Instance.LocalPlayer.Id) // Local Player won
            {
                CUnityUtils.FindScript<CGuiTextBox>(guiScreen.gameObject, "GuiTextBox_Result_Win").RenderActive = true;
                CUnityUtils.FindScript<CGuiTextBox>(guiScreen.gameObject, "GuiTextBox_Result_Loose").RenderActive = false;

                CUnityUtils.FindScript<CGuiTextComponent>(guiScreen.gameObject, "GuiTextBox_Result_RC").Text = m_Params.m_Fight.WinnerRc.ToString();

                // The VC text leaves out the treasure bonus, which is animated separately. A
                // WinnerVc of 150 with a bonus of 50 shows 100 here and counts from 0 to 50 in the
                // bonus box.
                int valueVc = (m_Params.m_Fight.WinnerVc - m_Params.m_Fight.WinnerBonusVcTreasureRoom);
                m_TreasureBonus = m_Params.m_Fight.WinnerBonusVcTreasureRoom;

                CUnityUtils.FindScript<CGuiTextComponent>(guiScreen.gameObject, "GuiTextBox_Result_VC").Text = valueVc.ToString();
                if (m_TreasureBonus != 0)
                {
                    // Stays blank until OnUpdate starts the count-up.
                    m_BonusText.Text = string.Empty;
                }
                CUnityUtils.FindScript<CGuiTextComponent>(guiScreen.gameObject, "GuiTextBox_Result_XP").Text = FormatXPDisplayValue(m_Params.m_Fight.WinnerXp);

                // A winner with zero honour gets the crown section hidden instead of a 0.
                if (m_Params.m_Fight.WinnerHonour != 0)
                {
                    CUnityUtils.FindScript<CGuiTextComponent>(guiScreen.gameObject, "GuiTextBox_Result_Honor").Text = m_Params.m_Fight.WinnerHonour.ToString();
                }
                else
                {
                    // hide crown section
                    if (cImageSymbolHonor != null)
                    {
                        cImageSymbolHonor.RenderActive = false;
                        cImageSymbolHonor.Enabled = false;
                    }
                }

                // Crown achievements are reported only in multiplayer, and today's crown tally
                // grows only for positive honour.
                if (CGameManager.MatchModus == MatchType.SyncOnlineMultiplayer || CGameManager.Instance.OtherPlayer != null)
                {
                    if (CCCAchievementManager.Instance != null)
                    {
                        CCCAchievementManager.Instance.OnRelativeEvent("Crowns", m_Params.m_Fight.WinnerHonour);

                        if (m_Params.m_Fight.WinnerHonour > 0)
                        {
                            CCCAchievementManager.Instance.AddCrownsToday(m_Params.m_Fight.WinnerHonour);
                        }
                    }
                }
            }
            else // Local Player lost
            {
                CUnityUtils.FindScript<CGuiTextBox>(guiScreen.gameObject, "GuiTextBox_Result_Win").RenderActive = false;
                CUnityUtils.FindScript<CGuiTextBox>(guiScreen.gameObject, "GuiTextBox_Result_Loose").RenderActive = true;
                CUnityUtils.FindScript<CGuiTextComponent>(guiScreen.gameObject, "GuiTextBox_Result_RC").Text   = m_Params.m_Fight.LoserRc  .ToString();

                int valueVc = (m_Params.m_Fight.LoserVc - m_Params.m_Fight.LoserBonusVcTreasureRoom);
                m_TreasureBonus = m_Params.m_Fight.LoserBonusVcTreasureRoom;

                CUnityUtils.FindScript<CGuiTextComponent>(guiScreen.gameObject, "GuiTextBox_Result_VC").Text = valueVc.ToString();
                if(m_TreasureBonus != 0)
                {
                    m_BonusText.Text = string.Empty;   
                }
                CUnityUtils.FindScript<CGuiTextComponent>(guiScreen.gameObject, "GuiTextBox_Result_XP").Text   = FormatXPDisplayValue(m_Params.m_Fight.LoserXp);
                // The loser's honour is always written, even when it is zero.
                CUnityUtils.FindScript<CGuiTextComponent>(guiScreen.gameObject, "GuiTextBox_Result_Honor").Text = m_Params.m_Fight.LoserHonour.ToString();
            }

            CUnityUtils.FindScript<CGuiTextComponent>(guiScreen.gameObject, "GuiTextBox_Result_Time").Text = FormatTime(time);

            bool weWon = m_Params.m_Fight.WinnerId == CGameManager.Instance.LocalPlayer.Id;
            // Analytics log the total VC and the treasure bonus separately, for whichever side the
            // local player ended on.
            if (weWon)
            {
                CGoogleAnalyticsManager.LogEvent("Rewards", "Fight", "Won", m_Params.m_Fight.WinnerVc);
                CGoogleAnalyticsManager.LogEvent("Rewards", "BonusChamber", "Won", m_Params.m_Fight.WinnerBonusVcTreasureRoom);
            }
            else
            {
                CGoogleAnalyticsManager.LogEvent("Rewards", "Fight", "Lost", m_Params.m_Fight.LoserVc);
                CGoogleAnalyticsManager.LogEvent("Rewards", "BonusChamber", "Lost", m_Params.m_Fight.LoserBonusVcTreasureRoom);
            }
            if (CGameManager.Instance != null && CGameManager.Instance.Field != null)
            {
                // Recomputes the star count in either mode whenever a field exists. OnUpdate uses
                // it to find the last star's animation.
                m_NumStars = CGameManager.Instance.CalculateStars(weWon, m_Params.m_Fight);
                CGoogleAnalyticsManager.LogEvent("Campaign", "Stars", CGameManager.Instance.Field.LevelIndex.ToString(), m_NumStars);
            }
        }

        m_BtnFBShare = FindElement("GUIButton_FBshare") as CGuiButton;
        if(m_BtnFBShare != null)
        {
            if (!CShareManager.IsShareReadyFB())
            {
                m_BtnFBShare.Enabled = false;
                m_BtnFBShare.RenderActive = false;
                // Hides the unavailable Facebook button and moves its parent 60 units left on x;
                // the Line button below uses 80.
                m_BtnFBShare.Parent.transform.position -= new Vector3(60, 0, 0);
            }
            else
            {
                CGuiTextBox cBtnFacebookShare = CUnityUtils.FindScript<CGuiTextBox>( m_BtnFBShare.gameObject, "GuiTextBox" );
                cBtnFacebookShare.Text = CDralaviaLocaManager.GetInstance().Get(6220);
            }
        }

        m_BtnShare = FindElement("GUIButton_Share") as CGuiButton;
        if (m_BtnShare != null)
        {
            if (!CShareManager.IsShareReadyLine())
            {
                m_BtnShare.Enabled = false;
                m_BtnShare.RenderActive = false;
                m_BtnShare.Parent.transform.position -= new Vector3(80, 0, 0);
            }
            else
            {
                CGuiTextBox cBtnLineShare = CUnityUtils.FindScript<CGuiTextBox>( m_BtnShare.gameObject, "GuiTextBox" );
                cBtnLineShare.Text          = CDralaviaLocaManager.GetInstance().Get(6220);
                m_BtnShare.Enabled          = true;
                m_BtnShare.RenderActive     = true;

            }
        }

        // Replay is hidden when the global repeat flag is off, or in online sync or async
        // multiplayer.
        if (!CCCGlobals.bMatchShowRepeatButton || CGameManager.MatchModus == MatchType.SyncOnlineMultiplayer || CGameManager.MatchModus == MatchType.AsyncMultiplayer)
        {
            CGuiElement btnReplay = FindElement("GuiButton_Replay");
            if (btnReplay != null)
            {
                btnReplay.Enabled = false;
                btnReplay.RenderActive = false;
            }
        }
    }

    protected string FormatXPDisplayValue(int _originalXPValue)
    {
        CDralaviaDebug.Log("XP Value: " + _originalXPValue);
        // Scales the raw XP by the configured display factor and truncates toward zero; any result
        // of zero or below is shown as 1. With a factor of 0.1, an XP of 7 gives 0.7, which
        // truncates to 0 and displays as "1".
        int displayValue =  (int)(_originalXPValue * CCCBaseConfiguration.Instance.XPDisplayFactor);
        
        if(displayValue <= 0)
        {
            displayValue = 1;   
        }
        
        return displayValue.ToString();
    }
    
    public override void OnUpdate()
    {
        base.OnUpdate();

        if(m_TreasureBonus > 0)
        {
            // Index of the last earned star, or -1 when none were earned.
            int animationIndex = m_NumStars - 1;
            // The bonus appears at once when the multiplayer star root was found, otherwise only
            // after the last earned star's animation stops. In single player with no stars,
            // neither condition holds.
            if(m_StarsRoot != null || (animationIndex >= 0 && m_Stars[animationIndex] != null && !m_Stars[animationIndex].GetComponent<Animation>().isPlaying))
            {
                m_BonusRoot.RenderActive = true;
                m_fLerpValue += CUtils.DeltaTime;
                m_fLerpValue = Mathf.Clamp(m_fLerpValue, 0.0f, 1.0f);
                // Linear count-up: with a bonus of 200 and progress at 0.5, the box shows 100.
                // Once progress reaches 1, it stays at the full bonus.
                int lerpedValue = (int)Mathf.Lerp(0, m_TreasureBonus, m_fLerpValue);
                m_BonusText.Text = lerpedValue.ToString();
            }
        }
    }

    private void UpdateStars()
    {
        // Called only from the single-player branch of OnStart, after guiScreen is found and
        // m_Params is set.
        bool weWon = m_Params.m_Fight.WinnerId == CGameManager.Instance.LocalPlayer.Id;

        m_NumStars = CGameManager.Instance.CalculateStars(weWon, m_Params.m_Fight);

        // With one star, slot 0 is shown and animated with its particle effect, while slots 1 and
        // 2 show the times needed for two and three stars.
        for (int i = 0; i < 3; i++)
        {
            if (i < m_NumStars)
            {
                m_Stars[i] = CUnityUtils.FindScript<CGuiImage>(guiScreen.gameObject, "Image_Symbol_Bonusstar_" + (i + 1));
                m_Stars[i].RenderActive = true;
                m_Stars[i].GetComponent<Animation>().Play();
                CUnityUtils.FindGameObject(m_Stars[i].gameObject, "Particle System_StarEffect").GetComponent<ParticleSystem>().Play();
            }
            else if (i != 0)
            {
                // The first slot never gets a time-to-beat text; only stars two and three do.
                CGuiTextBox cStarBox = CUnityUtils.FindScript<CGuiTextBox>(guiScreen.gameObject, "GuiTextBox_TimeToBeat_" + (i + 1));
                cStarBox.Text = FormatTime(CGameManager.Instance.CalculateStarsTimeToBeat(i + 1, m_Params.m_Fight));
            }
        }
    }

    public override void OnEnd()
    {
        base.OnEnd();

        CCCTutorialManager.ActivateTrigger("#CLOSE_MATCH_RESULT#");

        // check level one / two result for first funnel
        if(CCCTutorialManager.Instance != null && CCCTutorialManager.Instance.IsBaseTutorialActive())
        {
            // Funnel events are recorded only for levels 1 and 2, and only while the base tutorial
            // is active.
            if (CGameManager.Instance.Field.LevelIndex == 1)
            {
                CCCKPIManager.Instance.AddFunnel(CGameManager.Instance.LocalPlayer, FunnelEvent.Tutorial_LeavesFirstResultScreen);
            }
            else if (CGameManager.Instance.Field.LevelIndex == 2)
            {
                CCCKPIManager.Instance.AddFunnel(CGameManager.Instance.LocalPlayer, FunnelEvent.Tutorial_LeavesSecondResultScreen);
            }
        }
    }

    public override void OnGuiButtonReleased(CGuiButton _Button, string _EventIdentifier)
    {
        if (_EventIdentifier.Equals("BtnContinue"))
        {
            if (CLogicManager.Instance != null)
            {
                CLogicManager.Instance.RemoveLogic(typeof(CCCMenuGameResults));
            }
        }
        else if (_EventIdentifier.Equals("BtnReplay"))
        {
            // Same removal as Continue, but with the rematch flag raised first.
            CCCGuiMatch.m_bRematch = true;

            if (CLogicManager.Instance != null)
            {
                CLogicManager.Instance.RemoveLogic(typeof(CCCMenuGameResults));
            }
        }
        else if (_EventIdentifier.Equals("BtnFBShare") || _EventIdentifier.Equals("BtnShare"))
        {
            if (CShareManager.Instance != null)
            {
                ShareType eType = (_EventIdentifier.Equals("BtnFBShare")) ? ShareType.Facebook : ShareType.Line;
                CDralaviaDebug.Log("MenuGameResult btn click: " + _EventIdentifier);
                // A new share starts only when that channel is idle. Taps while it is Active or
                // Done fall through to the blocked branch.
                if ((eType == ShareType.Line && m_bSharedLine == ShareStatus.None) || (eType == ShareType.Facebook && m_bSharedFB == ShareStatus.None))
                {
                    bool bWon = false;
                    int iMapIndex = 0;
                    int iWinnerPoints = 0;
                    // Without fight or player data the share uses defaults: lost, map 0, zero
                    // points. WinnerVc is passed whether or not the local player won.
                    if ( m_Params != null && m_Params.m_Fight != null && CGameManager.Instance != null && CGameManager.Instance.LocalPlayer != null )
                    {
                        bWon = m_Params.m_Fight.WinnerId == CGameManager.Instance.LocalPlayer.Id;
                        iMapIndex = CGameManager.Instance.Field.LevelIndex;
                        iWinnerPoints = m_Params.m_Fight.WinnerVc;
                    }
                    // The status becomes Active only when ShareResult reports that the request was
                    // started. A false return leaves it None, so the button can be tried again.
                    if (eType == ShareType.Facebook && CShareManager.Instance.ShareResult(eType, CGameManager.MatchModus, iMapIndex, bWon, iWinnerPoints, OnShareFinishedFB))
                    {
                        m_bSharedFB = ShareStatus.Active;
                    }
                    else if (eType == ShareType.Line && CShareManager.Instance.ShareResult(eType, CGameManager.MatchModus, iMapIndex, bWon, iWinnerPoints, OnShareFinishedLine))
                    {
                        m_bSharedLine = ShareStatus.Active;
                    }
                }
                else
                {
                    CDralaviaDebug.Log("MenuGameResult Share blocked: " + eType);
                    // Only a completed Facebook share shows the blocked popup; other blocked taps
                    // are just logged.
                    if (eType == ShareType.Facebook && m_bSharedFB == ShareStatus.Done)
                    {
                        CCCPopupRequester.ShowInfo("Shareblocked",CDralaviaLocaManager.GetInstance().Get(6214),CDralaviaLocaManager.GetInstance().Get(6219));
                    }
                }
            }
        }
    }

    protected void OnShareFinishedFB(bool _success)
    {
        CDralaviaDebug.Log("MenuGameResult: OnShareFinishedFB " + _success);
        // A successful Facebook share locks the channel as Done, while a failure reopens it.
        if(_success)
        {
            m_bSharedFB = ShareStatus.Done;
        }
        else
        {
            m_bSharedFB = ShareStatus.None;
        }
    }

    protected void OnShareFinishedLine(bool _success)
    {
        CDralaviaDebug.Log("MenuGameResult: OnShareFinishedLine " + _success);
        // Line goes back to None whether or not the share succeeded, so it can be shared again.
        m_bSharedLine = ShareStatus.None;
    }

    private string FormatTime(int milliseconds)
    {
        // Splits the time into whole minutes and the remaining seconds, padding seconds to two
        // digits. 65,432 ms gives 1 and 5, formatted as "1:05"; minutes are not capped.
        int minutes = milliseconds / 60000;
        int seconds = (milliseconds / 1000) % 60;

        string time = "" + minutes + ":";
        if (seconds < 10)
            time += "0";
        time += seconds;

        return time;
    }
}
