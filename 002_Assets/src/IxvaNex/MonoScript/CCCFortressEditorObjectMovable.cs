/*
 * Lets one fortress component be dragged with the pointer, hit tested, and linked to or unlinked
 * from a parent's anchor point while editing. A link lives on both sides: in the parent's full
 * anchor point, and in this component's BaseAnchorpoint plus the Linked fields. AddToAnchorPoint
 * and RemoveFromAnchorPoint change both sides together, while CCCFortressEditorManager tracks
 * standalone objects and shadows. StartAktivation begins a drag by detaching; StopDragAndDrop, or
 * a dropping AddToAnchorPoint, ends it.
 */
using System.Collections.Generic;
using UnityEngine;

public class CCCFortressEditorObjectMovable : CCCFortressEditorObject
{
    // ==================================================================================================================
    // Variables
    public CCCFullAnchorpoint                   LinkedAnchorPoint;
    public CCCComponent                         LinkedParentComponent;

    protected Animation                         m_SelectionAnimation;
    protected string                            m_sSpriteParentName     = "Sprite";

    /// <summary>
    /// Attaching resets this to allowed, and SetForceState sets it to disallowed.
    /// </summary>
    private PositionStateType                   m_positionState         = PositionStateType.allowed;
    private bool                                m_bDragging             = false;

    // ==================================================================================================================
    // Accessors
    public virtual PositionStateType PositionState
    {
        get { return m_positionState; }
        set { m_positionState = value; }
    }

    public ObjectDimensions Dimensions
    {
        get { return CCCFortressManager.GetObjectDimensions(gameObject); }
    }

    public Vector3 CenterPosition
    {
        get { return transform.position + Dimensions.m_vCenterPos; }
    }

    // world position of the anchor point this object is attached with
    public Vector3 DragPosition
    {
        get
        {
            List<CCCFullAnchorpoint> baseAPs = GetPossibleBaseAnchorPoints();
            if (baseAPs == null)
            {
                return transform.position;
            }
            // Uses the offset of the first own anchor point with nothing attached, as
            // GetOrientation does; with none free it returns the plain position.
            return transform.position + new Vector3(baseAPs[0].Anchorpoint.OffsetX, baseAPs[0].Anchorpoint.OffsetY, 0.0f);
        }
    }

    // ==================================================================================================================
    // Functions
    void Update()
    {
        if (m_bDragging && CInputManager.Instance != null && CInputManager.Instance.InputClick)
        {
            // Each frame, while dragging and while input is clicked, the object follows the
            // pointer in world space plus the editor's drag offset, keeping its own z.
            Vector3 pos = (Vector3)CUnityUtils.GetInputPosInWorldspace(Input.mousePosition) + CCCFortressEditorManager.Instance.OffsetDragNDrop;
            pos.z = transform.position.z;
            transform.position = pos;
        }
    }

    public bool HitTestXY(Vector2 _point)
    {
        ObjectDimensions dim = Dimensions;
        Vector2 center = CenterPosition;
        // Edges count as hits. Example: center (10, 0) and size (4, 2) give half sizes 2 and 1, so
        // (12, 1) hits and (12.1, 0) misses.
        return Mathf.Abs(_point.x - center.x) <= dim.m_vSize.x * 0.5f && Mathf.Abs(_point.y - center.y) <= dim.m_vSize.y * 0.5f;
    }

    public void StartAktivation()
    {
        m_bDragging = true;
        // Detaching here does not add the object to the standalone list.
        RemoveFromAnchorPoint();
        CCCFortressEditorManager.Instance.ShowAllAttachAnchorPoints(this);
        if (CAudioManager.Instance != null)
        {
            CAudioManager.Instance.Play(CCCGlobals.SoundGuiPickItem, PlayType.SFX);
        }
    }

    public void StopDragAndDrop()
    {
        m_bDragging = false;
        DestroySelectionAnimation();
        CCCFortressEditorManager.Instance.RemoveAllShadowObjects();
        if (CCCFortressEditorManager.Instance.SelectedObjectScript == this)
        {
            CCCFortressEditorManager.Instance.SelectedGeneralObjectScript = null;
        }
        if (CAudioManager.Instance != null)
        {
            CAudioManager.Instance.Play(CCCGlobals.SoundGuiPlaceItem, PlayType.SFX);
        }
    }

    public void SetForceState()
    {
        PositionState = PositionStateType.disallowed;
    }

    public bool IsLinked()
    {
        return LinkedAnchorPoint != null;
    }

    public AnchorpointOrientation GetOrientation()
    {
        List<CCCFullAnchorpoint> baseAPs = GetPossibleBaseAnchorPoints();
        return baseAPs != null ? baseAPs[0].Anchorpoint.Orientation : AnchorpointOrientation.None;
    }

    // own anchor points that are free to hang this object on a parent
    public List<CCCFullAnchorpoint> GetPossibleBaseAnchorPoints()
    {
        // Only this side's AttachedComponent is checked. AddToAnchorPoint sets it on the parent's
        // anchor point, not on the chosen base, so the base stays in this list.
        List<CCCFullAnchorpoint> result = m_componentScript.ComponentFull.Anchorpoints.FindAll(ap => ap.AttachedComponent == null);
        return result.Count > 0 ? result : null;
    }

    public bool AddToAnchorPoint(CCCComponent _parent, CCCFullAnchorpoint _parentAP)
    {
        return AddToAnchorPoint(_parent, _parentAP, false);
    }

    public bool AddToAnchorPoint(CCCComponent _parent, CCCFullAnchorpoint _parentAP, bool _drop)
    {
        List<CCCFullAnchorpoint> baseAPs = GetPossibleBaseAnchorPoints();
        // Rejects a missing parent or anchor point, no free own anchor point, an occupied parent
        // anchor point, or the object's own component as parent.
        if (_parent == null || _parentAP == null || baseAPs == null || _parentAP.AttachedComponent != null || _parent == m_componentScript)
        {
            return false;
        }
        CCCFullAnchorpoint baseAP = baseAPs.Find(ap => CheckAnchorPointOrientationAndType(ap, _parentAP));
        if (baseAP == null)
        {
            return false;
        }

        // Detaching must come first: it clears the Linked fields and BaseAnchorpoint and reparents
        // to the standalone parent, so running it later would undo the new link.
        RemoveFromAnchorPoint();
        _parentAP.AttachedComponent = m_componentScript.ComponentFull;
        _parentAP.AttachedAnchorpoint = baseAP.Anchorpoint;
        m_componentScript.ComponentFull.BaseAnchorpoint = baseAP;
        LinkedAnchorPoint = _parentAP;
        LinkedParentComponent = _parent;
        CCCFortressManager.Instance.SetComponentToAnchorPoint(m_componentScript, baseAP.Anchorpoint, _parent, _parentAP.Anchorpoint);
        CCCFortressEditorManager.Instance.RemoveStandaloneObjects(this);
        PositionState = PositionStateType.allowed;

        if (_drop)
        {
            StopDragAndDrop();
        }
        return true;
    }

    public void RemoveFromAnchorPoint()
    {
        RemoveFromAnchorPoint(false);
    }

    public void RemoveFromAnchorPoint(bool _standalone)
    {
        // An unlinked object stays where it is; only a linked one is moved under the standalone
        // parent.
        if (LinkedAnchorPoint != null)
        {
            LinkedAnchorPoint.AttachedComponent = null;
            LinkedAnchorPoint.AttachedAnchorpoint = null;
            m_componentScript.ComponentFull.BaseAnchorpoint = null;
            LinkedAnchorPoint = null;
            LinkedParentComponent = null;
            transform.parent = CCCFortressEditorManager.Instance.StandaloneParentObject.transform;
        }
        // With _standalone, the object is registered as standalone even when it was not linked.
        if (_standalone)
        {
            CCCFortressEditorManager.Instance.AddStandaloneObjects(this);
        }
    }

    public void RemoveFromAllAnchorPoints()
    {
        RemoveFromAnchorPoint();
        // Clears the links held on this object's own anchor points, detaching its children in the
        // data tree; the children's Linked fields are left unchanged.
        foreach (CCCFullAnchorpoint ap in m_componentScript.ComponentFull.Anchorpoints)
        {
            ap.AttachedComponent = null;
            ap.AttachedAnchorpoint = null;
        }
    }

    public virtual void PlaySelectionAnimation()
    {
        // The Animation component is looked up on each call and kept so that
        // DestroySelectionAnimation can rewind it.
        m_SelectionAnimation = GetComponent<Animation>();
        if (m_SelectionAnimation != null)
        {
            m_SelectionAnimation.Play();
        }
    }

    public virtual void DestroySelectionAnimation()
    {
        if (m_SelectionAnimation != null)
        {
            // Clearing the field makes further calls do nothing until the next
            // PlaySelectionAnimation.
            m_SelectionAnimation.Rewind();
            m_SelectionAnimation = null;
        }
    }

    protected virtual bool IsInValidRange()
    {
        return IsInValidRange(transform.position, false);
    }

    protected virtual bool IsInValidRange(bool _recursive)
    {
        return IsInValidRange(transform.position, _recursive);
    }

    protected virtual bool IsInValidRange(Vector3 _componentPosition, bool _recursive)
    {
        // Every overload ends in the five-argument check, filling in the current position,
        // category, dimensions and orientation where not given.
        return IsInValidRange(_componentPosition, m_componentScript.ComponentFull.Category, Dimensions, GetOrientation(), _recursive);
    }

    // objects moved out to x >= 3000 are outside the editor
    protected bool IsInValidRange(Vector3 _componentPosition, ComponentCategory _category, ObjectDimensions _dimensions, AnchorpointOrientation _orientation, bool _recursive)
    {
        // Only position x plus center offset x is tested. Example: x 2990 with offset 5 gives 2995
        // and passes; offset 15 gives 3005 and fails.
        return _componentPosition.x + _dimensions.m_vCenterPos.x < 3000.0f;
    }
}
