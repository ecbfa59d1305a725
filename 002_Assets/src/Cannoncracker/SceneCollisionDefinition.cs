/*
 * Holds two GameObject references, for general and for destructible scene objects.
 */
using UnityEngine;

public class SceneCollisionDefinition
{
	public GameObject GeneralObjects;
	public GameObject DestructibleObjects;
}
