/// <summary>
/// Name entry popup shown before matchmaking. On start it proposes four characters of the local
/// player's id, or the name kept in a static field from an earlier opening. Pressing the entry
/// button opens keyboard input, after which each update copies the keyboard text, cut to 16
/// characters, into the text box. Continue trims the text, stores it in CCCGlobals.GameName, closes
/// the keyboard and this popup, and adds the matchmaking manager; Back only closes the keyboard and
/// the popup.
/// </summary>
public class CCCPopupMultiplayerStart : CCCLogicGuiTutorial
{
    public CCCPopupMultiplayerStart()
    {
        m_ShowLoadingScreen = false;
        GuiScene = "Scn_FindMatch_Password";
    }

    public override void OnStart()
    {
        base.OnStart();
        if (m_sGameNamePrivate == null)
        {
            m_sGameNamePrivate = CGameManager.Instance.LocalPlayer.Id.ToString();
            int suffixLength = 4;
            // Takes four characters ending one before the last; e.g. the id string "1234567890"
            // starts at 10-5=5 and gives "6789". The id string needs at least five characters.
            m_sGameNamePrivate = m_sGameNamePrivate.Substring(m_sGameNamePrivate.Length - (suffixLength + 1), suffixLength);
        }
        m_TBGameName = FindElement("GuiTextBox_UserEntryA") as CGuiTextBox;
        if (m_TBGameName != null)
        {
            m_TBGameName.Text = m_sGameNamePrivate;
        }
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        if (m_bModName)
        {
            var text = CInputManager.Instance.KeyboardText;
            // The cut is written back to the input manager's buffer as well, so further typing
            // cannot grow it past 16.
            if (text.Length > 16)
            {
                text = text.Substring(0, 16);
                CInputManager.Instance.KeyboardText = text;
            }
            m_TBGameName.Text = text;
        }
    }

    public override void OnEnd()
    {
        base.OnEnd();
    }

    public override void OnGuiButtonReleased(CGuiButton _Button, string _EventIdentifier)
    {
        if (_EventIdentifier.Equals("BtnBack"))
        {
            CCCTextBoxCursor.CloseKeyboard();
            CLogicManager.Instance.RemoveLogic(this);
        }
        else if (_EventIdentifier.Equals("BtnContinue"))
        {
            var gameName = GetGameName();
            // Null only when the text box was not found; an empty name is not rejected here.
            if (gameName == null)
            {
                CDralaviaDebug.LogError("CCCPopupMultiplayerStart: Game name error!");
                return;
            }
            CCCGlobals.GameName = gameName;

            m_sGameNamePrivate = gameName;
            CCCTextBoxCursor.CloseKeyboard();
            CLogicManager.Instance.RemoveLogic(this);
            CDralaviaMasterManager.Instance.AddManager<CCCMatchmakingManager>("MatchmakingManager");
            CGoogleAnalyticsManager.LogScreen("Duel");
        }
        else if (_EventIdentifier.Equals("BtnEntryA"))
        {
            m_bModName = true;
            CCCTextBoxCursor.StartTextFieldModification(m_TBGameName);
            return;
        }
    }

    private string GetGameName()
    {
        if (m_TBGameName == null)
        {
            return null;
        }
        return m_TBGameName.Text.Trim();
    }

    /// <summary>
    /// Static, so the chosen name outlives this instance and is proposed the next time the popup
    /// opens.
    /// </summary>
    protected static string m_sGameNamePrivate;

    protected CGuiTextBox m_TBGameName;
    /// <summary>
    /// Set when the entry button is pressed and not cleared in this class, so mirroring keeps
    /// running until the popup is removed.
    /// </summary>
    protected bool m_bModName;
}
