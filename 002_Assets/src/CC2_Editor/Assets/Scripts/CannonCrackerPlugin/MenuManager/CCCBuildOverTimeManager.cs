/*
 * Runs the timed "build over time" processes for fortress components: up to two on-screen bars
 * each count down one upgrade or build and finish it at zero. Each process is also stored with its
 * start time in the local player's BoTProcesses list, so CalcBoTProcesses can rebuild the bars
 * from wall-clock time after startup or regaining focus. OnUpdateManager drives UpdateProcesses
 * each frame; that method ticks the bars, finishes expired ones, then drains m_removeList to
 * delete the stored processes. InitBotBars must run before any bar is used, because the bar array
 * holds no bar objects until then. The static Show/Handle pairs open currency popups for instant
 * finishes, missing workers (no free bar) and missing money, and act on the player's choice.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class CCCBuildOverTimeManager : CDralaviaManagerBase
{
    #region Members
    /// <summary>
    /// Template GUI element passed to InitBotBars; bar 0 uses it directly and bar 1 is cloned from
    /// it.
    /// </summary>
    private CGuiElement m_origGuiElementBuildOverTime;
    /// <summary>
    /// Number of parallel processes, and so the length of both per-bar arrays below; a bar whose
    /// EditorObject is null counts as a free worker.
    /// </summary>
    private const int barCount = 2;
    private CCCBoTBar[] m_BoTBarsObjects = new CCCBoTBar[barCount];

    /// <summary>
    /// Set when CalcBoTProcesses ran before the fortress editor or editor GUI existed;
    /// UpdateProcesses keeps retrying until they exist.
    /// </summary>
    private bool m_bTryCalcBoTProcesses = false;
    private float m_fUpdateTimer = 1;
    /// <summary>
    /// Gates UpdateProcesses; despite the prefix it is a bool. ReinitGui sets it back to true.
    /// </summary>
    private bool m_fUpdateActive = true;
    /// <summary>
    /// Last world position each bar was placed at, so SetPosition can skip unchanged objects.
    /// </summary>
    private Vector3[] m_vLastObjPosition = new Vector3[barCount];
    /// <summary>
    /// Player component ids whose stored process should be deleted; filled during updates and
    /// drained at the end of UpdateProcesses, so removals never happen inside the loops that scan
    /// the bars or processes.
    /// </summary>
    private List<int> m_removeList = new List<int>();
    #endregion

    #region Properties
    /// <summary>
    /// Resolves the single registered instance through the master manager on every access; the
    /// static requester methods all go through it.
    /// </summary>
    public static CCCBuildOverTimeManager Instance
    {
        get
        {
            return (CCCBuildOverTimeManager)CDralaviaMasterManager.Instance.Get<CCCBuildOverTimeManager>();
        }
    }

    public bool UpdateActive
    {
        set
        {
            m_fUpdateActive = value;
        }
    }
    #endregion
    #region Methodes
    /// <summary>
    /// Tries to restore stored processes as soon as the manager is registered; if the editor is not
    /// ready yet, the retry flag takes over.
    /// </summary>
    protected override void OnAddManager()
    {
        base.OnAddManager();
        CalcBoTProcesses();
    }

    protected override void OnUpdateManager(float aTimeElapsed)
    {
        base.OnUpdateManager(aTimeElapsed);

        if (m_fUpdateActive)
        {
            UpdateProcesses(aTimeElapsed);
        }
    }

    /// <summary>
    /// On regaining focus the bars are rebuilt from stored start times, so time spent in the
    /// background is counted and processes that ended meanwhile are finished.
    /// </summary>
    protected override void OnApplicationFocus(bool _Focus)
    {
        if (_Focus)
        {
            ReinitGui();
        }
    }

    protected override void OnRemoveManager()
    {
        base.OnRemoveManager();
    }

    public void ReinitGui()
    {
        CDralaviaDebug.Log("ReinitGui");
        UpdateActive = true;
        CalcBoTProcesses();
    }

    /// <summary>
    /// Per-frame tick. While a restore is pending it waits for the fortress editor, returning early
    /// and not ticking any bar until the editor's object dictionary exists.
    /// </summary>
    protected void UpdateProcesses(float aTimeElapsed)
    {
        if (m_bTryCalcBoTProcesses == true)
        {
            if (CCCFortressEditorManager.Instance != null && CCCFortressEditorManager.Instance.EditorObjectDict != null)
            {
                CalcBoTProcesses();
            }
            else
            {
                return;
            }
        }

        if (m_BoTBarsObjects == null)
            return;

        // Only bars bound to an object with time left are ticked; finished or free bars are
        // skipped.
        for (int i = 0; i < m_BoTBarsObjects.Length; i++)
        {
            if (m_BoTBarsObjects[i].EditorObject != null && m_BoTBarsObjects[i].Timer > 0)
            {
                // Non-forced, so the bar only moves when its object has moved since the last
                // placement.
                SetPosition(i, m_BoTBarsObjects[i].EditorObject);

                bool changed = false;
                float old = m_BoTBarsObjects[i].Timer;
                float new_Timer = m_BoTBarsObjects[i].Timer - aTimeElapsed;
                // The display is refreshed every frame in the last five seconds, otherwise only
                // when a whole second is crossed. Example: old 10.2, delta 0.3, new 9.9; (int)10 >
                // (int)9, so changed is true.
                if (new_Timer <= 5 || (int)old > (int)new_Timer) changed = true;

                // Clamped so a large frame delta cannot leave a negative timer, which
                // GetUpgradeInstantRCValue_InProcess would treat as finished anyway.
                if (new_Timer < 0)
                {
                    new_Timer = 0;
                }
                m_BoTBarsObjects[i].SetTimer(new_Timer, changed);

                if (m_BoTBarsObjects[i].Timer <= 0)
                {
                    // A bar is about to become free, so any open "no worker" popup no longer
                    // applies and is cancelled.
                    CheckOpenRequester();

                    // The upgrade path replaces the object; the popup is then closed only if it
                    // targets the new object. UpgradeComponent queues the removal itself.
                    if (m_BoTBarsObjects[i].bDoUpgrade)
                    {
                        CCCFortressEditorObjectMovable fortressEditorObjMov = UpgradeComponent(m_BoTBarsObjects[i].EditorObject);
                        CloseGuiPopup(fortressEditorObjMov);
                    }
                    else
                    {
                        // Build path: the object stays, its stored process is queued for deletion
                        // and the bar is freed in BuildComponentComplete.
                        CloseGuiPopup(m_BoTBarsObjects[i].EditorObject);
                        m_removeList.Add(m_BoTBarsObjects[i].EditorObject.ComponentScript.ComponentFull.PlayerComponentId);
                        BuildComponentComplete(m_BoTBarsObjects[i].EditorObject);
                    }
                }
            }
        }

        // Deletions happen after the bar loop so the stored list is not changed while bars refer
        // to it.
        foreach (int id in m_removeList)
        {
            DeleteUpgradeProcess(id);
        }
        m_removeList.Clear();
    }

    /// <summary>
    /// Closes a currency popup only when its identifier is one of the four "no worker" cases, by
    /// simulating its cancel button.
    /// </summary>
    protected void CheckOpenRequester()
    {
        CCCPopupCurrencyRequest popupCurReq = (CCCPopupCurrencyRequest)CLogicManager.Instance.GetLogic<CCCPopupCurrencyRequest>();
        if (popupCurReq != null)
        {
            if (popupCurReq.Identifier == CCCGuiEditor.m_IdentResultNoWorkerUpgrade ||
                popupCurReq.Identifier == CCCGuiEditor.m_IdentResultNoMoneyAndNoWorkerBuy ||
                popupCurReq.Identifier == CCCGuiEditor.m_IdentResultNoMoneyAndNoWorkerUpgrade ||
                popupCurReq.Identifier == CCCGuiEditor.m_IdentResultNoWorkerBuy)
            {
                popupCurReq.OnGuiButtonReleased(null, "BtnCancel");
            }
        }
    }

    /// <summary>
    /// Rebuilds bars from the stored processes. Returns without effect if the player or list is
    /// missing, and sets the retry flag if the editor or its GUI is not ready yet.
    /// </summary>
    protected void CalcBoTProcesses()
    {
        if (CGameManager.Instance == null || CGameManager.Instance.LocalPlayer == null)
        {
            CDralaviaDebug.LogError("GameManager or LocalPlayer Error!");
            return;
        }

        if (CGameManager.Instance.LocalPlayer.BoTProcesses == null)
        {
            CDralaviaDebug.Log("BoT: no processes");
            return;
        }

        if (CCCFortressEditorManager.Instance == null || CCCFortressEditorManager.Instance.EditorObjectDict == null || CCCGuiEditor.GetInstance() == null)
        {
            m_bTryCalcBoTProcesses = true;
            return;
        }
        else
        {
            m_bTryCalcBoTProcesses = false;
        }

        // Elapsed time is measured from the stored start time, so the result does not depend on
        // how long the game was closed.
        for (int i = 0; i < CGameManager.Instance.LocalPlayer.BoTProcesses.Count; i++)
        {
            // StartTime is stored by SaveUpgradeProcess as a timestamp times 10000 and read back
            // here as DateTime ticks.
            DateTime process_start_time = new DateTime(CGameManager.Instance.LocalPlayer.BoTProcesses[i].StartTime);
            TimeSpan time_past = CTimeManager.GetTime() - process_start_time;

            int upgradeTime = -1;
            // Scans all player components and keeps the time of the last match; -1 stays when the
            // component is missing or has no next level.
            foreach (CCCBasePlayerComponent oldComp in CCCMemoryDB.PlayerComponents)
            {
                if (oldComp.Id == CGameManager.Instance.LocalPlayer.BoTProcesses[i].PlayerComponentId)
                {
                    upgradeTime = GetUpgradeTime(oldComp.StaticId);
                }
            }

            // A process that cannot be resolved is queued for deletion and the loop stops at that
            // point, so the later processes wait for the next call.
            if (upgradeTime < 0)
            {
                m_removeList.Add(CGameManager.Instance.LocalPlayer.BoTProcesses[i].PlayerComponentId);
                break;
            }

            // Example: upgradeTime 600 s and 450 s elapsed shows a bar with 150 of 600 s left; 700
            // s elapsed finishes the upgrade at once.
            if (time_past.TotalSeconds > upgradeTime)
            {
                UpgradeComponent(CGameManager.Instance.LocalPlayer.BoTProcesses[i].PlayerComponentId);
            }
            else
            {
                // Restored processes are always shown as upgrades.
                ShowBoTBar(CGameManager.Instance.LocalPlayer.BoTProcesses[i].PlayerComponentId, true, (float)(upgradeTime - time_past.TotalSeconds), (float)upgradeTime);
            }
        }
    }

    /// <summary>
    /// Creates the two bar records, binds bar 0 to the template and bar 1 to a clone under the same
    /// parent, hides both, and looks up their child widgets by name.
    /// </summary>
    public void InitBotBars(CGuiElement _GuiElementBuildOverTime)
    {
        m_origGuiElementBuildOverTime = _GuiElementBuildOverTime;

        for (int i = 0; i < barCount; i++)
        {
            m_BoTBarsObjects[i] = new CCCBoTBar();

            if (i == 0)
            {
                m_BoTBarsObjects[i].GuiElement = _GuiElementBuildOverTime;
                // Hides the bar until a process is assigned; it goes through Instance, which must
                // already be registered.
                CCCBuildOverTimeManager.Instance.ResetBoTBar(_GuiElementBuildOverTime);
            }
            else
            {
                // The clone starts at a fixed spot; SetPosition moves it next to its object when a
                // process is shown.
                GameObject newGo = (GameObject)GameObject.Instantiate(_GuiElementBuildOverTime.gameObject, new Vector3(-150, -100, _GuiElementBuildOverTime.transform.position.z), new Quaternion());
                newGo.transform.parent = _GuiElementBuildOverTime.transform.parent;

                CGuiElement ge = newGo.GetComponent<CGuiElement>();
                m_BoTBarsObjects[i].GuiElement = ge;
                CCCBuildOverTimeManager.Instance.ResetBoTBar(ge);
            }

            m_BoTBarsObjects[i].EditorObject = null;
            // Missing children leave these null; SetBoTBar checks the icons before use.
            m_BoTBarsObjects[i].IconRepair = CUnityUtils.FindScript<CGuiImage>(m_BoTBarsObjects[i].GuiElement.gameObject, "Image_Icon_Repair");
            m_BoTBarsObjects[i].IconUpgrade = CUnityUtils.FindScript<CGuiImage>(m_BoTBarsObjects[i].GuiElement.gameObject, "Image_Icon_Upgrade");
            m_BoTBarsObjects[i].TBTime = CUnityUtils.FindScript<CGuiTextBox>(m_BoTBarsObjects[i].GuiElement.gameObject, "GuiTextBox_Bot");
            m_BoTBarsObjects[i].ImgBar = CUnityUtils.FindScript<CGuiImage>(m_BoTBarsObjects[i].GuiElement.gameObject, "Image_Bar_Fill_Bot");
        }

        // With the bars built, stored processes can now be shown on them.
        ReinitGui();
    }

    /// <summary>
    /// Returns the duration of upgrading the given static component to its next linear level, taken
    /// from the next level's shop item Amount and treated as seconds by its callers, or -1 when
    /// that collection or shop item is missing.
    /// </summary>
    public int GetUpgradeTime(int _oldCompStaticId)
    {
        CCCEditableComponent oldEditorComp = CCCEditableComponent.Manager.GetById(_oldCompStaticId);

        CCCInventoryCollection iventoryCollection = CCCInventoryManager.Instance.GetCollection(GeneralobjectCategory.CCCEditableComponent, oldEditorComp.Base.NextLevelLinearId);
        if (iventoryCollection != null && iventoryCollection.ShopItem != null)
        {
            return iventoryCollection.ShopItem.Amount;
        }
        else
        {
            CDralaviaDebug.LogError("GetUpgradeTime: iventory collection error");
        }
        return -1;
    }

    /// <summary>
    /// Start Upgrade
    /// </summary>
    /// <param name="_object">EditorObject</param>
    /// <param name="_bUpgrade">Upgrade</param>
    /// <returns>buy successfully</returns>
    public bool StartUpgradeProcess(CCCFortressEditorObjectMovable _object, bool _bUpgrade)
    {
        if (_object == null)
        {
            CDralaviaDebug.LogError("StartUpgradeProcess: object is null");
            return false;
        }

        if (IsComponentInProcess(_object.ComponentScript.ComponentFull.PlayerComponentId))
        {
            CDralaviaDebug.LogError("Object already in upgrade process");
            return false;
        }

        float fupgradeTime = GetUpgradeTime(_object.ComponentScript.ComponentFull.Base.Id);
        if (fupgradeTime < 0)
        {
            return false;
        }

        CCCInventoryCollection inventoryCollection = CCCFortressEditorManager.Instance.GetNextLinearUpgradeCollection(_object.ComponentScript.ComponentFull.Base);
        // The third argument false is used for this first check; the !costsOK branch below repeats
        // the call without it.
        bool costsOK = CGameManager.Instance.CheckBuyConditions(inventoryCollection.ShopItem.PremiumCost, inventoryCollection.ShopItem.IngameCost, false);
        // A free bar stands for a free worker.
        bool isBoTBarFree = Instance.IsBoTBarFree();
        if (costsOK && isBoTBarFree)
        {
            CGameManager.Instance.IngameCoins -= inventoryCollection.ShopItem.IngameCost;
            CGameManager.Instance.PremiumCoins -= inventoryCollection.ShopItem.PremiumCost;
            if (CCCKPIManager.Instance != null)
            {
                CCCKPIManager.Instance.AddUpgrade(CGameManager.Instance.LocalPlayer, GeneralobjectCategory.CCCEditableComponent, inventoryCollection.StaticId, inventoryCollection.ShopItem.PremiumCost, inventoryCollection.ShopItem.IngameCost, _object.ComponentScript.ComponentFull.Base.Id);
            }
        }
        else if (!costsOK && !isBoTBarFree)
        {
            CDralaviaDebug.Log("ShowNoMoneyAndNoWorkerUpgrade", CDralaviaLogType.Error);
            ShowNoWorkerUpgradeRequester(inventoryCollection.ShopItem.IngameCost);
            return false;
        }
        else if (!costsOK)
        {
            // The buy action is saved so it can be repeated after a currency conversion.
            CGameManager.Instance.CheckBuyConditions(inventoryCollection.ShopItem.PremiumCost, inventoryCollection.ShopItem.IngameCost);
            CGameManager.SetBuyActionSavedForConvertResult(BuyItemType.UpgradeComponent);
            CDralaviaDebug.Log("BuyNewItem failed; Not enough money", CDralaviaLogType.Error);
            return false;
        }
        else if (!isBoTBarFree)
        {
            ShowNoWorkerUpgradeRequester();
            return false;
        }

        // Stored before the bar is shown; a second call for the same id is ignored by
        // SaveUpgradeProcess.
        SaveUpgradeProcess(_object.ComponentScript.ComponentFull.PlayerComponentId);

        // A fresh process starts with its full time remaining, so timer and total are equal.
        ShowBoTBar(_object, _bUpgrade, fupgradeTime, fupgradeTime);

        CloseGuiPopup();

        if(CAudioManager.Instance != null)
            CAudioManager.Instance.Play("sfx_gui_menu_pay_build_time", PlayType.LOGIC);

        return true;
    }

    protected static void CloseGuiPopup()
    {
        CloseGuiPopup(null);
    }

    /// <summary>
    /// With a null object any open popup is closed; with an object it is closed only if the editor
    /// popup targets that same object.
    /// </summary>
    protected static void CloseGuiPopup(CCCFortressEditorObjectMovable _obj)
    {
        CCCGuiEditor editorGui = CCCGuiEditor.GetInstance();
        if (editorGui != null)
        {
            if (_obj != null && editorGui.GetPopupTargetObject() != _obj)
            {
                // do not close popup, because of different objects
                return;
            }
            editorGui.ClosePopup();
        }
    }

    /// <summary>
    /// Frees every bar bound to the object and queues its stored process for deletion, which
    /// happens on the next UpdateProcesses.
    /// </summary>
    public void HandleDeletedObject(CCCFortressEditorObjectMovable _sellObj)
    {
        foreach (CCCBoTBar bar in m_BoTBarsObjects)
        {
            if (bar.EditorObject != null)
            {
                if (bar.EditorObject == _sellObj)
                {
                    ResetBoTBar(_sellObj);
                    m_removeList.Add(_sellObj.ComponentScript.ComponentFull.PlayerComponentId);
                }
            }
        }
    }

    /// <summary>
    /// Resolves the id to a movable editor object; nothing is shown if none exists in the editor.
    /// </summary>
    public void ShowBoTBar(int _playerCompoentId, bool _bUpgrade, float _fTimerValue, float _fTotalUpgradeTime)
    {
        CCCFortressEditorObjectMovable fortressEdiorObj = GetFortressEditorObj(_playerCompoentId);
        if (fortressEdiorObj != null)
        {
            ShowBoTBar(fortressEdiorObj, _bUpgrade, _fTimerValue, _fTotalUpgradeTime);
        }
    }

    /// <summary>
    /// A bar already bound to the object is refreshed first so the same object never takes two
    /// bars; otherwise the first free bar is taken, and with none free only a warning is logged.
    /// </summary>
    public void ShowBoTBar(CCCFortressEditorObjectMovable _object, bool _bUpgrade, float _fTimerValue, float _fTotalUpgradeTime)
    {
        if (_object == null)
            return;

        for (int i = 0; i < m_BoTBarsObjects.Length; i++)
        {
            if (m_BoTBarsObjects[i].EditorObject == _object)
            {
                SetBoTBar(i, _object, _bUpgrade, _fTimerValue, _fTotalUpgradeTime);
                return;
            }
        }

        for (int i = 0; i < m_BoTBarsObjects.Length; i++)
        {
            if (m_BoTBarsObjects[i].EditorObject == null)
            {
                SetBoTBar(i, _object, _bUpgrade, _fTimerValue, _fTotalUpgradeTime);
                return;
            }
        }

        CDralaviaDebug.LogWarning("BoT Bar Error");
    }

    /// <summary>
    /// Sets icons and the upgrade flag, places and enables the bar, binds the object and starts the
    /// timer with a forced redraw.
    /// </summary>
    protected bool SetBoTBar(int _BoTBarIdx, CCCFortressEditorObjectMovable _object, bool _bUpgrade, float _fTimerValue, float _fTotalUpgradeTime)
    {
        bool isNewSetup = m_BoTBarsObjects[_BoTBarIdx].EditorObject == null;

        if (_bUpgrade)
        {
            if (m_BoTBarsObjects[_BoTBarIdx].IconRepair != null)
                m_BoTBarsObjects[_BoTBarIdx].IconRepair.RenderActive = false;
            if (m_BoTBarsObjects[_BoTBarIdx].IconUpgrade != null)
                m_BoTBarsObjects[_BoTBarIdx].IconUpgrade.RenderActive = true;

            m_BoTBarsObjects[_BoTBarIdx].bDoUpgrade = true;
        }
        else
        {
            if (m_BoTBarsObjects[_BoTBarIdx].IconRepair != null)
                m_BoTBarsObjects[_BoTBarIdx].IconRepair.RenderActive = true;
            if (m_BoTBarsObjects[_BoTBarIdx].IconUpgrade != null)
                m_BoTBarsObjects[_BoTBarIdx].IconUpgrade.RenderActive = false;

            m_BoTBarsObjects[_BoTBarIdx].bDoUpgrade = false;
        }

        // Forced because the bar may have last shown another object at the same cached position.
        SetPosition(_BoTBarIdx, _object, true);

        if (m_BoTBarsObjects[_BoTBarIdx].GuiElement != null)
        {
            m_BoTBarsObjects[_BoTBarIdx].GuiElement.RenderActive = true;
            m_BoTBarsObjects[_BoTBarIdx].GuiElement.Enabled = true;
        }

        m_BoTBarsObjects[_BoTBarIdx].EditorObject = _object;
        m_BoTBarsObjects[_BoTBarIdx].TotalUpgradeTime = _fTotalUpgradeTime;
        m_BoTBarsObjects[_BoTBarIdx].SetTimer(_fTimerValue, true);

        // Lets the bar update the instant-finish button of an open popup for the new state.
        m_BoTBarsObjects[_BoTBarIdx].UpdatePopupInstantFinishUpgradeButtonManual();

        CDralaviaDebug.Log("Start/Show Upgrade!");
        return true;
    }

    protected void SetPosition(int _BoTBarIdx, CCCFortressEditorObjectMovable _object)
    {
        SetPosition(_BoTBarIdx, _object, false);
    }

    /// <summary>
    /// Places the bar at the object's centre scaled by 3.84, with bar i shifted 30 units down per
    /// index so two bars do not overlap. Example: centre (10,20), object at (100,50), bar 1: x =
    /// 38.4 + 384 = 422.4, y = 76.8 + 192 - 30 = 238.8; z keeps the GUI's own depth.
    /// </summary>
    protected void SetPosition(int _BoTBarIdx, CCCFortressEditorObjectMovable _object, bool _bForce)
    {
        if (_object == null || m_BoTBarsObjects == null || m_BoTBarsObjects[_BoTBarIdx].GuiElement == null)
            return;

        // Skips the work when the object has not moved since this bar was last placed, unless
        // forced.
        if (_bForce == false && m_vLastObjPosition[_BoTBarIdx] == _object.transform.position)
            return;

        m_vLastObjPosition[_BoTBarIdx] = _object.transform.position;

        ObjectDimensions origBombSize = _object.Dimensions;
        float scalingFactor = 3.84f;
        Vector3 PositionEndOffset = origBombSize.m_vCenterPos * scalingFactor;
        Vector3 guiOrigPosition = m_BoTBarsObjects[_BoTBarIdx].GuiElement.transform.position;

        PositionEndOffset.z = guiOrigPosition.z;
        PositionEndOffset.x += _object.transform.position.x * scalingFactor;
        PositionEndOffset.y += _object.transform.position.y * scalingFactor;
        PositionEndOffset.y -= 30 * _BoTBarIdx;

        m_BoTBarsObjects[_BoTBarIdx].GuiElement.transform.position = PositionEndOffset;
    }

    /// <summary>
    /// True if any bar has no object bound, i.e. a worker is free for a new process.
    /// </summary>
    public bool IsBoTBarFree()
    {
        for (int i = 0; i < m_BoTBarsObjects.Length; i++)
        {
            if (m_BoTBarsObjects[i].EditorObject == null)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Finds the last bar bound to the object and hides it; nothing happens when the object has no
    /// bar.
    /// </summary>
    public void ResetBoTBar(CCCFortressEditorObjectMovable _object)
    {
        int idx = -1;
        for (int i = 0; i < m_BoTBarsObjects.Length; i++)
        {
            if (m_BoTBarsObjects[i].EditorObject == _object)
                idx = i;
        }

        if (idx >= 0)
        {
            ResetBoTBar(m_BoTBarsObjects[idx].GuiElement);
        }
    }

    /// <summary>
    /// Hides and disables the matching bar and unbinds its object, which marks it free.
    /// </summary>
    public void ResetBoTBar(CGuiElement _element)
    {
        if (_element == null)
            return;

        for (int i = 0; i < m_BoTBarsObjects.Length; i++)
        {
            if (m_BoTBarsObjects[i].GuiElement == _element)
            {
                m_BoTBarsObjects[i].GuiElement.RenderActive = false;
                m_BoTBarsObjects[i].GuiElement.Enabled = false;

                m_BoTBarsObjects[i].EditorObject = null;
            }
        }
    }

    /// <summary>
    /// Shows or hides the bar of the object without unbinding it; showing forces a reposition since
    /// the object may have moved while hidden.
    /// </summary>
    public void SetBoTBarActive(CCCFortressEditorObjectMovable _object, bool _active)
    {
        for (int i = 0; i < m_BoTBarsObjects.Length; i++)
        {
            if (m_BoTBarsObjects[i].EditorObject == _object)
            {
                if (_active)
                {
                    SetPosition(i, _object, true);
                }
                SetBoTBarActive(m_BoTBarsObjects[i], _active);
            }
        }
    }

    /// <summary>
    /// A free bar is never shown; RenderActive is only written when it changes, Enabled always.
    /// </summary>
    public void SetBoTBarActive(CCCBoTBar _barObject, bool _active)
    {
        if (_active && _barObject.EditorObject == null)
            return;

        if (_barObject.GuiElement.RenderActive != _active)
        {
            _barObject.GuiElement.RenderActive = _active;
        }

        _barObject.GuiElement.Enabled = _active;
    }

    public bool IsComponentInProcess(int _playerComponentId)
    {
        bool dummy;
        return IsComponentInProcess(_playerComponentId, out dummy);
    }

    /// <summary>
    /// True if a bar holds the component; the out flag tells whether it is an upgrade (true) or a
    /// build (false).
    /// </summary>
    public bool IsComponentInProcess(int _playerComponentId, out bool _bUpgradeProcess)
    {
        _bUpgradeProcess = false;
        for (int i = 0; i < m_BoTBarsObjects.Length; i++)
        {
            if (m_BoTBarsObjects[i].EditorObject != null && m_BoTBarsObjects[i].EditorObject.ComponentScript.ComponentFull.PlayerComponentId == _playerComponentId)
            {
                if (m_BoTBarsObjects[i].bDoUpgrade)
                {
                    _bUpgradeProcess = true;
                }
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the upgrade bar with the least time left, or null if no bar holds an upgrade; build
    /// bars are never chosen. Example: upgrade bars at 300 s and 120 s return the 120 s object.
    /// </summary>
    public CCCFortressEditorObjectMovable GetFirstFinishedProcess()
    {
        float fCurrentTime = -1;
        CCCFortressEditorObjectMovable returnObject = null;

        for (int i = 0; i < m_BoTBarsObjects.Length; i++)
        {
            if (m_BoTBarsObjects[i].EditorObject != null)
            {
                if (returnObject == null || fCurrentTime > m_BoTBarsObjects[i].Timer)
                {
                    if (m_BoTBarsObjects[i].bDoUpgrade)
                    {
                        returnObject = m_BoTBarsObjects[i].EditorObject;
                        fCurrentTime = m_BoTBarsObjects[i].Timer;
                    }
                }
            }
        }

        return returnObject;
    }

    /// <summary>
    /// Shared finishing step for builds and upgrades: frees the bar, plays the finish sound, spawns
    /// a particle effect at the object's centre and fires the tutorial trigger named after the
    /// object.
    /// </summary>
    protected void BuildComponentComplete(CCCFortressEditorObjectMovable _object)
    {
        if (_object == null)
        {
            CDralaviaDebug.LogError("Object null!");
            return;
        }

        ResetBoTBar(_object);

        if(CAudioManager.Instance != null)
            CAudioManager.Instance.Play("sfx_gui_build_over_time_fin", PlayType.LOGIC);

        // The effect is placed at the object's centre with z offset by -50.
        Vector3 pos = _object.transform.position + _object.Dimensions.m_vCenterPos + new Vector3(0, 0, -50);
        if (CCCGuiEditor.GetInstance() != null)
        {
            CCCGuiEditor.GetInstance().addDestroyable(CGameManager.InitExplosion("Particle_UpgradeDone", pos, null));
        }

        CDralaviaDebug.Log("CTutorialManager #UPGRADE_DONE#" + _object.name);
        CCCTutorialManager.ActivateTrigger("#UPGRADE_DONE#" + _object.name);
    }

    /// <summary>
    /// Id overload used when restoring; a component without a movable editor object is not
    /// upgraded.
    /// </summary>
    protected void UpgradeComponent(int _playerComponentId)
    {
        CCCFortressEditorObjectMovable obj = GetFortressEditorObj(_playerComponentId);
        if (obj != null)
        {
            UpgradeComponent(obj);
        }
    }

    /// <summary>
    /// upgrade component
    /// </summary>
    /// <param name="_object">editor object</param>
    /// <returns>editor object, with upgraded comp</returns>
    protected CCCFortressEditorObjectMovable UpgradeComponent(CCCFortressEditorObjectMovable _object)
    {
        if (_object == null)
        {
            CDralaviaDebug.LogError("Object null!");
            return null;
        }

        if (CCCGuiEditor.GetInstance() == null)
        {
            CDralaviaDebug.LogError("CCCGuiEditor null!");
            return null;
        }

        BuildComponentComplete(_object);

        // update component
        CCCFortressEditorObjectMovable returnObj = CCCFortressEditorManager.Instance.UpgradeComponent(_object, true);
        CDralaviaDebug.Log("Upgrade!");

        // show message
        if (CCCGuiEditor.GetInstance().MessageSystem != null)
        {
            string sCompName = CCCFortressManager.GetComponentName(returnObj.ComponentScript.ComponentFull.Base.Id);
            string sCompLevel = CCCFortressManager.GetComponentLevelLinear(returnObj.ComponentScript.ComponentFull).ToString();
            CCCGuiEditor.GetInstance().MessageSystem.ShowEditorGuiMessage(CDralaviaLocaManager.GetInstance().Get(44, sCompName, sCompLevel));
        }
        else
        {
            CDralaviaDebug.LogWarning("MessageSystem not exists");
        }

        // The old object's id is queued so its stored process is deleted at the end of the next
        // update.
        m_removeList.Add(_object.ComponentScript.ComponentFull.PlayerComponentId);
        return returnObj;
    }

    /// <summary>
    /// Walks the whole dictionary and requires the exact type, so objects of subclasses of the
    /// movable type are not returned.
    /// </summary>
    protected CCCFortressEditorObjectMovable GetFortressEditorObj(int _playerComponentId)
    {
        if (CCCFortressEditorManager.Instance == null || CCCFortressEditorManager.Instance.EditorObjectDict == null)
        {
            CDralaviaDebug.LogError("FortressEditor not exists!");
            return null;
        }

        foreach (KeyValuePair<int, CCCFortressEditorObject> keyValue in CCCFortressEditorManager.Instance.EditorObjectDict)
        {
            if (keyValue.Key == _playerComponentId && keyValue.Value.GetType() == typeof(CCCFortressEditorObjectMovable))
            {
                return keyValue.Value as CCCFortressEditorObjectMovable;
            }
        }
        return null;
    }

   /// <summary>
   /// Stores a new process with the current time unless one for the component already exists,
   /// creating the list on first use and marking player data dirty so it gets saved.
   /// </summary>
   protected void SaveUpgradeProcess(int _playerComponentId)
    {
        if (CGameManager.Instance.LocalPlayer.BoTProcesses != null)
        {
            foreach (CCCBoTProcess proc in CGameManager.Instance.LocalPlayer.BoTProcesses)
            {
                if (proc.PlayerComponentId == _playerComponentId)
                    return;
            }
        }

        CCCBoTProcess newProcess = new CCCBoTProcess();
        newProcess.PlayerComponentId = _playerComponentId;
        // Scaled by 10000 so CalcBoTProcesses can pass it straight to the DateTime ticks
        // constructor.
        newProcess.StartTime = CTimeManager.Instance.GetTimestamp() * 10000;

        if (CGameManager.Instance.LocalPlayer.BoTProcesses == null)
            CGameManager.Instance.LocalPlayer.BoTProcesses = new List<CCCBoTProcess>();

        CGameManager.Instance.LocalPlayer.BoTProcesses.Add(newProcess);
        CCCMemoryDB.Dirty |= DirtyFlags.PlayerData;

        CDralaviaDebug.Log("SaveUpgradeProcess playerComId: " + _playerComponentId + " startTime: " + newProcess.StartTime);

        // A non-positive id is still stored, but reported through KPI as a warning.
        if (_playerComponentId <= 0 && CCCKPIManager.Instance != null)
        {
            CCCKPIManager.Instance.AddError(CGameManager.Instance.LocalPlayer, CCCAppInfo.BundleIdentifier, CCCAppInfo.BuildNumber, CCCAppInfo.Version, "Warning Code 0x1001 (Invalid PlayerComponent): playerCompId: " + _playerComponentId);
        }
    }

    /// <summary>
    /// Deletes the first stored process for the component; nothing happens if none exists.
    /// </summary>
    protected void DeleteUpgradeProcess(int _playerComponentId)
    {
        if (CGameManager.Instance.LocalPlayer.BoTProcesses == null)
            return;

        CCCBoTProcess process = null;
        foreach (CCCBoTProcess proc in CGameManager.Instance.LocalPlayer.BoTProcesses)
        {
            if (proc.PlayerComponentId == _playerComponentId)
            {
                process = proc;
                break;
            }
        }

        if (process != null)
        {
            DeleteUpgradeProcess(process);
        }
    }

    /// <summary>
    /// Removes the given process and marks player data dirty only when it was actually in the list.
    /// </summary>
    protected void DeleteUpgradeProcess(CCCBoTProcess _process)
    {
        if (CGameManager.Instance.LocalPlayer.BoTProcesses == null)
            return;

        if (CGameManager.Instance.LocalPlayer.BoTProcesses.Contains(_process))
        {
            CGameManager.Instance.LocalPlayer.BoTProcesses.Remove(_process);
            CCCMemoryDB.Dirty |= DirtyFlags.PlayerData;
            CDralaviaDebug.Log("DeleteUpgradeProcess");
        }
    }

    /// <summary>
    /// Formats seconds with localized text 29 and keeps at most two non-zero units, largest first.
    /// Example: 90061 s (1 d 1 h 1 m 1 s) gives days and hours; 125 s gives minutes and seconds. If
    /// any number cannot be located, the exception is caught before the string is cleared and the
    /// full localized text is returned.
    /// </summary>
    public static string GetTimeString(int seconds, bool _bStaticText)
    {
        TimeSpan time = new TimeSpan((long)seconds * System.TimeSpan.TicksPerSecond);
        string timeString = CDralaviaLocaManager.GetInstance().Get(29, time.Days, time.Hours, time.Minutes, time.Seconds);
        try
        {
            int[] index = new int[4];

            // Each number is searched after the end of the previous one, so the four segments stay
            // in order even when values repeat.
            index[0] = timeString.IndexOf(time.Days.ToString(), 0);
            index[1] = timeString.IndexOf(time.Hours.ToString(), index[0] + time.Days.ToString().Length);
            index[2] = timeString.IndexOf(time.Minutes.ToString(), index[1] + time.Hours.ToString().Length);
            index[3] = timeString.IndexOf(time.Seconds.ToString(), index[2] + time.Minutes.ToString().Length);

            string[] text = new string[4];
            // Each segment runs from its number up to the next number; the days segment also takes
            // any leading text.
            text[0] = timeString.Substring(0, index[1]);
            text[1] = timeString.Substring(index[1], index[2] - index[1]);
            text[2] = timeString.Substring(index[2], index[3] - index[2]);
            text[3] = timeString.Substring(index[3]);

            int out_count = 0;
            timeString = string.Empty;
            if (time.Days > 0)
            {
                timeString += text[0];
                out_count += 1;
            }

            if (time.Hours > 0)
            {
                timeString += text[1];
                out_count += 1;
            }

            // if days visible then never display more then 2 digits                        
            if (time.Minutes > 0 && out_count < 2)
            {
                timeString += text[2];
                out_count += 1;
            }

            // if days visible then never display more then 2 digits    
            if (time.Seconds > 0 || _bStaticText == false)
            {
                if (out_count < 2)
                {
                    timeString += text[3];
                    out_count += 1;
                }
            }
        }
        catch (Exception ex)
        {
            CDralaviaDebug.LogWarning("GetTimeString error: " + ex.Message);
        }

        return timeString;
    }

    /// <summary>
    /// Premium price of finishing the next-level upgrade instantly from the start: the time-based
    /// price plus the ingame cost converted to premium; a missing collection counts as no ingame
    /// cost.
    /// </summary>
    public static int GetUpgradeInstantRCValue_Direct(CCCBaseComponent _oldComp)
    {
        CCCInventoryCollection inventoryCollection = CCCInventoryManager.Instance.GetCollection(GeneralobjectCategory.CCCEditableComponent, _oldComp.NextLevelLinearId);
        int vcConvertValue = 0;
        if (inventoryCollection != null)
        {
            vcConvertValue = inventoryCollection.ShopItem.IngameCost;
        }
        return GetUpgradeInstantRCValue(_oldComp) + CGameManager.Instance.GetConvertCurrencyValue(vcConvertValue);
    }

    /// <summary>
    /// Time-based premium price for the next level's full duration; 0 when the collection is
    /// missing.
    /// </summary>
    public static int GetUpgradeInstantRCValue(CCCBaseComponent _oldComp)
    {
        CCCInventoryCollection inventoryCollection = CCCInventoryManager.Instance.GetCollection(GeneralobjectCategory.CCCEditableComponent, _oldComp.NextLevelLinearId);
        if (inventoryCollection == null)
        {
            CDralaviaDebug.LogError("getcollection error");
            return 0;
        }
        
        return GetUpgradeInstantRCValue(inventoryCollection.ShopItem.Amount);
    }

    /// <summary>
    /// Piecewise linear price by seconds left: up to 60 s costs 1, rising to 20 at one hour, 260 at
    /// one day and 1000 at seven days. Example: 1800 s gives 19/3540 x 1740 + 1 = 10.34, rounded to
    /// 10.
    /// </summary>
    public static int GetUpgradeInstantRCValue(float _time)
    {
        if (_time == 0)
            return 0;

        if (_time > 0 && _time <= 60)
            return 1;

        if (_time > 60 && _time <= 3600)
            return Mathf.RoundToInt((19.0f / 3540.0f) * (_time - 60.0f) + 1);

        if (_time > 3600 && _time <= 86400)
            return Mathf.RoundToInt((240.0f / 82800.0f) * (_time - 3600.0f) + 20);

        return Mathf.RoundToInt((740.0f / 518400.0f) * (_time - 86400.0f) + 260);
    }

    /// <summary>
    /// Prices finishing the object's running process from its remaining timer; out is false and the
    /// price 0 when no bar holds the object or its time is up.
    /// </summary>
    public int GetUpgradeInstantRCValue_InProcess(CCCFortressEditorObjectMovable _obj, out bool _checkInProcess)
    {
        if (_obj == null)
        {
            _checkInProcess = false;
            return 0;
        }

        CDralaviaDebug.Log("InstantRCValue_InProcess: " + _obj.ComponentScript.ComponentFull.GameObjectName);

        float time = -1;
        int i = 0;
        for (; i < m_BoTBarsObjects.Length; i++)
        {
            if (m_BoTBarsObjects[i].EditorObject == _obj)
            {
                time = m_BoTBarsObjects[i].Timer;
                break;
            }
        }

        if (time <= 0)
        {
            _checkInProcess = false;
            return 0;
        }

        int returnVal = GetUpgradeInstantRCValue(time);
        _checkInProcess = true;
        return returnVal;
    }

    /// <summary>
    /// Finishes the upgrade closest to completion, if any.
    /// </summary>
    public bool TryFinishProcess()
    {
        CCCFortressEditorObjectMovable firstFinishedProcess = GetFirstFinishedProcess();
        return TryFinishProcess(firstFinishedProcess);
    }

    /// <summary>
    /// Builds cannot be bought out; for an upgrade the remaining-time price is charged in premium
    /// currency and the upgrade completes immediately.
    /// </summary>
    public bool TryFinishProcess(CCCFortressEditorObjectMovable _obj)
    {
        if (_obj == null)
        {
            return false;
        }

        int i;
        for (i = 0; i < m_BoTBarsObjects.Length; i++)
        {
            if (m_BoTBarsObjects[i].EditorObject == _obj && m_BoTBarsObjects[i].bDoUpgrade == false)
                return false;
        }

        bool dummy;
        int rcValue = GetUpgradeInstantRCValue_InProcess(_obj, out dummy);

        // Only premium currency is checked here, since the remaining-time price has no ingame
        // part.
        if (CGameManager.Instance.CheckBuyConditions(rcValue, 0))
        {
            CGameManager.Instance.PremiumCoins -= rcValue;
            CCCFortressEditorObjectMovable upgradeObj = UpgradeComponent(_obj);
            if (CCCKPIManager.Instance != null)
            {
                CCCKPIManager.Instance.AddUpgradeFinish(CGameManager.Instance.LocalPlayer, GeneralobjectCategory.CCCEditableComponent, upgradeObj.ComponentScript.ComponentFull.Base.Id, rcValue, 0, _obj.ComponentScript.ComponentFull.Base.Id);
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Opens the "finish now" popup with the current price; logs an error instead when the object
    /// has no running process.
    /// </summary>
    public static void ShowFinishRunningUpgradeRequester(CCCFortressEditorObjectMovable _obj)
    {
        string sCompName = CCCFortressManager.Instance.GetFortressObjectName(_obj);
        bool checkInProcess;
        int rcValue = Instance.GetUpgradeInstantRCValue_InProcess(_obj, out checkInProcess);
        if (checkInProcess)
        {
            CCCPopupCurrencyRequest.ShowInfo(CCCGuiEditor.m_IdentResultUpgradeFinish, CDralaviaLocaManager.GetInstance().Get(36), CDralaviaLocaManager.GetInstance().Get(37, sCompName, rcValue.ToString()), true, rcValue, 0);
        }
        else
        {
            CDralaviaDebug.LogError("upgrade process not found");
        }

    }

    /// <summary>
    /// On confirm the purchase is attempted and the popup closed; the popup is closed even if the
    /// player cannot afford it.
    /// </summary>
    public static void HandleFinishRunningUpgradeRequesterResult(bool _requesterResult, CCCFortressEditorObjectMovable _obj)
    {
        if (_requesterResult)
        {
            Instance.TryFinishProcess(_obj);
            CCCBuildOverTimeManager.CloseGuiPopup();
        }
    }

    /// <summary>
    /// With a free worker, offers the instant upgrade alone; otherwise offers to finish the
    /// earliest upgrade as well for the sum of both prices, or shows the maximum-reached popup when
    /// only builds are running.
    /// </summary>
    public static void ShowInstantUpgradeRequester(CCCFortressEditorObjectMovable _obj)
    {
        if (_obj == null)
        {
            CDralaviaDebug.LogError("ShowInstantUpgradeRequester: object is null");
            return;
        }

        string sCompName = CCCFortressManager.Instance.GetFortressObjectName(_obj);
        int rcValue = GetUpgradeInstantRCValue_Direct(_obj.ComponentScript.ComponentFull.Base);

        if (Instance.IsBoTBarFree())
        {
            CCCPopupCurrencyRequest.ShowInfo(CCCGuiEditor.m_IdentResultInstantUpgrade, CDralaviaLocaManager.GetInstance().Get(31), CDralaviaLocaManager.GetInstance().Get(32, sCompName, rcValue), true, rcValue, 0);
        }
        else
        {
            CCCFortressEditorObjectMovable firstFinishedProcess = Instance.GetFirstFinishedProcess();
            if (firstFinishedProcess != null)
            {
                bool dummy;
                int inProcessRCValue = Instance.GetUpgradeInstantRCValue_InProcess(firstFinishedProcess, out dummy);
                string associatedCompName = CCCFortressManager.Instance.GetFortressObjectName(firstFinishedProcess);
                if (dummy)
                {
                    CCCPopupCurrencyRequest.ShowInfo(CCCGuiEditor.m_IdentResultInstantUpgradeAndNoWorker, CDralaviaLocaManager.GetInstance().Get(33), CDralaviaLocaManager.GetInstance().Get(48, associatedCompName), true, rcValue + inProcessRCValue, 0);
                }
            }
            else
            {
                CCCPopupRequester.ShowInfo("MaxBuy", CDralaviaLocaManager.GetInstance().Get(33), CDralaviaLocaManager.GetInstance().Get(52));
            }
        }
    }

    /// <summary>
    /// The combined price is checked up front, but paid in two steps: the running upgrade is bought
    /// out first, which frees a bar, then HandleInstantUpgradeRequesterResult pays for and performs
    /// the instant upgrade.
    /// </summary>
    public static void HandleInstantUpgradeAndNoWorkerRequesterResult(bool _requesterResult, CCCFortressEditorObjectMovable _obj)
    {
        if (_requesterResult)
        {
            CCCFortressEditorObjectMovable firstFinishedProcess = Instance.GetFirstFinishedProcess();
            if (firstFinishedProcess != null)
            {
                bool dummy;
                int inProcessRCValue = Instance.GetUpgradeInstantRCValue_InProcess(firstFinishedProcess, out dummy);
                int instRCValue = GetUpgradeInstantRCValue_Direct(_obj.ComponentScript.ComponentFull.Base);

                if (dummy && CGameManager.Instance.CheckBuyConditions(inProcessRCValue + instRCValue, 0))
                {
                    CGameManager.Instance.PremiumCoins -= inProcessRCValue;
                    CCCFortressEditorObjectMovable upgradedProcess = Instance.UpgradeComponent(firstFinishedProcess);
                    if (CCCKPIManager.Instance != null)
                    {
                        CCCKPIManager.Instance.AddUpgradeFinish(CGameManager.Instance.LocalPlayer, GeneralobjectCategory.CCCEditableComponent, upgradedProcess.ComponentScript.ComponentFull.Base.Id, inProcessRCValue, 0, _obj.ComponentScript.ComponentFull.Base.Id);
                    }
                    HandleInstantUpgradeRequesterResult(_requesterResult, _obj);
                }
            }
        }
    }

    /// <summary>
    /// Recomputes the price rather than trusting the popup, charges it only if affordable, upgrades
    /// the object and closes the popup.
    /// </summary>
    public static void HandleInstantUpgradeRequesterResult(bool _requesterResult, CCCFortressEditorObjectMovable _obj)
    {
        if (_requesterResult)
        {
            string sCompName = CCCFortressManager.Instance.GetFortressObjectName(_obj);
            int rcValue = GetUpgradeInstantRCValue_Direct(_obj.ComponentScript.ComponentFull.Base);

            if (CGameManager.Instance.CheckBuyConditions(rcValue, 0))
            {
                CGameManager.Instance.PremiumCoins -= rcValue;
                CCCFortressEditorObjectMovable upgradeObj = Instance.UpgradeComponent(_obj);
                if (CCCKPIManager.Instance != null)
                {
                    CCCKPIManager.Instance.AddUpgradeInstant(CGameManager.Instance.LocalPlayer, GeneralobjectCategory.CCCEditableComponent, upgradeObj.ComponentScript.ComponentFull.Base.Id, rcValue, 0, _obj.ComponentScript.ComponentFull.Base.Id);
                }
                CCCBuildOverTimeManager.CloseGuiPopup();
                if(CAudioManager.Instance != null)
                    CAudioManager.Instance.Play("sfx_gui_menu_pay_build_time", PlayType.LOGIC);
            }
        }
    }

    /// <summary>
    /// -1 means money is not short, so only the worker popup is shown.
    /// </summary>
    public static void ShowNoWorkerUpgradeRequester()
    {
        ShowNoWorkerUpgradeRequester(-1);
    }

    /// <summary>
    /// The saved buy action is repeated later by DoBuyAction. With a cost given, the shortfall is
    /// added to the price in converted premium; example: cost 500, coins 350, shortfall 150 in
    /// ingame currency. With no upgrade running, the saved action is cancelled and the
    /// maximum-reached popup shown.
    /// </summary>
    public static void ShowNoWorkerUpgradeRequester(int _vcCosts)
    {
        CGameManager.SetBuyActionSavedForConvertResult(BuyItemType.UpgradeComponent);
        CCCFortressEditorObjectMovable firstFinishedProcess = Instance.GetFirstFinishedProcess();
        if (firstFinishedProcess != null)
        {
            bool dummy;
            int rcValue = Instance.GetUpgradeInstantRCValue_InProcess(firstFinishedProcess, out dummy);
            if (dummy)
            {
                string sCompName = CCCFortressManager.Instance.GetFortressObjectName(firstFinishedProcess);
                if (_vcCosts < 0)
                {
                    CCCPopupCurrencyRequest.ShowInfo(CCCGuiEditor.m_IdentResultNoWorkerUpgrade, CDralaviaLocaManager.GetInstance().Get(33), CDralaviaLocaManager.GetInstance().Get(34, sCompName), true, rcValue, 0);
                }
                else
                {
                    int vcMissing = _vcCosts - CGameManager.Instance.IngameCoins;
                    CCCPopupCurrencyRequest.ShowInfo(CCCGuiEditor.m_IdentResultNoMoneyAndNoWorkerUpgrade, CDralaviaLocaManager.GetInstance().Get(33), CDralaviaLocaManager.GetInstance().Get(46, sCompName, vcMissing), true, rcValue + CGameManager.Instance.GetConvertCurrencyValue(vcMissing), 0);
                }
            }
        }
        else
        {
            HandleNoWorkerUpgradeRequesterResult(false);
            CCCPopupRequester.ShowInfo("MaxBuy", CDralaviaLocaManager.GetInstance().Get(33), CDralaviaLocaManager.GetInstance().Get(52));
        }
    }

    /// <summary>
    /// Money-and-worker case: the missing ingame currency for the next level is converted first,
    /// and only if that succeeds is the worker freed and the saved upgrade repeated.
    /// </summary>
    public static void HandleNoWorkerUpgradeRequesterResult(bool _requesterResult, CCCFortressEditorObjectMovable _obj)
    {
        if (_obj == null)
        {
            CDralaviaDebug.LogError("HandleNoVcAndNoWorker: EditorObject Error");
            return;
        }

        if (_requesterResult)
        {
            CCCInventoryCollection invColl = CCCInventoryManager.Instance.GetCollection(GeneralobjectCategory.CCCEditableComponent, _obj.ComponentScript.ComponentFull.Base.NextLevelLinearId);
            int missing_vc = invColl.ShopItem.IngameCost - CGameManager.Instance.IngameCoins;
            if (CCCPopupNotEnoughCurrency.TryConvertRcInVc_General(missing_vc) == true)
            {
                HandleNoWorkerUpgradeRequesterResult(_requesterResult);
            }
        }
        else
        {
            HandleNoWorkerUpgradeRequesterResult(false);
        }
    }

    /// <summary>
    /// Finishes the earliest upgrade and then runs the saved buy action; the buy action runs
    /// whether or not the finish succeeded.
    /// </summary>
    public static void HandleNoWorkerUpgradeRequesterResult(bool _requesterResult)
    {
        if (_requesterResult)
        {
            Instance.TryFinishProcess();
            CGameManager.DoBuyAction();
            CCCBuildOverTimeManager.CloseGuiPopup();
        }
        else
        {
            CGameManager.CancelBuyAction();
        }
    }

    public static void ShowNoWorkerBuyRequester(CCCFortressEditorObjectMovable _buyObj)
    {
        ShowNoWorkerBuyRequester(_buyObj, -1);
    }

    /// <summary>
    /// Same flow as the upgrade variant, but the saved action is a component purchase and an
    /// unpriceable process is logged as an error.
    /// </summary>
    public static void ShowNoWorkerBuyRequester(CCCFortressEditorObjectMovable _buyObj, int _vcCosts)
    {
        CGameManager.SetBuyActionSavedForConvertResult(BuyItemType.BuyComponent, _buyObj);
        CCCFortressEditorObjectMovable firstFinishedProcess = Instance.GetFirstFinishedProcess();
        if (firstFinishedProcess != null)
        {
            string sCompName = CCCFortressManager.Instance.GetFortressObjectName(firstFinishedProcess);
            bool dummy;
            int rcValue = Instance.GetUpgradeInstantRCValue_InProcess(firstFinishedProcess, out dummy);
            if (dummy)
            {
                if (_vcCosts < 0)
                {
                    CCCPopupCurrencyRequest.ShowInfo(CCCGuiEditor.m_IdentResultNoWorkerBuy, CDralaviaLocaManager.GetInstance().Get(33), CDralaviaLocaManager.GetInstance().Get(35, sCompName), true, rcValue, 0);
                }
                else
                {
                    int vcMissing = _vcCosts - CGameManager.Instance.IngameCoins;
                    CCCPopupCurrencyRequest.ShowInfo(CCCGuiEditor.m_IdentResultNoMoneyAndNoWorkerBuy, CDralaviaLocaManager.GetInstance().Get(33), CDralaviaLocaManager.GetInstance().Get(45, sCompName, vcMissing), true, rcValue + CGameManager.Instance.GetConvertCurrencyValue(vcMissing), 0);
                }
            }
            else
            {
                CDralaviaDebug.LogError("Get BoT process Error");
            }
        }
        else
        {
            HandleNoWorkerBuyRequesterResult(false);
            CCCPopupRequester.ShowInfo("MaxBuy", CDralaviaLocaManager.GetInstance().Get(33), CDralaviaLocaManager.GetInstance().Get(52));
        }
    }

    /// <summary>
    /// Unlike the upgrade variant, the saved buy runs only when the earliest upgrade was actually
    /// finished; otherwise it is cancelled.
    /// </summary>
    public static void HandleNoWorkerBuyRequesterResult(bool _requesterResult)
    {
        if (_requesterResult)
        {
            if (Instance.TryFinishProcess())
            {
                CGameManager.DoBuyAction();
            }
            else
            {
                CGameManager.CancelBuyAction();
            }
        }
        else
        {
            CGameManager.CancelBuyAction();
        }
    }

    /// <summary>
    /// Uses the item's own collection rather than the next level, since this is a purchase; a
    /// failed conversion cancels the saved buy through the false result.
    /// </summary>
    public static void HandleNoVcAndNoWorkerBuyRequesterResult(bool _requesterResult, CCCFortressEditorObjectMovable _obj)
    {
        if (_obj == null)
        {
            CDralaviaDebug.LogError("HandleNoVcAndNoWorker: EditorObject Error");
            return;
        }

        if (_requesterResult)
        {
            CCCInventoryCollection invColl = CCCInventoryManager.Instance.GetCollection(GeneralobjectCategory.CCCEditableComponent, _obj.ComponentScript.ComponentFull.Id);
            int missing_vc = invColl.ShopItem.IngameCost - CGameManager.Instance.IngameCoins;
            HandleNoWorkerBuyRequesterResult(CCCPopupNotEnoughCurrency.TryConvertRcInVc_General(missing_vc));
        }
        else
        {
            HandleNoWorkerBuyRequesterResult(false);
        }
    }

    /// <summary>
    /// Opens a yes/no popup; the object to cancel comes with the result in
    /// HandleCancelUpgradeRequesterResult.
    /// </summary>
    public static void ShowCancelUpgradeRequester()
    {
        CCCPopupRequester.ShowRequest(CCCGuiEditor.m_IdentResultUpgradeCancel, CDralaviaLocaManager.GetInstance().Get(49), CDralaviaLocaManager.GetInstance().Get(47));
    }

    /// <summary>
    /// Confirming frees the object's bar and queues its stored process for deletion, so the process
    /// ends without completing.
    /// </summary>
    public static void HandleCancelUpgradeRequesterResult(bool _requesterResult, CCCFortressEditorObjectMovable _obj)
    {
        if (_obj == null)
        {
            CDralaviaDebug.LogError("HandleCancelUpgradeRequesterResult: object is null");
            return;
        }
        if (_requesterResult)
        {
            CCCBuildOverTimeManager.Instance.HandleDeletedObject(_obj);
            CCCBuildOverTimeManager.CloseGuiPopup();
        }
    }

    /// <summary>
    /// Saves the purchase for later execution and shows a confirmation popup with both prices; the
    /// result comes back to HandleBuyRequesterResult.
    /// </summary>
    public static void ShowBuyRequester(CCCFortressEditorObjectMovable _buyObj, int _PremiumCost, int _IngameCost, string _objName)
    {
        if (_buyObj == null)
        {
            CDralaviaDebug.LogError("ShowBuyBuffRequester: BuyObject Error");
            return;
        }

        CGameManager.SetBuyActionSavedForConvertResult(BuyItemType.BuyComponent, _buyObj);
        CCCPopupCurrencyRequest.ShowInfo(CCCGuiEditor.m_IdentResultBuyRequester, CDralaviaLocaManager.GetInstance().Get(9003), CDralaviaLocaManager.GetInstance().Get(1001089, _objName), false, _PremiumCost, _IngameCost);
    }

    /// <summary>
    /// Runs or discards the buy action saved by the last Show method.
    /// </summary>
    public static void HandleBuyRequesterResult(bool _requesterResult)
    {
        if (_requesterResult)
        {
            CGameManager.DoBuyAction();
        }
        else
        {
            CGameManager.CancelBuyAction();
        }
    }

    /// <summary>
    /// Same as ShowBuyRequester but saves a buff purchase; both share the buy-requester identifier.
    /// </summary>
    public static void ShowBuyBuffRequester(CCCFortressEditorBuff _buyObj, int _PremiumCost, int _IngameCost, string _objName)
    {
        if (_buyObj == null)
        {
            CDralaviaDebug.LogError("ShowBuyBuffRequester: BuyObject Error");
            return;
        }

        CGameManager.SetBuyActionSavedForConvertResult(BuyItemType.BuyBuff, _buyObj);
        CCCPopupCurrencyRequest.ShowInfo(CCCGuiEditor.m_IdentResultBuyRequester, CDralaviaLocaManager.GetInstance().Get(9003), CDralaviaLocaManager.GetInstance().Get(1001089, _objName), false, _PremiumCost, _IngameCost);
    }
    #endregion
}
