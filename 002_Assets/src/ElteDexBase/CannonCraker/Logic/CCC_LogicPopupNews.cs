/*
 * Hosts a web view popup that loads the news page for the local player and sizes the native view
 * to sit inside the popup's inner frame. OnStart opens a CWebViewData with the news URL and the
 * player's cookie data, and registers OnWebViewInit and OnWebViewClose as its callbacks. OnUpdate
 * pumps the shared CWebViewData instance every frame. Closing the web view removes this logic, and
 * Ok or Cancel are routed to the web view while one exists.
 */
using UnityEngine;

class CCCPopupNews : CEnableableMenu
{
	CWebViewData		m_WebViewData;
	CGuiImageSliced		m_Background;

    public CCCPopupNews()
    {
       m_ShowLoadingScreen = false;
       GuiScene            = "Scn_Webview";

    }

    public override void OnStart()
    {
		base.OnStart();

		m_Background = FindElement("SlicedImage_Frame_InnerFrame") as CGuiImageSliced;

		m_WebViewData = new CWebViewData(this, CCCNewsManager.Instance.GetNewsUrl(), CCCNewsManager.Instance.GetNewsCookieData(CGameManager.Instance.LocalPlayer.Id));
		m_WebViewData.Open(OnWebViewInit, OnWebViewClose);
    }

    public override void OnUpdate()
    {
		UpdateEnabled = true;
        base.OnUpdate();

		if (CWebViewData.Instance != null)
		{
			CWebViewData.Instance.Update();
		}
    }

    public override void PostUpdate()
    {
		UpdateEnabled = true;
        base.PostUpdate();
    }

    private void OnWebViewInit()
    {
		CDralaviaDebug.Log("OnWebViewInit()");

		// determine scaling of screenspace
		Vector2 rawScreenSize;
		rawScreenSize.x = Screen.width;
		rawScreenSize.y = Screen.height;
		
		// matching start and end point of inner background
		Vector2 backgroundSize = m_Background.Size;
        backgroundSize.x -= 20.0f;
        backgroundSize.y -= 20.0f;
		Vector2 virtScreenSize = (Vector2)CGuiManager.Instance.GetVirtualResolutionHalf();
		virtScreenSize *= 2.0f;

		// calc margin
		Vector2 margin = (virtScreenSize - backgroundSize) * 0.5f;
		
		// calculation of pixel correction
		Vector2 correction = new Vector2(rawScreenSize.x / virtScreenSize.x, rawScreenSize.y / virtScreenSize.y);
		
		CDralaviaDebug.Log("Raw ScreenSize: " + rawScreenSize + " VirtSize: " + virtScreenSize + " BackgroundSize: " + backgroundSize + " RawMargin: " + margin + " Correction: " + correction);

		// Example: an 800x500 frame shrinks to 780x480. With a 1024x768 virtual screen the raw
		// margin is 122x144, and on a 2048x1536 screen a correction of 2 gives 244x288 pixels.
		margin.x *= correction.x;
		margin.y *= correction.y;		
		CDralaviaDebug.Log("CorrectedMargin: " + margin);

		CDralaviaWebView.Init(m_WebViewData.OnNativeButton, string.Empty, true, false);
		CDralaviaWebView.SetMargin((int)margin.x, (int)margin.y, (int)margin.x, (int)margin.y);
    }

    private void OnWebViewClose()
    {
		CDralaviaDebug.Log("OnWebViewClose");

		CLogicManager.Instance.RemoveLogic( this );
    }

    public override void OnEnd()
    {
        base.OnEnd();
    }

    public override void OnGuiButtonReleased(CGuiButton _Button, string _EventIdentifier)
    {
		base.OnGuiButtonReleased(_Button, _EventIdentifier);

        // With a web view open the back action goes to it, so it can close itself through
        // OnWebViewClose. Without one the popup is removed directly.
        if (_EventIdentifier == "BtnCancel" || _EventIdentifier == "BtnOk")
        {
			if (CWebViewData.Instance != null)
			{
				// pass to inner webview
				CDralaviaWebView.OnBackButton(true);
			}
			else
			{
				CLogicManager.Instance.RemoveLogic(this);
			}
        }
    }
}
