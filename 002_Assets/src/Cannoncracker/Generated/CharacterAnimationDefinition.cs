/*
 * Serializable pairing of a state name with the animated sprites used for it.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class CharacterAnimationDefinition
{
	public string							State;
	public List<tk2dAnimatedSprite>			AnimatedSprite;
}
