/// Fight category.
public enum FightCategory
{
	/// Any (was "standard" before) battle.
	Any=0,
	
	/// Fight against user near the player rank.
	Ranking=1,
	
	/// Fight against friend.
	Friendly=2,
	
	/// Fight against man created field.
	Field=3,

	/// random to check for all categories to check against bots etc
	AllCategories=100,
	CAMPAIGN = Field,
	/// <summary>
	/// PVE aliases Ranking (1), PVP aliases Friendly (2), and CAMPAIGN aliases Field (3).
	/// </summary>
	PVE = Ranking,
	PVP = Friendly,
} ;
