using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;



#region PRG Usings

#endregion

/// <summary>
/// Fortress weapon. It keeps angle, power, reload state and the ammo waiting to be fired, and
/// spawns that ammo when shooting.
/// </summary>
public class CCCWeapon : CCCMatchComponent
{
    private float m_ChangePowerSpeed = 0;

    #region powerConstants
    /// <summary>
    /// Defaults only; InitPowerValues replaces additionalPower and variablePower once ammo data
    /// exists. m_fPower holds only the variable part, and additionalPower is added on top of it
    /// when firing.
    /// </summary>
    private float additionalPower = 60.0f;
    private float variablePower = 40.0f;
    private float powerAIMultiplicator = 1f;
    private float remoteStaticAngle = 60.0f;
    #endregion

    /// <summary>The index of this weapon in the weapon object list.</summary>
    private int m_WeaponIndex;
    /// <summary>Locks the weapon if there are other moving objects</summary>
    private bool m_bWeaponRequestLock;
    /// <summary>Current status of the weapon</summary>
    private WeaponStatus m_WeaponStatus;

    /// <summary>flips the orientation of the weapon</summary>
    public override bool Flipped
    {
        get
        {
            return base.Flipped;
        }
        set
        {
            base.Flipped = value;
        }
    }

    /// <summary>object containing the full component with all data</summary>
    public override CCCFullComponent ComponentFull
    {
        get { return m_ComponentFull; }
        set
        {
            m_ComponentFull = value;
            // Order matters: InitPowerValues reads the standard ammo data that InitAmmoStage sets
            // up.
            InitAmmoStage();
            InitPowerValues();
        }
    }

    /// <summary>The index of this weapon in the weapon object list.</summary>
    public int WeaponIndex
    {
        get { return m_WeaponIndex; }
        set { m_WeaponIndex = value; }
    }

    /// <summary>Locks the weapon if there are other moving objects</summary>
    public bool WeaponRequestLock
    {
        get { return m_bWeaponRequestLock; }
        set { m_bWeaponRequestLock = value; }
    }

    /// <summary>Current status of the weapon (active or reloading). Cannot be set from outside.</summary>
    public WeaponStatus WeaponStatus
    {
        get { return m_WeaponStatus; }
        set { }
    }

    /// <summary>Gameobject of the standard ammo of the weapon</summary>
    public GameObject AmmoStandardObject
    {
        get { return m_AmmoStandardObject; }
        set { m_AmmoStandardObject = value; }
    }

    /// <summary>Gameobject of the boosted ammo of the weapon</summary>
    public GameObject AmmoBoostedObject
    {
        get { return m_AmmoBoostedObject; }
        set { m_AmmoBoostedObject = value; }
    }

    /// <summary>standard ammo data of the weapon</summary>
    public CCCBaseAmmo AmmoStandardData
    {
        get { return m_AmmoStandardData; }
    }

    /// <summary>boosted ammo data of the weapon</summary>
    public CCCBaseAmmo AmmoBoostedData
    {
        get { return m_AmmoBoostedData; }
    }

    #region ReloadVariables

    /// <summary>Timer of the currently weapon reload time.</summary>
    private float m_fReloadTimer = 0;
    /// <summary>The default reload time in seconds before the weapon can be loaded.</summary>
    private float m_fReloadTimerDefaultCurrent = 0;
    /// <summary>Maximum of the current reload time. Is used for the gui element.</summary>
    private float m_fReloadTimerTmpMax = 0;
    /// <summary>true === reload if button pressed, not always normal reload</summary>
    private bool m_bManualReload = false;

    /// <summary>Factor applied to the reload time (between 0 and 1).</summary>
    private float m_fReloadTimeFactor = 1f;
    /// <summary>If reload speed is affected from a buff/debuff this is set to true.</summary>
    private bool m_bModifiedReloadTimeFactor = false;
    /// <summary>time until reload speed is reset.</summary>
    private float m_fReloadTimeFactorTimer = 0;

    private int m_iAmmoBoostedCount = 0;
    protected bool m_bAmmoBoosted = false;
    #endregion

    #region AmmoVariables
    /// <summary>
    /// Gameobject standard ammo of the weapon
    /// </summary>
    protected GameObject m_AmmoStandardObject;
    /// <summary>
    /// Gameobject boosted ammo of the weapon
    /// </summary>
    protected GameObject m_AmmoBoostedObject;
    /// <summary>
    /// standard ammo data of the weapon
    /// </summary>
    protected CCCBaseAmmo m_AmmoStandardData;
    /// <summary>
    /// boosted ammo data of the weapon
    /// </summary>
    protected CCCBaseAmmo m_AmmoBoostedData;

    /// <summary>
    /// data of current standard ammo stage
    /// </summary>
    protected CCCBaseAmmoStage m_AmmoStandardStage;
    /// <summary>
    /// data of current boosted ammo stage
    /// </summary>
    protected CCCBaseAmmoStage m_AmmoBoostedStage;
    #endregion

    /// <summary>current angle of the cannon</summary>
    private float m_fAngle;
    /// <summary>
    /// Duration in seconds of a smooth angle move started by SetAngleSmooth.
    /// </summary>
    private const float m_fSmoothTime = 0.5f;
    /// <summary>
    /// A value of -1 means no smooth move is running, so target angles must be 0 or more to be
    /// followed.
    /// </summary>
    private float m_fSmoothGoToAngle = -1;
    private float m_fSmoothGoToStart = -1;


    /// <summary>current power of the cannon</summary>
    private float m_fPower = 30;

    /// <summary>
    /// x y direction vector (normalized length 1) for the flying direction of the ammo
    /// </summary>
    private Vector2 m_vecDirection;

    /// <summary>the last angle before it is changed to the new one. If the angle is to be moved from one value to another the "goto" value is set and the last angle is saved. Update() lerps towards this angle over time</summary>
    private float m_fLastAngle = -1;

    /// <summary>array of points of the ammo flight path</summary>
    private Vector3[] m_lastBallisticPathPoints;
    /// <summary>index of ammo which last ballistic path is </summary>
    private int m_lastBallisticPathAmmoIdx = -1;
    /// <summary>list to add runtime found points of ballistic path</summary>
    private List<Vector3> m_lastBallisticPathPointsList;

    /// <summary>
    /// Sprite of the weapon. The sprite is only rotated(angle) but not hidden.
    /// </summary>
    public GameObject GunSprite;

    /// <summary>
    /// Gameobject of muzzleflash.
    /// </summary>
    public GameObject GunEffect;

    /// <summary>
    /// The object from which the ammo spawns.
    /// </summary>
    public GameObject AmmoSpawnPoint;

    /// <summary>Animation played when the weapon is shot.</summary>
    private Animation m_ShotAnimation;

    /// <summary>the particlesystem from muzzle flash</summary>
    private ParticleSystem[] m_GunEffects;

    /// <summary>reference to wooka animation script of the weapon</summary>
    private CCCWooka m_wookaWeaponAnimations = null;

    /// <summary>reference to animation of shine effect when reload finished</summary>
    public Animation ReloadShineAnimation;

    /// <summary>gameobject of the selection symbol under the weapon marking the current selection. not yet animated.</summary>
    public GameObject SelectionShine;

    /// <summary>Animation of selection shine effect</summary>
    public Animation SelectionAnimation;

    /// <summary>Gameobject of the selection arrow above the weapon</summary>
    public GameObject SelectionArrow;

    /// <summary>is reloadbar shown?</summary>
    private bool m_bActiveReloadbar = false;

    /// <summary>
    /// Gameobject for the reloadbar (no longer shown, just the effect shine).
    /// </summary>
    private GameObject m_ReloadObject;
    /// <summary>
    /// Scale of reloadbar
    /// </summary>
    private Vector3 m_vReloadbarSpriteScale = Vector3.zero;

    /// <summary>
    /// Material of the reloadbar. The material is not a effect with special shader and parameters, but a material to fill the reload circle.
    /// </summary>
    private Material m_ReloadMaterial;

    /// <summary>
    /// Object of the current ammo
    /// </summary>
    private CCCAmmo m_currentAmmo;

    /// <summary>
    /// a gameobject of the weapon barrel bang etc
    /// </summary>
    private GameObject m_BuffLightningObject;


    /// <summary>
    /// Non-tesla weapons spawn a random wooka for their ammo category and place it beside the
    /// weapon base; tesla weapons use the wooka already found in their children.
    /// </summary>
    protected override void InitWooka()
    {
        if (m_Controller != null && m_AmmoStandardData != null)
        {
            if (m_AmmoStandardData.AmmoCategory != AmmoCategory.Tesla)
            {
                string wookaName = m_Controller.GetRandomWookaWeaponName(m_AmmoStandardData.AmmoCategory);

                if ((m_ComponentFull != null) && (wookaName != String.Empty))
                {
                    CGameManager.GetGameObjectInstance(wookaName, Faction.PlayerOne, out m_Wooka);

                    if (m_Wooka != null && m_Wooka.GetComponent<CCharacterAnimationSetup>() != null)
                    {
                        // attach CCCWooka animation script
                        m_wookaWeaponAnimations = m_Wooka.AddComponent<CCCWooka>();
                        if (m_wookaWeaponAnimations != null)
                        {
                            m_wookaWeaponAnimations.Faction = m_ComponentFull.Faction;
                            // Player01's wooka faces the other way and sits 5 units to the left
                            // instead of to the right.
                            if (m_Controller.Player == PlayerType.Player01)
                                m_wookaWeaponAnimations.Flipped = true;
                        }

                        m_Wooka.transform.parent = this.transform;

                        Vector3 wookaPosOffset = Vector3.zero;

                        if (CCCFortressManager.Instance != null)
                        {
                            wookaPosOffset = CCCFortressManager.Instance.GetComponentBaseAnchorPointOffset(this, 100f);
                        }
                        wookaPosOffset.y += 6f;
                        if (m_Controller.Player == PlayerType.Player01)
                            wookaPosOffset.x -= 5f;
                        else
                            wookaPosOffset.x += 5f;
                        wookaPosOffset.z = -0.2f;// bring wooka a bit to front of base as it is not in a stage anymore
                        m_Wooka.transform.localPosition = wookaPosOffset;
                    }
                }
            }
            else
            {
                // for tesla weapons use wooka already located on weapon
                if (WookaCharacterObject == null)
                {
                    // Searched once and then kept in WookaCharacterObject for later calls.
                    CCharacterAnimationSetup animationSetup = this.GetComponentInChildren<CCharacterAnimationSetup>();
                    if (animationSetup != null)
                        WookaCharacterObject = animationSetup.gameObject;
                }

                m_Wooka = WookaCharacterObject;

                if (m_Wooka != null)
                {
                    // attach CCCWooka animation script
                    m_wookaWeaponAnimations = m_Wooka.AddComponent<CCCWooka>();
                    if (m_wookaWeaponAnimations != null)
                    {
                        m_wookaWeaponAnimations.Faction = m_ComponentFull.Faction;
                    }
                }
            }
        }
    }

    protected override void Awake()
    {
        base.Awake();
    }
    /// <summary>
    /// Turns the gun effect into its own instance, captures the direction, power speed and reload
    /// time, and sets up the selection animation.
    /// </summary>
    protected override void Start()
    {

        base.Start();
        InitSpawnPoint();

        if (GunSprite != null)
            m_vecDirection = GunSprite.transform.right;

        if (m_ComponentFull != null)
        {
            m_ChangePowerSpeed = m_ComponentFull.PowerChangeSpeed;
        }

        m_ShotAnimation = gameObject.GetComponent<Animation>();
        if (GunEffect != null && GunEffect.name != String.Empty)
        {
            GameObject newEffect;
            // The effect is created again by name at the same place, and the original is
            // destroyed, so GunEffect then refers to the new instance.
            CGameManager.GetGameObjectInstance(GunEffect.name, Faction.Neutral, out newEffect,
                GunEffect.transform.position, GunEffect.transform.rotation);

            newEffect.transform.parent = GunEffect.transform.parent;
            GameObject.Destroy(GunEffect);
            GunEffect = newEffect;

            if(!Flipped)
                newEffect.transform.eulerAngles = new Vector3(0, 110, 0);
            else
                newEffect.transform.eulerAngles = new Vector3(0, 290, 0);
            
            // The particles are stopped at once so the muzzle flash only plays when a shot is
            // fired.
            m_GunEffects = newEffect.GetComponentsInChildren<ParticleSystem>();
            ActivateGunEffect(false);
        }

        if (m_ComponentFull != null)
        {
            // The reload time starts without any factor; SetReloadTimeFactor changes it later.
            m_fReloadTimerDefaultCurrent = m_ComponentFull.Reloadtime;
        }

        SelectionAnimation = CGameManager.AddSelectionAnimation(this, ref m_ShotAnimation);

    }

    protected float m_fActiveTimer = 0f;

    private bool remoteInit = false;
    protected override void Update()
    {
        base.Update();

        if (m_ComponentStatus == ComponentStatus.Active)
        {
            #region Reload Mechanics

            // Reload timers only count down when match reload time is enabled globally; otherwise
            // a weapon stays in Reload.
            if (CCCGlobals.bMatchReloadTime)
            {
                if (m_WeaponStatus == WeaponStatus.Reload)
                {
                    m_fReloadTimer -= CUtils.DeltaTime;
                    if (m_fReloadTimer <= 0)
                    {
                        SetWeaponStatus(WeaponStatus.Active);
                    }

                    // update reloadbar
                    if (m_ReloadMaterial != null && m_bActiveReloadbar)
                    {
                        // The maximum is raised to the remaining time whenever that is larger, so
                        // the ratio never goes above 1 and the value never drops below -PI.
                        m_fReloadTimerTmpMax = m_fReloadTimerDefaultCurrent;
                        if (m_fReloadTimer > m_fReloadTimerTmpMax)
                            m_fReloadTimerTmpMax = m_fReloadTimer;

                        // Maps reload progress onto the range -PI..PI for the reload material, -PI
                        // at the start of the reload and PI when it is done. Example: 3 s left of
                        // a 4 s reload gives ((1 - 0.75) * 2PI) - PI = -PI/2.
                        m_ReloadMaterial.SetFloat("_TimerValue", ((1.0f - m_fReloadTimer / m_fReloadTimerTmpMax) * 2.0f * Mathf.PI) - Mathf.PI);
                    }
                }
                else if(m_bManualReload)
                {
                    m_fReloadTimer -= CUtils.DeltaTime;
                    if (m_fReloadTimer <= 0)
                    {
                        if(m_ComponentFull.WeaponCategory == WeaponCategory.Cannon)
                            InitCurrentAmmo(false, false);
                        m_bManualReload = false;
                    }
                }

            }

            #endregion

            UpdateVertexEffect();
        }

        #region update reload time factor
        // A duration of 0 or less never resets the factor here. The countdown uses the unaffected
        // delta time, unlike the reload timer itself, and it keeps running while the component is
        // not active.
        if (m_bModifiedReloadTimeFactor && m_fReloadTimeFactorTimer > 0)
        {
            m_fReloadTimeFactorTimer -= CUtils.DeltaTimeUnaffected;
            if (m_fReloadTimeFactorTimer <= 0f)
            {
                SetReloadTimeFactorNormal();
            }
        }
        #endregion
        // Runs only once, for cannons, as soon as a match manager exists. It removes the child
        // whose name contains "GliderAmmo" and then places a waiting ammo on the barrel. If
        // several children match, only the last one found is destroyed.
        if (CGameManager.MatchManager != null && !remoteInit && ComponentFull != null && ComponentFull.WeaponCategory == WeaponCategory.Cannon)
        {
            if (transform.childCount > 0)
            {
                int children = transform.childCount;
                GameObject x = null;

                for (int i = 0; i < children; ++i)
                {
                    GameObject objectToCheck = transform.GetChild(i).gameObject;
                    if (objectToCheck.name.Contains("GliderAmmo"))
                    {
                        x = objectToCheck;
                    }
                }

                if (x != null)
                {
                    GameObject.Destroy(x);
                }
            }

            InitCurrentAmmo(false, false);
            remoteInit = true;
        }

        #region smooth move to angle
        // Runs until SetAngle reaches the target. Each step passes keepSmooth = true so the target
        // and the start angle survive; the final call passes false, which clears them.
        if (m_fSmoothGoToAngle >= 0 && m_fSmoothGoToAngle != m_fAngle)
        {
            if (m_fSmoothGoToStart < 0)
            {
                // The start is set one frame back, so the first frame already moves instead of
                // lerping with factor 0.
                m_fSmoothGoToStart = Time.time - Time.deltaTime;
            }

            // Example: 0.25 s after the start with a smooth time of 0.5 s, the factor is 0.5,
            // halfway between the last and the target angle.
            float lerpFactor = (Time.time - m_fSmoothGoToStart) / m_fSmoothTime;

            if (lerpFactor >= 1)
            {
                SetAngle(m_fSmoothGoToAngle, false);
            }
            else
            {
                // LerpAngle takes the shorter way around 360 degrees.
                SetAngle(Mathf.LerpAngle(m_fLastAngle, m_fSmoothGoToAngle, lerpFactor), true);

                StartWookaAnimation("aim", false);
            }
        }
        #endregion

        #region reinit ammo when in weapon menu and standard status

        // Puts a new waiting cannon ammo in place after ResetCurrentAmmo has cleared the reference
        // while the weapon is ready.
        if(m_currentAmmo == null && this.WeaponStatus == WeaponStatus.Active && ComponentFull != null && ComponentFull.WeaponCategory == WeaponCategory.Cannon)
        {
            InitCurrentAmmo(false, false);
        }

        #endregion
    }

    /// <summary>Updates the Gui-Timer</summary>
    /// <returns>Returns true if the gui should be updated.</returns>
    protected override bool UpdateGuiTimer()
    {
        // True only on the frame in which the timer runs out.
        bool returnBool = false;

        // update the gui
        if (m_bActiveReloadbar || m_fActiveLifebar >= 0)
        {
            if (m_fUpdateGuiTimer > 0)
            {
                m_fUpdateGuiTimer -= CUtils.DeltaTime;
                if (m_fUpdateGuiTimer <= 0)
                {
                    returnBool = true;
                }
            }
        }
        // Also resets a timer that was already at or below 0 when this method started, for example
        // the first time it is called, without reporting an update for that frame.
        if (m_bActiveReloadbar || m_fActiveLifebar >= 0)
        {
            if (m_fUpdateGuiTimer <= 0)
            {
                m_fUpdateGuiTimer = m_fUpdateGuiTimerDefault;
            }
        }

        return returnBool;
    }

    /// <summary>
    /// Get Category of the weapons ammo. The category is defined by position of fortress.
    /// Returns false if category cant be determined
    /// </summary>
    public bool GetAmmoCategory(out AmmoCategory _category)
    {
        // Without a fortress manager it reports Cannon and false.
        if (CCCFortressManager.Instance == null)
        {
            _category = AmmoCategory.Cannon;
            return false;
        }

        return CCCFortressManager.Instance.GetWeaponType(this, out _category);
    }

    /// <summary>
    /// Get the maximum power of the weapon depending on its category and mass.
    /// </summary>
    private void InitPowerValues()
    {
        // Needs the ammo data set by InitAmmoStage; without it the default power constants stay as
        // they are.
        if (m_AmmoStandardData == null)
            return;

        if (m_AmmoStandardData.AmmoCategory != AmmoCategory.Glider)
        {
            // Both branches require a controller and a match manager.
            if (m_Controller.GetType() == typeof(CCCControllerActive))
            {
                additionalPower = CGameManager.MatchManager.GetFortressSettings(m_Controller.Player).m_PowerMin;
                // For the active controller the variable range spans up to 120% of the larger
                // maximum of both fortresses. Example: PowerMin 40 and PowerMax values of 100 and
                // 90 give 1.2 * 100 - 40 = 80.
                variablePower = 1.2f * Math.Max(CGameManager.MatchManager.GetFortressSettings(PlayerType.Player01).m_PowerMax, CGameManager.MatchManager.GetFortressSettings(PlayerType.Player02).m_PowerMax) - additionalPower;
            }
            else
            {
                additionalPower = CGameManager.MatchManager.GetFortressSettings(m_Controller.Player).m_PowerMin;
                variablePower = CGameManager.MatchManager.GetFortressSettings(m_Controller.Player).m_PowerMax - additionalPower;
            }

            // 10 = standard mass
            if (m_AmmoStandardData.DefaultMass < 10)
            {
                // Ammo lighter than the standard mass of 10 gets more base power, at 6 per unit of
                // mass. Example: mass 7 gives additionalPower + 18.
                additionalPower -= (m_AmmoStandardData.DefaultMass - 10) * 6f;
            }
            else if (m_AmmoStandardData.DefaultMass > 10)
            {
                // Heavier ammo loses base power at 2 per unit of mass. Example: mass 14 gives
                // additionalPower - 8. The variable power has already been fixed above, so only
                // the base part depends on mass.
                additionalPower += (10 - m_AmmoStandardData.DefaultMass) * 2f;
            }
        }
        else //Glider
        {
            // Glider ammo ignores the fortress settings and mass and always uses a fixed range.
            additionalPower = 30;
            variablePower = 100;
        }
    }

    /// <summary>
    /// Initialize the data of the prebuilt object ammo standard and boosted
    /// </summary>
    private void InitAmmoStage()
    {
        // check if selfdata is valid
        if (m_ComponentFull == null)
        {
            CDralaviaDebug.LogError("CCCWeapon: FullComponent null", CDralaviaLogType.Match);
            return;
        }

        CCCEditableAmmo editableAmmoStandard = CCCEditableAmmo.Manager.GetById(m_ComponentFull.StandardAmmoId);

        if (editableAmmoStandard == null)
        {
            CDralaviaDebug.LogError("CCCWeapon: GetById Ammo Error", CDralaviaLogType.Match);
        }
        m_AmmoStandardData = editableAmmoStandard.Base.DeepClone();

        CCCEditableAmmo editableAmmoBoosted = CCCEditableAmmo.Manager.GetById(m_ComponentFull.BoostedAmmoId);

        if (editableAmmoBoosted == null)
        {
            CDralaviaDebug.LogError("CCCWeapon: GetById Ammo Error", CDralaviaLogType.Match);
        }
        m_AmmoBoostedData = editableAmmoBoosted.Base.DeepClone();

        // init stage data
        m_AmmoStandardStage = GetAmmoStage(m_AmmoStandardData);
        m_AmmoBoostedStage = GetAmmoStage(m_AmmoBoostedData);

        if (CCCGlobals.bGeneralShowDebugInfos)
        {
            CDralaviaDebug.Log("Init Ammo Stage: ", CDralaviaLogType.Match);
        }
    }

    /// <summary>
    /// Get the stage data associated with the stage ActiveStage
    /// </summary>
    /// <param name="_baseAmmo">base ammo data</param>
    /// <returns></returns>
    private CCCBaseAmmoStage GetAmmoStage(CCCBaseAmmo _baseAmmo)
    {
        CCCBaseAmmoStage returnAmmo = null;

        if (_baseAmmo != null)
        {
            // search stage data
            foreach (CCCBaseAmmoStage currentAmmo in _baseAmmo.AmmoStages)
            {
                // If several stages match StageOff, the last one wins.
                if (currentAmmo.Stage == m_ComponentFull.StageOff)
                {
                    returnAmmo = currentAmmo;
                }
            }

            // check if stage data is valid, otherwise set default values
            if (returnAmmo != null)
            {
                // if no damage set, use default damage
                if (returnAmmo.Damage == 0)
                {
                    // Missing values are filled in on the stage object itself. The damage fallback
                    // can still be 0 if the default damage is 0.
                    returnAmmo.Damage = _baseAmmo.DefaultDamage;
                }

                // if no mass set, use default
                if (returnAmmo.Mass == 0)
                {
                    // The mass falls back to the ammo default, and to 10 if that is 0 as well.
                    if (_baseAmmo.DefaultMass != 0)
                    {
                        returnAmmo.Mass = _baseAmmo.DefaultMass;
                    }
                    else
                    {
                        returnAmmo.Mass = 10f;//! relativly heavy
                    }
                }

                // if no speed factor set, use default or 1
                if (returnAmmo.SpeedFactor == 0)
                {
                    if (_baseAmmo.DefaultSpeedFactor != 0)
                    {
                        returnAmmo.SpeedFactor = _baseAmmo.DefaultSpeedFactor;
                    }
                    else
                    {
                        CDralaviaDebug.LogWarning("Ammo default speed factor 1.0f " + this.gameObject.name, CDralaviaLogType.Match);
                        returnAmmo.SpeedFactor = 1.0f; // no speed change
                    }
                }
            }
        }

        // no ammo data or wasnt well initialized, nevertheless we have to be able to simulate with this
        if (returnAmmo == null)
        {
            // Simulation needs a stage in any case. With no ammo data a fixed stage of damage 50,
            // mass 10 and speed factor 1 is built; otherwise one is built from the ammo defaults
            // with the same fallbacks.
            returnAmmo = new CCCBaseAmmoStage();
            if (_baseAmmo == null)
            {
                returnAmmo.Stage = 0;
                returnAmmo.Damage = 50;
                returnAmmo.Mass = 10f; // relativly heavy
                returnAmmo.SpeedFactor = 1.0f; // no speed change
                CDralaviaDebug.LogWarning("Ammo default speed factor 1.0f " + this.gameObject.name, CDralaviaLogType.Match);
            }
            else
            {
                returnAmmo.Damage = _baseAmmo.DefaultDamage;
                if (_baseAmmo.DefaultMass != 0)
                {
                    returnAmmo.Mass = _baseAmmo.DefaultMass;
                }
                else
                {
                    returnAmmo.Mass = 10f; // relativly heavy
                }
                if (_baseAmmo.DefaultSpeedFactor != 0)
                {
                    returnAmmo.SpeedFactor = _baseAmmo.DefaultSpeedFactor;
                }
                else
                {
                    returnAmmo.SpeedFactor = 1.0f;
                    CDralaviaDebug.LogWarning("Ammo default speed factor 1.0f " + this.gameObject.name, CDralaviaLogType.Match);

                }
            }
        }


        return returnAmmo;
    }

    private void InitSpawnPoint()
    {
        if (AmmoSpawnPoint != null)
            return;

        if (AmmoSpawnPoint == null)
        {
            AmmoSpawnPoint = gameObject;
        }
    }

    private void ActivateGunEffect()
    {
        ActivateGunEffect(true);
    }

    private void ActivateGunEffect(bool _active)
    {
        if (m_GunEffects != null && m_GunEffects.Length > 0)
        {
            foreach (ParticleSystem oneParticle in m_GunEffects)
            {
                if (_active)
                    oneParticle.Play();
                else
                    oneParticle.Stop();
            }
        }
    }

    private void SetWeaponStatus(WeaponStatus _status)
    {
        // Does nothing when the status does not change or the component is off.
        if (_status != m_WeaponStatus && m_ComponentStatus != ComponentStatus.Off)
        {
            if (_status == WeaponStatus.Active)
            {
                m_WeaponStatus = WeaponStatus.Active;
                ActivateReloadbar(false);
                if (m_Controller != null && CGameManager.MatchManager != null)
                    if (CCCGlobals.bMatchShowEnemyReloadObject || m_Controller.Player == CGameManager.MatchManager.LocalPlayerType)
                    {
                        SetVertexColor(Color.white);
                        if (ReloadShineAnimation != null)
                            ReloadShineAnimation.Play();

                        if (SelectionAnimation != null)
                            SelectionAnimation.Play();
                    }

                // Becoming ready puts a new waiting ammo on the cannon, so the next shot can reuse
                // it.
                if (m_ComponentFull.WeaponCategory == WeaponCategory.Cannon)
                {
                    InitCurrentAmmo(false, false);
                }
            }
            else if (_status == WeaponStatus.Reload)
            {
                m_WeaponStatus = WeaponStatus.Reload;
                // The reload visuals are shown for the local player, and for the enemy only when
                // that is enabled globally.
                if (m_Controller != null)
                    if (CCCGlobals.bMatchShowEnemyReloadObject || m_Controller.Player == CGameManager.MatchManager.LocalPlayerType)
                    {
                        SetVertexColor(new Color(1f, 1f, 1f, 0.5f));
                        ActivateReloadbar(true);
                    }
            }

            if (m_Controller.GetType() == typeof(CCCWeaponController) 
                && ((CCCWeaponController)m_Controller).ActiveWeaponScript == this)
            {
                ((CCCWeaponController)m_Controller).UpdateGuiElementActiveWeapon();
            }
        }
    }

    public void ActivateReloadbar(bool _active)
    {
        if (ReloadObject != null)
        {
            ReloadObject.SetActive(_active);
            m_bActiveReloadbar = _active;
        }
    }

    #region Material of ReloadObject and Accessors
    /// <summary>
    /// The gameobject which contains the reload material.
    /// </summary>
    public GameObject ReloadObject
    {
        get { return m_ReloadObject; }
        set
        {
            m_ReloadObject = value;
            // init material
            if (m_ReloadObject != null)
            {
                // The material is taken from the child named "Reloadbar_Load" and reset to 0.
                GameObject reloadbarGameObj = CUnityUtils.FindGameObject(m_ReloadObject, "Reloadbar_Load");
                if (reloadbarGameObj != null)
                {
                    m_ReloadMaterial = reloadbarGameObj.GetComponent<Renderer>().material;
                    if (m_ReloadMaterial)
                    {
                        m_ReloadMaterial.SetFloat("_TimerValue", 0.0f);
                    }
                }
            }
        }
    }
    #endregion

    #region Fire
    /// <summary>
    /// calculate direction and start ammo flying.
    /// </summary>
    /// <returns>returns null if shoot not possible because of reloadtime or active ammo</returns>
    public CCCAmmo Shoot(int _MovableObjectIdx, bool _boosted)
    {
        return Shoot(true, _MovableObjectIdx, _boosted);
    }

    /// <summary>
    /// Fires only when the weapon is ready, the component is active, the controller is not locked
    /// and a standard ammo object is set; in every other case it returns null and changes nothing.
    /// </summary>
    public CCCAmmo Shoot(bool _LocalPlayer, int _MovableObjectIdx, bool _boosted)
    {
        if (m_WeaponStatus == WeaponStatus.Active && m_ComponentStatus == ComponentStatus.Active && !m_Controller.WeaponLocked)
        {
            if (m_AmmoStandardObject == null)
            {
                return null;
            }

            if (m_ShotAnimation != null)
                m_ShotAnimation.Play();
            if (m_GunEffects != null)
                ActivateGunEffect();

#region glider reset currentAmmo

            // Glider weapons and boosted shots always spawn a new ammo. A waiting cannon ammo is
            // destroyed first when a boosted one replaces it; glider ammo is never destroyed here.
            if (m_ComponentFull.WeaponCategory == WeaponCategory.Glider || m_currentAmmo == null || _boosted)
            {
                if (m_currentAmmo != null && m_ComponentFull.WeaponCategory != WeaponCategory.Glider)
                    GameObject.Destroy(m_currentAmmo.gameObject);
                InitCurrentAmmo(true, _boosted);
            }
            else
            {
                // The cannon ammo waiting on the barrel is detached from the weapon and activated
                // instead of spawning a new one.
                m_currentAmmo.transform.parent = null;
                m_currentAmmo.ActiveAmmo = true;
            }

#endregion

            // Outside synchronized online matches, cannon shots replace the current angle and
            // power with a computed aim at the opposing fortress.
            if (CGameManager.MatchModus != MatchType.SyncOnlineMultiplayer && ComponentFull != null && ComponentFull.WeaponCategory == WeaponCategory.Cannon)     //Berechne Schusswinkel und Schussstärke
            {
                CalcRemoteAngleAndPower();
            }

            CDralaviaDebug.Log("boosted:"+_boosted+" Angle:" + m_fAngle + " Power:" + m_fPower + " addPower:" + additionalPower, CDralaviaLogType.Match);
            // The flight gets the total power, that is the variable part plus additionalPower.
            m_currentAmmo.SetFlightData(m_fAngle, m_fPower + additionalPower, Flipped);

            CGameManager.MatchManager.AddMovableObject(m_currentAmmo, _MovableObjectIdx);

            if (m_Controller.Player == CGameManager.MatchManager.LocalPlayerType)
            {
                (m_Controller as CCCWeaponController).LastBullet = m_currentAmmo;
            }

            // The status has to change before the timer is set, because Update only counts the
            // timer down while the status is Reload.
            SetWeaponStatus(WeaponStatus.Reload);
            m_fReloadTimer = m_fReloadTimerDefaultCurrent;

            // lock other weapon control when it is a flying object like bullets
            if (CCCGlobals.bMatchOnlyOneBullet)
            {
                // With only one bullet allowed, all weapons of the controller are locked; in
                // synchronized online matches this applies only to shots of the local player.
                if(_LocalPlayer ||
                    CGameManager.MatchModus != MatchType.SyncOnlineMultiplayer)
                {

                    m_Controller.SetAllWeaponLocked(WeaponStatus.Reload);

                    if (_LocalPlayer && CGameManager.MatchManager != null)
                    {
                        CGameManager.MatchManager.StartFollowBulletCamera();
                    }
                }
            }

            // start flying animation of current wooka ob weapon
            StartWookaAnimation("shoot", true);


            // sounds
            string soundName = "sfx_wp_shot_cannon";
            // The cannon sound stays when there is no ammo data or the category is not listed.
            if (m_AmmoStandardData != null)
            {
                if (m_AmmoStandardData.AmmoCategory == AmmoCategory.Cannon)
                {
                    soundName = "sfx_wp_shot_cannon";
                }
                else if (m_AmmoStandardData.AmmoCategory == AmmoCategory.Catapult)
                {
                    soundName = "sfx_wp_shot_catapult";
                }
                else if (m_AmmoStandardData.AmmoCategory == AmmoCategory.Flamethrower)
                {
                    soundName = "sfx_wp_shot_fireball";
                }
                else if (m_AmmoStandardData.AmmoCategory == AmmoCategory.Tesla)
                {
                    soundName = "sfx_wp_shot_plasma";
                }
                else if (m_AmmoStandardData.AmmoCategory == AmmoCategory.Glider)
                {
                    soundName = "sfx_wp_glider_start";
                }


            }

            if (CAudioManager.Instance != null)
                CAudioManager.Instance.Play(soundName, PlayType.Override, true);

            if (CCCMatchManager.Instance != null && m_Controller != null)
            {
                CCCMatchManager.Instance.AddFightShotCount(m_Controller.Player);
            }
            return m_currentAmmo;
        }

        return null;
    }

    /// <summary>
    /// The target is the opposing fortress, seen from the side of this weapon's controller.
    /// </summary>
    private Vector2 GetTarget()
    {
        // calc angle and power
        if (m_Controller.Player == CGameManager.MatchManager.LocalPlayerType)
        {
            return CGameManager.MatchManager.OtherPlayerFortress.transform.position;
        }
        else
        {
            return CGameManager.MatchManager.LocalPlayerFortress.transform.position;
        }

    }
    public void CalcRemoteAngleAndPower()
    {
        Vector2 target = GetTarget();
        Vector2 spwanPoint = AmmoSpawnPoint.transform.position;
        // The absolute x distance lets the same calculation work for both sides of the field; the
        // flip is applied when the shot is fired.
        Vector2 movePath = new Vector2(Math.Abs(target.x - spwanPoint.x), target.y - spwanPoint.y);

        // The angle is searched only within 5 degrees of remoteStaticAngle, which is 55 to 65 with
        // the default of 60.
        CUnityUtils.GetSpeedAndAngle(movePath, remoteStaticAngle - 5, remoteStaticAngle + 5, 1f, additionalPower, variablePower, powerAIMultiplicator, new Vector2(0.0f, -98.1f), out m_fAngle, out m_fPower);

        // angle and power range +-10%
        m_fAngle *= 0.9f + UnityEngine.Random.value * 0.2f;//Unity.Engine.Random returns between 0.0f and 1.0f
        m_fPower *= 0.9f + UnityEngine.Random.value * 0.2f;
    }

    /// <summary>
    /// Init the ammo which is fired when the weapon is shot. More than one ammo can fly on screen.
    /// </summary>
    private void InitCurrentAmmo(bool _active, bool _boosted)
    {
        // Cannon ammo is parented to the weapon so it waits on the barrel until Shoot detaches it.
        m_currentAmmo = InitAmmo(_active, _boosted);
        if (m_ComponentFull.WeaponCategory == WeaponCategory.Cannon)
        {
            m_currentAmmo.transform.parent = this.transform;
        }
    }

    /// <summary>
    /// Init one bullet for the fortress weapon.
    /// </summary>
    /// <returns>created bullet object</returns> 
    private CCCAmmo InitAmmo(bool _active, bool _boosted)
    {
        GameObject ammoObject;
        int ammoId; 

        // Boosted shots take both the object and the data id from the boosted ammo.
        if (!_boosted)
        {
            ammoObject = m_AmmoStandardObject;
            ammoId = m_ComponentFull.StandardAmmoId;
        }
        else
        {
            ammoObject = m_AmmoBoostedObject;
            ammoId = m_ComponentFull.BoostedAmmoId;
        }

        // Spawned at the spawn point's position and rotation; that point falls back to the weapon
        // itself.
        GameObject ammoCreate = (GameObject)UnityEngine.Object.Instantiate(ammoObject,
                    AmmoSpawnPoint.transform.position, AmmoSpawnPoint.transform.rotation);

        if (ammoCreate == null)
        {
            CDralaviaDebug.Log("CCCWeapon: Instantiate Ammo Error", CDralaviaLogType.Match);
            return null;
        }

        CCCAmmo returnScript = ammoCreate.AddComponent<CCCAmmo>();
        returnScript.PlayerType = m_Controller.Player;
        returnScript.WeaponIdx = m_WeaponIndex;
        // Glider ammo is always flagged as boosted, whatever was requested.
        if (m_AmmoStandardData != null && m_AmmoStandardData.AmmoCategory == AmmoCategory.Glider)
        {
            returnScript.Boosted = true;
        }
        else
        {
            returnScript.Boosted = _boosted;
        }
        returnScript.ActiveAmmo = _active;
        returnScript.Flipped = Flipped;

        try
        {
            // overwrite AmmoData with datamanager data
            CCCEditableAmmo editableAmmo = CCCEditableAmmo.Manager.GetById(ammoId);

            if (editableAmmo == null)
            {
                CDralaviaDebug.LogError("CCCWeapon: GetById Ammo Error", CDralaviaLogType.Match);
            }
            returnScript.AmmoData = editableAmmo.Base.DeepClone();

            CCCEditableEffect editableEffect = CCCEditableEffect.Manager.GetById(returnScript.AmmoData.EffectId);

            if (editableEffect == null)
            {
                CDralaviaDebug.LogError("CCCWeapon: GetByid Effect Error", CDralaviaLogType.Match);
            }
            returnScript.EffectData = editableEffect.Base.DeepClone();

        }
        catch (Exception ex)
        {
            returnScript.AmmoData.Id = 1;
            returnScript.AmmoData.DefaultDamage = 50;
            returnScript.EffectData.GameObjectName = "Explosion_DarkSmokeA";
            CDralaviaDebug.LogError("CatchError: " + ex.Message);
        }

        // Only flipped ammo gets an alignment force.
        if (Flipped)
        {
            returnScript.SetAlignmentForce(Flipped);
        }

        return returnScript;
    }

    public void ResetCurrentAmmo()
    {
        m_currentAmmo = null;
    }

    public Vector2 FlippedDirection
    {
        get
        {
            if (!m_bFlipped)
                return m_vecDirection;
            else
            {
                Vector2 flippedVecDirection = m_vecDirection;
                flippedVecDirection.x = flippedVecDirection.x * -1.0f;
                return flippedVecDirection;
            }
        }
    }

    /// <summary>
    /// Get angle of the fortress weapons.
    /// </summary>
    public float Angle
    {
        get
        {
            return m_fAngle;
        }
    }

    /// <summary>
    /// Get power of the fortress weapons.
    /// </summary>
    public float Power
    {
        get
        {
            return m_fPower;
        }
    }

    /// <summary>
    /// Minimum angle of the weapon.
    /// </summary>
    public float MinAngle
    {
        get
        {
            return m_ComponentFull.MinAngle;
        }
    }

    /// <summary>
    /// Maximum angle of the weapon.
    /// </summary>
    public float MaxAngle
    {
        get
        {
            return m_ComponentFull.MaxAngle;
        }
    }

    /// <summary>
    /// Speed of the angle change.
    /// </summary>
    public float AngleChangeSpeed
    {
        get
        {
            return m_ComponentFull.AngleChangeSpeed * 1000f;
        }
    }

    /// <summary>
    /// Speed of the power change.
    /// </summary>
    public float PowerChangeSpeed
    {
        get
        {
            // The speed cached in Start takes precedence; before Start, or when that value is 0,
            // the component value is used directly.
            if (m_ChangePowerSpeed != 0)
                return m_ChangePowerSpeed * 1000f;
            return m_ComponentFull.PowerChangeSpeed * 1000f;
        }
    }

    /// <summary>
    /// Remaining reload time of the weapon.
    /// </summary>
    public float CurrentReloadTime
    {
        get
        {
            return m_fReloadTimer;
        }
    }

    /// <summary>
    /// Maximum variable power of the weapon.
    /// </summary>
    public float MaxPower
    {
        get
        {
            return variablePower;
        }
    }

    /// <summary>
    /// Power added to every shot.
    /// </summary>
    public float AdditionalPower
    {
        get
        {
            return additionalPower;
        }
    }

    /// <summary>
    /// Power multiplicator used by the AI.
    /// </summary>
    public float PowerAIMultiplicator
    {
        get
        {
            return powerAIMultiplicator;
        }
    }

    /// <summary>
    /// Position from which the ammo spawns.
    /// </summary>
    public Vector3 AmmoSpawnPointPosition
    {
        get
        {
            if (AmmoSpawnPoint == null)
                InitSpawnPoint();
            return AmmoSpawnPoint.transform.position;
        }
    }

    /// <summary>
    /// all Trajectory points of last ammo shot from weapon
    /// </summary>
    public Vector3[] LastBallisticPath
    {
        get
        {
            // Never returns null; it returns an empty array before any path exists.
            if (m_lastBallisticPathPoints == null)
            {
                m_lastBallisticPathPoints = new Vector3[0];
            }

            return m_lastBallisticPathPoints;
        }
    }

    public void StartRecordLastBallisticPath()
    {
        if (m_lastBallisticPathPointsList == null)
        {
            m_lastBallisticPathPointsList = new List<Vector3>();
        }
        else
        {
            m_lastBallisticPathPointsList.Clear();
        }
    }

    public void AddPointToLastBallisticPath(Vector3 _point, int _ammoIdx)
    {
        // A new ammo index discards the points recorded for the previous ammo.
        if (_ammoIdx != m_lastBallisticPathAmmoIdx)
        {
            m_lastBallisticPathAmmoIdx = _ammoIdx;
            StartRecordLastBallisticPath();
        }

        m_lastBallisticPathPointsList.Add(_point);
        // The whole array is rebuilt for every added point, so LastBallisticPath always shows
        // every point recorded so far.
        m_lastBallisticPathPoints = m_lastBallisticPathPointsList.ToArray();
    }

    public void CalcLastBallisticPath()
    {
        m_lastBallisticPathPoints = GetBallisticPath(m_fAngle, m_fPower, false, -1f);
    }

    public void CalcLastBallisticPath(float _xEndPos)
    {
        m_lastBallisticPathPoints = GetBallisticPath(m_fAngle, m_fPower, true, _xEndPos);
    }

    /// <summary>
    /// returns all Trajectory points of new ammo you could shot from it
    /// </summary>
    public virtual Vector3[] GetBallisticPath()
    {
        return GetBallisticPath(Angle, Power, false, -1f);
    }

    /// <summary>
    /// returns all Trajectory points of new ammo you could shot from it
    /// </summary>
    public virtual Vector3[] GetBallisticPath(float _angle, float _power, bool _validEndPos, float _xEndPos)
    {
        // check if shot is possible
        if (_angle < 0 || _power < 0)
        {
            // A negative angle or power counts as "no shot possible" and gives an empty path.
            return new Vector3[0];
        }

        float mass;

        float speedFactor;

        // Returns null rather than an empty array when the stage for the active ammo kind is
        // missing, so callers have to handle both null and empty.
        if ((!m_bAmmoBoosted && m_AmmoStandardStage == null) || (m_bAmmoBoosted && m_AmmoBoostedStage == null))
        {
            return null;
        }
        else
        {
            // use standard ammo stage
            if (!m_bAmmoBoosted)
            {
                mass = m_AmmoStandardStage.Mass;
                speedFactor = m_AmmoStandardStage.SpeedFactor;
            }
            // use boosted ammo stage
            else
            {
                mass = m_AmmoBoostedStage.Mass;
                speedFactor = m_AmmoBoostedStage.SpeedFactor;
            }
        }

        float shotAngle = _angle;
        // The path uses the same total power as a real shot: the variable power plus the fixed
        // additional power.
        float shortPower = _power + additionalPower;
        bool flipped = Flipped;

        // Gravity grows with ammo mass. Example: mass 10 gives 98.1.
        float gravity = 9.81f * mass;

        Vector3 direction = CUnityUtils.GetDirectionFromAngle(shotAngle, flipped) * shortPower;

        // calc enddistance of trajectory
        // start distance is 0
        float posStep = 0.1f; //steps

        float endDistance = 1f;
        int steps = 0;

        if (!_validEndPos)
        {
            float maxYPos = 1;
            if (speedFactor != 0)
                maxYPos = maxYPos / speedFactor;

            // Without an end position the path is sampled over a time span of 1 / speedFactor,
            // with 25 samples for each whole unit of (span + 1). Example: speedFactor 0.5 gives
            // span 2, 75 steps and a step of 2/75; speedFactor 1 gives 50 steps of 0.02.
            steps = 25 * ((int)(maxYPos + 1));
            posStep = maxYPos / steps;
        }
        else
        {
            float endXPos = _xEndPos;
            float endDist = Math.Abs(endXPos - AmmoSpawnPointPosition.x);

            endDistance = 1.0f;
            // With an end position there is one point per world unit of horizontal distance.
            // Example: 37.6 units from the spawn point gives 37 points, and the fractional rest is
            // dropped.
            steps = (int)(endDist / endDistance);
        }

        Vector3[] resultPoints = new Vector3[steps];
        for (int step = 0; step < steps; ++step)
        {
            Vector2 currentPosition;

            if (!_validEndPos)
            {
                currentPosition = CUnityUtils.GetTrajectoryPosition(AmmoSpawnPointPosition, direction, posStep * step, gravity, speedFactor, CCCMatchManager.Wind);
            }
            else
            {
                // Points step toward negative x when the weapon is flipped, so the path always
                // runs away from the weapon's own side.
                currentPosition.x = AmmoSpawnPointPosition.x + endDistance * step * (Flipped ? -1f : 1f);
                currentPosition.y = CUnityUtils.GetTrajectoryYPosition(currentPosition.x, AmmoSpawnPointPosition, direction, gravity, speedFactor, CCCMatchManager.Wind);
            }
            resultPoints[step] = currentPosition;
        }

        return resultPoints;
    }

    public void StartWookaAnimation(string _state, bool _exclusive)
    {
        if (_state == String.Empty || m_wookaWeaponAnimations == null)
            return;

        // A request is skipped when the current state equals or contains the requested name; this
        // keeps "aim", which is requested every frame of a smooth move, from restarting.
        if (m_wookaWeaponAnimations.CurrentState != _state && !m_wookaWeaponAnimations.CurrentState.Contains(_state))
        {
            if (_exclusive)
            {
                m_wookaWeaponAnimations.StartWookaAnimation(_state, _exclusive);
            }
            else
            {
                m_wookaWeaponAnimations.StartWookaAnimation(_state, _exclusive, 2.0f);
            }
        }
    }


    /// <summary>
    /// Set the angle of the weapons' shot(general change for cannon- and catapult-weapon)
    /// </summary>
    /// <param name="_shotAngle">the angle the shot should be fired</param>
    public virtual float SetAngle(float _shotAngle)
    {
        // standard laying of the weapon direct angle to the right, shot angle direct change
        return SetAngle(_shotAngle, false);
    }

    /// <summary>
    /// Set the angle of the weapons' shot(general change for cannon- and catapult-weapon)
    /// </summary>
    /// <param name="_shotAngle">the angle the shot should be fired</param>
    public virtual float SetAngle(float _shotAngle, bool keepSmooth)
    {
        // A NaN angle leaves all state unchanged and returns 0.
        if (Single.IsNaN(_shotAngle))
        {
            CDralaviaDebug.LogError("CCCWeapon: _shotAngle NaN", CDralaviaLogType.Match);
            return 0f;
        }

        if (!keepSmooth)// changes via SetAngle of wookaHand should not change goto or will not run to end
        {
            m_fSmoothGoToAngle = -1;
            m_fSmoothGoToStart = -1;
        }

        // The angle is clamped to the component's range. Example: 95 with a MaxAngle of 80 is
        // stored and returned as 80.
        if (_shotAngle < MinAngle)
        {
            _shotAngle = MinAngle;
        }
        if (_shotAngle > MaxAngle)
        {
            _shotAngle = MaxAngle;
        }

        m_fAngle = _shotAngle;

        // The gun sprite is rotated here only for active glider weapons without a shot animation.
        if (m_ComponentStatus == ComponentStatus.Active && 
            m_ComponentFull.WeaponCategory == WeaponCategory.Glider)
        {
            m_vecDirection = CUnityUtils.GetDirectionFromAngle(_shotAngle);

            Vector2 flippedVecDirection = m_vecDirection;
            // When flipped, the sprite direction mirrors y, while FlippedDirection mirrors x.
            if (m_bFlipped)
            {
                flippedVecDirection.y = -flippedVecDirection.y;
            }
            if (m_ShotAnimation == null)
            {
                if (GunSprite != null)
                {
                    GunSprite.transform.right = flippedVecDirection;
                }
            }
        }
        // During a smooth move m_fLastAngle stays at the start angle, so each lerp step measures
        // from the same origin.
        if (!keepSmooth)
        {
            m_fLastAngle = m_fAngle;
        }
        return _shotAngle;
    }

    /// <summary>Sets the angle smoothly over time.</summary>
    /// <param name="_shotAngle">the angle to move to</param>
    public virtual void SetAngleSmooth(float _shotAngle)
    {
        // Update lerps from the current angle to the target over m_fSmoothTime; the start time is
        // set on the first frame.
        m_fLastAngle = m_fAngle;
        m_fSmoothGoToAngle = _shotAngle;
        m_fSmoothGoToStart = -1;
    }

    /// <summary>
    /// set power of weapon shot
    /// </summary>
    /// <param name="_shotPower">power to set between zero and the maximum power</param>
    /// <returns>returns the set power</returns>
    public virtual float SetShotPower(float _shotPower)
    {
        // A NaN power leaves the stored power unchanged and returns 0.
        if (Single.IsNaN(_shotPower))
        {
            CDralaviaDebug.LogError("CCCWeapon: _shotPower NaN", CDralaviaLogType.Match);
            return 0f;
        }
        // An inactive weapon returns 0 and leaves the stored power unchanged.
        if (m_ComponentStatus == ComponentStatus.Active)
        {
            if (_shotPower < 0)
            {
                _shotPower = 0;
            }

            AmmoCategory ammoCategory;
            bool gotCategory = GetAmmoCategory(out ammoCategory);
            // Power is capped at variablePower unless the fortress position makes this a glider.
            // If the category cannot be determined, the cap applies.
            if ( !gotCategory || ammoCategory != AmmoCategory.Glider)
            {
                if (_shotPower > variablePower)
                {
                    _shotPower = variablePower;
                }
            }
            m_fPower = _shotPower;
        }
        else
        {
            _shotPower = 0.0f;
        }

        return _shotPower;
    }

    /// <summary>
    /// set reload timer factor of the weapon
    /// </summary>
    /// <param name="_factor">percentage the new reload timer corresponds to the old (between 0 and 1)</param>
    /// <param name="_duration">duration until normal reload timer is reset (e.g. for buffs/debuffs)</param>
    public bool SetReloadTimeFactor(float _factor, float _duration)
    {
        if (_factor >= 0 && _factor <= 1)
            m_fReloadTimeFactor = _factor;

        // Example: a reload time of 10 with factor 0.5 makes every following reload 5 seconds
        // long.
        m_fReloadTimerDefaultCurrent = m_ComponentFull.Reloadtime * m_fReloadTimeFactor;

        // A reload already running is shortened by the same factor. Example: 6 s left with factor
        // 0.5 becomes 3 s.
        if (m_WeaponStatus == WeaponStatus.Reload)
            m_fReloadTimer *= _factor;

        // SetReloadTimeFactorNormal restores the factor from Update after this many unaffected
        // seconds.
        m_fReloadTimeFactorTimer = _duration;

        m_bModifiedReloadTimeFactor = true;

        return true;
    }

    private void SetReloadTimeFactorNormal()
    {
        m_fReloadTimeFactor = 1f;
        m_bModifiedReloadTimeFactor = false;

        m_fReloadTimerDefaultCurrent = m_ComponentFull.Reloadtime * m_fReloadTimeFactor;
    }

    /// <summary>
    /// add bonus to reload time of the weapon
    /// </summary>
    public bool SetAddReloadTime(float _addTime)
    {
        if (!CCCGlobals.bMatchAddAdditionalReloadTime)
            return false;

        if (WeaponStatus == WeaponStatus.Reload)
        {
            m_fReloadTimer += _addTime;
            // Added time is capped at one full reload. Example: 3 s left of an 8 s reload plus 15
            // gives 8, so the reload starts over.
            if (m_fReloadTimer > m_fReloadTimerDefaultCurrent)
                m_fReloadTimer = m_fReloadTimerDefaultCurrent;
            if (CCCGlobals.bGeneralShowDebugInfos)
                CDralaviaDebug.Log("add reload time! addTime: " + _addTime + " reloadTimer: " + m_fReloadTimer);
            return true;
        }
        else
        {
            if (CCCGlobals.bGeneralShowDebugInfos)
                CDralaviaDebug.Log("reload not active!");
            return false;
        }
    }


    #endregion

    public override void SetDamage(int _damage)
    {
        base.SetDamage(_damage);
        // A hit on a weapon that survives pushes a running reload back by 15 seconds, up to at
        // most a full reload.
        if (m_ComponentFull.CurrentHp > 0)
            SetAddReloadTime(15);
    }

    public override void SetForceHp(int _hp)
    {
        base.SetForceHp(_hp);
        if (m_ComponentFull.CurrentHp > 0)
            SetAddReloadTime(15);
    }

    protected override void SetDestroyed()
    {
        base.SetDestroyed();

        // hide selection symbols
        if (SelectionArrow != null)
            CUnityUtils.SetGameObjectHide(SelectionArrow);
        if (SelectionShine != null)
            SelectionShine.SetActive(false);

        // hide reload-gui element
        ActivateReloadbar(false);


        // Tesla weapons hide their gun sprite; a glider with ammo still waiting starts its attack
        // animation.
        if (m_AmmoStandardData != null)
        {
            // tesla coil
            if (m_AmmoStandardData.AmmoCategory == AmmoCategory.Tesla)
            {
                CUnityUtils.SetGameObjectSpritesVisible(GunSprite, false);
            }
            else if (m_AmmoStandardData.AmmoCategory == AmmoCategory.Glider && m_currentAmmo != null)
            {
                m_currentAmmo.StartWookaAnimation("gliderAttack");
            }
        }
    }

    protected override CCCWooka SearchWookaForFlight()
    {
        CCCWooka returnWooka = null;
        // Only a wooka that also has the weapon's animation script is returned.
        if (m_Wooka != null && m_wookaWeaponAnimations != null)
            returnWooka = m_wookaWeaponAnimations;

        return returnWooka;
    }

    private void SetAmmoStandard()
    {
        // replace widget
        if (m_BuffLightningObject != null)
        {
            GameObject.Destroy(m_BuffLightningObject);
        }

        m_bAmmoBoosted = false;
        m_iAmmoBoostedCount = 0;
    }

}
