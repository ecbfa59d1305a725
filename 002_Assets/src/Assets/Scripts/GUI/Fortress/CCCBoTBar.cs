/*
 * Holds the remaining time and GUI parts of one build-over-time bar for a fortress editor object.
 * SetTimer stores the time. When asked to update the GUI, it also writes the time text, creates
 * the progress bar from the bar image on first use, and sets the bar's fill. It then refreshes the
 * instant-finish button if the editor popup targets this bar's object. Being a struct, each copy
 * keeps its own timer and progress bar reference, so changes must be made on the stored instance.
 */
using UnityEngine;

public struct CCCBoTBar
{
    public bool bDoUpgrade;
    public CCCFortressEditorObjectMovable EditorObject;
    public CGuiElement GuiElement;
    public CGuiImage IconRepair;
    public CGuiImage IconUpgrade;
    private float m_fTimer;
    public CGuiImage ImgBar;
    private CProgressBar m_ProgressBar;
    public CGuiTextBox TBTime;
    public float TotalUpgradeTime;

    public float Timer
    {
        get
        {
            return this.m_fTimer;
        }
    }

    public void SetTimer(float _fTimerValue, bool _bUpdateGui)
    {
        this.m_fTimer = _fTimerValue;
        if (this.TBTime != null)
        {
            // At zero or below, the text is left at its last value.
            if (_bUpdateGui && (_fTimerValue > 0f))
            {
                this.TBTime.Text = CCCBuildOverTimeManager.GetTimeString(Mathf.CeilToInt(_fTimerValue), false);
            }
        }
        if (this.ImgBar != null)
        {
            if (_bUpdateGui)
            {
                if (this.m_ProgressBar == null)
                {
                    this.m_ProgressBar = new CProgressBar();
                    this.m_ProgressBar.Init(this.ImgBar.Sprite, false, EUVMode.E_UV_MODE_FILL_X_SCALED, EVertMode.E_VERT_MODE_CENTERED_Y);
                }
                // Fill is 1 - ceil(timer) / TotalUpgradeTime. For example, timer 29.2 with a total
                // of 60 gives 1 - 30/60 = 0.5.
                this.m_ProgressBar.SetValueNormalized(1f - (Mathf.Ceil(this.m_fTimer) / this.TotalUpgradeTime));
            }
        }
        if (_bUpdateGui && (CCCGuiEditor.GetInstance() != null))
        {
            if (CCCGuiEditor.GetInstance().GetPopupTargetObject() == this.EditorObject)
            {
                this.UpdatePopupInstantFinishUpgradeButtonManual();
            }
        }
    }

    public void UpdatePopupInstantFinishUpgradeButtonManual()
    {
        // The instant-finish price is derived from the current remaining time.
        int upgradeInstantRCValue = CCCBuildOverTimeManager.GetUpgradeInstantRCValue(this.m_fTimer);
        if (CCCGuiEditor.GetInstance() != null)
        {
            CCCGuiEditor.GetInstance().UpdatePopupInstantFinishUpgradeButton(upgradeInstantRCValue);
        }
        else
        {
            CDralaviaDebug.LogError("CCCGuiEditor.GetInstance is null");
        }
    }
}
