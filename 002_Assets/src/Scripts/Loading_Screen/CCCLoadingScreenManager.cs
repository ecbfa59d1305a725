/*
 * Exposes the platform loading screen through a singleton with show/hide guards and a watchdog.
 * The static ShowScreen and HideScreen are the entry points: they toggle the loading icon and
 * camera rendering through the live instance and arm or disarm the watchdog.
 */
using UnityEngine;

class CCCLoadingScreenManager : CDralaviaManagerBase
{
    public enum EState
    {
        FADED_OUT,
        DELAYED_IN,
        FADING_IN,
        FADED_IN,
        FADING_OUT
    }

    private EState m_eState = EState.FADED_OUT;
    static CCCLoadingScreenManager m_Instance;
    private bool m_bShow = false;

    public static CCCLoadingScreenManager Instance
    {
        get
        {
            return m_Instance;
        }
    }

    public EState State { get { return m_eState; } }

    protected override void OnAddManager()
    {
        m_Instance = this;
        base.OnAddManager();
    }

    /// <summary>
    /// In the editor this does nothing.
    /// </summary>
    public static void SetLoadingIcon(bool b)
    {
        // No need for it in the editor... But one could use it.
        if (!Application.isEditor)
        {
            CDralaviaHelper.ShowLoadingScreen(b);
        }
    }

    protected override void OnRemoveManager()
    {
        base.OnRemoveManager();
        m_Instance = null;
    }

    /// <summary>
    /// The watchdog is armed even when no manager instance exists, so each ShowScreen needs a
    /// matching HideScreen to disarm it.
    /// </summary>
    public static void ShowScreen(float _Time = 0f, float _Delay = 0f)
    {
        if (m_Instance != null)
        {
            CDralaviaDebug.Log("Enable Loadingscreen");
            m_Instance.Show(_Time, _Delay);
            CameraCombinerHandler.EnableRendering(false);
        }
        CCCWatchDog.ArmWatchdog(62);
    }

    public static void HideScreen(float _Time = 0f)
    {
        if (m_Instance != null)
        {
            CDralaviaDebug.Log("Disable Loadingscreen");
            m_Instance.Hide(_Time);
            CameraCombinerHandler.EnableRendering(true);
        }
        CCCWatchDog.DisarmWatchdog();
    }

    /// <summary>
    /// m_bShow turns repeated Show or Hide calls into no-ops, so the icon only changes on a real
    /// switch.
    /// </summary>
    public void Show(float _Time, float _Delay)
    {
        if (m_bShow) return;
        m_bShow = true;
        SetLoadingIcon(true);
    }

    public void Hide(float _Time)
    {
        if (!m_bShow) return;
        m_bShow = false;
        SetLoadingIcon(false);
    }
   
}
