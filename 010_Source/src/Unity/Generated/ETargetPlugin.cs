using MinoMex.Server;

public enum ETargetPlugin
{
	GATEWAY = 1,
	GAME_ANY = 16,
	GAME_ALL = 17,
	GAME_CURRENT = 18,
	CHAT_ANY = 32,
	CHAT_ALL = 33,

}
