/// <summary>
/// Menu logic whose normal update can be switched off through UpdateEnabled, leaving only the
/// shared web view data updating. While running it listens for focus changes, and regaining focus
/// or ending the menu re-enables connection timeouts for a stored link-type web view.
/// </summary>
internal class CEnableableMenu : CCCLogicGuiTutorial
{
	private CWebViewData m_WebViewData;

	private bool m_UpdateEnabled = true;

	public CWebViewData WebViewData
	{
		get
		{
			return this.m_WebViewData;
		}
		set
		{
			this.m_WebViewData = value;
		}
	}

	internal bool UpdateEnabled
	{
		get
		{
			return this.m_UpdateEnabled;
		}
		set
		{
			this.m_UpdateEnabled = value;
		}
	}

	public override void OnStart()
	{
		base.OnStart();
		CDralaviaMasterManager.Instance.OnLateApplicationFocusChanged += this.OnLateApplicationFocusChanged;
	}

	public override void OnUpdate()
	{
		if (this.m_UpdateEnabled)
		{
			base.OnUpdate();
		}
		else if (CWebViewData.Instance != null)
		{
			CWebViewData.Instance.Update();
		}
	}

	public override void PostUpdate()
	{
		if (this.m_UpdateEnabled)
		{
			base.PostUpdate();
		}
	}

	internal virtual void OnLateApplicationFocusChanged(bool _Focus)
	{
		if (_Focus)
		{
			this.ResetTimeouts();
		}
	}

	public override void OnEnd()
	{
		base.OnEnd();
		CDralaviaMasterManager.Instance.OnLateApplicationFocusChanged -= this.OnLateApplicationFocusChanged;
		this.ResetTimeouts();
	}

	private void ResetTimeouts()
	{
		if (this.m_WebViewData != null && this.m_WebViewData.IsLinkType())
		{
			if (CConnectionManager.Instance != null)
			{
				CConnectionManager.Instance.EnableTimeouts(true, this.m_WebViewData.GetUrl());
			}
			// Clearing the field means the timeout reset happens at most once per assigned web
			// view.
			this.m_WebViewData = null;
		}
	}
}
