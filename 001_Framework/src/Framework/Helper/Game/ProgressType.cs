/// Define the progress types.
public enum ProgressType : int
{
	/// Process is an achievement.
	Achievement,
	
	/// Process is an quest.
	Quest,
} ;
