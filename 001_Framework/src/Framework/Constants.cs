/// Bounce Message Types
public enum ChatMessageTypes : int
{
	/// request the balancing data
	BALANCING_DATA_CHECK_REQ=-128,
	/// reply of the correct information
	BALANCING_DATA_CHECK_REPLY=-127,
	/// request the file content
	BALANCING_DATA_CONTENT_REQ=-126,
	/// reply with the correct file
	BALANCING_DATA_CONTENT_REPLY=-125,

	/// request to lock a transaction of a player
	BRIDAFEN_VCM_BALANCE_REQ=-120,
	/// answer of an lock transaction request
	BRIDAFEN_VCM_BALANCE_REPLY=-119,

    /// query bridafen news
    QUERY_NEWS_REQ = -118,
    /// reply of bridafen news
    QUERY_NEWS_REPLY = -117,

	/// <summary>
	/// Range of Reserved message IDs -128 to -1
	/// </summary>
} ;

/// Bounce Message Types Client-Server
public enum GameMessageTypes : int
{
	/// shot data for the other player
	MATCH_SHOTINIT_REQ=-120,
	/// shot data for you
	MATCH_SHOTINIT=-119,
	/// start the match in all playfield for both client
	MATCH_START=-118,
	/// start the count down in all playfield for both client
	MATCH_STARTCOUNTDOWN=-117,
	/// signal a collision between field and bounceobject
	MATCH_COLLISION=-116,
	/// signal a collision between component and bounceobject
	MATCH_COLLISION_COMPONENT=-115,
	/// signal a match ent state from the clients to the unity server
	MATCH_FINISHED=-114,
	/// not used anymore :)
	MATCH_LEVELSCENARIO=-113,
	/// sent the location of supportbox randomly
	MATCH_COLLISION_SUPPORTBOX=-112,


	/// signal a collision between environment and bounceobject
	MATCH_COLLISION_ENVIRONMENT=-111,
	/// signal a buff to all clients
	MATCH_BUFF_INIT=-110,
	/// signal a collision between ammo and bounceobject
	MATCH_COLLISION_AMMO=-109,
	/// signal a collision between ammo (self build upon collision) and bounceobject
	MATCH_COLLISION_AMMOAMMO=-108,
	/// <summary>
	/// Numbers are reused across the message enums: -107 is also GET_USER_INFO_REPLY in
	/// GatewayMessageTypes. A raw value identifies a message only together with its enum.
	/// </summary>
	MATCH_AMMOSPECIAL_INIT=-107,
	/// signal a wind change
	MATCH_WIND_CHANGED=-106,

	/// helper value
	BOUNCE_ALL_END=-100,
	BOUNCE_BEGIN=-99,
	MATCH_FORTRESS_EXCHANGE_REQ=-94,
	MATCH_FORTRESS_EXCHANGE=-93,
	/// start a match from one client request to the unity server
	MATCH_START_REQ=-90,
	/// start a match from the unity server to all clients
	MATCH_STARTCOUNTDOWN_REQ=-89,
	/// request to get the buffs from the unity server for a specific match
	MATCH_BUFF_INIT_REQ=-86,
	/// request to get the scenario from the unity server for a specific match (not used anymore)
	MATCH_LEVELSCENARIO_REQ=-85,
	MATCH_WEAPON_ANGLE_CHANGED=-80,
	/// sent to all clients to inform the unity server of canceled match
	MATCH_CANCEL=-70,

	/// <summary>
	/// In this pair the reply has the lower value (-3) and the request the higher (-2).
	/// </summary>
	BOUNCE_PING_OTHER_REPLY=-3,
	BOUNCE_PING_OTHER=-2,
	BOUNCE_TEST=-1,
	/// <summary>
	/// Shares -1 with BOUNCE_TEST, so the two names compare equal and cannot both be case labels in
	/// one switch.
	/// </summary>
	BOUNCE_END=-1,
	/// reserved bounce system
	RESERVED_FOR_LARGE_PLUGIN_MESSAGES=0,
	/// request for a start game (notused)
	GAME_START_REQ=1,
	/// random and the map scenario (notused)
	GAME_START=2,
} ;

/// Bounce Message Types Client-Gateway
public enum GatewayMessageTypes : int
{
	/// request to save a fortress'es configuration
	ADD_FORTRESS_CONFIGURATION_REQ=-128,
	/// bool for successful
	ADD_FORTRESS_CONFIGURATION=-127,
	/// request to get the currently used fortress'es configuration
	LATEST_FORTRESS_CONFIGURATION_REQ=-126,
	/// contains the fortress configurationt
	LATEST_FORTRESS_CONFIGURATION=-125,

	/// request to add a component for a player
	ADD_PLAYER_COMPONENT_REQ=-124,
	/// bool for successful
	ADD_PLAYER_COMPONENT=-123,
	/// request to get the player  component list
	PLAYER_COMPONENT_REQ=-122,
	/// contains the player component list
	PLAYER_COMPONENT_REPLY=-121,

	/// request to create a match by the remote User
	SYNC_SERVER_REQ=-120,
	/// not used
	SYNC_SERVER_REPLY=-119,
	/// reply to the new local match
	SYNC_LOCAL_REQ=-118,
	/// not used
	SYNC_LOCAL_REPLY=-117,

	/// request to get the fight list of the last 10 single player matches
	GET_FIGHTS_REQ=-116,
	/// contains the fight list
	GET_FIGHTS_REPLY=-115,
	/// adds a single player match at the end of the game
	ADD_FIGHT_REQ=-114,
	/// true is successful
	ADD_FIGHT_REPLY=-113,

	/// request to get the user personal data
	GET_USER_INFO_REQ=-108,
	/// contains the user personal data
	GET_USER_INFO_REPLY=-107,

    /// <summary>
    /// These two are out of numeric order: -99 and -98 sit between GET_BEST_USERS_REQ (-100) and
    /// VERSION_CHECK_REQ_V2 (-89). When adding entries, check for clashes by value rather than by
    /// position.
    /// </summary>
    SET_USER_INFO_REQ_V2 = -99,
    SET_USER_INFO_REPLY_V2 = -98,

	GIVE_AWAY_REQ=-104,
	GET_PRESENT_QUEUE_REQ=-102,
	GET_PRESENT_QUEUE_REPLY=-101,

	GET_BEST_USERS_REQ=-100,
	VERSION_CHECK_REQ_V2=-89,
	VERSION_CHECK_REPLY_V2=-88,

	/// <summary>
	/// Here the reply has the lower value, the reverse of most pairs in this enum. A reply cannot
	/// be found by adding one to its request.
	/// </summary>
	COMPLETE_ATTACK_REPORT_REPLY=-81,
	COMPLETE_ATTACK_REPORT=-80,

	/// <summary>
	/// Each sync version has its own block: unversioned from -120, _V3 from -19, _V4 from -75. Each
	/// version is therefore a distinct message type.
	/// </summary>
	SYNC_CHECKSUM_REQUEST_V4=-75,
	SYNC_CHECKSUM_REPLY_V4=-74,
	SYNC_SERVER_REQ_V4=-73,
	SYNC_SERVER_REPLY_V4=-72,
	SYNC_LOCAL_REQ_V4=-71,
	SYNC_LOCAL_REPLY_V4=-70,
	
	/// <summary>
	/// The reply has the lower value here too (-61 for the reply, -60 for the request).
	/// </summary>
	GET_FACEBOOK_FRIENDS_REPLY=-61,
	GET_FACEBOOK_FRIENDS_REQUEST=-60,

	GET_PAYMENT_INFO_REQ=-41,
	GET_PAYMENT_INFO_REPLY=-40,

	SYNC_CHECKSUM_REQUEST=-39,
	SYNC_CHECKSUM_REPLY=-38,
	CHANGE_PASSWORD_REQ=-37,
	CHANGE_PASSWORD_REPLY=-36,
	VERSION_CHECK_REQ=-35,
	VERSION_CHECK_REPLY=-34,
	/// request to get the leaderboard
	GET_LEADERBOARD_REQ=-33,
	/// contains the leaderboard
	GET_LEADERBOARD_REPLY=-32,
	/// request to get information about the online status of the user
	GET_USER_ONLINE_REQ=-31,
	/// contains the information about the online status of the user
	GET_USER_ONLINE_REPLY=-30,
	/// request to change the eMail and password of the user
	CHANGE_LOGIN_CREDENTIALS_REQ=-27,
	/// indicates if all is successful
	CHANGE_LOGIN_CREDENTIALS_REPLY=-26,
	/// request to reset the complete game
	RESET_COMPLETE_PROGRESS_REQ=-25,
	/// indicates if all is successful
	RESET_COMPLETE_PROGRESS_REPLY=-24,

	CHECK_USERNAME_REQ=-23,
	CHECK_USERNAME_REPLY=-22,

	FIRST_LOGIN_REQ_V2=-21,
	FIRST_LOGIN_REPLY_V2=-20,

	SYNC_CHECKSUM_REQUEST_V3=-19,
	SYNC_CHECKSUM_REPLY_V3=-18,
	SYNC_SERVER_REQ_V3=-17,
	SYNC_SERVER_REPLY_V3=-16,
	SYNC_LOCAL_REQ_V3=-15,
	SYNC_LOCAL_REPLY_V3=-14,

	GET_COUPON_GIFT_REQ=-13,
	GET_COUPON_GIFT_REPLY=-12,

	CHECK_PURCHASE_ANDROID_REQ=-11,
	/// <summary>
	/// One reply value serves all three store requests (-11, -9 and -8).
	/// </summary>
	CHECK_PURCHASE_REPLY=-10,
	CHECK_PURCHASE_IOS_REQ=-9,
	CHECK_PURCHASE_AMAZON_REQ=-8,

	ADD_KPI_VALUE_REQ=-2,
	ADD_KPI_VALUE_REPLY=-1,

	/// reserved bounce system
	RESERVED_FOR_LARGE_PLUGIN_MESSAGES=0,
} ;
