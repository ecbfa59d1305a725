/// <summary>
/// A progress bar with a background element, shown and hidden together.
/// </summary>
public class CProgressBarWithBG : CProgressBar
{
    /// <summary>
    /// Shown and hidden with the bar, but not scaled.
    /// </summary>
    private CGuiElement m_Background;

    public void Init(CGuiElement _Background, tk2dBaseSprite _Sprite, bool _bVertical, EUVMode _eUVMode, EVertMode _eVertMode)
    {
        m_Background = _Background;
        // The base Init keeps the sprite and its full scale.
        Init(_Sprite, _bVertical, _eUVMode, _eVertMode);
    }

    public bool Visible
    {
        set
        {
            if (m_Background != null)
            {
                m_Background.RenderActive = value;
            }
            // Only the renderer is switched, so the sprite's scale and the bar's value stay as
            // they are while hidden.
            if (m_Sprite != null && m_Sprite.GetComponent<UnityEngine.Renderer>() != null)
            {
                m_Sprite.GetComponent<UnityEngine.Renderer>().enabled = value;
            }
        }
    }
}
