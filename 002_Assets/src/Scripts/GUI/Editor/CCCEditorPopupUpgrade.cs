/*
 * Runs the fortress editor's upgrade popup. Each time it fades in or its view updates,
 * SetupInfoTexts rebuilds previews of the current and next-level components under their level text
 * boxes. It also fills in the level numbers, the next-level bonus, the reload time and treasure
 * deltas, the upgrade duration and the prices, and re-adds the shield mode icon. SetupPriceTags
 * works out from the next level's inventory collection and the player's level whether an upgrade
 * is offered, and stores the answer in m_bEnableUpgradeButton. OnUpdateAnim applies that flag to
 * both upgrade buttons on every animation step. Editor input is switched off from fade-in until
 * fade-out or clean-up.
 */
using System;
using UnityEngine;

/// <summary>
/// GUI controller script for a upgrade popup in the FortressEditor.
/// Handles and updates all informations, values and texts.
/// </summary>
public class CCCEditorPopupUpgrade : CCCEditorPopupBase
{
    private CGuiTextBox m_TBCosts;
    private CGuiTextBox m_TBCostsInstant;
    private CGuiTextBox m_TBItemLevelCurrent;
    private CGuiTextBox m_TBItemLevelNext;
    private CGuiTextBox m_TBUpgradeButtonHeader;

    private CGuiButton m_BtnUpgrade;
    private CGuiButton m_BtnUpgradeInstant;

    private GameObject m_CurrentComponentGameObject;
    private GameObject m_NextLevelComponentGameObject;

    /// <summary>
    /// Written only by SetupPriceTags and read on every OnUpdateAnim.
    /// </summary>
    private bool m_bEnableUpgradeButton = false;

    private GameObject m_CurrentShieldIcon;

    //------------------------------------------------------
    private Vector3 m_vComponentOffset = new Vector3(0, 70, 0);

    /// <summary>
    /// Constructor to create the popup and link all elements.
    /// </summary>
    public CCCEditorPopupUpgrade(CGuiElement _PopupRoot)
        : base (_PopupRoot)
    {
        m_bIsUpgradePopup = true;

        InitElements();
    }
    //-----------------------------------------------------------------------------
    public bool ShowUpgradeInfos()
    {
        // check if we currently show an movable object
        if (m_TargetObject.GetType() == typeof(CCCFortressEditorObjectMovable))
        {
            return true;
        }
 
        return false;
    }

    /// <summary>
    /// Called on deletion. Used to clean up the temporary componentents.
    /// </summary>
    public override void CleanUp()
    {
        base.CleanUp();

        // The shield icon is a child of the current preview, so Unity destroys it together with
        // the preview.
        if (m_CurrentComponentGameObject)
        {
            UnityEngine.Object.Destroy(m_CurrentComponentGameObject);
        }

        if (m_NextLevelComponentGameObject)
        {
            UnityEngine.Object.Destroy(m_NextLevelComponentGameObject);
        }

        // Enable input.
        if (CCCFortressEditorManager.Instance != null)
        {
            CCCFortressEditorManager.Instance.EnableInput = true;
        }
    }

    //------------------------------------------------------
    /// <summary>
    /// Called by CUnityGuiManager triggered by it's own Manager UpdateGui Method.
    /// </summary>
    public override void UpdateView()
    {
        base.UpdateView();

        SetupInfoTexts();
    }

    /// <summary>
    /// Get the GUI objects from the GUI prefab and store them.
    /// </summary>
    private void InitElements()
    {
        m_BtnUpgrade = CUnityUtils.FindScript<CGuiButton>(m_PopupRoot.gameObject, "GuiButtonUpgrade");
        m_BtnUpgradeInstant = CUnityUtils.FindScript<CGuiButton>(m_PopupRoot.gameObject, "GuiButtonUpgradeQuick");
        // Both buttons contain a text box with the same name, so the search root is what tells the
        // two cost boxes apart.
        m_TBCosts = CUnityUtils.FindScript<CGuiTextBox>(m_BtnUpgrade.gameObject, "GuiTextBox_Cost");
        m_TBCostsInstant = CUnityUtils.FindScript<CGuiTextBox>(m_BtnUpgradeInstant.gameObject, "GuiTextBox_Cost");
        m_TBItemLevelCurrent = CUnityUtils.FindScript<CGuiTextBox>(m_PopupRoot.gameObject, "GuiTextbox_CurrentLevel");
        // Reading Renderer.material makes a per-renderer copy, so the tint affects only these
        // level text boxes.
        m_TBItemLevelCurrent.GetComponent<Renderer>().material.SetColor("_ColorFactor", CCCGlobalMaterials.TextColorYellow);

        m_TBItemLevelNext = CUnityUtils.FindScript<CGuiTextBox>(m_PopupRoot.gameObject, "GuiTextbox_NewLevel");
        m_TBItemLevelNext.GetComponent<Renderer>().material.SetColor("_ColorFactor", CCCGlobalMaterials.TextColorYellow);

        m_TBUpgradeButtonHeader = CUnityUtils.FindScript<CGuiTextBox>(m_PopupRoot.gameObject, "GuiTextBox_UpgradeButtonHead");
        m_TBUpgradeButtonHeader.GetComponent<Renderer>().material = CCCGlobalMaterials.BlackTextMaterial;
    }
    //------------------------------------------------------
    public void SetupInfoTexts()
    {
        // Destroy temporary components if they exist.
        if (m_CurrentComponentGameObject)
        {
            UnityEngine.Object.Destroy(m_CurrentComponentGameObject);
        }
        if (m_NextLevelComponentGameObject)
        {
            UnityEngine.Object.Destroy(m_NextLevelComponentGameObject);
        }

        // display the name and level of the component
        int levelLinear = CCCFortressManager.GetComponentLevelLinear(m_CurrentEditComp);
        if (levelLinear >= 0)
        {
            m_TBItemLevelCurrent.SetTextParameters(levelLinear);
            m_TBItemLevelCurrent.RenderActive = true;

            // Levels 0 to 17 show a next level. Example: at level 17 the next-level text shows 18
            // and the header gets the information for level 18. At 18 or more, the next-level text
            // is hidden and the header is left as it was.
            if (levelLinear < 18)
            {
                // display the level after the upgrade.
                m_TBItemLevelNext.SetTextParameters(levelLinear + 1);
                m_TBItemLevelNext.RenderActive = true;

                // display the stat bonus for the next level.
                m_TBUpgradeButtonHeader.SetTextParameters(CCCFortressManager.GetLevelInformation(levelLinear + 1, m_CurrentEditComp.BestId, false));
            }
            else
            {
                m_TBItemLevelNext.RenderActive = false;
            }
        }
        else
        {
            // A negative level hides both level texts.
            m_TBItemLevelCurrent.RenderActive = false;
            m_TBItemLevelNext.RenderActive = false;
        }


        // create components
        CCCFullComponent fullCompCurrent = CCCFortressManager.Instance.GetFullComponent(m_CurrentEditComp);
        // The current-level preview always uses unit scale; unlike the shield popup, wall corners
        // get no special scale here.
        m_CurrentComponentGameObject = CCCFortressManager.Instance.CreateComponent(fullCompCurrent, true, true, false, FortressType.LocalPlayer);
        CUnityUtils.SetLayerRecursive(m_CurrentComponentGameObject, m_TBItemLevelCurrent.gameObject.layer);
        m_CurrentComponentGameObject.transform.parent = m_TBItemLevelCurrent.transform;
        m_CurrentComponentGameObject.transform.localScale = Vector3.one;
        m_CurrentComponentGameObject.transform.localPosition = m_vComponentOffset + CCCFortressManager.Instance.GetComponentCenterPosition(m_CurrentComponentGameObject, 384f); 

        // Without a next-level component, neither the next-level preview nor the reload and
        // treasure texts are rebuilt.
        if (m_NextLevelEditComp != null)
        {
            CCCFullComponent fullCompNextLevel = CCCFortressManager.Instance.GetFullComponent(m_NextLevelEditComp);
            if (fullCompNextLevel != null)
            {
                m_NextLevelComponentGameObject = CCCFortressManager.Instance.CreateComponent(fullCompNextLevel,true,true, false, FortressType.LocalPlayer);

                if (m_NextLevelComponentGameObject != null)
                {
                    // The next-level preview takes its layer from the current-level text box, but
                    // its parent is the next-level text box.
                    CUnityUtils.SetLayerRecursive(m_NextLevelComponentGameObject, m_TBItemLevelCurrent.gameObject.layer);
                    m_NextLevelComponentGameObject.transform.parent = m_TBItemLevelNext.transform;
                    m_NextLevelComponentGameObject.transform.localScale = Vector3.one;
                    m_NextLevelComponentGameObject.transform.localPosition = m_vComponentOffset + CCCFortressManager.Instance.GetComponentCenterPosition(m_CurrentComponentGameObject, 384f); 
                }
            }

            // Update TB for upgrade time cannon
            if (m_TBReloadTime != null && fullCompNextLevel != null)
            {
                float fCurrentLevelTime = fullCompCurrent.Reloadtime;
                float fNextLevelTime = fullCompNextLevel.Reloadtime;

                // The text gets the current reload time and the one-decimal change. Example: going
                // from 2.5 to 2.0 gives "-0.5".
                m_TBReloadTime.Text = CDralaviaLocaManager.GetInstance().Get((int)Texttype.BaseComponentReloadTime, fCurrentLevelTime, string.Format("{0:F1}", fNextLevelTime - fCurrentLevelTime));
            }
            // Update TB for volt. resource bonus treasure
            if (m_TBTreasure != null)
            {
                // Factors are turned into percentages. Example: 0.05 and 0.075 become 5.0 and 7.5,
                // so the text shows "5.0" and a change of "2.5".
                float fTreasureBonusCurrent = (CCCFortressManager.GetTreasureRoomBonusFactor(m_CurrentEditComp) * 100);
                float fTreasureBonusNext = (CCCFortressManager.GetTreasureRoomBonusFactor(m_NextLevelEditComp) * 100);
                m_TBTreasure.Text = CDralaviaLocaManager.GetInstance().Get((int)Texttype.TreasureBonusResourcesInPercent,
                                                        string.Format("{0:F1}", fTreasureBonusCurrent),
                                                        string.Format("{0:F1}", fTreasureBonusNext - fTreasureBonusCurrent));
            }
        }

        // This decides button visibility and prices, and can overwrite the upgrade header with the
        // required level.
        SetupPriceTags();

        int iUpgradeTime = CCCBuildOverTimeManager.Instance.GetUpgradeTime(m_CurrentEditComp.Id);
        // The headline boxes are searched for again on every call rather than being cached in
        // InitElements.
        CGuiTextBox tb_Headline_Bot = CUnityUtils.FindScript<CGuiTextBox>(m_BtnUpgrade.gameObject, "GuiTextBox_Headline_Bot");
        string strUpgradeTime = CCCBuildOverTimeManager.GetTimeString(iUpgradeTime, true);
        tb_Headline_Bot.Text = strUpgradeTime;

        CGuiTextBox tb_Headline_Inst = CUnityUtils.FindScript<CGuiTextBox>(m_BtnUpgradeInstant.gameObject, "GuiTextBox_Headline_inst");
        string headline_instant = CDralaviaLocaManager.GetInstance().Get((int)Texttype.Instant);
        tb_Headline_Inst.Text = headline_instant;

        // destroy shield if it exists
        if (m_CurrentShieldIcon)
        {
            // DestroyImmediate removes the old icon at once, not at the end of the frame, before a
            // new one is created.
            UnityEngine.Object.DestroyImmediate(m_CurrentShieldIcon);
        }

        CCCFortressEditorObjectMovable selectedComponent = GetTargetObject();
        if(selectedComponent != null)
        {
            // create shield
            m_CurrentShieldIcon = CCCEditorPopupInfoShield.GetShieldIcon(selectedComponent.ComponentScript.ComponentFull);
            if (m_CurrentShieldIcon != null && m_CurrentComponentGameObject != null)
            {
                // add icon to current component
                m_CurrentShieldIcon.transform.parent = m_CurrentComponentGameObject.transform;
                m_CurrentShieldIcon.transform.localPosition = Vector3.zero;
                m_CurrentShieldIcon.transform.localScale = new Vector3(3.84f, 3.84f, 1.0f);

                // The icon gets the cost text box's layer.
                CUnityUtils.SetLayerRecursive(m_CurrentShieldIcon, m_TBCosts.gameObject.layer);
            }
        }
    }
    //------------------------------------------------------
    protected void SetStateUpgradeButtons(CStateObjects.EState _state)
    {
        // Rendering is only restored from EInvisible, so a button in any other state keeps that
        // state. Every other requested state is applied directly.
        if (_state == CStateObjects.EState.ERender)
        {
            if (m_BtnUpgrade.m_eState == CStateObjects.EState.EInvisible)
            {
                m_BtnUpgrade.NextState = CStateObjects.EState.ERender;
            }
        }
        else
        {
            m_BtnUpgrade.NextState = _state;
        }

        if (_state == CStateObjects.EState.ERender)
        {
            if (m_BtnUpgradeInstant.m_eState == CStateObjects.EState.EInvisible)
            {
                m_BtnUpgradeInstant.NextState = CStateObjects.EState.ERender;
            }
        }
        else
        {
            m_BtnUpgradeInstant.NextState = _state;
        }
    }

    //------------------------------------------------------
    //-----------------------------------------------------
    //---Callbacks.
    //------------------------------------------------------
    protected override void OnFadeInStart()
    {
        base.OnFadeInStart();

        SetupInfoTexts();

        // Disable input.
        CCCFortressEditorManager.Instance.EnableInput = false;
    }
    //------------------------------------------------------
    protected override void OnFadeInEnd()
    {
        base.OnFadeInEnd();

        // The tutorial trigger fires only after the fade-in has finished.
        CCCTutorialManager.ActivateTrigger("#UPGRADE_DIALOG_OPENED#");
    }

    //------------------------------------------------------
    protected override void OnFadeOutDone()
    {
        base.OnFadeOutDone();

        // Enable input.
        CCCFortressEditorManager.Instance.EnableInput = true;
    }
    //------------------------------------------------------
    protected override void OnUpdateAnim(float _fFadeValue)
    {
        base.OnUpdateAnim(_fFadeValue);

        // Runs on every animation step, applying the flag stored by SetupPriceTags again after the
        // base animation step.
        if (m_bEnableUpgradeButton)
            SetStateUpgradeButtons(CStateObjects.EState.ERender);
        else
            SetStateUpgradeButtons(CStateObjects.EState.EInvisible);
    }

    //------------------------------------------------------
    public void SetupPriceTags()
    {
        // Without a full target chain, the method logs a warning and returns; the flag and the
        // price texts keep their previous values.
        if (GetTargetObject() == null || GetTargetObject().ComponentScript == null || GetTargetObject().ComponentScript.ComponentFull == null || GetTargetObject().ComponentScript.ComponentFull.Base == null)
        {
            CDralaviaDebug.LogWarning("SetupPriceTags: m_TargetObject null");
            return;
        }
        CCCBaseComponent curBaseComponent = GetTargetObject().ComponentScript.ComponentFull.Base;

        // -1 means unavailable. The costs stay -1 when there is no collection for the next level
        // or its level requirement is not met.
        int iCostsRC = -1;
        int iCostsVC = -1;
        int iCostsInstantRC = -1;
        int requirement = -1;

        // The next level's inventory collection supplies both the level requirement and the shop
        // prices.
        CCCInventoryCollection invCollection = CCCInventoryManager.Instance.GetCollection(GeneralobjectCategory.Component, curBaseComponent.NextLevelLinearId);
        requirement = CCCFortressManager.GetLevelRequirement(invCollection);
        // Example: a requirement of 12 with the player at level 10 gives false, so both costs stay
        // -1.
        bool levelRequirementFulfilled = requirement <= CGameManager.Instance.LocalPlayer.Level;

        if (invCollection != null)
        {
            if (levelRequirementFulfilled)
            {
                iCostsRC = invCollection.ShopItem.PremiumCost;
                iCostsVC = invCollection.ShopItem.IngameCost;
            }
        }

        // With the global flag on, a component that has no linked parent and is not a cannon
        // cannot be upgraded here.
        if (CCCGlobals.bEditorUpgradeStandaloneObjects && GetTargetObject().LinkedParentComponent == null && GetTargetObject().ComponentScript.ComponentFull.Category != ComponentCategory.Cannon)
        {
            iCostsVC = -1;
        }

        // check if this upgrade is enabled
        if (iCostsVC <= 0)
        {
            m_bEnableUpgradeButton = false;
            SetStateUpgradeButtons(CStateObjects.EState.EInvisible);

            // display required level for next upgrade
            m_TBUpgradeButtonHeader.SetTextParameters((int)Texttype.RequiredLevel, requirement);
        }
        else
        {
            m_bEnableUpgradeButton = true;
            SetStateUpgradeButtons(CStateObjects.EState.ERender);
        }


        // development hack to allow upgrades in the editor while the right mouse button is held
        if (iCostsVC > -1 && Input.GetMouseButton(1) && CDralaviaAppInfo.IsInEditor())
        {
            m_bEnableUpgradeButton = true;
            SetStateUpgradeButtons(CStateObjects.EState.ERender);
        }


        if (iCostsVC > 0)
        {
            m_TBCosts.RenderActive = true;
            m_TBCosts.Text = iCostsVC.ToString();

            // The instant RC price is only computed when the VC price is positive; otherwise it
            // stays -1.
            iCostsInstantRC = CCCBuildOverTimeManager.GetUpgradeInstantRCValue_Direct(curBaseComponent);
        }
        else
        {
            m_TBCosts.RenderActive = false;
        }
        // The instant price text is rewritten only when a positive price was computed.
        if (iCostsInstantRC > 0)
        {
            m_TBCostsInstant.RenderActive = true;
            m_TBCostsInstant.Text = iCostsInstantRC.ToString();

        }
        else
        {
            m_TBCostsInstant.RenderActive = true;
        }
    }


    //------------------------------------------------------

} // end class
