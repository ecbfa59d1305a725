/// Define the manfucture types.
public enum ManufactureType : int
{
	/// Repair component.
	Repair=0,
	
	/// Create component.
	Production=(int )( 1 ),
	
	/// Upgrade component.
	DefUpgrade=(int )( 2 ),
	
	/// Upgrade off component.
	OffUpgrade=(int )( 3 ),
} ;
