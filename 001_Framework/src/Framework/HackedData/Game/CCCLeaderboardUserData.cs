/// Helper class to store an navigate leaderboard data.
public class CCCLeaderboardUserData
{
	/// < User ID.
	public int Id;
	
	/// < User rank.
	public int Rank;
	
	/// < User level.
	public int Level;
	
	/// < User name.
	public string Name;
	
	/// Indicates whether this user is online or not.
	public bool IsOnline;
	
	/// < User honour.
	public int Honour;
	
	/// Determines whether the specified CCCLeaderboardUserData is equal to the current CCCLeaderboardUserData.
	public bool IsEqual( CCCLeaderboardUserData _Other)
	{
		// IsOnline is not compared, so entries that differ only in online state count as equal. A
		// null _Other throws.
		if ( _Other .Id == Id && _Other .Rank == Rank && _Other .Level == Level && _Other .Honour == Honour && _Other .Name == Name ) {
			return true ;
		}
		return false ;
	}
	
	/// Sorts two users by rank.
	public static int SortByRank( CCCLeaderboardUserData _l,  CCCLeaderboardUserData _r)
	{
		// Ascending: rank 1 sorts before rank 2.
		return ( _l .Rank < _r .Rank ) ? ( - 1 ) : ( ( _l .Rank > _r .Rank ) ? ( 1 ) : ( 0 ) );
	}
	
	/// Sorts two users by honour.
	public static int SortByHonour( CCCLeaderboardUserData _l,  CCCLeaderboardUserData _r)
	{
		// Descending: higher honour sorts first, so 500 comes before 300.
		return ( _l .Honour < _r .Honour ) ? ( 1 ) : ( ( _l .Honour > _r .Honour ) ? ( - 1 ) : ( 0 ) );
	}
}
