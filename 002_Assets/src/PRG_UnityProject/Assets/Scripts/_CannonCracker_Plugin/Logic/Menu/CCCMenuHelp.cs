/*
 * Runs the "MenuHelp" GUI scene as tutorial-style logic and hides the menu background logo once
 * the scene has started.
 */
using UnityEngine;
public class CCCMenuHelp : CCCLogicGuiTutorial
{
	private const string TAG = "CCCMenuHelp:";
	
	public CCCMenuHelp()
    {
		GuiScene = "MenuHelp";
   }
    
	public override void  OnStart()
	{
		base.OnStart();
		CCCMenuBackground.ShowLogo(false);
	}
	
	public override void OnGuiButtonReleased(CGuiButton _Button, string _EventIdentifier)
    {
       	if (_EventIdentifier.Equals("BtnBack"))
        {
        }
	}
}
