/// Define the ammo category.
public enum AmmoCategory : int
{
	/// General ammo type like grenade etc..
	General,
	
	/// Cannon based fire type ammo.
	Cannon,
	
	/// Catapult based fire type ammo.
	Catapult,
	
	/// Mage based fire type ammo.
	Mage,
	
	/// Dragon based fire type ammo.
	Dragon,
	
	/// Glider based fire type ammo.
	Glider,
	
	/// Fire based ammo.
	Fire,
	
	/// Plasma based ammo.
	Plasma,
	
	/// Rocket based ammo.
	Rocket,
	
	/// Grenade based ammo.
	Grenade,
	
	/// Empty ammo type.
	None,
	CAT_COMMON_BALLISTIC = General,
} ;
