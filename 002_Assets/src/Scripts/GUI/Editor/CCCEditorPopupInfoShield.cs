/*
 * Runs the fortress editor's info popup for a shield component. Each time it fades in or its view
 * updates, it rebuilds a preview of the edited component under the level text box, shows the level
 * and overlays an icon for the shield's current mode. Four radio-style buttons mirror the shield
 * modes. PreSelectShieldMode records a chosen mode and switches the selected and normal images.
 * UpdateShieldModeButtons marks the active mode and swaps the leave button for a buy header with a
 * price whenever the pre-selected mode differs from the current one. Editor input is switched off
 * from fade-in until fade-out or clean-up.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// GUI controller script for a information popups on objects in the FortressEditor.
/// Handles all information, TBs, Buttons and Libraries, and updates it.
/// </summary>
public class CCCEditorPopupInfoShield : CCCEditorPopupBase {

    /// <summary>
    /// The order must match the button names in InitElements and the m_ButtonData indexes; EOL
    /// equals the count of buttons (4).
    /// </summary>
    enum EShieldEnhancement
    {
        Catapult,
        Dragon,
        Mage,
        None,
        EOL
    }

    /// <summary>
    /// The button for one shield mode and its three state images: activated, pressed and normal.
    /// </summary>
    struct SButtonData
    {
        public CGuiButton m_BtnShieldMode;
        public CGuiImage m_ImgActivated;
        public CGuiImage m_ImgSelected;
        public CGuiImage m_ImgDeselected;
    }

    private CGuiTextBox m_TBInfoText;
    private GameObject m_CurrentComponentGameObject;
    /// <summary>
    /// Added to the preview's computed center position, so the preview sits 70 units higher.
    /// </summary>
    private Vector3 m_vComponentOffset = new Vector3(0, 70, 0);
    private CGuiTextBox m_TBItemLevelCurrent;

    private CGuiButton m_BtnLeave;

    private CGuiTextBox m_TBButtonBuyHeader;
    private CGuiTextBox m_TBPrice;

    /// <summary>
    /// Costs of switching to the pre-selected mode; set by GetShieldModeCosts and reset to 0 when
    /// no switch is pending.
    /// </summary>
    private int m_ModeCostsVC;
    private int m_ModeCostsRC;

    private GameObject m_CurrentShieldIcon;

    private EShieldEnhancement m_eActiveShieldMode;
    private SButtonData[] m_ButtonData = new SButtonData[4];

    /// <summary>
    /// AmmoCategory.Count means no mode has been pre-selected; GetShieldIcon and
    /// AmmoCategory2ShieldEnhancement treat Count the same way.
    /// </summary>
    private AmmoCategory m_ePreSelectedMode = AmmoCategory.Count;

    /// <summary>
    /// Constructor to create the popup and link all elements.
    /// </summary>
    public CCCEditorPopupInfoShield(CGuiElement _PopupRoot)
        : base (_PopupRoot)
    {
        m_bBarsShowNextLevel = false;
        InitElements();
    }

    public AmmoCategory PreSelectedMode { get { return m_ePreSelectedMode; } }

    private static AmmoCategory ToAmmoCategory(EShieldEnhancement value)
    {
        switch (value)
        {
            case EShieldEnhancement.Catapult: return AmmoCategory.Catapult;
            case EShieldEnhancement.Dragon: return AmmoCategory.Dragon;
            case EShieldEnhancement.Mage: return AmmoCategory.Mage;

            default: return AmmoCategory.Count;
        }
    }

    /// <summary>
    /// Called on deletion.  Used to clean up the temporary component.
    /// </summary>
    public override void CleanUp()
    {
        base.CleanUp();

        // Unity's object bool is false for both null and destroyed objects, so a preview that is
        // already gone is skipped.
        if (m_CurrentComponentGameObject)
        {
            UnityEngine.Object.Destroy(m_CurrentComponentGameObject);
        }

        // Enable input.
        if (CCCFortressEditorManager.Instance != null)
        {
            CCCFortressEditorManager.Instance.EnableInput = true;
        }
    }

    /// <summary>
    /// Get the GUI objects from the GUI prefab and store them.
    /// </summary>
    private void InitElements()
    {
        m_TBInfoText = CUnityUtils.FindScript<CGuiTextBox>(m_PopupRoot.gameObject, "GuiTextBox_DetailText");
        m_TBInfoText.GetComponent<Renderer>().material = CCCGlobalMaterials.BlackTextMaterial;

        m_TBItemLevelCurrent = CUnityUtils.FindScript<CGuiTextBox>(m_PopupRoot.gameObject, "GuiTextbox_CurrentLevel");
        // Reading Renderer.material makes a per-renderer material copy, so the yellow tint affects
        // only this text box.
        m_TBItemLevelCurrent.GetComponent<Renderer>().material.SetColor("_ColorFactor", CCCGlobalMaterials.TextColorYellow);

        string[] allButtons = { "GuiButton_Catapult", "GuiButton_Dragon", "GuiButton_Mage", "GuiButton_Nothing" };

        // Each button starts looking normal, with its activated and pressed images hidden.
        for (int i = 0; i < (int)EShieldEnhancement.EOL; ++i)
        {
            m_ButtonData[i].m_BtnShieldMode = CUnityUtils.FindScript<CGuiButton>(m_PopupRoot.gameObject, allButtons[i]);
            m_ButtonData[i].m_ImgActivated = CUnityUtils.FindScript<CGuiImage>(m_ButtonData[i].m_BtnShieldMode.gameObject, "GuiImage_Active");
            m_ButtonData[i].m_ImgActivated.RenderActive = false;

            m_ButtonData[i].m_ImgSelected = CUnityUtils.FindScript<CGuiImage>(m_ButtonData[i].m_BtnShieldMode.gameObject, "SlicedImage_Button_ShieldRadio_Pressed");
            m_ButtonData[i].m_ImgSelected.RenderActive = false;

            m_ButtonData[i].m_ImgDeselected = CUnityUtils.FindScript<CGuiImage>(m_ButtonData[i].m_BtnShieldMode.gameObject, "SlicedImage_Button_ShieldRadio_Normal");
            m_ButtonData[i].m_ImgDeselected.RenderActive = true;

            CGuiTextBox shieldModeName = CUnityUtils.FindScript<CGuiTextBox>(m_ButtonData[i].m_BtnShieldMode.gameObject, "GuiTextBox_Name");
            shieldModeName.GetComponent<Renderer>().material = CCCGlobalMaterials.BlackTextMaterial;
        }

        m_TBButtonBuyHeader = CUnityUtils.FindScript<CGuiTextBox>(m_PopupRoot.gameObject, "GuiTextBox_ButtonHeader");
        m_TBButtonBuyHeader.GetComponent<Renderer>().material = CCCGlobalMaterials.BlackTextMaterial;
        // The buy header stays hidden and disabled until UpdateShieldModeButtons finds that a mode
        // switch is pending.
        m_TBButtonBuyHeader.RenderActive = false;
        m_TBButtonBuyHeader.Enabled = false;

        // The price text is found under the buy header, not under the popup root.
        m_TBPrice = CUnityUtils.FindScript<CGuiTextBox>(m_TBButtonBuyHeader.gameObject, "GuiTextBox_Cost");

        m_BtnLeave = CUnityUtils.FindScript<CGuiButton>(m_PopupRoot.gameObject, "BtnOkCenter");
        m_BtnLeave.RenderActive = true;
        m_BtnLeave.Enabled = true;
    }

    //---------------------------------------------------------------------------
    public override void SetTargetObject(object _Object)
    {
        // The base call has to run first, because GetTargetObject reads the target it stores.
        base.SetTargetObject(_Object);

        CCCFortressEditorObjectMovable selectedComponent = GetTargetObject();
        // The buttons are refreshed only when the target is a shield component.
        if (selectedComponent != null && GetTargetObject().ComponentScript.ComponentFull.Category == ComponentCategory.Shield)
        {
            UpdateShieldModeButtons(selectedComponent.ComponentScript.ComponentFull);
        }
    }

    /// <summary>
    /// Called by CUnityGuiManager triggered by it's own Manager UpdateGui Method.
    /// </summary>
    public override void UpdateView()
    {
        base.UpdateView();

        UpdateView_();
    }

    /// <summary>
    /// Overridden so that all needed information is updated whenever the info dialog is shown.
    /// </summary>
    protected override void OnFadeInStart()
    {
        base.OnFadeInStart();

        // Rebuilding here as well as in UpdateView means the preview is current as soon as the
        // popup starts to appear.
        UpdateView_();

        // Disable input.
        CCCFortressEditorManager.Instance.EnableInput = false;
    }

    //------------------------------------------------------
    void UpdateView_()
    {
        // Destroy temporary component.
        if (m_CurrentComponentGameObject)
        {
            // Unity's Destroy takes effect at the end of the frame, so the old preview still
            // exists briefly while the new one is created.
            UnityEngine.Object.Destroy(m_CurrentComponentGameObject);
        }

        // Create temporary component.
        CCCFullComponent fullComp = CCCFortressManager.Instance.GetFullComponent(m_CurrentEditComp);
        m_CurrentComponentGameObject = CCCFortressManager.Instance.CreateComponent(fullComp, true, true, false, FortressType.LocalPlayer);
        // The preview gets the level text box's layer and becomes its child, so it moves and
        // renders together with the popup.
        CUnityUtils.SetLayerRecursive(m_CurrentComponentGameObject, m_TBItemLevelCurrent.gameObject.layer);
        m_CurrentComponentGameObject.transform.parent = m_TBItemLevelCurrent.transform;
        // Wall corners are scaled by 3.84 in x and y, the same factor used for shield icons; all
        // other components keep unit scale.
        m_CurrentComponentGameObject.transform.localScale = m_CurrentEditComp.Category == ComponentCategory.WallCorner ? new Vector3(3.84f, 3.84f, 1.0f) : Vector3.one;
        // Example: if the center position returns (10, -5, 0), the local position becomes (10, 65,
        // 0).
        m_CurrentComponentGameObject.transform.localPosition = m_vComponentOffset + CCCFortressManager.Instance.GetComponentCenterPosition(m_CurrentComponentGameObject, 384f);

        int levelLinear = CCCFortressManager.GetComponentLevelLinear(m_CurrentEditComp);
        // A negative level leaves the level text box unchanged.
        if (levelLinear >= 0)
        {
            m_TBItemLevelCurrent.SetTextParameters(levelLinear);
            m_TBItemLevelCurrent.RenderActive = true;
        }

        //Get the ShopItem corresponding to the currently selected object (m_CurrentEditComp)
        List<CCCEditableShopItem> shopItemSet = CCCEditableShopItem.Manager.GetByGeneralObjectId(m_CurrentEditComp.Id);
        CCCEditableShopItem shopItem = null;
        for (int i = 0; i < shopItemSet.Count; ++i)
        {
            if (shopItemSet[i].GeneralObjectCategory == GeneralobjectCategory.Component)
            {
                shopItem = shopItemSet[i];
            }
        }

        CCCFortressEditorObjectMovable selectedComponent = GetTargetObject();
        // The shield icon is added only when a movable target and its component script both exist.
        if(selectedComponent != null && selectedComponent.ComponentScript != null)
        {
            AddPreviewShieldIcon(selectedComponent.ComponentScript.ComponentFull);
        }
    }

    /// <summary>
    /// Overridden to enable FortressEditor input again.
    /// </summary>
    protected override void OnFadeOutDone()
    {
        base.OnFadeOutDone();

        CCCFortressEditorManager.Instance.EnableInput = true;
    }

    public void UpdateShieldModeButtons(CCCFullComponent _ObjectScript)
    {
        // A shield with no mode gives a category that maps to None, so the "Nothing" button at
        // index 3 is marked active.
        AmmoCategory eShieldCategory = CGameManager.GetShieldCategory(_ObjectScript);
        EShieldEnhancement eActiveShieldMode = EShieldEnhancement.EOL;

        eActiveShieldMode = AmmoCategory2ShieldEnhancement(eShieldCategory);

        for (int i = 0; i < (int)EShieldEnhancement.EOL; ++i)
        {
            if (i == (int)eActiveShieldMode)
            {
                m_ButtonData[i].m_ImgActivated.RenderActive = true;
            }
            else
            {
                m_ButtonData[i].m_ImgActivated.RenderActive = false;
            }
        }

        CDralaviaDebug.Log("m_ePreSelectedMode: " + m_ePreSelectedMode.ToString());
        // Any difference counts here, including the case where one side is AmmoCategory.Count. In
        // that case the buy header replaces the leave button, so the popup can only be left by
        // buying or by changing the selection.
        if (eShieldCategory != m_ePreSelectedMode)
        {
            // The costs are looked up for the pre-selected mode, not for the shield's current
            // mode.
            CGameManager.GetShieldModeCosts(m_ePreSelectedMode, out m_ModeCostsVC, out m_ModeCostsRC);
            CDralaviaDebug.Log("ShieldModeCosts: " + m_ModeCostsVC + ":" + m_ModeCostsRC + "->" + eShieldCategory.ToString());

            m_TBButtonBuyHeader.RenderActive = true;
            m_TBButtonBuyHeader.Enabled = true;
            m_BtnLeave.RenderActive = false;
            m_BtnLeave.Enabled = false;

            // Only the VC cost is displayed; the RC cost is stored but not shown here.
            m_TBPrice.Text = m_ModeCostsVC.ToString();
        }
        else
        {
            m_TBButtonBuyHeader.RenderActive = false;
            m_TBButtonBuyHeader.Enabled = false;
            m_BtnLeave.RenderActive = true;
            m_BtnLeave.Enabled = true;


            // Zeroing keeps no stale price once the selection matches the current mode again.
            m_ModeCostsVC = 0;
            m_ModeCostsRC = 0;
        }

        // The icon is rebuilt so that it shows the mode the shield has now.
        AddPreviewShieldIcon(_ObjectScript);

        // force gui font update
        CCCEditorPopup.UpdateMenu();
    }

    /// <summary>
    /// Keeps at most one icon. If there is no preview, the new icon stays unparented and keeps its
    /// default layer.
    /// </summary>
    private void AddPreviewShieldIcon(CCCFullComponent _ObjectScript)
    {
        //Destroy the existing shield icon and create a new one
        //Otherwise ObjectState mismatch errors will appear if the user changes the shield type without closing this popup
        if (m_CurrentShieldIcon)
        {
            UnityEngine.Object.Destroy(m_CurrentShieldIcon);
        }

        // This may be null when the shield has no mode.
        m_CurrentShieldIcon = GetShieldIcon(_ObjectScript);

        if (m_CurrentShieldIcon != null && m_CurrentComponentGameObject != null)
        {
            m_CurrentShieldIcon.transform.parent = m_CurrentComponentGameObject.transform;
            m_CurrentShieldIcon.transform.localPosition = Vector3.zero;
            m_CurrentShieldIcon.transform.localScale = new Vector3(3.84f, 3.84f, 1.0f);

            CUnityUtils.SetLayerRecursive(m_CurrentShieldIcon, m_TBInfoText.gameObject.layer);
        }
    }



    //---------------------------------------------------------------------------
    /// <summary>
    /// Because the shield mode icon should also be displayed during upgrades, GetShieldIcon is a method
    /// to include for both the editor popup and the upgrade popup
    /// </summary>
    //---------------------------------------------------------------------------
    public static GameObject GetShieldIcon(CCCFullComponent _ObjectScript)
        {
        // AmmoCategory.Count means the shield has no mode; then no icon is created and null is
        // returned. Otherwise the mode id leads to the inventory collection, then to the editable
        // component by its static id, then to a full component, which is instantiated as a
        // preview. The caller owns the returned object and must destroy it.
        AmmoCategory eShieldCategory = CGameManager.GetShieldCategory(_ObjectScript);


        if (eShieldCategory != AmmoCategory.Count)
        {
        int iBuffTypeID = CGameManager.GetShieldModeId(eShieldCategory);
        CCCInventoryCollection inventory = CCCInventoryManager.Instance.GetCollection(GeneralobjectCategory.Component, iBuffTypeID);
        CCCEditableComponent foo = CCCEditableComponent.Manager.GetById(inventory.StaticId);
        CCCBaseComponent baseComponent = foo.Base;
        CCCFullComponent fullComp = CCCFortressManager.Instance.GetFullComponent(foo);

        GameObject shieldIcon = CCCFortressManager.Instance.CreateComponent(fullComp, true, true, false, FortressType.LocalPlayer);
                return shieldIcon;
            }

        return null;
        }

    public void PreSelectShieldMode(AmmoCategory _shieldMode)
    {
        // This only stores the choice and updates the images. The buy header and price change the
        // next time UpdateShieldModeButtons runs, because that method reads this field.
        m_ePreSelectedMode = _shieldMode;
        UpdateButtonSelectionState(_shieldMode);
    }
    /// <summary>
    /// Exactly one button shows its pressed image. Any category other than Catapult, Dragon or Mage
    /// selects the "Nothing" button.
    /// </summary>
    public void UpdateButtonSelectionState(AmmoCategory _shieldMode)
    {
        EShieldEnhancement eTargetEnhancement = EShieldEnhancement.EOL;

        eTargetEnhancement = AmmoCategory2ShieldEnhancement(_shieldMode);

        for (int i = 0; i < (int)EShieldEnhancement.EOL; ++i)
        {
            m_ButtonData[i].m_ImgSelected.RenderActive = (i == (int)eTargetEnhancement);
            m_ButtonData[i].m_ImgDeselected.RenderActive = !(i == (int)eTargetEnhancement);
        }
    }

    /// <summary>
    /// Example: AmmoCategory.Dragon gives Dragon, which is index 1. Count or any other value gives
    /// None, which is index 3.
    /// </summary>
    private EShieldEnhancement AmmoCategory2ShieldEnhancement(AmmoCategory _shieldMode)
    {
        EShieldEnhancement eTargetEnhancement;

        switch (_shieldMode)
        {
            case AmmoCategory.Catapult:
                eTargetEnhancement = EShieldEnhancement.Catapult;
                break;

            case AmmoCategory.Dragon:
                eTargetEnhancement = EShieldEnhancement.Dragon;
                break;

            case AmmoCategory.Mage:
                eTargetEnhancement = EShieldEnhancement.Mage;
                break;

            default:
                eTargetEnhancement = EShieldEnhancement.None;
                break;
        }

        return eTargetEnhancement;
    }

} // end class
