/// <summary>
/// Popup that shows the progress of the main menu's texture download, taken from
/// CCCMenuMainOld.Instance at start. Each update rounds progress to a percent and, when it changes
/// or the download finishes, updates the text and asks the main menu to refresh its texture. It
/// closes itself on an error or when the download is done. Any button press disposes the download,
/// clears the main menu's reference and closes the popup.
/// </summary>
public class CCCDownloadStatus : CCCPopupRequester
{
    public override void OnStart()
    {
        m_sSoundName = null;
        base.OnStart();
        m_Www = CCCMenuMainOld.Instance.TextureWWW;
        FindElement("BtnRetry").Activated = false;
        var dbText = FindElement("GuiTextBox_Cost") as CGuiTextBox;
        dbText.Text = CDralaviaLocaManager.GetInstance().Get(80018);
        m_ProgressText = FindElement("GuiTextBox_MessageText") as CGuiTextBox;
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        if (m_Www == null)
        {
            return;
        }
        int progress = UnityEngine.Mathf.RoundToInt(m_Www.progress * 100f);
        // The isDone check makes the final pass run even if 100 percent was already shown on an
        // earlier frame.
        if (progress != m_LastProgress || m_Www.isDone)
        {
            m_LastProgress = progress;
            if (m_Www.error != null)
            {
                CLogicManager.Instance.RemoveLogic(this);
            }
            else
            {
                m_ProgressText.Text = CDralaviaLocaManager.GetInstance().Get(1001072, progress);

                if (m_Www.isDone)
                {
                    CLogicManager.Instance.RemoveLogic(this);
                }

                CCCMenuMainOld.Instance.UpdateTexture();
            }
        }
    }

    public override void OnGuiButtonReleased(CGuiButton _Button, string _EventIdentifier)
    {
        if (m_Www == null)
        {
            return;
        }

        m_Www.Dispose();
        CCCMenuMainOld.Instance.TextureWWW = null;
        CLogicManager.Instance.RemoveLogic(this);
    }

    private UnityEngine.WWW m_Www;
    /// <summary>
    /// Starts at -1 so the first update always differs from a real 0 percent and fills the text.
    /// </summary>
    private int m_LastProgress = -1;
    private CGuiTextBox m_ProgressText;
}
