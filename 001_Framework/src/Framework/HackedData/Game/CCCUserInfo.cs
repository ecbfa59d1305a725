using System;


/// Helper class to store an navigate user data.
public class CCCUserInfo
{
	/// < the users id.
	public int Id;
	
	/// < the users name.
	public string Name;
	
	/// is the user online.
	public  bool IsOnline;
	
	/// < the users level.
	public int Level;
	
	/// < the users experience points.
	public int Xp;
	
	/// < the users honour points.
	public int Honour;
	
	/// < the users rank.
	public int Rank;
	
	/// < the users last login.
	public DateTime LastLogin;
	
	/// < the users gained achievements in percent.
	public int Achievement;
	
	/// < the users gained campaign stars in percent.
	public int Campaign;
	
	/// < the users gained stars (today).
	public int Stars;
	
	/// < the users total synced matches.
	public int NumSyncMatches;
	
	/// < the users total won synced matches.
	public int NumSyncMatchesWon;
	
	/// < the users total lost synced matches.
	public int NumSyncMatchesLost;
	
	/// < the users earned VCs.
	public int VC;
	
	/// < the users earned RCs.
    public int RC;

	/// Compare information about the users.
	public static int Compare( CCCUserInfo  user1,  CCCUserInfo  user2)
	{
		// Orders by Rank ascending only. Users with equal rank return 0 whatever their other
		// fields, so their order after a sort is not fixed by this method.
		if ( user1 .Rank < user2 .Rank ) {
			return - 1 ;
		}
		if ( user1 .Rank == user2 .Rank ) {
			return 0 ;
		}
		return 1 ;
	}
}
