/*
 * Estimates how enemy AI shots fly and which buffs the AI may pick. The three ammo lookups resolve
 * the weapon's standard or boosted ammo through the editable ammo manager. Each reads a value from
 * the AmmoStages entry whose Stage equals the weapon's StageOff, then falls back to the ammo
 * default and then to a fixed constant. Trajectory sampling first solves for flight time under
 * constant acceleration in GetTimeAtTarget, then samples positions with
 * CUnityUtils.GetTrajectoryPosition. GetBuffsWithProbability weights qualifying buffs by converted
 * price, so cheaper buffs get higher probabilities.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class CCCEnemyAIUtils
{
    /// <summary>
    /// returns the AmmoSpeedFactor; otherwise returns 1.0f
    /// </summary>
    /// <returns>speedFactor</returns>
    public static float GetAmmoSpeedFactor(CCCWeapon weapon, bool boosted)
    {
        // StageOff selects which entry in AmmoStages applies to this weapon.
        int currentAmmoStage = weapon.ComponentFull.StageOff;
        int currentWeaponStage = weapon.ComponentFull.StageDef;
        // The boosted flag chooses between BoostedAmmoId and StandardAmmoId; the stage data and
        // defaults are read from the returned entry's Base.
        CCCBaseAmmo ammo = ((XmlManager<CCCEditableAmmo>)CCCEditableAmmo.Manager).GetById(boosted ? weapon.ComponentFull.BoostedAmmoId : weapon.ComponentFull.StandardAmmoId).Base;

        foreach (CCCBaseAmmoStage stage in ammo.AmmoStages)
        {
            if (stage.Stage == currentAmmoStage)
            {
                // A zero value counts as unset, so a matched stage with SpeedFactor 0 falls
                // through to DefaultSpeedFactor, and then to 1.0f if that is also 0.
                if (stage.SpeedFactor != 0)
                {
                    return (stage.SpeedFactor);
                }
                if (ammo.DefaultSpeedFactor != 0)
                {
                    return ammo.DefaultSpeedFactor;
                }
                else
                {
                    return 1.0f;
                }
            }
        }
        // Reached when no stage matches StageOff; it applies the same fallback as a matched stage
        // with no value.
        if (ammo.DefaultSpeedFactor != 0)
        {
            return ammo.DefaultSpeedFactor;
        }

        return 1.0f;
    }

    /// <summary>
    /// returns the Mass; otherwise returns 10.0f
    /// </summary>
    /// <returns>mass</returns>
    public static float GetAmmoGravityFactor(CCCWeapon weapon, bool boosted)
    {
        int currentAmmoStage = weapon.ComponentFull.StageOff;
        int currentWeaponStage = weapon.ComponentFull.StageDef;
        CCCBaseAmmo ammo = ((XmlManager<CCCEditableAmmo>)CCCEditableAmmo.Manager).GetById(boosted ? weapon.ComponentFull.BoostedAmmoId : weapon.ComponentFull.StandardAmmoId).Base;

        foreach (CCCBaseAmmoStage stage in ammo.AmmoStages)
        {
            if (stage.Stage == currentAmmoStage)
            {
                // Works like the speed factor: 0 means unset, so the result falls back to
                // DefaultMass and then to 10.0f.
                if (stage.Mass != 0)
                {
                    return (stage.Mass);
                }
                if (ammo.DefaultMass != 0)
                {
                    return ammo.DefaultMass;
                }
                else
                {
                    return 10.0f;
                }
            }
        }
        if (ammo.DefaultMass != 0)
        {
            return ammo.DefaultMass;
        }

        return 10.0f;
    }

    /// <summary>
    /// returns the Damage; otherwise returns DefaultDamage 
    /// </summary>
    /// <returns>damage</returns>
    public static float GetAmmoDamage(CCCWeapon weapon, bool boosted)
    {
        int currentAmmoStage = weapon.ComponentFull.StageOff;
        int currentWeaponStage = weapon.ComponentFull.StageDef;
        CCCBaseAmmo ammo = ((XmlManager<CCCEditableAmmo>)CCCEditableAmmo.Manager).GetById(boosted ? weapon.ComponentFull.BoostedAmmoId : weapon.ComponentFull.StandardAmmoId).Base;

        foreach (CCCBaseAmmoStage stage in ammo.AmmoStages)
        {
            if (stage.Stage == currentAmmoStage)
            {
                if (stage.Damage != 0)
                {
                    return (stage.Damage);
                }
                // Unlike speed and mass, there is no constant fallback, so DefaultDamage is
                // returned even when it is 0.
                return ammo.DefaultDamage;
            }
        }
        return ammo.DefaultDamage;
    }

    public static Vector2[] GetTrajactory(Vector3 spawnPoint, Vector3 diff, Vector3 velocity, float gravity, float speedFactor, Vector2 wind, int numSteps)
    {
        // A negative time from GetTimeAtTarget, meaning there is no solution, makes the overload
        // below return null.
        float totalTime = GetTimeAtTarget(diff, velocity, gravity, speedFactor, wind);
        return GetTrajactory(spawnPoint, totalTime, velocity, gravity, speedFactor, wind, numSteps);
    }

    public static Vector2[] GetTrajactory(Vector3 spawnPoint, float totalTime, Vector3 velocity, float gravity, float speedFactor, Vector2 wind, int numSteps)
    {
        // Callers must handle null here; a totalTime of 0 yields every sample at the start
        // position.
        if (totalTime < 0)
        {
            return null;
        }
        // There are numSteps + 1 samples and both endpoints are included; for example, totalTime 2
        // and numSteps 4 sample t = 0, 0.5, 1, 1.5, 2.
        float timeStep = totalTime / numSteps;
        Vector2[] trajactory = new Vector2[numSteps + 1];

        for (int i = 0; i <= numSteps; ++i)
        {
            Vector2 projectilePosition = CUnityUtils.GetTrajectoryPosition(spawnPoint, velocity, timeStep * i, gravity, speedFactor, wind);
            trajactory[i] = projectilePosition;
        }

        return trajactory;
    }

    /// <summary>
    /// Solves x = v·t + a·t²/2 per axis, with horizontal acceleration wind.x and vertical
    /// acceleration -wind.y - gravity. The x offset takes the sign of velocity.x, so the target
    /// lies in the direction of travel. The returned time is divided by speedFactor; -1 means
    /// unreachable.
    /// </summary>
    public static float GetTimeAtTarget(Vector3 diffAbs, Vector3 velocity, float gravity, float speedFactor, Vector2 wind)
    {
        int sign = Math.Sign(velocity.x);
        float windX = wind.x;
        float windY = -wind.y - gravity;
        float epsilon = 0.00001f;

        Vector3 diff = new Vector3(sign * diffAbs.x, diffAbs.y, diffAbs.z);
        // With no horizontal acceleration the motion is linear: diff.x 10, velocity.x 5 and
        // speedFactor 2 give 1. A zero horizontal velocity has no solution.
        if (Math.Abs(windX) < epsilon)
        {
            if (Math.Abs(velocity.x) > epsilon)
            {
                return diff.x / velocity.x / speedFactor;
            }
            return -1;
        }
        // The same linear case applies vertically when wind.y cancels gravity exactly.
        if (Math.Abs(windY) < epsilon)
        {
            if (Math.Abs(velocity.y) > epsilon)
            {
                return diff.y / velocity.y / speedFactor;
            }
            return -1;
        }

        // The quadratic's roots are t = -v/a ± sqrt(v²/a² + 2x/a); a negative radicand means this
        // axis never reaches the target.
        float part1X = (float)(Math.Pow(velocity.x, 2) / Math.Pow(windX, 2) + 2 * diff.x / windX);


        if (part1X < 0)
        {
            return -1;
        }

        float part2X = (float)Math.Sqrt(part1X);
        float part1Y = (float)(Math.Pow(velocity.y, 2) / Math.Pow(windY, 2) + 2 * diff.y / windY);

        if (part1Y < 0)
        {
            return -1;
        }
        float part2Y = (float)Math.Sqrt(part1Y);


        // Two candidate times come from each axis: result1 and result2 for x, result3 and result4
        // for y.
        float result1 = -velocity.x / windX + part2X;
        float result2 = -velocity.x / windX - part2X;
        float result3 = -velocity.y / windY + part2Y;
        float result4 = -velocity.y / windY - part2Y;


        // Picks the x root whose nearest y root agrees best, which is the moment both axes reach
        // the target most nearly together. A negative chosen root makes GetTrajactory return null.
        if (Math.Min(Math.Abs(result1 - result3), Math.Abs(result1 - result4)) < Math.Min(Math.Abs(result2 - result3), Math.Abs(result2 - result4)))
        {
            return result1 / speedFactor;
        }
        else
        {
            return result2 / speedFactor;
        }
    }

    /// <summary>
    /// Returns an empty list when there is no inventory manager or when every qualifying price sums
    /// to zero.
    /// </summary>
    public static List<CCCEnemyAIBuffInfo> GetBuffsWithProbability(int level)
    {
        if (CCCInventoryManager.Instance == null)
        {
            return new List<CCCEnemyAIBuffInfo>();
        }

        List<CCCEnemyAIBuffInfo> buffInfos = new List<CCCEnemyAIBuffInfo>();
        CCCInventoryCollection[] buffCollections = CCCInventoryManager.Instance.GetBuffCollections();

        int maxPrice = 0;
        int prioritySum = 0;


        foreach (CCCInventoryCollection buffCollection in buffCollections)
        {

            // Skips collections with no shop item, with a negative RequiredLevel, or whose
            // GameObjectName contains "Mun".
            if (buffCollection.ShopItem == null || buffCollection.ShopItem.RequiredLevel < 0 || buffCollection.GameObjectName.Contains("Mun"))
            {
                continue;
            }

            // level / 3 is integer division, so at level 7 only buffs with a level requirement
            // below 2 qualify.
            if (buffCollection.GetLevelRequirement() < level / 3)
            {
                // The price is the ingame cost converted at this level plus the premium cost;
                // names containing "Rep" count four times.
                int price = CGameManager.Instance.GetConvertCurrencyValue(buffCollection.ShopItem.IngameCost, level) + buffCollection.ShopItem.PremiumCost;
                if (buffCollection.GameObjectName.Contains("Rep"))
                {
                    price *= 4;
                }

                if (price > maxPrice)
                {
                    maxPrice = price;
                }

                prioritySum += price;
                CCCEnemyAIBuffInfo buffInfo = new CCCEnemyAIBuffInfo();
                buffInfo.Name = buffCollection.GameObjectName;
                // Probability holds the raw price until it is normalised below.
                buffInfo.Probability = price;
                buffInfos.Add(buffInfo);
            }
        }

        if (prioritySum == 0)
        {
            return new List<CCCEnemyAIBuffInfo>();
        }

        foreach (CCCEnemyAIBuffInfo buffInfo in buffInfos)
        {
            // Each weight is maxPrice - price/2, divided by the sum of all weights (n·maxPrice -
            // prioritySum/2). Prices 10 and 20 give a denominator of 40 - 15 = 25 and weights 0.6
            // and 0.4. prioritySum / 2 is integer division, so odd sums round down.
            buffInfo.Probability = (maxPrice - buffInfo.Probability / 2.0f) / (buffInfos.Count * maxPrice - prioritySum / 2);
        }

        buffInfos.Sort();
        return buffInfos;


    }

}
