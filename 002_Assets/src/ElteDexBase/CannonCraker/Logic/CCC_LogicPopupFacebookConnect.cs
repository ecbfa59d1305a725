/// <summary>
/// Shows a message box asking the player to connect to Facebook and fills its two text boxes with
/// localized strings when they exist in the scene. Any button release then closes the popup.
/// </summary>
public class CCCPopupFacebookConnect : CCCLogicGuiTutorial
{
	public CCCPopupFacebookConnect()
	{
		GuiScene = "Scn_MessageBox_FacebookConnect";
	}

	public override void OnParams( CLogicParams _Params )
	{
		base.OnParams( _Params );
	}

	public override void OnStart()
	{
		base.OnStart();

		CGuiTextBox temp = FindElement( "GuiTextBox_Multiplayer" ) as CGuiTextBox;
		if( temp != null )
		{
			temp.Text = CDralaviaLocaManager.GetInstance().Get( 6217 );
		}
		
		temp = FindElement( "GuiTextBox_description" ) as CGuiTextBox;
		if( temp != null )
		{
			temp.Text = CDralaviaLocaManager.GetInstance().Get( 6218 );
		}
	}

	public override void OnUpdate()
	{
		base.OnUpdate();
	}
	
	public override void OnEnd()
	{
		base.OnEnd();
	}
	
	public override void OnGuiButtonReleased( CGuiButton _Button, string _EventIdentifier )
	{
		CDralaviaDebug.Log( "CCCPopupFacebookConnect: OnGuiButtonReleased " +  _EventIdentifier );
		
		if ( _EventIdentifier.Equals( "BtnOk" ) )
		{
			// start Facebook login
			if( CCCFacebookPrime31Manager.Instance != null )
			{
				CCCFacebookPrime31Manager.Instance.Login();
			}
		}

		// Every button closes the popup. Only BtnOk starts the login first, and only when the
		// manager instance exists.
		CLogicManager.Instance.RemoveLogic(this);
	}
}
