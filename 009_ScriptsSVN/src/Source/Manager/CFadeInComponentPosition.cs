using UnityEngine;

/// <summary>
/// Slides its object between the faded-in place (where it was laid out) and that place plus m_vFadeOutOffset;
/// FadeTo moves it towards a fade value (1 = in, 0 = out) at m_fSpeed per second, or at once.
/// </summary>
public class CFadeInComponentPosition : MonoBehaviour
{
    public Vector3 m_vFadeOutOffset;
    public float m_fSpeed = 4;
    private Vector3 m_vFadedInPosition;
    private float m_fValue = 1;
    private float m_fTarget = 1;

    private void Awake()
    {
        m_vFadedInPosition = transform.localPosition;
    }

    public void FadeTo(float _fTarget)
    {
        FadeTo(_fTarget, false);
    }

    public void FadeTo(float _fTarget, bool _bDirect)
    {
        m_fTarget = _fTarget;
        if (_bDirect)
        {
            m_fValue = _fTarget;
            Apply();
        }
    }

    public bool IsFadedIn()
    {
        return m_fValue >= 1;
    }

    public bool IsFadedOut()
    {
        return m_fValue <= 0;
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
        transform.localPosition = m_vFadedInPosition + m_vFadeOutOffset * (1 - m_fValue);
    }
}
