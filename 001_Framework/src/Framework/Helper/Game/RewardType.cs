/// Define the reward/money types.
public enum RewardType : int
{
	///Will be added to the base income.
	CorrectionFactor,
	
	/// Will be multiplied with the base income.
	CorrectionFactorMultiplier,
	
	/// Reward for winning.
	Win,
	
	/// Reward for loosing.
	Defeat,
	
	/// Destroying a component.
	ComponentDestruction,
	
	/// Hitting any component.
	HitAnyComponent,
	
	/// Hitting ammo.
	HitAmmo,
	
	/// Hitting first.
	FirstHit,
	
	/// Destroying first.
	FirstDestruction,
	
	/// Hit most components.
	MostHits,
	
	/// No shots were missed.
	NoShotsMissed,
	
	/// Destroyed core.
	DestroyedCore,
	
	/// Hit environment.
	HitEnvironment,
	
	/// Destroyed environment.
	DestroyedEnvironment,
	
	/// Destroyed UFO.
	DestroyedUFO,
	
	/// Interaction bonus object (Crate).
	InteractiveBonusObject,
	
	/// Interaction flying object (Bird).
	InteractiveFlyingObject,
	/// <summary>
	/// Permanent is set explicitly to 17, right after InteractiveFlyingObject (16). Inserting a
	/// member above it would make the two collide.
	/// </summary>
	Permanent = 17,
	/// <summary>
	/// The GENERAL, INGAME_ and XP_ names alias the members above by value, e.g. XP_CORE is
	/// DestroyedCore (11).
	/// </summary>
	GENERAL = CorrectionFactor,
	INGAME_WON = Win,
	INGAME_LOST = Defeat,
	XP_SHOT_DESTROYED = ComponentDestruction,
	XP_SHOT_HIT = HitAnyComponent,
	XP_AMMO_HIT = HitAmmo,
	XP_FIRST_HIT = FirstHit,
	XP_FIRST_DESTROYED = FirstDestruction,
	XP_MORE_HITS = MostHits,
	XP_PERFECT_STRIKE = NoShotsMissed,
	XP_CORE = DestroyedCore,
	XP_ENVIRONMENT_HIT = HitEnvironment,
	XP_ENVIRONMENT_DESTROYED = DestroyedEnvironment,
	EnvironmentDestruction = DestroyedEnvironment,
	XP_UFO = DestroyedUFO,
	F_ACHIEVEMENT_UFO = DestroyedUFO,
	XP_BONUSOBJECT = InteractiveBonusObject,
	XP_FLYAWAY = InteractiveFlyingObject,
} ;
