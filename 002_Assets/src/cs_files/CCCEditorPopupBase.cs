/*
 * Shows a popup that describes an editor component, filling a headline and defense and attack stat
 * bars from the component behind the popup's target object. The constructor hides the popup, finds
 * its child GUI elements by name, sets up a shine effect on the inner frame and builds two-layer
 * progress bars. When the popup starts fading in, and whenever UpdateView is called, UpdateBars
 * resolves the base component and looks up its inventory collections. It then fills
 * m_CurrentEditComp and m_NextLevelEditComp, which derived popups read afterwards. Bar lengths are
 * scaled logarithmically against maxima held in static fields and shared by all instances.
 */
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Editor Popup Base class
/// </summary>
public class CCCEditorPopupBase : CCCPopupObjectBase
{
    /// <summary>
    /// Localised text shown when a stat has no value, loaded in the constructor from text id 196.
    /// </summary>
    protected string m_StringNA;

    protected CGuiTextBox m_TBItemName = null;
    private CGuiTextBox m_TBBarDefense = null;
    private CGuiTextBox m_TBBarAttack = null;
    protected CGuiTextBox m_TBReloadTime = null;
    protected CGuiTextBox m_TBTreasure = null;

    CGuiElement m_ElemDefense = null;
    CGuiElement m_ElemAttack = null;
    protected CGuiElement m_ElemReloadTime = null;
    protected CGuiElement m_ElemTreasure = null;

    private CCCCircularShineShaderHelper m_CircularShine = null;
    private float m_fAnimValue = 0f;

    private Renderer m_PreviewBGRenderer = null;

    protected CCCEditableComponent m_CurrentEditComp = null;
    protected CCCEditableComponent m_NextLevelEditComp = null;

    protected bool m_bIsUpgradePopup = false;

    /// <summary>
    /// Each stat uses two stacked bars. Index 0 draws the current value from zero, and index 1
    /// draws the span from the current fraction to the next fraction.
    /// </summary>
    private CProgressBar[] m_BarsDefense = new CProgressBar[] { new CProgressBar(), new CProgressBar() };
    private CProgressBar[] m_BarsAttack = new CProgressBar[] { new CProgressBar(), new CProgressBar() };

    /// <summary>
    /// When false, UpdateBars skips the next-level lookup, so m_NextLevelEditComp stays null and
    /// the delta texts stay empty.
    /// </summary>
    protected bool m_bBarsShowNextLevel = true;

    /// <summary>
    /// These are static, so every popup instance shares them. UpdateBars runs its scan over all
    /// editable components while either value is zero or below.
    /// </summary>
    private static float m_fMaxHp;
    private static float m_fMaxAp;

    /// <summary>
    /// Constructor
    /// </summary>
    public CCCEditorPopupBase(CGuiElement _PopupRoot)
        : base(_PopupRoot)
    {
        // The popup starts hidden and disabled until it is shown.
        m_PopupRoot.RenderActive = false;
        m_PopupRoot.Enabled = false;

        m_StringNA = CDralaviaLocaManager.GetInstance().Get(196);

        m_TBItemName = CUnityUtils.FindScript<CGuiTextBox>(m_PopupRoot.gameObject, "GuiTextBox_Headline");

        // Both helpers search m_PopupRoot's hierarchy by child name, so they need the root set by
        // the base constructor.
        SetupPreviewBGShader();
        InitBars();
    }

    /// <summary>
    /// Setup the 'This' shader
    /// </summary>
    private void SetupPreviewBGShader()
    {
        CGuiImageSliced frame_inner_frame = CUnityUtils.FindScript<CGuiImageSliced>(m_PopupRoot.gameObject, "SlicedImage_Frame_InnerFrame");
        m_CircularShine = new CCCCircularShineShaderHelper("dralavia/CircularShineShader", frame_inner_frame);
    }

    /// <summary>
    /// Builds the bars only when the defense fill image exists. Otherwise the icon elements, their
    /// text boxes and the bars stay unset, and UpdateBars skips its whole stat section because
    /// m_TBBarDefense is null. Each fill image is cloned under the same parent at the same
    /// position, and the clone gets its own shader and colour offset.
    /// </summary>
    private void InitBars()
    {
        CGuiImage go_Image_Bar_Fill_Defense = CUnityUtils.FindScript<CGuiImage>(m_PopupRoot.gameObject, "Image_Bar_Fill_Defense");
        if (go_Image_Bar_Fill_Defense != null)
        {
            m_ElemDefense = CUnityUtils.FindScript<CGuiElement>(m_PopupRoot.gameObject, "Image_Icon_Defense");
            m_ElemAttack = CUnityUtils.FindScript<CGuiElement>(m_PopupRoot.gameObject, "Image_Icon_AttackPoints");
            m_ElemReloadTime = CUnityUtils.FindScript<CGuiElement>(m_PopupRoot.gameObject, "Image_Icon_Ammo");
            m_ElemTreasure = CUnityUtils.FindScript<CGuiElement>(m_PopupRoot.gameObject, "Image_Icon_Treasure");
            m_TBBarDefense = CUnityUtils.FindScript<CGuiTextBox>(m_ElemDefense.gameObject, "GuiTextBox_DefenseHead");
            m_TBBarAttack = CUnityUtils.FindScript<CGuiTextBox>(m_ElemAttack.gameObject, "GuiTextBox_AttackHead");
            m_TBReloadTime = CUnityUtils.FindScript<CGuiTextBox>(m_ElemReloadTime.gameObject, "GuiTextBox_AmmoHead");
            m_TBTreasure = CUnityUtils.FindScript<CGuiTextBox>(m_ElemTreasure.gameObject, "GuiTextBox_TreasureHead");

            CGuiImage go_Image_Bar_Fill_Attack = CUnityUtils.FindScript<CGuiImage>(m_PopupRoot.gameObject, "Image_Bar_Fill_Attack");

            Shader shader = Shader.Find("dralavia/BlendVertexColor2");

            // This colour offset is passed to the cloned bars' shader: 0.4 on red, green and blue,
            // and 0 on alpha.
            const float fColor = 0.4f;

            Vector3 vColorOffset = new Vector4(fColor, fColor, fColor, 0f);

            CGuiImage go_Image_Bar_Fill_Defense2 = (GameObject.Instantiate(go_Image_Bar_Fill_Defense.gameObject) as GameObject).GetComponent<CGuiImage>();

            go_Image_Bar_Fill_Defense2.transform.parent = go_Image_Bar_Fill_Defense.transform.parent;
            go_Image_Bar_Fill_Defense2.transform.localPosition = go_Image_Bar_Fill_Defense.transform.localPosition;
            // Reading Renderer.material gives the clone its own material instance, so the shader
            // change leaves the original bar's material as it was.
            go_Image_Bar_Fill_Defense2.Sprite.Renderer.material.shader = shader;
            go_Image_Bar_Fill_Defense2.Sprite.Renderer.material.SetVector("_ColorOffset", vColorOffset);

            CGuiImage go_Image_Bar_Fill_Attack2 = (GameObject.Instantiate(go_Image_Bar_Fill_Attack.gameObject) as GameObject).GetComponent<CGuiImage>();
            go_Image_Bar_Fill_Attack2.transform.parent = go_Image_Bar_Fill_Attack.transform.parent;
            go_Image_Bar_Fill_Attack2.transform.localPosition = go_Image_Bar_Fill_Attack.transform.localPosition;
            go_Image_Bar_Fill_Attack2.Sprite.Renderer.material.shader = shader;
            go_Image_Bar_Fill_Attack2.Sprite.Renderer.material.SetVector("_ColorOffset", vColorOffset);

            // Index 0 wraps the original image and index 1 the clone, matching the order in which
            // SetBarValues fills them.
            m_BarsDefense[0].Init(go_Image_Bar_Fill_Defense.Sprite, false, EUVMode.MODE_STRETCH, EVertMode.MODE_STRETCH);
            m_BarsDefense[1].Init(go_Image_Bar_Fill_Defense2.Sprite, false, EUVMode.MODE_STRETCH, EVertMode.MODE_STRETCH);
            m_BarsAttack[0].Init(go_Image_Bar_Fill_Attack.Sprite, false, EUVMode.MODE_STRETCH, EVertMode.MODE_STRETCH);
            m_BarsAttack[1].Init(go_Image_Bar_Fill_Attack2.Sprite, false, EUVMode.MODE_STRETCH, EVertMode.MODE_STRETCH);
        }
    }

    /// <summary>
    /// Returns the target object
    /// </summary>
    public CCCFortressEditorObjectMovable GetTargetObject()
    {
        return m_TargetObject as CCCFortressEditorObjectMovable;
    }

    /// <summary>
    /// A movable editor object yields its component's base, and a CCCBaseComponent is returned as
    /// is. No target, or any other type, gives null. The exact runtime type is compared, so
    /// subclasses of either type also give null.
    /// </summary>
    public CCCBaseComponent GetBaseComponent()
    {
        if (m_TargetObject == null)
        {
            return null;
        }

        if (m_TargetObject.GetType() == typeof(CCCFortressEditorObjectMovable))
        {
            CCCFortressEditorObjectMovable baseComponent = GetTargetObject();
            return baseComponent.ComponentScript.ComponentFull.Base;
        }
        else if (m_TargetObject.GetType() == typeof(CCCBaseComponent))
        {
            return (m_TargetObject as CCCBaseComponent);
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Derived popups override this to refresh their extra content after the bars, because
    /// UpdateBars sets the edit components they read.
    /// </summary>
    public virtual void UpdateView()
    {
        UpdateBars();
    }

    private void UpdateBars()
    {
        CCCBaseComponent baseComponent = GetBaseComponent();
        if (baseComponent == null)
        {
            // Cleared so derived popups see no component. Only the stat icons are hidden here; the
            // headline keeps its text.
            m_CurrentEditComp = null;
            m_NextLevelEditComp = null;

            if (m_ElemAttack != null)
            {
                m_ElemAttack.RenderActive = false;
            }
            if (m_ElemDefense != null)
            {
                m_ElemDefense.RenderActive = false;
            }

            return;
        }

        // The collection for the base id gives the current-level item. The one for
        // NextLevelLinearId gives the upgrade level and is looked up only when
        // m_bBarsShowNextLevel is set.
        CCCInventoryCollection itemCollection = CCCInventoryManager.Instance.GetCollection(GeneralobjectCategory.Component, baseComponent.Id);

        CCCInventoryCollection nextLevelInventoryCollection = (!m_bBarsShowNextLevel ? null : CCCInventoryManager.Instance.GetCollection(GeneralobjectCategory.Component, baseComponent.NextLevelLinearId));

        m_NextLevelEditComp = null;

        m_CurrentEditComp = CCCEditableComponent.Manager.GetById(itemCollection.StaticId);
        if (nextLevelInventoryCollection != null)
        {
            m_NextLevelEditComp = CCCEditableComponent.Manager.GetById(nextLevelInventoryCollection.StaticId);
        }

        // All stat text and bar updates depend on InitBars having found the bar images.
        if (m_TBBarDefense != null)
        {
            // Upgrade popups insert the item name as a parameter into the headline's own text,
            // while other popups replace the headline text by id.
            if (m_bIsUpgradePopup == true)
            {
                m_TBItemName.SetTextParameters(new object[] { CDralaviaLocaManager.GetInstance().Get(itemCollection.ShopItem.SpecialTextId) });
            }
            else
            {
                m_TBItemName.LocaId = itemCollection.ShopItem.SpecialTextId;
            }


            // Maximum HP starts from the current component's HP and maximum AP from -1. Both are
            // then raised to the largest HP of all editable components and the largest
            // boosted-ammo damage among catapults. If no catapult has usable boosted ammo,
            // m_fMaxAp stays -1 and the scan runs again on the next update.
            if (m_fMaxHp <= 0f || m_fMaxAp <= 0f)
            {

                CDralaviaDebug.Log("Calc HP/AP");

                if (m_fMaxHp <= 0f)
                {
                    m_fMaxHp = m_CurrentEditComp.Hp;
                }
                if (m_fMaxAp <= 0f)
                {
                    m_fMaxAp = -1f;
                }


                List<CCCEditableComponent> allComponents = CCCEditableComponent.Manager.GetAll();

                foreach (CCCEditableComponent editableComponent in allComponents)
                {
                    if (editableComponent.Hp > m_fMaxHp)
                    {
                        m_fMaxHp = editableComponent.Hp;
                    }

                    if (editableComponent.Category == ComponentCategory.Catapult && editableComponent.BoostedAmmoId > 0)
                    {
                        CCCEditableAmmo cannonBall = CCCEditableAmmo.Manager.GetById(editableComponent.BoostedAmmoId);

                        if (cannonBall != null)
                        {
                            float fAp = CCCFortressManager.Instance.GetAmmoStage(editableComponent.StageOff, cannonBall).Damage;

                            if (fAp > m_fMaxAp)
                            {
                                m_fMaxAp = fAp;
                            }
                        }
                    }
                }
            }

            float fMaxHp = m_fMaxHp;
            float fMaxAp = m_fMaxAp;

            string valueText = m_StringNA;
            string deltaText = string.Empty;

            float fCurrentHP = 0f;
            float fNextHP = -1f;

            // Bumpers keep current HP at 0, so their defense stat is hidden.
            if (m_CurrentEditComp.Category == ComponentCategory.Bumper)
            {
            }
            else
            {
                // The cast truncates HP to a whole number, so 120.7 is shown as 120.
                fCurrentHP = (int)m_CurrentEditComp.Hp;
            }

            if (nextLevelInventoryCollection != null && m_NextLevelEditComp != null)
            {
                fNextHP = (int)m_NextLevelEditComp.Hp;
            }

            // Below 1, the defense stat counts as absent. An fNextHP of -1 means no next level, so
            // no delta text is set. Example: current 200 and next 250 give the value 200 and the
            // delta +50.
            if (fCurrentHP >= 1f)
            {
                valueText = fCurrentHP.ToString();

                if (fNextHP >= 0)
                {
                    deltaText = "+" + (fNextHP - fCurrentHP);
                }

                // 30 is the lower bound of the logarithmic scale for defense, while attack uses
                // 60.
                SetBarValues(m_BarsDefense, fCurrentHP, fNextHP, fMaxHp, 30f);

                m_ElemDefense.RenderActive = true;
            }
            else
            {
                // defense stat set to 0 and hidden
                SetBarValues(m_BarsDefense, 0f, 0f, 1f, 30f);

                m_ElemDefense.RenderActive = false;
            }
            CDralaviaDebug.Log("CurrentHP: " + fCurrentHP + " UpgradedHP: " + fNextHP + " maxHP: " + fMaxHp);
            m_TBBarDefense.SetTextParameters(new object[] { valueText, deltaText });

            float fCurrentAP = -1f;
            float fNextAP = -1f;

            // Only catapults with boosted ammo get an attack value: the damage of that ammo at the
            // component's StageOff.
            if (m_CurrentEditComp.BoostedAmmoId > 0 && m_CurrentEditComp.Category == ComponentCategory.Catapult)
            {
                CCCEditableAmmo cannonBall = CCCEditableAmmo.Manager.GetById(m_CurrentEditComp.BoostedAmmoId);
                if (cannonBall != null)
                {
                    fCurrentAP = CCCFortressManager.Instance.GetAmmoStage(m_CurrentEditComp.StageOff, cannonBall).Damage;

                    if (m_NextLevelEditComp != null)
                    {
                        CCCEditableAmmo cannonBallNext = CCCEditableAmmo.Manager.GetById(m_NextLevelEditComp.BoostedAmmoId);
                        fNextAP = CCCFortressManager.Instance.GetAmmoStage(m_NextLevelEditComp.StageOff, cannonBallNext).Damage;
                    }
                }
            }

            valueText = m_StringNA;
            deltaText = string.Empty;

            // fCurrentAP stays -1 without an attack value, which hides the attack icon. The
            // reload-time icon is shown and hidden together with it.
            if (fCurrentAP >= 0f)
            {
                SetBarValues(m_BarsAttack, fCurrentAP, fNextAP, fMaxAp, 60f);

                valueText = fCurrentAP.ToString();
                if (fNextAP >= 0f)
                {
                    deltaText = "+" + (fNextAP - fCurrentAP);
                }

                m_ElemAttack.RenderActive = true;
                m_ElemReloadTime.RenderActive = true;

                CDralaviaDebug.Log("CurrentAP: " + fCurrentAP + " UpgradedAP: " + fNextAP + " maxAP: " + fMaxAp);
            }
            else
            {
                SetBarValues(m_BarsAttack, 0f, 0f, 1f, 60f);

                m_ElemAttack.RenderActive = false;
                m_ElemReloadTime.RenderActive = false;
            }

            m_TBBarAttack.SetTextParameters(new object[] { valueText, deltaText });

            // The treasure icon is shown only for treasure room components.
            if (m_CurrentEditComp.Category == ComponentCategory.TreasureRoom)
            {
                if (m_ElemTreasure != null)
                {
                    m_ElemTreasure.RenderActive = true;
                }
            }
            else
            {
                if (m_ElemTreasure != null)
                {
                    m_ElemTreasure.RenderActive = false;
                }
            }
        }
    }

    /// <summary>
    /// Scales the popup in x and y by the base class's m_fFadeValue, and advances the frame shine
    /// by the frame time.
    /// </summary>
    protected override void OnUpdateAnim(float _fFadeValue)
    {
        base.OnUpdateAnim(_fFadeValue);

        if (m_PopupRoot != null)
        {
            m_PopupRoot.transform.localScale = new Vector3(m_fFadeValue, m_fFadeValue, 1f);
        }

        if (m_CircularShine != null)
        {
            m_CircularShine.UpdateShader(CUtils.DeltaTime);
        }
    }

    /// <summary>
    /// Maps each value to log10(value / min) divided by log10(max / min), clamped. Example with min
    /// 30 and max 3000: a current value of 300 gives 1 / 2 = 0.5. Bar 0 spans from 0 to the current
    /// fraction, and bar 1 from the current fraction to the next fraction.
    /// </summary>
    private void SetBarValues(CProgressBar[] _Bars, float _fValueCurrent, float _fValueNext, float _fValueMax, float _fValueMin)
    {
        float fCurrentValueNormalized = Mathf.Clamp(GetLogTestValue(_fValueCurrent, _fValueMin) / GetLogTestValue(_fValueMax, _fValueMin), 0f, 1f);
        float fNextValueNormalized = Mathf.Clamp(GetLogTestValue(_fValueNext, _fValueMin) / GetLogTestValue(_fValueMax, _fValueMin), -1f, 1f);

        _Bars[0].SetValueNormalized(0f, fCurrentValueNormalized);

        if (fNextValueNormalized >= 0f)
        {
            _Bars[1].SetValueNormalized(fCurrentValueNormalized, fNextValueNormalized);
        }
        else
        {
            _Bars[1].SetValueNormalized(0f, 0f);
        }
    }

    /// <summary>
    /// Values below min + 1 are raised to min + 1 first, so for a positive min the result stays
    /// above zero. With min 30, the values 0, -1 and 31 all give log10(31 / 30).
    /// </summary>
    private float GetLogTestValue(float _value, float _fValueMin)
    {
        if (_value < (_fValueMin + 1))
        {
            _value = _fValueMin + 1;
        }

        return Mathf.Log10(_value / _fValueMin);
    }

    /// <summary>
    /// Bars are refreshed on each fade-in so the popup reflects its current target.
    /// </summary>
    protected override void OnFadeInStart()
    {
        base.OnFadeInStart();

        UpdateBars();
    }
}
