/*
 * Moves a game object along a parabola set by its start position, its start velocity, the match
 * wind and a fixed downward acceleration. SetFlightData sets the velocity from an angle and power
 * and activates the object. Each UpdatePosition call then advances time, computes the new point
 * and raycasts from the last point to the new one. A hit goes to InternTriggerEnterEvent before
 * the transform moves. MoveToCurrentPositionAndReset re-bases the curve at the current point.
 * Subclasses override the hit, destroy and deactivate hooks.
 */
using UnityEngine;
using System;
using System.Reflection;

[System.Reflection.Obfuscation(Exclude = true)]
public class CCCMovableObject : MonoBehaviour
{
    /// <summary>
    /// Set only by SetFlightData.
    /// </summary>
    protected bool m_bActivated = false;
    protected MovableObjectType m_Type = MovableObjectType.Parabel;
    protected int m_iMovableObjectIdx;
    protected Vector2 m_vecStartPos = Vector2.zero;
    protected Vector2 m_fStartVelocity = Vector2.zero;
    protected float m_fStartAngle = 0f;
    /// <summary>
    /// Time since the start of the current curve; MoveToCurrentPositionAndReset resets it.
    /// </summary>
    protected float m_fTotalElapsedTime = 0f;
    /// <summary>
    /// Zero until the first update; it serves as the raycast origin and as the base for the
    /// direction.
    /// </summary>
    private Vector3 m_vecLastPosition = Vector3.zero;
    private bool m_bDeleted = false;
    private bool m_bMarkForDelete = false;
    private bool m_bMarkForDelete_InitExplosion = false;
    private bool m_bMarkForDelete_ValidPosition = false;
    protected bool m_bFlipped = false;
    protected Vector3 m_vDirection = Vector3.zero;
    protected bool m_bTriggerEvent = false;
    /// <summary>
    /// True while consecutive raycasts keep hitting, so a hit is reported only once until a frame
    /// with no hit.
    /// </summary>
    private bool m_bCollision = false;
    /// <summary>
    /// False until the first CheckCollision call, so the first frame casts no ray from the initial
    /// zero point.
    /// </summary>
    private bool m_bCollisionReady = false;
    protected bool m_bCreateRigidbody = true;

    protected float smoothTime = 0.01f;
    private Vector3 velocity = Vector3.zero;
    private bool m_bVisible = true;
    private Vector3 m_vMarkForDelete_Position = Vector3.zero;
    private Vector3 m_TargetPosition = new Vector3();

    public bool Activated
    {
        get { return m_bActivated; }
    }

    public MovableObjectType Type
    {
        get { return m_Type; }
        set { m_Type = value; }
    }

    public bool MarkForDelete
    {
        get { return m_bMarkForDelete; }
        set { m_bMarkForDelete = value; }
    }

    public bool MarkForDelete_InitExplosion
    {
        get { return m_bMarkForDelete_InitExplosion; }
        set { m_bMarkForDelete_InitExplosion = value; }
    }

    public bool MarkForDelete_ValidPosition
    {
        get { return m_bMarkForDelete_ValidPosition; }
        set { m_bMarkForDelete_ValidPosition = value; }
    }

    public Vector3 MarkForDelete_Position
    {
        get { return m_vMarkForDelete_Position; }
        set { m_vMarkForDelete_Position = value; }
    }

    public Vector2 StartPos
    {
        get { return m_vecStartPos; }
        set { m_vecStartPos = value; }
    }

    public Vector2 StartVelocity
    {
        get { return m_fStartVelocity; }
    }

    public float StartAngle
    {
        get { return m_fStartAngle; }
    }

    public int MovableObjectIdx
    {
        get { return m_iMovableObjectIdx; }
        set { m_iMovableObjectIdx = value; }
    }

    public float TotalElapsedTime
    {
        get { return m_fTotalElapsedTime; }
    }

    public bool Visible
    {
        get { return m_bVisible; }
        set { m_bVisible = value; }
    }

    public bool Deleted
    {
        get { return m_bDeleted; }
        set { m_bDeleted = value; }
    }

    public virtual bool Flipped
    {
        get { return m_bFlipped; }
        set { m_bFlipped = value; }
    }

    public Vector3 Direction
    {
        get { return m_vDirection; }
    }

    /// <summary>
    /// Starts the curve at the placed position. The kinematic rigidbody has frozen Z position,
    /// frozen X/Y rotation and no gravity, so the script alone drives the motion while trigger
    /// colliders still report contacts.
    /// </summary>
    protected virtual void Awake()
    {
        m_vecStartPos = this.transform.position; 
        m_fTotalElapsedTime = 0.0f;

        if (m_bCreateRigidbody)
        {
            Rigidbody rB = GetComponent<Rigidbody>();
            if (rB == null)
            {
                rB = this.gameObject.AddComponent<Rigidbody>();
            }
            rB.isKinematic = true;
            rB.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
            rB.useGravity = false;
        }
        CUnityUtils.SetAllColliderTriggerFlag(this.gameObject, true);
    }

    /// <summary>
    /// Time advances by Unity's frame delta, not by the argument.
    /// </summary>
    public virtual Vector2 UpdatePosition(float _elapsedTime)
    {
        // Objects of the UnityPhysics type are moved by physics, so only their current position is
        // reported.
        if (Type == MovableObjectType.UnityPhysics)
            return transform.position;

        m_fTotalElapsedTime += Time.deltaTime;
        Vector3 position = GetPosition(m_fTotalElapsedTime);

        if (float.IsNaN(position.x) || float.IsNaN(position.y))
        {
            // A NaN result returns the fixed point (3000, 0) and leaves the transform and the last
            // position unchanged.
            return new Vector2(3000f, 0f);
        }
        //direction
        if (m_vecLastPosition != Vector3.zero && this.GetType() == typeof(CCCAmmo))
        {
            m_vDirection = position - m_vecLastPosition;
            m_vDirection.Normalize();

            SetDirection(m_vDirection);
        }
        m_TargetPosition = position;

        // Runs before the move so that the ray covers the segment from the last position to the
        // new target.
        CheckCollision();

        try
        {
            this.transform.position = m_TargetPosition;
        }
        catch (Exception)
        {
            CDralaviaDebug.LogWarning("Transform null", CDralaviaLogType.CATEGORY_MAIN);
        }
        
        m_vecLastPosition = position;
        return position;
    }

    /// <summary>
    /// Takes the current velocity and position as the new start and resets time to 0. The curve
    /// then continues smoothly from here, instead of a later wind change bending the whole path
    /// back to its original start.
    /// </summary>
    public virtual void MoveToCurrentPositionAndReset()
    {
        m_fStartVelocity = GetVelocity(m_fTotalElapsedTime);
        m_vecStartPos = m_vecLastPosition;
        m_fTotalElapsedTime = 0;
    }

    public virtual void SetDirection(Vector3 _direction)
    {
        // Points the object's local x axis along the flight direction.
        transform.right = _direction;
    }

    public void SetManualTriggerEvent()
    {
        ChangeTrigger(true);
    }
    public void ResetManualTriggerEvent()
    {
        ChangeTrigger(false);
    }

    protected void ChangeTrigger(bool _trigger)
    {
        m_bTriggerEvent = _trigger;
    }

    private void CheckCollision()
    {
        if (m_bCollisionReady)
        {
            // Example: moving from (0,0) to (3,4) casts a ray of length 5 along (0.6,0.8). Moves
            // shorter than 0.001 cast nothing and leave the hit state unchanged.
            Vector3 dir = m_TargetPosition - m_vecLastPosition;
            float dist = dir.magnitude;
            if (dist > 0.001f)
            {
                dir.Normalize();
                Ray ray = new Ray(m_vecLastPosition, dir);
                RaycastHit hitInfo;
                if (Physics.Raycast(ray, out hitInfo, dist))
                {
                    if (!m_bCollision)
                    {
                        // Prefers the hit collider's rigidbody object unless that object is this
                        // one; otherwise falls back to the collider's own object.
                        if (hitInfo.collider.attachedRigidbody != null &&
                            hitInfo.collider.attachedRigidbody.gameObject != this.gameObject)
                        {
                            InternTriggerEnterEvent(hitInfo.collider.attachedRigidbody.gameObject, hitInfo.point);
                            m_bCollision = true;
                            if (CCCGlobals.bGeneralShowDebugInfos)
                                CDralaviaDebug.LogWarning("CheckCollision with RigidBody: collided!!! name: " + this.gameObject.name + " hitInfo: " + hitInfo.collider.name, CDralaviaLogType.CATEGORY_MAIN);
                        }
                        else if (hitInfo.collider.gameObject != null)
                        {
                            InternTriggerEnterEvent(hitInfo.collider.gameObject, hitInfo.point);
                            m_bCollision = true;
                            if (CCCGlobals.bGeneralShowDebugInfos)
                                CDralaviaDebug.LogWarning("CheckCollision wo RigidBody: collided!!! name: " + this.gameObject.name + " hitInfo: " + hitInfo.collider.name, CDralaviaLogType.CATEGORY_MAIN);
                        }
                        else
                        {
                            if (CCCGlobals.bGeneralShowDebugInfos)
                                CDralaviaDebug.LogWarning("CheckCollision: self-collision; name: " + this.gameObject.name, CDralaviaLogType.CATEGORY_MAIN);
                        }
                    }
                }
                else
                {
                    m_bCollision = false;
                }
            }
        }
        // From here on, later calls raycast.
        m_bCollisionReady = true;
    }

    public virtual Vector3 GetPosition(float _sec)
    {
        //ParabolFormula
        Vector2 _location = m_vecStartPos; 
        // x = x0 + v0x*t + (wind.x/2)*t² and y = y0 + v0y*t - (49.05 + wind.y/2)*t². For example,
        // start (0,0), v0 (10,20), no wind and t = 0.1 give (1, 1.5095) before clamping to world
        // space. The result's z is 0.
        _location.x = _location.x + (((CCCMatchManager.Wind.x / 2) * _sec * _sec + m_fStartVelocity.x * _sec));
        _location.y = _location.y + ((m_fStartVelocity.y * _sec - ((49.050003f + (CCCMatchManager.Wind.y / 2)) * _sec * _sec )));
        _location = CUnityUtils.ClampWorldspaceVector(_location);
        return _location;
    }
    /// <summary>
    /// The time derivative of GetPosition: with v0 (10,20), no wind and t = 0.1, vy = 20 - 98.1*0.1
    /// = 10.19.
    /// </summary>
    public virtual Vector2 GetVelocity(float _sec)
    {
        Vector2 _velocity = m_fStartVelocity;
        _velocity.x = _velocity.x + CCCMatchManager.Wind.x * _sec;
        _velocity.y = _velocity.y - (98.100006f + CCCMatchManager.Wind.y) * _sec;
        return _velocity;
    }
    public virtual void DestroyObject(bool _validPosition, Vector3 _position, bool _bInitExplosion)
    {
        
    }
    /// <summary>
    /// CCCMeteor overrides this to hide its sprites and detach its particle systems before calling
    /// this base destroy.
    /// </summary>
    public virtual void DeactivateGameObject()
    {
        GameObject.Destroy(gameObject);
    }

    public virtual void SetFlightData(float _angle,float _power, bool _flipped)
    {
        m_fStartAngle = _angle;
        // The start velocity is the unit direction for the angle, mirrored when flipped, scaled by
        // power.
        m_fStartVelocity = CUnityUtils.GetDirectionFromAngle(_angle, _flipped) * _power;
        m_bActivated = true;
    }

    /// <summary>
    /// Lets other code report a collision through the same override that the raycast uses.
    /// </summary>
    public virtual void ExternCallTriggerEnterEvent(GameObject otherGameobject, Vector3 _CollisionPoint)
    {
        InternTriggerEnterEvent(otherGameobject, _CollisionPoint);
    }
    protected virtual void InternTriggerEnterEvent(GameObject otherGameobject, Vector3 _CollisionPoint)
    {

    }
}
