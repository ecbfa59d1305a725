using UnityEngine;

/// <summary>
/// Renders the registered cameras together into one picture.
/// </summary>
public interface ICameraCombiner
{
	void RegisterCamera(Camera camera);
	void DeregisterCamera(Camera camera);
	void EnableRendering(bool _bEnableRendering);
}
