using UnityEngine;

/// <summary>
/// Hands cameras and the rendering switch on to the scene's camera combiner, if there is one.
/// </summary>
public static class CameraCombinerHandler
{
	private static ICameraCombiner m_Combiner;

	private static ICameraCombiner Combiner
	{
		get
		{
			if ((m_Combiner as MonoBehaviour) == null)
			{
				m_Combiner = null;
				foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>())
				{
					if (behaviour is ICameraCombiner)
					{
						m_Combiner = (ICameraCombiner)behaviour;
						break;
					}
				}
			}
			return m_Combiner;
		}
	}

	public static void RegisterCamera(Camera _Camera)
	{
		if (_Camera != null && Combiner != null)
		{
			Combiner.RegisterCamera(_Camera);
		}
	}

	public static void EnableRendering(bool _bEnableRendering)
	{
		if (Combiner != null)
		{
			Combiner.EnableRendering(_bEnableRendering);
		}
	}
}
