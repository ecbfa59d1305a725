/*
 * Tracks activated buffs and answers, per player type, whether a shield is active or how strong a
 * boost is. CCCBuff.ActivateBuff adds each buff here with its activation time, and CCCMatchManager
 * maps each buff's player id to a player type. Shield checks count a buff only within its
 * duration. The class also places buff effects and spawns random support boxes as movable match
 * objects.
 */
using System.Collections.Generic;
using UnityEngine;

public class CCCBuffManager : CDralaviaManagerBase
{
	public const string BuffShield_CannonCatapult = "Buff_Shd_1";
	public const string BuffShield_DragonMage = "Buff_Shd_2";
	public const string BuffShield_All = "Buff_Shd_3";
	public const string BuffShieldGlobal_Defense = "Buff_Shd_Global_Def";
	public const string BuffShieldGlobal_Offense = "Buff_Shd_Global_Off";
	public const float BuffShield_Duration = 15.0f;

	private static CCCBuffManager m_Instance = null;
	private List<CCCBuff> m_ActiveBuffs = new List<CCCBuff>();

	public static CCCBuffManager Instance
	{
		get { return m_Instance; }
	}

	protected override void OnAddManager()
	{
		m_Instance = this;
	}

	protected override void OnRemoveManager()
	{
		m_Instance = null;
	}

	public void AddActiveBuff(CCCBuff _buff)
	{
		m_ActiveBuffs.Add(_buff);
	}

	private bool IsActive(PlayerType _playerType, string _buffName, float _duration)
	{
		// Example: a shield activated at Time.time 100 with duration 15 counts while Time.time is
		// below 115. A buff of the other player type, or any buff while there is no match manager,
		// never counts.
		return m_ActiveBuffs.Exists(b => b.BuffName == _buffName && Time.time - b.ActivationTime < _duration
			&& CCCMatchManager.Instance != null && CCCMatchManager.Instance.GetPlayerType(b.PlayerId) == _playerType);
	}

	public bool IsActiveShieldBuff(PlayerType _playerType, AmmoCategory _ammoCategory)
	{
		// BuffShield_All covers every ammo category; the other two shields cover two categories
		// each. Any other category is covered only by BuffShield_All.
		return IsActive(_playerType, BuffShield_All, BuffShield_Duration)
			|| ((_ammoCategory == AmmoCategory.Cannon || _ammoCategory == AmmoCategory.Catapult) && IsActive(_playerType, BuffShield_CannonCatapult, BuffShield_Duration))
			|| ((_ammoCategory == AmmoCategory.Dragon || _ammoCategory == AmmoCategory.Mage) && IsActive(_playerType, BuffShield_DragonMage, BuffShield_Duration));
	}

	public bool IsActiveSpecialShieldBuff(PlayerType _playerType, ShieldType _shieldType)
	{
		// Global shields use the configured duration, or 15 seconds without a configuration; any
		// type other than GlobalOffense checks the defense buff.
		float duration = CCCBaseConfiguration.Instance != null ? CCCBaseConfiguration.Instance.BuffShieldGlobalDuration : 15.0f;
		return IsActive(_playerType, _shieldType == ShieldType.GlobalOffense ? BuffShieldGlobal_Offense : BuffShieldGlobal_Defense, duration);
	}

	public float GetFightBoostMultiplicator(PlayerType _playerType, BoostBuffType _type)
	{
		float factor = 1.0f;
		foreach (CCCBuff buff in m_ActiveBuffs)
		{
			// Every matching buff counts, with no duration check: two matching boost buffs give a
			// factor of 3.0. The name ends with the enum member's name.
			if (buff.BuffName == "Buff_Boost_" + _type && CCCMatchManager.Instance != null && CCCMatchManager.Instance.GetPlayerType(buff.PlayerId) == _playerType)
			{
				factor += 1.0f;
			}
		}
		return factor;
	}

	public int GetMeteorMovableIndex()
	{
		return CCCMatchManager.Instance.MovableObjectTotalIdx;
	}

	public bool GetBuffStartPosition(int _playerId, string _buffName, out Vector2 _position)
	{
		_position = Vector2.zero;
		if (CCCMatchManager.Instance == null)
		{
			return false;
		}
		PlayerType playerType = CCCMatchManager.Instance.GetPlayerType(_playerId);
		// Names containing meteor in any case start 300 units above the opponent's fortress; other
		// buffs start at the player's own fortress. Storing the Vector3 in a Vector2 drops z.
		if (_buffName.ToLower().Contains("meteor"))
		{
			_position = CCCMatchManager.Instance.GetFortressPosition(CCCMatchManager.Instance.GetPlayerTypeOfOpponent(playerType)) + new Vector3(0.0f, 300.0f, 0.0f);
		}
		else
		{
			_position = CCCMatchManager.Instance.GetFortressPosition(playerType);
		}
		return true;
	}

	public GameObject GetRepairToolObject(Vector3 _position, Quaternion _rotation)
	{
		return CGameManager.GetEffectObjectInstance("Buff_RepairTool", _position, _rotation);
	}

	public Vector3 GetBuffSignPosition(CCCMatchComponent _component)
	{
		ObjectDimensions dimensions = CCCFortressManager.GetObjectDimensions(_component.gameObject);
		// Top edge center of the component's dimensions, one unit lower on z.
		return dimensions.m_vCenterPos + new Vector3(0.0f, dimensions.m_vSize.y * 0.5f, -1.0f);
	}

	public void InitSpecialShieldExplosion(Vector3 _position)
	{
		CGameManager.GetEffectObjectInstance("Explosion_Shield", _position, Quaternion.identity);
	}

	public void StartSupportBoxRandom(int _playerId, int _movableObjectIdx, Vector3 _position)
	{
		List<CCCEditableBuff> buffs = CCCEditableBuff.Manager.GetAll();
		if (buffs.Count == 0 || CCCMatchManager.Instance == null)
		{
			return;
		}
		// Random.Range with int arguments excludes the maximum, so each editable buff has an equal
		// chance.
		CCCBaseBuff buffData = buffs[Random.Range(0, buffs.Count)].Base;
		GameObject boxObject = CGameManager.GetBuffObjectInstance(buffData.GameObjectName, _position, Quaternion.identity);
		CCCSupportBox box = boxObject.AddComponent<CCCSupportBox>();
		box.Buff = new CCCBuff(_playerId, buffData);
		CCCMatchManager.Instance.AddMovableObject(box, _movableObjectIdx);
	}
}
