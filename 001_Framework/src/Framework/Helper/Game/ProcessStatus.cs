/// Define the process status.
public enum ProcessStatus : int
{
	/// Process is started.
	Started,
	
	/// Process is completed.
	Completed,
} ;
