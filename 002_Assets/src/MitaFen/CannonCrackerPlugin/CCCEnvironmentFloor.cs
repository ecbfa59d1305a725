/*
 * Sets the floor's collider trigger flags on wake, skipping base Awake.
 */
using UnityEngine;

[AddComponentMenu("DRALAVIAGame/EnvironmentFloor")]
public class CCCEnvironmentFloor : CCCEnvironment
{
    protected override void Awake()
    {
        CUnityUtils.SetAllColliderTriggerFlag(gameObject, true);
    }
}
