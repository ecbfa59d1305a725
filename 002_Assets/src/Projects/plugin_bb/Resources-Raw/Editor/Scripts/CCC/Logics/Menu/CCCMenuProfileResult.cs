/*
 * Carries the outcome of the profile login popup to its parent logic as four independent flags:
 * login success, required update, wrong platform and terminated service. All of them start false,
 * so a popup closed through cancel reports false for each.
 */
using UnityEngine;

public class CCCMenuProfileResult : CLogicResult
{

    // values
    private bool      m_bLoginSuccess = false;
    private bool      m_bNeedsUpdate = false;
    private bool      m_bWrongPlatform = false;
    private bool      m_bServiceTerminated = false;

	public	CCCMenuProfileResult()
	{
	
	}

    public bool ServiceTerminated
    {
        get
        {
            return m_bServiceTerminated;
        }
        set
        {
            m_bServiceTerminated = value;
        }
    }
    
    public bool LoginSuccess
    {
        get
        {
            return m_bLoginSuccess;
        }
        set
        {
            m_bLoginSuccess = value;
        }
    }
    
    public bool NeedsUpdate
    {
        get
        {
            return m_bNeedsUpdate;
        }
        set
        {
            m_bNeedsUpdate = value;
        }
    }

    public bool WrongPlatform
    {
        get
        {
            return m_bWrongPlatform;
        }
        set
        {
            m_bWrongPlatform = value;
        }
    }
}
