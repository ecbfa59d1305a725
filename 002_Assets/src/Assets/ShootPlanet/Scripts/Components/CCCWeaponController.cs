/*
 * Manages one player's weapons and buffs and connects them to the match GUI. The constructor that
 * takes a core component object fetches the GUI elements from CCCGuiMatch and assigns them through
 * properties, and each setter immediately builds that part of the GUI. Shots go through
 * HostRequestShoot. In synchronous online matches it sends a shot message and locks the weapon
 * until Shoot clears the lock; otherwise it calls Shoot directly. Buffs follow a similar path:
 * HostRequestActivateBuff locks the slot and asks the match manager, and ActivateBuff applies the
 * buff and updates the buttons, or releases the lock if activation fails. Each frame,
 * OnUpdateController pulses the ready weapon's colour and ticks the active buff objects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// CC Crackers weapon controller - holds all weapons for one player.
/// </summary>
public class CCCWeaponController : CCCControllerActive
{
    /// <summary>
    /// Backing field for ActiveAiming. Writing it directly skips the aim/idle animation that the
    /// property setter plays.
    /// </summary>
    protected bool m_ActiveAiming;

    // gui
    private CGuiElement m_guiActiveWeapon;
    private CGuiTextBox m_guiPremiumFireOptionTextBox;
    private CGuiButton m_guiPremiumFireOptionButton;
    private CGuiButton m_guiPremiumFireOptionBuyButton;
    private CGuiElement m_guiAddAmmo;
    private CGuiButton m_guiAddAmmoButton;
    private CGuiTextBox m_guiPremiumAmmoTextBox;
    private CProgressBarWithBG m_AmmoBar;
    private CGuiTextBox m_AmmoText;
    private CGuiElement m_guiBuffElements;
    /// <summary>
    /// One entry per buff slot, indexed the same as the _Buffs array built in CreateBuffButtons;
    /// empty slots stay null. InitGuiBuffElements parents each entry under the button with the same
    /// index.
    /// </summary>
    private CCCBuffObject[] m_buffObjects;
    /// <summary>
    /// When set, this element supplies the position and layer for the GUI weapon clones, and it is
    /// shown only while the displayed weapon is reloading.
    /// </summary>
    private CGuiElement m_guiActiveWeapon_Wait;
    /// <summary>
    /// Maps WeaponIndex to the GUI clone of that weapon. It is rebuilt every time GuiActiveWeapon
    /// is assigned, and UpdateGuiElementActiveWeapon shows only the entry for the selected weapon.
    /// </summary>
    private Dictionary<int, GameObject> m_guiWeaponObject;
    /// <summary>
    /// Last angle broadcast for each weapon index in online matches. New keys start at
    /// float.MinValue, so the first angle set for a weapon always differs by at least 15 and is
    /// always sent.
    /// </summary>
    private Dictionary<int, float> m_LastAngles = new Dictionary<int, float>();

    /// <summary>
    /// Phase of the ready-weapon colour pulse, advanced by 10 per second of elapsed time in
    /// OnUpdateController.
    /// </summary>
    private float m_fColorAnimState;
    private CCCAmmo m_lastBullet;
    /// <summary>
    /// Set only by a successful Shoot; read through LastShotWeapon.
    /// </summary>
    private CCCWeapon m_lastShotWeapon;

    private float m_fOutOfAmmoTextTimerDefault = 1.0f;
    /// <summary>
    /// Counts down by elapsed time in OnUpdateController while positive; the countdown stops at the
    /// first value at or below zero.
    /// </summary>
    private float m_fOutOfAmmoTextTimer;

    // properties
    /// <summary>Returns last fired ammo(bullet).</summary>
    /// <returns>CCCAmmo last fired bullet.</returns>
    public CCCAmmo LastBullet
    {
        get { return m_lastBullet; }
        // SetAllWeaponLocked resets this to null when all weapons return to the ready state.
        set { m_lastBullet = value; }
    }

    public CCCWeapon LastShotWeapon
    {
        get
        {
            // Any status other than eActive, including destroyed, makes this return null, so
            // callers never get back a weapon that is out of play.
            if (m_lastShotWeapon != null && m_lastShotWeapon.ComponentStatus == ComponentStatus.eActive)
                return m_lastShotWeapon;

            return null;
        }
    }

    public CGuiElement GuiActiveWeapon
    {
        get { return m_guiActiveWeapon; }
        // Each assignment reruns InitGuiElementActiveWeapon, which instantiates a fresh clone of
        // every weapon and replaces m_guiWeaponObject.
        set
        {
            m_guiActiveWeapon = value;
            InitGuiElementActiveWeapon();
        }
    }

    public CGuiElement GuiAddAmmo
    {
        get { return m_guiAddAmmo; }
        // InitGuiElementAddAmmo finds the ammo bar objects by scene name; it does not read the
        // element assigned here.
        set
        {
            m_guiAddAmmo = value;
            InitGuiElementAddAmmo();
        }
    }

    public CGuiElement GuiBuffElements
    {
        get { return m_guiBuffElements; }
        // InitGuiBuffElements can only place buff objects that CreateBuffButtons has already
        // created. If there are none, it disables and hides all three buttons.
        set
        {
            m_guiBuffElements = value;
            InitGuiBuffElements();
        }
    }

    public override CCCWeapon ActiveWeaponScript
    {
        get { return base.ActiveWeaponScript; }
        set
        {
            // The base setter stores the weapon in m_ActiveWeaponScript, which the GUI calls below
            // then read.
            base.ActiveWeaponScript = value;

            // Clearing the active weapon also turns off the match manager's target element, so no
            // target remains shown without a weapon.
            if (!value && CGameManager.MatchManager != null && CGameManager.MatchManager.ActiveTargetElement)
                CGameManager.MatchManager.ActiveTargetElement = false;

            // With a null weapon this call does nothing, while ActivateSelectionGui(null) still
            // hides every selection arrow and shine.
            UpdateGuiElementActiveWeapon(m_ActiveWeaponScript);

            ActivateSelectionGui(m_ActiveWeaponScript);
        }
    }

    public bool ActiveAiming
    {
        get { return m_ActiveAiming; }
        // Plays "aim" when set to true and "idle" when set to false on the active weapon. With no
        // active weapon, only the flag changes.
        set
        {
            m_ActiveAiming = value;

            if (m_ActiveWeaponScript != null)
            {
                if (m_ActiveAiming)
                    m_ActiveWeaponScript.StartWookaAnimation("aim", false);
                else
                    m_ActiveWeaponScript.StartWookaAnimation("idle", false);
            }
        }
    }

    /// <summary>Constructor for offline game.</summary>
    /// <param name="_PlayerType">Player type.</param>
    /// <param name="_Components">CCCMatchComponent list.</param>
    /// <param name="_Weapons">CCCWeapon list.</param>
    /// <param name="_Buffs">CCCBuff list.</param>
    public CCCWeaponController(PlayerType _PlayerType,
                               CCCMatchComponent[] _Components,
                               CCCWeapon[] _Weapons,
                               CCCBuff[] _Buffs):
        base( // OFFLINE FIGHTING
             _PlayerType,
             _Components,
             _Weapons,
             _Buffs)
    {
        // empty
    }

    /// <summary>Constructor for online game.</summary>
    /// <param name="_PlayerType">Player type.</param>
    /// <param name="_BaseComponents">CCC base component list.</param>
    /// <param name="_BaseBuffs">CCC base buff list.</param>
    public CCCWeaponController(PlayerType _PlayerType,
                               CCCComponent[] _BaseComponents,
                               CCCBasePlayerBuff[] _BaseBuffs) :
        base( // ONLINE FIGHTING
             _PlayerType,
             _BaseComponents,
             _BaseBuffs)
    {
        // empty
        
    }

    /// <summary>
    /// Only this constructor wires up the GUI. It assigns the active weapon, add-ammo and buff
    /// elements through their properties, so each one is initialised in that order right after the
    /// base constructor.
    /// </summary>
    public CCCWeaponController(PlayerType _PlayerType,
                               GameObject _coreComponentObject,
                               CCCBasePlayerBuff[] _BaseBuffs) :
        base( // ONLINE FIGHTING
             _PlayerType,
             _coreComponentObject,
             _BaseBuffs)
    {
        // Without a logic manager, the GUI fields stay unset and only a warning is logged.
        if (CLogicManager.Instance != null)
        {
            CCCGuiMatch guiScript = CLogicManager.Instance.GetLogic<CCCGuiMatch>("CCCGuiMatch");

            if (guiScript != null)
            {
                GuiActiveWeapon = guiScript.GetGuiElementActiveWeapon();
                GuiAddAmmo = guiScript.GetGuiElementAddAmmo();
                GuiBuffElements = guiScript.GetGuiElementBuffs();
            }
        }
        else
            CDralaviaDebug.LogWarning("logicmanager doesn't exist. guimatch error");
    }

    /// <summary>
    /// With auto-switch off, OnUpdateController clears a destroyed active weapon instead of
    /// switching to another one.
    /// </summary>
    public override void OnStartController()
    {
        m_bAutoSwitchWeaponOption = false;
        m_bSearchNextReloadedWeaponOption = true;
    }

    public override void OnUpdateController(float aTimeElapsed)
    {
        // A destroyed active weapon is either replaced through SwitchWeapon or cleared. Clearing
        // it goes through the property setter, which also hides the selection GUI.
        if (ActiveWeaponScript != null && ActiveWeaponScript.ComponentStatus == ComponentStatus.eDestroyed)
        {
            if (AutoSwitchWeaponOption)
                SwitchWeapon();
            else
                ActiveWeaponScript = null;
        }

        if (ActiveWeaponScript != null && ActiveWeaponScript.WeaponStatus == WeaponStatus.eReady)
        {
            // Worked example: the brightness is sin(phase)*0.2+0.8, which swings between 0.6 and
            // 1.0. At 10 radians per second, one full pulse takes about 0.63 s.
            m_fColorAnimState += aTimeElapsed * 10.0f;
            float fVC = Mathf.Sin(m_fColorAnimState) * 0.2f + 0.8f;
            ActiveWeaponScript.SetVertexColor(new Color(fVC, fVC, fVC, 1.0f));
        }

        if (m_fOutOfAmmoTextTimer > 0.0f)
            m_fOutOfAmmoTextTimer -= aTimeElapsed;

        // Buff objects tick only while both managers exist, and only for buffs in eActive status.
        // m_buffObjects must already have been created by CreateBuffButtons.
        if (CCCMatchManager.Instance != null && CCCBuffManager.Instance != null)
        {
            for (int i = 0; i <  m_buffObjects.Length; i++)
            {
                if (m_buffObjects[i] != null && m_buffObjects[i].Buff.Status == BuffStatus.eActive)
                    m_buffObjects[i].UpdateObject(aTimeElapsed);
            }
        }
    }

    /// <summary>
    /// After the base setup, gives every weapon a child named "EffectParent" that holds its reload
    /// shine and selection shine. InitGuiElementActiveWeapon strips children with exactly this name
    /// from the GUI clones, so the name must stay in sync.
    /// </summary>
    protected override void InitEffectObjects()
    {
        base.InitEffectObjects();

        if (m_Weapons != null)
        {
            // add selection shine effect objects
            foreach (CCCWeapon weapon in m_Weapons)
            {
                // draw in front of the weapon sprite (childA, childB)
                GameObject weaponEffectParent = new GameObject("EffectParent");
                weaponEffectParent.transform.parent = weapon.transform;
                // Placing the parent at the weapon's local origin makes effectOffsetPos, computed
                // below, relative to the weapon itself.
                weaponEffectParent.transform.localPosition = Vector3.zero;

                // determine effect position offset
                bool reversedFire;
                AmmoCategory ammoCategory;
                Vector3 effectOffsetPos = GetEffectObjectOffset(weapon, out reversedFire, out ammoCategory);

                // reload shine
                GameObject reloadShineObject;
                // The prefab instance may come back null. In that case the weapon simply gets no
                // reload shine.
                CGameManager.GetGameObjectInstance("GUI_ReloadShine", Faction.eNone, out reloadShineObject);

                if (reloadShineObject != null)
                {
                    reloadShineObject.transform.parent = weaponEffectParent.transform;
                    reloadShineObject.transform.localPosition = effectOffsetPos;

                    var shineAnim = reloadShineObject.GetComponent<Animation>();

                    if (shineAnim != null)
                    {
                        // Turning off automatic playback means the shine plays only when the
                        // weapon starts its ReloadShineAnimation.
                        shineAnim.playAutomatically = false;
                        weapon.ReloadShineAnimation = shineAnim;
                    }
                }

                // weapon selection shine
                GameObject selectionShineObject;
                CGameManager.GetGameObjectInstance("GUI_WeaponSelectionShine", Faction.eNone, out selectionShineObject);

                if (selectionShineObject != null)
                {
                    selectionShineObject.transform.parent = weaponEffectParent.transform;
                    selectionShineObject.transform.localPosition = effectOffsetPos;

                    if (reversedFire)
                    {
                        if (ammoCategory == AmmoCategory.eCannon
                            || ammoCategory == AmmoCategory.eCatapult)
                        {
                            // For reversed-fire cannons and catapults, the selection shine is
                            // raised 5 more units on local y above the shared offset.
                            selectionShineObject.transform.localPosition += new Vector3(0.0f, 5.0f, 0.0f);
                        }
                    }

                    weapon.SelectionShine = selectionShineObject;

                    // The shine starts hidden. DeactivateSelectionGui later calls SetActive(false)
                    // on it for every weapon, so that call needs SelectionShine to be non-null.
                    selectionShineObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Builds _Buffs and m_buffObjects with matching length and indexing. A null input becomes
    /// three empty slots, so both arrays hold 3 nulls. Each buff object is created for the local
    /// player's id, whatever m_PlayerType is. Without a game manager, every slot stays null and a
    /// warning is logged.
    /// </summary>
    protected override void CreateBuffButtons(CCCBasePlayerBuff[] _BaseBuff, out CCCBuff[] _Buffs)
    {
        if (_BaseBuff == null)
            _BaseBuff = new CCCBasePlayerBuff[3];

        _Buffs = new CCCBuff[_BaseBuff.Length];
        m_buffObjects = new CCCBuffObject[_BaseBuff.Length];

        if (CGameManager.Instance != null)
        {
            for (int i = 0; i < _BaseBuff.Length; i++)
            {
                if (_BaseBuff[i] != null)
                {
                    // When creation returns null, the slot stays empty in both arrays.
                    m_buffObjects[i] = CCCFortressManager.Instance.CreateBuffObject(CGameManager.Instance.LocalPlayer.Id, _BaseBuff[i]);

                    if (m_buffObjects[i] != null)
                        _Buffs[i] = m_buffObjects[i].Buff;
                }
            }
        }
        else
            CDralaviaDebug.LogWarning("create buff buttons error");
    }

    /// <summary>
    /// Runs only after the match has started. An idle, unlocked slot is locked and a request is
    /// sent to the match manager. A slot that is busy or already locked plays the no-action sound.
    /// Slots that are null or past the end of the array are ignored without feedback.
    /// </summary>
    public void HostRequestActivateBuff(int _buffSlotIdx)
    {
        if (CGameManager.MatchManager.MatchStart)
        {
            if (m_Buffs == null)
                return;

            if (_buffSlotIdx < m_Buffs.Length
                && m_Buffs[_buffSlotIdx] != null)
            {
                if (m_Buffs[_buffSlotIdx].Status == BuffStatus.eIdle
                    && !m_Buffs[_buffSlotIdx].RequestLock)
                {
                    // The lock is set before the request goes out, so repeated taps while the
                    // request is pending hit the no-action branch. ActivateBuff releases the lock
                    // when activation fails.
                    m_Buffs[_buffSlotIdx].RequestLock = true;

                    // -1 is sent when no weapon is active.
                    int _weaponIdx = -1;
                    if (m_ActiveWeaponScript != null)
                        _weaponIdx = m_ActiveWeaponScript.WeaponIndex;

                    CGameManager.MatchManager.HostRequestActivateGeneralBuff(
                       CCCMatchManager.Instance.GetPlayerId(m_PlayerType),
                       m_Buffs[_buffSlotIdx].BuffData.GameObjectName,
                       _weaponIdx,
                       _buffSlotIdx);
                }
                else if (CAudioManager.Instance != null)
                    CAudioManager.Instance.Play(CCCGlobals.SoundGuiNoAction);
            }
        }
    }

    /// <summary>
    /// Applies the buff in a slot and reports whether it was activated. Negative or invalid slots
    /// return false, and invalid slots also log an error.
    /// </summary>
    public override bool ActivateBuff(int _buffSlotIdx, int _movableObjIdx, Vector2 _movableObjPos, int _weaponIdx)
    {
        if (_buffSlotIdx < 0)
            return false;

        // A null m_Buffs array is not checked here, so the buff array must exist before this is
        // called.
        if (_buffSlotIdx >= 0 && _buffSlotIdx < m_Buffs.Length && m_Buffs[_buffSlotIdx] != null)
        {
            bool activated = m_Buffs[_buffSlotIdx].ActivateBuff(_movableObjIdx, _movableObjPos, _weaponIdx);

            if (activated)
            {
                if (CCCMatchManager.Instance != null)
                {
                    // Marks the slot's button as used: it disables the button, starts any duration
                    // timer and greys out the icon.
                    SetGuiBuffElementUsed(_buffSlotIdx);

                    CDralaviaDebug.LogWarning("UsedBuff: " + m_Buffs[_buffSlotIdx].BuffName);

                    // The name prefix decides the match statistic. A repair buff such as
                    // "Buff_Rep..." sets RepairedDuringFight, and an ammo buff such as
                    // "Buff_Mun_Can_1" sets UsedSpecialAmmo.
                    if (m_Buffs[_buffSlotIdx].BuffName.StartsWith("Buff_Rep")
                        && CCCMatchManager.Instance != null)
                    {
                        CCCMatchManager.Instance.RepairedDuringFight = true;
                    }

                    if (m_Buffs[_buffSlotIdx].BuffName.StartsWith("Buff_Mun")
                        && CCCMatchManager.Instance != null)
                    {
                        CCCMatchManager.Instance.UsedSpecialAmmo = true;
                    }

                    CCCMatchManager.Instance.RemoveUsedBuffs(m_PlayerType, _buffSlotIdx);                    
                }
            }
            else
            {
                // Releasing the lock lets HostRequestActivateBuff try this slot again.
                m_Buffs[_buffSlotIdx].RequestLock = false;

                if (CAudioManager.Instance != null)
                    CAudioManager.Instance.Play(CCCGlobals.SoundGuiNoAction);
            }

            return activated;  
        }

        CDralaviaDebug.LogError("ActivateBuff: " + _buffSlotIdx);

        return false;
    }

    public bool HostRequestShoot()
    {
        // Shooting is refused when there is no active weapon, no match manager, or the match has
        // finished.
        if (ActiveWeaponScript != null
            && CGameManager.MatchManager != null && !CGameManager.MatchManager.MatchFinished)
        {
            return HostRequestShoot(m_ActiveWeaponScript.WeaponIndex);
        }

        return false;
    }

    /// <summary>
    /// Returns true when a shot was fired or a shot request was sent. It returns false when the
    /// match has not started, the index is past the end, the weapon is null, or the weapon is not
    /// ready, not active, already request-locked, or all weapons are locked.
    /// </summary>
    public bool HostRequestShoot(int _WeaponIdx)
    {
        bool fired = false;

        int idx = _WeaponIdx;

        if (CGameManager.MatchManager.MatchStart && _WeaponIdx < m_Weapons.Length && m_Weapons[idx] != null)
        {
            if (m_Weapons[_WeaponIdx].WeaponStatus == WeaponStatus.eReady
                && m_Weapons[_WeaponIdx].ComponentStatus == ComponentStatus.eActive     // not destroyed
                && !m_Weapons[_WeaponIdx].WeaponRequestLock
                && m_bWeaponLocked == false)
            {
                // boosted tap
                bool boosted = false;
                // Every shot counts as boosted whenever the game manager exists, and every such
                // shot also fires the tutorial's shot trigger.
                if (CGameManager.Instance != null)
                {
                    boosted = true;
                    CCCTutorialManager.ActivateTrigger("#SHOT_FIRED#");
                }

                if (CGameManager.MatchModus == MatchType.SyncOnlineMultiplayer)
                {
                    // Immobile weapons compute their angle and power first, so the values sent
                    // below are the ones they just computed.
                    if (m_Weapons[_WeaponIdx].ComponentFull != null
                        && m_Weapons[_WeaponIdx].ComponentFull.WeaponCategory == WeaponCategory.eImmobile)
                    {
                        m_Weapons[_WeaponIdx].CalcRemoteAngleAndPower();
                    }

                    // send request to host to shoot a cannon ball
                    CCCPMMatchShotInit miMatchShotInit = new CCCPMMatchShotInit();
                    miMatchShotInit.m_iPlayerId = (byte)m_PlayerType;
                    miMatchShotInit.m_iWeaponId = _WeaponIdx;
                    miMatchShotInit.m_fShotAngle = m_Weapons[idx].Angle;
                    miMatchShotInit.m_fShotPower = m_Weapons[idx].Power;
                    // Worked example: with a player type value of 1 and a MovableObjectTotalIdx of
                    // 37, the id becomes (1+1)*10000+37 = 20037. Each player type gets its own
                    // block of 10000 ids.
                    miMatchShotInit.m_iMovableObjectIdx = ((int)m_PlayerType + 1) * 10000 + CGameManager.MatchManager.MovableObjectTotalIdx;
                    miMatchShotInit.m_bBoosted = boosted;
                    miMatchShotInit.Send();

                    // The weapon stays request-locked until Shoot succeeds for it, which blocks a
                    // second request in the meantime.
                    m_Weapons[idx].WeaponRequestLock = true;

                    fired = true;
                }
                else
                {
                    // just shoot a cannon ball in offline mode
                    Shoot(_WeaponIdx, boosted);

                    fired = true;
                }
            }
            else
            {
                // A reloading weapon gives audible feedback that the shot was refused.
                if (m_Weapons[_WeaponIdx].WeaponStatus == WeaponStatus.eReloading
                    && CAudioManager.Instance != null)
                {
                    CAudioManager.Instance.Play("sfx_wp_no_shot");
                }

                if (!m_Weapons[_WeaponIdx].WeaponRequestLock)
                    CDralaviaDebug.Log("active weapon request lock!");
            }
        }

        return fired;
    }

    /// <summary>
    /// Ammo cost multiplier that a weapon room lowers. Worked example: with a start factor of 0.2
    /// and a linear level of 0.5, the result is 1-0.2*0.5 = 0.9. Without a weapon room, or with a
    /// destroyed one, the result is 1.0.
    /// </summary>
    float GetWeaponRoomAmmoCostFactor()
    {
        if (m_weaponRoom != null
            && m_weaponRoom.ComponentStatus != ComponentStatus.eDestroyed)
        {
            
           return 1.0f - CCCBaseConfiguration.Instance.WeaponRoomAmmoLessCostStartFactor
                        * CCCFortressManager.GetComponentLevelLinear(m_weaponRoom.ComponentFull);
        }

        return 1.0f;
    }

    /// <summary>
    /// Calls the base Shoot and, on success, releases the weapon's request lock and records it as
    /// the last shot weapon. When the base returns null, an error is logged and the lock stays set,
    /// so HostRequestShoot keeps refusing that weapon.
    /// </summary>
    public override CCCAmmo Shoot(int _WeaponIdx, float _Angle, float _Power, int _MovableObjectIdx, bool _boosted)
    {
        var retAmmo = base.Shoot(_WeaponIdx, _Angle, _Power, _MovableObjectIdx, _boosted);

        if (retAmmo != null)
        {
            m_Weapons[_WeaponIdx].WeaponRequestLock = false;
            m_lastShotWeapon = m_Weapons[_WeaponIdx];
            return retAmmo;
        }
        else
           CDralaviaDebug.LogError("shoot error! weapon request lock still active!");

        return null;
    }

    /// <summary>
    /// Applies the angle to the active weapon through the base class and returns the angle the base
    /// reports. Without an active weapon, it logs an error and returns 0.
    /// </summary>
    public virtual float SetWeaponAngle(float _angle)
    {
        if (ActiveWeaponScript == null)
        {
            CDralaviaDebug.LogError("WeaponController SetWeaponAngle Error");
            return 0.0f;
        }

        _angle = base.SetWeaponAngle(ActiveWeaponScript.WeaponIndex, _angle);

        if (CGameManager.MatchModus == MatchType.SyncOnlineMultiplayer)
        {
            if (!m_LastAngles.ContainsKey(ActiveWeaponScript.WeaponIndex))
                m_LastAngles.Add(ActiveWeaponScript.WeaponIndex, float.MinValue);

	        var diff = Mathf.Abs(_angle - m_LastAngles[ActiveWeaponScript.WeaponIndex]);

	        // Online, the angle is broadcast only after it has moved at least 15 since the last
	        // broadcast. Worked example: last sent 30, new 44 sends nothing; new 45 sends and
	        // stores 45. The message carries the local player's id.
	        if (diff >= 15.0f)
	        {
	            // send head broadcast
	            CCCPMMatchWeaponAngleChanged miMatchWeaponAngleChanged = new CCCPMMatchWeaponAngleChanged();
	            miMatchWeaponAngleChanged.m_iPlayerId = CGameManager.Instance.LocalPlayer.Id;
	            miMatchWeaponAngleChanged.m_fShotAngle = _angle;
                miMatchWeaponAngleChanged.m_iWeaponId = ActiveWeaponScript.WeaponIndex;
	            miMatchWeaponAngleChanged.Send();

	            m_LastAngles[ActiveWeaponScript.WeaponIndex] = _angle;
	        }
        }

        return _angle;
    }

    // init gui element ammo bar
    protected virtual void InitGuiElementAddAmmo()
    {
        // get new ammo button and textbox references
        GameObject guiBarFillObject = GameObject.Find("Image_Bar_Fill_Ammo");

        if (guiBarFillObject != null)
        {
            CGuiImage ammoBarImage = guiBarFillObject.GetComponent<CGuiImage>();

            m_AmmoBar = new CProgressBarWithBG();

            m_AmmoBar.Init( GameObject.Find("GUIElement_Player_Ammo_Pos").GetComponent<CGuiElement>(),
                            ammoBarImage.Sprite, false, EUVMode.STRETCH, EVertMode.TOP);

            GameObject textBoxAmmoAmount = GameObject.Find("GuiTextBox_AmmoAmount");

            m_AmmoText = textBoxAmmoAmount.GetComponent<CGuiTextBox>();

            CCCMenuPlayerInfoLogic.UpdateAmmoFillbar(m_AmmoBar, m_AmmoText);
        }

        // During tutorials with an index below 20, the ammo bar is built but hidden.
        if (m_AmmoBar != null
            && CCCTutorialManager.Instance != null
            && CCCTutorialManager.Instance.CurrentTutorial != null
            && CCCTutorialManager.Instance.CurrentTutorial.Idx < 20)
        {
            m_AmmoBar.Visible = false;
        }
    }

    // init gui element active max fire options
    protected virtual void InitGuiElementActiveWeapon()
    {
        if (m_guiActiveWeapon != null)
        {
            // get and assign gui element PremiumFireOptions
            Transform transform = m_guiActiveWeapon.transform.FindChild("Btn_ActiveWeaponBuy");

            Transform childButton = m_guiActiveWeapon.transform.FindChild("Btn_ActiveWeapon");

            if (childButton != null)
            {
                m_guiPremiumFireOptionButton = childButton.GetComponent<CGuiButton>();
            }

            Transform childText = m_guiActiveWeapon.transform.FindChild("FireNum");

            if (childText != null)
            {
                m_guiPremiumFireOptionTextBox = childText.GetComponent<CGuiTextBox>();
                // Refreshing now sets the counter text and toggles the fire button as soon as the
                // text box is found.
                UpdateGuiTextPremiumFireOption();
            }


            Vector3 weaponTargetingPosition = Vector3.zero;
            int weaponTargetingLayer = 0;

            // add weapon GUI objects
            tk2dBaseSprite parentSprite = m_guiActiveWeapon.GetComponentInChildren<tk2dBaseSprite>();
            Transform parentTransform = null;
            if (parentSprite != null)
                parentTransform = parentSprite.transform;

            // The clones take their world position and render layer from the wait element when it
            // is set, otherwise from the first tk2dBaseSprite found under the GUI element. If
            // neither exists, the origin and layer 0 are used.
            if (m_guiActiveWeapon_Wait != null)
            {
                weaponTargetingPosition = m_guiActiveWeapon_Wait.transform.position;
                weaponTargetingLayer = m_guiActiveWeapon_Wait.gameObject.layer;
            }
            else if (parentTransform != null)
            {
                weaponTargetingPosition = parentTransform.transform.position;
                weaponTargetingLayer = parentTransform.gameObject.layer;
            }

            if (m_Weapons != null)
            {
                m_guiWeaponObject = new Dictionary<int, GameObject>();

                foreach (CCCWeapon weapon in m_Weapons)
                {
                    // The clone copies the weapon's whole hierarchy, including the shine effects
                    // that InitEffectObjects attached.
                    GameObject guiActiveWeapon = (GameObject)UnityEngine.Object.Instantiate(weapon.gameObject, weaponTargetingPosition, weapon.transform.rotation);

                    if (guiActiveWeapon != null)
                    {
                        List<GameObject> removableEffectParents = new List<GameObject>();

                        for (int i = 0; i < guiActiveWeapon.transform.childCount; i++)
                        {
                            Transform child = guiActiveWeapon.transform.GetChild(i);
                            if (child.name == "EffectParent")
                                removableEffectParents.Add(child.gameObject);
                        }


                        // Children are collected first and destroyed afterwards, so the child loop
                        // runs over an unchanged hierarchy. Unity removes destroyed objects at the
                        // end of the frame.
                        foreach (GameObject effectParent in removableEffectParents)
                            UnityEngine.Object.Destroy(effectParent);

                        guiActiveWeapon.transform.parent = m_guiActiveWeapon.transform;
                        CUnityUtils.SetLayerRecursive(guiActiveWeapon, weaponTargetingLayer);

                        CUnityUtils.MakePixelPerfect(guiActiveWeapon);

                        float guiActiveWeaponScale = 0.58f;

                        tk2dSprite[] sprites = guiActiveWeapon.GetComponentsInChildren<tk2dSprite>();
                        if (sprites != null)
                        {
                            foreach (tk2dSprite sprite in sprites)
                            {
                                // Every sprite in the clone is shrunk to 58% of its size.
                                sprite.scale *= guiActiveWeaponScale;
                            }
                        }

                        Camera weaponSelectionCam = m_guiActiveWeapon.GetCamera();

                        float _orthographicSize = 384.0f;
                        if (weaponSelectionCam != null)
                            _orthographicSize = weaponSelectionCam.orthographicSize;

                        // Worked example: without a camera, the size passed in is 384*0.58 =
                        // 222.72. The last argument is true for every player type except
                        // eOpponent.
                        Vector3 weaponCenterPos = CCCFortressManager.Instance.GetComponentCenterPosition(weapon, _orthographicSize * guiActiveWeaponScale, m_PlayerType != PlayerType.eOpponent);

                        guiActiveWeapon.transform.localPosition = weaponCenterPos + new Vector3(-8.0f, -11.0f, -5.0f);

                        // WeaponIndex values must be unique, because Dictionary.Add throws on a
                        // duplicate key.
                        m_guiWeaponObject.Add(weapon.WeaponIndex, guiActiveWeapon);

                        CUnityUtils.SetGameObjectVisibleRenderer(guiActiveWeapon, false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shows the premium fire count and switches between the buy button (count 0 or less) and the
    /// fire button (count above 0). It requires CGameManager.Instance to exist.
    /// </summary>
    public void UpdateGuiTextPremiumFireOption()
    {
        if (m_guiPremiumFireOptionTextBox != null)
        {
            m_guiPremiumFireOptionTextBox.Text = CGameManager.Instance.PremiumFireOption.ToString();    
        }

        if (CGameManager.Instance.PremiumFireOption <= 0)
        {
            if (m_guiPremiumFireOptionBuyButton != null)
            {
                m_guiPremiumFireOptionBuyButton.Enabled = true;
                m_guiPremiumFireOptionBuyButton.RenderActive = true;
            }

            if (m_guiPremiumFireOptionButton != null)
            {
                m_guiPremiumFireOptionButton.Enabled = false;
                m_guiPremiumFireOptionButton.RenderActive = false;
            }
        }
        else
        {
            if (m_guiPremiumFireOptionBuyButton != null)
            {
                m_guiPremiumFireOptionBuyButton.Enabled = false;
                m_guiPremiumFireOptionBuyButton.RenderActive = false;
            }

            if (m_guiPremiumFireOptionButton != null)
            {
                m_guiPremiumFireOptionButton.Enabled = true;
                m_guiPremiumFireOptionButton.RenderActive = true;
            }
        }
    }

    /// <summary>
    /// Redraws the ammo bar and text from the shared player info; does nothing useful until
    /// InitGuiElementAddAmmo has created them.
    /// </summary>
    public void UpdateGuiTextPremiumAmmo()
    {
        CCCMenuPlayerInfoLogic.UpdateAmmoFillbar(m_AmmoBar, m_AmmoText);
    }

    public bool ActiveWeaponReady()
    {
        return (m_ActiveWeaponScript != null && m_ActiveWeaponScript.WeaponStatus == WeaponStatus.eReady);
    }

    public virtual void UpdateGuiElementActiveWeapon()
    {
        UpdateGuiElementActiveWeapon(m_ActiveWeaponScript);
    }

    /// <summary>
    /// Hides every weapon clone and shows only the one for _weapon. That weapon's index must be a
    /// key in m_guiWeaponObject, otherwise the lookup throws.
    /// </summary>
    public virtual void UpdateGuiElementActiveWeapon( CCCWeapon _weapon )
    {
        if (_weapon != null && m_guiActiveWeapon != null && m_guiWeaponObject != null)
        {
            foreach (GameObject guiWeapon in m_guiWeaponObject.Values)
                CUnityUtils.SetGameObjectVisibleRenderer(guiWeapon, false);

            CUnityUtils.SetGameObjectVisibleRenderer(m_guiWeaponObject[_weapon.WeaponIndex], true);

            if (m_guiActiveWeapon_Wait != null)
            {
                if (_weapon.WeaponStatus == WeaponStatus.eReloading)
                {
                    m_guiActiveWeapon_Wait.RenderActive = true;
                    m_guiActiveWeapon_Wait.Enabled = true;
                }
                else
                {
                    m_guiActiveWeapon_Wait.RenderActive = false;
                    m_guiActiveWeapon_Wait.Enabled = false;
                }
            }
        }
    }

    // init gui element buff buttons
    protected virtual void InitGuiBuffElements()
    {
        if (m_guiBuffElements != null)
        {
            int layer = 0;
            // The layer comes from the first child sprite, falling back to the element's own
            // layer, so the buff icons render with the buttons.
            tk2dSprite[] sprites = m_guiBuffElements.GetComponentsInChildren<tk2dSprite>();
            if (sprites != null && sprites.Length > 0)
            {
                layer = sprites[0].gameObject.layer;
            }
            else
            {
                layer = m_guiBuffElements.gameObject.layer;
            }

            int buffButtonCount = m_guiBuffElements.transform.childCount;
            // Only three button slots exist. A postfix that is not a number, or a number outside 0
            // to 2, throws inside the try and is logged instead of stopping the loop.
            Transform[] buffButtonTransforms = new Transform[3];

            for (int i = 0; i < buffButtonCount; i++)
            {
                Transform child = m_guiBuffElements.transform.GetChild(i);

                if (child.name.Contains("Btn_Buff"))
                {
                    string buffButtonIndex = CUnityUtils.GetPostfix(child.name, '_');

                    try
                    {
                        int buffButtonIdx = Convert.ToInt32(buffButtonIndex);

                        buffButtonTransforms[buffButtonIdx] = child;
                    }
                    catch (Exception)
                    {
                        CDralaviaDebug.LogError("Buff Button Index Error");
                    }
                }
            }

            if (m_buffObjects != null && m_buffObjects.Length > 0)
            {
                for (int i = 0; i < m_buffObjects.Length; i++)
                {
                    // Only buff slots 0 to 2 have a button array entry, so any further buff
                    // objects stay where they are.
                    if (buffButtonTransforms.Length > i)
                    {
                        if (m_buffObjects[i] != null)
                        {
                            // move to child gui buff element
                            m_buffObjects[i].transform.parent = buffButtonTransforms[i].transform;
                            // A z of -3 places the icon in front of the button's own images.
                            m_buffObjects[i].transform.localPosition = new Vector3(0.0f, 0.0f, -3.0f);

                            CUnityUtils.SetLayerRecursive(m_buffObjects[i].gameObject, layer);

                            // A buff the fortress cannot use is shown brightened and its button is
                            // disabled, using the same look as a used buff.
                            if (!CheckPossibleBuff(m_buffObjects[i]))
                            {
                                SetGuiBuffElementNoAction(i);
                            }

                            m_buffObjects[i].BGImage = CUnityUtils.FindScript<CGuiImage>(buffButtonTransforms[i].gameObject, "Image_Powerup_BG");
                        }
                        else
                        {
                            CGuiButton _guiButton = buffButtonTransforms[i].GetComponent<CGuiButton>();

                            if (_guiButton != null)
                            {
                                _guiButton.Enabled = false;
                            }
                            
                            buffButtonTransforms[i].gameObject.SetActive(false);
                        }
                    }
                }
            }
            else
            {
                // With no buff objects at all, all three buttons are disabled and hidden.
                for (int i = 0; i < buffButtonTransforms.Length; i++)
                {
                    CGuiButton _guiButton = buffButtonTransforms[i].GetComponent<CGuiButton>();

                    if (_guiButton != null)
                    {
                        _guiButton.Enabled = false;
                    }
                    
                    buffButtonTransforms[i].gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Decides whether a buff can apply to this fortress. Shield buffs need a passive-defence
    /// component whose name contains "shield", and each ammo buff needs a weapon of its ammo
    /// category. Any other buff name counts as possible. Null components leave no shield and no
    /// categories.
    /// </summary>
    protected bool CheckPossibleBuff(CCCBuffObject _buffObject)
    {
        if (_buffObject == null)
            return false;

        bool hasShield = false;
        List<AmmoCategory> hasAmmoCategories = new List<AmmoCategory>();

        if (m_Components != null)
        {
            foreach (var comp in m_Components)
            {
                // Each component is checked as a shield first. Only components that are not
                // shields can add an ammo category, and a weapon counts only when GetWeaponType
                // succeeds.
                if (comp.ComponentFull.Category == ComponentCategory.ePassiveDefense
                    && comp.ComponentFull.GameObjectName.ToLower().Contains("shield"))
                {
                    hasShield = true;
                }
                else
                {
                    AmmoCategory ammoCategory;
                    if (comp.ComponentFull.Category == ComponentCategory.eWeapon
                         && CCCFortressManager.Instance.GetWeaponType(comp, out ammoCategory))
                    {
                        hasAmmoCategories.Add(ammoCategory);
                    }
                }
            }
        }

        bool possible = true;

        if (_buffObject.Buff.BuffName == "Buff_Shd_1"
            || _buffObject.Buff.BuffName == "Buff_Shd_2"
            || _buffObject.Buff.BuffName == "Buff_Shd_3")
        {
            if (!hasShield)
                possible = false;
        }
        else if (_buffObject.Buff.BuffName == "Buff_Mun_Dra_1")
        {
            if (!hasAmmoCategories.Contains(AmmoCategory.eMagician))
                possible = false;
        }        
        else if (_buffObject.Buff.BuffName == "Buff_Mun_Can_1")
        {
            if (!hasAmmoCategories.Contains(AmmoCategory.eCannon))
                possible = false;
        }
        else if (_buffObject.Buff.BuffName == "Buff_Mun_Cat_1")
        {
            if (!hasAmmoCategories.Contains(AmmoCategory.eCatapult))
                possible = false;
        }
        else if (_buffObject.Buff.BuffName == "Buff_Mun_Mag_1")
        {
            if (!hasAmmoCategories.Contains(AmmoCategory.eMagicCatapult))
                possible = false;
        }

        return possible;
    }

    /// <summary>
    /// Shows a slot as used. It first applies the no-action state (bright colour, disabled button),
    /// then starts a timer for shield-type buffs, and finally greys the icon to 0.5.
    /// </summary>
    protected void SetGuiBuffElementUsed(int _buffIdx)
    {
        if (m_buffObjects == null || m_buffObjects.Length <= _buffIdx || m_buffObjects[_buffIdx] == null)
            return;

        SetGuiBuffElementNoAction(_buffIdx);
        
        if (m_buffObjects[_buffIdx].Buff.BuffName.Equals(CCCBuffManager.BuffShield_DragonMage)
            || m_buffObjects[_buffIdx].Buff.BuffName.Equals(CCCBuffManager.BuffShield_CannonCatapult)
            || m_buffObjects[_buffIdx].Buff.BuffName.Equals(CCCBuffManager.BuffShield_All))
        {
            m_buffObjects[_buffIdx].StartTimer(CCCBuffManager.BuffShield_Duration, Color.white);
        }
        else if (m_buffObjects[_buffIdx].Buff.BuffName.Equals(CCCBuffManager.BuffShieldGlobal_Defense))
        {
            // Falls back to 15 seconds when no base configuration exists. The defence timer is
            // black and the offence timer below is blue.
            float buffShieldGlobalDuration = 15.0f;

            if (CCCBaseConfiguration.Instance != null)
            {
                buffShieldGlobalDuration = CCCBaseConfiguration.Instance.BuffShieldGlobalDuration;
            }

            m_buffObjects[_buffIdx].StartTimer(buffShieldGlobalDuration, new Color(0.0f, 0.0f, 0.0f));
        }
        else if (m_buffObjects[_buffIdx].Buff.BuffName.Equals(CCCBuffManager.BuffShieldGlobal_Offense))
        {
            float buffShieldGlobalDuration = 15.0f;

            if (CCCBaseConfiguration.Instance != null)
            {
                buffShieldGlobalDuration = CCCBaseConfiguration.Instance.BuffShieldGlobalDuration;
            }

            m_buffObjects[_buffIdx].StartTimer(buffShieldGlobalDuration, new Color(0.0f, 0.0f, 1.0f));
        }

        // make lighter
        if (m_buffObjects != null && _buffIdx < m_buffObjects.Length && m_buffObjects[_buffIdx] != null)
        {
            // This 0.5 tint overrides the 0.9 tint set by SetGuiBuffElementNoAction just above.
            m_buffObjects[_buffIdx].SetVertexColorOverride(new Color(0.5f, 0.5f, 0.5f, 0.5f));
        }
    }

    /// <summary>
    /// Brightens the icon to 0.9 and disables its button. The button is looked up on the icon's
    /// transform parent, so this needs the parenting done in InitGuiBuffElements.
    /// </summary>
    protected void SetGuiBuffElementNoAction(int _buffIdx)
    {
        if (m_buffObjects == null || m_buffObjects.Length <= _buffIdx || m_buffObjects[_buffIdx] == null)
            return;

        // make brighter
        if (m_buffObjects != null && _buffIdx < m_buffObjects.Length && m_buffObjects[_buffIdx] != null)
        {
            m_buffObjects[_buffIdx].SetVertexColorOverride(new Color(0.9f, 0.9f, 0.9f, 0.9f));
        }

        // deactivate collider of buffButton
        CGuiButton buffButton = m_buffObjects[_buffIdx].transform.parent.GetComponent<CGuiButton>();

        if (buffButton != null)
        {
            // The button is put into the INACTIVE state and disabled, so it no longer responds to
            // taps.
            buffButton.NextState = CStateObjects.EState.INACTIVE;
            buffButton.Enabled = false;
        }
    }

    // activate selection gui of the given weapon, deactivate all others
    private void ActivateSelectionGui(CCCWeapon _weapon)
    {
        // Hides the arrow and shine of every other weapon, then shows this weapon's arrow and
        // plays its selection animation. With null, it only hides everything.
        if (m_Weapons != null)
        {
            DeactivateSelectionGui(_weapon);

            if (_weapon != null)
            {
                CUnityUtils.SetGameObjectVisible(_weapon.SelectionArrow, true);

                if (_weapon.SelectionAnimation != null)
                {
                    _weapon.SelectionAnimation.Play();
                }
            }
        }
    }

    // deactivate all selection shine gui effects
    private void DeactivateSelectionGui(CCCWeapon _ignoreWeapon)
    {
        // Each weapon's SelectionShine is deactivated without a null check. This relies on
        // InitEffectObjects having created a shine for every weapon.
        foreach (CCCWeapon weapon in m_Weapons)
        {
            // deact all, but not _ignoreWeapon
            if (_ignoreWeapon == null || weapon != _ignoreWeapon)
            {
                CUnityUtils.SetGameObjectHide(weapon.SelectionArrow);
                weapon.SelectionShine.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Hides the selection arrow and shine of every weapon.
    /// </summary>
    public void DeactivateSelectionGui()
    {
        DeactivateSelectionGui(null);
    }

    /// <summary>
    /// Also turns off every weapon's reload bar and life bar, on top of the selection effects.
    /// </summary>
    public void DeactivateGuiElements()
    {
        DeactivateSelectionGui();

        foreach (CCCWeapon _weapon in m_Weapons)
        {
            _weapon.ActivateReloadbar(false);
            _weapon.DeactivateLifebar();
        }
    }

    public override void SetAllWeaponLocked(WeaponStatus _status)
    {
        base.SetAllWeaponLocked(_status);

        // Returns to ready clear the last bullet, so LastBullet only refers to a shot fired since
        // then.
        if (_status == WeaponStatus.eReady)
            LastBullet = null;
    }
}
