/*
 * Makes a character wander while no exclusive animation holds. On reaching its target,
 * UpdateOverrideState picks a new x near the local origin and waits up to 10 seconds. It then
 * walks there by a fixed step per frame, facing the target. Any animation other than walk or idle
 * stops the walk.
 */
using UnityEngine;

public class CCCWookaExtra : CCCWooka
{
	public CCCWookaExtra()
	{
	}

	public float AreaWidth
	{
		get
		{
			return this.m_fAreaWidth;
		}
		set
		{
			this.m_fAreaWidth = value;
		}
	}

	private bool WookaWalk
	{
		get
		{
			return this.m_bWalk;
		}
		set
		{
			this.m_bWalk = value;
			if (this.m_WookaExtraAnimation != null)
			{
				if (this.m_bWalk)
				{
					this.WookaIdle = false;
					this.StartWookaAnimation("walk", false);
					// Flips when the target x is greater than the current x, and resets the flip
					// otherwise.
					if (this.m_WookaTargetPos.x > base.transform.localPosition.x)
					{
						this.m_WookaExtraAnimation.Flip();
					}
					else
					{
						this.m_WookaExtraAnimation.ResetFlip();
					}
				}
				else
				{
					this.WookaIdle = true;
				}
			}
		}
	}

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();
		// The target starts at the current position, so the first UpdateOverrideState already
		// takes the arrival branch and replaces this wait with a fresh 0–10 second one.
		this.m_fWaitTimer = (float)CGameManager.Rand.NextDouble() * 5f;
		this.m_WookaTargetPos = base.transform.localPosition;
		if (this.m_WookaExtraAnimation != null && (double)CGameManager.Rand.NextDouble() > 0.5)
		{
			this.m_WookaExtraAnimation.Flip();
		}
	}

	protected override void Update()
	{
		base.Update();
	}

	protected override void UpdateOverrideState()
	{
		if (this.m_fWaitTimer > 0f)
		{
			this.m_fWaitTimer -= CUtils.DeltaTime;
			if (this.m_fWaitTimer <= 0f)
			{
				this.WookaWalk = true;
			}
		}
		if (this.WookaWalk && base.transform.localPosition != this.m_WookaTargetPos)
		{
			// Moves 0.1 units per call, not scaled by frame time.
			base.transform.localPosition = Vector3.MoveTowards(base.transform.localPosition, this.m_WookaTargetPos, 0.1f);
		}
		else if (base.transform.localPosition == this.m_WookaTargetPos)
		{
			float targetX;
			// r lies in [0, 0.4): below 0.2 gives x in (-0.2W, 0], otherwise [0, 0.2W); values
			// within 0.1W of zero are pushed out by 0.1W. With W = 10, r = 0.05 gives -0.5, moved
			// to -1.5.
			float randomValue = (float)CGameManager.Rand.NextDouble() * 0.4f;
			if (randomValue < 0.2f)
			{
				targetX = -this.m_fAreaWidth * randomValue;
			}
			else
			{
				targetX = this.m_fAreaWidth * (randomValue - 0.2f);
			}
			if (targetX < this.m_fAreaWidth * 0.1f && targetX > -this.m_fAreaWidth * 0.1f)
			{
				if (targetX > 0f)
				{
					targetX += this.m_fAreaWidth * 0.1f;
				}
				else
				{
					targetX -= this.m_fAreaWidth * 0.1f;
				}
			}
			this.m_WookaTargetPos = new Vector3(targetX, base.transform.localPosition.y, base.transform.localPosition.z);
			this.m_fWaitTimer = (float)CGameManager.Rand.NextDouble() * 10f;
			this.WookaWalk = false;
		}
	}

	public override void StartWookaAnimation(string _state, bool _exclusive)
	{
		base.StartWookaAnimation(_state, _exclusive);
	}

	public override void StartWookaAnimation(string _state, bool _exclusive, float _maxDelay)
	{
		// Exempting walk and idle stops the WookaWalk setter, which starts those states itself,
		// from calling back into itself.
		if (_state != "walk" && _state != "idle")
		{
			this.WookaWalk = false;
		}
		base.StartWookaAnimation(_state, _exclusive, _maxDelay);
	}

	private float m_fAreaWidth;

	public int RandomSeed;

	protected bool m_bWalk;

	protected float m_fWaitTimer;

	protected Vector3 m_WookaTargetPos = Vector3.zero;
}
