/// <summary>
/// Developer overlay: the frame rate (when enabled) and an info line, written to the debug log.
/// </summary>
public class CDevManager : CDralaviaManagerBase
{
	private const float FPS_INTERVAL = 5.0f;

	private string m_InfoText = string.Empty;
	private float m_fFpsTime;
	private int m_FpsFrames;

	public bool EnableFpsText;

	public static CDevManager Instance
	{
		get { return CDralaviaMasterManager.Instance.Get<CDevManager>(); }
	}

	public string InfoText
	{
		get { return m_InfoText; }
		set
		{
			m_InfoText = value;
			if (m_InfoText != string.Empty)
			{
				CDralaviaDebug.Log("Dev info: " + m_InfoText);
			}
		}
	}

	protected override void OnUpdateManager(float aTimeElapsed)
	{
		if (!EnableFpsText)
		{
			return;
		}
		m_fFpsTime += aTimeElapsed;
		m_FpsFrames++;
		if (m_fFpsTime >= FPS_INTERVAL)
		{
			CDralaviaDebug.Log("FPS: " + (m_FpsFrames / m_fFpsTime).ToString("F1"));
			m_fFpsTime = 0.0f;
			m_FpsFrames = 0;
		}
	}
}
