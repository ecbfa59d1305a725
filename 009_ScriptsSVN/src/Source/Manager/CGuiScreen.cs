using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The root of a loaded GUI scene, named as the scene. Its camera shows the virtual GUI resolution;
/// its events go to GuiCallbackReceiver, the logic that loaded it.
/// </summary>
public class CGuiScreen : MonoBehaviour
{
    internal static List<CGuiScreen> s_Screens = new List<CGuiScreen>();

    public string m_SceneName;
    public Camera m_GuiCamera;
    private bool m_bEnabled = true;
    private IGuiCallbackReceiver m_GuiCallbackReceiver;
    internal CLogicGui m_Logic;

    public string SceneName
    {
        get { return string.IsNullOrEmpty(m_SceneName) ? name : m_SceneName; }
    }

    public Camera GuiCamera
    {
        get
        {
            if (m_GuiCamera == null)
            {
                m_GuiCamera = GetComponentInChildren<Camera>(true);
            }
            return m_GuiCamera;
        }
    }

    public int Layer
    {
        get { return gameObject.layer; }
    }

    public IGuiCallbackReceiver GuiCallbackReceiver
    {
        get { return m_GuiCallbackReceiver; }
        set { m_GuiCallbackReceiver = value; }
    }

    internal bool IsEnabled
    {
        get { return m_bEnabled && this != null && gameObject.activeInHierarchy; }
    }

    /// <summary>
    /// A disabled screen gets neither input nor screen updates.
    /// </summary>
    public void Enabled(bool _bEnabled)
    {
        m_bEnabled = _bEnabled;
    }

    private void Awake()
    {
        s_Screens.Add(this);
        if (GuiCamera == null)
        {
            m_GuiCamera = gameObject.AddComponent<Camera>();
            m_GuiCamera.orthographic = true;
            m_GuiCamera.orthographicSize = CGuiManager.VirtualResolution.y * 0.5f;
            m_GuiCamera.cullingMask = 1 << gameObject.layer;
        }
    }

    private void OnDestroy()
    {
        s_Screens.Remove(this);
    }
}
