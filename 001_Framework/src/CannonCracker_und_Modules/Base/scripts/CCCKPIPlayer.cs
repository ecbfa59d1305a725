/*
 * Holds four integer fields of a player snapshot, copies them to and from a MemoryStream through
 * CUtils helpers, and logs them through PrintData.
 */
using System.IO;

public class CCCKPIPlayer
{
    public int id;
    public int level;
    public int tutorialStep;
    public int premiumCoins;

    public CCCKPIPlayer()
    {

    }

    public void ReadFromStream(MemoryStream ms)
    {
        // The read order must match WriteToStream (id, level, tutorialStep, premiumCoins). Moving
        // a field on only one side shifts every value that follows it.
        id = CUtils.ReadFromStreamInt(ms);
        level = CUtils.ReadFromStreamInt(ms);
        tutorialStep = CUtils.ReadFromStreamInt(ms);
        premiumCoins = CUtils.ReadFromStreamInt(ms);
    }

    public void WriteToStream(MemoryStream ms)
    {
        CUtils.WriteToStream(ms, id);
        CUtils.WriteToStream(ms, level);
        CUtils.WriteToStream(ms, tutorialStep);
        CUtils.WriteToStream(ms, premiumCoins);
    }

    public void PrintData()
    {
        CDralaviaDebug.Log("Player:");
        CDralaviaDebug.Log("  Id = " + id);
        CDralaviaDebug.Log("  Level = " + level);
        CDralaviaDebug.Log("  Tutorial Step = " + tutorialStep);
        CDralaviaDebug.Log("  Premium Coins = " + premiumCoins);
        CDralaviaDebug.Log(string.Empty);
    }
}
