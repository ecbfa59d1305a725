/*
 * Groups a character's tk2dAnimatedSprite children into named states and keeps at most one sprite
 * of the chosen state active. Awake fills Animations from inspector entries and child sprite
 * names, then selects idle before Start plays it. SetAnimationState switches states by substring
 * match. PlayAnimation, StopAnimation and CurrentIsPlaying act on the sprite it picked. Flip and
 * ResetFlip mirror every listed sprite, and a flag makes repeated calls do nothing.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
[AddComponentMenu("DRALAVIASetup/CharacterAnimationSetup")]
[Obfuscation(Exclude = true)]
public class CCharacterAnimationSetup : MonoBehaviour
{
	public bool Flipped
	{
		get
		{
			return this.m_bFlipped;
		}
	}

	public string CurrentState
	{
		get
		{
			if (this.m_currentAnimationDefinition != null && this.m_currentAnimationDefinition.State != null)
			{
				return this.m_currentAnimationDefinition.State;
			}
			return string.Empty;
		}
	}

	private void Awake()
	{
		if (this.Animations == null)
		{
			this.Animations = new List<CharacterAnimationDefinition>();
		}
		else if (this.Animations.Count > 0)
		{
			foreach (CharacterAnimationDefinition characterAnimationDefinition in this.Animations)
			{
				// Inspector entries left without a state take it from their first sprite's name.
				if (characterAnimationDefinition.State == string.Empty && characterAnimationDefinition.AnimatedSprite.Count > 0)
				{
					characterAnimationDefinition.State = this.GetPostfix(characterAnimationDefinition.AnimatedSprite[0].name);
				}
			}
		}
		// Only children on active objects are found, since includeInactive is left false.
		tk2dAnimatedSprite[] componentsInChildren = base.gameObject.GetComponentsInChildren<tk2dAnimatedSprite>();
		foreach (tk2dAnimatedSprite tk2dAnimatedSprite in componentsInChildren)
		{
			string postfix = this.GetPostfix(tk2dAnimatedSprite.name);
			// A sprite already listed under its state is skipped; otherwise it joins the
			// definition with that state or starts a new one.
			if (!this.ContainsAnimatedSprite(this.Animations, postfix, tk2dAnimatedSprite))
			{
				if (!this.ContainsAnimationState(this.Animations, postfix))
				{
					CharacterAnimationDefinition characterAnimationDefinition2 = new CharacterAnimationDefinition();
					characterAnimationDefinition2.State = postfix;
					characterAnimationDefinition2.AnimatedSprite = new List<tk2dAnimatedSprite>();
					characterAnimationDefinition2.AnimatedSprite.Add(tk2dAnimatedSprite);
					this.Animations.Add(characterAnimationDefinition2);
				}
				else
				{
					CharacterAnimationDefinition animationDefinition = this.GetAnimationDefinition(postfix);
					if (animationDefinition != null)
					{
						animationDefinition.AnimatedSprite.Add(tk2dAnimatedSprite);
					}
				}
			}
		}
		// Selecting idle here hides every other state's sprites before Start plays.
		this.SetAnimationState("idle");
	}

	private void Start()
	{
		this.PlayAnimation();
	}

	/// <summary>
	/// The last underscore part names the state unless it is one character, in which case the part
	/// before it is used. "char_Walk" and "char_walk_2" both give "walk"; a one-character name with
	/// no underscore gives an empty string.
	/// </summary>
	private string GetPostfix(string _animationName)
	{
		string text = string.Empty;
		string[] array = _animationName.Split(new char[]
		{
			'_'
		});
		if (array != null && array.Length > 0)
		{
			if (array[array.Length - 1].Length > 1)
			{
				text = array[array.Length - 1];
			}
			else if (array.Length > 1)
			{
				text = array[array.Length - 2];
			}
		}
		return text.ToLower();
	}

	private CharacterAnimationDefinition GetAnimationDefinition(string _state)
	{
		foreach (CharacterAnimationDefinition characterAnimationDefinition in this.Animations)
		{
			if (characterAnimationDefinition.State == _state)
			{
				return characterAnimationDefinition;
			}
		}
		return null;
	}

	public bool SetAnimationState(string _state)
	{
		if (this.Animations == null)
		{
			return false;
		}
		// The first state in list order that contains the text wins, so "walk" also hits
		// "walkfast" if that is listed first, and an empty request takes the first entry.
		_state = _state.ToLower();
		bool flag = false;
		foreach (CharacterAnimationDefinition characterAnimationDefinition in this.Animations)
		{
			if (characterAnimationDefinition.State.Contains(_state) && !flag)
			{
				this.ActivateAnimatedSprite(characterAnimationDefinition, true);
				flag = true;
			}
			else
			{
				this.ActivateAnimatedSprite(characterAnimationDefinition, false);
			}
		}
		// With no match every sprite is hidden. A non-idle request falls back to idle once; this
		// cannot recurse further because "idle" contains itself. False is returned even if idle
		// was found.
		if (!flag)
		{
			if (!_state.Contains("idle"))
			{
				this.SetAnimationState("idle");
			}
			return false;
		}
		return true;
	}

	private tk2dAnimatedSprite ActivateAnimatedSprite(CharacterAnimationDefinition _aniDef, bool _active)
	{
		if (_aniDef != null && _aniDef.AnimatedSprite != null && _aniDef.AnimatedSprite.Count > 0)
		{
			if (_active)
			{
				// Index 0 is used when no CGameManager exists; otherwise one variant is chosen at
				// random, e.g. Next(3) gives 0, 1 or 2.
				int num = 0;
				if (CGameManager.Instance != null)
				{
					num = CGameManager.Rand.Next(_aniDef.AnimatedSprite.Count);
				}
				for (int i = 0; i < _aniDef.AnimatedSprite.Count; i++)
				{
					if (_aniDef.AnimatedSprite[i] != null)
					{
						// A null entry at the chosen index leaves no sprite active and the earlier
						// current sprite still recorded.
						if (i == num)
						{
							_aniDef.AnimatedSprite[i].gameObject.SetActive(true);
							this.m_currentAnimationDefinition = _aniDef;
							this.m_currentAnimation = _aniDef.AnimatedSprite[i];
						}
						else
						{
							_aniDef.AnimatedSprite[i].gameObject.SetActive(false);
						}
					}
				}
			}
			else
			{
				foreach (tk2dAnimatedSprite tk2dAnimatedSprite in _aniDef.AnimatedSprite)
				{
					if (tk2dAnimatedSprite != null)
					{
						tk2dAnimatedSprite.gameObject.active = false;
					}
				}
			}
		}
		// Returns the current sprite, which may come from an earlier call.
		return this.m_currentAnimation;
	}

	public bool CurrentIsPlaying()
	{
		return this.m_currentAnimation != null && this.m_currentAnimation.Playing;
	}

	public void PlayAnimation()
	{
		if (this.m_currentAnimation != null)
		{
			this.m_currentAnimation.Play();
		}
	}

	public bool PlayAnimation(string _state)
	{
		if (this.SetAnimationState(_state))
		{
			this.PlayAnimation();
			return true;
		}
		return false;
	}

	public void StopAnimation()
	{
		if (this.m_currentAnimation != null)
		{
			this.m_currentAnimation.Stop();
		}
	}

	private bool ContainsAnimationState(List<CharacterAnimationDefinition> _List, string _aniState)
	{
		if (this.Animations == null)
		{
			return false;
		}
		bool result = false;
		foreach (CharacterAnimationDefinition characterAnimationDefinition in this.Animations)
		{
			if (characterAnimationDefinition.State == _aniState)
			{
				result = true;
				break;
			}
		}
		return result;
	}

	private bool ContainsAnimatedSprite(List<CharacterAnimationDefinition> _List, string _aniState, tk2dAnimatedSprite _ani)
	{
		if (this.Animations == null)
		{
			return false;
		}
		bool result = false;
		foreach (CharacterAnimationDefinition characterAnimationDefinition in this.Animations)
		{
			if (characterAnimationDefinition.State == _aniState && characterAnimationDefinition.AnimatedSprite.Contains(_ani))
			{
				result = true;
				break;
			}
		}
		return result;
	}

	public void Flip()
	{
		if (this.Animations == null)
		{
			return;
		}
		if (!this.m_bFlipped)
		{
			foreach (CharacterAnimationDefinition characterAnimationDefinition in this.Animations)
			{
				foreach (tk2dAnimatedSprite tk2dAnimatedSprite in characterAnimationDefinition.AnimatedSprite)
				{
					if (tk2dAnimatedSprite != null)
					{
						CUnityUtils.FlipHorizontalSpriteObject(tk2dAnimatedSprite.transform);
					}
				}
			}
			this.m_bFlipped = true;
		}
	}

	public void ResetFlip()
	{
		if (this.Animations == null)
		{
			return;
		}
		if (this.m_bFlipped)
		{
			foreach (CharacterAnimationDefinition characterAnimationDefinition in this.Animations)
			{
				foreach (tk2dAnimatedSprite tk2dAnimatedSprite in characterAnimationDefinition.AnimatedSprite)
				{
					if (tk2dAnimatedSprite != null)
					{
						// ResetFlip applies the same helper to every sprite a second time.
						CUnityUtils.FlipHorizontalSpriteObject(tk2dAnimatedSprite.transform);
					}
				}
			}
			this.m_bFlipped = false;
		}
	}

	private bool IsAnimationState(string _baseState, string _checkState)
	{
		return _baseState == _checkState || _baseState.Contains(_checkState);
	}

	public List<CharacterAnimationDefinition> Animations;

	private CharacterAnimationDefinition m_currentAnimationDefinition;

	private tk2dAnimatedSprite m_currentAnimation;

	private bool m_bFlipped;
}
