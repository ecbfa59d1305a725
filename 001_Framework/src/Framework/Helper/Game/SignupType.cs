/// Define the types of signup.
public enum SignupType : int
{
	/// Single player.
	Single,
	
	/// Multiplayer against server.
	Multi,
	
	/// The client sends an request to a other client and requests a fight with this client.
	Sync,
	/// <summary>
	/// Client aliases Single (0), the value an unset field holds.
	/// </summary>
	Client = Single,
} ;
