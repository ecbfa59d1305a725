/// <summary>
/// How CAudioManager plays a sound. The callers' names for the same behaviour are aliases.
/// </summary>
public enum PlayType
{
	/// <summary>A one-shot sound, started again if it is still playing.</summary>
	SFX,
	/// <summary>A one-shot sound that is not started again while it is playing.</summary>
	SINGLE,
	/// <summary>Stopped and started from the beginning.</summary>
	FORCE_RESTART,
	/// <summary>Played over and over until stopped.</summary>
	LOOP,
	/// <summary>One of the sound's variants (name_1, name_2, ...), picked at random.</summary>
	VT_Random,

	GUI = SFX,
	sfx = SFX,
	sound = SFX,
	FX = SFX,
	SimpleSFX = SFX,
	SimpleSound = SFX,
	DEFAULT_SFX_TYPE = SFX,
	LOGIC = SFX,
	PlayType_3D = SFX,
	Single = SINGLE,
	Override = FORCE_RESTART,
	Loop = LOOP,
	Infinitely = LOOP,
	BACKGROUND_LOOP = LOOP,
}
