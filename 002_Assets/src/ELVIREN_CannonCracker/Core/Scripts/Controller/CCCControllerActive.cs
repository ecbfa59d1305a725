/*
 * Drives one side's weapon selection during a match and owns that side's enemy AI.
 * OnStartController creates the AI with the game manager's AI level, or level 1 without one, and
 * switches it off in certain trainings and early tutorial levels. OnUpdateController then ticks
 * the AI each frame and picks a new weapon whenever none is selected or the selected one is
 * destroyed. Successful shots can trigger the same switch. Switching walks the weapon array in
 * order, skipping destroyed or reloading weapons. When nothing is loaded it falls back to the
 * weapon closest to reloaded.
 */
using System;
using UnityEngine;


public class CCCControllerActive : CCCController
{
    /// <summary>
    /// Assigning through ActiveWeaponScript resets the old weapon's tint and animation; writing
    /// this field directly, as OnStartController does, skips that.
    /// </summary>
    protected CCCWeapon m_ActiveWeaponScript = null;

    protected CCCEnemyAIController m_EnemyAI = null;

    /// <summary>
    /// When true, Shoot moves the selection on after every shot that produced ammo.
    /// </summary>
    protected Boolean m_bAutoSwitchWeaponOption = true;

    //was standard -> just search after switching weapon
    protected Boolean m_bSearchNextReloadedWeaponOption = true;

    protected int m_iSwitchCount = 10;

    public Boolean AutoSwitchWeaponOption
    {
        get { return m_bAutoSwitchWeaponOption; }
        set { m_bAutoSwitchWeaponOption = value; }
    }

    public Boolean SearchNextReloadedWeaponOption
    {
        get { return m_bSearchNextReloadedWeaponOption; }
        set { m_bSearchNextReloadedWeaponOption = value; }
    }

    public virtual CCCWeapon ActiveWeaponScript
    {
        get { return m_ActiveWeaponScript; }
        // The current weapon's tint goes back to white on every assignment, even when the same
        // weapon is assigned again; the idle animation and the swap itself happen only when the
        // weapon changes.
        set
        {
            //check for pointer remove selection
            if (m_ActiveWeaponScript != null)
                m_ActiveWeaponScript.SetVertexColor(Color.white);

            if (m_ActiveWeaponScript != value)
            {
                //remove old selection
                if (m_ActiveWeaponScript != null)
                    m_ActiveWeaponScript.StartWookaAnimation("idle", false);

                m_ActiveWeaponScript = value;
            }
        }
    }

    public CCCControllerActive(PlayerType _PlayerType, CCCMatchComponent[] _Components, CCCWeapon[] _Weapons, CCCBuff[] _Buffs) :
        base(_PlayerType, _Components, _Weapons, _Buffs)
    {
    }

    public CCCControllerActive(PlayerType _PlayerType, CCCComponent[] _BaseComponents, CCCBasePlayerBuff[] _BaseBuffs) :
        base(_PlayerType, _BaseComponents, _BaseBuffs)
    {
    }

    public CCCControllerActive(PlayerType _PlayerType, GameObject _coreComponentObject, CCCBasePlayerBuff[] _BaseBuffs) :
        base(_PlayerType, _coreComponentObject, _BaseBuffs)
    {
    }

    public override void OnStartController()
    {
        base.OnStartController();

        m_ActiveWeaponScript = null;

        if (CGameManager.Instance != null)
        {
            m_EnemyAI = new CCCEnemyAIController(CGameManager.Instance.AILevel, this);
        }
        else
        {
            CDralaviaDebug.LogWarning("gamemanager null. AILevel = 1");
            m_EnemyAI = new CCCEnemyAIController(1, this);
        }

        // The AI stays inactive in the Wookas, WookasWithWalls and FortressDeactivatedAI
        // trainings, and on levels 1 and 2 while the base tutorial runs; in every other case it is
        // switched on.
        if ((CCCTutorialManager.Training
                && CCCTutorialManager.TrainingType == TrainingType.Wookas)
            || (CCCTutorialManager.Training
                && CCCTutorialManager.TrainingType == TrainingType.WookasWithWalls)
            || (CCCTutorialManager.Training
                && CCCTutorialManager.TrainingType == TrainingType.FortressDeactivatedAI)
            || (CCCTutorialManager.Instance != null
                && CCCTutorialManager.Instance.IsBaseTutorialActive()
                && (CGameManager.Instance.Field.LevelIndex == 1
                || CGameManager.Instance.Field.LevelIndex == 2)))
        {
            m_EnemyAI.Active = false;
        }
        else
        {
            m_EnemyAI.Active = true;
        }
    }

    public override void OnUpdateController(float aTimeElapsed)
    {
        base.OnUpdateController(aTimeElapsed);
        m_EnemyAI.OnUpdate(aTimeElapsed);
        // Covers both the null selection left by OnStartController and a weapon destroyed since
        // the last frame.
        if(ActiveWeaponScript == null || ActiveWeaponScript.ComponentStatus == ComponentStatus.Destroyed)
		{
			SwitchWeapon();
		}
    }

    ~CCCControllerActive()
    {
        if (m_EnemyAI != null)
            m_EnemyAI.Active = false;
    }

    public override CCCAmmo Shoot(int _WeaponIdx, float _Angle, float _Power, int _MovableObjectIdx, bool _boosted)
    {
        CCCAmmo shootAmmo = base.Shoot(_WeaponIdx, _Angle, _Power, _MovableObjectIdx, _boosted);

        // A null result means no shot happened, so the selection is left unchanged.
        if (shootAmmo != null)
        {
			if(m_bAutoSwitchWeaponOption)
			{
				SwitchWeapon();
			}
			return shootAmmo;
        }
        return null;
    }

    public override Boolean SetComponentDamage(int _componentIdx, int _damage)
    {
        if (base.SetComponentDamage(_componentIdx, _damage))
        {
            return true;
        }
        return false;
    }

    public Boolean CheckNonReloadWeapons()
    {
        if (Weapons != null)
        {
            for (int i = 0; i < Weapons.Length; i++)
            {
                if(Weapons[i] != null && Weapons[i].WeaponStatus == WeaponStatus.Loaded && Weapons[i].ComponentStatus == ComponentStatus.Intact)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public void SetNonReloadWeapon()
    {
        if (Weapons != null)
        {
            for (int i = 0; i < Weapons.Length; i++)
            {

                // Every match is assigned in turn, so the last loaded intact weapon in the array
                // ends up selected.
                if (Weapons[i] != null && Weapons[i].WeaponStatus == WeaponStatus.Loaded && Weapons[i].ComponentStatus == ComponentStatus.Intact)
			    {
                    ActiveWeaponScript = Weapons[i];
			    }
            }
        }
    }

    public int SetNextReloadedWeapon()
    {
        int iWeaponIdx = 0;
        float fSmallestTime = -1.0f;
        if (Weapons != null && m_bSearchNextReloadedWeaponOption)
        {
            //find the weapon with the smallest CurrentReloadTime and set to ActiveWeaponScript
            for (int i = 0; i < Weapons.Length; i++)
            {
                if (Weapons[i] != null && Weapons[i].ComponentStatus == ComponentStatus.Intact)
                {
                    // -1 means nothing found yet; strict less-than keeps the earlier index on
                    // ties, e.g. reload times [3.0, 1.5, 1.5] select index 1.
                    if (fSmallestTime == -1.0f || Weapons[i].CurrentReloadTime < fSmallestTime)
                    {
                        iWeaponIdx = i;
                        fSmallestTime = Weapons[i].CurrentReloadTime;
                    }
                }
            }
            // If no weapon is intact, iWeaponIdx is still 0 and Weapons[0] is selected whatever
            // its state.
            ActiveWeaponScript = Weapons[iWeaponIdx];
        }
        // Returns 0 without touching the selection when Weapons is null or the search option is
        // off.
        return iWeaponIdx;
    }

    public void SetActiveWeapon(int _iWeaponIdx)
    {
        ActiveWeaponScript = Weapons[_iWeaponIdx];
    }

    public void SwitchWeapon()
    {
        SwitchWeapon(SwitchType.NEXT, false, 0);
    }

    public void SwitchWeapon(Boolean _force)
    {
        SwitchWeapon(SwitchType.NEXT, _force, 0);
    }

    private void SwitchWeapon(SwitchType _type, Boolean _force, int _count)
    {
        // Bounds the recursion: calls with counts 0 through 10 proceed, so at most eleven passes
        // run.
        if (_count > 10)
            return;

        _count++;

        Boolean bFoundWeapon = CheckForWeapons();
        
        // Cycles only when some weapon is loaded and intact, or when forced; otherwise control
        // drops to the reload-time search below.
        if (bFoundWeapon &&(CheckNonReloadWeapons() || _force))
        {
            int iActiveWeaponIdx = 0;

            if (ActiveWeaponScript != null)
                iActiveWeaponIdx = ActiveWeaponScript.WeaponIndex;

            int iNextWeaponIdx = 0;

            if (_type == SwitchType.NEXT)
            {
                // Wraps around, e.g. active index 2 of 3 weapons gives 0.
                iNextWeaponIdx = (iActiveWeaponIdx + 1) % Weapons.Length;
            }
            else
            {
                iNextWeaponIdx = (iActiveWeaponIdx - 1) % Weapons.Length;
            }

            ActiveWeaponScript = Weapons[iNextWeaponIdx];

			// Landing on a destroyed weapon, or on a reloading one when not forced, retries the
			// following index, but only while a loaded intact weapon still exists to be reached.
			if(Weapons[iNextWeaponIdx].ComponentStatus == ComponentStatus.Destroyed || (Weapons[iNextWeaponIdx].WeaponStatus == WeaponStatus.Reloading && !_force))
			{
				if(CheckForWeapons() && CheckNonReloadWeapons())
				{
					SwitchWeapon(_type, _force, _count);
				}
			}
        }
        else
        {
            // No loaded weapon is available, so the intact weapon with the shortest remaining
            // reload is chosen.
            if (bFoundWeapon && m_bSearchNextReloadedWeaponOption)
            {
                SetNextReloadedWeapon();
            }
        }
    }
}
