/*
 * Shows the not enough currency message box and acts on its answer according to the request
 * identifier. ShowInfo and ShowInfoRC build a CCCPopupCurrencyParams and open the popup
 * exclusively. OK and Cancel set a CCCPopupRequesterResult and remove the popup, then open payment
 * or settle a pending buy through CGameManager.
 */
using UnityEngine;

public class CCCPopupNotEnoughCurrency : CCCPopupCurrencyRequest
{
	public CCCPopupNotEnoughCurrency()
	{
		GuiScene = "Scn_MessageBox";
		m_ShowLoadingScreen = false;
		m_sSoundName = CCCGlobals.SoundGuiNoAction;
	}
	
	public override void OnStart()
	{
		base.OnStart();
		FindElement( "GUIElement_ItemContainer" ).RenderActive = true;
	}

	public override void OnGuiButtonReleased(CGuiButton _Button, string _EventIdentifier)
	{
		if ( _EventIdentifier == "BtnOk")
		{
			Result = new CCCPopupRequesterResult( CCCPopupRequesterResult.EResult.OK, (CCCPopupRequesterParams)m_Params );
			CLogicManager.Instance.RemoveLogic( this );

			// NotEnoughRC opens payment after the popup is removed. VCToRC tries the conversion
			// for the stored VC amount and then cancels or completes the pending buy action.
			if ( m_Params.m_Identifier == "NotEnoughRC" )
			{
				CDralaviaDebug.Log( "CCCPopupNotEnoughCurrency:BUYBUYBUY -> open payment" );
				CLogicManager.Instance.AddLogicExclusive<CCCPopupPayment>();
			}
			else if ( m_Params.m_Identifier == "VCToRC" )
			{
				if( !TryConvertRcInVc_General( m_Params.m_iVC ) )
				{
					// buying failed, undo cost subtract
					CGameManager.CancelBuyAction();
				}
				else
				{
					// buying succeeded, reset cost invalidate
					CGameManager.DoBuyAction();
				}

			}
		}
		else if ( _EventIdentifier == "BtnCancel" )
		{
			Result = new CCCPopupRequesterResult( CCCPopupRequesterResult.EResult.CANCEL, (CCCPopupRequesterParams)m_Params );	
			CLogicManager.Instance.RemoveLogic( this );
			
			// Cancelling a VCToRC request undoes the pending buy. Other identifiers only close the
			// popup.
			if( m_Params.m_Identifier == "VCToRC" )
			{
				// undo cost subtract
				CGameManager.CancelBuyAction();
			}

		}
	}
	
	public override void OnChildLogicRemoved(CLogicResult _Result)
	{
		base.OnChildLogicRemoved(_Result);
	}


	public static void ShowInfoRC( string identifier, string headline, string message, bool _bShowCancel, int _premiumCoins, int _ingameCoins)
	{
		// Passes both amounts but keeps both currency displays hidden.
		ShowInfo(identifier, headline, message, _bShowCancel, _premiumCoins, false, _ingameCoins, false);
	}	
	
	public static void ShowInfo( string identifier, string headline, string message, bool _bShowCancel, int _premiumCoins, bool _showPremiumCoins, int _ingameCoins, bool _showIngameCoins)
	{
		CCCPopupCurrencyParams request = new CCCPopupCurrencyParams();
		
		request.m_PopupHeadline	= headline;
		request.m_PopupMessage	= message;
		request.m_Identifier	= identifier;
		request.m_bShowCancel	= _bShowCancel;
		request.m_iRC			= _premiumCoins;
		request.m_bShowRC		= _showPremiumCoins;
		request.m_iVC			= _ingameCoins;
		request.m_bShowVC		= _showIngameCoins;

		CLogicManager.Instance.AddLogicExclusive<CCCPopupNotEnoughCurrency>( request );	

		//Beim Fade passiert ein float rundungsfehler dadurch wird irgendwann wieder auf 1 hochgezählt
		if( CCCMatchManager.Instance != null && CGameManager.MatchModus != MatchType.SyncOnlineMultiplayer && Time.timeScale != 0f)
		{
			CDralaviaDebug.Log ("Set Timescale to 0");
			// Time is frozen only when a match manager is present, outside synchronized online
			// multiplayer, and only if it is not already stopped.
			Time.timeScale = 0f;
		}
		
	}
	
	// shows popup for mobile and brings player to shop screen
	public static bool TryConvertRcInVc_General(int _vc)
	{
		// When the conversion fails, payment opens directly outside synchronized online matches.
		// Inside them an info popup says the shop is unavailable. Either way the result is false.
		if ( ! CGameManager.Instance.TryConvertRealCurrencyToVirtualCurrency(_vc) )
		{
			if( CGameManager.MatchModus != MatchType.SyncOnlineMultiplayer )
			{
				// open payment popup directly
				CLogicManager.Instance.AddLogicExclusive<CCCPopupPayment>();
			}
			else
			{
				CDralaviaDebug.Log("Payment not available");
				
				// can't open payment in online matches, show info
				CCCPopupRequester.ShowInfo("ShopNotAvailable", CDralaviaLocaManager.GetInstance().Get(1000947), CDralaviaLocaManager.GetInstance().Get(1000946));
			}
			
			
			return false;
		}
		
		return true;
	}
}
