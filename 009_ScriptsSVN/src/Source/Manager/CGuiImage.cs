/// <summary>
/// An image element, drawn by the sprite on its object.
/// </summary>
public class CGuiImage : CGuiElement
{
    public tk2dSprite m_Sprite;

    public tk2dSprite Sprite
    {
        get
        {
            if (m_Sprite == null)
            {
                m_Sprite = GetComponent<tk2dSprite>();
            }
            return m_Sprite;
        }
    }
}
