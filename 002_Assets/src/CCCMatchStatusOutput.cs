/*
 * Shows one child text of a "Counter" object on the first match GUI screen as a countdown.
 * UpdateCountdown picks the text from the remaining time, MatchStart shows the last text and
 * starts m_fGoTimer, and Update hides every text once that timer runs out.
 */
using UnityEngine;

public class CCCMatchStatusOutput
{
    private GameObject[] textAnims;
    private int m_iCurrentCountdownValue = -1;
    public bool m_bGoTimerRun = false;
    /// <summary>
    /// Only counts down after MatchStart and is never reset, so the final hide happens once per
    /// instance.
    /// </summary>
    private float m_fGoTimer = 2f;
    
    public CCCMatchStatusOutput()
    {
        CCCGuiMatch GuiMatch = CLogicManager.Instance.GetLogic<CCCGuiMatch>();
        Transform CounterTransform = CUnityUtils.FindGameObject(GuiMatch.GuiScreens[0].gameObject, "Counter").transform;
        textAnims = new GameObject[CounterTransform.childCount];
        for (int i = 0; i < textAnims.Length;i++)
        {
            // Children must be named GuiTextBox_Cnt_0 upward, one name per child, and all start
            // hidden.
            textAnims[i] =
                CounterTransform.FindChild("GuiTextBox_Cnt_" + i).gameObject;
                textAnims[i].SetActive(false);
        }
    }
    
    void updateCountdownTexts(int value)
    {
        // With four texts, value 3 shows index 0 and value 0 shows index 3. Value -1 gives 4,
        // which matches no index, so every text is hidden.
        int disable_id = textAnims.Length - value - 1;
        if (disable_id < 0) disable_id = 0;
        for (int i = 0; i < textAnims.Length; i++)
            textAnims[i].SetActive(i == disable_id);
    }

    // Match has been started now, activate the timer
    public void MatchStart()
    {
        m_bGoTimerRun = true;
        updateCountdownTexts(0);
    }
    public void Update(float aTimeElapsed)
    {
        // Update countdown text
        if (m_fGoTimer > 0f && m_bGoTimerRun){
            m_fGoTimer -= aTimeElapsed;
            if (m_fGoTimer <= 0f){
                updateCountdownTexts(-1);
            }
        }
    }
    
    public void UpdateCountdown(float _fCountdownValue)
    {
        if (_fCountdownValue <= 0.0f)
        {
            updateCountdownTexts(-1);
        }
        else
        {
            // Adds one and truncates, so 2.4 and 2.0 both give 3. The cached value skips redundant
            // SetActive calls while the whole number is unchanged.
            int value = (int)((_fCountdownValue + 1));
            if (m_iCurrentCountdownValue != value)
            {
                m_iCurrentCountdownValue = value;
                updateCountdownTexts(value);
            }
        }
    }   
}
