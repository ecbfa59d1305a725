/// AI parameter types.
public enum CCCAIParam : int
{
	/// < AI action timer.
	ActionTimer,
	
	/// < AI buff timer.
	BuffTimer,
	
	/// < AI intelligence start value.
	IntelligenceStartValue,
	
	/// < AI weapon precision start value.
	WeaponPrecisionStartValue,
	
	/// < AI global precision start value.
	GlobalPrecisionStartValue,
	
	/// < AI intelligence factor.
	IntelligenceFactor,
	
	/// < AI weapon precision factor.
	WeaponPrecisionFactor,
	
	/// < AI global precision factor.
	GlobalPrecisionFactor,
	
	/// < AI special function probability.
	SpecialFunctionProbability,
	
	/// < AI buff count.
	BuffCount,
	
	/// < AI buff probability.
	BuffProbability,
	/// <summary>
	/// BuffProbability is 10, so 11 is the first value not taken by the named parameters above.
	/// </summary>
	STEERING_FORCE = 11,
	Action_Timer = ActionTimer,
	/// <summary>
	/// These aliases follow the values, not the names. Intelligence_Factor equals
	/// IntelligenceStartValue (2), not IntelligenceFactor (5), and the _Improvement names map to
	/// the *Factor members.
	/// </summary>
	Intelligence_Factor = IntelligenceStartValue,
	Weapon_Precision_Factor = WeaponPrecisionStartValue,
	Global_Precision_Factor = GlobalPrecisionStartValue,
	Intelligence_Improvement = IntelligenceFactor,
	Weapon_Precision_Improvement = WeaponPrecisionFactor,
	Global_Precision_Improvement = GlobalPrecisionFactor,
} ;

/// AI parameter curve types.
public enum CCCAIParamType : int
{
	/// < Linear curve
	Linear=0,
	
	/// < Exponential curve
	Exponential=1,
	
	/// < Logarithmic curve
	Logarithmic=2,
	/// <summary>
	/// TYPE_INDEPENDENT takes 3, the next value after Logarithmic; Logarithmical is only another
	/// name for 2.
	/// </summary>
	TYPE_INDEPENDENT = 3,
	Logarithmical = Logarithmic,
} ;

/// Stats or categories.
public enum CCCBaseFightStatSort : int
{
	/// < number of shots
	ShotsTotal,
	
	/// < number of shots hit
	ShotsHit,
	
	/// < number of shots missed
	ShotsMissed,
	
	/// < number of fights
	FightsTotal,
	
	/// < number of fights won
	FightsWon,
	
	/// < number of fights lost
	FightsLost,
	
	/// < number of first hits
	TotalFirstHits,
	
	/// < number of first destructions
	TotalFirstDestructions,
	
	/// < ratio of shots hit
	ShotsHitRatio,
	
	/// < ratio of fights won
	FightsWonRatio,
	
	/// < cant be sorted for
	Rank,
} ;

/// Crown.
public enum CCCCrown :int
{
	/// < No crown
	None=(int )( 0 ),
	
	/// < Bronze crown
	Bronze=(int )( 1 ),
	
	/// < Silver crown
	Silver=(int )( 2 ),
	
	/// < Gold crown
	Gold=(int )( 3 ),
	
	/// Diamond crown
	Diamond=(int )( 4 ),
} ;

/// Medals.
[System.Flags]
public enum CCCMedals :int
{
	/// < No medal
	None=0x0,
	
	/// < First destruction
	FirstDestruction=0x2,
	
	/// Number of shots hit
	MostHits=0x4,
	
	/// No destruction, less shots
	Draw=0x8,
	
	/// < No missed shots
	NoMissed=0x10,
	
	/// < First hit
	FirstHit=0x20,
	/// <summary>
	/// The aliases share bits with their targets, so testing HIT_FIRST tests FirstHit (0x20). Bit
	/// 0x1 is not assigned.
	/// </summary>
	HIT_FIRST = FirstHit,
	DESTROYED_FIRST = FirstDestruction,
	MORE_OR_SAME_HITS = MostHits,
	PERFECT_STRIKE = NoMissed,
	/// <summary>
	/// 0x40 is the next bit after FirstHit, so it combines with the other medals without overlap.
	/// </summary>
	HARAKIRI = 0x40,
} ;

/// Quest type.
public enum CCCQuestType :int
{
	/// < Upgrade
	Build=0,
	
	/// < New component
	Buy=(int )( 1 ),
	
	/// < Fights
	Fight=(int )( 2 ),
	
	/// < Community tasks (from facebook)
	Community=(int )( 3 ),
	
	/// Not an quest but decoration
	Dummy=(int )( 4 ),
} ;

/// Login methods.
public enum CCELoginMethod : int
{
	/// < Temp account
	TEMP_ACCOUNT=0,
	/// <summary>
	/// NONE, LM_TEMPORARY and DEVICE all equal TEMP_ACCOUNT (0). They compare equal, and ToString
	/// on 0 may return any of these names.
	/// </summary>
	NONE=TEMP_ACCOUNT,
	LM_TEMPORARY=TEMP_ACCOUNT,
	DEVICE=TEMP_ACCOUNT,
	
	/// < Email
	EMAIL=1,
	
	/// Facebook
	FACEBOOK=2,
}

/// Version type of app.
public enum EVersionType
{
	/* 0 */
	DRALAVIA, /* 1 */
	/// <summary>
	/// Implicit values run from 0 in listed order, so GF is 1 and the last member is 10. Reordering
	/// renumbers them, and PRODUCTION always follows the first member.
	/// </summary>
	GF, /* 2 */
	BridaFen_JP, /* 3 */
	BridaFen_US,
	VT_YOUWIN,
	VT_KINGDOMRUSH,
	VT_KINGDOMRUSH_STEAM,
	ClassicVersion,
	KindleVersion,
	GOOGLE_PLAY,
	AMAZONSTORE,
	PRODUCTION = DRALAVIA,
} ;
