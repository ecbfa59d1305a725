/*
 * Leaderboard ids, where Nothing is -1 and the hall of fame is 1.
 */
using UnityEngine;

using PRGP3115;
using CCC;

public enum ELeaderboard
{
	Nothing = -1,

	leaderboardHallOfFame = 1
}
