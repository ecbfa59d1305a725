/// Define the wind directions.
public enum WindDirection : int
{
	/// More wind to left.
	Left,
	
	/// More wind to rigtht.
	Right,
	
	/// Both directions possible.
	Both,
	/// <summary>
	/// Balanced and WD_EAST_WEST both alias Both (2).
	/// </summary>
	Balanced = Both,
	RIGHT = Right,
	LEFT = Left,
	WD_EAST_WEST = Both,
} ;
