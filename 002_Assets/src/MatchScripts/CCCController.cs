/*
 * Builds and runs one side's fortress during a match. A constructor either wires up ready match
 * components or turns plain base components into match components and weapons: it sums their hit
 * points, gives them indices by sorted position, and creates hidden ammo templates, buff objects
 * and lifebar or reloadbar overlays. Callers then use those indices to shoot, aim and apply damage
 * or forced HP. Each HP change lowers the running total and can run the lose check, which disarms
 * the side once no weapon is active. Disarming through Armed clears the side's movable objects,
 * and a disarmed opponent cancels or blocks incoming damage.
 */
using UnityEngine;
using System.Collections.Generic;


public class CCCController
{
	//-------------------------------------------------

	public delegate void OnLogAmmoShotDelegate(int _iUsedWeaponIdx, bool _bHit);

	//-------------------------------------------------
	
	protected bool					m_bArmed				= true;
	/// <summary>
	/// Set only by SetAllWeaponLocked: false for the unarmed status, true for any other status.
	/// </summary>
	protected bool					m_bWeaponLocked;
	protected PlayerType			m_PlayerType;
	protected GameObject			m_PlayerFortress;
	protected CCCMatchComponent		m_PlayerFortressCoreComponent;
	protected CCCWeapon[]			m_Weapons;
	protected CCCMatchComponent[]	m_Components;
	protected CCCBuff[]				m_Buffs;
	/// <summary>
	/// Holder created by CreateAmmoPrefabs; it parents the template ammo objects and is destroyed
	/// in OnRemoveManager.
	/// </summary>
	protected GameObject			m_AmmoPrefabs;
	/// <summary>
	/// Sum of CurrentHp over all base components, summed once in CreateComponentsAndWeapons;
	/// HpTotalCurrent starts equal to it and is lowered by the damage methods.
	/// </summary>
	protected float					m_fHpTotal;
	protected float					m_fHpTotalCurrent;
	/// <summary>
	/// First waffenRaum-category component on the fortress, set only by the fortress-object
	/// constructor.
	/// </summary>
	protected CCCComponent			m_weaponRoom;
	/// <summary>
	/// numWookas counts extra names handed out by GetRandomWookaExtraName without force;
	/// numWookaRequest counts every such unforced call.
	/// </summary>
	private int						numWookas			= 0;
	private int						numWookaRequest		= 0;

	public OnLogAmmoShotDelegate	OnLogAmmoShot;

	//-------------------------------------------------

	public CCCController(PlayerType _PlayerType,
		CCCMatchComponent[] _Components, CCCWeapon[] _Weapons, CCCBuff[] _Buffs)
	{
		
		// Takes components that are already match components; null arrays become empty ones so the
		// later Length checks hold. Nothing is summed here, so both HP totals stay at zero.
		m_PlayerType = _PlayerType;
		if (_Weapons != null) 
		{
			m_Weapons = _Weapons;
			foreach (CCCWeapon wea in _Weapons)
			{
				wea.Controller = this;
			}
		}
		else
		{
			m_Weapons = new CCCWeapon[0];
		}

		if (_Components != null)
		{
			m_Components = _Components;
			foreach (CCCComponent comp in _Components)
			{
				comp.Controller = this;
			}
		}
		else
		{
			m_Components = new CCCMatchComponent[0];
		}
		if (_Buffs != null)
		{
			m_Buffs = _Buffs;
		}
		else
		{
			m_Buffs = new CCCBuff[0];
		}
		
	}
	
	public CCCController(PlayerType _PlayerType,
							CCCComponent[] _BaseComponents, CCCBasePlayerBuff[] _BaseBuffs)
	{

		// Builds match components, weapons and buffs from plain base components; no lifebars or
		// weapon room are set up on this path.
		m_PlayerType = _PlayerType;
		this.CreateComponentsAndWeapons(_BaseComponents, ref m_Weapons, ref m_Components);
		this.CreateBuffButtons(_BaseBuffs, out m_Buffs);
	}

	public CCCController(PlayerType _PlayerType,
							GameObject _coreComponentObject, CCCBasePlayerBuff[] _BaseBuffs)
	{

		m_PlayerType = _PlayerType;
		m_PlayerFortress = _coreComponentObject;
		// When no scripts are found, weapons, components and buffs stay unset, and
		// InitEffectObjects then skips its loop because m_Components is null.
		CCCComponent[] compsBase = CUnityUtils.GetScripts<CCCComponent>(_coreComponentObject);
		if (compsBase != null)
		{
			this.CreateComponentsAndWeapons(compsBase, ref m_Weapons, ref m_Components);
			this.CreateBuffButtons(_BaseBuffs, out m_Buffs);
		}
		if (_coreComponentObject != null)
		{
			m_PlayerFortressCoreComponent = _coreComponentObject.GetComponent<CCCMatchComponent>();
		}

		// Must run after the components exist, since it walks m_Components.
		this.InitEffectObjects();

		List<CCCComponent> specialComps;
		// Only the first match found is kept as the weapon room.
		if (CCCFortressEditorManager.GetComponentCategoryCount(ComponentCategory.waffenRaum, m_PlayerFortress, out specialComps) > 0)
		{
			m_weaponRoom = specialComps[0];
		}
	}
	
	//-------------------------------------------------
	
	public PlayerType	Player
	{
		get { return m_PlayerType; }
	}

	public GameObject PlayerFortress
	{
		get { return m_PlayerFortress; }
	}

	public CCCMatchComponent PlayerFortressCoreComponent
	{
		get { return m_PlayerFortressCoreComponent; }
	}

	public CCCWeapon[]	Weapons
	{
		get { return m_Weapons; }
	}
	
	public CCCMatchComponent[]	Components
	{
		get { return m_Components; }
	}

	public CCCBuff[] Buffs
	{
		get	{ return m_Buffs; }
	}

	public float	HpTotalCurrent
	{
		get {return m_fHpTotalCurrent; }
		set {m_fHpTotalCurrent = value; }
	}
	
	public float	HpTotal
	{
		get {return m_fHpTotal; }
		set {m_fHpTotal = value; }
	}

	public bool		Armed
	{
		get { return m_bArmed; }
		set 
		{ 
			m_bArmed = value; 
			// Setting false removes every movable object of this player from the match; setting
			// true only stores the flag.
			if (!m_bArmed && CCCMatchManager.Instance != null)
			{
				CCCMatchManager.Instance.DeleteAllPlayerMovableObjects(m_PlayerType);
			}
		}
	}

	public bool		WeaponLocked
	{
		get { return m_bWeaponLocked; }
	}

	//-------------------------------------------------

	public virtual void	OnStartController()
	{
		
	}
	
	/// <summary>
	/// Empty, like OnStartController; subclasses that need per-frame work override it.
	/// </summary>
	public virtual void	OnUpdateController(float aTimeElapsed)
	{
		
	}
	
	public virtual void	OnRemoveManager()
	{
		// Destroying the holder also destroys the ammo templates parented under it.
		if (m_AmmoPrefabs != null)
			UnityEngine.Object.Destroy(m_AmmoPrefabs);
	}

	//-------------------------------------------------
	
	protected virtual void		InitEffectObjects()
	{
		// For each weapon and carrier, adds an EffectParent at the component's origin and places a
		// hidden lifebar in it; weapons also get a hidden reloadbar. Both bars sit at the weapon's
		// effect offset, the lifebar at z -40 and the reloadbar at z -20.
		if (m_Components != null) 
		{
			foreach (CCCMatchComponent match in m_Components)
			{
				if (match.ComponentFull.Category == ComponentCategory.weapon || match.ComponentFull.Category == ComponentCategory.carrier)
				{
					GameObject effectParentObject = new GameObject("EffectParent");
					effectParentObject.transform.parent = match.transform;
					effectParentObject.transform.localPosition = Vector3.zero;

					//set the offset of the lifebar (and reloadbar if weapon) and set parent
					bool typeValid = false;
					AmmoCategory type = AmmoCategory.beton;
					Vector3 offset = Vector3.zero;
					// Only weapons get an anchor-based offset, so carriers keep a zero offset; the
					// cast relies on CreateComponentsAndWeapons adding CCCWeapon to
					// weapon-category components.
					if (match.ComponentFull.Category == ComponentCategory.weapon)
					{
						offset = GetEffectObjectOffset((CCCWeapon)match, out typeValid, out type);
					}
					
					GameObject lifebarObject;
					CGameManager.GetGameObjectInstance("Lifebar_Base", Faction.Freakadelic, out lifebarObject);
					if (lifebarObject != null)
					{
						lifebarObject.transform.parent = effectParentObject.transform;
						lifebarObject.transform.localPosition = offset + new Vector3(0f, 0f, -40f);

						// Turm, standard and laser weapons and all carriers get their lifebar
						// lowered by 5; for example, a laser with offset (3, 4, 0) ends at (3, -1,
						// -40).
						if (typeValid)
						{
							if (type == AmmoCategory.turm || type == AmmoCategory.standard || type == AmmoCategory.laser)
							{
								lifebarObject.transform.localPosition += new Vector3(0f, -5f, 0f);
							}
						}
						else if (match.ComponentFull.Category == ComponentCategory.carrier)
						{
							lifebarObject.transform.localPosition += new Vector3(0f, -5f, 0f);
						}

						match.LifebarObject = lifebarObject;
						if (CGameManager.MatchManager != null && CGameManager.MatchManager.CameraMatch != null)
						{ 
							// A flipped match camera mirrors the lifebar on x so it still reads
							// the right way.
							if (((CCamera2D)CGameManager.MatchManager.CameraMatch).FlippedCamera)
							{
								lifebarObject.transform.localScale = new Vector3(-lifebarObject.transform.localScale.x, lifebarObject.transform.localScale.y, lifebarObject.transform.localScale.z);
							}
						}
						else
						{
							CDralaviaDebug.LogWarning("match camera is null", CDralaviaLogType.MatchManager);
						}

						// In sync online play, non-enemy sides are mirrored again; with a flipped
						// camera as well, the two mirrorings cancel out.
						if (CGameManager.MatchModus == MatchType.SyncOnlineMultiplayer && m_PlayerType != PlayerType.enemy)
						{
							match.LifebarObject.transform.localScale = new Vector3(match.LifebarObject.transform.localScale.x * -1, match.LifebarObject.transform.localScale.y, match.LifebarObject.transform.localScale.z);
						}
						// Bars start hidden and are revealed by other code.
						CUnityUtils.SetGameObjectHide(lifebarObject);
					}

					if (match.ComponentFull.Category == ComponentCategory.weapon)
					{
						GameObject reloadbarObject;
						CGameManager.GetGameObjectInstance("Reloadbar_Base", Faction.Freakadelic, out reloadbarObject);
						if (reloadbarObject != null)
						{
							reloadbarObject.transform.parent = effectParentObject.transform;
							reloadbarObject.transform.localPosition = offset + new Vector3(0f, 0f, -20f);

							if (typeValid)
							{
								// Vakuum and abprall weapons get their reloadbar raised by 5.
								if (type == AmmoCategory.vakuum || type == AmmoCategory.abprall)
								{
									reloadbarObject.transform.localPosition += new Vector3(0f, 5f, 0f);
								}
							}
							
							(match as CCCWeapon).ReloadObject = reloadbarObject;
							// The reloadbar follows the component's own Flipped flag, not the
							// camera.
							if (match.Flipped)
							{
								reloadbarObject.transform.localScale = new Vector3(-reloadbarObject.transform.localScale.x, reloadbarObject.transform.localScale.y, reloadbarObject.transform.localScale.z);
							}
							CUnityUtils.SetGameObjectHide(reloadbarObject);
						}
					}
				}
			}
		}
	}

	protected Vector3		GetEffectObjectOffset(CCCWeapon wea, out bool weaponTypeValid, out AmmoCategory weaponType)
	{
		// An ortho size of 100 gives a scale of 1, so the anchor offsets are used unscaled.
		Vector3 offset = GetWeaponBaseAnchorPointOffset(wea, 100);

		weaponTypeValid = CCCFortressManager.Instance.GetWeaponType(wea, out weaponType);
		if (weaponTypeValid)
		{
			float xOffset = 0;
			// Standard and turm shift right by 9 and laser shifts left by 9; for example, an
			// anchor at (12, 4) becomes (21, 4) for standard and (3, 4) for laser.
			if (weaponType == AmmoCategory.standard || weaponType == AmmoCategory.turm)
			{
				xOffset = 9f;
			}
			else if (weaponType == AmmoCategory.laser)
			{
				xOffset = -9f;
			}
			if (xOffset != 0)
			{
				offset += new Vector3(xOffset, 0f, 0f);
			}
		}

		// The enemy side is mirrored, so a laser offset of (3, 4) becomes (-3, 4).
		if (m_PlayerType == PlayerType.enemy)
		{
			offset.x = offset.x * -1;
		}

		return offset;
	}

	protected Vector3		GetWeaponBaseAnchorPointOffset(CCCWeapon _weapon, float _newOrthoSize)
	{
		Vector3 offset = Vector3.zero;
		// Offsets scale linearly with ortho size over 100; a size of 50 turns an OffsetX of 12
		// into 6.
		float anchorScale = _newOrthoSize / 100;

		if (_weapon.ComponentFull.BaseAnchorpoint != null)
		{
			offset.x = _weapon.ComponentFull.BaseAnchorpoint.Anchorpoint.OffsetX * anchorScale;
			offset.y = _weapon.ComponentFull.BaseAnchorpoint.Anchorpoint.OffsetY * anchorScale;
			offset.z = 0;
			
			// A zero offset is only logged, and the zero vector is still returned.
			if (offset.x == 0 && offset.y == 0)
			{
				CDralaviaDebug.Log("CCCWeaponController: kein Offset", CDralaviaLogType.MatchManager);
			}
		}
		else
		{
			CDralaviaDebug.LogError("CCCWeaponController: keine Ankerpunktdaten", CDralaviaLogType.MatchManager);
		}

		return offset;
	}

	protected virtual void		CreateComponentsAndWeapons(CCCComponent[] _BaseComponents, 
		ref CCCWeapon[] _Weapons, ref CCCMatchComponent[] _Components)
	{
		// Two passes over the base components. The first sums HP and sorts the weapons and all
		// components by position. The second adds a match component or weapon to each GameObject,
		// copies the data across and places it at its sorted index.
		if (_BaseComponents != null)
		{
			int numWeapons = 0;

			List<CCCComponent> componentsSorted = new List<CCCComponent>();
			List<CCCComponent> componentsTotalSorted = new List<CCCComponent>();
			foreach (CCCComponent comp in _BaseComponents)
			{
				m_fHpTotal += comp.ComponentFull.CurrentHp;

				if (comp.ComponentFull.Category == ComponentCategory.weapon)
				{
					numWeapons++;
					componentsSorted.Add(comp);
				}
				componentsTotalSorted.Add(comp);
			}
			// Weapon indices come from the position among weapons only, and component indices from
			// the position among all components.
			componentsSorted.Sort(CCCMatchManagerBase.ComparePosition);
			componentsTotalSorted.Sort(CCCMatchManagerBase.ComparePosition);

			m_fHpTotalCurrent = m_fHpTotal;

			_Weapons = new CCCWeapon[numWeapons];
			_Components = new CCCMatchComponent[_BaseComponents.Length];

			foreach (CCCComponent comp in _BaseComponents)
			{
				CComponentSetup compSetup = comp.gameObject.GetComponent<CComponentSetup>();

				CCCMatchComponent newComp = null;
				
				if (comp.ComponentFull.Category == ComponentCategory.weapon)
				{
					CCCWeapon newWeapon = comp.gameObject.AddComponent<CCCWeapon>();
					newComp = newWeapon;

					// WeaponIndex is only assigned for positions above 0, so the first weapon in
					// sorted order keeps the value the new CCCWeapon already holds.
					int weaponIndex = componentsSorted.IndexOf(comp);
					if (weaponIndex>0)
					{
						newWeapon.WeaponIndex = weaponIndex;
					}

					if (compSetup != null)
					{
						newWeapon.GunSprite = compSetup.GunSprite;
						newWeapon.GunEffect = compSetup.GunEffect;
						newWeapon.AmmoSpawnPoint = compSetup.AmmoSpawnPoint;
					}
					_Weapons[newWeapon.WeaponIndex] = newWeapon;
				}
				else
				{
					newComp = comp.gameObject.AddComponent<CCCMatchComponent>();
				}

				newComp.Controller = this;
				newComp.ParentOrgaObject = comp.ParentOrgaObject;
				newComp.ComponentFull = comp.ComponentFull;
				newComp.Flipped = comp.Flipped;
				newComp.CompIndex = componentsTotalSorted.IndexOf(comp);
				
				newComp.EndDoubleSidedSprite = comp.EndDoubleSidedSprite;
				newComp.EndLeftSidedSprite = comp.EndLeftSidedSprite;
				newComp.EndRightSidedSprite = comp.EndRightSidedSprite;
				newComp.BaseSprite = comp.BaseSprite;

				newComp.WookaCharacterObject = comp.WookaCharacterObject;
				newComp.WookaLine = comp.WookaLine;
				newComp.ShadowObject = comp.ShadowObject;
				newComp.WookaKingObject = comp.WookaKingObject;

				// Setup data replaces the BaseSprite copied from the base component above, and
				// then the setup script is destroyed.
				if (compSetup != null)
				{
					newComp.BaseSprite = compSetup.BaseSprite;

					UnityEngine.Object.Destroy(compSetup);
				}

				// Writes to the field rather than the ref parameter. Callers pass m_Components as
				// that parameter, so the array allocated above is the one indexed here.
				if (m_Components.Length > newComp.CompIndex)
				{
					m_Components[newComp.CompIndex] = newComp;
				}
				else
				{
					CDralaviaDebug.LogError("Component Index invalid", CDralaviaLogType.MatchManager);
				}
				
				if (CCCGlobals.bGeneralShowDebugInfos)
				{
					CDralaviaDebug.Log(newComp.CompIndex + " " + newComp.ComponentFull.GameObjectName, CDralaviaLogType.MatchManager);
				}
			}

			// Base components are destroyed only after every match component has copied their
			// data.
			foreach (CCCComponent comp in _BaseComponents)
			{
				UnityEngine.Object.Destroy(comp);
			}

			// m_Weapons is already the new array here, because callers pass it by ref.
			this.CreateAmmoPrefabs(m_Weapons);
		}
	}
	
	/// <summary>
	/// Each weapon gets a standard and a boosted ammo template, parented under a holder placed at x
	/// = -1000.
	/// </summary>
	protected virtual void		CreateAmmoPrefabs(CCCWeapon[] _weapons)
	{
		if (_weapons == null)
		{
			return;
		}

		m_AmmoPrefabs = new GameObject("AmmoPrefabs");
		m_AmmoPrefabs.transform.position = new Vector3(-1000, 0, 0);

		foreach (CCCWeapon w in _weapons)
		{
			w.AmmoStandardObject = this.CreateAmmoPrefab(w.ComponentFull.StandardAmmoId);
			w.AmmoBoostedObject = this.CreateAmmoPrefab(w.ComponentFull.BoostedAmmoId);
		}
	}

	protected virtual GameObject	CreateAmmoPrefab(int ammoId)
	{
		// Without a fortress manager, an empty NullObject is returned and not parented under the
		// holder, so OnRemoveManager does not destroy it.
		if (CCCFortressManager.Instance == null)
		{
			return new GameObject("NullObject");
		}
		else
		{
			GameObject ammoObject = CCCFortressManager.Instance.CreateAmmoObject(ammoId);
			ammoObject.transform.parent = m_AmmoPrefabs.transform;
			ammoObject.transform.localPosition = Vector3.zero;
			return ammoObject;
		}
	}
	
	protected virtual void		CreateBuffButtons(CCCBasePlayerBuff[] _BaseBuff, out CCCBuff[] _Buffs)
	{
		if (_BaseBuff == null)
		{
			_Buffs = new CCCBuff[0];
			return;
		}

		// The array always matches the base buff count, so slot i lines up with base buff i.
		_Buffs = new CCCBuff[_BaseBuff.Length];

		// Without a match manager, every slot stays null.
		if (CCCMatchManager.Instance == null)
		{
			return;
		}
		
		for (int i=0; i<_BaseBuff.Length; i++)
		{
			// An invalid buff id leaves its slot null and logs the id, so the indices of the other
			// buffs do not shift.
			if (CCCFortressManager.IsBuffValid(((CCCBaseInventoryItem)_BaseBuff[i]).Id))
			{
				_Buffs[i] = CCCFortressManager.Instance.CreateBuff(CCCMatchManager.Instance.GetPlayerId(m_PlayerType), _BaseBuff[i]);
			}
			else
			{
				_Buffs[i] = null;
				CDralaviaDebug.LogError("Buff invalid! Id: " + ((CCCBaseInventoryItem)_BaseBuff[i]).Id);
			}
		}
	}

	//--------------------------------------

	public virtual bool		ActivateBuff(int _buffSlotIdx, int _movableObjIdx, Vector2 _movableObjPos, int _weaponIdx)
	{
		return false;
	}

	public virtual CCCAmmo	Shoot(int _WeaponIdx, bool _boosted)
	{
		// Passing -1 for angle and power keeps the weapon's current aim and power; the movable
		// object index comes from the match manager's total.
		return this.Shoot(_WeaponIdx, -1, -1, CGameManager.MatchManager.MovableObjectTotalIdx, _boosted); 
	}

	public virtual CCCAmmo	Shoot(int _WeaponIdx, float _Angle, float _Power, int _MovableObjectIdx, bool _boosted)
	{
		if (_WeaponIdx < m_Weapons.Length && _WeaponIdx >= 0 && m_Weapons[_WeaponIdx] != null)
		{
			// Negative angle or power values mean "leave unchanged", which lets the short overload
			// reuse this path.
			if (_Angle >= 0)
			{
				m_Weapons[_WeaponIdx].SetAngle(_Angle);
			}
			if (_Power >= 0)
			{
				m_Weapons[_WeaponIdx].SetShotPower(_Power);
			}

			CCCAmmo ammoMatch = null;
			// The weapon is told whether this controller is the local player's side.
			if (m_PlayerType == CGameManager.MatchManager.LocalPlayerType)
			{
				ammoMatch = m_Weapons[_WeaponIdx].Shoot(true, _MovableObjectIdx, _boosted);
			}
			else
			{
				ammoMatch = m_Weapons[_WeaponIdx].Shoot(false, _MovableObjectIdx, _boosted);
			}
			return ammoMatch;
		}
		else
		{
			CDralaviaDebug.LogError("Shoot Error", CDralaviaLogType.MatchManager);
			return null;
		}
	}

	public virtual float		SetWeaponAngle(int _WeaponIdx, float _angle)
	{
		if (_WeaponIdx < m_Weapons.Length && _WeaponIdx >= 0 && m_Weapons[_WeaponIdx] != null)
		{
			// Returns the angle the weapon reports after setting it, or the input unchanged for a
			// bad index.
			_angle = m_Weapons[_WeaponIdx].SetAngle(_angle);
		}
		else
		{
			CDralaviaDebug.LogError("SetWeaponAngle Error", CDralaviaLogType.MatchManager);
		}
		return _angle;
	}

	public virtual void		SetAllWeaponLocked(WeaponStatus _status)
	{
		// With no weapons array, the lock flag keeps its previous value.
		if (m_Weapons == null)
		{
			return;
		}

		if (_status == WeaponStatus.unarmed)
		{
			m_bWeaponLocked = false;
		}
		else
		{
			m_bWeaponLocked = true;
		}
	}

	public virtual void		ResetCurrentAmmo(int _WeaponIdx)
	{
		if (_WeaponIdx < m_Weapons.Length && _WeaponIdx >= 0 && m_Weapons[_WeaponIdx] != null)
		{
			m_Weapons[_WeaponIdx].ResetCurrentAmmo();
		}
		else
		{
			CDralaviaDebug.LogError("ResetCurrentAmmo Error", CDralaviaLogType.MatchManager);
		}
	}

	//==================================================

	public virtual bool		SetComponentDamage(int _componentIdx, int _damage)
	{
		// Runs the lose check by default.
		return this.SetComponentDamage(_componentIdx, _damage, true);
	}

	public virtual bool		SetComponentDamage(int _componentIdx, int _damage, bool _checkLoseCondition)
	{
		// A disarmed side has every component damaged by its full current HP. This applies outside
		// training, or in the deactivated-AI and add-buff training types. HpTotalCurrent is not
		// changed on this path.
		if (!this.Armed && (!CCCTutorialManager.Training || ( CCCTutorialManager.TrainingType == TrainingType.FortressDeactivatedAI || CCCTutorialManager.TrainingType == TrainingType.FortressAddBuff)))
		{
			if (m_Components != null)
			{
				foreach (CCCMatchComponent item in m_Components)
				{
					item.SetDamage(item.HpCurrent);
				}
			}
			return true;
		}
		// The opponent is enemy for the player and player for anything else; if that side is
		// disarmed, the hit still goes through with zero damage.
		if (CGameManager.MatchManager.GetController(m_PlayerType == PlayerType.enemy ? PlayerType.player : PlayerType.enemy) != null)
		{
			if (CGameManager.MatchManager.GetController(m_PlayerType == PlayerType.enemy ? PlayerType.player : PlayerType.enemy).Armed == false)
			{
				_damage = 0;
			}
		}

		// The hit only applies to an existing, not yet destroyed, non-transport component that has
		// data.
		if (m_Components.Length > _componentIdx && m_Components[_componentIdx] != null 
			&& m_Components[_componentIdx].ComponentStatus != ComponentStatus.destroyed
			&& m_Components[_componentIdx].ComponentFull != null 
			&& m_Components[_componentIdx].ComponentFull.Category != ComponentCategory.transport)
		{
			// The HP lost is capped at what the component has left: 50 damage on 30 HP counts as
			// 30.
			int nfallenHP = 0;
			if (_damage > m_Components[_componentIdx].HpCurrent)
			{
				nfallenHP = m_Components[_componentIdx].HpCurrent;
			}
			else
			{
				nfallenHP = _damage;
			}

			// A lethal hit also destroys the non-transport children. With children at 10 and 5 HP,
			// the 30 HP lost above grows to 45 subtracted from the total.
			if (m_Components[_componentIdx].HpCurrent <= _damage)
			{
				CCCMatchComponent[] childs = m_Components[_componentIdx].GetChildMatchComponents();
				if (childs != null)
				{
					foreach (CCCMatchComponent item in childs)
					{
						if (item.ComponentFull.Category != ComponentCategory.transport)
						{
							nfallenHP += item.HpCurrent;
							item.SetDamage(item.HpCurrent);
						}
					}
				}
			}

			m_Components[_componentIdx].SetDamage(_damage);
			this.HpTotalCurrent -= nfallenHP;
			if (_checkLoseCondition)
			{
				CheckLoseCondition();
			}
			return true;
		}
		else
		{
			// The lose check runs even when the hit is rejected.
			if (_checkLoseCondition)
			{
				CheckLoseCondition();
			}
			return false;
		}
	}
	
	public virtual bool		SetComponentForceHP(int _componentIdx, int _hp)
	{
		return this.SetComponentForceHP(_componentIdx, _hp, true);
	}
	
	/// <summary>
	/// Sets a component's HP directly and adjusts the running total by the difference, including
	/// any children destroyed as a result.
	/// </summary>
	public virtual bool		SetComponentForceHP(int _componentIdx, int _hp, bool _checkLoseCondition)
	{
		// Unlike SetComponentDamage, this disarmed branch has no training exception.
		if (!this.Armed)
		{
			if (m_Components != null)
			{
				foreach (CCCMatchComponent item in m_Components)
				{
					item.SetDamage(item.HpCurrent);
				}
			}
			return true;
		}
		// A disarmed opponent blocks the change entirely: it returns false without a lose check.
		if (CGameManager.MatchManager.GetController(m_PlayerType == PlayerType.enemy ? PlayerType.player : PlayerType.enemy) != null)
		{
			if (CGameManager.MatchManager.GetController(m_PlayerType == PlayerType.enemy ? PlayerType.player : PlayerType.enemy).Armed == false)
			{
				return false;
			}
		}

		if (m_Components.Length > _componentIdx && m_Components[_componentIdx] != null 
			&& m_Components[_componentIdx].ComponentFull != null 
			&& m_Components[_componentIdx].ComponentFull.Category != ComponentCategory.transport)
		{
			int nfallenHP = 0;
			// Raising HP gives a negative loss and so raises the total; going from HpCurrent 20 to
			// 35 yields -15, so HpTotalCurrent grows by 15.
			if (_hp != m_Components[_componentIdx].HpCurrent)
			{
				nfallenHP = m_Components[_componentIdx].HpCurrent - _hp;
			}

			m_Components[_componentIdx].SetForceHp(_hp);

			// Children are only cleared when the forced HP leaves the component destroyed.
			if (m_Components[_componentIdx].ComponentStatus == ComponentStatus.destroyed)
			{
				CCCMatchComponent[] childs = m_Components[_componentIdx].GetChildMatchComponents();
				if (childs != null)
				{
					foreach (CCCMatchComponent item in childs)
					{
						if (item.ComponentFull.Category != ComponentCategory.transport)
						{
							nfallenHP += item.HpCurrent;
							item.SetDamage(item.HpCurrent);
						}
					}
				}
			}
			this.HpTotalCurrent -= nfallenHP;
			if (_checkLoseCondition)
			{
				CheckLoseCondition();
			}
			return true;
		}
		else
		{
			if (_checkLoseCondition)
			{
				CheckLoseCondition();
			}
			return false;
		}
	}

	private void	CheckLoseCondition()
	{
		// Disarms the side once no active weapon remains, unless the match is already finished.
		// Setting Armed also removes the side's movable objects; ending the match additionally
		// depends on the global flag.
		if (!CheckForWeapons() && !CGameManager.MatchManager.MatchFinished)
		{
			this.Armed = false;
			if (CCCGlobals.bMatchLoseWithoutWeapon && CCCMatchManager.Instance != null)
            {
                CCCMatchManager.Instance.HostRequestMatchFinished(m_PlayerType);
            }
        }
	}

	//----------------------------------

	public void		LogAmmoShot(int _iWeaponIdx, bool _bHit)
	{
		// Forwards the shot result to any subscribers.
		if (OnLogAmmoShot != null)
		{
			OnLogAmmoShot(_iWeaponIdx, _bHit);
		}
	}

	//----------------------------------

	public virtual bool CheckForWeapons()
	{
		// True as soon as one weapon is non-null and active.
		if (Weapons != null)
		{
			for (int i = 0; i < Weapons.Length; i++)
			{
				if (Weapons[i] != null && Weapons[i].ComponentStatus == ComponentStatus.active)
				{
					return true;
				}
			}
		}
		return false;
	}
	
	public virtual bool CheckForComponents()
	{
		if (Components != null)
		{
			for (int i=0; i<Components.Length; i++)
			{
				// Like CheckForWeapons, but counts any active non-transport component.
				if (Components[i] != null && Components[i].ComponentFull.Category != ComponentCategory.transport && Components[i].ComponentStatus == ComponentStatus.active)
				{
					return true;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Unforced calls hand out a name only while numWookas is below 40% of the non-weapon
	/// components; otherwise an empty string is returned. Forced calls always fetch a name and do
	/// not change either counter.
	/// </summary>
	public string	GetRandomWookaExtraName(bool _force)
	{
		string wookaName = "";
		if (!_force)
		{
			numWookaRequest++;

			// For example, 12 components and 2 weapons give (int)(10 * 0.4) = 4.
			int maxWookas = (int) ((m_Components.Length - m_Weapons.Length) * 0.4f);

			// Below the cap, a name comes from a coin flip, or is granted anyway once
			// numWookaRequest reaches the weapon count minus the names already given.
			if (CGameManager.Rand.Next(2) > 0 && numWookas < maxWookas
				|| (numWookas < maxWookas && numWookaRequest >= m_Weapons.Length - numWookas))
			{
				wookaName = CGameManager.Instance.GetRandomWookaExtraName();
				numWookas++;
			}
		}
		else
		{
			wookaName = CGameManager.Instance.GetRandomWookaExtraName();
		}
		return wookaName;
	}

	public string	GetRandomWookaWeaponName(AmmoCategory _ammocategory)
	{
		// Returns an empty string when no game manager exists.
		if (CGameManager.Instance != null)
		{
			return CGameManager.Instance.GetRandomWookaWeaponName(_ammocategory);
		}
		return string.Empty;
	}
	
	public void		StartWookaAnimation(string _state, bool _exclusive)
	{
		// Wraps the single state into an array so both overloads share one path.
		string[] states = { _state };
		StartWookaAnimation(states, _exclusive);
	}
	
	public void		StartWookaAnimation(string[] _states, bool _exclusive)
	{
		if (m_Components != null && m_Components.Length > 0)
		{
			foreach (CCCMatchComponent item in m_Components)
			{
				if (item.WookaExtraScript != null
					&& item.ComponentStatus == ComponentStatus.active)
				{
					// Each active component with an extra script draws its own random state, so
					// components can play different states; null entries are skipped.
					int idx = CGameManager.Rand.Next(_states.Length);

					if (_states[idx] != null)
					{
						item.WookaExtraScript.StartWookaAnimation(_states[idx], _exclusive);
					}
				}
			}
		}
	}

	public void		ResetWookaAnimation()
	{
		if (m_Components != null && m_Components.Length > 0)
		{
			foreach (CCCMatchComponent item in m_Components)
			{
				if (item.WookaExtraScript != null
					&& item.ComponentStatus == ComponentStatus.active)
				{
					// Only active components with an extra script have their override cleared.
					item.WookaExtraScript.OverrideState = false;
				}
			}
		}
	}
}
