/// Define the weapon categories.
public enum WeaponCategory : int
{
	/// Active weapons like the cannon etc.
	Active,
	
	/// Remote weapons like the mages spell caster etc.
	Remote,
	Cannon = Active,
	Weapon = Active,
	Glider = Remote,
	WC_Glider = Remote,
	/// <summary>
	/// Artillery to Ammunition start at 100, apart from Active (0) and Remote (1).
	/// </summary>
	Artillery = 100,
	Single = 101,
	eImmobile = 102,
	Ammunition = 103,
} ;
