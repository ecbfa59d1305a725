/*
 * Sets up a UFO that flies along its parent's Animation. Awake makes it a kinematic trigger body,
 * collects its particle systems and starts the flight at a random offset. CheckUfoCollision
 * handles a hit: it restarts the flight, shows XP for the local player, counts the destruction and
 * sometimes spawns a support box.
 */
using System.Reflection;
using UnityEngine;

[AddComponentMenu("DRALAVIAGame/UFO")]
[Obfuscation(Exclude = true)]
public class CCCUfo : MonoBehaviour {

    private Animation m_flightAnimation = null;
    private ParticleSystem[] m_ParticleSystemScripts = null;
    private Transform parentObj;
    protected void Awake() {
        parentObj = transform.parent;

        // add rigidbody for collision detection
        if (GetComponent<Rigidbody>() == null) {
            // Kinematic, so physics never moves the UFO, while trigger contacts are still
            // reported.
            Rigidbody rigidbody = gameObject.AddComponent<Rigidbody>();  // Add the rigidbody.
            rigidbody.isKinematic = true;
        }

        // set all box colliders to trigger mode
        CUnityUtils.SetAllColliderTriggerFlag(gameObject, true);

        // get all particle system scripts
        m_ParticleSystemScripts = GetComponentsInChildren<ParticleSystem>();

        // get animation
        m_flightAnimation = parentObj.GetComponent<Animation>();

        RestartAnimation();
    }

    public void RestartAnimation() {
        if (m_flightAnimation != null) {
            m_flightAnimation.Stop();
            SetParticleEffects(false);
            // Random local start: x between -110 and 130, y between -40 and 40.
            transform.localPosition = new Vector3(UnityEngine.Random.Range(-110f, 130f), UnityEngine.Random.Range(-40f, 40f), 0);
            m_flightAnimation.Play();
            SetParticleEffects(true);
        }
    }
    private void SetParticleEffects(bool _active) {
        if (m_ParticleSystemScripts == null) {
            return;
        }

        // enable/disable particles
        foreach (ParticleSystem ps in m_ParticleSystemScripts) {
            if (_active) {
                ps.Play();
            } else {
                ps.Stop();
            }
        }
    }

    /// <summary>
    /// Returns true only when the other object has this component and a match manager exists;
    /// otherwise nothing changes.
    /// </summary>
    public static bool CheckUfoCollision(GameObject otherGameobject, PlayerType _playerType, Transform _movableCollisionObject) {
        CCCUfo ufo = otherGameobject.GetComponent<CCCUfo>();
        if (ufo != null && CCCMatchManager.Instance != null) {
            ufo.RestartAnimation();
            if (_playerType == CCCMatchManager.Instance.LocalPlayerType) {
                CCCMatchManager.Instance.ShowXPNumber(RewardType.F_ACHIEVEMENT_UFO, _movableCollisionObject.position);
            }
            CCCMatchManager.Instance.AddFightUfoDestructionCount(_playerType);

            // With NextDouble in [0,1), about 30 percent of hits spawn a support box and play the
            // reward sound; the rest explode silently.
            if (CGameManager.Rand.NextDouble() > 0.7f) {
                int playerId = CCCMatchManager.Instance.GetPlayerId(_playerType);
                CCCBuffManager.Instance.StartSupportBoxRandom(playerId, CCCMatchManager.Instance.MovableObjectTotalIdx,
                                                                                                        _movableCollisionObject.position);
                CGameManager.InitExplosion("Explosion_Green", _movableCollisionObject, _movableCollisionObject.position, CCCGlobals.SoundGuiReward);
            } else {
                CGameManager.InitExplosion("Explosion_Green", _movableCollisionObject, _movableCollisionObject.position, string.Empty);
            }
            return true;
        }
        return false;
    }
}
