/*
 * Progress steps in order, from the play button through the tutorial to later player milestones.
 */
namespace PRGP3115
{
	public enum FunnelEvent
	{
		/// <summary>
		/// Numbering starts at 1 and each later step adds one, so Player_UnlocksLavaWorld is 18.
		/// </summary>
		Player_ClicksPlayButton = 1,
		Tutorial_WinsFirstFight,
		Tutorial_LeavesFirstResultScreen,
		Tutorial_OpensEditor,
		Tutorial_PlacesFirstCastleBuilding,
		Tutorial_UpgradesCastleCore,
		Tutorial_EntersBattleScreen,
		Tutorial_StartsSecondBattle,
		Tutorial_WinsSecondFight,
		Tutorial_LeavesSecondResultScreen,
		Tutorial_SetsUserName_OK,
		Tutorial_SetsUserName_NotNow,
		Tutorial_End,
		Player_StartsThirdBattle,
		Player_ReachesLevel_5,
		Player_ReachesLevel_10,
		Player_UnlocksIceWorld,
		Player_UnlocksLavaWorld,
	}
}
