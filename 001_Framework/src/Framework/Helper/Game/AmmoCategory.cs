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
	eCannon = Cannon,
	BULLET = Cannon,
	Bullet = Cannon,
	CANNONBALL = Cannon,
	Classic = Cannon,
	standard = Cannon,
	eCatapult = Catapult,
	Shell = Catapult,
	CCC_AMMO_CATEGORY_ICE = Catapult,
	Bomb = Catapult,
	Mortar = Catapult,
	eMagicCatapult = Mage,
	CCC_AMMO_CATEGORY_MAGIC = Mage,
	eMagician = Dragon,
	CCC_AMMO_CATEGORY_WIND = Dragon,
	FIRE = Fire,
	Fireball = Fire,
	Flameball = Fire,
	Flamethrower = Fire,
	PLASMA = Plasma,
	NONE = None,
	CCC_AMMO_CATEGORY_NONE = None,
	Cracker = None,
	/// <summary>
	/// Count, EOL and None share 10, which equals the number of categories from General to Grenade.
	/// Inserting a category before None shifts all three.
	/// </summary>
	Count = None,
	EOL = Count,
	/// <summary>
	/// Values from 100 up sit apart from 0 to 10, so a loop up to Count never reaches them.
	/// </summary>
	SPECIAL = 100,
	turm = 101,
	laser = 102,
	beton = 103,
	vakuum = 104,
	abprall = 105,
	Tesla = 106,
	RapidFire = 107,
	SelfDetonation = 108,
	FallingMissile = 109,
	Incendiary = 110,
	AreaDamage = 111,
	SpecialAttack = 112,
	Raider = 113,
	Ammo = 114,
} ;
