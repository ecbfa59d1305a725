/// <summary>
/// Singleton set while the manager is registered and cleared when it is removed. AddMessage handles
/// each message at once and changes the caller's flags in place. Unprocessed messages lose their
/// notify-unread flag. Popup-unread messages also open an exclusive popup showing the message text.
/// Either unread flag clears UNPROCESSED, so a message with neither flag stays unprocessed. The
/// popup reports OK or cancel back through PopupClosing, which takes no action here.
/// </summary>
public class CCCMessagerManager : CDralaviaManagerBase
{
    private static CCCMessagerManager m_Instance = null;

    public static CCCMessagerManager Instance
    {
        get { return m_Instance; }
    }

    protected override void OnAddManager()
    {
        m_Instance = this;
    }

    protected override void OnRemoveManager()
    {
        m_Instance = null;
    }

    protected override void OnUpdateManager(float aTimeElapsed)
    {
        base.OnUpdateManager(aTimeElapsed);
    }

    public void AddMessage(CCCMessagerMessage _Msg)
    {
        ProcessMessage(_Msg);        
    }

    private void ProcessMessage(CCCMessagerMessage _Msg)
    {
        if ((_Msg.m_eFlags & EMessagerMessageFlags.UNPROCESSED) != 0)
        {
            if ((_Msg.m_eFlags & EMessagerMessageFlags.NOTIFY_UNREAD) != 0)
            {
                _Msg.m_eFlags &= ~EMessagerMessageFlags.NOTIFY_UNREAD;
                _Msg.m_eFlags &= ~EMessagerMessageFlags.UNPROCESSED;
            }
            if ((_Msg.m_eFlags & EMessagerMessageFlags.POPUP_UNREAD) != 0)
            {
                _Msg.m_eFlags &= ~EMessagerMessageFlags.POPUP_UNREAD;
                _Msg.m_eFlags &= ~EMessagerMessageFlags.UNPROCESSED;

                CCCMessagerPopupParams Params = new CCCMessagerPopupParams();
                Params.m_PopupMessage = _Msg.m_Message;

                CLogicManager.Instance.AddLogicExclusive<CCCMessagerPopup>(Params);
            }
        }
    }

    public void PopupClosing(CCCMessagerPopupResult _Result)
    {
    }
}
