using UnityEngine;

/// <summary>
/// Fades the sprites and texts of its object and below in and out: FadeTo moves their alpha towards the target
/// at m_fSpeed per second, or at once.
/// </summary>
public class CFadeInComponentAlpha : MonoBehaviour
{
    public float m_fSpeed = 4;
    private float m_fValue = 1;
    private float m_fTarget = 1;

    public void FadeTo(float _fTarget, bool _bDirect)
    {
        m_fTarget = _fTarget;
        if (_bDirect)
        {
            m_fValue = _fTarget;
            Apply();
        }
    }

    private void Update()
    {
        if (m_fValue != m_fTarget)
        {
            m_fValue = Mathf.MoveTowards(m_fValue, m_fTarget, m_fSpeed * Time.unscaledDeltaTime);
            Apply();
        }
    }

    private void Apply()
    {
        foreach (tk2dBaseSprite sprite in GetComponentsInChildren<tk2dBaseSprite>(true))
        {
            sprite.color.a = m_fValue;
        }
        foreach (tk2dTextMesh text in GetComponentsInChildren<tk2dTextMesh>(true))
        {
            text.color.a = m_fValue;
            text.Commit();
        }
    }
}
