/*
 * Shows a message-box popup with a buy button that carries a premium (RC) or ingame (VC) price.
 * Callers use ShowInfoCurrency, which picks the localized title and text by PopupCurrencyType, or
 * call ShowInfo directly. Both build a CCCPopupCurrencyParams and start this logic exclusively
 * through the logic manager. OnParams keeps those params, OnStart shows the matching currency icon
 * and writes the price into the buy button, and OnGuiButtonReleased reports OK or cancel through
 * Result and the optional callback.
 */
using System;
using UnityEngine;


//------------------------------------------------------------------------------
// CCCPopupCurrencyRequest
//------------------------------------------------------------------------------
public class CCCPopupCurrencyRequest : CCCPopupRequester
{
	public enum PopupCurrencyType
	{
		general,
		ammoNormalFill,
		repair,
		ammoEmptyFill
	}


	/// <summary>
	/// Set in OnParams; OnStart and the button handler read it, so the popup must be started with
	/// CCCPopupCurrencyParams.
	/// </summary>
	protected CCCPopupCurrencyParams	    m_Params;
	

	//--------------------------------------------------------------------------
	//
	//--------------------------------------------------------------------------
	public CCCPopupCurrencyRequest()
	{
		// Default scene, replaced in OnParams when the params name another scene.
		GuiScene = "Scn_MessageBox";

		AddCameraTargetDepth("GUI_MessageBox", 89); // needs to be before popup layer on ingame scenes
		m_ShowLoadingScreen = false;	
	}
	
	//--------------------------------------------------------------------------
	//
	//--------------------------------------------------------------------------
	public override void OnParams( CLogicParams _Params)
	{
		base.OnParams(_Params);
		if(_Params != null) 
		{
			m_Params = _Params as CCCPopupCurrencyParams;

            // A null scene name keeps the default message-box scene.
            if(null != m_Params.m_SceneName)
            {
                GuiScene = m_Params.m_SceneName;
            }
		}
	}

	//--------------------------------------------------------------------------
	//
	//--------------------------------------------------------------------------
	public override void OnStart()
	{
		base.OnStart();

		this.FindElement("GUIElement_ItemContainer").RenderActive = true;

		// The RC and VC blocks both run when both are shown and positive; VC writes the button
		// text last, so RC 50 with VC 200 shows both icons and the text "200".
		if(m_Params.m_bShowRC && 
           m_Params.m_iRC > 0)
		{
			CGuiImage img = this.FindElement("Image_Icon_Diamonds") as CGuiImage;
			if(img != null)
			{
				img.RenderActive = true;
				img.Enabled = true;
			}
			CGuiButton btn = BtnBuy;
			if(btn != null)
			{
				CGuiTextComponent _textcomp = btn.GetComponent<CGuiTextComponent>();
				if(null != _textcomp)
				{
					_textcomp.Text = m_Params.m_iRC.ToString();
				}
			}
		}
		if(m_Params.m_bShowVC && 
           m_Params.m_iVC > 0)
		{
			CGuiImage img = FindElement("Image_Icon_Coins") as CGuiImage;
			if(img != null)
			{
				img.RenderActive = true;
				img.Enabled = true;
			}
			CGuiButton btn = BtnBuy;
			if(btn != null)
			{
				CGuiTextComponent _textcomp = btn.GetComponent<CGuiTextComponent>();
				if(null != _textcomp)
				{
					_textcomp.Text = m_Params.m_iVC.ToString();
				}
			}
        }
        else if(!m_Params.m_bShowRC &&
                !m_Params.m_bShowVC)
        {
            // Runs only when neither currency flag is set; ShowInfo always sets both, so with its
            // params a zero price leaves the button text unchanged. Here the button shows
            // localized entry 75 and its text box is moved to x = 0.
            CGuiButton btn = BtnBuy;
            if(btn != null)
            {
                CGuiTextComponent _textcomp = btn.GetComponent<CGuiTextComponent>();
                if(null != _textcomp)
                {
                    _textcomp.Text = CDralaviaLocaManager.GetInstance().Get(75);
                }

                CGuiTextBox _textBox3 = btn.GetComponentInChildren<CGuiTextBox>();
                if(null != _textBox3)
                {
                    _textBox3.transform.localPosition = new Vector3(0,
                                                                    _textBox3.transform.localPosition.y,
                                                                    _textBox3.transform.localPosition.z);
                }
            }
        }

        ShowCloseButton(true);
		ShowCancelButton(false);
		ShowOkButtonLeft(false);
		ShowOkButton(false);
		ShowBuyButton(true);
	}

	//--------------------------------------------------------------------------
	//
	//--------------------------------------------------------------------------
	public override void OnGuiButtonReleased(CGuiButton _Button, string _EventIdentifier)
	{
		if(_EventIdentifier == "BtnOk")
		{
			// OK stores an OK result carrying the params, closes only when m_bCloseAutomatic is
			// set, then calls the callback with true.
			Result = new CCCPopupRequesterResult(CCCPopupRequesterResult.EResult.OK, m_Params);

			if(m_Params.m_bCloseAutomatic)
            {
				CLogicManager.Instance.RemoveLogic(this);
			}

			if(m_Params.m_Callback != null)
			{
				m_Params.m_Callback(true);
			}
		}
		else if(_EventIdentifier == "BtnCancel")
		{
			// Cancel always closes the popup and reports false to the callback.
			Result = new CCCPopupRequesterResult(CCCPopupRequesterResult.EResult.CANCEL, m_Params);
			CLogicManager.Instance.RemoveLogic(this);

			if(m_Params.m_Callback != null)
			{
				m_Params.m_Callback(false);
			}
		}
	}

	//--------------------------------------------------------------------------
	//
	//--------------------------------------------------------------------------
	public static void ShowInfoCurrency(string identifier,
										PopupCurrencyType _type,
                                        bool _bShowCancel,
										int _premiumCoins,
										int _ingameCoins)
	{
		ShowInfoCurrency(	identifier,
							_type,
                            _bShowCancel,
							_premiumCoins,
							_ingameCoins,
							null);
	}

	//--------------------------------------------------------------------------
	//
	//--------------------------------------------------------------------------
	public static void ShowInfoCurrency(string identifier,
										PopupCurrencyType _type,
                                        bool _bShowCancel,
										int _premiumCoins,
										int _ingameCoins,
										System.Action<bool> _callback)
	{
		string localizedTitle	= string.Empty;
		string localizedText	= string.Empty;
		// Every type closes automatically on OK except ammoNormalFill, which keeps the popup open
		// after OK.
		bool bAutoClosePopup	= true;

        if(_type == PopupCurrencyType.general)
        {
            localizedTitle		= CDralaviaLocaManager.GetInstance().Get(9003);
            localizedText		= CDralaviaLocaManager.GetInstance().Get(1001080);
        }
        else if(_type == PopupCurrencyType.repair)
        {
            localizedTitle		= CDralaviaLocaManager.GetInstance().Get(9002);
            localizedText		= CDralaviaLocaManager.GetInstance().Get(1001081);
        }
        else if(_type == PopupCurrencyType.ammoNormalFill)
		{
            localizedTitle		= CDralaviaLocaManager.GetInstance().Get(9000);
            // The ammo texts are filled with the configured energy refill units, truncated to an
            // int.
            localizedText		= CDralaviaLocaManager.GetInstance().Get(1001082, (int)CCCBaseConfiguration.Instance.EnergyRefillUnits);
			bAutoClosePopup		= false;
		} 
		else if(_type == PopupCurrencyType.ammoEmptyFill)
		{
			localizedTitle		= CDralaviaLocaManager.GetInstance().Get(8000);
			localizedText		= CDralaviaLocaManager.GetInstance().Get(8001, (int)CCCBaseConfiguration.Instance.EnergyRefillUnits);
        }

        ShowInfo(identifier,
                 localizedTitle,
                 localizedText,
                 _bShowCancel,
                 _premiumCoins,
                 _ingameCoins,
                 bAutoClosePopup,
                 _callback);
	}

	//--------------------------------------------------------------------------
	//
	//--------------------------------------------------------------------------
	public static void ShowInfo(string identifier, string headline, string message,
                                bool _bShowCancel,
                                int _premiumCoins,
                                int _ingameCoins)
	{
		// Defaults to closing automatically on OK and to no callback.
		ShowInfo(identifier, headline, message, _bShowCancel, _premiumCoins, _ingameCoins, true, null);
	}

	public static void ShowInfo(string identifier, 
								string headline, 
								string message,
                                bool _bShowCancel,
								int _premiumCoins,
								int _ingameCoins,
								bool _autoClose,
								System.Action<bool> _callback)
	{
		CCCPopupCurrencyParams param = new CCCPopupCurrencyParams();
        param.m_PopupHeadline = headline;
        param.m_PopupMessage = message;
        param.m_Identifier = identifier;
        param.m_bShowCancel = _bShowCancel;

        param.m_iRC = _premiumCoins;
		// Both show flags are always set here, so OnStart decides which icon and price appear only
		// from the amounts being above zero.
		param.m_bShowRC = true;

		param.m_iVC = _ingameCoins;
		param.m_bShowVC = true;

		param.m_bCloseAutomatic		= _autoClose;
		param.m_Callback			= _callback;

        // The params reach the new popup through its OnParams.
        CLogicManager.Instance.AddLogicExclusive<CCCPopupCurrencyRequest>(param);
    }
}
