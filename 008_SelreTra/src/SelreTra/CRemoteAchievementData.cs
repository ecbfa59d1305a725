/// <summary>
/// Holds one achievement's remote state. The constructor sets the identifier and starts progress,
/// step counts and completion at zero or false. The properties can be set freely, and nothing ties
/// progress, steps and completion together.
/// </summary>
public class CRemoteAchievementData
{
    public CRemoteAchievementData(string _identifier)
    {
        Identifier = _identifier;
        Progress        = 0.0f;
        IsCompleted     = false;
        NumberOfSteps   = 0;
        CompletedSteps  = 0;
    }

    //----------------------------------------------------

    public string Identifier
    { 
        get; 
        set; 
    }
    public float Progress 
    { 
        get; 
        set; 
    }
    public bool IsCompleted 
    { 
        get; 
        set; 
    }
    public int NumberOfSteps 
    {
        get; 
        set; 
    }
    public int CompletedSteps 
    { 
        get; 
        set; 
    }
}
