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
	Permanent = 17,
} ;
