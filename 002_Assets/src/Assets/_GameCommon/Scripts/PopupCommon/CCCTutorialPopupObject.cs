/*
 * Tutorial popup object that scales its root with the fade value and drives a list of GUI elements
 * kept in m_TargetObject. Each element's bool decides its visibility on fade-in, and every element
 * is hidden when the fade-out ends.
 */
using System.Collections.Generic;
using UnityEngine;

internal class CCCTutorialPopupObject : CCCPopupObjectBase {
    //-------------------------------------------------------------------------
    public CCCTutorialPopupObject(CGuiElement _Element)
        : base(_Element) {
        // Runs one update at time zero so the starting fade state is applied at once.
        Update(0f);
    }

    //-------------------------------------------------------------------------
    protected override void OnUpdateAnim(float _fFadeValue) {
        if (m_PopupRoot != null) {
            // Scales x and y by the fade value, so 0.5 shows the popup at half size, while z stays
            // at 1.
            m_PopupRoot.transform.localScale = new Vector3(m_fFadeValue, m_fFadeValue, 1.0f);
        }
    }

    //-------------------------------------------------------------------------
    protected override void OnFadeInStart() {
        base.OnFadeInStart();
        // The cast yields null when the target is not a list of element pairs, and then nothing
        // changes.
        UpdateElementList(m_TargetObject as List<KeyValuePair<CGuiElement, bool>>);
        CDralaviaDebug.Log("Fading in inner tutorial popup");
    }

    //-------------------------------------------------------------------------
    protected override void OnFadeOutDone() {
        base.OnFadeOutDone();
        var elementList = m_TargetObject as List<KeyValuePair<CGuiElement, bool>>;
        if (elementList != null) {
            foreach (KeyValuePair<CGuiElement, bool> pair in elementList) {
                // Every listed element is hidden, whatever its bool says.
                pair.Key.RenderActive = false;
                pair.Key.Enabled = false;
            }
        }
        CDralaviaDebug.Log("Faded out inner tutorial popup");
    }

    //-------------------------------------------------------------------------
    public static void UpdateElementList(List<KeyValuePair<CGuiElement, bool>> _ElementList) {
        var elementList = _ElementList;
        if (elementList != null) {
            foreach (KeyValuePair<CGuiElement, bool> pair in elementList) {
                // Rendering and input both follow the pair's bool.
                pair.Key.RenderActive = pair.Value;
                pair.Key.Enabled = pair.Value;
            }
        }
    }
}
