/// Define the anchorpoint categories.
public enum AnchorpointCategory : int
{
	/// The anchorpoint will be set on the fortress.
	Base,
	
	/// The anchorpoint will be set on the component.
	Attach,
}

/// Define the anchorpoint orientation.
public enum AnchorpointOrientation : int
{
	/// No orientation.
	None=0,
	
	/// The anchorpoint will be placed vertical.
	Vertical=1,
	
	/// The anchorpoint will be placed horizontal.
	Horizontal=2,
	/// <summary>
	/// ORIENTATION_UNDEFINED and Free equal None (0); UpDown and CCC_HEIGHT_ALIGNED equal Vertical
	/// (1).
	/// </summary>
	ORIENTATION_UNDEFINED = None,
	Free = None,
	UpDown = Vertical,
	CCC_HEIGHT_ALIGNED = Vertical,
	CCC_WIDTH_ALIGNED = Horizontal,
	/// <summary>
	/// Top, Bottom and Right start at 100, outside the 0 to 2 range of the base orientations.
	/// </summary>
	Top = 100,
	Bottom = 101,
	Right = 102,
}

/// Define the anchorpoints types.
public enum AnchorpointType : int
{
	/// General purpose anchorpoint.
	General,
	
	/// Anchor point for the core.
	Core,
	
	/// Anchor point for the wall at the base.
	WallBase,
	
	/// Anchor point for the wall on the middle.
	WallMiddle,
	
	/// Anchor point for the wall at the top.
	WallTop,
	
	/// Anchor point for the weapon holder.
	WeaponHolder,
	
	/// Anchor point for the weapon.
	Weapon,
	
	/// Anchor point for the defense.
	Defense,
	
	/// Anchor point for the vanity item in general.
	VanityItemGeneral,
	
	/// Anchor point for the vanity item (top).
	VanityTop,
	
	/// Anchor point for the vanity item (back).
	VanityBack,
	
	/// Anchor point for the vanity item (top near front).
	VanityTopFront,
	
	/// Anchor point for the vanity item (ground).
	VanityGround,
	
	/// Anchor point for the vanity item (background).
	VanityBackground,
	
	/// Anchor point for the bridge.
	Bridge,
	
	/// Anchor point for the vanity item (shield).
	VanityShieldMode,
	/// <summary>
	/// The members above take implicit values 0 to 15 in listed order, e.g. Bridge 14 and
	/// VanityShieldMode 15. Inserting one renumbers everything after it.
	/// </summary>
	TYPE_SYSTEM = General,
	Default = General,
	/// <summary>
	/// Undefined is 100, not 0; 0 is General.
	/// </summary>
	Undefined = 100,
	Level2VanityTopLeft = 101,
	Level3VanityNote = 102,
	BranchChild = 103,
	CCC_ATTACHMENT_POINT_ENV = 104,
	CCC_ATTACHMENT_POINT_RUDDER = 105,
	CCC_ATTACHMENT_POINT_MAST = 106,
} ;
