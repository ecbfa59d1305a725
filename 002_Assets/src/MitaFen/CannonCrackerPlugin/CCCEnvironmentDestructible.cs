/*
 * Models a level object that can take damage, and turns its trigger contacts into collision
 * requests sent to the host. Awake loads HP and damage from the "General" environment record. If
 * the hierarchy has no BoxCollider, Awake also builds a trigger box sized from the heights of the
 * mesh-collider vertices. OnTriggerEnter and SetFlightData both feed InternTriggerEnterEvent. That
 * method handles floor contact first, then skips objects it has already seen, whose list Update
 * empties on a timer, and then either passes ammo to the ammo's own handler or, once HP is gone,
 * asks the match manager to resolve the hit. SetHP at zero or below unlocks the object, moving its
 * z and, for physics-driven objects, releasing its rigidbody.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("DRALAVIAGame/EnvironmentDestructible")]
public class CCCEnvironmentDestructible : CCCMovableObject
{
    /// <summary>
    /// Awake replaces this default with the record value. While HP is above zero, ammo contacts go
    /// back to the ammo. At zero or below, contacts raise damage requests instead.
    /// </summary>
    public int m_iHP = 111;
    /// <summary>
    /// Damage sent with every area-damage collision request this object raises. The default only
    /// survives if the record lookup in Awake fails.
    /// </summary>
    private int m_iDamage = 111;
    private int m_iIndex;
    protected CCCBaseEnvironment m_EnvironmentData;
    private CCCBaseEffect m_EffectData;
    /// <summary>
    /// Depth that GetPosition pins the object to. The interactive subclass uses -20 instead.
    /// </summary>
    protected float m_fZPos = -10;
    private float m_fZPosCorrection;
    /// <summary>
    /// Player whose hit unlocked this object, later passed to the UFO collision check.
    /// </summary>
    private PlayerType m_UnlockPlayerType;
    /// <summary>
    /// Seconds after spawn during which new trigger contacts record neighbouring destructibles.
    /// Update counts it down.
    /// </summary>
    protected float m_fStaticCollisionTimer = 3;
    /// <summary>
    /// Colliders already handled during the static window, so each one is considered only once.
    /// </summary>
    private List<Collider> m_staticCollisionCollider = new List<Collider>();
    /// <summary>
    /// Destructibles touched during the static window, each listed at most once.
    /// </summary>
    public List<CCCEnvironmentDestructible> m_hierarchyObjects = new List<CCCEnvironmentDestructible>();
    /// <summary>
    /// Lowest and highest vertex y, filled only when Awake builds a box collider, otherwise 0. The
    /// minimum offsets the floor collision height.
    /// </summary>
    private float m_fMinYVertPos;
    private float m_fMaxYVertPos;
    /// <summary>
    /// First floor object touched. SetFlightData replays contact with it.
    /// </summary>
    protected GameObject m_collidedEnvironmentObject;
    /// <summary>
    /// Objects InternTriggerEnterEvent has already processed, emptied when the timer below runs
    /// out.
    /// </summary>
    private List<GameObject> m_collideObjects = new List<GameObject>();
    private float m_fCollideObjectValidTimer = 1.0f;
    private float m_fCollideObjectValidTimerDefault = 1.0f;
    public int HP
    {
        get
        {
            return m_iHP;
        }
        set
        {
            m_iHP = value;
        }
    }
    public int Index
    {
        get
        {
            return m_iIndex;
        }
        set
        {
            m_iIndex = value;
        }
    }

    public int Damage
    {
        get
        {
            return m_iDamage;
        }
        set
        {
            m_iDamage = value;
        }
    }

    /// <summary>
    /// base.Awake runs first, before record data and colliders are set up.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        // If the lookup throws, the exception is swallowed, m_EnvironmentData may stay null, and
        // HP and damage keep their field defaults.
        try
        {
            CCCEditableEnvironment CCCEditableEnvironment = CCCEditableEnvironment.Manager.GetByType("General");
            m_EnvironmentData = CCCEditableEnvironment.Base;

            // The casts truncate, so a record HP of 12.9 becomes 12.
            m_iHP = (int)m_EnvironmentData.Hp;
            m_iDamage = (int)m_EnvironmentData.Damage;
        }
        catch (System.Exception)
        {
        }
		 
        if(m_EnvironmentData == null)
        {
            CDralaviaDebug.LogWarning("m_EnvironmentData == null " + name + " " + transform.position);      
        }

        // A BoxCollider anywhere under the object counts. A trigger child is built only when none
        // exists.
        BoxCollider cBoxCollider = GetComponentInChildren<BoxCollider>();
        if (cBoxCollider == null)
        {
            GameObject colliderObject = new GameObject("AddCollider");
            colliderObject.transform.parent = this.transform;
            colliderObject.transform.localPosition = Vector3.zero;
            BoxCollider boxCollider = colliderObject.AddComponent<BoxCollider>();
            boxCollider.isTrigger = true;

            MeshCollider[] meshColliders = GetComponentsInChildren<MeshCollider>();
            if (meshColliders != null)
            {
                // Both extremes start at 0, so the box range always includes y = 0. Vertices from
                // -3 to 5 give min -3, max 5, range 8.
                m_fMinYVertPos = 0.0f;
                m_fMaxYVertPos = 0.0f;

                foreach (MeshCollider meshCollider in meshColliders)
                {
                    if (meshCollider.sharedMesh == null || meshCollider.sharedMesh.vertices == null)
                    {
                        CDralaviaDebug.LogWarning("mesh data null", CDralaviaLogType.Env);
                        continue;
                    }
                    // Vertex positions are in mesh local space, so object scale is not applied.
                    foreach (Vector3 vert in meshCollider.sharedMesh.vertices)
                    {
                        float fYPosition = vert.y;
                        if (fYPosition < m_fMinYVertPos)
                        {
                            m_fMinYVertPos = fYPosition;
                        }
                        else if (fYPosition > m_fMaxYVertPos)
                        {
                            m_fMaxYVertPos = fYPosition;
                        }
                    }
                }

                // Ranges under 4 units fall back to 10. A flat mesh from -1 to 1 has range 2 and
                // gets a box 10 high.
                float fRangeVertPos = m_fMaxYVertPos - m_fMinYVertPos;
                if (fRangeVertPos < 4.0f)
                {
                    fRangeVertPos = 10.0f;
                }

                // Box is 10 wide, as high as the vertex range, 200 deep along z, and centred on
                // the child's origin.
                boxCollider.size = new Vector3(10, fRangeVertPos, 200);
                boxCollider.center = new Vector3(0, 0, 0);

                CDralaviaDebug.Log("create boxcollider: " + "size " + boxCollider.size + " " + "center " + boxCollider.center, CDralaviaLogType.Env);

            }
            else
            {
                boxCollider.size = new Vector3(10, 10, 200);
                boxCollider.center = Vector3.zero;
            }
        }
    }

    protected virtual void Update()
    {
        // Static window countdown, which stops once it reaches zero or below.
        if (m_fStaticCollisionTimer > 0)
        {
            m_fStaticCollisionTimer -= CUtils.DeltaTime;
        }

        // Each new contact resets this timer in InternTriggerEnterEvent. The seen-objects list
        // therefore clears one default period after the latest new contact, after which the same
        // objects can trigger again.
        if (m_fCollideObjectValidTimer > 0)
        {
            m_fCollideObjectValidTimer -= CUtils.DeltaTime;
            if (m_fCollideObjectValidTimer <= 0)
            {
                m_collideObjects.Clear();
                m_fCollideObjectValidTimer = m_fCollideObjectValidTimerDefault;
            }
        }
    }

    protected virtual void OnTriggerEnter(Collider _other)
    {
        // Only bodies with a Rigidbody are reported. The point keeps this object's x and z but
        // takes the other body's height.
        if (_other.attachedRigidbody != null)
        {
            Vector3 CollisionPoint = base.gameObject.transform.position;
            CollisionPoint.y = _other.attachedRigidbody.transform.position.y;
            InternTriggerEnterEvent(_other.attachedRigidbody.gameObject, CollisionPoint);
        }
        // Inside the static window, each new collider's body is recorded as a neighbour if it
        // carries a destructible.
        if (m_fStaticCollisionTimer > 0 && _other != null && !m_staticCollisionCollider.Contains(_other))
        {
            m_staticCollisionCollider.Add(_other);
            Rigidbody rb = _other.attachedRigidbody;
            if (rb)
            {
                InternEnvironmentHierarchy(rb.gameObject);
            }
        }
    }

    /// <summary>
    /// Adds the object's destructible component to m_hierarchyObjects once. Null or
    /// non-destructible objects are ignored.
    /// </summary>
    protected void InternEnvironmentHierarchy(GameObject _otherGameObject)
    {
        if (_otherGameObject == null) 
            return;

        CCCEnvironmentDestructible env = _otherGameObject.GetComponent<CCCEnvironmentDestructible>();
        if (env != null && !m_hierarchyObjects.Contains(env))
        {
            m_hierarchyObjects.Add(env);
        }
    }

    protected override void InternTriggerEnterEvent(GameObject otherGameobject, Vector3 _CollisionPoint)
    {
        // Contacts with itself or with null are ignored.
        if (otherGameobject == base.gameObject || otherGameobject == null)
        {
            return;
        }

        // Floor handling runs while activated, or until a floor is remembered. The type checks are
        // exact, so a ceiling passes the outer test but does nothing, and subclasses of floor
        // never match.
        if(m_bActivated || m_collidedEnvironmentObject == null)
        {
            CCCEnvironment env = otherGameobject.GetComponent<CCCEnvironment>();
            if(env != null)
            {
                if (env.GetType() == typeof(CCCEnvironmentFloor) || env.GetType() == typeof(CCCEnvironmentCeiling))
                {
                    if (env.GetType() == typeof(CCCEnvironmentFloor))
                    {
                        if (m_collidedEnvironmentObject == null)
                        {
                            m_collidedEnvironmentObject = otherGameobject;
                        }

                        // Once activated, touching a floor requests an environment collision at
                        // the object's base and stops. For example, y 12 plus min vertex -3 gives
                        // 9.
                        if (m_bActivated)
                        {
                            Vector3 collisionPosition = new Vector3(transform.position.x, transform.position.y + m_fMinYVertPos, transform.position.z);
                            CGameManager.MatchManager.HostRequestCollisionEnvironment(m_iMovableObjectIdx, collisionPosition);
                            return;
                        }
                    }
                }
            }
        }
        
        // Objects already seen since the last clear are skipped.
        if(m_collideObjects.Contains(otherGameobject))
        {
            return;
        }
        m_collideObjects.Add(otherGameobject);
        m_fCollideObjectValidTimer = m_fCollideObjectValidTimerDefault;

        // Once a collision request has been raised, later contacts are ignored.
        if (!m_bTriggerEvent)
        {
            // While HP remains, the object only acts as an obstacle: ammo is told it hit this
            // object.
            if (m_iHP > 0)
            {
                CCCAmmo otherAmmo = otherGameobject.GetComponent<CCCAmmo>();
                if (otherAmmo != null)
                {
                    otherAmmo.ExternCallTriggerEnterEvent(base.gameObject, _CollisionPoint);
                }
            }
            else
            {
                // At zero HP, a match component not yet removed takes m_iDamage at its own height.
                CCCMatchComponent matchComp = otherGameobject.GetComponent<CCCMatchComponent>();
                Vector3 CollisionPosition = transform.position;
                if (matchComp != null)
                {
                    CollisionPosition.y = matchComp.transform.position.y;
                    if (matchComp.ComponentStatus != ComponentStatus.Removed)
                    {
                        m_bTriggerEvent = true;
                        CGameManager.MatchManager.HostRequestCollision(matchComp.Controller.Player, matchComp, m_iMovableObjectIdx, CollisionPosition, m_iDamage, AmmoCategory.AreaDamage);
                    }
                }
                else
                {
                    // The flag is set here and cleared again when the ammo is this object itself,
                    // or when the contact is neither ammo nor shield.
                    m_bTriggerEvent = true;
                    CCCAmmo otherAmmo = otherGameobject.GetComponent<CCCAmmo>();
                    if (otherAmmo != null)
                    {
                        if (otherAmmo.gameObject == base.gameObject)
                        {
                            m_bTriggerEvent = false;
                        }
                        else if (!otherAmmo.ActiveAmmo)
                        {
                            CCCWeapon weapon = otherAmmo.transform.parent.GetComponent<CCCWeapon>();
                            if (weapon != null)
                            {
                                CGameManager.MatchManager.HostRequestCollision(weapon.Controller.Player, weapon, m_iMovableObjectIdx, CollisionPosition, m_iDamage, AmmoCategory.AreaDamage);
                            }
                        }
                        else
                        {
                            // Active ammo produces an ammo collision request at this object's
                            // current position.
                            CGameManager.MatchManager.HostRequestCollisionAmmo(m_iMovableObjectIdx, transform.position);
                        }
                    }
                    else
                    {
                        CCCShield shild = otherGameobject.GetComponent<CCCShield>();
                        if (shild != null)
                        {
                            // The shield explosion and its environment request only happen when a
                            // buff manager exists.
                            if (CCCBuffManager.Instance != null)
                            {
                                CGameManager.MatchManager.HostRequestCollisionEnvironment(m_iMovableObjectIdx, CollisionPosition);
                                CCCBuffManager.Instance.InitSpecialShieldExplosion(CollisionPosition);
                            }
                        }
                        else
                        {
                            // Any other object is checked for a UFO hit, credited to the unlocking
                            // player.
                            m_bTriggerEvent = false;
                            CCCUfo.CheckUfoCollision(otherGameobject, m_UnlockPlayerType, transform);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Unlocking runs before HP is stored, and it runs on every call at or below zero, so repeated
    /// calls repeat the reward and count.
    /// </summary>
    public void SetHP(int _hp , PlayerType _playerType)
    {
        if(_hp <= 0)
        {
            SetUnlockedEnvironment(_playerType);
        }

        m_iHP = _hp;
    }

    /// <summary>
    /// Only the local player who unlocked the object sees the XP number. The destruction count is
    /// recorded for any player. The object then moves to z -10 plus correction, and UnityPhysics
    /// objects get a non-kinematic rigidbody so the physics engine moves them.
    /// </summary>
    protected virtual void SetUnlockedEnvironment(PlayerType _playerType)
    {
        if (CCCMatchManager.Instance != null)
        {
            if (CCCMatchManager.Instance.LocalPlayerType == _playerType)
            {
                CCCMatchManager.Instance.ShowXPNumber(RewardType.EnvironmentDestruction, transform.position);
            }
            CCCMatchManager.Instance.AddFightHitEnvironmentDestructionCount(_playerType);
        }

        transform.position = new Vector3(transform.position.x, transform.position.y, -10 + m_fZPosCorrection);
        m_UnlockPlayerType = _playerType;

        if (Type == MovableObjectType.UnityPhysics)
        {
            this.GetComponent<Rigidbody>().isKinematic = false;
        }
    }

    /// <summary>
    /// Keeps the base trajectory's x and y but pins z to m_fZPos plus correction.
    /// </summary>
    public override Vector3 GetPosition(float _sec)
    {
        Vector3 pos = base.GetPosition(_sec);
        pos.z = m_fZPos + m_fZPosCorrection;

        return pos;
    }

    /// <summary>
    /// The effect name starts as Explosion_DarkSmokeA. It is replaced by the effect record's
    /// GameObjectName when the record resolves. Lookup errors are logged and the default is kept.
    /// </summary>
    public override void DestroyObject(bool _validPosition, Vector3 _position , bool _bInitExplosion)
    {
        string explosionEffect = "Explosion_DarkSmokeA";
        if (m_EnvironmentData != null)
        {
            try
            {
                CCCEditableEffect CCCEditableEffect = CCCEditableEffect.Manager.GetById(m_EnvironmentData.EffectId);
                if (CCCEditableEffect == null)
                {
                    CDralaviaDebug.LogError("CCCEnvironmentDestr: GetByid Effect Error", CDralaviaLogType.Env);
                }
                else
                {
                    m_EffectData = CCCEditableEffect.Base;
                    explosionEffect = m_EffectData.GameObjectName;
                }
            }
            catch (System.Exception e)
            {
                CDralaviaDebug.LogError("CatchError: " + e.Message);
            }
        }

        // _validPosition chooses the supplied point over the object's current position.
        if(_validPosition)
        {
            CGameManager.InitExplosion(explosionEffect, transform, _position, "sfx_explosion_leveldamage_final");
        }
        else
        {
            CGameManager.InitExplosion(explosionEffect, transform, transform.position, "sfx_explosion_leveldamage_final");
            
        }

        DeactivateGameObject();
    }

    public override void DeactivateGameObject()
    {
        gameObject.SetActiveRecursively(false);
    }

    public override Vector2 UpdatePosition(float _elapsedTime)
    {
        return base.UpdatePosition(_elapsedTime);
    }

    /// <summary>
    /// After base flight setup, contact with the remembered floor is replayed through
    /// InternTriggerEnterEvent. That sends a floor collision request if the object is activated by
    /// then.
    /// </summary>
    public override void SetFlightData(float _angle, float _power, bool _flipped)
    {
        base.SetFlightData(_angle, _power, _flipped);

        if (m_collidedEnvironmentObject != null)
        {
            InternTriggerEnterEvent(m_collidedEnvironmentObject, transform.position);
        }
    }
}
