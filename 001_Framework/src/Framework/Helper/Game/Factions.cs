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
	Player = Medieval,
	MedievalFort = Medieval,
	Knights = Medieval,
	PiratesFort = Pirates,
	CCC_FACTION_PIRATE = Pirates,
	SteampunkFort = Steampunk,
	NONE = None,
	eNone = None,
	Neutral = None,
	WF_None = None,
	/// <summary>
	/// PlayerOne aliases Player, which aliases Medieval, so all three are 2.
	/// </summary>
	PlayerOne = Player,
	Sandbox = 100,
	AlphaCrackers = 101,
	Freakadelic = 102,
	FactionPirates = Pirates,
} ;
