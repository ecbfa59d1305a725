/// <summary>
/// Shows a diamonds message box with the player's free and paid amounts fetched from the server.
/// OnStart clears both text boxes and, when connected and logged in, registers PluginMessageHandler
/// and sends a balance request. The handler fills the amounts from a successful reply, OnEnd
/// unregisters it, and Ok or Cancel close the popup.
/// </summary>
public class CCCPopupBridafenVcm : CCCLogicGuiTutorial
{
	CGuiScreen m_guiScreen;
	CGuiTextBox m_freeTB;
	CGuiTextBox m_paidTB;

	public CCCPopupBridafenVcm()
	{
		m_ShowLoadingScreen = false;
		GuiScene = "Scn_MessageBox_Diamonds";
	}

	public override void OnParams( CLogicParams _Params )
	{
		base.OnParams( _Params );
	}

	public override void OnStart()
	{
		base.OnStart();


		// Find GUI Screen
		foreach ( CGuiScreen screen in GuiScreens )
		{
			// There is no break, so the last screen whose scene name matches is kept.
			if ( screen.SceneName.Equals( GuiScene ) )
			{
				m_guiScreen = screen;
			}
		}

		// Find textboxes
		m_freeTB = CUnityUtils.FindScript<CGuiTextBox>( m_guiScreen.gameObject, "GuiTextBox_Free_Amount" );
		m_paidTB = CUnityUtils.FindScript< CGuiTextBox>( m_guiScreen.gameObject, "GuiTextBox_Paid_Amount" );

		// clear text if possible
		m_freeTB.Text = string.Empty;
		m_paidTB.Text = string.Empty;


		// Request current amount of vcm
		if( CConnectionManager.Instance != null && CConnectionManager.Instance.IsConnected() && CCCLoginManager.Instance.GetState() == CCELoginState.LOGGED_IN )
		{
			// The handler is added before the request is sent. Without a connection or login, both
			// boxes stay empty.
			CConnectionManager.Instance.AddPluginMessageHandler( PluginMessageHandler );

			CCCBridafenVcmBalanceRequest req = new CCCBridafenVcmBalanceRequest();
			req.Send();
		}
	}


	void PluginMessageHandler( CPluginMessage msg )
	{
		if( msg.m_PluginId == (int)CCCPluginIds.CLIENT && msg.m_Type == (int)CCCMessageId.PM_S_BridafenVcmBalanceReply )
		{
			// we received a reply
			CCCBridafenVcmBalanceReply reply = msg as CCCBridafenVcmBalanceReply;

			// A reply with any other code leaves both boxes empty.
			if( reply.m_Code == CCCBridafenVcmBalanceReply.Code.OK )
			{
				m_freeTB.Text = string.Empty + reply.m_FreeAmount;
				m_paidTB.Text = string.Empty + reply.m_PaidAmount;
			}
		}
	}


	public override void OnUpdate()
	{
		base.OnUpdate();
	}

	public override void OnEnd()
	{
		if( CConnectionManager.Instance != null )
		{
			CConnectionManager.Instance.RemovePluginMessageHandler( PluginMessageHandler );
		}

		base.OnEnd();
	}

	public override void OnGuiButtonReleased( CGuiButton _Button, string _EventIdentifier )
	{
		// if ok or cancel -> close popup
		if( _EventIdentifier.Equals( "BtnCancel" ) || _EventIdentifier.Equals("BtnOk") )
		{
			CLogicManager.Instance.RemoveLogic( typeof( CCCPopupBridafenVcm ) );
		}
	}
}
