/// Define the weapon status.
public enum WeaponStatus : int
{
	/// Ready to fire.
	Ready,
	
	/// Needs to reload.
	Reload,
	eReady = Ready,
	Loaded = Ready,
	Idle = Ready,
	eReloading = Reload,
	Reloading = Reload,
	CDW = Reload,
	Unlocked = 100,
	/// <summary>
	/// unarmed aliases Unlocked (100), while Active aliases Ready (0).
	/// </summary>
	unarmed = Unlocked,
	Attacking = 101,
	Active = Ready,
}
