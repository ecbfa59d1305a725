using UnityEngine;

/// <summary>
/// Monobehaviour for updating [[class:CDralaviaMasterManager]].
/// </summary>
[System.Reflection.Obfuscation(ApplyToMembers=true, Exclude=true)]
public class CDralaviaMasterManagerUpdater : MonoBehaviour
{
	/// <summary>
	/// Called once before [[method:Update]].
	/// </summary>
	private void Awake()
	{
		// Keeps this object alive across scene loads, so the manager is still driven every frame
		// after a scene change.
		DontDestroyOnLoad(this);
	}

	/// <summary>
	/// Called once each frame.
	/// </summary>
	private void Update()
	{
		// Forwards every frame to the manager singleton; this object is the only Unity hook shown
		// that drives it.
		CDralaviaMasterManager.Instance.OnUpdate();
	}

	/// <summary>
	/// Called after all updates of the frame were done.
	/// </summary>
	private void LateUpdate()
	{
		CDralaviaMasterManager.Instance.OnLateUpdate();
	}
	
	/// <summary>
	/// Called when enabled.
	/// </summary>
	private void OnEnable()
	{ }
	
	/// <summary>
	/// Called when disabled.
	/// </summary>
	private void OnDisable()
	{ }

	/// <summary>
	/// Called when application quits.
	/// </summary>
	private void OnApplicationQuit()
	{
		CDralaviaMasterManager.Instance.OnApplicationQuit();
	}

	/// <summary>
	/// Called when apple emits the Low Memory warning
	/// </summary>
	public void LowMemoryWarning(string _AppleSuxxBigTime)
	{
		// The asset unload runs asynchronously and is not awaited, so the GC.Collect that follows
		// does not wait for it to finish.
		CDralaviaDebug.LogWarning("LowMemoryWarning received!");
		//In order to free up the textures that aren't being used by anything, call Resources.UnloadUnusedAssets.
		AsyncOperation _AsyncOp = Resources.UnloadUnusedAssets();
		System.GC.Collect();
		CDralaviaDebug.LogWarning("Called Resources.UnloadUnusedAssets()");
	}
	
	/// <summary>
	/// Called when the application gains or loses focus.
	/// </summary>
	/// <param name="pauseStatus"></param>
	public void OnApplicationFocus(bool pauseStatus)
	{
		// Unity passes true when focus is gained and false when it is lost, whatever the parameter
		// is named.
		CDralaviaMasterManager.Instance.OnApplicationFocus(pauseStatus);
	}
	
	/// <summary>
	/// Called when the application has been paused by the os.
	/// </summary>
	/// <param name="pauseStatus"></param>
	public void OnApplicationPause(bool pauseStatus)
	{
		CDralaviaMasterManager.Instance.OnApplicationPause(pauseStatus);
	}
}
