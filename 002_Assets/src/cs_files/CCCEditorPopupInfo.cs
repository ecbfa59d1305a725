/*
 * Info popup that extends the editor popup base with a 3D preview of the selected component or
 * buff, a level label, a description text, a shield icon, and reload and treasure values. It turns
 * off next-level lookups, so only current stats show. On fade-in, the base fills m_CurrentEditComp
 * first, and UpdateView_ then rebuilds the preview from it. When no component is found, the
 * preview comes from a buff inventory collection target instead. Editor input is off while the
 * popup is open and is switched back on when the fade-out ends or in CleanUp.
 */
using System.Collections.Generic;

using UnityEngine;

public class CCCEditorPopupInfo : CCCEditorPopupBase
{
    private CGuiTextBox m_TBInfoText = null;

    private GameObject m_CurrentComponentGameObject = null;

    /// <summary>
    /// Local offset of the preview relative to the level label's transform, in that transform's
    /// units.
    /// </summary>
    private Vector3 m_vComponentOffset = new Vector3(0f, 70f, 0f);

    private CGuiTextBox m_TBItemLevelCurrent = null;

    private GameObject m_CurrentShieldIcon = null;

    private bool m_bShowSilhouette = false;

    public CCCEditorPopupInfo(CGuiElement _PopupRoot)
        : base(_PopupRoot)
    {
        // Set before any update, so UpdateBars never looks up the next level.
        m_bBarsShowNextLevel = false;
        InitElements();
    }

    public override void CleanUp()
    {
        base.CleanUp();

        // Destroys the preview that UpdateView_ parented under the level label.
        if (m_CurrentComponentGameObject)
        {
            GameObject.Destroy(m_CurrentComponentGameObject);
        }

        if (CCCFortressEditorManager.Instance != null)
        {
            CCCFortressEditorManager.Instance.EnableInput = true;
        }
    }

    private void InitElements()
    {
        m_TBInfoText = CUnityUtils.FindScript<CGuiTextBox>(m_PopupRoot.gameObject, "GuiTextBox_DetailText");
        // The detail text gets a shared material, while the level label gets its own material
        // instance with a yellow colour factor.
        m_TBInfoText.GetComponent<Renderer>().material = CCCGlobalMaterials.BlackTextMaterial;

        m_TBItemLevelCurrent = CUnityUtils.FindScript<CGuiTextBox>(m_PopupRoot.gameObject, "GuiTextbox_CurrentLevel");
        m_TBItemLevelCurrent.GetComponent<Renderer>().material.SetColor("_ColorFactor", CCCGlobalMaterials.TextColorYellow);
    }

    public override void UpdateView()
    {
        base.UpdateView();

        // Runs after base.UpdateView so the preview uses the edit component that UpdateBars has
        // just set.
        UpdateView_();
    }

    protected override void OnFadeInStart()
    {
        base.OnFadeInStart();

        UpdateView_();

        // Editor input stays off until OnFadeOutDone or CleanUp turns it back on.
        CCCFortressEditorManager.Instance.EnableInput = false;
    }

    private void UpdateView_()
    {
        // Any earlier preview is destroyed first, so repeated updates do not pile up previews.
        if (m_CurrentComponentGameObject)
        {
            GameObject.Destroy(m_CurrentComponentGameObject);
        }

        if (m_CurrentEditComp != null)
        {
            CCCFullComponent currentComponentFull = CCCFortressManager.Instance.GetFullComponent(m_CurrentEditComp);

            m_CurrentComponentGameObject = CCCFortressManager.Instance.CreateComponent(currentComponentFull, true, true, false, true, FortressType.LocalPlayer);

            // The preview takes the label's layer and follows the label's transform.
            CUnityUtils.SetLayerRecursive(m_CurrentComponentGameObject, m_TBItemLevelCurrent.gameObject.layer);

            m_CurrentComponentGameObject.transform.parent = m_TBItemLevelCurrent.transform;

            // Bumpers are scaled by 3.84 in x and y, and other components keep unit scale. The
            // position adds the fixed offset to the centre position returned for size 384.
            m_CurrentComponentGameObject.transform.localScale = m_CurrentEditComp.Category != ComponentCategory.Bumper ? Vector3.one : new Vector3(3.84f, 3.84f, 1f);
            m_CurrentComponentGameObject.transform.localPosition = m_vComponentOffset + CCCFortressManager.Instance.GetComponentCenterPosition(m_CurrentComponentGameObject, 384f, false);
            CCCComponent componentInChildren = m_CurrentComponentGameObject.GetComponentInChildren<CCCComponent>();
            if (componentInChildren != null)
            {
                componentInChildren.SetSilhouetteMode(m_bShowSilhouette);
            }

            int rankxp = CCCFortressManager.GetComponentLevelLinear(m_CurrentEditComp);
            // A negative linear level leaves the label text unchanged. Catapults with both stages
            // at 0 and no next level get the fixed text id 6013 instead of a rank.
            if (rankxp >= 0)
            {
                // this is a hack for the initial comps with no rank. should be no rank-number at all.
                if (m_CurrentEditComp.Category == ComponentCategory.Catapult && m_CurrentEditComp.StageDef == 0 && m_CurrentEditComp.StageOff == 0 && m_CurrentEditComp.NextLevelLinearId < 0)
                {
                    m_TBItemLevelCurrent.Text = CDralaviaLocaManager.GetInstance().Get(6013);
                }
                else
                {
                    m_TBItemLevelCurrent.Text = CCCFortressManager.GetLevelInformation(rankxp, m_CurrentEditComp.BestId, true);
                    m_TBItemLevelCurrent.RenderActive = true;
                }
            }

            // setting the description according to the shopitem
            List<CCCEditableShopItem> editableShopItems = CCCEditableShopItem.Manager.GetByGeneralObjectId(m_CurrentEditComp.Id) as List<CCCEditableShopItem>;

            CCCEditableShopItem itemLinear = null;
            // If several matching shop items have category Component, the last one wins. If none
            // matches, the description is emptied.
            for (int i = 0; i < editableShopItems.Count; i++)
            {
                if (editableShopItems[i].GeneralObjectCategory == GeneralobjectCategory.Component)
                {
                    itemLinear = editableShopItems[i];
                }
            }

            if (itemLinear != null)
            {
                m_TBInfoText.LocaId = itemLinear.SubtitleTextId;
            }
            else
            {
                m_TBInfoText.Text = string.Empty;
            }

            // DestroyImmediate removes the old shield icon at once, before a new one may be
            // created.
            if (m_CurrentShieldIcon)
            {
                GameObject.DestroyImmediate(m_CurrentShieldIcon);
            }
            CCCFortressEditorObjectMovable fortressEditorObjectMovable = GetTargetObject();
            if (fortressEditorObjectMovable != null)
            {
                m_CurrentShieldIcon = CCCEditorPopupInfoShield.GetShieldIcon(fortressEditorObjectMovable.ComponentScript.ComponentFull);
                // When both exist, the shield icon sits at the preview's origin with the bumper
                // scale, on the detail text's layer.
                if ((m_CurrentShieldIcon != null) && (m_CurrentComponentGameObject != null))
                {
                    m_CurrentShieldIcon.transform.parent = m_CurrentComponentGameObject.transform;
                    m_CurrentShieldIcon.transform.localPosition = Vector3.zero;
                    m_CurrentShieldIcon.transform.localScale = new Vector3(3.84f, 3.84f, 1f);

                    CUnityUtils.SetLayerRecursive(m_CurrentShieldIcon, m_TBInfoText.gameObject.layer);
                }
            }

            if (m_TBReloadTime != null)
            {
                float seconds = currentComponentFull.Reloadtime;
                m_TBReloadTime.Text = CDralaviaLocaManager.GetInstance().Get(27, new object[] { seconds });
            }

            if (m_TBTreasure != null)
            {
                // The bonus factor is shown as a percentage with one decimal, so 0.125 becomes
                // 12.5.
                float percentage = CCCFortressManager.GetTreasureRoomBonusFactor(m_CurrentEditComp);
                m_TBTreasure.Text = CDralaviaLocaManager.GetInstance().Get(38, new object[] { string.Format("{0:F1}", percentage * 100f) });
            }
        }
        else
        {
            // buffs
            CCCInventoryCollection itemCollection = m_TargetObject as CCCInventoryCollection;
            // Only a target that is an inventory collection gets a buff preview. Any other target
            // leaves the popup without a preview.
            if (itemCollection != null)
            {
                m_CurrentComponentGameObject = CGameManager.GetBuffObjectInstance(itemCollection.GameObjectName);

                CUnityUtils.SetLayerRecursive(m_CurrentComponentGameObject, m_TBItemLevelCurrent.gameObject.layer);

                m_CurrentComponentGameObject.transform.parent = m_TBItemLevelCurrent.transform;

                m_CurrentComponentGameObject.transform.localScale = Vector3.one;
                m_CurrentComponentGameObject.transform.localPosition = m_vComponentOffset;

                // switching to siluette mode
                CCCComponent ccComponent = m_CurrentComponentGameObject.GetComponentInChildren<CCCComponent>();
                // Buff objects without a CCCComponent child get their silhouette through the
                // editor item helper instead.
                if (ccComponent != null)
                {
                    ccComponent.SetSilhouetteMode(m_bShowSilhouette);
                }
                else
                {
                    CCMonoBehaviour.CCCEditorItem.MakeBuffSilhuette(m_CurrentComponentGameObject, m_bShowSilhouette);
                }

                m_TBItemLevelCurrent.Text = string.Empty;

                m_TBInfoText.LocaId = itemCollection.ShopItem.SubtitleTextId;
                m_TBItemName.LocaId = itemCollection.ShopItem.SpecialTextId;

                // For buffs, the treasure and reload-time icons are both hidden and disabled.
                if (m_ElemTreasure != null)
                {
                    m_ElemTreasure.RenderActive = false;
                    m_ElemTreasure.Enabled = false;
                }

                if (m_ElemReloadTime != null)
                {
                    m_ElemReloadTime.RenderActive = false;
                    m_ElemReloadTime.Enabled = false;
                }
            }
        }
    }

    protected override void OnFadeOutDone()
    {
        base.OnFadeOutDone();

        CCCFortressEditorManager.Instance.EnableInput = true;
    }

    /// <summary>
    /// Takes effect the next time UpdateView_ rebuilds the preview.
    /// </summary>
    public void ShowSilhouette(bool _ShowSilhouette)
    {
        m_bShowSilhouette = _ShowSilhouette;
    }
}
