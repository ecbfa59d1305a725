/*
 * Minimal popup on the PopupTest scene that stores an OK or cancel CCCPopupResult and removes
 * itself when BtnOk or BtnCancel is released.
 */
using UnityEngine;

public class CCCPopupTest : CCCLogicGuiTutorial
{
	//
	// Constructors
	//
	public CCCPopupTest()
	{
		GuiScene = "PopupTest";
	}
	
	//
	// Implementation: CCCLogicGui
	//
	public override void OnGuiButtonReleased(CGuiButton _Button, string _EventIdentifier)
	{
		// The result is set before removal; other identifiers are ignored.
		if(_EventIdentifier == "BtnOk")
		{
			Result = new CCCPopupResult(CCCPopupResult.EPopupResult.OK);
			
			CLogicManager.Instance.RemoveLogic(this);
		}
		else if (_EventIdentifier == "BtnCancel")
		{
			Result = new CCCPopupResult(CCCPopupResult.EPopupResult.CANCEL);
			
			CLogicManager.Instance.RemoveLogic(this);
		}
	}
}
