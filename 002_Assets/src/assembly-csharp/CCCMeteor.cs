using UnityEngine;

public class CCCMeteor : CCCAmmo
{
    public CCCMeteor()
    {

    }

    public override Vector2 UpdatePosition(float _elapsedTime)
    {
        return base.UpdatePosition(_elapsedTime);
    }
    /// <summary>
    /// Depth is pinned to 5 whatever the base curve returns.
    /// </summary>
    public override Vector3 GetPosition(float _sec)
    {
        Vector3 _location = base.GetPosition(_sec);
        _location.z = 5f;
        return _location;
    }
    protected override void InternTriggerEnterEvent(GameObject otherGameobject, Vector3 _CollisionPosition)
    {
        // CCCAmmon will destroy if it hits the environment ceiling, but the meteor should fall with the open starter ammo bag, that is proceeded at the environment ceiling.
        // Now don't destroy the ammon if it hits the environment ceiling, it will destroy on the last y-Point of the parabolic curve --> flying below the environment outbands        
        CCCEnvironmentCeiling environmentCeiling = otherGameobject.GetComponent<CCCEnvironmentCeiling>();
        if (environmentCeiling == null)
        {
            base.InternTriggerEnterEvent(otherGameobject, _CollisionPosition);
        }
    }

    /// <summary>
    /// Sprites are hidden first. Particle systems are then stopped, detached and given
    /// CAutoDestruct, so destroying the meteor in the base call does not take them along.
    /// </summary>
    public override void DeactivateGameObject()
    {
        CUnityUtils.SetGameObjectSpritesVisible(gameObject, false);
        ParticleSystem[] childParticleSystems = gameObject.GetComponentsInChildren<ParticleSystem>();
        if (childParticleSystems != null && childParticleSystems.Length > 0)
        {
            foreach (ParticleSystem ps in childParticleSystems)
            {
                ps.Stop();
                ps.transform.parent = null;
                ps.gameObject.AddComponent<CAutoDestruct>();
            }
        }
        base.DeactivateGameObject();
    }
}
