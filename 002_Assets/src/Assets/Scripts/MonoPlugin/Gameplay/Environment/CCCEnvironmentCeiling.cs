using UnityEngine;

/// <summary>
/// this component handles the ceiling
/// </summary>
[AddComponentMenu("DRALAVIAGame/EnvironmentCeiling")]
public class CCCEnvironmentCeiling : CCCEnvironment
{
    #region UnityMethods
    /// <summary>
    /// No base call, so no rigidbody is added or made kinematic; only the colliders become
    /// triggers.
    /// </summary>
    protected override void Awake()
    {
        CUnityUtils.SetAllColliderTriggerFlag(gameObject, true);
    }
    #endregion
}
