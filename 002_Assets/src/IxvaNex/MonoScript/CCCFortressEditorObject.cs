/*
 * Represents a placed fortress part in the editor and works out where another component may snap
 * onto it. Awake caches the attached CCCComponent and makes the object a kinematic body.
 * GetNearestAttachAnchorPoint asks GetPossibleAttachAnchorPoints for free anchor points that pass
 * the orientation, type and hierarchy checks. It then picks the candidate whose world position
 * lies closest to the child's anchor point. Subclasses can override each check, the position
 * calculation and the hierarchy rule.
 */
using System.Collections.Generic;
using UnityEngine;

public class CCCFortressEditorObject : CCCFortressEditorBase
{
    // ==================================================================================================================
    // Variables
    protected CCCComponent m_componentScript;
    protected List<Collider> m_ColliderObjectCollision = new List<Collider>();

    // ==================================================================================================================
    // Accessors
    public virtual  CCCComponent ComponentScript
    {
        get{ return m_componentScript; }
        set{  }
    }

    // ==================================================================================================================
    // Functions


    // ------------------------------------------------------------------------------------
    // General

    // ------------------------------------------------------------------------------------
    public void ClearColliderObjectList()
    {
        if (m_ColliderObjectCollision != null)
        {
            m_ColliderObjectCollision.Clear();
        }
    }

    // ------------------------------------------------------------------------------------
    protected virtual void Awake()
    {
        // Cached because the anchor point queries and SetAnchorPointImage read ComponentFull from
        // it, so they rely on Awake having found a CCCComponent.
        m_componentScript = gameObject.GetComponent<CCCComponent>();

        Rigidbody _body = GetComponent<Rigidbody>();
        if (_body == null)
        {
            _body = gameObject.AddComponent<Rigidbody>();
        }
        // Unity reports trigger contacts only when one side has a Rigidbody. Kinematic keeps
        // physics from moving the part, and freezing X and Y leaves rotation only about Z.
        _body.isKinematic = true;
        _body.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
    }

    // ------------------------------------------------------------------------------------
    protected virtual CCCFullAnchorpoint GetNearestAttachAnchorPoint(CCCComponent _childComponent, CCCFullAnchorpoint _childBaseAP)
    {
        // Null when no anchor point of this part is free and compatible, in which case the method
        // returns null as well.
        List<CCCFullAnchorpoint> _allAttachAPs = GetPossibleAttachAnchorPoints(_childComponent.ComponentFull, _childBaseAP);
        CCCFullAnchorpoint _ap = null;

        if (_allAttachAPs != null)
        {
            // The target is the child anchor point's world position as the manager computes it.
            // Candidates are compared with it as 2D vectors, so Z plays no part.
            Vector2 _neededPos = CCCFortressEditorManager.Instance.CalcWorldPosition(_childComponent, _childBaseAP);
            float _bestDistance = 0f;
            float _distance = 0f;
            foreach (CCCFullAnchorpoint attachAp in _allAttachAPs)
            {
                _distance = Vector2.Distance(CalcWorldPosition(attachAp), _neededPos);
                // The first candidate seeds the best distance. Because the test is <=, a tie goes
                // to the later anchor point: distances 3, 2, 2 select the third.
                if (_ap == null || _distance <= _bestDistance)
                {
                    _bestDistance = _distance;
                    _ap = attachAp;
                }
            }
        }
        return _ap;
    }

    // ------------------------------------------------------------------------------------
    public virtual List<CCCFullAnchorpoint> GetPossibleAttachAnchorPoints(CCCFullComponent _childBase, CCCFullAnchorpoint _childBaseAP)
    {
        List<CCCFullAnchorpoint> _retValue = new List<CCCFullAnchorpoint>();
        foreach (CCCFullAnchorpoint current in m_componentScript.ComponentFull.Anchorpoints)
        {
            // A candidate must accept the child's anchor point by orientation and type, and the
            // hierarchy rule must allow the pair. It must also have neither a component nor an
            // anchor point attached.
            if (CheckAnchorPointOrientationAndType(_childBaseAP, current) && CheckHierarchy(_childBase, m_componentScript.ComponentFull) == true && current.AttachedComponent == null && current.AttachedAnchorpoint == null)
            {
                _retValue.Add(current);
                continue;
            }
        }
        // Callers get null rather than an empty list when nothing qualifies.
        if (_retValue.Count == 0)
        {
            _retValue = null;
        }

        return _retValue;
    }

    // ------------------------------------------------------------------------------------
    protected virtual Vector3 CalcWorldPosition(CCCFullAnchorpoint _ap)
    {
        // Only the anchor point offset is added, and Z stays at the object's own depth; a part at
        // (5, 2, 0) with offset (1, -0.5) gives (6, 1.5, 0).
        return (this.transform.position + new Vector3(_ap.Anchorpoint.OffsetX, _ap.Anchorpoint.OffsetY, 0f));
    }

    // ------------------------------------------------------------------------------------
    protected virtual bool CheckAnchorPointOrientationAndType(CCCFullAnchorpoint _baseAP, CCCFullAnchorpoint _attachAp)
    {
        // Orientations must match unless either side is Free.
        if (_baseAP.Anchorpoint.Orientation == _attachAp.Anchorpoint.Orientation || _attachAp.Anchorpoint.Orientation == AnchorpointOrientation.Free || _baseAP.Anchorpoint.Orientation == AnchorpointOrientation.Free) // Check Rotation of APs
        {
            // An UpDown base anchor point joining a non-BranchChild anchor point must lie on the
            // opposite side of X = 0. Base 0.5 with attach 0.3 is rejected, while base -0.5 with
            // attach 0.3 goes on.
            if (_attachAp.Anchorpoint.BaseType != AnchorpointType.BranchChild && _baseAP.Anchorpoint.Orientation == AnchorpointOrientation.UpDown) // Check than attachpoin is not on same site
            {
                if (_baseAP.Anchorpoint.OffsetX > 0f && _attachAp.Anchorpoint.OffsetX > 0f || _baseAP.Anchorpoint.OffsetX <= 0f && _attachAp.Anchorpoint.OffsetX <= 0f)
                {
                    return false;
                }
            }

            // The attach anchor point must list the base type among its AttachTypes, or the base
            // type must be Undefined. If AttachTypes is empty, nothing passes, even for Undefined.
            foreach (AnchorpointType _type in _attachAp.Anchorpoint.AttachTypes)
            {
                if (_type == _baseAP.Anchorpoint.BaseType || _baseAP.Anchorpoint.BaseType == AnchorpointType.Undefined)
                {
                    return true;
                }
            }
        }
        return false;
    }

    // ------------------------------------------------------------------------------------
    protected virtual bool CheckHierarchy(CCCFullComponent _selectedComponent, CCCFullComponent _attachComponent)
    {
        // Allows every pair here; it is virtual so subclasses can restrict pairs.
        return true;
    }

    // ------------------------------------------------------------------------------------
    public void SetAnchorPointImage(GameObject _signalObj)
    {
        // Each call adds a new root under this part, so repeated calls stack more marker sets.
        GameObject _root = new GameObject("APSignalObjects");
        _root.transform.parent = this.transform;

        foreach (CCCFullAnchorpoint _ap in m_componentScript.ComponentFull.Anchorpoints)
        {
            // Each marker sits at its anchor point offset, 10 units further along Z than the part,
            // and keeps the prefab's rotation.
            Vector3 _pos = this.transform.position + new Vector3(_ap.Anchorpoint.OffsetX, _ap.Anchorpoint.OffsetY, 10f);
            GameObject _go = (GameObject)Instantiate(_signalObj, _pos, _signalObj.transform.rotation);
            _go.transform.parent = _root.transform;
        }
    }
}
