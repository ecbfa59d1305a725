using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the GUI elements of a screen: a rectangle of Size around its position (plus the anchor),
/// drawn while it and the elements above it are RenderActive, used while Enabled.
/// The screen updates its elements each frame through ScreenUpdate and ScreenPostUpdate.
/// </summary>
public class CGuiElement : MonoBehaviour
{
    public Vector2 m_vSize;
    public Vector3 m_vAnchor;
    public bool m_bRenderActive = true;
    public bool m_bEnabled = true;
    private IScreenUpdateReceiver m_ScreenUpdateReceiver;

    public Vector2 Size
    {
        get { return m_vSize; }
        set { m_vSize = value; }
    }

    public bool RenderActive
    {
        get { return m_bRenderActive; }
        set
        {
            m_bRenderActive = value;
            UpdateRenderers(transform, IsRenderActiveInHierarchy());
        }
    }

    public bool OwnRenderActive
    {
        get { return m_bRenderActive; }
    }

    public bool Enabled
    {
        get { return m_bEnabled; }
        set { m_bEnabled = value; }
    }

    /// <summary>
    /// Shows and enables the element, or hides and disables it.
    /// </summary>
    public bool Activated
    {
        get { return m_bEnabled && m_bRenderActive; }
        set
        {
            Enabled = value;
            RenderActive = value;
        }
    }

    public CGuiElement Parent
    {
        get
        {
            for (Transform t = transform.parent; t != null; t = t.parent)
            {
                CGuiElement element = t.GetComponent<CGuiElement>();
                if (element != null)
                {
                    return element;
                }
            }
            return null;
        }
    }

    public IScreenUpdateReceiver ScreenUpdateReceiver
    {
        get { return m_ScreenUpdateReceiver; }
        set { m_ScreenUpdateReceiver = value; }
    }

    public virtual void Start()
    {
        UpdateRenderers(transform, IsRenderActiveInHierarchy());
    }

    public virtual void ScreenUpdate()
    {
        if (m_ScreenUpdateReceiver != null)
        {
            m_ScreenUpdateReceiver.ScreenUpdate();
        }
        foreach (CGuiElement child in GetChildElements(transform))
        {
            child.ScreenUpdate();
        }
    }

    public virtual void ScreenPostUpdate(CGuiElement _Parent)
    {
        foreach (CGuiElement child in GetChildElements(transform))
        {
            child.ScreenPostUpdate(this);
        }
    }

    /// <summary>
    /// Button events of the buttons below this element come here when the button has no receiver of its own;
    /// by default they go on to the enclosing element, at the top to the screen's receiver.
    /// </summary>
    public virtual void OnGuiButtonEvent(CGuiButton _Button, CStateObjects.EState _eState, string _EventIdentifier)
    {
        CGuiElement parent = Parent;
        if (parent != null)
        {
            parent.OnGuiButtonEvent(_Button, _eState, _EventIdentifier);
            return;
        }
        CGuiScreen screen = GetScreen();
        if (screen != null && screen.GuiCallbackReceiver != null)
        {
            screen.GuiCallbackReceiver.OnGuiButtonEvent(_Button, _eState, _EventIdentifier);
        }
    }

    public CGuiScreen GetScreen()
    {
        return FindScreen(transform);
    }

    internal static CGuiScreen FindScreen(Transform _Transform)
    {
        for (Transform t = _Transform; t != null; t = t.parent)
        {
            CGuiScreen screen = t.GetComponent<CGuiScreen>();
            if (screen != null)
            {
                return screen;
            }
        }
        return null;
    }

    public Camera GetCamera()
    {
        CGuiScreen screen = GetScreen();
        return screen != null && screen.GuiCamera != null ? screen.GuiCamera : Camera.main;
    }

    public Vector3 GetRelativeAnchor()
    {
        return m_vAnchor;
    }

    public Collider GetCollider()
    {
        return GetComponent<Collider>();
    }

    /// <summary>
    /// Shown: active, RenderActive itself and below RenderActive elements only.
    /// </summary>
    public bool IsVisible()
    {
        return gameObject.activeInHierarchy && IsRenderActiveInHierarchy();
    }

    private bool IsRenderActiveInHierarchy()
    {
        for (CGuiElement element = this; element != null; element = element.Parent)
        {
            if (!element.m_bRenderActive)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Whether the screen point lies on the element: on its collider if it has one, else in its Size rectangle.
    /// </summary>
    public bool HitTest(Vector3 _vScreenPos)
    {
        Camera camera = GetCamera();
        if (camera == null)
        {
            return false;
        }
        Vector3 world = camera.ScreenToWorldPoint(_vScreenPos);
        BoxCollider box = GetCollider() as BoxCollider;
        if (box != null)
        {
            Vector3 local = box.transform.InverseTransformPoint(world) - box.center;
            return Mathf.Abs(local.x) <= box.size.x * 0.5f && Mathf.Abs(local.y) <= box.size.y * 0.5f;
        }
        Collider collider = GetCollider();
        if (collider != null)
        {
            Bounds bounds = collider.bounds;
            return world.x >= bounds.min.x && world.x <= bounds.max.x && world.y >= bounds.min.y && world.y <= bounds.max.y;
        }
        Vector3 p = transform.InverseTransformPoint(world) - m_vAnchor;
        return Mathf.Abs(p.x) <= m_vSize.x * 0.5f && Mathf.Abs(p.y) <= m_vSize.y * 0.5f;
    }

    public void DrawElementGizmos(Color _Color)
    {
        Vector3 a = m_vAnchor;
        Vector3 h = new Vector3(m_vSize.x * 0.5f, m_vSize.y * 0.5f, 0);
        Vector3[] corners = new Vector3[]
        {
            transform.TransformPoint(a + new Vector3(-h.x, -h.y, 0)),
            transform.TransformPoint(a + new Vector3(h.x, -h.y, 0)),
            transform.TransformPoint(a + new Vector3(h.x, h.y, 0)),
            transform.TransformPoint(a + new Vector3(-h.x, h.y, 0)),
        };
        Color old = Gizmos.color;
        Gizmos.color = _Color;
        for (int i = 0; i < 4; i++)
        {
            Gizmos.DrawLine(corners[i], corners[(i + 1) % 4]);
        }
        Gizmos.color = old;
    }

    /// <summary>
    /// The elements directly below the given object (plain objects in between are looked through).
    /// </summary>
    internal static List<CGuiElement> GetChildElements(Transform _Transform)
    {
        List<CGuiElement> elements = new List<CGuiElement>();
        for (int i = 0; i < _Transform.childCount; i++)
        {
            Transform child = _Transform.GetChild(i);
            if (!child.gameObject.activeSelf)
            {
                continue;
            }
            CGuiElement element = child.GetComponent<CGuiElement>();
            if (element != null)
            {
                elements.Add(element);
            }
            else
            {
                elements.AddRange(GetChildElements(child));
            }
        }
        return elements;
    }

    // Renderers follow the visibility of the element they belong to.
    private static void UpdateRenderers(Transform _Transform, bool _bVisible)
    {
        foreach (Renderer renderer in _Transform.GetComponents<Renderer>())
        {
            renderer.enabled = _bVisible;
        }
        for (int i = 0; i < _Transform.childCount; i++)
        {
            Transform child = _Transform.GetChild(i);
            CGuiElement element = child.GetComponent<CGuiElement>();
            UpdateRenderers(child, _bVisible && (element == null || element.m_bRenderActive));
        }
    }
}
