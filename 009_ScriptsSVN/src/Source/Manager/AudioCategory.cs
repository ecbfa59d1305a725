/// <summary>
/// The groups of sounds the player can mute: music ("msc_" sounds) and all other sounds.
/// </summary>
public enum AudioCategory
{
	GAME_SFX,
	MENU_MUSIC,
}
