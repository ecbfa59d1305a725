using UnityEngine;

/// <summary>
/// The text of a text element, shown through the text mesh on the same object: either a plain text or the
/// localized text of LocaId (0 = empty); SetTextParameters fills the text's {n} placeholders (until the text changes).
/// </summary>
public class CGuiTextComponent : MonoBehaviour
{
    public string m_Text = string.Empty;
    public int m_LocaId = -1;
    private object[] m_Parameters;

    public string Text
    {
        get { return GetText(); }
        set
        {
            m_Text = value ?? string.Empty;
            m_LocaId = -1;
            m_Parameters = null;
            Refresh();
        }
    }

    public int LocaId
    {
        get { return m_LocaId; }
        set
        {
            if (m_LocaId != value)
            {
                m_Parameters = null;
            }
            m_LocaId = value;
            Refresh();
        }
    }

    public void SetTextParameters(params object[] _Parameters)
    {
        m_Parameters = _Parameters;
        Refresh();
    }

    private string GetText()
    {
        if (m_LocaId == 0)
        {
            return string.Empty;
        }
        if (m_LocaId > 0)
        {
            CDralaviaLocaManager loca = CDralaviaLocaManager.GetInstance();
            return m_Parameters != null ? loca.Get(m_LocaId, m_Parameters) : loca.Get(m_LocaId);
        }
        return m_Parameters != null ? string.Format(m_Text, m_Parameters) : m_Text;
    }

    internal void Refresh()
    {
        CGuiTextBox textBox = GetComponent<CGuiTextBox>();
        tk2dTextMesh textMesh = textBox != null && textBox.m_TextMesh != null ? textBox.m_TextMesh : GetComponent<tk2dTextMesh>();
        if (textMesh != null)
        {
            textMesh.text = GetText();
            textMesh.Commit();
        }
    }

    private void Awake()
    {
        Refresh();
    }
}
