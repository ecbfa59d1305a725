/// <summary>
/// Counts down a fixed time as it is updated; Check tells when it has run out.
/// </summary>
public class CTimer
{
	private float m_fDuration;
	private float m_fElapsed;

	public CTimer(float _Duration)
	{
		m_fDuration = _Duration;
	}

	public void Update(float _TimeElapsed)
	{
		m_fElapsed += _TimeElapsed;
	}

	public bool Check()
	{
		return m_fElapsed >= m_fDuration;
	}

	public bool CheckAndReset()
	{
		if (!Check())
		{
			return false;
		}
		Reset();
		return true;
	}

	public void Reset()
	{
		m_fElapsed = 0.0f;
	}
}
