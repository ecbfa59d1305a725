/*
 * Holds one weapon's AI state: which ammo it fires, its angle limits, its precision and a
 * priority. It also records the last target, angle, power and hit result. Priority starts as the
 * selected ammo's damage, and CompareTo orders instances by descending priority.
 */
using System;
using UnityEngine;

/// <summary>
/// hands prioritized weapons to shoot
/// </summary>
public class CCCEnemyAIWeaponInfo : IComparable
{
    #region PublicUnityMembers
    public CCCWeapon Weapon;
    #endregion

    #region Members
    public bool UseBoostedAmmo;
    public float Precision;
    public float MinAngle;
    public float MaxAngle;
    public float Priority = 0;
    public GameObject LastTarget = null;
    public float LastAngle;
    public float LastPower;
    public bool LastShotHit;
    #endregion

    #region Public Functions

    public CCCEnemyAIWeaponInfo(CCCWeapon weapon, float precision)
    {
        Weapon = weapon;
        // Weapons outside the Ammunition category fire their boosted ammo; Ammunition weapons use
        // standard ammo.
        if (Weapon.ComponentFull.WeaponCategory != WeaponCategory.Ammunition)
        {
            UseBoostedAmmo = true;
        }
        else
        {
            UseBoostedAmmo = false;
        }

        Reset(precision);
    }

    public void Reset(float precision)
    {
        Precision = precision;
        MinAngle = Weapon.MinAngle;
        MaxAngle = Weapon.MaxAngle;
        // Priority depends on UseBoostedAmmo, so that flag must be set before Reset runs.
        Priority = CCCEnemyAIUtils.GetAmmoDamage(Weapon, UseBoostedAmmo);
        LastShotHit = false;
        LastTarget = null;
    }
    #endregion

    #region Users functions

    public void ResetPriority()
    {
        Priority = CCCEnemyAIUtils.GetAmmoDamage(Weapon, UseBoostedAmmo);
    }
    #endregion


    public int CompareTo(System.Object other)
    {
        if (other == null)
        {
            return 1;
        }

        CCCEnemyAIWeaponInfo otherInfo = other as CCCEnemyAIWeaponInfo;
        if (otherInfo != null)
        {
            // The operands are reversed so that an ascending Sort places the highest priority
            // first; null or non-info objects compare as less than this.
            return otherInfo.Priority.CompareTo(this.Priority);
        }
        else
        {
            return 1;
        }
    }
}
