/// Define the game progress kinds.
public enum GameProgress : int
{
	/// Progress is a quest.
	Quest=0,
	
	/// Progress is a challenge.
	Challenge=1,
} ;
