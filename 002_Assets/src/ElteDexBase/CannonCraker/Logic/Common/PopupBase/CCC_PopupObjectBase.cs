/*
 * Drives a popup's show and hide as a small state machine whose fade value runs between 0 and 1.
 * Activate and Deactivate only set the state, so the owner must call Update every frame to advance
 * it. Update also enables or disables the popup root, fires the virtual hooks for subclasses and
 * passes the current fade value to OnUpdateAnim. Switching to a different target object while
 * shown runs a full fade out followed by a fade in.
 */
using UnityEngine;

public class CCCPopupObjectBase
{
    public enum EState
    {
        FADE_IN_START,
        FADE_IN,
        FADED_IN,
        FADE_OUT,
        FADED_OUT,
        REOPEN,
        EOL,
    }

    protected object m_TargetObject;
    protected CGuiElement m_PopupRoot;
    public CCCPopupObjectBase.EState m_eState = CCCPopupObjectBase.EState.FADED_OUT;
    public float m_fFadeValue = 0.0f;
    public bool m_PlayFadeInSound = true;

    protected CCCPopupObjectBase(CGuiElement _PopupRoot)
	{
        m_PopupRoot = _PopupRoot;   
	}

	public CGuiElement PopupRoot
    {
        get { return m_PopupRoot; }
    }

    public virtual void SetTargetObject(object _Object)
    {
        m_TargetObject  = _Object;   
    }

    public void Update(float _fTimeElapsed)
    {
        // The fade moves 5 per unit of elapsed time. With a step of 0.016, each update adds 0.08,
        // so a fade from 0 to 1 takes 13 updates.
        float fFadeSpeed = _fTimeElapsed * 5.0f;
        switch (m_eState)
        {
            case CCCPopupObjectBase.EState.FADE_IN_START:
				{
					OnFadeInStart();
					m_PopupRoot.Enabled			= true;
					m_PopupRoot.RenderActive	= true;
					m_eState					= CCCPopupObjectBase.EState.FADE_IN;
				}  
				break;

            case CCCPopupObjectBase.EState.FADE_IN:
                {
                    m_fFadeValue += fFadeSpeed;
                    if (m_fFadeValue >= 1.0f)
                    {
                        m_fFadeValue = 1.0f;
                        m_eState = CCCPopupObjectBase.EState.FADED_IN;

						OnFadeInEnd();
                    }
                }
                break;

            case CCCPopupObjectBase.EState.FADED_IN:
                {
					// deactivate on back key
					if( CInputManager.IsBackKeyReleased() && !(this is CCCTutorialPopupObject))
					{
						// only if back key touch was not consumed before and is not used for something else
						if (CInputManager.IsBackKeyReleased() && CCCTutorialManager.ActionAllowed("ClosePopup"))
						{
							// deactivate popup
							Deactivate();
							SetTargetObject(null);
						}
					}
                }
                break;

            case CCCPopupObjectBase.EState.FADE_OUT:
            case CCCPopupObjectBase.EState.REOPEN:
                {
                    m_fFadeValue -= fFadeSpeed;                
                    if (m_fFadeValue <= 0.0f)
                    {
                        m_fFadeValue	= 0.0f;
						m_PopupRoot.Enabled			= false;
						m_PopupRoot.RenderActive	= false;

						OnFadeOutDone();
						// REOPEN goes to FADE_IN_START once fully faded out, so the next Update
						// enables the root again for the new target.
						if( m_eState == CCCPopupObjectBase.EState.REOPEN )
						{
							m_eState = CCCPopupObjectBase.EState.FADE_IN_START;
						}
						else
						{
							m_eState = CCCPopupObjectBase.EState.FADED_OUT;
						}
                    }
                }
                break;

            case CCCPopupObjectBase.EState.FADED_OUT:
                {
                    // do nothing here
                }
                break;
        }

        OnUpdateAnim(m_fFadeValue);
    }
    public void Activate(object _Object)
    {	
		// A different target forces REOPEN even when the popup is hidden. From FADED_OUT the fade
		// value is already 0, so the next Update finishes the fade out at once and starts the fade
		// in.
		if( m_TargetObject != _Object )
		{
			m_eState = CCCPopupObjectBase.EState.REOPEN;
			OnFadeOutStart();
		}

		SetTargetObject( _Object );
		// The same target while shown leaves the popup faded in. During FADE_OUT or FADE_IN it
		// restarts the fade in from the current fade value.
		if( m_eState != CCCPopupObjectBase.EState.FADED_IN 
		   && m_eState != CCCPopupObjectBase.EState.REOPEN )
		{
       		m_eState = CCCPopupObjectBase.EState.FADE_IN_START;
		}
    }
    public void Deactivate()
    {
        if ( m_eState != CCCPopupObjectBase.EState.FADED_OUT)
		{
			m_eState = CCCPopupObjectBase.EState.FADE_OUT;
			OnFadeOutStart();
		}
    }
    protected virtual void OnUpdateAnim(float _fFadeValue)
    {
    }
    protected virtual void OnFadeInStart()
    {
		if( m_PlayFadeInSound && CAudioManager.Instance != null )
		{
			CAudioManager.Instance.Play( CCCGlobals.SoundGuiInfo, PlayType.GUI );
		}
    }

    protected virtual void OnFadeOutStart()
    {
    }
    protected virtual void OnFadeOutDone()
	{
	}
	public bool IsActive()
	{
		// Every state except FADED_OUT counts as active, including fading out.
		return m_eState != CCCPopupObjectBase.EState.FADED_OUT;
	}
	public virtual void CleanUp()
	{
	}

	protected virtual void OnFadeInEnd()
	{
	}
}
