/*
 * Shows a fraction by scaling a sprite along one axis. Init stores the sprite's scale as full
 * length. SetValue maps a value between the borders to 0..1, and SetValueNormalized clamps it and
 * scales x or y by the filled length. Example: borders 10..30 and value 20 give 0.5, so half the
 * width.
 */
using UnityEngine;

/// <summary>
/// A bar drawn by a sprite: the filled part of the bar (from..to of 1) scales the sprite along the bar.
/// </summary>
public class CProgressBar
{
    protected tk2dBaseSprite m_Sprite;
    protected bool m_bVertical;
    protected Vector3 m_vFullScale;
    private float m_fMin;
    /// <summary>
    /// With the default borders of 0..1, SetValue takes values as fractions directly.
    /// </summary>
    private float m_fMax = 1;

    public void Init(tk2dBaseSprite _Sprite, bool _bVertical, EUVMode _eUVMode, EVertMode _eVertMode)
    {
        m_Sprite = _Sprite;
        m_bVertical = _bVertical;
        if (m_Sprite != null)
        {
            // Full length is whatever scale the sprite has at Init.
            m_vFullScale = m_Sprite.scale;
        }
    }

    public void SetBorders(float _fMin, float _fMax)
    {
        m_fMin = _fMin;
        m_fMax = _fMax;
    }

    public void SetValue(float _fValue)
    {
        // Equal borders would divide by zero, so the bar shows empty instead.
        SetValueNormalized(m_fMax != m_fMin ? (_fValue - m_fMin) / (m_fMax - m_fMin) : 0);
    }

    public void SetValueNormalized(float _fValue)
    {
        SetValueNormalized(0, _fValue);
    }

    public void SetValueNormalized(float _fFrom, float _fTo)
    {
        if (m_Sprite == null)
        {
            return;
        }
        // From 0.2 to 0.7 fills 0.5. The start only shortens the fill and does not move the
        // sprite. A start past the end gives 0.
        float from = Mathf.Clamp01(_fFrom), fill = Mathf.Clamp01(_fTo) - from;
        if (fill < 0)
        {
            fill = 0;
        }
        Vector3 scale = m_vFullScale;
        // Index 1 is y, index 0 is x.
        scale[m_bVertical ? 1 : 0] *= fill;
        m_Sprite.scale = scale;
    }
}
