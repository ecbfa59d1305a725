using System.IO;


/// <summary>
/// Cannon Cracker base statistic class for a player
/// </summary>
public class CCCBaseFightStat
{
    /// <summary>
    /// Id
    /// </summary>
    public int Id;

    /// <summary>
    /// Player Id
    /// </summary>
    public int PlayerId;

    /// <summary>
    /// Category of the fight
    /// </summary>
    public FightCategory Category;

    /// <summary>
    /// Total amount of shots in all fights
    /// </summary>
    public int ShotsTotal;

    /// <summary>
    /// Hit shots of all fights
    /// </summary>
    public int ShotsHit;

    /// <summary>
    /// Missed shots of all fights
    /// </summary>
    public int ShotsMissed;

    /// <summary>
    /// Total fights
    /// </summary>
    public int FightsTotal;

    /// <summary>
    /// Fights won
    /// </summary>
    public int FightsWon;

    /// <summary>
    /// Fights lost
    /// </summary>
    public int FightsLost;

    /// <summary>
    /// Total first hits
    /// </summary>
    public int TotalFirstHits;

    /// <summary>
    /// Total first destructions
    /// </summary>
    public int TotalFirstDestructions;

    /// <summary>
    /// Ratio between hit shots and total shots (ShotsHit / ShotsTotal)
    /// </summary>
    public float ShotsHitRatio;

    /// <summary>
    /// Ratio between fights won and fights total (FightsWon / FightsTotal)
    /// </summary>
    public float FightsWonRatio;

    /// <summary>
    /// Total play time.
    /// </summary>
    public long TotalMatchTime;

    /// <summary>
    /// Read this object from the binary stream.
    /// </summary>
    public void ReadFromStream ( MemoryStream ms )
    {
        // The order must match WriteToStream value for value. The ratios are read as stored and
        // are not recomputed from the counts.
        Id = CUtils.ReadFromStreamInt ( ms );
        PlayerId = CUtils.ReadFromStreamInt ( ms );
        Category = ( FightCategory ) CUtils.ReadFromStreamInt ( ms );
        ShotsTotal = CUtils.ReadFromStreamInt ( ms );
        ShotsHit = CUtils.ReadFromStreamInt ( ms );
        ShotsMissed = CUtils.ReadFromStreamInt ( ms );
        FightsTotal = CUtils.ReadFromStreamInt ( ms );
        FightsWon = CUtils.ReadFromStreamInt ( ms );
        FightsLost = CUtils.ReadFromStreamInt ( ms );
        TotalFirstHits = CUtils.ReadFromStreamInt ( ms );
        TotalFirstDestructions = CUtils.ReadFromStreamInt ( ms );
        ShotsHitRatio = CUtils.ReadFromStreamFloat ( ms );
        FightsWonRatio = CUtils.ReadFromStreamFloat ( ms );
        // TotalMatchTime is a 32-bit int on the wire even though the field is a long; the write
        // side casts to int to match.
        TotalMatchTime = CUtils.ReadFromStreamInt ( ms );
    }

    /// <summary>
    /// Write this object to the specified stream.
    /// </summary>
    public void WriteToStream ( MemoryStream ms )
    {
        CUtils.WriteToStream ( ms, Id );
        CUtils.WriteToStream ( ms, PlayerId );
        CUtils.WriteToStream ( ms, ( int ) Category );
        CUtils.WriteToStream ( ms, ShotsTotal );
        CUtils.WriteToStream ( ms, ShotsHit );
        CUtils.WriteToStream ( ms, ShotsMissed );
        CUtils.WriteToStream ( ms, FightsTotal );
        CUtils.WriteToStream ( ms, FightsWon );
        CUtils.WriteToStream ( ms, FightsLost );
        CUtils.WriteToStream ( ms, TotalFirstHits );
        CUtils.WriteToStream ( ms, TotalFirstDestructions );
        // The ratios are written as floats as held. No division happens here, so a zero ShotsTotal
        // or FightsTotal causes no error.
        CUtils.WriteToStream ( ms, ShotsHitRatio );
        CUtils.WriteToStream ( ms, FightsWonRatio );
        // The cast keeps the wire size at four bytes; a value beyond the int range comes back
        // changed.
        CUtils.WriteToStream ( ms, ( int ) TotalMatchTime );
    }
}
