using System;
using UnityEngine;

/// <summary>
/// A background layer of a level and how it moves with the camera (parallax).
/// </summary>
[Serializable]
public class SceneLayerDefinition
{
	public GameObject LayerObject;
	public float ParallaxRelation;
}
