/*
 * Adds interactive behaviour, chosen by InteractiveType, to the destructible object.
 * ObjectFallsDown uses the destructible logic unchanged. Other types send one interactive
 * collision request to the host when ammo touches them. The host's answer arrives once per object
 * through TriggerInteractiveAction, which grants a random coin bonus, launches a random flight, or
 * deals area damage; bonus and explosion objects are deleted. UpdatePosition advances the flight
 * each step. SetDelayExplosion arms a one-second timer that Update counts down before it sends
 * collision requests. Type None disables its collider and component at Awake.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("DRALAVIAGame/EnvironmentInteractive")]
public class CCCEnvironmentInteractive : CCCEnvironmentDestructible, IFlightObject
{
	public EnvironmentInteractiveType InteractiveType;

	/// <summary>
	/// Rotation per step and scale applied by UpdateFlight, set by the five-argument SetFlightData.
	/// </summary>
	protected float m_fFlightRotationAngle = 0f;
	protected float m_fFlightScale = 1f;
	/// <summary>
	/// Guard that lets TriggerInteractiveAction act only once.
	/// </summary>
	protected bool m_bTriggerInteractiveAction = false;
    protected PlayerType m_TriggerInteractiveActionPlayerType;
    /// <summary>
    /// Seconds left before the delayed explosion fires. Zero or below means idle.
    /// </summary>
    protected float m_fDelayTimer = 0f;

	public float FlightRotationAngle
	{
		get { return (m_fFlightRotationAngle); }
	}
	public float FlightScale
	{
		get { return (m_fFlightScale); }
	}

	/// <summary>
	/// For None, only the collider on this object is disabled, base Awake is skipped, and disabling
	/// the component stops Update. Other types use depth -20 instead of -10.
	/// </summary>
	protected override void Awake()
	{
		if (InteractiveType == EnvironmentInteractiveType.None)
		{
			Collider c = GetComponent<Collider>();
			if (c != null)
				c.enabled = false;
			enabled = false;
		}
		else
		{
			base.Awake();
            m_fZPos = -20;
		}
	}

    /// <summary>
    /// Non-falling types send any rigidbody contact to their own handler and to the ammo's handler,
    /// at the body's position. The base static-window tracking is not used.
    /// </summary>
    protected override void OnTriggerEnter(Collider other)
	{
		if (InteractiveType == EnvironmentInteractiveType.ObjectFallsDown)
		{
			base.OnTriggerEnter(other);
		}
		else
		{
			// check if it is a missile...
			if (other.attachedRigidbody != null)
			{
				GameObject o = other.attachedRigidbody.gameObject;
				InternTriggerEnterEvent(o, o.transform.position);
				CCCAmmo ammo = o.GetComponent<CCCAmmo>();
				if (ammo != null)
					ammo.ExternCallTriggerEnterEvent(gameObject, ammo.transform.position);
			}
		}
	}
	
	public override void ExternCallTriggerEnterEvent(GameObject otherGameobject, Vector3 _CollisionPoint)
	{
		if (InteractiveType == EnvironmentInteractiveType.ObjectFallsDown)
		{
			base.ExternCallTriggerEnterEvent(otherGameobject, _CollisionPoint);
		}
		else
		{
			InternTriggerEnterEvent(otherGameobject, _CollisionPoint);
		}
	}
	
	/// <summary>
	/// Sends one request per object. The first ammo contact, carrying the ammo's index and owner,
	/// sets m_bTriggerEvent. Non-ammo contacts send nothing and leave the flag clear.
	/// </summary>
	protected override void InternTriggerEnterEvent(GameObject otherGameobject, Vector3 _CollisionPoint)
	{
		if (InteractiveType == EnvironmentInteractiveType.ObjectFallsDown)
		{
			base.InternTriggerEnterEvent(otherGameobject, _CollisionPoint);
		}
		else
		{
			if (m_bTriggerEvent)
				return;
			
			// check if ammo...
			CCCAmmo ammo = otherGameobject.GetComponent<CCCAmmo>();
			int iObjIdx = -1;
			if (ammo != null)
            {
                iObjIdx = ammo.MovableObjectIdx;
                CGameManager.MatchManager.HostRequestCollisionEnvironmentInteractive(InteractiveType, m_iMovableObjectIdx, iObjIdx, ammo.PlayerType, otherGameobject.transform.position);
				m_bTriggerEvent = true;
			}
        }
    }

    /// <summary>
    /// Effects are spawned 10 units further toward negative z than the object. ObjectFliesAway
    /// shows no effect.
    /// </summary>
    public override void DestroyObject(bool _validPosition, Vector3 _position, bool _bInitExplosion)
    {
        if (InteractiveType == EnvironmentInteractiveType.ObjectFallsDown)
        {
            base.DestroyObject(_validPosition, _position, _bInitExplosion);
        }
        else
        {
            if (InteractiveType == EnvironmentInteractiveType.BonusAppears)
            {
                CGameManager.GetEffectObjectInstance("Explosion_Green", transform.position + new Vector3(0, 0, -10), transform.rotation);
            }
            else if (InteractiveType == EnvironmentInteractiveType.ExplosionIsTriggered)
            {
                CGameManager.InitExplosion("Explosion_FlamethrowerTapSpecial", null, transform.position + new Vector3(0, 0, -10), "sfx_wp_hit_brand_special_action");
            }

            DeactivateGameObject();
        }
    }

    /// <summary>
    /// Non-falling types use SetActive(false) instead of the base's recursive deactivation.
    /// </summary>
    public override void DeactivateGameObject()
    {
        if (InteractiveType == EnvironmentInteractiveType.ObjectFallsDown)
        {
            base.DeactivateGameObject();
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

	/// <summary>
	/// Every type records its start position, but only falling objects get a trajectory here. The
	/// others get theirs through the five-argument overload.
	/// </summary>
	public override void SetFlightData(float _angle, float _power, bool _flipped)
	{
        m_vecStartPos = transform.position;

        if (InteractiveType == EnvironmentInteractiveType.ObjectFallsDown)
        {
            base.SetFlightData(_angle, _power, _flipped);
        }
    }

    /// <summary>
    /// Rotation and scale are stored before the flight starts, so UpdateFlight can use them from
    /// the first step.
    /// </summary>
    public virtual void SetFlightData(float _angle, float _power, bool _flipped, float _rotationAngle, float _scale)
	{
		m_fFlightRotationAngle = _rotationAngle;
		m_fFlightScale = _scale;
		base.SetFlightData(_angle, _power, _flipped);
	}

	public void TriggerInteractiveAction(PlayerType _playerType, EnvironmentInteractiveType _type, Vector2 _collisionPosition, int _newObjIdx)
	{
		if (m_bTriggerInteractiveAction)
			return;
		
		m_bTriggerInteractiveAction = true;

		if (_type == EnvironmentInteractiveType.BonusAppears)
		{
			if (_playerType == CGameManager.MatchManager.LocalPlayerType)
			{
                List<int> RandomList = new List<int>();
                // Bonus values come from a weighted list, and Steps must be positive because it
                // divides. With MinRC 10, MaxRC 50, Steps 4, the divider is (51 - 10) / 4 = 10 in
                // integer division. Step i adds (i+1)^Exponent copies of 50 - 10i. With exponent 2
                // that gives 1×50, 4×40, 9×30 and 16×20, so lower values are likelier.
                int iDivider = ((CCCBaseConfiguration.Instance.EnvironmentBonusMaxRC + 1) - CCCBaseConfiguration.Instance.EnvironmentBonusMinRC) / CCCBaseConfiguration.Instance.EnvironmentBonusSteps;
                for(int iStep = 0; iStep < CCCBaseConfiguration.Instance.EnvironmentBonusSteps; iStep++)
                {
                    int iNumberOfEntries = (int)Mathf.Pow(iStep + 1, CCCBaseConfiguration.Instance.EnvironmentBonusStepExponent);
                    for(int iAdd = 0; iAdd < iNumberOfEntries; iAdd++)
                    {
                        RandomList.Add(CCCBaseConfiguration.Instance.EnvironmentBonusMaxRC - iStep * iDivider);
                    }
                }
                RandomList.Shuffle();
                int iBonusRC = RandomList[UnityEngine.Random.Range(0, RandomList.Count)];
                // Coins and hit text apply only on the local player's client. Deletion happens for
                // every player.
                CGameManager.Instance.ChangeCoinsAndSendKPI(CGameManager.CoinsChangeType.EnvironmentBonus, iBonusRC, 0, string.Empty);
				CGameManager.MatchManager.ShowHitText(iBonusRC.ToString(), _collisionPosition, true);
			}

			CGameManager.MatchManager.DeleteMovableObject(MovableObjectIdx, _collisionPosition);
			if (CAudioManager.Instance != null && _playerType == CGameManager.MatchManager.LocalPlayerType)
				CAudioManager.Instance.Play(CCCGlobals.SoundGuiReward, PlayType.SFX);
		}
		else if (_type == EnvironmentInteractiveType.ObjectFliesAway)
		{
			// The flight is drawn randomly from the x scale. Unparenting lets the object move
			// freely in world space.
			m_vecStartPos = transform.position;
			float fAngle, fPower, fRotAngle, fScale;
			CGameManager.GetFlightRandomData(transform.localScale.x, out fAngle, out fPower, out fRotAngle, out fScale);
			SetFlightData(fAngle, fPower, false, fRotAngle, fScale);
			transform.parent = null;
			if (CAudioManager.Instance != null)
				CAudioManager.Instance.Play("sfx_explosion_leveldamage", PlayType.SFX);
		}
		else if (_type == EnvironmentInteractiveType.ExplosionIsTriggered)
		{
			// area damage
			CGameManager.SetAreaDamage(_playerType, 30, 70f, transform.position, AmmoCategory.SpecialAttack, Vector2.zero, transform.position, -2000);

			// Area damage is applied around the object before it is deleted.
			CGameManager.MatchManager.DeleteMovableObject(MovableObjectIdx, _collisionPosition);
        }

        // The final explosion sound plays for every type except ObjectFliesAway.
        if (CAudioManager.Instance != null && _type != EnvironmentInteractiveType.ObjectFliesAway)
        {
            CAudioManager.Instance.Play("sfx_explosion_leveldamage_final", PlayType.SFX);
        }

        // The bonus hit count is recorded on every call that passes the guard.
        if(CCCMatchManager.Instance != null)
        {
            CCCMatchManager.Instance.AddFightHitBonusObjectCount(_playerType, _type);
        }
    }

    /// <summary>
    /// Flight rotation and scale are updated before the base computes the position.
    /// </summary>
    public override Vector2 UpdatePosition(float _elapsedTime)
	{
		UpdateFlight(_elapsedTime);
		return (base.UpdatePosition(_elapsedTime));
	}

	public void UpdateFlight(float _elapsedTime)
	{
		if (InteractiveType != EnvironmentInteractiveType.ObjectFallsDown)
		{
			CGameManager.UpdateFlight(transform, m_fFlightScale, m_fFlightRotationAngle, _elapsedTime);
		}
	}

	/// <summary>
	/// Returns false for every value of _type.
	/// </summary>
	public static bool IsAmmoDestroyed(EnvironmentInteractiveType _type)
	{
		bool bIsDestroyed = false;
		if (_type == EnvironmentInteractiveType.ObjectFliesAway && false)
		{
			bIsDestroyed = true;
		}
		return (bIsDestroyed); 
	}

    /// <summary>
    /// Remembers the player and arms a one-second timer that Update counts down.
    /// </summary>
    public void SetDelayExplosion(PlayerType _playerType)
    {
        m_TriggerInteractiveActionPlayerType = _playerType;
        m_fDelayTimer = 1.0f;
    }

    /// <summary>
    /// Fires once when the timer crosses zero, with no other object index (-1), the stored player,
    /// and an upward direction.
    /// </summary>
    protected void UpdateDelayExplosion(float _elapsedTime)
    {
        if(m_fDelayTimer > 0.0f)
        {
            m_fDelayTimer -= _elapsedTime;

            if(m_fDelayTimer <= 0.0f)
            {
                CGameManager.MatchManager.HostRequestCollisionEnvironmentInteractive(InteractiveType, MovableObjectIdx, -1, m_TriggerInteractiveActionPlayerType, transform.position);
                CGameManager.MatchManager.HostRequestCollisionEnvironment(-1, transform.position, true, m_TriggerInteractiveActionPlayerType, this, HP, Vector2.up);
            }
        }
    }

    /// <summary>
    /// Base countdowns run first, then the delay timer.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        UpdateDelayExplosion(CUtils.DeltaTime);
    }
}
