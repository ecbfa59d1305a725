/*
 * Runtime buff for one player, built from a bare name or from static buff data with an optional
 * player buff. ActivateBuff works once: it marks the buff used, records Time.time and hands it to
 * CCCBuffManager. The manager's shield and boost checks then read its name and that time.
 */
using UnityEngine;

public class CCCBuff
{
	public CCCBaseBuff BuffData;
	public CCCBasePlayerBuff PlayerBuff;
	public BuffStatus Status = BuffStatus.Unused;
	public bool RequestLock;
	public int PlayerId;
	public float ActivationTime;

	private string m_BuffName;

	public string BuffName
	{
		get { return BuffData != null ? BuffData.GameObjectName : m_BuffName; }
	}

	public CCCBuff(int _playerId, string _buffName)
	{
		PlayerId = _playerId;
		m_BuffName = _buffName;
	}

	public CCCBuff(int _playerId, CCCBaseBuff _buffData) : this(_playerId, _buffData, null)
	{
	}

	public CCCBuff(int _playerId, CCCBaseBuff _buffData, CCCBasePlayerBuff _playerBuff)
	{
		PlayerId = _playerId;
		BuffData = _buffData;
		PlayerBuff = _playerBuff;
	}

	public bool ActivateBuff(int _movableObjIdx, Vector2 _movableObjPos, int _weaponIdx)
	{
		// A second call returns false and keeps the first activation time.
		if (Status == BuffStatus.Used)
		{
			return false;
		}
		Status = BuffStatus.Used;
		ActivationTime = Time.time;
		if (CCCBuffManager.Instance != null)
		{
			CCCBuffManager.Instance.AddActiveBuff(this);
		}
		return true;
	}
}
