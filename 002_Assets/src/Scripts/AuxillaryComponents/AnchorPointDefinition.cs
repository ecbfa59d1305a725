/*
 * Serializable record that pairs an anchor point GameObject with a free-text note.
 */
using System;
using UnityEngine;

[Serializable]
public class AnchorPointDefinition
{
	public GameObject Anchorpoint;

	public string Comment;
}
