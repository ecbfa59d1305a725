/// Define the condition parameter status.
public enum ConditionParameterStatus : int
{
	/// Enabled.
	Enabled=0,
	
	/// Disabled.
	Disabled=(int )( 1 ),
} ;

/// <summary>
/// Every member has an explicit value, 0 to 23 without gaps, so moving lines does not change any
/// number.
/// </summary>
public enum ConditionType
{
	Level=0, //the player is in the level range
	BuyItem=1, //the player hast bought an component/item in the shop
	BuildItem=2, //the player has build an component
	/// <summary>
	/// Values 3 to 6 form win/total pairs, first for offline fights, then for online fights.
	/// </summary>
	OfflineWinCount=3,
	OfflineTotalCount=4,
	OnlineWinCount=5,
	OnlineTotalCount=6,
	FightTotalCount=7,
	DefeatsInARow=8,
	VictoriesInARow=9,
	RepairDuringFight=10,
	FightDefectElements=11,
	VictoriesWithoutBoostedAmmo=12, //no ammo special or gold `fortress was used and player won
	FriendCount=13, //the player has logged in with Facebook (automatically a task) and has "x" friends
	VCTotal=14, //the player has earned "x" virtual coins (collected from lootboxes or won directly)
	VCPerDay=15, //the player has managed to gather an certain amount of coins per day
	VCPerFight=16,//the player managed that each fight has at least "x" coins earned
	ComponentStage=17, //the player has an componet in a certain stage "a" and a vanity item in a certain stage
	OwnAllComponents=18, //the player owns all fortress parts (simplest would be to check if he has enough GC for all fortress parts and active shop items & currently selected fortress
	BuyRealCurrency=19, //the player has bought with real money
	
	// new ConditionTypes
	GiveAway=20,
	ConquerHexRing=21,
	FightAgainstAFriend=22,
	FightAgainstTop=23,
}
