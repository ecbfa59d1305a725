/// Define the field distances.
public enum FieldDistance : int
{
	/// Small distance.
	Small=0,
	
	/// Middle distance.
	Middle=1,
	
	/// Big distance.
	Big=2,
	/// <summary>
	/// Close has the same value as Small (0).
	/// </summary>
	Close = Small,
} ;
