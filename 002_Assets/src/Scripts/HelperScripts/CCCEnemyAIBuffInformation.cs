using System;

/// <summary>
/// This class saves individual AIBuff necessary for the enemyAI. It has no functionality, just several used variables.
/// </summary>
public class CCCEnemyAIBuffInfo : IComparable
{
    public string Name;
    public float Probability;
    public bool Used;    //for upgrades that already got upgraded this round

    /// <summary>
    /// This is used for sorting the buffs in the destroyed buildings list of the enemyAI,
    /// add a comparison of other attributes in it to prioritize upgrading special buildings, if necessary
    /// </summary>
    public int CompareTo(object other)
    {
        if (other == null)
        {
            return 1;
        }

        CCCEnemyAIBuffInfo otherBuffInfo = other as CCCEnemyAIBuffInfo;

        if (otherBuffInfo != null)
        {
            return otherBuffInfo.Probability.CompareTo(this.Probability);
        }
        else
        {
            return 1;
        }
    }
}
