/// Define the component status.
public enum ComponentStatus : int
{
	/// No problem.
	Ready=0,
	
	/// Is destroyed.
	Destroyed=(int )( 1 ),
	Active = Ready,
	eActive = Ready,
	active = Ready,
	Intact = Ready,
	Ok = Ready,
	ReadyToShoot = Ready,
	eDestroyed = Destroyed,
	DESTROYED = Destroyed,
	destroyed = Destroyed,
	BRK = Destroyed,
	/// <summary>
	/// Removed is 100. Off is only another name for Destroyed (1), not a separate state.
	/// </summary>
	Removed = 100,
	Normal = Ready,
	Off = Destroyed,
} ;
