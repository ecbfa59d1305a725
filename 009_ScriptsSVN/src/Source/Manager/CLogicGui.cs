/*
 * Connects a logic to the GUI screens of its scenes. OnScenesLoaded claims every registered
 * CGuiScreen that no logic owns yet and whose SceneName equals GuiScene or Scene. It then sets
 * this logic as each screen's owner and callback receiver, so button events come back through
 * OnGuiButtonEvent and are turned into pressed and released calls. Camera depth has two parts:
 * SetLayerDepth gives every screen camera the layer depth, then the depths set by camera name are
 * applied on top. DestroyScenes unregisters the screens and destroys them together with the plain
 * scene objects.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A logic with a GUI scene: its screens (loaded from GuiScene) send their button events here.
/// </summary>
public class CLogicGui : CLogic, IGuiCallbackReceiver
{
    private string m_GuiScene;
    private List<CGuiScreen> m_GuiScreens = new List<CGuiScreen>();
    /// <summary>
    /// Camera name to depth. The entries stay here, so ApplyCameraDepths can apply them again after
    /// SetLayerDepth has overwritten the cameras.
    /// </summary>
    private Dictionary<string, int> m_CameraTargetDepths = new Dictionary<string, int>();
    /// <summary>
    /// Last depth given by SetLayerDepth; CLogicManager reads it from started logics to place a new
    /// logic one above the highest.
    /// </summary>
    internal float m_fLayerDepth;

    public string GuiScene
    {
        get { return m_GuiScene; }
        set { m_GuiScene = value; }
    }

    public List<CGuiScreen> GuiScreens
    {
        get { return m_GuiScreens; }
    }

    /// <summary>
    /// Finds the GUI element of the given name in the logic's screens, then among its scene objects; null when there is none.
    /// </summary>
    public CGuiElement FindElement(string _Name)
    {
        foreach (CGuiScreen screen in m_GuiScreens)
        {
            // A destroyed screen compares equal to null in Unity and is skipped.
            CGuiElement element = screen != null ? FindElement(screen.transform, _Name) : null;
            if (element != null)
            {
                return element;
            }
        }
        foreach (GameObject go in m_SceneObjects)
        {
            CGuiElement element = go != null ? FindElement(go.transform, _Name) : null;
            if (element != null)
            {
                return element;
            }
        }
        return null;
    }

    /// <summary>
    /// Depth-first search, node before children. A node with the right name but no CGuiElement does
    /// not end the search, and the first match found wins.
    /// </summary>
    private static CGuiElement FindElement(Transform _Transform, string _Name)
    {
        if (_Transform.name == _Name)
        {
            CGuiElement element = _Transform.GetComponent<CGuiElement>();
            if (element != null)
            {
                return element;
            }
        }
        for (int i = 0; i < _Transform.childCount; i++)
        {
            CGuiElement element = FindElement(_Transform.GetChild(i), _Name);
            if (element != null)
            {
                return element;
            }
        }
        return null;
    }

    /// <summary>
    /// Gives the camera of the given name in this logic's screens the given depth (now and when the screens load).
    /// </summary>
    public void AddCameraTargetDepth(string _CameraName, int _Depth)
    {
        // Replaces any earlier depth for this name. Screens not loaded yet get it when the manager
        // calls SetLayerDepth after their load.
        m_CameraTargetDepths[_CameraName] = _Depth;
        ApplyCameraDepths();
    }

    private void ApplyCameraDepths()
    {
        foreach (CGuiScreen screen in m_GuiScreens)
        {
            if (screen == null)
            {
                continue;
            }
            // Passing true also reaches inactive cameras. A name matches cameras in every screen.
            foreach (Camera camera in screen.GetComponentsInChildren<Camera>(true))
            {
                int depth;
                if (m_CameraTargetDepths.TryGetValue(camera.name, out depth))
                {
                    camera.depth = depth;
                }
            }
        }
    }

    public virtual void OnGuiButtonEvent(CGuiButton _Button, CStateObjects.EState _eState, string _EventIdentifier)
    {
        if (_Button == null)
        {
            return;
        }
        // A press counts only on a change into PRESSED, compared with the button's own state. A
        // release counts only when leaving PRESSED with the pointer still over the button, so
        // letting go after sliding off reports nothing.
        if (_eState == CStateObjects.EState.PRESSED && _Button.m_eState != CStateObjects.EState.PRESSED)
        {
            OnGuiButtonPressed(_Button, _EventIdentifier);
        }
        else if (_eState != CStateObjects.EState.PRESSED && _Button.m_eState == CStateObjects.EState.PRESSED && _Button.GetMouseOver())
        {
            OnGuiButtonReleased(_Button, _EventIdentifier);
        }
    }

    public virtual void OnGuiButtonPressed(CGuiButton _Button, string _EventIdentifier) { }

    public virtual void OnGuiButtonReleased(CGuiButton _Button, string _EventIdentifier) { }

    public virtual void OnGuiEvent(string _EventName, bool _bEventStart) { }

    internal override void OnScenesLoaded()
    {
        base.OnScenesLoaded();
        foreach (CGuiScreen screen in CGuiScreen.s_Screens)
        {
            // Only unowned screens are taken, so when two logics share a scene name, the one whose
            // scenes finish first gets every matching screen.
            if (screen.m_Logic == null && !string.IsNullOrEmpty(screen.SceneName) && (screen.SceneName == m_GuiScene || screen.SceneName == Scene))
            {
                m_GuiScreens.Add(screen);
            }
        }
        // No matching screen was found: an empty screen object with the GUI scene's name stands
        // in, so the screen list is not empty.
        if (m_GuiScreens.Count == 0 && !string.IsNullOrEmpty(m_GuiScene))
        {
            // a scene that isn't there: a blank screen of that name
            CDralaviaDebug.LogWarning("GUI scene not found: " + m_GuiScene);
            m_GuiScreens.Add(new GameObject(m_GuiScene).AddComponent<CGuiScreen>());
        }
        foreach (CGuiScreen screen in m_GuiScreens)
        {
            screen.m_Logic = this;
            screen.GuiCallbackReceiver = this;
        }
    }

    /// <summary>
    /// Puts the logic's screens at the given camera depth (cameras given a depth of their own keep it).
    /// </summary>
    internal void SetLayerDepth(float _Depth)
    {
        m_fLayerDepth = _Depth;
        foreach (CGuiScreen screen in m_GuiScreens)
        {
            if (screen != null && screen.GuiCamera != null)
            {
                // Every screen camera gets the layer depth first.
                screen.GuiCamera.depth = _Depth;
            }
        }
        // Then the name-based depths override it. Example: layer 11 with "Popup" set to 20 gives
        // "Popup" 20 and the other cameras 11.
        ApplyCameraDepths();
    }

    internal override void DestroyScenes()
    {
        base.DestroyScenes();
        foreach (CGuiScreen screen in m_GuiScreens)
        {
            if (screen != null)
            {
                // Taken out of the static list before destruction, so no later logic's
                // OnScenesLoaded claims a screen that is about to go. Enabled(false) hides it
                // right away, because Object.Destroy only acts at the end of the frame.
                CGuiScreen.s_Screens.Remove(screen);
                screen.Enabled(false);
                Object.Destroy(screen.gameObject);
            }
        }
        m_GuiScreens.Clear();
    }
}
