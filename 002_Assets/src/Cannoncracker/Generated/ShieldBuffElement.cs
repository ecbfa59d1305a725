/*
 * Bundles a timer, a list of animations and a parent object. The constructor replaces a null
 * animation list with an empty one, so it never leaves Animation null.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShieldBuffElement
{
	public float Timer;
	public List<Animation> Animation;
	public GameObject ParentObject;
	
	public ShieldBuffElement(float _timer, List<Animation> _animations, GameObject _parent)
	{
		Timer = _timer;
		if (_animations == null)
		{
			Animation = new List<UnityEngine.Animation>();
		}
		else
		{
			Animation = _animations;
		}
		ParentObject = _parent;
	}
}
