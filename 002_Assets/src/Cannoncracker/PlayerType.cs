/// <summary>
/// Two player values, 0 and 1, each with many alias names sharing that value.
/// </summary>
public enum PlayerType
{
	Player1 = 0,
	Player2 = 1,

	CAN1 = Player1,
	One = Player1,
	Player01 = Player1,
	Player_0 = Player1,
	player = Player1,
	Localplayer = Player1,
	LOCALPLAYER = Player1,

	CAN2 = Player2,
	Two = Player2,
	Player02 = Player2,
	Player_1 = Player2,
	enemy = Player2,
	OtherPlayer = Player2,
	OPPONENT = Player2,
	eOpponent = Player2,
	CPUPlayer = Player2,
}
