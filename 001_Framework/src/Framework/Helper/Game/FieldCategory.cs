/// Define the field categories.
public enum FieldCategory : int
{
	/// Field for single player.
	Singleplayer=0,
	
	/// Field for multiplayer.
	Multiplayer=1,
	
	/// Field for single and multiplayer.
	Both=2,
	/// <summary>
	/// Enemy is 3, the next value after Both. Campaign and Online alias 0 and 1.
	/// </summary>
	Enemy = 3,
	Campaign = Singleplayer,
	Online = Multiplayer,
	Wooka = 100,
	Challenge = 101,
} ;
