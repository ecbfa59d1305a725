/// Define the factions of fortress.
public enum Faction : int
{
	/// No selected faction.
	None=0,
	
	/// Steampunk fortress.
	Steampunk,
	
	/// Medieval Fortress.
	Medieval,
	
	///Pirates Fortress.
	Pirates,
	FACTION_NEUTRAL = None,
	Player = 4,
} ;
