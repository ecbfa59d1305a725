using UnityEngine;

/// <summary>Class CCCMatchComponent. Implements Component on a game map.<br/>
/// 
/// - ammo collision<br/>
/// 
/// </summary>
public class CCCMatchComponent : CCCComponent
{
	#region Properties

	/// <summary>Property CompActive. Get comp is active.<br/></summary>
	/// <value>The comp active.</value>
	public bool CompActive
	{
		get { return m_bCompActive; }
	}

	/// <summary>Property LifebarObject. Get or set lifebar object.<br/></summary>
	/// <value>The game object.</value>
	public GameObject LifebarObject
	{
		get { return m_LifebarObject; }
		set
		{ 
			m_LifebarObject = value;

			// The bar is only built when a child named "Lifebar_Life" is found. Without it
			// m_LifebarSprite stays unset and Update skips the scaling.
			if (m_LifebarObject != null)
			{
				GameObject life_sprite = CUnityUtils.FindGameObject(m_LifebarObject, "Lifebar_Life");
				if (life_sprite != null)
				{
					m_LifebarSprite = life_sprite.GetComponent<tk2dSprite>();
					m_Lifebar = new CProgressBar();
					m_Lifebar.Init(m_LifebarSprite, false, EUVMode.Clamp, EVertMode.Normal);
				}
			}
		}
	}

	/// <summary>Property CompIndex. Get or set comp index.<br/></summary>
	/// <value>The index of the comp.</value>
	public int CompIndex
	{
		get { return m_CompIndex; }
		set { m_CompIndex = value; }
	}

	/// <summary>Property WookaExtraScript. returns standard or control weapon wooka.<br/></summary>
	/// <value>The wooka extra script.</value>
	public CCCWookaExtra WookaExtraScript
	{
		get { return m_WookaExtraAnimations; }
	}

	#endregion

	#region Member Variables

	private int m_CompIndex = 0;
	private bool m_bCompActive = true;

	private bool m_bActivePhysics = false;

	private GameObject m_BuffRepairObject = null;
	private float m_fBuffRepairTimer = 0.0f;

	// collision trigger member
	protected GameObject m_collidedEnvironmentObject = null;
	protected Vector3 m_destroyedStartPosition = Vector3.zero;
	/// <summary>
	/// Update deactivates a falling component only once it is this far outside the arena bounds.
	/// </summary>
	private float safetyDistance = 100.0f;

	// lifebar
	protected float m_fActiveLifebar = -1.0f;
	private GameObject m_LifebarObject = null;
	private tk2dSprite m_LifebarSprite = null;
	private CProgressBar m_Lifebar = null;
	private float m_fOldLifebarValue = 1.0f;
	private float m_fLifebarSpriteMaxScale = 0.0f;
	private Vector3 m_vLifebarSpriteScale = Vector3.zero;
	private float m_fLifebarActiveTimer = 0.0f;
	private bool m_bLifebarActiveTimerRun = false;

	// special effects timer
	protected float m_fUpdateGuiTimer = 0.0f;
	/// <summary>
	/// While the lifebar is shown, UpdateGuiTimer reports true once per this many seconds.
	/// </summary>
	protected float m_fUpdateGuiTimerDefault = 0.5f;
	protected bool m_bUpdateGuiTrigger = false;

	private bool bDestroyedTrigger = false;

	#endregion

	#region MonoBehaviour Methods

	/// <summary>Method MonoBehaviour.Awake(). </summary>
	protected override void Awake()
	{
		base.Awake();

		// rigidbody objects
		Rigidbody rb = GetComponent<Rigidbody>();
		if (rb == null)
		{
			rb = gameObject.AddComponent<Rigidbody>();
		}
		// Intact components are kinematic so they follow their parent hierarchy. Physics is only
		// switched on in SetDestroyed.
		rb.isKinematic = true;

		// Movement stays in the XY plane, and rotation is only possible around Z.
		rb.constraints = RigidbodyConstraints.FreezePositionZ 
						|RigidbodyConstraints.FreezeRotationX
						|RigidbodyConstraints.FreezeRotationY;

		// we need trigger collider
		CUnityUtils.SetAllColliderTriggerFlag(gameObject, true);

		// sets rigidbody to normal value
		if (rb != null)
		{
			rb.angularDrag = 0.0f;
			rb.drag = 0.0f;
			rb.mass = 100.0f;
		}
	}

	/// <summary>Method MonoBehaviour.Start(). </summary>
	protected override void Start()
	{
		base.Start();

		// Seeds the smoothing start value with the current HP ratio, so the first animated frame
		// starts at the real fill.
		m_fOldLifebarValue = m_fOldLifebarValue = ComponentFull.CurrentHp / (ComponentFull.Hp + AdditionalHP);
	}

	/// <summary>Method MonoBehaviour.Update(). </summary>
	/// <returns>Calls base class method.</returns>
	protected override void Update()
	{
		// timer for special effect update
		m_bUpdateGuiTrigger = UpdateGuiTimer();

		// manual trigger event if the obstacle floats too far down
		if (ComponentStatus == ComponentStatus.Destroyed && m_collidedEnvironmentObject != null)
		{
			// m_collidedEnvironmentObject can be set before destruction. If the component is
			// already inside that floor or ceiling when it is destroyed, no new enter event fires.
			// Falling below the point where it was destroyed then forces the explosion.
			if (transform.position.y < m_destroyedStartPosition.y)
			{
				InternTriggerEnterEvent(m_collidedEnvironmentObject);
				CDralaviaDebug.LogWarning("matchcomponent: manual trigger event");
			}
		}

		// we have a destroyed matchcomponent with active physics
		// test level boundaries and set in active if necessary
		if (m_bActivePhysics && CGameManager.MatchManager != null)
		{
			Rigidbody rb = GetComponent<Rigidbody>();
			// Only checked while physics is running, i.e. after SetDestroyed.
			if (rb != null && rb.isKinematic == false && CUnityUtils.CheckValidLevelPosition(transform.position,
								safetyDistance,
							    ((CCamera2D)CGameManager.MatchManager.CameraMatch).ArenaSize,
							    ((CCamera2D)CGameManager.MatchManager.CameraMatch).ArenaPos) == false)
			{
				SetInActive();
			}
		}

		// buff repair timer
		if (m_fBuffRepairTimer > 0.0f)
		{
			m_fBuffRepairTimer -= CUtils.DeltaTime;

			if (m_fBuffRepairTimer <= 0.0f)
			{
				if (m_BuffRepairObject != null)
				{
					Destroy(m_BuffRepairObject);
				}
			}
		}

		// basic update method
		base.Update();

		// Deactivate Lifebar after timer count down
		if (m_bLifebarActiveTimerRun == true)
		{
			m_fLifebarActiveTimer -= CUtils.DeltaTime;
			if (m_fLifebarActiveTimer <= 0.0f)
			{
				m_fLifebarActiveTimer = 0.0f;
				m_bLifebarActiveTimerRun = false;
				DeactivateLifebar();
			}
		}

		// Scale Lifebar
		if (m_LifebarSprite != null)
		{
			// The bar is eased towards the real HP ratio. Once m_fActiveLifebar reaches 0 it stays
			// at 0 and the bar tracks HP exactly until DeactivateLifebar.
			if (m_fActiveLifebar >= 0.0f)
			{
				m_fActiveLifebar = Mathf.Max(m_fActiveLifebar - CUtils.DeltaTime, 0.0f);

				// animate lifebar
				float newLifebarValue = ComponentFull.CurrentHp / (ComponentFull.Hp + AdditionalHP);
				// Example: old 1.0, real 0.5, weight 0.8 gives 0.5 + (1.0 - 0.5) * 0.8 = 0.9. The
				// result becomes the next frame's old value, so the bar closes in on the real
				// value.
				newLifebarValue = Mathf.Lerp(newLifebarValue, m_fOldLifebarValue, Mathf.Min(m_fActiveLifebar, 1.0f));
				m_Lifebar.SetValueNormalized(newLifebarValue);
				m_fOldLifebarValue = newLifebarValue;
			}
		}
	}

	/// <summary>Method CCCMatchComponent.UpdateGuiTimer(). Inits special effect update rate.<br/></summary>
	/// <returns>True, if an update is necessary.</returns>
	protected virtual bool UpdateGuiTimer()
	{
		// The timer is 0 right after activation, so the first call only arms it. The first true
		// result comes one interval later, and the timer re-arms in the same call that fires.
		// While the lifebar is hidden the timer is frozen.
		bool bTrigger = false;

		if (m_fActiveLifebar >= 0.0f)
		{
			if (m_fUpdateGuiTimer > 0.0f)
			{
				m_fUpdateGuiTimer -= CUtils.DeltaTime;
				if (m_fUpdateGuiTimer <= 0.0f)
				{
					bTrigger = true;
				}
			}
		}

		if (m_fActiveLifebar >= 0.0f)
		{
			if (m_fUpdateGuiTimer <= 0.0f)
			{
				m_fUpdateGuiTimer = m_fUpdateGuiTimerDefault;
			}
		}

		return bTrigger;
	}

	/// <summary>Method MonoBehaviour.FixedUpdate(). </summary>
	private void FixedUpdate()
	{
		if (m_bActivePhysics == true)
		{
			// With the mass of 100 set in Awake, this adds 5 times gravity as acceleration on top
			// of any built-in gravity.
			GetComponent<Rigidbody>().AddForce(Physics.gravity * 100.0f * 5.0f);
		}
	}

	/// <summary>Method MonoBehaviour.OnTriggerEnter(Collider). </summary>
	/// <param name="other">Other.</param>
	protected virtual void OnTriggerEnter(Collider other)
	{
		AmmoTriggerEvent(other);
	}

	#endregion

	#region Comp Methods

	/// <summary>Method CCCMatchComponent.ActivateLifebar(float). Activates the lifebar at some directions(above sth. destroys, etc) ...<br/></summary>
	public void ActivateLifebar(float _duration)
	{
		// Only intact components show a lifebar. A duration of 0 or less shows it without an
		// auto-hide timer. Setting 1.0 restarts the one-second easing.
		if (LifebarObject != null && this.m_ComponentStatus == ComponentStatus.Normal)
		{
			if (_duration > 0)
			{
				m_fLifebarActiveTimer = _duration;
				m_bLifebarActiveTimerRun = true;
			}
			else
			{
				m_fLifebarActiveTimer = 0;
				m_bLifebarActiveTimerRun = false;
			}

			LifebarObject.SetActive(true);
			m_fActiveLifebar = 1.0f;
		}
	}

	/// <summary>Method CCCMatchComponent.DeactivateLifebar(). </summary>
	public void DeactivateLifebar()
	{
		if (LifebarObject != null)
		{
			LifebarObject.SetActive(false);
			m_fActiveLifebar = -1.0f;
		}
	}

	/// <summary>CCCMatchComponent.InitWooka(). Component mesh is always wooka fat.<br/></summary>
	/// <returns></returns>
	protected override void InitWooka()
	{
		// Outside training no extra wooka is created here. In training only the other player's
		// components get one, and only in the two wooka training types.
		if (CCCTutorialManager.Training == false)
		{
			return;
		}

		if (m_Controller.Player == CGameManager.MatchManager.OtherPlayerType
			&& CCCTutorialManager.Training == true
			&& (CCCTutorialManager.TrainingType == TrainingType.Wookas || CCCTutorialManager.TrainingType == TrainingType.WookasWithWalls))
		{
			InitWookaExtra(true);
		}
	}

	public override void InitWookaExtra(bool _forceInit)
	{
		if (WookaLine != null && m_Controller != null)
		{
			// no extrawooka, when there is an animation wooka
			bool hasAnimationWooka = false;

			// Non-recursive lookup under "ChildComponents". Any weapon child suppresses the extra
			// wooka.
			CCCMatchComponent[] childComponents = GetChildMatchComponents(false);
			if (childComponents != null)
			{
				foreach (CCCMatchComponent childComponent in childComponents)
				{
					if (childComponent.ComponentFull != null && childComponent.ComponentFull.Category == ComponentCategory.Weapon)
					{
						hasAnimationWooka = true;
						break;
					}
				}
			}

			if (!hasAnimationWooka)
			{
				string extraName = m_Controller.GetRandomWookaExtraName(_forceInit);

				// An empty name means no extra wooka is created.
				if (extraName != string.Empty)
				{
					if (m_ComponentFull != null)
					{
						CGameManager.GetGameObjectInstance(extraName, m_ComponentFull.Faction, out m_Wooka);
					}
					else
					{
						CGameManager.GetGameObjectInstance(extraName, Faction.WF_None, out m_Wooka);
					}

					// extra wookas are ready to use
					if (m_Wooka.GetComponent<CCharacterAnimationSetup>() != null)
					{
						// extra wooka script for movement and colour on wooka game object
						m_WookaExtraAnimations = m_Wooka.AddComponent<CCCWookaExtra>();
						m_WookaExtraAnimations.Faction = m_ComponentFull != null ? m_ComponentFull.Faction : Faction.WF_None;
						m_WookaExtraAnimations.AreaWidth = WookaLine.transform.localScale.x;
						if (m_ComponentFull != null)
						{
							// The same PlayerComponentId always yields the same seed for this
							// wooka.
							m_WookaExtraAnimations.RandomSeed = m_ComponentFull.PlayerComponentId;
						}

						m_Wooka.transform.parent = WookaLine.transform.parent;

						// for tutorial set wooka right in front of the cannon at start
						if (CCCTutorialManager.Training == true && CCCTutorialManager.TrainingType == TrainingType.Wookas)
						{
							m_Wooka.transform.localPosition = Vector3.zero;
						}
						else
						{
							// The offset is in the space of WookaLine's parent, because the wooka
							// was just reparented there.
							m_Wooka.transform.localPosition = WookaLine.transform.localPosition + new Vector3(0, 5, 0.7f);
						}
					}
				}
			}
		}
	}

	/// <summary>Method CCCMatchComponent.AmmoTriggerEvent(Collider). Ammo trigger event occured. Informs CCCAmmo script.<br/></summary>
	/// <param name="other">Other.</param>
	protected virtual void AmmoTriggerEvent(Collider other)
	{
		// attachedRigidbody resolves colliders on child objects to the ammo root. Colliders
		// without a rigidbody are ignored, and so are hits on components that are not Normal.
		if (m_ComponentStatus == ComponentStatus.Normal && other.attachedRigidbody != null)
		{
			GameObject otherGameobject = other.attachedRigidbody.gameObject;

			CCCAmmo ammoScript = otherGameobject.GetComponent<CCCAmmo>();

			if (ammoScript != null)
			{
				// any ammo collision calls centralized method in ammo script
				ammoScript.ExternCallTriggerEnterEvent(this.gameObject, this.gameObject.transform.position);
			}
		}
	}

	public void ExternCallTriggerStayEvent(GameObject otherGameobject)
	{
		InternTriggerEnterEvent(otherGameobject);
	}

	/// <summary>Method CCCMatchComponent.InternTriggerEnterEvent(GameObject). Intercepts trigger event with environment objects.<br/></summary>
	/// <param name="otherGameobject">The other gameobject. Need to be environment gameobject.</param>
	protected virtual void InternTriggerEnterEvent(GameObject otherGameobject)
	{
		// One-shot. The floor or ceiling explosion happens at most once per instance, and this
		// flag is never reset here.
		if (bDestroyedTrigger)
		{
			return;
		}

		CCCEnvironment envScript = otherGameobject.GetComponent<CCCEnvironment>();
		if (envScript != null)
		{
			// Exact type match, so subclasses of floor or ceiling are not accepted.
			if (envScript.GetType() == typeof(CCCEnvironmentFloor) || envScript.GetType() == typeof(CCCEnvironmentCeiling))
			{
				// The first floor or ceiling touched is kept, even while still intact. Update uses
				// it for the forced explosion.
				if (m_collidedEnvironmentObject == null)
				{
					m_collidedEnvironmentObject = otherGameobject;
				}

				// exploding here only if destroyed
				if (ComponentStatus == ComponentStatus.Destroyed)
				{
					Vector3 collisionPosition = new Vector3(transform.position.x, transform.position.y - 10.0f, transform.position.z);
					ObjectExplode(collisionPosition);
					bDestroyedTrigger = true;
				}
			}
		}
	}

	/// <summary>Method CCCMatchComponent.GetChildMatchComponents(). Get the child match components.
	/// Actually, only a helper method. ParentEnvironment infos are stored while e.g. a wall is destroyed.
    /// </summary>
	/// <returns>Wall or room with childs.</returns>
	public CCCMatchComponent[] GetChildMatchComponents()
	{
		return GetChildMatchComponents(true);
	}

	public CCCMatchComponent[] GetChildMatchComponents(bool recursiveChilds)
	{
		// Returns null without a parent orga object, so callers must check for null.
		if (ParentOrgaObject == null)
		{
			return null;
		}

		CCCMatchComponent[] childComponents = null;

		// GetComponentsInChildren also returns components on ParentOrgaObject itself.
		if (recursiveChilds)
			childComponents = ParentOrgaObject.GetComponentsInChildren<CCCMatchComponent>();
		else
		{
			System.Collections.Generic.List<CCCMatchComponent> childComps = CUnityUtils.GetScripts<CCCMatchComponent>(ParentOrgaObject, "ChildComponents");
			childComponents = childComps.ToArray();
		}
		return childComponents;
	}

	/// <summary>Method CCCMatchComponent.SetDamage(int). Sets the damage. A components hp is reduced.<br/></summary>
	/// <param name="_damage">The damage.</param>
	public virtual void SetDamage(int _damage)
	{
		// e.g. several ammo can collide at same time
		if (m_ComponentStatus != ComponentStatus.Destroyed && m_ComponentFull.Category != ComponentCategory.Base)
		{
			// show lifebar for weapons and core
			if (m_ComponentFull.Category == ComponentCategory.Weapon || m_ComponentFull.Category == ComponentCategory.Core)
			{
				ActivateLifebar(3.0f);
			}

			// HP is only clamped to 0 below, after the hurt animation and sound.
			m_ComponentFull.CurrentHp -= _damage;

			// hurt wooka
			if (m_WookaExtraAnimations != null)
			{
				m_WookaExtraAnimations.StartWookaAnimation("lost", true, 1.0f);
			}

			// A hit sound plays on about 90% of hits.
			if(CAudioManager.Instance != null 
				&& CGameManager.Rand.NextDouble() < 0.9f)
			{
				if(m_Controller != null && m_Controller.GetType() == typeof(CCCWeaponController))
				{
					CAudioManager.Instance.PlayVariant("sph_wooka_playerhit", PlayType.VT_Random);
				}
				else
				{
					CAudioManager.Instance.PlayVariant("sph_wooka_enemyhit", PlayType.VT_Random);
				}
			}

			if (m_ComponentFull.CurrentHp <= 0)
			{
				m_ComponentFull.CurrentHp = 0;
				SetDestroyed();
			}
		}
	}

	/// <summary>Method CCCMatchComponent.SetForceHp(int). Sets the hp to a value.<br/></summary>
	/// <param name="_hp">The hp.</param>
	public virtual void SetForceHp(int _hp)
	{
		// no destruction in training tutorial
		if (m_ComponentFull.Category == ComponentCategory.Base)
		{
			return;
		}

		if (m_ComponentStatus == ComponentStatus.Destroyed)
		{
			return;
		}

		// The value is taken as given, with no upper limit. A value of 0 or less destroys the
		// component.
		if (m_ComponentFull.Category == ComponentCategory.Weapon || m_ComponentFull.Category == ComponentCategory.Core)
		{
			ActivateLifebar(3.0f);
		}

		m_ComponentFull.CurrentHp = _hp;

		if (m_ComponentFull.CurrentHp <= 0)
		{
			m_ComponentFull.CurrentHp = 0;
			SetDestroyed();
		}
	}

	/// <summary>Method CCCMatchComponent.SetDestroyed(). Sets the component destroyed.<br/>
	/// - destroyed signalises to the controller and physics system communication with spawned wookas<br/>
	/// - set the status<br/>how a destroyed CCC component behaves:
	/// 
	/// - the Core, when it's destroyed switch the weapon and set the gui values. Tutorial is special.<br/>
	/// - a destroyed component is shaked(screen) fades off. It spawns a wooka flight effect.<br/>
	/// - wooka animation also spawns. collision between wookas is not possible since physics is set without wooka collider.
	/// 
	/// </summary>
	protected virtual void SetDestroyed()
	{
		// no destruction in training tutorial
		if (m_ComponentFull.Category == ComponentCategory.Base)
		{
			return;
		}

		// The destroyed status is only set later in this method. This guard is what stops repeated
		// destruction.
		if (m_ComponentStatus == ComponentStatus.Destroyed)
		{
			return;
		}

		// material persistent count up if not in tutorial
		if (CCCMatchManager.Instance != null && m_Controller != null)
		{
			// Destruction is credited to the other side: losing a local component counts for
			// OPPONENT.
			if (m_Controller.Player == PlayerType.LOCALPLAYER)
			{
				CCCMatchManager.Instance.AddDestruction(PlayerType.OPPONENT, m_ComponentFull.Base);
			}
			else
			{
				CCCMatchManager.Instance.AddDestruction(PlayerType.LOCALPLAYER, m_ComponentFull.Base);
			}

			// core destroyed for autoswitch activation
			if (m_ComponentFull.Category == ComponentCategory.Core)
			{
				CCCMatchManager.Instance.SetCoreDestroyed();
			}
		}

		// stop wooka animations, wooka flight uses animation as well, method in ingame
		if (m_Wooka != null)
		{
			ResetVertexColor();

			if (m_WookaExtraAnimations != null)
			{
				m_WookaExtraAnimations.StartWookaAnimation("die", true);
			}

			if (CAudioManager.Instance != null)
			{
				CAudioManager.Instance.PlayVariant("sph_wooka_wookdies", PlayType.VT_Random);
			}
		}

		// remove wooka extra from component before wooka flight
		CCCWooka movableWooka = SearchWookaForFlight();

		// wooka flight effect
		StartWookaFlight(movableWooka);

		if (CAudioManager.Instance != null
			&& CGameManager.Rand.NextDouble() < 0.9f)
		{
			if (m_Controller != null && m_Controller.GetType() == typeof(CCCWeaponController))
			{
				CAudioManager.Instance.PlayVariant("sph_wooka_playerdestroyed", PlayType.VT_Random);
			}
			else
			{
				CAudioManager.Instance.PlayVariant("sph_wooka_enemydestroyed", PlayType.VT_Random);
			}
		}

		// clear game object for shadow rendering only
		CCCShadowObject compShadowCaster = GetComponent<CCCShadowObject>();
		if (compShadowCaster != null)
		{
			compShadowCaster.destroyMe(true);
		}
		if (ShadowObject != null)
		{
			Destroy(ShadowObject);
		}

		// remove this match component from parent rotate controlled child structure in match scene
		// if a parent gameobject (foundation) exists, the match component flies freely
		transform.parent = null;

		// place to z layer in room, so destroyed floaters before destroyed room elements
		transform.position =  new Vector3(transform.position.x, transform.position.y, -10.0f);

		// backup values, for correct collision position when destroyed in ceiling
		m_destroyedStartPosition = transform.position;

		// activates normal physics, floats to ground and fades off
		Rigidbody obj_rigidbody = GetComponent<Rigidbody>();
		if (obj_rigidbody != null)
		{
			m_bActivePhysics = true;

			obj_rigidbody.isKinematic = false;

			// Example: mass 100 and force 1150 give an explosion force of 115000. The origin lies
			// 20 units below, so the push is upward. The tiny random x offset makes it drift left
			// or right instead of straight up.
			float force = (float)(CGameManager.Rand.Next(100) + 1100);
			float forceOffset = 0.0001f + 0.00005f * (float)CGameManager.Rand.NextDouble(); // between 0.0001 and 0.00015;

			if (CGameManager.Rand.NextDouble() > 0.5d)
			{
				forceOffset *= -1;
			}
			obj_rigidbody.AddExplosionForce(obj_rigidbody.mass * force, transform.position + new Vector3(forceOffset, -20.0f, 0.0f), 200.0f);
		}

		m_ComponentStatus = ComponentStatus.Destroyed;

		// Layer 0 takes the destroyed object and its children out of its previous layer.
		CUnityUtils.SetLayerRecursive(gameObject, 0);

		// camera screen shake, when local players core detroyed (outside animation)
		if (CGameManager.MatchManager != null 
			&& m_Controller != null 
			&& m_Controller.Player == CGameManager.MatchManager.LocalPlayerType)
		{
			CGameManager.MatchManager.CameraMatch.StartScreenShake(
										CGameManager.MatchManager.m_CameraAnimationValues.ScreenShake_DestroyComponent.StartStepDelay,
										CGameManager.MatchManager.m_CameraAnimationValues.ScreenShake_DestroyComponent.StartStepNum,
										CGameManager.MatchManager.m_CameraAnimationValues.ScreenShake_DestroyComponent.StartOrthoSizeDiff);
		}

		// autoswitch to other weapon
		if (CCCGlobals.MatchAutoSwitchWeaponOnDestroy == true
			&& m_Controller.Player == CGameManager.MatchManager.LocalPlayerType
			&& m_ComponentFull.Category == ComponentCategory.Weapon)
		{
			(m_Controller as CCCWeaponController).SwitchWeapon();
		}

		DeactivateLifebar();

		// Clear Map: Destorying the Battery Room will kill all enemy weapons in the room
		if (m_ComponentFull.Category == ComponentCategory.RoomSelfDestruction)
		{
			// The area damage hits the opponent of this component's owner.
			CGameManager.SetAreaDamage(CGameManager.MatchManager.GetPlayerTypeOfOpponent(m_Controller.Player), 
				CCCBaseConfiguration.Instance.WeaponRoomExplosionDamage,
				CCCBaseConfiguration.Instance.WeaponRoomExplosionRange,
				transform.position, AmmoCategory.Ammo, Vector2.up, transform.position);

			// Explosion effect
			if (CCCEffectManager.Instance != null)
			{
				for (int i = 0; i < 6; i++)
				{
					// Six explosions with delays of 0.5, 0.7, ..., 1.5 seconds at random points
					// within 20 units.
					CCCEffectManager.Instance.AddEffect("Explosion_CannonV2Standard", 0.5f + (i * 0.2f), CUnityUtils.GetRandomPoint(transform.position, 20.0f));
				}
			}

		}
		// Treasure Room
		else if (m_ComponentFull.Category == ComponentCategory.Treasure)
		{
			GameObject objInstance = CGameManager.GetEffectObjectInstance("treasure_coins");

			if (CAudioManager.Instance != null)
			{
				CAudioManager.Instance.Play("sfx_explosion_modul_treasureroom");
			}

			objInstance.transform.position = transform.position + new Vector3(0, 0, -40.0f);
		}
		else if (m_ComponentFull.Category == ComponentCategory.Core)
		{
			// The achievement counts only for destroying the other player's core outside campaign
			// matches.
			if (m_Controller.Player != CGameManager.MatchManager.LocalPlayerType && CGameManager.MatchModus != MatchType.Campaign)
			{
				// achievements
				// target achievement
				CCCAchievementManager.Instance.OnRelativeEvent("MPDestroy:Core");
			}
		}
		else if (m_ComponentFull.Category == ComponentCategory.Weapon)
		{
			if (m_ComponentFull.WeaponCategory == WeaponCategory.WC_Glider)
			{
				if (m_Controller.Player != CGameManager.MatchManager.LocalPlayerType && CGameManager.MatchModus != MatchType.Campaign)
				{
					// achievements
					// target achievement
					CCCAchievementManager.Instance.OnRelativeEvent("MPDestroy:Glider");
				}
			}
		}
	}

	protected virtual CCCWooka SearchWookaForFlight()
	{
		CCCWooka movableWooka = null;

		// A flight only happens when both the wooka object and its CCCWookaExtra script exist.
		if (m_Wooka != null && m_WookaExtraAnimations != null)
		{
			movableWooka = m_WookaExtraAnimations;
		}

		return movableWooka;
	}

	/// <summary>CCCMatchComponent.StartWookaFlight(CCCWooka). Starts wooka flight animation.<br/></summary>
	/// <param name="_movableWooka">The movable wooka.</param>
	protected virtual void StartWookaFlight(CCCWooka _movableWooka)
	{
		if (_movableWooka == null)
			return;

		// some initial values for movable wooka
		_movableWooka.StartPos = _movableWooka.transform.position;

		// other wooka flight data
		if (CGameManager.MatchManager != null)
		{
			// only local wookas destroyed by network needs correct index
			CGameManager.MatchManager.AddMovableObject(_movableWooka, CGameManager.MatchManager.MovableObjectTotalIdxLocalSafe);
		}

		float groundMoveTime;
		float groundVelocity;
		float _destroyedStartSpeed;
		float _destroyedStartTime;
		CGameManager.GetFlightRandomData(_movableWooka.transform.localScale.x, out groundMoveTime, out groundVelocity, out _destroyedStartSpeed, out _destroyedStartTime);

		_movableWooka.SetFlightData(groundMoveTime, groundVelocity, false, _destroyedStartSpeed, _destroyedStartTime);

		// remove wooka from match component ingame
		_movableWooka.transform.parent = null;

		// wooka animation
		if (_movableWooka != null)
		{
			_movableWooka.StartWookaAnimation("die", true);

			if (CAudioManager.Instance != null)
			{
				CAudioManager.Instance.PlayVariant("sph_wooka_wookdies", PlayType.VT_Random);
			}
		}
	}

	private void ObjectExplode(Vector3 _collisionPosition)
	{
		ObjectExplode(_collisionPosition, "Explosion_Grnd_Stone");
	}

	private void ObjectExplode(Vector3 _collisionPosition, string _explosionName)
	{
		// Without a match manager the component is not deactivated either.
		if (CCCMatchManager.Instance == null)
		{
			return;
		}

		GameObject explosionInstance = CGameManager.InitExplosion(
			_explosionName, this.transform, _collisionPosition, "sfx_explosion");

		// Explosions after the match has ended are registered so they can be cleaned up later.
		if (explosionInstance != null && CCCMatchManager.Instance != null && CCCMatchManager.Instance.MatchFinished == true)
		{
			// explosions after match end has to be cleaned up after
			CCCMatchManager.Instance.AddMatchEffectEndExplosionObjects(explosionInstance);
		}

		SetInActive();
	}

	private void SetInActive()
	{
		// Physics is stopped before deactivation. m_bActivePhysics is cleared so FixedUpdate adds
		// no further force if the object is reactivated.
		GetComponent<Rigidbody>().isKinematic = true;
		m_bActivePhysics = false;

		gameObject.SetActive(false);

		m_bCompActive = false;
	}

	public bool Repair(float _percentFactor)
	{
		// The factor must be in [0, 1]. Returns false for a destroyed component, missing data or
		// full HP.
		if (_percentFactor < 0.0f || _percentFactor > 1.0f || ComponentFull == null || ComponentFull.Base == null)
		{
			return false;
		}

		if (m_ComponentStatus != ComponentStatus.Destroyed && m_ComponentFull.CurrentHp < ComponentFull.Base.Hp)
		{
			// repair sign
			m_BuffRepairObject = CCCBuffManager.Instance.GetRepairToolObject(transform.position, transform.rotation);
			if (m_BuffRepairObject != null)
			{
				m_BuffRepairObject.transform.parent = transform;

				// set position at right center center top of wall
				m_BuffRepairObject.transform.localPosition = CCCBuffManager.Instance.GetBuffSignPosition(this);

				// The repair sign is destroyed by Update after 3 seconds.
				m_fBuffRepairTimer = 3.0f;
			}

			// Repair
			int newHP = m_ComponentFull.CurrentHp + (int)(ComponentFull.Base.Hp * _percentFactor);

			// Limit to maximum HP
			if (newHP > ComponentFull.Base.Hp)
			{
				newHP = (int)ComponentFull.Base.Hp;
			}

			// Set new HP
			m_ComponentFull.CurrentHp = newHP;

			// achievements
			if (CCCAchievementManager.Instance != null && CCCMatchManager.Instance != null)
			{
				if (Controller.Player == CCCMatchManager.Instance.LocalPlayerType)
				{
					CCCAchievementManager.Instance.OnRelativeEvent("Repair", 1);
				}
			}

			return true;
		}

		return false;
	}

	#endregion Comp Methods
}
