/// <summary>
/// Runs a timeout cycle that a subclass can hook into. The constructor puts the start stamp one
/// unit past the timeout, so the entry already counts as expired at time 0. Update calls
/// OnUpdateOutsideTimeout once expired and restarts the timer and returns true only if the hook
/// agrees. Otherwise it calls OnUpdateInsideTimeout and returns false. SetOutsideTimeout forces
/// expiry.
/// </summary>
public class CCCCachedEntryBase
{
    float m_fStartTime;
    float m_fTimeOut = 60;
    protected CCCCachedEntryBase(float _fTimeOut)
    {
        m_fTimeOut = _fTimeOut;
        m_fStartTime = -(m_fTimeOut + 1);
    }
    public bool IsOutsideTimeout(float _CurrentTime)
    {
        return _CurrentTime >= m_fStartTime + m_fTimeOut;
    }
    public void ResetTimeStamp(float _CurrentTime)
    {
        m_fStartTime = _CurrentTime;
    }
    public void SetOutsideTimeout(float _CurrentTime)
    {
        m_fStartTime = _CurrentTime - (m_fTimeOut + 1);
    }
    public bool Update(float _CurrentTime)
    {
        if (IsOutsideTimeout(_CurrentTime))
        {
            if (OnUpdateOutsideTimeout())
            {
                ResetTimeStamp(_CurrentTime);
                return true;
            }
        }
        else
        {        
            OnUpdateInsideTimeout();
        }

        return false;
    }
    public virtual bool OnUpdateOutsideTimeout()
    {
        return true;
    }
    public virtual void OnUpdateInsideTimeout()
    {
    }
}
