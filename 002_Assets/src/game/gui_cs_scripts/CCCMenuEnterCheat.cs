/*
 * Reuses the login scene as a cheat entry screen. OnStart clears the entry box, opens the
 * keyboard, sets the headline text and shows the first login panel. Each frame, OnUpdate copies
 * the keyboard text into the box. The back button removes the logic directly, and the continue
 * button closes the keyboard first.
 */
using UnityEngine;

[CCCLogicAttributes(SceneName = "Scn_Login", InitWaitTime = 0.0f, MinLoadingScreenTime = 0.6f, Scene = "GUI", Artist = "Casey Brown", Date = "08.08.2012")]
class CCCMenuEnterCheat : CCCLogicGuiTutorial
{
	/// <summary>
	/// Text saved when the name button is pressed; Escape restores it. It stays null until the name
	/// button is first pressed.
	/// </summary>
	string		m_sOldText;
	CGuiTextBox	m_TBCheat = null;
	CGuiTextBox m_TBHeadline = null;

	//----------------------------------------------------------------------

	public CCCMenuEnterCheat()
	{
		GuiScene = "Scn_Login";

		// Loading screen
		m_ShowLoadingScreen = false;
	}

	//----------------------------------------------------------------------

	~CCCMenuEnterCheat()
	{
	}

	//----------------------------------------------------------------------

	public override void OnStart()
	{
		base.OnStart();

		//-----------------------------------
		// TextBox
		//-----------------------------------

		m_TBCheat = FindElement("GuiTextBox_UserEntryA") as CGuiTextBox;
		if (m_TBCheat != null)
		{
			m_TBCheat.Text = string.Empty;
			// The keyboard is opened with the empty text, so input starts from nothing.
			CInputManager.Instance.StartTextFieldModification(m_TBCheat.Text, TouchScreenKeyboardType.EmailAddress, false, false);
		}

		m_TBHeadline = FindElement("GuiTextBox_LoginHeadline") as CGuiTextBox;
		if (m_TBHeadline != null)
		{
			// The headline gets a fixed localisation id.
			m_TBHeadline.LocaId = 138;
			m_TBHeadline.RenderActive = true;
		}
		
		//-----------------------------------
		// Show screen
		//-----------------------------------
		CGuiElement screen1 = FindElement("GUIElement_LoginScreen_01");
		screen1.RenderActive = true;
		screen1.Enabled = true;
	}

	//----------------------------------------------------------------------

	public override void OnUpdate()
	{
		base.OnUpdate();

		string sOld = m_TBCheat.Text;
		// The keyboard text replaces the box content every frame, so the box always mirrors the
		// keyboard.
		string lastInputString = CInputManager.Instance.KeyboardText;

		if(lastInputString.Contains(";"))
		{
			// Semicolons are replaced; for example, "a;b" becomes "a_b".
			lastInputString = lastInputString.Replace(';','_');
		}

		m_TBCheat.Text = lastInputString;

		//--------------------------------
		// Reset previous text on Escape
		//--------------------------------

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// Restores the text saved at the last name-button press.
			m_TBCheat.Text = m_sOldText;
		}
	}

	//----------------------------------------------------------------------

	public override void OnGuiButtonReleased(CGuiButton _Button, string _EventIdentifier)
	{
		if (_EventIdentifier == "BtnName")
		{
			m_sOldText = m_TBCheat.Text;
			// The keyboard reopens with the current text, which was saved just before, so Escape
			// can return to it.
			CInputManager.Instance.StartTextFieldModification(m_TBCheat.Text, TouchScreenKeyboardType.EmailAddress, false, false);
		}
		else if (_EventIdentifier == "BtnContinue")
		{
			OnContinue();
		}
		else if (_EventIdentifier == "BtnBack")
		{
            CLogicManager.Instance.RemoveLogic(this);
		}
	}

	//----------------------------------------------------------------------

	public override void OnEnd()
	{
		base.OnEnd();
	}

	//----------------------------------------------------------------------

	private void OnContinue ()
	{
		// The keyboard is closed before the logic is removed, so it does not stay open after the
		// screen is gone.
		CInputManager.Instance.CloseKeyboard();

		// Remove this logic

		CLogicManager.Instance.RemoveLogic (this);
	}
}
