/// <summary>
/// Holds one leaderboard entry as delivered in leaderboard load results, with a numeric rank and
/// value next to display-ready text. The constructor fills placeholder defaults, so a field left
/// unset still shows text instead of null.
/// </summary>
public class CRemoteLeaderboardData
{
    public CRemoteLeaderboardData()
    {
        Category = "Category";
        Rank = 0;
        FormattedRank = "0";
        Value = 0;
        FormattedScore = "0";
        DisplayName = "PlayerX";
    }

    //----------------------------------------------------
    public string Category
    {
        get;
        set;
    }
    public int Rank
    {
        get;
        set;
    }
    public string FormattedRank
    { 
        get; 
        set; 
    }
    public float Value
    {
        get; 
        set; 
    }
    public string FormattedScore
    { 
        get; 
        set; 
    }
    public string DisplayName
    { 
        get; 
        set; 
    }    
}
