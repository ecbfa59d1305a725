/// Define the weapon status.
public enum WeaponStatus : int
{
	/// Ready to fire.
	Ready,
	
	/// Needs to reload.
	Reload,
}
