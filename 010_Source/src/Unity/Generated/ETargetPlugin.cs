/*
 * Defines routing targets in three numeric groups: gateway 1, game 16 to 18 and chat 32 to 33.
 * Every later name is an alias that shares one of these values.
 */
using MinoMex.Server;

public enum ETargetPlugin
{
	GATEWAY = 1,
	GAME_ANY = 16,
	GAME_ALL = 17,
	GAME_CURRENT = 18,
	CHAT_ANY = 32,
	CHAT_ALL = 33,
	/// <summary>
	/// Aliases compare equal to GATEWAY or GAME_CURRENT, so a switch cannot tell them apart, and
	/// formatting such a value may print any of its equal names.
	/// </summary>
	SERVER = GATEWAY,
	CC = GATEWAY,
	CannonCracker = GATEWAY,
	eCCC = GATEWAY,
	BACKEND = GATEWAY,
	BackendPlugin = GATEWAY,
	DynamicData = GATEWAY,
	CLOUDSERVER = GATEWAY,
	COMMON_MODULE = GATEWAY,
	CommunicationPlugin = GATEWAY,
	GoogleCPP = GATEWAY,
	AppleAppStore = GATEWAY,
	ePluginClient = GATEWAY,
	ePrimaryILoop = GATEWAY,
	eTP_P31 = GATEWAY,
	eTP_Match = GAME_CURRENT,
	ePluginGame = GAME_CURRENT,
	EPlugin_Game = GAME_CURRENT,
	E_GAME = GAME_CURRENT,

}
