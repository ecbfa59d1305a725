/// Helper class for BoT evaluation.
public class CCCBoTProcess
{
	/// < the player component id.
	public  int PlayerComponentId;
	
	/// < the start time.
	public  long StartTime;
}
