using System;

[Flags]
public enum DirtyFlags
{
	NONE                   = 0,
	INFO 					= 1 << 0,
	LAST_PLAYER				= 1 << 1,
	ID_COUNTER             = 1 << 2,
	PLAYER_COMPONENTS      = 1 << 3,
	PLAYER_BUFFS   		  	= 1 << 4,
	FORTRESS_CONFIGURATIONS 	= 1 << 5,
	FIGHTS = 1 << 6,
	PLAYER_FIELDS = 1 << 7,
	SOUND_MANAGER = 1 << 8,
	KPI_DATA	  = 1 << 9,
	ONLY_SYNC = 1 << 10,
	FORCE_SYNC = 1 << 11,
	FORCE_WRITE = 1 << 12,
	GAME_STARTS = 1 << 13,

	
	ALL 					= ~NONE ^ FORCE_SYNC, 
}
