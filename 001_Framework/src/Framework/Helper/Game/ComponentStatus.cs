/// Define the component status.
public enum ComponentStatus : int
{
	/// No problem.
	Ready=0,
	
	/// Is destroyed.
	Destroyed=(int )( 1 ),
} ;
