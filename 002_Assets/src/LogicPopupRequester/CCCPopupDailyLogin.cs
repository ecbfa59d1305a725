/*
 * Builds a 30-day daily-login reward calendar and lets the player claim the current day's reward
 * once. OnParams takes the current day from CCCPopupDailyLoginParams. OnStart finds the screen,
 * and InitializeGUI clones a template cell into a 6 by 5 grid, fills each cell from GetData and
 * marks past, current and future days. The claim button grants the reward through ClaimBonus,
 * shows the current day's check mark and starts a one-second countdown in OnUpdate, after which
 * the popup removes itself.
 */
using UnityEngine;

internal class CCCPopupDailyLogin : CCCLogicGuiTutorial
{
    /// <summary>
    /// NumColumns × NumRows = 30 cells, matching the 30 days in GetData.
    /// </summary>
    public const int NumColumns                                         = 6;
    public const int NumRows                                            = 5;

    /// <summary>
    /// Local positions of the first and last cell; the other cells are spread evenly between these
    /// corners.
    /// </summary>
    public const float UpperLeftX                                       = -360.0f;
    public const float UpperLeftY                                       = 260.0f;

    public const float LowerRightX                                      = 340.0f;
    public const float LowerRightY                                      = -160.0f;

    /// <summary>
    /// Seconds between claiming and the popup closing.
    /// </summary>
    public const float CloseTimeout                                     = 1.0f;

    private CGuiScreen	                        m_guiScreen             = null;
    private CCCPopupDailyLoginParams            m_Params                = null;
    private CCCBaseDailyLoginReward[]           m_Data                  = null;
    /// <summary>
    /// Set on claim; blocks further claims and starts the close countdown in OnUpdate.
    /// </summary>
    private bool                                m_bCloseWindow          = false;
    private float                               m_fCloseTimeout         = 0.0f;
    /// <summary>
    /// Check image of the current day's cell, shown by ClaimBonus after a granted reward.
    /// </summary>
    private CGuiImage                           m_crntCheckImg          = null;

    public CCCPopupDailyLogin()
    {
        m_ShowLoadingScreen                                             = false;
        GuiScene                                                        = "Scn_DailyBonus";
    }

    public override void OnParams(CLogicParams _Params)
    {
        base.OnParams(_Params);

        CCCPopupDailyLoginParams par                                    = null;
        par                                                             = _Params as CCCPopupDailyLoginParams;

        // Other param types leave m_Params null; InitializeGUI then treats the current day as 0,
        // and ClaimBonus grants nothing.
        if(null != par)
        {
            m_Params                                                    = par;
        }
    }

    public override void OnStart()
    {


        base.OnStart ();

        foreach(CGuiScreen screen in GuiScreens) 
        {
            // Matches on SceneName; the last matching screen is kept and InitializeGUI looks up
            // the template cell in it.
            if(screen.SceneName.Equals(GuiScene)) 
            {
                m_guiScreen                                             = screen;
            }
        }	

        InitializeGUI ();
    }

    private void InitializeGUI()
    {
        m_Data                                                          = GetData();

        // ============================================================
        CGuiElement template                                            = CUnityUtils.FindScript<CGuiElement>(m_guiScreen.gameObject, "GUIElement_Bonus_01");

        // Cell spacing is (340 - (-360)) / 5 = 140 horizontally and (-160 - 260) / 4 = -105
        // vertically, so rows run downward.
        float DiffX                                                     = (LowerRightX - UpperLeftX) / (NumColumns - 1);
        float DiffY                                                     = (LowerRightY - UpperLeftY) / (NumRows - 1);    
        
        for(int i = 0; i < NumColumns; ++i) 
        {
            for(int j = 0; j < NumRows; ++j) 
            {
                // ============================================================
                GameObject newGO                                        = null;	
                newGO                                                   = GameObject.Instantiate(template.gameObject) as GameObject;
                
                // ============================================================
                newGO.transform.parent                                  = template.transform.parent;
                // Clones keep the template's parent and z; column 1, row 1 lands at (-360 + 140,
                // 260 - 105) = (-220, 155).
                newGO.transform.localPosition                           = new Vector3(	UpperLeftX + i * DiffX, 
                                                                                        UpperLeftY + j * DiffY, 
                                                                                        template.transform.localPosition.z);
                
                // ============================================================
                int dayNumber                                           = i + j * NumColumns + 1;

                // ============================================================
                string buttonIndex                                      = "0" + dayNumber;
                if(dayNumber >= 10) 
                {
                    buttonIndex                                         = "" + dayNumber;
                }

                // Days count left to right, then top to bottom: column i, row j is day i + j * 6 +
                // 1, so column 1, row 1 is day 8.
                newGO.name                                              = "GUIElement_Bonus_" + dayNumber;

                CGuiImageSliced imgDone                                 = CUnityUtils.FindScript<CGuiImageSliced>(newGO, "img_trans_vergangen");
                CGuiImageSliced imgCrnt                                 = CUnityUtils.FindScript<CGuiImageSliced>(newGO, "img_yellow_aktuell");
                CGuiImageSliced imgFuture                               = CUnityUtils.FindScript<CGuiImageSliced>(newGO, "img_yellow_zukunft");
                CGuiImage imgCheck                                      = CUnityUtils.FindScript<CGuiImage>(newGO, "GUIImage_Symbol_Check");



                // ============================================================
                SetupObject(newGO, m_Data[dayNumber-1]);

                // Without params the current day is 0, so every cell is drawn as a future day.
                int currentDay                                          = 0;
                if(null != m_Params)
                {
                    currentDay                                          = m_Params.CurrentDay;
                }

                // All state images start hidden; exactly one of done, current or future is then
                // shown.
                imgDone.RenderActive                                    = false;
                imgCrnt.RenderActive                                    = false;
                imgFuture.RenderActive                                  = false;
                imgCheck.RenderActive                                   = false;

                // Past days get the done image and the check mark; the current day's check stays
                // hidden until ClaimBonus.
                if(dayNumber < currentDay)
                {
                    imgDone.RenderActive                                = true;

                    imgCheck.RenderActive                               = true;
                }
                else if(dayNumber == currentDay)
                {
                    imgCrnt.RenderActive                                = true;
                    m_crntCheckImg                                      = imgCheck;
                }
                else
                {
                    imgFuture.RenderActive                              = true;
                }
            }
        }

        // ============================================================
        template.RenderActive                                           = false;
    }

    

    /// <summary>
    /// Fills one cell from its reward. RC takes precedence over VC, and only a reward with neither
    /// shows a preview object of its component or buff with the object amount. A null reward, or an
    /// object that cannot be built, hides the day label, the amount and the icon.
    /// </summary>
    private void SetupObject(GameObject obj, CCCBaseDailyLoginReward data)
    {
        CGuiTextBox lbl_txt                                             = CUnityUtils.FindScript<CGuiTextBox>(obj, "GuiTextbox_Tag");
        CGuiTextBox lbl_val                                             = CUnityUtils.FindScript<CGuiTextBox>(obj, "GuiTextbox_Anzahl");
        CGuiImage icon_val                                              = CUnityUtils.FindScript<CGuiImage>(obj, "GUIImage_Symbol_RC");

        if(data != null)
        {
            // day text

            lbl_txt.SetTextParameters(data.NumberOfDays);

            if(data.Rc > 0) 
            {
                icon_val.RenderActive                                   = true;

                // Swaps the icon's sprite within its own sprite collection.
                CUnityUtils.ChangeSpriteSameCollection(icon_val.Sprite, "icon_Diamond");
                lbl_val.SetTextParameters(data.Rc);
            } 
            else if(data.Vc > 0)
            {
                icon_val.RenderActive                                   = true;

                CUnityUtils.ChangeSpriteSameCollection(icon_val.Sprite, "icon_Coins");
                lbl_val.SetTextParameters(data.Vc);
            }
            else
            {
                icon_val.RenderActive                                   = false;

                int id                                                  = data.GeneralobjectId;
                GameObject previewObject                                = null;
                
                if(data.GeneralobjectCategory == GeneralobjectCategory.Component) 
                {
                    try 
                    {
                        string prefabName                               = CCCEditableComponent.Manager.GetById(id).GameObjectName;
                        previewObject                                   = CCCFortressManager.Instance.CreateComponent(CCCFortressManager.Instance.CreateFullComponent(prefabName), true, true, true, FortressType.LocalPlayer);
                    } 
                    catch(NotFoundException) {
                        // An unknown id is logged and leaves previewObject null, which hides the
                        // cell's labels below.
                        CDralaviaDebug.LogError("Error while init'ing daily login. Component with id " + id + " not found");
                    }
                } 
                else if(data.GeneralobjectCategory == GeneralobjectCategory.Buff) 
                {
                    try 
                    {
                        string prefabName                               = CCCEditableBuff.Manager.GetById(id).GameObjectName;
                        previewObject                                   = CGameManager.GetBuffObjectInstance(prefabName);
                    }
                    catch(NotFoundException) {
                        CDralaviaDebug.LogError("Error while init'ing daily login. Buff with id " + id + " not found");
                    }
                }

                if(null != previewObject) 
                {
                    // The preview takes the cell's layer so it is drawn on the same layer as the
                    // cell.
                    CUnityUtils.SetLayerRecursive(previewObject, obj.layer);

                    if(null != CCCFortressManager.Instance)
                    {
                        CCCFortressManager.Instance.SetComponentStandardSprite(previewObject);
                    }
        			
                    // The icon is scaled to 0.6, and the preview, parented under it at scale 1,
                    // inherits that scale; it is offset by its computed center so it sits centered
                    // on the icon.
                    icon_val.transform.localScale = new Vector3(0.6f, 0.6f, 1.0f);
                    
                    previewObject.transform.parent                      = icon_val.transform;
                    previewObject.transform.localPosition               = new Vector3(0, 0, 0);
                    if(null != previewObject)
                    {
                        previewObject.transform.localPosition           += CCCFortressManager.Instance.GetComponentCenterPosition(previewObject, m_guiScreen.GuiCamera.orthographicSize, false);
                    }
                    previewObject.transform.localScale                  = new Vector3(1.0f, 1.0f, 1.0f);

                    lbl_val.SetTextParameters(data.GeneralobjectAmount);
                } 
                else 
                {
                    lbl_txt.RenderActive                                = false;
                    lbl_val.RenderActive                                = false;
                    icon_val.RenderActive                               = false;
                }
            }
        }
        else
        {
            lbl_txt.RenderActive                                        = false;
            lbl_val.RenderActive                                        = false;
            icon_val.RenderActive                                       = false;
        }
    }

    /// <summary>
    /// Grants the reward for m_Params.CurrentDay, read from slot CurrentDay - 1 of m_Data: RC or VC
    /// go through ChangeCoinsAndSendKPI, and anything else grants GeneralobjectAmount items from
    /// the inventory collection. Missing params, a day without reward data or a missing collection
    /// return before the check mark and the sound.
    /// </summary>
    private void ClaimBonus()
    {
        if(null != m_Params)
        {
            // get day
            int dayNum                                                  = m_Params.CurrentDay;

            // get data
            CCCBaseDailyLoginReward bonusData                           = m_Data[dayNum-1];
            if(bonusData == null) {
                return;
            }

            // add reward
            if(bonusData.Rc > 0) 
            {
                // The coin change takes the premium amount first and the ingame amount second, so
                // RC goes in the first slot and VC in the second.
                CGameManager.Instance.ChangeCoinsAndSendKPI(CGameManager.CoinsChangeType.DailyLogin, bonusData.Rc, 0);
                CGoogleAnalyticsManager.LogEvent("Rewards", "DailyLogin", "RC", bonusData.Rc);
            } 
            else if(bonusData.Vc > 0) 
            {
                CGameManager.Instance.ChangeCoinsAndSendKPI(CGameManager.CoinsChangeType.DailyLogin, 0, bonusData.Vc);
                CGoogleAnalyticsManager.LogEvent("Rewards", "DailyLogin", "VC", bonusData.Vc);
            } 
            else 
            {
                CCCInventoryCollection collection                       = CCCInventoryManager.Instance.GetCollection(bonusData.GeneralobjectCategory, bonusData.GeneralobjectId);
                if(collection == null) {
                    return;
                }

                // One item per unit of GeneralobjectAmount; components are also placed into the
                // fortress editor at (0, 55, -30), detached from any anchor point and taken out of
                // drag-and-drop.
                for(int i = 0; i < bonusData.GeneralobjectAmount; ++i)
                {
                    var item                                            = collection.BuyNewItem(true);
                    if(bonusData.GeneralobjectCategory == GeneralobjectCategory.Component)
                    {
                        CCCFortressEditorObjectMovable comp             = CCCFortressEditorManager.Instance.CreateInventoryItem(item) as CCCFortressEditorObjectMovable;

                        comp.transform.position                         = new Vector3(0, 55, -30);
                        comp.RemoveFromAnchorPoint(true);
                        comp.StopDragAndDrop();

                        comp.SetForceState();
                    }
                    else if(bonusData.GeneralobjectCategory == GeneralobjectCategory.Buff)
                    {

                    }
                }

                // One analytics event per claim, with value 1 whatever the amount.
                CGoogleAnalyticsManager.LogEvent("Rewards", "DailyLogin", bonusData.GeneralobjectCategory.ToString() + "_" + bonusData.GeneralobjectId.ToString(), 1);
            }

            if(null != m_crntCheckImg)
            {
                m_crntCheckImg.RenderActive = true;
            }

            // play sound
            if(CAudioManager.Instance != null) {
                CAudioManager.Instance.Play("sfx_gui_dailylogin");
            }
        }
    }

    /// <summary>
    /// Maps rewards into a 30-slot array by NumberOfDays, so day 1 goes to index 0. Days outside 1
    /// to 30 are ignored, a later reward for the same day replaces an earlier one, and days without
    /// a reward stay null.
    /// </summary>
    private CCCBaseDailyLoginReward[]                GetData()
    {
        int NumDays                                                     = 30;
        CCCBaseDailyLoginReward[] retData                               = new CCCBaseDailyLoginReward[NumDays];

        var editDailyLogRewards                                         = CCCEditableDailyLoginReward.Manager.GetAll();
        foreach(var editDailyLogRew in editDailyLogRewards)
        {
            if(editDailyLogRew.NumberOfDays >= 1 && editDailyLogRew.NumberOfDays <= NumDays)
            {
                retData[editDailyLogRew.NumberOfDays - 1]               = editDailyLogRew.Base;
            }
        }

        return retData;
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        if(m_bCloseWindow)
        {
            // Counts down by frame time; the popup closes on the first frame the timeout falls
            // below zero, just over CloseTimeout after the claim.
            m_fCloseTimeout                                             -= CUtils.DeltaTime;
            if(0.0f > m_fCloseTimeout)
            {
                m_bCloseWindow                                          = false;
                CLogicManager.Instance.RemoveLogic(typeof(CCCPopupDailyLogin));
            }
        }
    }

    public override void OnEnd()
    {
        base.OnEnd ();
    }

    public override void OnGuiButtonReleased(CGuiButton _Button, string _EventIdentifier)
    {
		// Once a claim has started, further presses are ignored until the popup closes.
		if(false == m_bCloseWindow)
        {
            if(_EventIdentifier.Equals("btn_claimBonus"))
            {
                m_bCloseWindow                                          = true;

                ClaimBonus();

                m_fCloseTimeout                                         = CloseTimeout;
            }
        }
    }
}

/// <summary>
/// Carries the current login day into the popup; days count from 1, matching the cell numbers.
/// </summary>
class CCCPopupDailyLoginParams : CLogicParams
{
    public int CurrentDay                                               = 0;

    public CCCPopupDailyLoginParams(int crntDay)
    {
        CurrentDay                                                      = crntDay;
    }
}
