/*
 * Buffs popup that keeps the base popup behaviour and only adds an open animation. The animation
 * scales the root vertically by the fade value while its width stays fixed.
 */
using UnityEngine;

/// <summary>
/// Editor PopupBuffs class code
/// </summary>
class CCCEditorPopupBuffs : CCCPopupObjectBase
{
    /// <summary>
    /// Constructor
    /// </summary>
    public CCCEditorPopupBuffs(CGuiElement _PopupRoot)
        : base(_PopupRoot)
    {
    }

    protected override void OnFadeInStart()
    {
        base.OnFadeInStart();
    }

    protected override void OnUpdateAnim(float _fFadeValue)
    {
        base.OnUpdateAnim(_fFadeValue);

        if (m_PopupRoot != null)
        {
            m_PopupRoot.transform.localScale = new Vector3(1f, _fFadeValue, 1f);
        }
    }
}
