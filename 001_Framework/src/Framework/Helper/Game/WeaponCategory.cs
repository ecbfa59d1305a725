/// Define the weapon categories.
public enum WeaponCategory : int
{
	/// Active weapons like the cannon etc.
	Active,
	
	/// Remote weapons like the mages spell caster etc.
	Remote,
} ;
