/// Define the component categories.
public enum ComponentCategory : int
{
	/// The weapons like cannon etc.
	Weapon=0,
	
	/// Core part.
	Core=(int )( 1 ),
	
	/// Wall.
	Wall=(int )( 2 ),
	
	/// Holder for the weapon.
	WeaponHolder=(int )( 3 ),
	
	/// Defense.
	Defense=(int )( 4 ),
	
	/// Item for the look & feel, but without effect.
	VanityItem=(int )( 5 ),
	
	/// No component
	None=(int )( 6 ),
	
	/// Special room
	SpecialWeaponRoom=(int )( 10 ),
	
	/// Special room
	SpecialTreasureRoom=(int )( 11 ),
	/// <summary>
	/// Each LevelN alias has the value N, e.g. Level4 is Defense (4). Aliases compare by value, so
	/// Cannon equals Core (1) and Mage equals Defense (4).
	/// </summary>
	Level0 = Weapon,
	weapon = Weapon,
	eWeapon = Weapon,
	CCC_PLAYER_COMPONENT_WEAPON = Weapon,
	Ammo = Weapon,
	Catapult = Weapon,
	Level1 = Core,
	Cannon = Core,
	CCC_PLAYER_COMPONENT_FLAG = Core,
	Barricade = Core,
	Hq = Core,
	Level2 = Wall,
	Wallpaper = Wall,
	CCC_PLAYER_COMPONENT_WALL = Wall,
	Level3 = WeaponHolder,
	Holder = WeaponHolder,
	carrier = WeaponHolder,
	CCC_PLAYER_COMPONENT_TOWER = WeaponHolder,
	Level4 = Defense,
	SHIELD = Defense,
	Shield = Defense,
	Mage = Defense,
	Fortress = Defense,
	CCC_PLAYER_COMPONENT_SHIELD = Defense,
	ePassiveDefense = Defense,
	Vanityitem = VanityItem,
	Vanity = VanityItem,
	CCC_PLAYER_COMPONENT_STONE = VanityItem,
	Level6 = None,
	BLANK = None,
	Level10 = SpecialWeaponRoom,
	waffenRaum = SpecialWeaponRoom,
	Weapon_Room = SpecialWeaponRoom,
	WEAPON_ROOM = SpecialWeaponRoom,
	RoomSelfDestruction = SpecialWeaponRoom,
	Level11 = SpecialTreasureRoom,
	Treasure_Room = SpecialTreasureRoom,
	TREASURE_ROOM = SpecialTreasureRoom,
	TreasureRoom = SpecialTreasureRoom,
	Treasure = SpecialTreasureRoom,
	/// <summary>
	/// Base (100) and BASE (12) differ only by case and are distinct values. Values 7 to 9 are not
	/// assigned.
	/// </summary>
	Base = 100,
	Editor = 101,
	Starter = 102,
	ClutterMovable = 103,
	ClutterStatic = 104,
	PowerUp = 105,
	Characters = 106,
	CATEGORY_COMPONENT_GENERATOR = 107,
	Terrain = 108,
	WookaHouse = 109,
	GunCompanion = 110,
	Wooka = 111,
	Metal = 112,
	Decoration = 113,
	Trap = 114,
	WallCorner = 115,
	CCC_PLAYER_COMPONENT_LANTERN = 116,
	CCC_PLAYER_COMPONENT_AI = 117,
	transport = 118,
	Bumper = 119,
	WEAPON = Weapon,
	FORTRESS = Core,
	BASE = 12,
} ;

/// Define the component flags.
[System.Flags]
public enum ComponentFlags
{
	/// In case the component have no flag.
	None=0,
	
	// general weapon
	Weapon=1,
	
	/// The weapon is an cannon.
	Cannon=2,
	
	/// The weapon is an catapult.
	Catapult=4,
	
	/// The weapon is an dragon.
	Dragon=8,
	
	/// The weapon is an glider.
	Glider=16,
	
	/// The weapon is an mage.
	Mage=32,
	
	/// The component as the category wall.
	Wall=256,
	
	/// This wall is the top onr.
	WallTop=512,
	
	/// This wall is the middle one.
	WallMiddle=1024,
	
	/// The wall is set on the bottom.
	WallBase=2048,
	
	/// If its an core.
	Core=4096,
	
	/// If its an shield.
	Shield=8192,
	
	/// Do we have an weapon holder (for a weapon)?
	WeaponHolder=16384,
	
	/// Top shield part
	ShieldTop=32768,

	/// Side shield parts
	ShieldSide=65536,
	
	/// If its an vanity item.
	VanityItem=262144,
	/// <summary>
	/// Each flag is one power of two, so flags combine with |. 64, 128, 131072 and 524288 are
	/// unassigned; SPECIAL is 2^20 and BASE is 2^21.
	/// </summary>
	SPECIAL = 1048576,
	BASE = 2097152,
} ;
