/*
 * Moves a pickup box straight down from its start position. When ammo hits it, the box asks
 * CCCMatchManager to resolve the collision, passing its buff name and the shooter's player index.
 */
using UnityEngine;

public class CCCSupportBox : CCCMovableObject
{
	public CCCBuff Buff;
		
	public CCCSupportBox() 
	{
	}
		
   	/// <summary>
   	/// Adds a kinematic Rigidbody only when none exists, and makes every collider a trigger, so
   	/// hits arrive as trigger events.
   	/// </summary>
   	protected override void Awake()
    {
		base.Awake();
		
        Rigidbody current = GetComponent<Rigidbody>();
        if (current == null)
        {
            Rigidbody r = gameObject.AddComponent<Rigidbody>();
            r.isKinematic = true;
        }

        CUnityUtils.SetAllColliderTriggerFlag(gameObject, true);
    }
	
	/// <summary>
	/// Falls at 30 units per second with z fixed at -5. A box starting at y 100 is at y 40 after 2
	/// seconds.
	/// </summary>
	public override Vector3 GetPosition(float _sec)
	{
		Vector3 vec = (Vector3)m_vecStartPos;
		vec.y -= 30.0f * _sec;
		vec.z = -5.0f;
		return vec;
	}
	
	public override void DestroyObject(bool _validPosition, Vector3 _position, bool _bInitExplosion)
	{
		if (_validPosition)
		{
			CGameManager.InitExplosion("Explosion_Collide", transform, _position, CCCGlobals.SoundGuiReward);
		}
		else
		{
			CGameManager.InitExplosion("Explosion_Collide", transform, transform.position, CCCGlobals.SoundGuiReward);
		}
		DeactivateGameObject();
	}

	
	public override void ExternCallTriggerEnterEvent(GameObject otherGameobject, Vector3 _CollisionPoint)
	{
		InternTriggerEnterEvent(otherGameobject, _CollisionPoint);
	}
	
	/// <summary>
	/// The flag is set before the request, so any later ammo hit is ignored. Without a Buff, the
	/// request carries an empty name and player index -1.
	/// </summary>
	protected override void InternTriggerEnterEvent(GameObject otherGameobject, Vector3 _CollisionPoint)
    {
		if (CCCMatchManager.Instance == null)
			return;
		
		if (m_bTriggerEvent)
        {
            return;
        }
		CCCAmmo ammo = otherGameobject.GetComponent<CCCAmmo>();
		if (ammo != null)
		{
			m_bTriggerEvent = true;
			string sBuff = string.Empty;
			int iPlayerIdx = -1;
			if (Buff != null)
			{
				sBuff = Buff.BuffName;
				iPlayerIdx = CCCMatchManager.Instance.GetPlayerId(ammo.PlayerType);
			}
			CCCMatchManager.Instance.HostRequestCollisionSupportBox(m_iMovableObjectIdx, transform.position, iPlayerIdx, sBuff, ammo.WeaponIdx);
		}
	}
}
