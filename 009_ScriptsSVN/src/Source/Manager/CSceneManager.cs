/*
 * Singleton that finds the level's CSceneControl. It looks up the "!SceneControl" object by name,
 * or any CSceneControl when no object has that name, and keeps the result until that object is
 * destroyed.
 */
using UnityEngine;

/// <summary>
/// Knows the CSceneControl of the loaded level (on its GameObject "!SceneControl").
/// </summary>
public class CSceneManager : CDralaviaManagerBase
{
	private const string SCENE_CONTROL_NAME = "!SceneControl";

	private static CSceneManager m_Instance;

	private CSceneControl m_SceneControl;

	public static CSceneManager Instance
	{
		get { return m_Instance; }
	}

	public CSceneControl SceneControl
	{
		get
		{
			if (m_SceneControl == null)
			{
				GameObject sceneControlObject = GameObject.Find(SCENE_CONTROL_NAME);
				// If the named object has no CSceneControl, the result is null and the search runs
				// again on the next access.
				m_SceneControl = sceneControlObject != null ? sceneControlObject.GetComponent<CSceneControl>() : Object.FindObjectOfType<CSceneControl>();
			}
			return m_SceneControl;
		}
	}

	protected override void OnAddManager()
	{
		base.OnAddManager();
		m_Instance = this;
	}

	protected override void OnRemoveManager()
	{
		if (m_Instance == this)
		{
			m_Instance = null;
		}
		base.OnRemoveManager();
	}
}
