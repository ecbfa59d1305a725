/// Define the vanity item categories.
public enum VanityItemCategory : int
{
	/// General vanity item.
	General,
	
	/// Vanity item at the front.
	Front,
	
	/// Vanity item at the back.
	Back,
	
	/// Vanity item on top.
	Top,
	
	/// Vanity item on the ground.
	Ground,
	
	/// Vanity item in the background.
	Background,
	
	/// Vanity item on the shield.
	Shield,
	/// <summary>
	/// None aliases General (0), so the two cannot be told apart.
	/// </summary>
	None = General,
} ;
