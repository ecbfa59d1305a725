using UnityEngine;

/// <summary>
/// A game camera: a MonoBehaviour on the GameObject of a Unity camera. Instance is the fortress editor's camera.
/// </summary>
public class CCamera : MonoBehaviour
{
	private static CCamera m_Instance;

	private bool m_bSmoothOption = true;

	public static CCamera Instance
	{
		get
		{
			if (m_Instance == null)
			{
				Camera camera;
				InitCamera(out camera);
				m_Instance = camera.gameObject.AddComponent<CCamera>();
			}
			return m_Instance;
		}
	}

	public static Camera MainCamera
	{
		get { return m_Instance != null ? m_Instance.GetComponent<Camera>() : null; }
	}

	/// <summary>
	/// Whether the camera moves and zooms smoothly towards its targets rather than jumping.
	/// </summary>
	public bool SmoothOption
	{
		get { return m_bSmoothOption; }
		set { m_bSmoothOption = value; }
	}

	public float OrthoSize
	{
		get { return GetComponent<Camera>().orthographicSize; }
		set { GetComponent<Camera>().orthographicSize = value; }
	}

	/// <summary>
	/// World units per screen pixel.
	/// </summary>
	public float ZoomFactor
	{
		get { return 2.0f * OrthoSize / Screen.height; }
	}

	/// <summary>
	/// Makes a new orthographic main camera looking at the 2D scene.
	/// </summary>
	public static void InitCamera(out Camera _Camera)
	{
		GameObject cameraObject = new GameObject("Main Camera");
		cameraObject.tag = "MainCamera";
		cameraObject.transform.position = new Vector3(0.0f, 0.0f, -1000.0f);
		_Camera = cameraObject.AddComponent<Camera>();
		_Camera.orthographic = true;
		_Camera.nearClipPlane = 0.3f;
		_Camera.farClipPlane = 2000.0f;
		// the game world is on the default layer; the GUI screens are on layers of their own
		_Camera.cullingMask = 1;
	}

	public void ActivateCamera()
	{
		gameObject.SetActive(true);
		GetComponent<Camera>().enabled = true;
	}
}
