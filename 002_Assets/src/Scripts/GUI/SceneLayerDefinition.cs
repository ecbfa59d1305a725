using System;
using UnityEngine;

[Serializable]
public class SceneLayerDefinition
{
	public GameObject LayerObject;
	public float ParallaxRelation;
}
