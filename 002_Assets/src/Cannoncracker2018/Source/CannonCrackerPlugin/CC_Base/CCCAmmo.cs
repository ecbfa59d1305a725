using System;
using System.Collections.Generic;
using UnityEngine;
#if UNITY_4_5
#else
#endif

public class CCCAmmo : CCCMovableObject
{
    #region variables

    public bool m_bLeaveWeapon;

    // Ammo Categories
    private bool m_bBoosted = false;

    // Catapult
    protected int m_iWeaponIdx;

    protected PlayerType m_PlayerType;
    protected CCCBaseAmmoStage m_AmmoStage = null;
    protected bool m_bActive = false;
    protected bool m_bRiseGlider = false;
    protected bool m_bAttackGlider = false;
    protected CCCWooka m_wookaAnimations;

    protected CCCBaseAmmo m_AmmoData = new CCCBaseAmmo();
    protected CCCBaseEffect m_EffectData = new CCCBaseEffect();
    protected float m_fLeaveDistance = 40;
    protected float m_fDamageFactor = 1f;
    private bool m_activateSpezialFunction = false;
    private string m_sEffectSound;

    // cancel & restart functions
    protected List<int> m_ignoreIds = new List<int>();
    private bool m_bGeneratedAmmoObject;

    // controller
    private CCCController m_Controller;

    private float ballisticPathTimer;
    private bool bLogWarning;

    #endregion variables

    #region properties
    public CCCBaseAmmo AmmoData
    {
        get { return m_AmmoData; }
        set 
        { 
            m_AmmoData = value;
            InitAmmoStage();
        }
    }

    public bool Boosted { get { return m_bBoosted; } set { m_bBoosted = value; } }
    public float DamageFactor { get { return m_fDamageFactor; } set { m_fDamageFactor = value; } }
    public CCCBaseEffect EffectData { get { return m_EffectData; } set { m_EffectData = value; } }
    // value of 12 is enought but to guarantee that an ammo removes the next bullet under the heel of troll we take (12 * 3)
    public float LeaveDistance { get { return m_fLeaveDistance; } set { m_fLeaveDistance = value * 3; } }
    public int WeaponIdx { get { return m_iWeaponIdx; } set { m_iWeaponIdx = value; } }

    public PlayerType PlayerType { get { return m_PlayerType; } set { m_PlayerType = value; } }
    public bool ActiveAmmo { get { return m_bActive; } set { m_bActive = value; } }
    public CCCBaseAmmoStage AmmoStage
    {
        get
        {
            if (m_AmmoStage == null)
            {
                InitAmmoStage();
            }

            return m_AmmoStage; 
        }
    }

    public bool GeneratedAmmoObject { get { return m_bGeneratedAmmoObject; } }

    #endregion

    public CCCController Controller { get { return m_Controller; } }


    #region unity methods

    protected override void Awake()
    {
        base.Awake();

        CCharacterAnimationSetup animationSetup = GetComponentInChildren<CCharacterAnimationSetup>();
        if (animationSetup != null)
        {
            this.m_wookaAnimations = animationSetup.gameObject.AddComponent<CCCWooka>();
            this.m_wookaAnimations.CreateRigidbody = false;
        }
    }
    #endregion unity methods

    #region ammo functions

    public override void SetFlightData(float _angle, float _power, bool _flipped)
    {
        base.SetFlightData(_angle, _power, _flipped);
        if (Visible && this.m_wookaAnimations != null)
        {
            if (this.m_AmmoData != null && this.m_AmmoData.AmmoCategory == AmmoCategory.Glider)
            {
                // glider fliegt auf
                this.m_bRiseGlider = true;
                if (!this.m_wookaAnimations.IsCurrentState("gliderRise"))
                {
                    this.m_wookaAnimations.StartWookaAnimation("gliderRise", true);
                }
            }
        }
    }
    #endregion ammo functions

    #region protected

    // only works if m_iWeaponIdx >= 0
    protected void InitAmmoStage()
    {
        if (AmmoData != null)
        {
            if (m_iWeaponIdx >= 0 && CGameManager.MatchManager != null)
            {
                m_Controller = CGameManager.MatchManager.GetController(m_PlayerType);

                if (m_Controller != null && m_Controller.Weapons != null && m_iWeaponIdx < m_Controller.Weapons.Length)
                {
                    int StageOff = m_Controller.Weapons[m_iWeaponIdx].ComponentFull.StageOff;

                    
                    foreach (CCCBaseAmmoStage InfoStage in AmmoData.AmmoStages)
                    {
                        if (InfoStage.Stage == StageOff)
                        {
                            m_AmmoStage = InfoStage.DeepClone();
                        }
                    }   
                }
                else
                {
                    CDralaviaDebug.LogError("InitAmmoStage: Init error", CDralaviaLogType.Gameplay);
                }
            }

            if (m_AmmoStage != null)
            {
                if (m_AmmoStage.Damage == 0)
                {
                    m_AmmoStage.Damage = m_AmmoData.DefaultDamage;
                }

                if (m_AmmoStage.Mass == 0)
                {
                    if (m_AmmoData.DefaultMass != 0)
                    {
                        m_AmmoStage.Mass = m_AmmoData.DefaultMass;
                    }
                    else
                    {
                        m_AmmoStage.Mass = 10;
                    }
                }

                if (m_AmmoStage.SpeedFactor == 0)
                {
                    if (m_AmmoData.DefaultSpeedFactor != 0)
                    {
                        m_AmmoStage.SpeedFactor = m_AmmoData.DefaultSpeedFactor;
                    }
                    else
                    {
                        m_AmmoStage.SpeedFactor = 1.0f;
                        CDralaviaDebug.LogWarning("Ammo default speed factor 1.0f " + gameObject.name, CDralaviaLogType.Gameplay);
                    }
                }
               
            }
        }

        if (m_AmmoStage == null)
        {
            if (m_iWeaponIdx >= 0)
            {
                CDralaviaDebug.LogWarning("Default Ammo Values", CDralaviaLogType.Gameplay);
            }


            m_AmmoStage = new CCCBaseAmmoStage();

            if (m_AmmoData == null)
            {
                m_AmmoStage.Stage = 0;
                m_AmmoStage.Damage = 50;
                m_AmmoStage.Mass = 10;
                m_AmmoStage.SpeedFactor = 1f;

                CDralaviaDebug.LogWarning("None Ammo Values", CDralaviaLogType.Gameplay);
            }
            else
            {
                m_AmmoStage.Damage = m_AmmoData.DefaultDamage;

                if (m_AmmoData.DefaultMass != 0)
                {
                    m_AmmoStage.Mass = m_AmmoData.DefaultMass;
                }
                else
                {
                    m_AmmoStage.Mass = 10;
                }

                if (m_AmmoData.DefaultSpeedFactor != 0)
                {
                    m_AmmoStage.SpeedFactor = (float)m_AmmoData.DefaultSpeedFactor;
                }
                else
                {
                    m_AmmoStage.SpeedFactor = 1f;
                }
            }
        }

        m_sEffectSound = "sfx_wp_hit_brand";
        if (m_AmmoData != null)
        {
            if (m_AmmoData.AmmoCategory == AmmoCategory.Bullet)
            {
                m_sEffectSound = "sfx_wp_hit_explosive";
            }
            else if (m_AmmoData.AmmoCategory == AmmoCategory.Shell)
            {
                m_sEffectSound = "sfx_wp_hit_explosive";
            }
            else if (m_AmmoData.AmmoCategory == AmmoCategory.Fireball)
            {
                m_sEffectSound = "sfx_wp_hit_brand";
            }
            else if (m_AmmoData.AmmoCategory == AmmoCategory.Plasma)
            {
                m_sEffectSound = "sfx_wp_hit_plasma";
            }
        }
    }

    protected override void InternTriggerEnterEvent(GameObject otherGameobject, Vector3 _CollisionPoint)
    {
        if (m_bActive && !m_bTriggerEvent)
        {
            // other collide?
            CCCMatchComponent otherMatchComponent = otherGameobject.GetComponent<CCCMatchComponent>();
            Vector3 vecpos = _CollisionPoint;
            if (otherMatchComponent != null)
            {
                m_bLeaveWeapon = true;
                if (m_bLeaveWeapon && IsOtherComponentCollision(otherMatchComponent))
                {
                    ChangeTrigger(true);

                    if (m_Controller != null)
                    {
                        m_Controller.LogAmmoShot(m_iWeaponIdx, true);
                    }
                    CGameManager.MatchManager.HostRequestCollision(otherMatchComponent.Controller.Player, otherMatchComponent, m_iMovableObjectIdx, vecpos, GetCurrentDamageValue(), m_AmmoData.AmmoCategory);
                }
            }
            else
            {
                ChangeTrigger(true);

                // other environment?
                CCCEnvironment otherEnvironment = otherGameobject.GetComponent<CCCEnvironment>();

                if (otherEnvironment != null)
                {
                    if (AmmoData.AmmoCategory == AmmoCategory.Glider && otherEnvironment.GetType() == typeof(CCCEnvironmentCeiling))
                    {
                        ChangeTrigger(false);
                    }
                    else
                    {
                        CGameManager.MatchManager.HostRequestCollisionEnvironment(m_iMovableObjectIdx, vecpos);

                        if (m_Controller != null)
                        {
                            m_Controller.LogAmmoShot(m_iWeaponIdx, false);
                        }
                    }
                }
                else // Interactive Environment?
                {
                    CCCEnvironmentInteractive otherInteractive = otherGameobject.GetComponent<CCCEnvironmentInteractive>();

                    if (otherInteractive != null && otherInteractive.InteractiveType != EnvironmentInteractiveType.ObjectFallsDown)
                    {
                        otherInteractive.ExternCallTriggerEnterEvent(gameObject, transform.position);

                        if (!CCCEnvironmentInteractive.IsAmmoDestroyed(otherInteractive.InteractiveType))
                        {
                            ChangeTrigger(false);
                        }
                    }
                    else
                    {
                        // Destructible Collide? 
                        CCCEnvironmentDestructible destructible = otherGameobject.GetComponent<CCCEnvironmentDestructible>();

                        if (destructible != null)
                        {
                            CGameManager.MatchManager.HostRequestCollisionEnvironment(m_iMovableObjectIdx, vecpos, true, m_PlayerType, destructible, GetCurrentDamageValue(), m_vDirection);
                        }
                        else
                        {
                            // ammo collide?
                            CCCAmmo otherAmmo = otherGameobject.GetComponent<CCCAmmo>();

                            if (otherAmmo != null)
                            {
                                if (m_ignoreIds != null && m_ignoreIds.Contains(otherAmmo.MovableObjectIdx))
                                {
                                    ChangeTrigger(false);
                                }
                                else if (otherAmmo.gameObject == gameObject)
                                {
                                    ChangeTrigger(false);
                                }
                                else if (!otherAmmo.ActiveAmmo)
                                {
                                    if (otherAmmo.PlayerType == m_PlayerType)
                                    {
                                        ChangeTrigger(false);
                                    }
                                    else
                                    {
                                        CCCWeapon component = otherAmmo.transform.parent.GetComponent<CCCWeapon>();

                                        if (component != null)
                                        {
                                            CGameManager.MatchManager.HostRequestCollision(component.Controller.Player, component, m_iMovableObjectIdx, vecpos, GetCurrentDamageValue(), m_AmmoData.AmmoCategory);
                                        }
                                        else
                                        {
                                            ChangeTrigger(false);
                                        }
                                    }
                                }
                                else
                                {
                                    CGameManager.MatchManager.HostRequestCollisionAmmoAmmo(m_iMovableObjectIdx, vecpos, otherAmmo);
                                }
                            }
                            else
                            {
                                // shield collide?
                                CCCShield otherShield = otherGameobject.GetComponent<CCCShield>();

                                if (otherShield != null && otherShield.PlayerType != m_PlayerType)
                                {
                                    CDralaviaDebug.LogError("shield collision");

                                    if ((CCCBuffManager.Instance) != null)
                                    {
                                        vecpos = transform.position;

                                        if (otherShield.ShieldType == ShieldType.SingleProtection)
                                        {
                                            CGameManager.MatchManager.HostRequestCollisionAmmoShield(m_iMovableObjectIdx, vecpos, otherShield.ShieldType, 0);

                                            // audio
                                            if (CAudioManager.Instance != null && m_AmmoData!= null)
                                            {
                                                if (m_AmmoData.AmmoCategory == AmmoCategory.Bullet ||
                                                    m_AmmoData.AmmoCategory == AmmoCategory.Shell)
                                                {
                                                    CAudioManager.Instance.Play("sfx_wp_shield_bullet");
                                                }
                                                else if (m_AmmoData.AmmoCategory == AmmoCategory.Fireball)
                                                {
                                                    CAudioManager.Instance.Play("sfx_wp_shield_fire");
                                                }
                                                else if (m_AmmoData.AmmoCategory == AmmoCategory.Plasma)
                                                {
                                                    CAudioManager.Instance.Play("sfx_wp_shield_plasma");
                                                }
                                            }
                                        }
                                        else
                                        {
                                            float angle = CUnityUtils.GetAngleFromDirection(m_vDirection, m_bFlipped);

                                            CGameManager.MatchManager.HostRequestCollisionAmmoShield(m_iMovableObjectIdx, vecpos, otherShield.ShieldType, angle);
                                        }

                                        CCCBuffManager.Instance.InitSpecialShieldExplosion(vecpos);
                                    }
                                }
                                else
                                {
                                    ChangeTrigger(false);

                                    CCCSupportBox otherSupportbox = otherGameobject.GetComponent<CCCSupportBox>();

                                    if (otherSupportbox != null)
                                    {
                                        otherSupportbox.ExternCallTriggerEnterEvent(this.gameObject, _CollisionPoint);
                                    }
                                    else
                                    {
                                        if (CGameManager.MatchModus != MatchType.SyncOnlineMultiplayer)
                                        {
                                            CCCUfo.CheckUfoCollision(otherGameobject, m_PlayerType, transform);
                                        }
                                    }
                                }
                            }
                        }


                    }
                }
            }
        }
        else
        {
            if (CCCGlobals.bGeneralShowDebugInfos)
            {
                CDralaviaDebug.LogWarning("Already collision detected! " + gameObject.name);
            }
        }
    }

    public void ExternCallTriggerStayEvent(GameObject otherGameobject)
    {
        InternTriggerEnterEvent(otherGameobject, otherGameobject.transform.position);
    }

    private bool CheckForOtherComponent(CCCMatchComponent _component)
    {
        if (_component != null)
        {
            if (_component.GetType() != typeof(CCCWeapon))
            {
                return true;
            }
            else
            {
                if ((_component as CCCWeapon).Controller.Player != m_PlayerType)
                {
                    return true;
                }

                if ((_component as CCCWeapon).WeaponIndex != m_iWeaponIdx)
                {
                    return true;
                }
            }
        }

        return false;
    }

    private bool IsOtherComponentCollision(CCCMatchComponent _component)
    {
        if (_component != null)
        { 
            if (_component.Controller.Player != m_PlayerType)
            {
                return true;
            }
        }

        return false;
    }

    // automatically called by flightpath manager
    public override Vector2 UpdatePosition(float _elapsedTime)
    {
        if (this.Visible && this.m_wookaAnimations != null)
        {
            if (this.m_AmmoData != null && this.m_AmmoData.AmmoCategory == AmmoCategory.Glider)
            {
                // sinkflug!
                if (this.m_vDirection.y < 0 && !this.m_bAttackGlider)
                {
                    this.m_bAttackGlider = true;
                    if (!this.m_wookaAnimations.IsCurrentState("gliderAttack"))
                    {
                        this.m_wookaAnimations.StartWookaAnimation("gliderAttack", true);

                        // sound
                        if (CAudioManager.Instance != null)
                        {
                            CAudioManager.Instance.Play("sfx_wp_glider_crash", PlayType.PlayType_3D);
                        }
                    }
                }
            }
        }

        Vector2 position = base.UpdatePosition(_elapsedTime);

        if (!m_bGeneratedAmmoObject && m_iWeaponIdx >= 0 && CGameManager.MatchManager != null)
        {
            // bullet trail?
            ballisticPathTimer -= CUtils.DeltaTime;

            if (ballisticPathTimer <= 0)
            {
                // server or big smartphone client
                if (CGameManager.MatchManager != null)
                {
                    CCCController controller = CGameManager.MatchManager.GetController(m_PlayerType);
                    if (controller != null && controller.Weapons != null && controller.Weapons.Length > m_iWeaponIdx)
                    {
                        controller.Weapons[m_iWeaponIdx].AddPointToLastBallisticPath(transform.position, m_iMovableObjectIdx);
                    }
                    else
                    {
                        CDralaviaDebug.LogError("controller or weapons null!");
                    }
                }

                ballisticPathTimer = 0.1f;
            }
        }

        return position;
    }

    public override void SetDirection(Vector3 _direction)
    {
        // set rotation from angle
        if (CGameManager.Instance != null)
        {
            if (CGameManager.Instance.LocalPlayerCurrentFaction == Faction.AlphaCrackers
                && m_AmmoData != null
                && m_AmmoData.AmmoCategory == AmmoCategory.Glider)
            {
                transform.up = _direction;
            }
            else
            {
                transform.right = _direction;
            }
        }
        else
        {
            if (!bLogWarning)
            {
                CDralaviaDebug.LogWarning("gamemanager doens't exist. ammo direction error");
                bLogWarning = true;
            }
            transform.right = _direction;
        }
    }

    public override Vector3 GetPosition(float _sec)
    {
        if (m_AmmoStage == null)
        {
            InitAmmoStage();
        }


        if (m_AmmoStage != null)
        {
            Vector2 wind = CCCMatchManager.Wind;
            if (this.GetType() != typeof(CCCAmmo))
            {
                // no wind for special shot
                wind = Vector2.zero;
            }

            Vector2 myReturn = CUnityUtils.GetTrajectoryPosition(m_vecStartPos, m_fStartVelocity, _sec, 9.81f * m_AmmoStage.Mass, m_AmmoStage.SpeedFactor, wind);
            
            return myReturn;
        }
        else
        {
            return base.GetPosition(_sec);
        }
    }

    public override Vector2 GetVelocity(float _sec)
    {
        return CUnityUtils.GetTrajectoryVelocity(m_fStartVelocity, _sec, 9.81f * m_AmmoStage.Mass, m_AmmoStage.SpeedFactor, CCCMatchManager.Wind);
    }

    public void SetAlignmentForce(bool _flipped)
    {
        float lookDirectionFactor = 1;

        Vector3 scale = transform.localScale;
        scale.y *= lookDirectionFactor * (-1);

        transform.localScale = scale;

        if (this.m_AmmoData != null && this.m_AmmoData.AmmoCategory == AmmoCategory.Glider)
        {
            // neutralize flipping of gliders as glider should always look in the same direction
            if (_flipped)
            {
                transform.eulerAngles += new Vector3(0, 0, 25f);
            }
        }

    }

    public override void DestroyObject(bool _validPosition, Vector3 _position, bool _bInitExplosion)
    {
        string sEffectSoundname = m_sEffectSound;

        if (sEffectSoundname == string.Empty && m_AmmoData!= null)
        {
            if (m_AmmoData.AmmoCategory == AmmoCategory.Bullet)
            {
                sEffectSoundname = "sfx_wp_hit_explosive";
            }
            else if (m_AmmoData.AmmoCategory == AmmoCategory.Shell)
            {
                sEffectSoundname = "sfx_wp_hit_explosive";
            }
            else if (m_AmmoData.AmmoCategory == AmmoCategory.Fireball)
            {
                sEffectSoundname = "sfx_wp_hit_brand";
            }
            else if (m_AmmoData.AmmoCategory == AmmoCategory.Plasma)
            {
                sEffectSoundname = "sfx_wp_hit_plasma";
            }
        }

        GameObject followBulletBackflash = null;

        // init explosion for collision. but if there is collision with shield, there must be no explosion
        if (_bInitExplosion)
        {
            string sEffectObjectname = m_EffectData.GameObjectName;

            if (m_activateSpezialFunction && m_AmmoData.AmmoCategory == AmmoCategory.Glider)
            {
                sEffectObjectname = "Explosion_ToonFlare_02";
            }


            if (_validPosition)
            {
                followBulletBackflash = CGameManager.InitExplosion(sEffectObjectname, transform, _position, sEffectSoundname);
            }
            else
            {
                followBulletBackflash = CGameManager.InitExplosion(sEffectObjectname, transform, transform.position, sEffectSoundname);
            }
        }

        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            Transform childTransform = transform.GetChild(i);

            if (childTransform == null)
            {
                CDralaviaDebug.LogError("Ammo child is null");
                continue;
            }

            if (childTransform.tag == "Trail")
            {
                TrailRenderer trail = childTransform.GetComponent<TrailRenderer>();

                if (trail != null)
                {
                    trail.autodestruct = true;
                }
                else
                {
                    // maybe this is a particle system with can trail?
                    ParticleAnimator anim = childTransform.GetComponent<ParticleAnimator>();

                    if (anim != null)
                    {
                        anim.autodestruct = true;

                        ParticleEmitter pe = childTransform.GetComponent<ParticleEmitter>();

                        if (pe)
                        {
                            pe.maxEmission = 0;
                        }
                    }
                }

                childTransform.parent = null;
            }
            else
            {
                TrailRenderer[] childTrails = childTransform.GetComponentsInChildren<TrailRenderer>();

                if (childTrails != null)
                {
                    foreach (TrailRenderer childTrail in childTrails)
                    {
                        childTrail.autodestruct = true;

                        childTrail.transform.parent = null;
                    }
                }

                ParticleSystem[] childParticleSuystems = childTransform.GetComponentsInChildren<ParticleSystem>();

                if (childParticleSuystems != null)
                {
                    foreach (ParticleSystem childParticleSuystem in childParticleSuystems)
                    {
                        childParticleSuystem.enableEmission = false;
                        childParticleSuystem.transform.parent = null;

                        if (childParticleSuystem.maxParticles == 1)
                        {
                            Destroy(childParticleSuystem.gameObject);
                        }
                        else
                        {
                            Destroy(childParticleSuystem.gameObject, 2f);
                        }
                        
                    }
                }
            }
        }
        
        AddFollowBulletExplosionEffect(followBulletBackflash);

        DeactivateGameObject();

        // tutorial
        if (this.PlayerType == CCCMatchManagerBase.Instance.LocalPlayerType)
        {
            CCCTutorialManager.ActivateTrigger("#SHOT_EXPLODED#");
        }
    }

    public override void DeactivateGameObject()
    {
        if (this.m_wookaAnimations != null)
        {
            this.m_wookaAnimations.enabled = false;
        }

        base.DeactivateGameObject();
    }

    public void StartWookaAnimation(string _state)
    {
        if (this.m_wookaAnimations != null)
        {
            this.m_wookaAnimations.StartWookaAnimation(_state, true);
        }
    }

    public void ActivateSpezialFunction(Vector2 _tabPosition, int[] _movableObjIds)
    {
        CDralaviaDebug.Log("ActivateSpezialFunction");

        if (m_activateSpezialFunction == true)
        {
            return;
        }

        if (m_AmmoData == null)
        {
            CDralaviaDebug.LogError("Ammo Data Error", CDralaviaLogType.Gameplay);
            return;
        }


        // Bullet have no spezial function
        if (m_AmmoData.AmmoCategory == AmmoCategory.Bullet)
        {
                return;
        }


        m_activateSpezialFunction = true;

        // Glider 
        if (m_AmmoData.AmmoCategory == AmmoCategory.Glider)
        { 
            m_vecStartPos = _tabPosition;

            m_fTotalElapsedTime = 0;
            m_fStartVelocity = m_vDirection * m_fStartVelocity.magnitude;
            m_AmmoStage.Mass *= 0.1f;
            m_AmmoStage.SpeedFactor *= 2;
            m_AmmoStage.Damage *= 1.5f;

            // audio
            if (CAudioManager.Instance != null)
            {
                CAudioManager.Instance.Play("sfx_wp_glider_special_action", PlayType.PlayType_3D);
            }
        }
        // Shell
        else if (m_AmmoData.AmmoCategory == AmmoCategory.Shell)
        {
            // Shell Logic
            CGameManager.InitExplosion("Catapult_SplitEffect", transform, _tabPosition, "sfx_wp_special_action_catapult");

            if (_movableObjIds == null || _movableObjIds.Length < 3)
            {
                CDralaviaDebug.LogError("Movable Obj Ids Error", CDralaviaLogType.Gameplay);
                return;
            }
            int count = 3;

            int[] movableObjectIds = new int[count];
            for (int k = 0; k < count; k++)
            {
                movableObjectIds[k] = _movableObjIds[k];
            }

            transform.localScale *= 0.7f;

            for (int i = 0; i < count; i++)
            {
                GameObject newBullet = (GameObject)Instantiate(this.gameObject, _tabPosition, transform.rotation);
                newBullet.name = newBullet.name + i;

                if (newBullet == null)
                {
                    CDralaviaDebug.Log("CCCWeapon: Instantiate Ammo Error", CDralaviaLogType.Gameplay);
                    return;
                }

                CCCAmmo newAmmo = newBullet.GetComponent < CCCAmmo>();
                newAmmo.PlayerType = this.PlayerType;
                newAmmo.WeaponIdx = WeaponIdx;
                newAmmo.ActiveAmmo = true;
                newAmmo.Flipped = Flipped;

                float splitDamageFactor = 0.5f;
                if (CCCBaseConfiguration.Instance != null)
                {
                    splitDamageFactor = CCCBaseConfiguration.Instance.AmmoCatapultSplitDamageFactor;
                }
                newAmmo.DamageFactor = DamageFactor * splitDamageFactor;

                newAmmo.m_bGeneratedAmmoObject = true;

                newAmmo.ResetManualTriggerEvent();

                CCCEditableAmmo editableAmmo;
                CCCEditableEffect editableEffect;
                try
                {
                    editableAmmo = CCCEditableAmmo.Manager.GetById(AmmoData.Id);
                    if (editableAmmo == null)
                    {
                        CDralaviaDebug.LogError("CCCWeapon: GetById Ammo Error", CDralaviaLogType.Gameplay);
                    }
                    newAmmo.AmmoData = editableAmmo.Base;

                    editableEffect = CCCEditableEffect.Manager.GetById(EffectData.Id);
                    if (editableEffect == null)
                    {
                        CDralaviaDebug.LogError("CCCWeapon: GetByid Effect Error", CDralaviaLogType.Gameplay);
                    }
                    newAmmo.EffectData = editableEffect.Base;
                }
                catch (System.Exception)
                {
                }


                float tabAngle = 12;
                float angle = CUnityUtils.GetAngleFromDirection(m_vDirection, m_bFlipped, true);


                newAmmo.SetFlightData(angle - tabAngle + i * tabAngle, m_fStartVelocity.magnitude, Flipped);

                newAmmo.AddIgnoreIds(movableObjectIds);

                CGameManager.MatchManager.AddMovableObject(newAmmo, movableObjectIds[i]);

                if (i == 1 && CGameManager.MatchManager.GetController(m_PlayerType) != null && CCCMatchManager.Instance.GetController(m_PlayerType).GetType() == typeof(CCCWeaponController))
                {
                    (CGameManager.MatchManager.GetController(m_PlayerType) as CCCWeaponController).LastBullet = newAmmo;
                }
            }

            ChangeTrigger(true);

            CGameManager.MatchManager.DeleteMovableObject(this.m_iMovableObjectIdx, transform.position, false);
        }
        // AmmoCategory Flameballs or Fireballs
        else if (m_AmmoData.AmmoCategory == AmmoCategory.Flameball
            || m_AmmoData.AmmoCategory == AmmoCategory.Fireball)
        {
            GameObject followBulletBackflash2 = CGameManager.InitExplosion("Explosion_FlamethrowerTapSpecial", transform, _tabPosition, m_sEffectSound);
            AddFollowBulletExplosionEffect(followBulletBackflash2);

            bool bExplosionCreated = false;
            // check if component is nearby
            if (CGameManager.MatchManager != null)
            {
                if (CCCBuffManager.Instance == null || !(CCCBuffManager.Instance.IsActiveSpecialShieldBuff(
                        m_PlayerType == PlayerType.One ? PlayerType.Two : PlayerType.One,
                        ShieldType.GlobalDefense)))
                {
                    CCCController controller = CGameManager.MatchManager.GetController(m_PlayerType == PlayerType.One ? PlayerType.Two : PlayerType.One);

                    if (controller != null)
                    {
                        PlayerType targetPlayer = m_PlayerType == PlayerType.One ? PlayerType.Two : PlayerType.One;
                        int targetDamage = GetCurrentDamageValue();

                        if (CCCBaseConfiguration.Instance != null)
                            targetDamage = (int)((float)targetDamage * CCCBaseConfiguration.Instance.AmmoFireSpecialDamageFactor);

                        List<CCCMatchComponent> foundComponents = new List<CCCMatchComponent>();

                        foreach (CCCMatchComponent component in controller.Components)
                        {
                            // check alive
                            // check distance
                            // check not troll because troll has own special ammo
                            if (
                                component.ComponentStatus == ComponentStatus.ReadyToShoot
                                && Vector2.Distance(_tabPosition, component.transform.position) < 40
                                && component.ComponentFull.Category != ComponentCategory.Characters
                                && IsOtherComponentCollision(component)
                                )
                            {
                                foundComponents.Add(component);
                                targetPlayer = component.Controller.Player;
                            }
                        }

                        if (foundComponents.Count > 0)
                        {

                            CCCMatchComponent[] targetComponents = new CCCMatchComponent[foundComponents.Count];
                            int[] damages = new int[targetComponents.Length];
                            Vector2[] collisionPoints = new Vector2[targetComponents.Length];
                            for (int i = 0; i < targetComponents.Length; i++)
                            {
                                targetComponents[i] = foundComponents[i];
                                damages[i] = targetDamage;
                                collisionPoints[i] = foundComponents[i].transform.position;
                            }
                            CGameManager.MatchManager.HostRequestCollision(targetPlayer, targetComponents, m_iMovableObjectIdx, transform.position, collisionPoints, damages, m_AmmoData.AmmoCategory);

                            bExplosionCreated = true;
                        }


                        // check ammos or environmentDestructibles nearby
                        List<CCCMovableObject> foundAmmos = new List<CCCMovableObject>();

                        // check for found ammos
                        foreach (CCCMovableObject obj in CGameManager.MatchManager.MovableObjects.Values)
                        {
                            // check distance less than 40px
                            if (Vector2.Distance(_tabPosition, obj.transform.position) < 40)
                            {
                                foundAmmos.Add(obj);
                            }
                        }

                        // process logic for found ammos
                        if (foundAmmos.Count > 0)
                        {
                            foreach (CCCMovableObject obj in foundAmmos.ToArray())
                            {
                                // if it is a cannonball delete it
                                if (obj.GetType() == typeof(CCCAmmo))
                                {
                                    CGameManager.MatchManager.HostRequestCollisionAmmoAmmo(MovableObjectIdx, obj.transform.position, (CCCAmmo)obj);
                                }
                                // if it is a destructible environment damage it
                                else if (obj.GetType() == typeof(CCCEnvironmentDestructible))
                                {
                                    CGameManager.MatchManager.HostRequestCollisionEnvironment(MovableObjectIdx, obj.transform.position, true, m_PlayerType, (CCCEnvironmentDestructible)obj, targetDamage, Direction);
                                }
                            }

                            bExplosionCreated = true;
                        }

                        // check environmentDestructibles nearby
                        List<CCCEnvironmentDestructible> foundDestructibles = new List<CCCEnvironmentDestructible>();

                        foreach (CCCEnvironmentDestructible component in CGameManager.MatchManager.EnvironmentObjects.Values)
                        {
                            // check distance less than 40px
                            if (Vector2.Distance(_tabPosition, component.transform.position) < 40)
                            {
                                foundDestructibles.Add(component);
                            }
                        }

                        // process logic for found destructibles
                        if (foundDestructibles.Count > 0)
                        {
                            foreach (CCCEnvironmentDestructible component in foundDestructibles.ToArray())
                            {
                                CGameManager.MatchManager.HostRequestCollisionEnvironment(MovableObjectIdx, component.transform.position, true, m_PlayerType, component, targetDamage, Direction);
                            }

                            bExplosionCreated = true;
                        }


                        if (bExplosionCreated)
                        {
                            // audio
                            if (CAudioManager.Instance != null)
                            {
                                CAudioManager.Instance.Play("sfx_wp_hit_brand_special_action", PlayType.PlayType_3D);
                            }
                        }
                    }
                }
            }

            ChangeTrigger(true);
            CGameManager.MatchManager.DeleteMovableObject(this.m_iMovableObjectIdx, transform.position, false);
        }
        // AmmoCategory: Plasmaball
        else if (m_AmmoData.AmmoCategory == AmmoCategory.Plasma)
        { 
            GameObject followBulletBackflash3 = CGameManager.InitExplosion("Explosion_PlasmaTapSpecial", transform, _tabPosition, "sfx_wp_special_action_plasma");
            AddFollowBulletExplosionEffect(followBulletBackflash3);

            bool bCollision = false;

            // check if shield exists
            if (CCCBuffManager.Instance == null || CCCBuffManager.Instance != null && !(CCCBuffManager.Instance.IsActiveSpecialShieldBuff(m_PlayerType == PlayerType.One ? PlayerType.Two : PlayerType.One, ShieldType.GlobalDefense)))
            {
                Ray ray = new Ray(_tabPosition, Vector3.down);
                RaycastHit hit;

                if (Physics.Raycast(ray, out hit, 1000))
                {
                    if (hit.collider.attachedRigidbody != null && hit.collider.attachedRigidbody.gameObject != this.gameObject)
                    {
                        InternTriggerEnterEvent(hit.collider.attachedRigidbody.gameObject, hit.point);
                        bCollision = true;
                    }
                }
            }
            ChangeTrigger(true);
            CGameManager.MatchManager.DeleteMovableObject(this.m_iMovableObjectIdx, transform.position, false);
        }
    }

    protected void AddIgnoreIds(int[] _ignoreIds)
    {
        if (m_ignoreIds != null)
        {
            for (int i = 0; i < _ignoreIds.Length; i++)
            {
                AddIgnoreId(_ignoreIds[i]);
            }
        }
    }

    protected void AddIgnoreId(int _ignoreId)
    {
        if (m_ignoreIds != null && !m_ignoreIds.Contains(_ignoreId))
        {
            m_ignoreIds.Add(_ignoreId);
        }
    }

    void AddFollowBulletExplosionEffect(GameObject explosionEffect)
    {
        if (explosionEffect != null && CGameManager.MatchManager != null && this.m_PlayerType == CGameManager.MatchManager.LocalPlayerType)
        {
            CGameManager.MatchManager.AddFollowBulletExplosionEffect(explosionEffect);
        }
    }

    public void Rebound(float _angleBefore, Vector2 _startPos )
    {
        this.StartPos = _startPos;
        this.m_fTotalElapsedTime = 0f;


        m_fStartAngle = _angleBefore;
        m_fStartVelocity = CUnityUtils.GetDirectionFromAngle(_angleBefore, !m_bFlipped) * m_fStartVelocity.magnitude;
        SetAlignmentForce(!m_bFlipped);
        Flipped = !m_bFlipped;
        this.m_Controller.SetAllWeaponLocked(WeaponStatus.Unlocked);
        this.m_Controller.ResetCurrentAmmo(this.m_iWeaponIdx);
        PlayerType = PlayerType == PlayerType.One ? PlayerType.Two : PlayerType.One;

        ChangeTrigger(false);
    }

    protected int GetCurrentDamageValue()
    {
        int myReturn = (int)((float)this.m_AmmoStage.Damage * this.m_fDamageFactor);

        if (CCCGlobals.bGeneralShowDebugInfos)
        {
            CDralaviaDebug.Log("Damage: " + myReturn);
        }

        // check if there is a player with a damage bonus alive
        if (CCCBuffManager.Instance != null)
        {
            // because multiple buffs can stack up and because the checkFood factor are multiplied - I imply here a fixed DEF and ATT Buff factor for BOTH players
            myReturn = (int)((float)myReturn * CCCBuffManager.Instance.GetFightBoostMultiplicator(CCCMatchManager.Instance.GetPlayerTypeOfOpponent(m_PlayerType), BoostBuffType.Defense) * CCCBuffManager.Instance.GetFightBoostMultiplicator(m_PlayerType, BoostBuffType.Offense));

            if (CCCGlobals.bGeneralShowDebugInfos)
            {
                CDralaviaDebug.Log("Damage + Buffs: " + myReturn);
            }
        }

        return myReturn;
    }
    #endregion
}
