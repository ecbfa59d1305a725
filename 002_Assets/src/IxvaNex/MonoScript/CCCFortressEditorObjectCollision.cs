/*
 * Decides whether a shadow copy of a fortress part being placed in the editor sits in an allowed
 * spot, by watching its trigger contacts with borders and other parts. A contact that counts sets
 * m_bTriggerStay, and SetForceTrigger sets m_bForceTrigger. CheckCorrectElementPosition makes
 * PositionState disallowed when either flag is set and allowed otherwise. SetHierarchyTrigger
 * spreads a blocked state between the base object and its anchor point objects, so one blocked
 * piece blocks the group. Update rechecks while detection is active, and after a 0.2 second
 * countdown it runs a final check that applies colors and reports disallowed snap targets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CCCFortressEditorObjectCollision : CCCFortressEditorObjectMovable
{
    // ==================================================================================================================
    // Variables
    public bool                                 BaseObject;
    public CCCFortressEditorObjectCollision[]   AllApObjectScripts;
    public CCCFortressEditorObjectCollision     BaseObjectScript;
    public bool                                 ActiveCollisionDetection;
    /// <summary>
    /// Contacts with these objects are ignored; they are compared by reference.
    /// </summary>
    public GameObject[]                         SelectedFortressObjects;
    public CCCFortressEditorObject              LinkedParent;
    public CCCFullAnchorpoint                   LinkedParentAP;

    /// <summary>
    /// Set by a contact that counts. Nothing in this class clears it, so the object stays
    /// disallowed.
    /// </summary>
    private bool                            m_bTriggerStay              = false;
    private bool                            m_bForceTrigger             = false;
    /// <summary>
    /// False until the PositionState setter first runs. Until then the first assignment goes
    /// through even with an unchanged value, and Update and InternTriggerEvent treat the state as
    /// allowed.
    /// </summary>
    private bool                            m_bSetPositionState         = false;
    /// <summary>
    /// Holds the last value given to SetHierarchyTrigger. Comparing against it stops propagation
    /// from looping between the base and its anchor point objects.
    /// </summary>
    private bool                            m_hierarchyTrigger          = false;

    private PositionStateType               m_positionState;

    // Shaddow Variables
    public ComponentCategory                Category;
    public AnchorpointOrientation           Orientation;
    private bool                            m_bCheckBorderTop = false;

    // Debug Timer, dont know why but many CollisionTrigger keep falling till the parent has moved ...
    private float                               checkTimer               = 0.2F;
    /// <summary>
    /// Colliders already handled by OnTriggerEnter. Nothing here removes entries, so each collider
    /// is handled at most once.
    /// </summary>
    private List<Collider>                      m_checkObjectsList      = new List<Collider>();
    /// <summary>
    /// Set at the end of the first active Update, so the countdown starts on the next frame.
    /// </summary>
    private bool                                bCheckTimerStart        = false;


    // ==================================================================================================================
    // Accessors
    public override PositionStateType PositionState
    {
        get{ return m_positionState; }
        set
        {
            // Side effects run only on a change or on the very first assignment.
            if (m_positionState != value || m_bSetPositionState == false)
            {
                m_bSetPositionState = true;
                m_positionState = value;
                if (m_positionState == PositionStateType.allowed)
                {
                    // Only the base object recolors its component, using the shadow color.
                    if (m_componentScript != null && this.BaseObjectScript == this)
                    {
                        m_componentScript.SetVertexColorOverride(CCCGlobals.EditorColorShadowObject);
                    }
                }
                else if (LinkedParent != null)
                {
                    // Any state other than allowed registers the linked parent and its anchor
                    // point with the manager as disallowed snap targets.
                    CCCFortressEditorManager.Instance.DisallowedSnapObjects.Add(LinkedParent);
                    CCCFortressEditorManager.Instance.DisallowedSnapAPs.Add(new SnapAnchorPoint(LinkedParent, LinkedParentAP));
                }
            }
        }
    }

    public override CCCComponent ComponentScript
    {
        get{ return m_componentScript; }
        set
        {
            m_componentScript = value;
            if (m_componentScript != null)
            {
                // Every component assigned here, including the one Awake finds, gets m_bInitWooka
                // cleared.
                m_componentScript.m_bInitWooka = false;
            }
        }
    }

    // ==================================================================================================================
    // Functions

    // ------------------------------------------------------------------------------------
    // General
    protected override void Awake()
    {
        // Does not call the base Awake, so no Rigidbody is added or set up here.
        if (ComponentScript == null)
        {
            ComponentScript = gameObject.GetComponent<CCCComponent>();
        }

        // Starts disallowed, but m_bSetPositionState is still false, so the early checks treat the
        // state as pending.
        m_positionState = PositionStateType.disallowed;
    }

    // ------------------------------------------------------------------------------------
    void Start()
    {
    }

    // ------------------------------------------------------------------------------------
    void Update()
    {
        if (ActiveCollisionDetection == true)
        {
            // At a DeltaTime of 1/60 the 0.2 second countdown ends after about 12 frames.
            // Detection is then switched off and a check that applies colors runs.
            if (bCheckTimerStart == true && checkTimer > 0F)
            {
                checkTimer -= CUtils.DeltaTime;
                if (checkTimer <= 0F)
                {
                    ActiveCollisionDetection = false;
                    CheckCorrectElementPosition(true);
                }
            }
            bCheckTimerStart = true;

            // While allowed or not yet set, the state is recomputed every frame without touching
            // colors.
            if (m_positionState == PositionStateType.allowed || m_bSetPositionState == false)
            {
                CheckCorrectElementPosition(false);

                // Runs once per object and never for Wooka parts. A part outside the valid range
                // is forced into the disallowed state.
                if (m_bCheckBorderTop == false && Category != ComponentCategory.Wooka)
                {
                    if (!IsInValidRange())
                    {
                        SetForceTrigger(true);
                    }
                    m_bCheckBorderTop = true;
                }
            }
        }
        else if (m_bForceTrigger == false && checkTimer > 0F)
        {
            checkTimer -= CUtils.DeltaTime;
            if (checkTimer <= 0F)
            {
                CheckCorrectElementPosition(true);
            }
        }
    }

    /// <summary>
    /// Lets other code report a contact. Unlike OnTriggerEnter, it skips the once-per-collider list
    /// and the Rigidbody requirement.
    /// </summary>
    public void ExternCallTriggerStayEvent(GameObject otherGameobject)
    {
        InternTriggerEvent(otherGameobject);
    }

    // ------------------------------------------------------------------------------------
    void OnTriggerEnter(Collider other)
    {
        // The collider is recorded even while detection is off, so a contact that arrives then is
        // never evaluated later.
        if (m_checkObjectsList.Contains(other) == false)
        {
            // Only Call Once . Normaly the OnTriggerEnter is called at start for every collider <---> why ?
            m_checkObjectsList.Add(other);
            // Only colliders with an attached Rigidbody count. The contact is reported as the
            // Rigidbody's GameObject, so child colliders map to their body.
            if (ActiveCollisionDetection == true && other.attachedRigidbody != null)
            {
                InternTriggerEvent(other.attachedRigidbody.gameObject);
            }
        }
    }

    // ------------------------------------------------------------------------------------
    void InternTriggerEvent(GameObject otherGameobject)
    {
        if (ActiveCollisionDetection == true)
        {
            // Ignored once the state is disallowed or once a contact has already counted.
            if (m_positionState == PositionStateType.allowed || m_bSetPositionState == false)
            {
                if (m_bTriggerStay == false)
                {
                    if (LinkedParent == null)
                    {
                        // Logged but not fatal, because the later checks accept a null
                        // LinkedParent.
                        CDralaviaDebug.LogError("LinkedParent null"+transform.position, CDralaviaLogType.Editor);
                    }

                    // First rule: a non-Wooka part whose linked parent is not standalone is
                    // blocked by touching any editor border.
                    if (Category != ComponentCategory.Wooka && otherGameobject != null && CheckStandaloneObjects(LinkedParent) == false)
                    {
                        CCCFortressEditorBorder _border = otherGameobject.GetComponent<CCCFortressEditorBorder>();
                        if (_border != null)
                        {
                            m_bTriggerStay = true;

                            // GetComponentsInChildren includes this object itself, so it is
                            // skipped while every other collision script below it is forced.
                            CCCFortressEditorObjectCollision[] components = gameObject.GetComponentsInChildren<CCCFortressEditorObjectCollision>();
                            if (components != null && components.Length > 0)
                            {
                                foreach (CCCFortressEditorObjectCollision s in components)
                                {
                                    if (s != this)
                                    {
                                        s.SetForceTrigger(true);
                                    }
                                }
                            }
                        }
                    }

                    if (m_bTriggerStay == false)
                    {
                        // Second rule: a base object touching its own linked parent is ignored,
                        // and so are selected objects and other collision objects.
                        if (LinkedParent == null || BaseObject == false || otherGameobject != LinkedParent.gameObject)
                        {
                            if (CheckSelectedFortressObjects(otherGameobject) == false)
                            {
                                if (otherGameobject.GetComponent<CCCFortressEditorObjectCollision>() == null)
                                {
                                    CCCFortressEditorObjectMovable _trigger = otherGameobject.GetComponent<CCCFortressEditorObjectMovable>();

                                    if (_trigger != null)
                                    {
                                        // Only a movable part that is neither standalone nor of
                                        // category Metal blocks placement.
                                        if (CheckStandaloneObjects(_trigger) == false && _trigger.ComponentScript.ComponentFull.Category != ComponentCategory.Metal)
                                        {
                                            m_bTriggerStay = true;
                                        }

                                    }
                                }
                            }
                        }
                    }

                    if (m_bTriggerStay == true)
                    {
                        SetHierarchyTrigger(true);
                    }
                }
            }
        }
    }

    // ------------------------------------------------------------------------------------
    public void SetForceTrigger(bool _value)
    {
        SetForceTrigger(_value, false);
    }

    // ------------------------------------------------------------------------------------
    public void SetForceTrigger(bool _value, bool _changeColor)
    {
        // Acting only on a change keeps the mutual calls with SetHierarchyTrigger finite.
        if (m_bForceTrigger != _value)
        {
            m_bForceTrigger = _value;
            CheckCorrectElementPosition(_changeColor);

            SetHierarchyTrigger(_value);
        }
    }

    // ------------------------------------------------------------------------------------
    public void SetHierarchyTrigger(bool _value)
    {
        // Trace: an anchor point object sets true and forwards to the base, which calls
        // SetForceTrigger(true, true) on every anchor point object. That call reaches
        // SetHierarchyTrigger on the first object again, which finds the value unchanged and
        // stops.
        if (m_hierarchyTrigger != _value)
        {
            m_hierarchyTrigger = _value;

            if (BaseObject == false)
            {
                BaseObjectScript.SetHierarchyTrigger(_value);
            }
            else
            {
                if (AllApObjectScripts != null)
                {
                    foreach (CCCFortressEditorObjectCollision _coll in AllApObjectScripts)
                    {
                        _coll.SetForceTrigger(_value, true);
                    }
                }
            }
        }
    }

    // ------------------------------------------------------------------------------------
    public bool CheckCorrectElementPosition(bool _setColor)
    {
        bool _retValue = false;

        // Returns true exactly when neither flag is set, which means the position is allowed.
        if (m_bTriggerStay == true || m_bForceTrigger == true)
        {
            // Going through the property runs the color and manager side effects. Writing the
            // field skips them and leaves m_bSetPositionState unchanged.
            if (_setColor == true)
            {
                this.PositionState = PositionStateType.disallowed;
            }
            else
            {
                m_positionState = PositionStateType.disallowed;
            }
            _retValue = false;
        }
        else
        {
            if (_setColor == true)
            {
                this.PositionState = PositionStateType.allowed;
            }
            else
            {
                m_positionState = PositionStateType.allowed;
            }
            _retValue = true;
        }

        return _retValue;
    }

    // ------------------------------------------------------------------------------------
    bool CheckSelectedFortressObjects(GameObject otherTriggerGameobject)
    {
        if (SelectedFortressObjects != null && SelectedFortressObjects.Length > 0)
        {
            foreach (GameObject s in SelectedFortressObjects)
            {
                if (otherTriggerGameobject == s)
                {
                    return true;
                }
            }
        }

        return false;
    }

    // ------------------------------------------------------------------------------------
    bool CheckStandaloneObjects(CCCFortressEditorObject _editorScript)
    {
        if (_editorScript == null)
        {
            return false;
        }

        // Checks the object itself and its active children against the manager's standalone list;
        // one match is enough.
        CCCFortressEditorObject[] partComponents = _editorScript.gameObject.GetComponentsInChildren<CCCFortressEditorObject>();
        if (partComponents != null)
        {
            foreach (CCCFortressEditorObject _part in partComponents)
            {
                if (CCCFortressEditorManager.Instance.StandaloneObjects.Contains(_part) == true)
                {
                    return true;
                }
            }
        }

        return false;
    }

    // ------------------------------------------------------------------------------------
    public override void PlaySelectionAnimation()
    {
        if (m_SelectionAnimation != null)
        {
            m_SelectionAnimation.Play();
        }
        else
        {
            // The first call finds the sprite child by m_sSpriteParentName, resets its scale and
            // caches its Animation for later calls.
            Transform _sprite = transform.Find(m_sSpriteParentName);
            _sprite.transform.localScale = new Vector3(1f, 1f, 1f);
            m_SelectionAnimation = _sprite.GetComponent<Animation>();
            m_SelectionAnimation.Play();
        }
    }

    // ------------------------------------------------------------------------------------
    public override void DestroySelectionAnimation()
    {
        // A cached animation component is destroyed. Otherwise Metal parts lose the Animation on
        // this object, and other parts rewind and destroy the sprite child's animation and reset
        // its scale.
        if (m_SelectionAnimation != null)
        {
            Destroy(m_SelectionAnimation);
        }
        else
        {
            if (Category != ComponentCategory.Metal)
            {
                Transform _sprite = transform.Find(m_sSpriteParentName);
                Animation _anim = _sprite.GetComponent<Animation>();
                _anim.Rewind();
                Destroy(_anim);

                _sprite.transform.localScale = new Vector3(1f, 1f, 1f);
            }
            else
            {
                Destroy(this.GetComponent<Animation>());
            }
        }
    }

    // ------------------------------------------------------------------------------------
    protected override bool IsInValidRange()
    {
        // Every overload passes this object's Category, Dimensions and Orientation. This one uses
        // the current position and no recursion.
        return IsInValidRange(transform.position, Category, Dimensions, Orientation, false);
    }

    // ------------------------------------------------------------------------------------
    protected override bool IsInValidRange(bool _recursive)
    {
        return IsInValidRange(transform.position, Category, Dimensions, Orientation, _recursive);
    }

    // ------------------------------------------------------------------------------------
    protected override bool IsInValidRange(Vector3 componentPosition, bool _recursive)
    {
        return IsInValidRange(componentPosition, Category, Dimensions, Orientation, _recursive);
    }
}
