/*
 * Tutorial GUI logic that loads the "PopupTest" scene; its start, update and end only call the
 * base class.
 */
using UnityEngine;

public class CCCMessagerNotifier : CCCLogicGuiTutorial
{
    public CCCMessagerNotifier()
    {
        GuiScene = "PopupTest";
    }

    public override void OnStart()
    {
        base.OnStart();
    }

    public override void OnEnd()
    {
        base.OnEnd();
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
    }
}
