using UnityEngine;

/// <summary>
/// An image element drawn by a sliced sprite, whose scale is its size.
/// </summary>
public class CGuiImageSliced : CGuiImage
{
    public tk2dSlicedSprite m_SlicedSprite;

    public tk2dSlicedSprite SlicedSprite
    {
        get
        {
            if (m_SlicedSprite == null)
            {
                m_SlicedSprite = GetComponent<tk2dSlicedSprite>();
            }
            return m_SlicedSprite;
        }
    }

    /// <summary>
    /// Gives the image a material of its own, so changing it changes no other image.
    /// </summary>
    public void InstantiateMesh()
    {
        Renderer renderer = GetComponent<Renderer>();
        if (renderer != null && renderer.sharedMaterial != null)
        {
            renderer.material = new Material(renderer.sharedMaterial);
        }
    }

    /// <summary>
    /// The element's Size follows the sliced sprite's size.
    /// </summary>
    public void RecalculateSize()
    {
        if (SlicedSprite != null)
        {
            Size = new Vector2(SlicedSprite.scale.x, SlicedSprite.scale.y);
        }
    }
}
