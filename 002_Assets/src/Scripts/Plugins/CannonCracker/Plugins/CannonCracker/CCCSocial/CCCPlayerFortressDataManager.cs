namespace CCC
{
	// Player Fortress Data Callback
	public interface IPlayerFortressDataCallback
	{
		/// <summary>
		/// The status uses the EStatus type nested in CCCLeaderBoardManager.
		/// </summary>
		void PlayerFortressChanged(CCCPlayerFortressData _PlayerFortressData, CCCLeaderBoardManager.EStatus _EStatus);
	}
}
