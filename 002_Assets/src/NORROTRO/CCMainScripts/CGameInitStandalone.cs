/*
 * Editor-only startup for testing a match without the full client boot. Outside the editor it
 * destroys itself and stops. Inside the editor it starts a reduced set of managers, enables
 * scrolling and zoom, and maps two keys to camera effects.
 */
using System;
using System.Reflection;
using UnityEngine;

[AddComponentMenu("DRALAVIACore/GameINITStandalone"), ObfuscationAttribute(Exclude = true)]
public class CGameInitStandalone : MonoBehaviour
{
	protected virtual void Awake()
	{
		if (!CDralaviaAppInfo.IsInEditor())
		{
			UnityEngine.Object.Destroy(base.gameObject);
			CDralaviaDebug.LogWarning("GameInitStandalone Object deleted!", CDralaviaLogType.WINDOW);
			return;
		}
		if (CDralaviaMasterManager.Instance != null)
		{
			this.StartManagers();
			CInputManager.Instance.EnableScrolling = true;
			CInputManager.Instance.EnableZoom = true;
		}
	}

	protected virtual void Update()
	{
		// S starts a screen shake and D a tracking shot toward a fixed point, for trying out the
		// match camera.
		if (Input.GetKeyDown(KeyCode.S))
		{
			CCamera2DMatch.Instance.StartScreenShake(0.05f, 4, 2f);
		}
		if (Input.GetKeyDown(KeyCode.D))
		{
			CCamera2DMatch.Instance.StartTrackingShot(new Vector2(-61f, -202f), 5f, 0.3f, 0.5f);
		}
	}

	protected void StartManagers()
	{
		CDralaviaMasterManager.Instance.AddManager<CSceneManager>("SceneManager");
		CDralaviaMasterManager.Instance.AddManager<CInputManager>("InputManager");
		CDralaviaMasterManager.Instance.AddManager<CScreenManager>("ScreenManager");
		CDralaviaMasterManager.Instance.AddManager<CCCFortressManager>("FortressManager");
		// The memory DB is initialized from the resources Xml folder before the match manager base
		// is added.
		CCCMemoryDB.Init(CSingleton<CDralaviaFileLoader>.GetInstance().GetAbsoluteResourcesPath() + "Xml/");
		CDralaviaMasterManager.Instance.AddManager<CCCMatchManagerBase>("MatchManagerBase");
	}
}
