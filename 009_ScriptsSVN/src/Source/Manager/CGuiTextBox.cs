/*
 * Wraps a text element so callers never touch the text component directly. Text, LocaId and format
 * parameters go to a CGuiTextComponent on the same object, which is found or added on first use.
 * Colour, scale and fitting act directly on the tk2d text mesh and commit it.
 */
using UnityEngine;

/// <summary>
/// A text element: its CGuiTextComponent holds the text, its text mesh m_TextMesh shows it.
/// </summary>
public class CGuiTextBox : CGuiElement
{
    public enum KeyConst
    {
        /// <summary>
        /// A LocaId of 0 makes CGuiTextComponent show an empty string.
        /// </summary>
        LOCA_ZERO = 0,
    }

    public tk2dTextMesh m_TextMesh;
    public CGuiTextComponent m_TextComponent;

    private CGuiTextComponent TextComponent
    {
        get
        {
            if (m_TextComponent == null)
            {
                // The component is added if missing, so Text, LocaId and SetTextParameters always
                // have a target.
                m_TextComponent = GetComponent<CGuiTextComponent>() ?? gameObject.AddComponent<CGuiTextComponent>();
            }
            return m_TextComponent;
        }
    }

    public string Text
    {
        get { return TextComponent.Text; }
        set { TextComponent.Text = value; }
    }

    public int LocaId
    {
        get { return TextComponent.LocaId; }
        set { TextComponent.LocaId = value; }
    }

    public Color Color
    {
        set
        {
            if (m_TextMesh != null)
            {
                m_TextMesh.color = value;
                // Commit is needed so the changed colour reaches the mesh; without a text mesh the
                // setter does nothing.
                m_TextMesh.Commit();
            }
        }
    }

    public Vector3 Scale
    {
        set
        {
            if (m_TextMesh != null)
            {
                m_TextMesh.scale = value;
                m_TextMesh.Commit();
            }
        }
    }

    public void SetTextParameters(params object[] _Parameters)
    {
        TextComponent.SetTextParameters(_Parameters);
    }

    /// <summary>
    /// Scales the text down until it fits the element's Size.
    /// </summary>
    public void FitToSize()
    {
        if (m_TextMesh == null)
        {
            return;
        }
        Vector2 dimensions = m_TextMesh.GetMeshDimensionsForString(m_TextMesh.text, true);
        float factor = 1;
        if (m_vSize.x > 0 && dimensions.x > m_vSize.x)
        {
            factor = m_vSize.x / dimensions.x;
        }
        // Both axes are checked; for example, Size 200x50 and dimensions 100x100 pass x with
        // factor 1, then y gives 50/100 = 0.5. A Size axis of 0 is ignored, and the text is never
        // enlarged.
        if (m_vSize.y > 0 && dimensions.y * factor > m_vSize.y)
        {
            factor = m_vSize.y / dimensions.y;
        }
        if (factor < 1)
        {
            m_TextMesh.scale = m_TextMesh.scale * factor;
            m_TextMesh.Commit();
        }
    }

    private void Awake()
    {
        if (m_TextMesh == null)
        {
            m_TextMesh = GetComponent<tk2dTextMesh>();
        }
        // The text mesh is resolved first because Refresh prefers this box's m_TextMesh.
        TextComponent.Refresh();
    }
}
