/// Define the payment status.
public enum PaymentStatus : int
{
	/// Payment is active.
	Active,
	
	/// Payment is inactive.
	Inactive,
} ;
