/*
 * Runs a one-shot scene logic set up by CCCVideoLogicParams. OnLoad rejects an unconfigured
 * instance, and the first OnUpdate calls Init, which handles the configuration. Every path ends in
 * HandleVideoFinished, which fires the caller's callback and removes this logic from
 * CLogicManager.
 */
using System;
using UnityEngine;

public class CCCVideoLogic : CLogicGui
{
	private bool m_bInit = false;
    private CCCVideoLogicParams m_params = new CCCVideoLogicParams();

    public delegate void OnVideoFinished();

    public enum EConfig
    {
        NONE = -1,
        INTRO_VIDEO,
    }

    public CCCVideoLogic()
    {
		GuiScene = "Scn_VideoScene";
    }

    public override void OnParams(CLogicParams _Params)
    {
        base.OnParams(_Params);
        if (_Params != null)
        {
            m_params = _Params as CCCVideoLogicParams;
        }
    }

    public override void OnLoad()
    {
        base.OnLoad();

        // The default params carry NONE, so loading without configured params passed through
        // OnParams fails here.
        if (m_params.configuration == EConfig.NONE)
        {
            throw new Exception("CVideoLogic must be configured via LogicParams!");
        }
    }

    public override void OnStart()
    {
        base.OnStart();
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        if (!m_bInit)
        {
            Init();
        }
    }

    public override CLogicResult OnRemove()
    {
        return base.OnRemove();
    }

	void Init()
	{
		if(m_bInit)
			return;

        switch (m_params.configuration)
        {
            case EConfig.INTRO_VIDEO:
                {
                    PlayVideo(m_params.VideoName);
                }
                break;
            default:
                CDralaviaDebug.LogWarning("CVideoLogic: No video configured for " + m_params.configuration);
                HandleVideoFinished();
                break;
        }
		
		// Set after the switch so later OnUpdate calls skip Init.
		m_bInit = true;
	}
		
    private void PlayVideo(string aFilename)
    {
		CCCLoadingScreenManager.HideScreen(0);
		CDralaviaHelper.SetLoadingIndicatorPos(-0.5f,-0.5f);
		HandleVideoFinished();
    }

    private void HandleVideoFinished()
    {
        if (m_params != null && m_params.FinishCallback != null)
        {
            m_params.FinishCallback();
            // Cleared so the callback runs at most once even if this method is reached again.
            m_params.FinishCallback = null;
        }
		CLogicManager.Instance.RemoveLogic(this);
    }
} 
