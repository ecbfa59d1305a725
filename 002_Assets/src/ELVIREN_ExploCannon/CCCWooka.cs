/*
 * Drives a character's sprite animations through the CCharacterAnimationSetup on the same object.
 * It also stores flight angle and scale, which UpdatePosition passes to CGameManager.UpdateFlight
 * after base movement. Animation requests go through StartWookaAnimation. An exclusive request
 * sets OverrideState, which blocks later non-exclusive requests and pauses the subclass hook
 * UpdateOverrideState until Update sees the animation stop, after which idle resumes. A positive
 * delay leaves playback to Update after a random start delay.
 */
using System;
using UnityEngine;

public class CCCWooka : CCCMovableObject, IFlightObject
{
	public CCCWooka()
	{
	}

	public float FlightRotationAngle
	{
		get
		{
			return this.m_fFlightRotationAngle;
		}
	}

	public float FlightScale
	{
		get
		{
			return this.m_fFlightScale;
		}
	}

	public Faction Faction
	{
		get
		{
			return this.m_faction;
		}
		set
		{
			this.m_faction = value;
		}
	}

	protected bool WookaIdle
	{
		get
		{
			return this.m_bIdle;
		}
		set
		{
			this.m_bIdle = value;
			// Only entering idle restarts the idle animation, with up to one second of random
			// delay; setting false does nothing more.
			if (this.m_WookaExtraAnimation != null && this.m_bIdle)
			{
				this.StartWookaAnimation("idle", false, 1f);
			}
		}
	}

	public virtual bool OverrideState
	{
		get
		{
			return this.m_bOverride;
		}
		set
		{
			this.m_bOverride = value;
			// m_bOverride is cleared before WookaIdle runs, otherwise the idle request would be
			// refused as non-exclusive.
			if (!this.m_bOverride)
			{
				this.WookaIdle = true;
			}
		}
	}

	public string CurrentState
	{
		get
		{
			if (this.m_WookaExtraAnimation == null)
			{
				return string.Empty;
			}
			return this.m_WookaExtraAnimation.CurrentState;
		}
	}

	public bool CreateRigidbody
	{
		get
		{
			return this.m_bCreateRigidbody;
		}
		set
		{
			this.m_bCreateRigidbody = value;
			// Turning the flag off removes an existing Rigidbody at once; turning it on adds none
			// here.
			Rigidbody component = base.GetComponent<Rigidbody>();
			if (!this.m_bCreateRigidbody && component != null)
			{
				UnityEngine.Object.Destroy(component);
			}
		}
	}

	protected virtual void Start()
	{
		this.m_WookaExtraAnimation = base.gameObject.GetComponent<CCharacterAnimationSetup>();
		this.StartWookaAnimation("idle", false, 1f);
		if (this.m_bFlipped && this.m_WookaExtraAnimation != null)
		{
			this.m_WookaExtraAnimation.Flip();
		}
	}

	protected virtual void Update()
	{
		if (this.m_WookaExtraAnimation != null)
		{
			// Counts down the delay set by StartWookaAnimation, and plays only when it expires and
			// nothing is already running.
			if (this.m_fStartDelay > 0f)
			{
				this.m_fStartDelay -= CUtils.DeltaTime;
				if (this.m_fStartDelay <= 0f && !this.m_WookaExtraAnimation.CurrentIsPlaying())
				{
					this.m_WookaExtraAnimation.PlayAnimation();
				}
			}
			// Subclass behaviour runs only outside an exclusive animation; the override ends on
			// the first frame the current sprite is no longer playing.
			if (!this.OverrideState)
			{
				this.UpdateOverrideState();
			}
			else if (!this.m_WookaExtraAnimation.CurrentIsPlaying())
			{
				this.OverrideState = false;
			}
		}
	}

	protected virtual void UpdateOverrideState()
	{
	}

	public bool IsCurrentState(string _state)
	{
		// Only the argument is lowercased, so the stored state must already be lowercase to match.
		return this.CurrentState == _state.ToLower();
	}

	public virtual void StartWookaAnimation(string _state, bool _exclusive)
	{
		this.StartWookaAnimation(_state, _exclusive, 0f);
	}

	public virtual void StartWookaAnimation(string _state, bool _exclusive, float _maxDelay)
	{
		if (_exclusive)
		{
			this.OverrideState = true;
		}
		// Exclusive requests always pass; non-exclusive ones are dropped while an exclusive one
		// holds. A false result from SetAnimationState leaves the delay untouched.
		if (_exclusive || !this.OverrideState)
		{
			if (this.m_WookaExtraAnimation != null && this.m_WookaExtraAnimation.SetAnimationState(_state))
			{
				if (_maxDelay <= 0f)
				{
					this.m_WookaExtraAnimation.PlayAnimation();
				}
				else
				{
					this.m_fStartDelay = CGameManager.GetRandomDelay(_maxDelay);
				}
			}
		}
	}

	public virtual void SetFlightData(float _angle, float _power, bool _flipped, float _rotationAngle, float _scale)
	{
		this.m_fFlightRotationAngle = _rotationAngle;
		this.m_fFlightScale = _scale;
		this.m_fStartVelocity = CUnityUtils.GetDirectionFromAngle(_angle, _flipped) * _power;
		this.m_bActivated = true;
	}

	public override Vector2 UpdatePosition(float _elapsedTime)
	{
		Vector2 result = base.UpdatePosition(_elapsedTime);
		// Base movement runs first so flight scale and rotation act on the freshly moved
		// transform.
		this.UpdateFlight(_elapsedTime);
		return result;
	}

	public void UpdateFlight(float _elapsedTime)
	{
		CGameManager.UpdateFlight(base.transform, this.m_fFlightScale, this.m_fFlightRotationAngle, _elapsedTime);
	}

	public override Vector3 GetPosition(float _sec)
	{
		Vector3 position = base.GetPosition(_sec);
		// Depth is pinned to -20 whatever the base returns.
		position.z = -20f;
		return position;
	}

	public override void DestroyObject(bool _validPosition, Vector3 _position, bool _bInitExplosion)
	{
		this.DeactivateGameObject();
	}

	protected Faction m_faction;

	protected CCharacterAnimationSetup m_WookaExtraAnimation;

	protected bool m_bIdle = true;

	protected float m_fFlightScale = 1f;

	protected bool m_bOverride;

	protected float m_fStartDelay;

	protected float m_fFlightRotationAngle;
}
