using UnityEngine;

/// <summary>
/// Sits on a level's "!SceneControl" object and names the level's parts: its layers, bounds, fortress places and effects.
/// </summary>
public class CSceneControl : MonoBehaviour
{
	public SceneLayerDefinition[] SceneLayers;
	public Animation[] IntroAnimations;
	public GameObject LeftBottom;
	public GameObject RightTop;
	public GameObject PlayerFortressPositions;
	public GameObject EnemyFortressPositions;
	public GameObject CustomSceneLayersObject;
	public GameObject FortressLeft;
	public GameObject FortressRight;
	public GameObject InteractiveObjects;
	public GameObject StartEffect;

	private Vector3[] m_SceneLayerOriginalPositions;

	/// <summary>
	/// The layers' positions as the level placed them, before any parallax moved them.
	/// </summary>
	public Vector3[] SceneLayerOriginalPositions
	{
		get
		{
			if (m_SceneLayerOriginalPositions == null)
			{
				StoreOriginalPositions();
			}
			return m_SceneLayerOriginalPositions;
		}
	}

	protected void Awake()
	{
		StoreOriginalPositions();
	}

	public void PlayStartEffect()
	{
		if (StartEffect == null)
		{
			return;
		}
		StartEffect.SetActive(true);
		foreach (ParticleSystem particles in StartEffect.GetComponentsInChildren<ParticleSystem>())
		{
			particles.Play();
		}
		foreach (Animation animation in StartEffect.GetComponentsInChildren<Animation>())
		{
			animation.Play();
		}
	}

	private void StoreOriginalPositions()
	{
		int count = SceneLayers != null ? SceneLayers.Length : 0;
		m_SceneLayerOriginalPositions = new Vector3[count];
		for (int i = 0; i < count; i++)
		{
			if (SceneLayers[i] != null && SceneLayers[i].LayerObject != null)
			{
				m_SceneLayerOriginalPositions[i] = SceneLayers[i].LayerObject.transform.position;
			}
		}
	}
}
