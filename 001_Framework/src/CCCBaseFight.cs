using System;
using System.IO;


/// <summary>
/// Cannon Cracker base class for a fight between two players
/// </summary>
public class CCCBaseFight
{
    /// <summary>
    /// Id of this fight object
    /// </summary>
    public int Id;

    /// <summary>
    /// Category of the fight.
    /// </summary>
    public FightCategory Category;

    /// <summary>
    /// Date and time when the fight has been started.
    /// </summary>
    public DateTime StartTime;

    /// <summary>
    /// Date and time when the fight has been finished.
    /// </summary>
    public DateTime EndTime;

    /// <summary>
    /// Id of the winner.
    /// </summary>
    public int WinnerId;

    /// <summary>
    /// Id of the loser.
    /// </summary>
    public int LoserId;

    /// <summary>
    /// Collected XP by winner.
    /// </summary>
    public int WinnerXp;

    /// <summary>
    /// Collected XP by loser.
    /// </summary>
    public int LoserXp;

    /// <summary>
    /// Collected VC by winner.
    /// </summary>
    public int WinnerVc;

    /// <summary>
    /// Collected VC by loser.
    /// </summary>
    public int LoserVc;

    /// <summary>
    /// Collected RC by winner.
    /// </summary>
    public int WinnerRc;

    /// <summary>
    /// Collected RC by loser.
    /// </summary>
    public int LoserRc;

    /// <summary>
    /// Collected honor by winner.
    /// </summary>
    public int WinnerHonour;

    /// <summary>
    /// Collected honor by loser.
    /// </summary>
    public int LoserHonour;

    /// <summary>
    /// Hit shots of the winner.
    /// </summary>
    public int WinnerShotsHit;

    /// <summary>
    /// Hit shots of the loser.
    /// </summary>
    public int LoserShotsHit;

    /// <summary>
    /// Missed shots of the winner.
    /// </summary>
    public int WinnerShotsMissed;

    /// <summary>
    /// Missed shots of the loser.
    /// </summary>
    public int LoserShotsMissed;

    /// <summary>
    /// Total shots of the winner.
    /// </summary>
    public int WinnerTotalShots;

    /// <summary>
    /// Total shots of the loser.
    /// </summary>
    public int LoserTotalShots;

    /// <summary>
    /// Player Id of the players, which has caused the first damage.
    /// </summary>
    public int FirstHitPlayerId;

    /// <summary>
    /// Id of the player or the ai, which has destroyed the first fort area.
    /// </summary>
    public int FirstDestructionPlayerId;

    /// <summary>
    /// Fortress configuration id of the winner.
    /// </summary>
    public int WinnerFortressConfigurationId;

    /// <summary>
    /// Fortress configuration id of the loser.
    /// </summary>
    public int LoserFortressConfigurationId;

    /// <summary>
    /// Id of the attacker.
    /// </summary>
    public int PlayingPlayer;

    /// <summary>
    /// VC bonus for winner from winning the treasure room game.
    /// </summary>
    public int WinnerBonusVcTreasureRoom;

    /// <summary>
    /// VC bonus for loser from winning the treasure room game.
    /// </summary>
    public int LoserBonusVcTreasureRoom;

    /// <summary>
    /// Total destructions in one fight for winner.
    /// </summary>
    public int WinnerTotalDestructions;

    /// <summary>
    /// Total destructions in one fight for loser.
    /// </summary>
    public int LoserTotalDestructions;

    /// <summary>
    /// Total ammo hits for winner.
    /// </summary>
    public int WinnerTotalAmmoHits;

    /// <summary>
    /// Total ammo hits for loser.
    /// </summary>
    public int LoserTotalAmmoHits;

    /// <summary>
    /// True if the winner has destroyed the core.
    /// </summary>
    public bool WinnerDestroyedCore;

    /// <summary>
    /// Amount of environment hits for winner.
    /// </summary>
    public int WinnerEnvironmentHit;

    /// <summary>
    /// Amount of environment hits for loser.
    /// </summary>
    public int LoserEnvironmentHit;

    /// <summary>
    /// Amount of environment items destroyed by winner.
    /// </summary>
    public int WinnerEnvironmentDestroyed;

    /// <summary>
    /// Amount of environment items destroyed by loser.
    /// </summary>
    public int LoserEnvironmentDestroyed;

    /// <summary>
    /// Medals of the winner.
    /// </summary>
    public CCCMedals WinnerMedals;

    /// <summary>
    /// Medals of the loser.
    /// </summary>
    public CCCMedals LoserMedals;

    /// <summary>
    /// Defect components of the winner.
    /// </summary>
    public CCCBaseComponent[] WinnerDefectElements;

    /// <summary>
    /// Defect components of the loser.
    /// </summary>
    public CCCBaseComponent[] LoserDefectElements;

    /// <summary>
    /// Winner fortress core hp left.
    /// </summary>
    public int WinnerFortressHp;

    /// <summary>
    /// Winner fortress core ap left.
    /// </summary>
    public int WinnerFortressAp;

    /// <summary>
    /// Loser fortress core hp left.
    /// </summary>
    public int LoserFortressHp;

    /// <summary>
    /// Loser fortress core ap left.
    /// </summary>
    public int LoserFortressAp;

    /// <summary>
    /// Read this object from the binary stream.
    /// </summary>
    public void ReadFromStream ( MemoryStream ms )
    {

        // The field order here must match WriteToStream exactly, since the stream carries no tags.
        // Only Id through PlayingPlayer travel; the Vc, Rc, bonus, destruction, environment,
        // medal, defect and fortress hp/ap fields are neither read nor written and keep whatever
        // values the object already had.
        Id = CUtils.ReadFromStreamInt ( ms );
        // Category is sent as its int value; an int with no matching FightCategory member still
        // casts without error.
        Category = ( FightCategory ) CUtils.ReadFromStreamInt ( ms );
        // Times travel as ticks stored in a double and are cast back to long. The result is always
        // marked Utc, whatever kind the written value had.
        StartTime = new DateTime ( ( long ) CUtils.ReadFromStreamDouble ( ms ), DateTimeKind.Utc );
        EndTime = new DateTime ( ( long ) CUtils.ReadFromStreamDouble ( ms ), DateTimeKind.Utc );
        // For every pair, the winner field always comes before the matching loser field.
        WinnerId = CUtils.ReadFromStreamInt ( ms );
        LoserId = CUtils.ReadFromStreamInt ( ms );
        WinnerXp = CUtils.ReadFromStreamInt ( ms );
        LoserXp = CUtils.ReadFromStreamInt ( ms );
        WinnerHonour = CUtils.ReadFromStreamInt ( ms );
        LoserHonour = CUtils.ReadFromStreamInt ( ms );
        WinnerShotsHit = CUtils.ReadFromStreamInt ( ms );
        LoserShotsHit = CUtils.ReadFromStreamInt ( ms );
        WinnerShotsMissed = CUtils.ReadFromStreamInt ( ms );
        LoserShotsMissed = CUtils.ReadFromStreamInt ( ms );
        WinnerTotalShots = CUtils.ReadFromStreamInt ( ms );
        LoserTotalShots = CUtils.ReadFromStreamInt ( ms );
        FirstHitPlayerId = CUtils.ReadFromStreamInt ( ms );
        FirstDestructionPlayerId = CUtils.ReadFromStreamInt ( ms );
        WinnerFortressConfigurationId = CUtils.ReadFromStreamInt ( ms );
        LoserFortressConfigurationId = CUtils.ReadFromStreamInt ( ms );
        // PlayingPlayer is the last value read; anything after it in the stream is left for the
        // caller.
        PlayingPlayer = CUtils.ReadFromStreamInt ( ms );
    }

    /// <summary>
    /// Write this object to the specified stream.
    /// </summary>
    public void WriteToStream ( MemoryStream ms )
    {
        // Each value is written in the order ReadFromStream expects. A new field has to be added
        // at the same position in both methods.
        CUtils.WriteToStream ( ms, Id );
        CUtils.WriteToStream ( ms, ( int ) Category );
        // The kind of StartTime and EndTime is not written; only the ticks go out, as a double.
        CUtils.WriteToStream ( ms, ( double ) StartTime.Ticks );
        CUtils.WriteToStream ( ms, ( double ) EndTime.Ticks );
        CUtils.WriteToStream ( ms, WinnerId );
        CUtils.WriteToStream ( ms, LoserId );
        CUtils.WriteToStream ( ms, WinnerXp );
        CUtils.WriteToStream ( ms, LoserXp );
        CUtils.WriteToStream ( ms, WinnerHonour );
        CUtils.WriteToStream ( ms, LoserHonour );
        CUtils.WriteToStream ( ms, WinnerShotsHit );
        CUtils.WriteToStream ( ms, LoserShotsHit );
        CUtils.WriteToStream ( ms, WinnerShotsMissed );
        CUtils.WriteToStream ( ms, LoserShotsMissed );
        CUtils.WriteToStream ( ms, WinnerTotalShots );
        CUtils.WriteToStream ( ms, LoserTotalShots );
        // These are plain ints; nothing here checks that they equal WinnerId or LoserId.
        CUtils.WriteToStream ( ms, FirstHitPlayerId );
        CUtils.WriteToStream ( ms, FirstDestructionPlayerId );
        CUtils.WriteToStream ( ms, WinnerFortressConfigurationId );
        CUtils.WriteToStream ( ms, LoserFortressConfigurationId );
        CUtils.WriteToStream ( ms, PlayingPlayer );
    }
}
