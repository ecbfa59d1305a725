/*
 * Drives one computer-controlled player during a match from a per-frame OnUpdate. Each frame it
 * resolves the opponent and scene lazily, advances its timers, and on the action timer picks a
 * weapon from a sorted list, with lower intelligence widening the random pick. It then searches
 * for a launch angle whose simulated trajectory clears the scene colliders and applies random
 * error scaled by precision. The shot itself is fired after a short delay, and the ammo is polled
 * for a special-function trigger. Buffs are rolled on their own timer. Intelligence and precision
 * drift toward 1 over time, while wind changes and hit or miss callbacks lower precision and
 * weapon priorities.
 */
using UnityEngine;

using System.Collections.Generic;

/**
 * Computes the exact angles for different weapons, modifies the angles and powers randomly (precision) and shoots towards
 * the enemy's base.
 * */
public class CCCEnemyAIController
{

    /// <summary>
    /// Holds the most recently constructed controller, which GetInstance returns. A second AI
    /// instance replaces it.
    /// </summary>
    private static CCCEnemyAIController m_Instance;

	public CCCEnemyAIConfig m_Config;

	// Shows if the AI is controller and registered for user inputs
	public bool m_Active;

    public CCCControllerActive m_Controller;

	public CCCController m_OpponentController;

	public SceneCollisionDefinition m_Environment;

	// timing	
	public CTimer m_ActionTimer;
	public CTimer m_IntelligenceTimer;
	public CTimer m_ResetPriorityTimer;
	public CTimer m_GliderWindTimer;
    public CTimer m_CheckSpecialFunctionTimer;

	public CCCEnemyAIWeaponInfo[] m_WeaponInfo;
	public CCCEnemyAIWeaponInfo m_ActiveWeaponInfo;

	// for shooting
	public CTimer m_DelayedShotTimer;
	public bool m_DelayedShotWaiting;
	public bool m_DelayedShotBoosted;

	public bool m_UseSpecial;
    public CCCAmmo m_CurrentAmmo;
	public Vector3 m_AmmoApproxCollision;

	// AI attributes
	public float m_Intelligence;
	public float m_GlobalPrecision;
	public bool m_SetPrecisionNextShot;
	public float m_SetPrecisionNextShotValue;

	public float m_DistanceFactor;

    public List<CCCEnemyAIBuffInfo> m_BuffList;
    public int m_BuffCount;

    public CTimer m_BuffTimer;

	/** Source module constructor */

	public CCCEnemyAIController (int level, CCCControllerActive controller)
    {
		m_Instance = this;
		Init(level, controller);
	}

    public static CCCEnemyAIController GetInstance() {
        return m_Instance;
    }

	/// <summary>
	/// Rebuilds all per-level state, including timers, intelligence, precision, weapon records and
	/// the buff list, so any learned priorities or precision are discarded. It also leaves the AI
	/// inactive.
	/// </summary>
	protected void Init(int level, CCCControllerActive controller)
    {
		m_Controller = controller;

		m_Config = new CCCEnemyAIConfig (level);

		m_Active = false;
		m_ActionTimer = new CTimer (m_Config.ActionTimer);
		m_IntelligenceTimer = new CTimer (m_Config.IntelligenceTimer);
		m_ResetPriorityTimer = new CTimer (m_Config.ResetPrioTimer);
		m_GliderWindTimer = new CTimer (m_Config.GliderWindTimer);
		m_DelayedShotTimer = new CTimer (m_Config.ShotDelayTimer);
        m_CheckSpecialFunctionTimer = new CTimer (m_Config.CheckSpecialFunctionTimer);

		m_BuffTimer = new CTimer (m_Config.BuffTimer);

		m_Intelligence = m_Config.IntelligenceStartValue;
		m_GlobalPrecision = m_Config.GlobalPrecisionStartValue;
		m_DistanceFactor = 1;
		m_SetPrecisionNextShot = false;

		// With no weapons the array is empty, so the sort, choice and priority loops simply do
		// nothing.
		m_WeaponInfo = new CCCEnemyAIWeaponInfo[m_Controller.Weapons != null ? m_Controller.Weapons.Length : 0];

		if (m_Controller.Weapons != null)
        {
			for (int i = 0; i < m_WeaponInfo.Length; i++)
            {
				m_WeaponInfo[i] = new CCCEnemyAIWeaponInfo(
					m_Controller.Weapons[i],
					m_Config.WeaponPrecisionStartValue
				);
			} // end for
		} // end if

		// Plain assignment replaces any handler already on these delegates, so only this
		// controller receives shot and wind notifications.
		m_Controller.OnLogAmmoShot = LogAmmoShot;
		if (CCCMatchManager.Instance != null)
			CCCMatchManager.Instance.OnWindChanged = OnWindChanged;

        m_BuffCount = 0;
        m_BuffList = CCCEnemyAIUtils.GetBuffsWithProbability(level);
	} // end function Init

	/// <summary>
	/// Init forces m_Active to false, so the previous flag is saved and restored through the Active
	/// property.
	/// </summary>
	public void SetLevel(int level)
    {
		bool active = m_Active;

		Init(level, m_Controller);

		this.Active = active;
	} // end function SetLevel

	/// <summary>
	/// The opponent is whichever of the two players this controller is not. Once found, it is
	/// cached and never looked up again.
	/// </summary>
	protected void SetOpponent() {
		if (m_OpponentController == null)
        {
			if (m_Controller.Player == PlayerType.Player_0)
            {
				m_OpponentController = CGameManager.MatchManager.GetController(PlayerType.Player_1);
			}
            else
            {
                m_OpponentController = CGameManager.MatchManager.GetController(PlayerType.Player_0);
			}

			if (m_OpponentController != null) {
				// Normalises aim randomness to fortress spacing. Fortresses 520 units apart give
				// 0.5, halving the angle error in AdjustWeapon, while 130 apart gives 2.
				m_DistanceFactor = 260.0f / (Mathf.Abs (m_OpponentController.PlayerFortress.transform.position.x - m_Controller.PlayerFortress.transform.position.x));
			}
		}
	} // end function SetOpponent

	protected void SetEnvironment() {
		m_Environment = CGameManager.MatchManager.SceneEnvironment;
	} // end function SetEnvironment

	/**
	 * Does the timing and checks if an action (shooting) should be done
	 * Ever CccEnemyAIAttributes.ActionTimer seconds a shot can be initialized.
	 */
	public void OnUpdate(float timeElapsed) {
		// Nothing runs, not even the timers, until the AI is active and the opponent and
		// environment can be resolved.
		if (!CheckForDependencies ()) {
			return;
		}

		if (!CGameManager.MatchManager.MatchStart)
        {
            return;
        }

		// Update timers
		m_ActionTimer.Update (timeElapsed);
		m_IntelligenceTimer.Update (timeElapsed);
		m_ResetPriorityTimer.Update (timeElapsed);
		m_GliderWindTimer.Update (timeElapsed);

		// Check is used rather than CheckAndReset, so the reset can be withheld while a delayed
		// shot is still pending. In that case no new weapon is chosen either.
		if (m_ActionTimer.Check ())
        {
			bool resetTimer = true;

            if (m_DelayedShotWaiting == true)
            {
                resetTimer = false;
            }

			// Shoot is only called once ChooseWeapon has confirmed an idle, working active weapon.
			if (resetTimer && ChooseWeapon())
            {
				Shoot ();
			}

			if (resetTimer == true)
            {
				m_ActionTimer.Reset ();
			}
		}

		if (m_IntelligenceTimer.CheckAndReset ()) {
			// Each tick shrinks the gap to 1 by (F-1)/F. With F = 1.1, an intelligence of 0.5
			// becomes (0.05 + 1) / 1.1 ≈ 0.955.
			m_Intelligence = ((m_Config.IntelligenceFactor - 1) * m_Intelligence + 1) / m_Config.IntelligenceFactor;
		}

		// Non-artillery priorities are reset on this timer. Artillery priorities are reset only by
		// hits in LogAmmoShot or by the glider wind timer in OnWindChanged.
		if (m_ResetPriorityTimer.CheckAndReset ()) {
			foreach (CCCEnemyAIWeaponInfo info in m_WeaponInfo) {
				if (info.Weapon.ComponentFull.WeaponCategory != WeaponCategory.Artillery) {
					info.ResetPriority();
				}
			}
		}

		// The shot queued by Shoot is fired once the delay timer expires. It uses the weapon
		// chosen then and its boosted flag, and the returned ammo is kept for special-function
		// polling.
		if (m_DelayedShotWaiting == true) {
			m_DelayedShotTimer.Update(timeElapsed);
			if (m_DelayedShotTimer.CheckAndReset ()) {
				m_DelayedShotWaiting = false;
				m_CurrentAmmo = m_Controller.Shoot (m_ActiveWeaponInfo.Weapon.WeaponIndex, m_DelayedShotBoosted);
			}
		}

		// Polling only starts once the delayed shot has produced ammo. After a single activation
		// request the flag is cleared, so the request is sent at most once per shot.
		if (m_UseSpecial && m_CurrentAmmo != null) {
			m_CheckSpecialFunctionTimer.Update(timeElapsed);
			if (m_CheckSpecialFunctionTimer.CheckAndReset ()) {
				if (CheckSpecialFunction ()) {
                    int playerId = CCCMatchManager.Instance.GetPlayerId(m_Controller.Player);
                    int objectIdx = m_CurrentAmmo.MovableObjectIdx;
					CCCMatchManager.Instance.HostRequestActivateAmmoSpecialFunction(playerId, objectIdx, m_CurrentAmmo.transform.position);
					m_UseSpecial = false;
				} // end if
			} // end if
		} // end if

        // The buff timer only advances while the level is high enough and unused buff slots and
        // list entries remain. Once BuffCount buffs have fired, buff handling stops for the match.
        if (m_Config.Level >= m_Config.BuffMinLevel && m_BuffCount < m_Config.BuffCount && m_BuffList.Count > m_BuffCount)
        {
			m_BuffTimer.Update(timeElapsed);
			// Each timer expiry is one independent roll, succeeding with probability
			// BuffProbability.
			if (m_BuffTimer.CheckAndReset () && Random.Range(0f, 1f) < m_Config.BuffProbability)
			{
                CCCEnemyAIBuffInfo info = GetNextBuff();
                if (info != null)
                {
                    ++m_BuffCount;
                    info.Used = true;
                    CGameManager.MatchManager.HostRequestActivateGeneralBuff(CCCMatchManager.Instance.GetPlayerId(m_Controller.Player), info.Name, m_Controller.ActiveWeaponScript.WeaponIndex, -1);
                } // end if
			} // end if
		} // end if
	} // end function OnUpdate

	/**
	 * Checks if there is a module dependency that is null
	 * */
	protected bool CheckForDependencies() {
		// Returning false makes OnUpdate skip the whole frame. The opponent and environment are
		// retried on every call until they resolve.
		if (m_Controller == null) {
			CDralaviaDebug.LogError("CCCEnemyAIController.m_Controller == null");
			return false;
		}

		if (!m_Active || CGameManager.MatchManager == null) {
			return false;
		}

		if (m_OpponentController == null) {
			SetOpponent ();
			if (m_OpponentController == null){
				return false;
			}
		}

		if (m_Environment == null) {
			SetEnvironment();
			if (m_Environment == null) {
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Matches by the weapon's own WeaponIndex, not by array position, because the array is
	/// re-sorted in ChooseWeapon.
	/// </summary>
	protected CCCEnemyAIWeaponInfo GetWeaponInfoForIndex(int idx) {
		foreach (CCCEnemyAIWeaponInfo info in m_WeaponInfo) {
			if (info != null && info.Weapon.WeaponIndex == idx) {
				return info;
			}
		}
		return null;
	}

	/// <summary>
	/// Accepts the controller's active weapon only when it is intact and idle. It re-points
	/// m_ActiveWeaponInfo whenever the active weapon has changed.
	/// </summary>
	protected bool CheckCurrentWeapon() {
		CCCWeapon weapon = m_Controller.ActiveWeaponScript;

		if (weapon != null && weapon.ComponentStatus == ComponentStatus.Ok && weapon.WeaponStatus == WeaponStatus.Idle)
        {
			if (m_ActiveWeaponInfo == null || m_ActiveWeaponInfo.Weapon != weapon)
            {
				m_ActiveWeaponInfo = GetWeaponInfoForIndex (weapon.WeaponIndex);
				if (m_ActiveWeaponInfo == null)
                {
					CDralaviaDebug.LogError ("AI Error: Current weapon not found in weapon list.");
				}
			}
			return true;
		}

		return false;
	}

	/**
	 * Decides which weapon to use next.
	 * The weapon's priority is multiplied by a random factor depending on the
	 * AI's intelligence.
	 */
	protected bool ChooseWeapon()
    {
		if (!m_Controller.CheckForWeapons () || !m_Controller.CheckNonReloadWeapons())
        {
			return false;
		} // end if

		// The sort order comes from the weapon info type's own comparison, and index 0 is the
		// entry the pick below favours.
		System.Array.Sort (m_WeaponInfo);

		// Random.Range with int arguments excludes the upper bound. Intelligence 1 always gives
		// index 0, while intelligence 0.5 with 5 weapons gives 1 + (int)2 = 3, so indices 0 to 2.
		int idx = Random.Range(0, 1 + (int)((1 - m_Intelligence) * (m_WeaponInfo.Length - 1)));

		// now a loop that decides which one to take
		for (int dir = -1; dir <= 1; dir += 2)
        {
			int pos = idx;
			bool found = false;
			while (pos < m_WeaponInfo.Length && pos >= 0)
            {
				CCCEnemyAIWeaponInfo current = m_WeaponInfo[pos];

				if (current != null && current.Weapon.ComponentStatus != ComponentStatus.Destroyed && current.Weapon.WeaponStatus != WeaponStatus.Attacking)
                {
					m_Controller.ActiveWeaponScript = current.Weapon;
					m_ActiveWeaponInfo = current;
					found = true;
					break;
				} // end if

				pos += dir;
			}
			if (found)
				break;
		} // end for

		return CheckCurrentWeapon();
	} // end function ChooseWeapon

	private GameObject ChooseTarget()
    {
		return m_OpponentController.PlayerFortress;
	} // end function ChooseTarget

	/**
	 * Sets angle and power of the current weapon depending on an optimal angle.
	 */
	private void Shoot()
    {
		// The only target is the opponent's fortress position.
		GameObject target = ChooseTarget ();

		float totalTimeUntilCollision;

		if (AdjustWeapon (target.transform.position, out totalTimeUntilCollision))
        {
			// After a wind change, the cut precision is raised back to at least the stored
			// midpoint before the usual improvement. For example, 0.8 cut to 0.4 recovers to 0.6.
			if (m_SetPrecisionNextShot == true) {
				m_GlobalPrecision = Mathf.Max(m_SetPrecisionNextShotValue, m_GlobalPrecision);
				m_SetPrecisionNextShot = false;
			} // end if

			// Each aimed shot moves both precisions toward 1 with the same formula as
			// intelligence.
			m_ActiveWeaponInfo.Precision = ((m_Config.WeaponPrecisionFactor - 1) * m_ActiveWeaponInfo.Precision + 1) / m_Config.WeaponPrecisionFactor;
			m_GlobalPrecision = ((m_Config.GlobalPrecisionFactor - 1) * m_GlobalPrecision + 1) / m_Config.GlobalPrecisionFactor;

			// Artillery is fired unboosted and every other category boosted. The same flag later
			// selects the gravity and speed factors in GetApproxCollision.
			m_DelayedShotBoosted = m_Controller.ActiveWeaponScript.ComponentFull.WeaponCategory != WeaponCategory.Artillery;

			m_DelayedShotWaiting = true;

			// The chance is the mean of the configured probability and intelligence, so 0.4 and
			// 0.8 give a 60% chance.
			m_UseSpecial = ((m_Config.SpecialFunctionProbability + m_Intelligence) / 2 > Random.Range(0f, 1f));
			// Cleared here so special-function polling waits for the ammo the delayed shot will
			// create.
			m_CurrentAmmo = null;
			if (m_UseSpecial && m_Controller.ActiveWeaponScript.AmmoBoostedData != null) {
				if (m_Controller.ActiveWeaponScript.AmmoBoostedData.AmmoCategory == AmmoCategory.Catapult || m_Controller.ActiveWeaponScript.AmmoBoostedData.AmmoCategory == AmmoCategory.Bomb || m_Controller.ActiveWeaponScript.AmmoBoostedData.AmmoCategory == AmmoCategory.Raider) {
					// A predicted impact point is only computed for these three categories, which
					// CheckSpecialFunction compares by distance. For other categories the previous
					// value is kept.
					m_AmmoApproxCollision = GetApproxCollision(totalTimeUntilCollision, m_DelayedShotBoosted);

					if (m_Debug) {
						Debug.DrawLine(m_AmmoApproxCollision - new Vector3(-25, 25), m_AmmoApproxCollision - new Vector3(25, -25), Color.red, 2.0f);
						Debug.DrawLine(m_AmmoApproxCollision - new Vector3(-25, -25), m_AmmoApproxCollision - new Vector3(25, 25), Color.red, 2.0f);
					}
				}
			}
		} else {
			// An unreachable target lowers this weapon's priority, so later sorts favour other
			// weapons. No shot is queued in this case.
			m_ActiveWeaponInfo.Priority *= m_Config.MissedTargetPrioFactor;
		}
	} // end function Shoot

	/**
	 * Calculates power and direction of the shot using mathematical formulas
	 */
	private bool AdjustWeapon(Vector2 target, out float totalTimeUntilCollision) {
		totalTimeUntilCollision = 0;
		CCCEnemyAIWeaponInfo info = m_ActiveWeaponInfo;
		CCCWeapon weapon = info.Weapon;

		// artillery is no guiding weapon - just fire
		if (weapon.ComponentFull.Base.WeaponCategory == WeaponCategory.Artillery) {
			return true;
		}

		bool moveGravity = true;

		if (m_Debug) {
			Debug.DrawLine(target - new Vector2(-25, 25), target - new Vector2(25, -25), Color.red, 2.0f);
			Debug.DrawLine(target - new Vector2(-25, -25), target - new Vector2(25, 25), Color.red, 2.0f);
		}

		// The horizontal distance is taken as positive, so the angle search works the same for
		// either side of the field.
		float dx = Mathf.Abs(target.x - weapon.AmmoSpawnPoint.transform.position.x);
		Vector2 toTarget = new Vector2(dx, target.y - weapon.AmmoSpawnPoint.transform.position.y);

		// gravity in weapon power. we assume the shot has been performed
		// as if under zero wind conditions. By adjusting by the factor
		// we can use zero-wind math, and then move to absolute coordinates
		// at the very end.
		float weaponGravity = 9.81f * CCCEnemyAIUtils.GetAmmoGravityFactor(weapon, moveGravity);

		// similarly, we need to factor in movement speed...
		float weaponSpeed = CCCEnemyAIUtils.GetAmmoSpeedFactor(weapon, moveGravity);

		// The start is the direct line-of-sight angle plus one step, but never below MinAngle. A
		// target 100 right and 100 up gives 45 + 2.5 = 47.5 degrees.
		float shootAngle = Mathf.Max(info.MinAngle, Mathf.Atan(toTarget.y / toTarget.x) * 180 / Mathf.PI + m_Config.AngleStepSize);
		float maxAngle = info.MaxAngle;

		// A start above the weapon's maximum, or a downward start, falls back to the stored
		// MinAngle.
		if (shootAngle > maxAngle || shootAngle < 0)
        {
			shootAngle = info.MinAngle;
		}

		float totalAngleShot = 0, totalPowerShot = 0;

		while (shootAngle < maxAngle)
        {
			if (!CUnityUtils.GetSpeedAndAngle(
				toTarget, 
				shootAngle, 
				maxAngle, 
				m_Config.AngleStepSize, 
				weapon.AdditionalPower,
				weapon.MaxPower,
				weapon.PowerAIMultiplicator,
				CCCMatchManager.Wind - new Vector2(0, weaponGravity),
				out totalAngleShot, 
				out totalPowerShot)) {
				return false;
			} // end if

			// A solution needing more than the weapon's power is treated as unreachable.
			if (totalPowerShot > weapon.MaxPower) {
				return false;
			} // end if

			// The launch vector is built the same way GetApproxCollision rebuilds it from the
			// weapon's angle and power.
			Vector3 targetPower = CUnityUtils.GetDirectionFromAngle(totalAngleShot, true) * (totalPowerShot + weapon.AdditionalPower) * weapon.PowerAIMultiplicator;

			totalTimeUntilCollision = CCCEnemyAIUtils.GetTimeAtTarget(toTarget, targetPower, weaponGravity, weaponSpeed, CCCMatchManager.Wind);

			Vector2[] trajectory = CCCEnemyAIUtils.GetTrajactory(weapon.AmmoSpawnPoint.transform.position, totalTimeUntilCollision, targetPower, weaponGravity, weaponSpeed, CCCMatchManager.Wind, m_Config.TrajectoryNumSteps);

			if (trajectory != null) {
				// Scene colliders are collected again on every iteration, and a scene without
				// general objects is tested against none.
				int collisionType = CUnityUtils.CheckForTrajectoryCollision(m_Environment.GeneralObjects != null ? m_Environment.GeneralObjects.GetComponentsInChildren<MeshCollider>() : new MeshCollider[0], trajectory);

				// Result 0 accepts the angle. Results 2, 1 and 3 raise the angle by one, two and
				// three steps respectively before retrying.
				if (collisionType == 0) {
					break;
				} else if (collisionType == 1) {
					shootAngle += 2 * m_Config.AngleStepSize;
				} else if (collisionType == 2) {
					shootAngle += 1 * m_Config.AngleStepSize;
				} else if (collisionType == 3) {
					shootAngle += 3 * m_Config.AngleStepSize;
				}
			} else {
				return false;
			} // end if
		} // end while

		// An angle pushed past the maximum means no clear path was found. Resetting MinAngle to 0
		// lets the next search start from the bottom again.
		if (shootAngle > maxAngle) {
			info.MinAngle = 0;
			return false;
		}

		info.MinAngle = totalAngleShot;
		AdjustWeapon (totalAngleShot, totalPowerShot, true);
		return true;
	}

	/// <summary>
	/// Blends global and weapon precision with weights 2:3 and applies one shared random factor, so
	/// angle and power err in the same direction. With precisions 0.5 and 0.8 the blend is 0.68,
	/// giving at most ±8 degrees at distance factor 1 and ±28.8% power.
	/// </summary>
	private void AdjustWeapon(float angle, float power, bool smooth) {
		float globalCount = m_Config.GlobalPrecisionCount;
		float weaponCount = m_Config.WeaponPrecisionCount;
		
		float totalPrecision = (globalCount * m_GlobalPrecision + weaponCount * m_ActiveWeaponInfo.Precision) / (globalCount + weaponCount);

		float randomFactor = Random.Range(-1.0f, 1.0f);
		float angleRandomHalf = m_DistanceFactor * m_Config.AngleRandomTotal * (1-totalPrecision);
		float powerRandomFactor = m_Config.PowerRandomFactor * (1-totalPrecision);

		angle += randomFactor * angleRandomHalf;
		power *= (1 + randomFactor * powerRandomFactor);

		CCCWeapon weapon = m_ActiveWeaponInfo.Weapon;
		// Only the angle is clamped to the weapon's limits. The randomised power is passed on as
		// is.
		angle = Mathf.Min(weapon.MaxAngle, Mathf.Max(weapon.MinAngle, angle));

		weapon.SetAngleSmooth(angle);
		weapon.SetShotPower(power);
	}

	/// <summary>
	/// Decides per ammo category whether to trigger the special function now. Glider casts a ray
	/// along its flight and Fire casts one straight down, each succeeding if an opponent fortress
	/// collider lies within twice its distance. Catapult, Bomb and Raider compare against the
	/// predicted impact point instead.
	/// </summary>
	private bool CheckSpecialFunction() {
		if (m_CurrentAmmo.AmmoData.AmmoCategory == AmmoCategory.Glider) {
			Collider[] targetColliders = GetOpponentCollider();

			Vector3 v = m_CurrentAmmo.Direction;
            Vector3 dir = v.normalized;

			// A zero flight direction normalises to the zero vector, so it is rejected here.
			if (dir.magnitude != 1) {
				return false;
			}

			Ray r = new Ray(m_CurrentAmmo.transform.position, m_CurrentAmmo.Direction.normalized);
			
			foreach (Collider targetCollider in targetColliders) {
				// Converting to Vector2 drops z, so the ray length limit uses only the x-y
				// distance.
				Vector2 v2 = m_CurrentAmmo.transform.position - targetCollider.transform.position;
				RaycastHit rh;
				if (targetCollider.Raycast(r, out rh, 2 * v2.magnitude)) {
					return true;
				}
			}
		} else if (m_CurrentAmmo.AmmoData.AmmoCategory == AmmoCategory.Fire) {
			Collider[] targetColliders = GetOpponentCollider();

			Ray r = new Ray(m_CurrentAmmo.transform.position, new Vector3(0, -1, 0));
			
			foreach (Collider targetCollider in targetColliders) {
				Vector2 v2 = m_CurrentAmmo.transform.position - targetCollider.transform.position;
				RaycastHit rh;
				if (targetCollider.Raycast(r, out rh, 2 * v2.magnitude)) {
					return true;
				}
			}
		} else if (m_CurrentAmmo.AmmoData.AmmoCategory == AmmoCategory.Catapult) {
			// z equal to -1 is the marker GetApproxCollision returns when no fortress hit was
			// predicted. Squared distances are compared, so 2000 is about 44.7 units.
			if (m_AmmoApproxCollision.z != -1) {
				Vector3 d = m_CurrentAmmo.transform.position - m_AmmoApproxCollision;

				if (d.sqrMagnitude < m_Config.SpecialFunctionCatapultDist) {
					return true;
				}
			}
		} else if (m_CurrentAmmo.AmmoData.AmmoCategory == AmmoCategory.Bomb || m_CurrentAmmo.AmmoData.AmmoCategory == AmmoCategory.Raider) {
			if (m_AmmoApproxCollision.z != -1) {
				Vector3 d = m_CurrentAmmo.transform.position - m_AmmoApproxCollision;

				// Squared distance 900 means within 30 units of the predicted impact.
				if (d.sqrMagnitude < m_Config.SpecialFunctionFireDist) {
					return true;
				}
			}
		}

		return false;
	}

	private Collider[] GetOpponentCollider() {
		return m_OpponentController.PlayerFortress.GetComponentsInChildren<Collider>();
	}

	/// <summary>
	/// Replays the launched shot in segments of flight time divided by TrajectoryNumSteps, covering
	/// twice the estimated flight time. It raycasts each segment against the opponent fortress
	/// colliders and returns the first hit point. For example, 3.4 s and 17 steps give 0.2 s
	/// segments up to 6.6 s.
	/// </summary>
	private Vector3 GetApproxCollision(float totalTimeUntilCollision, bool boosted) {
		Collider[] targetColliders = GetOpponentCollider();
        float steps = (totalTimeUntilCollision / m_Config.TrajectoryNumSteps);
	
		CCCWeapon weapon = m_ActiveWeaponInfo.Weapon;
		Vector3 sPos = m_ActiveWeaponInfo.Weapon.AmmoSpawnPoint.transform.position;
		Vector3 sPower = CUnityUtils.GetDirectionFromAngle (weapon.Angle, true) * (weapon.Power + weapon.AdditionalPower) * weapon.PowerAIMultiplicator;
		float gravity = 9.81f * CCCEnemyAIUtils.GetAmmoGravityFactor (weapon, boosted);
		float movingSpeed = CCCEnemyAIUtils.GetAmmoSpeedFactor (weapon, boosted);

		Vector3 lastPos = sPos;

		for (int i = 0; i < 2 * m_Config.TrajectoryNumSteps; ++i) {
			Vector3 newPos = CUnityUtils.GetTrajectoryPosition(sPos, sPower, steps * i, gravity, movingSpeed, CCCMatchManager.Wind);

			Vector3 dif = newPos - lastPos;
			Ray r = new Ray(lastPos, dif.normalized);

			foreach (Collider targetCollider in targetColliders) {
				RaycastHit rh;
				if (targetCollider.Raycast(r, out rh, dif.magnitude)) {
                    return rh.point;
				}
			}

			lastPos = newPos;
		}

        // z = -1 marks that no hit was found, and CheckSpecialFunction tests for it.
        return new Vector3(0, 0, -1);
	}

    /// <summary>
    /// Picks a buff by roulette over the list's probabilities, skipping used entries. Repair buffs
    /// are chosen only when something they can repair is damaged; otherwise the roll yields null.
    /// If the roll never goes negative because the probabilities sum below the draw, the last
    /// unused entry is taken instead.
    /// </summary>
    public CCCEnemyAIBuffInfo GetNextBuff() {
        float r = Random.Range(0f, 1f);

        int i = 0;
        for (; i < m_BuffList.Count; ++i) {
            r -= m_BuffList[i].Probability;
            // Once r is negative it stays negative, so a used entry passes the pick to the next
            // unused one. For example, probabilities 0.3 and 0.5 with r = 0.2 take entry 0, or
            // entry 1 if entry 0 is used.
            if (r < 0 && m_BuffList[i].Used == false) {
                bool useBuff = false;
                if (m_BuffList[i].Name == "Buff_Rep_2") {
                    foreach (CCCEnemyAIWeaponInfo info in m_WeaponInfo) {
                        // This repair buff is only worth using while some surviving weapon is
                        // below full hit points.
                        if (info.Weapon.ComponentStatus != ComponentStatus.Destroyed && info.Weapon.HpCurrent < info.Weapon.ComponentFull.Hp) {
                            useBuff = true;
                            break;
                        }
                    }
                } else if (m_BuffList[i].Name == "Buff_Rep_3") {
                    foreach (CCCMatchComponent component in m_Controller.Components) {
                        // This repair buff is only worth using while some surviving component
                        // other than the headquarters is damaged.
                        if (component.ComponentFull.Category != ComponentCategory.Hq && component.ComponentStatus != ComponentStatus.Destroyed && component.HpCurrent < component.ComponentFull.Hp) {
                            useBuff = true;
                            break;
                        }
                    }
                } else {
                    useBuff = true;
                }

                if (useBuff == true) {
                    return m_BuffList[i];
                } else {
                    return null;
                }
            }
        }

        // After a full pass without a pick, i equals Count, so this moves to the last entry for
        // the backward search.
        i--;
        while (i >= 0) {
            if (m_BuffList[i].Used == false) {
                return m_BuffList[i];
            }
            i--;
        }

        return null;
    }

	/// <summary>
	/// Called through the controller's shot-log delegate. A hit restores the weapon's priority and
	/// a miss scales it down. An artillery miss also scales every artillery weapon by 0.2 × factor,
	/// so the missing one ends at 0.1 × 0.5 = 0.05 of its priority with the default factor.
	/// </summary>
	public void LogAmmoShot(int weaponIdx, bool hit) {
		CCCEnemyAIWeaponInfo info = GetWeaponInfoForIndex (weaponIdx);

		if (info != null) {
			if (hit) {
				info.ResetPriority();
			} else {
				// A missed artillery shot that the AI didn't control will have impact on the global precision
				if (info.Weapon.ComponentFull.WeaponCategory == WeaponCategory.Artillery) {
					foreach (CCCEnemyAIWeaponInfo infoOther in m_WeaponInfo) {
						if (infoOther.Weapon.ComponentFull.WeaponCategory == WeaponCategory.Artillery) {
							infoOther.Priority *= 0.2f * m_Config.MissedTargetPrioFactor;
						}
					}
				}

				info.Priority *= m_Config.MissedTargetPrioFactor;
			}
		}
	}

	public void OnWindChanged(Vector2 delta) {
		// reset some variables that are dependant on the wind (set precision)
		m_SetPrecisionNextShot = true;
		// The multiplier p falls with the wind change but never below 0.5. A change of magnitude 5
		// gives 1/1.5 ≈ 0.667, and magnitude 10 or more gives 0.5.
		float p = Mathf.Max(1.0f / (1.0f + 0.1f * delta.magnitude), 0.5f);
		// Stores the midpoint between the old and the cut precision, restored in Shoot. Precision
		// 0.9 with p = 0.5 stores 0.675 and drops to 0.45.
		m_SetPrecisionNextShotValue = (1 + p) / 2 * m_GlobalPrecision;
		m_GlobalPrecision *= p;

		// This timer advances in OnUpdate but is only tested here, so the artillery rescale
		// happens on the first wind change after it expires.
		if (m_GliderWindTimer.CheckAndReset()) {
			foreach (CCCEnemyAIWeaponInfo info in m_WeaponInfo) {
				if (info.Weapon.ComponentFull.WeaponCategory == WeaponCategory.Artillery) {
					info.ResetPriority();
					// Strong wind makes artillery far less attractive. Half the maximum wind gives
					// 0.5^6 ≈ 0.016 of the reset priority.
					info.Priority *= Mathf.Pow(1.0f - CCCMatchManager.Wind.magnitude / CCCMatchManager.Instance.WindMax, 6);
				}
			}
		}
	}

    private static bool m_Debug = true;

	/// <summary>
	/// OnUpdate does nothing while this is false, because CheckForDependencies requires it.
	/// </summary>
	public bool Active {
		get { return m_Active; }
		set {
            m_Active = value;
		}
	}
} // end class CCCEnemyAIController
