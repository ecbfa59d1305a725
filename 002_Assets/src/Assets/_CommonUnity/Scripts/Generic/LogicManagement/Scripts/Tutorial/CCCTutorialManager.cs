/*
 * Runs the game's scripted tutorials: a linear base tutorial, stepped through by index, and a set
 * of independent additional tutorials, both built from an XML definition file. Logic-manager
 * events and strings fired from other code become triggers that open tutorial popups, advance or
 * end the base tutorial, and close additional ones. Button presses and named actions are filtered
 * through whichever tutorial popup is showing. Progress, the state of the additional tutorials and
 * a pending trigger are written to a versioned local data block and reloaded, with version-1 data
 * migrated to the version-2 layout. Triggers and updates are ignored until UnblockTutorials is
 * called.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using UnityEngine;

/// <summary>
/// Hooks into the logic manager as a listener and into GUI buttons as a filter, but only while some
/// tutorial work is left when the manager is added.
/// </summary>
public class CCCTutorialManager : CDralaviaManagerBase, IGuiButtonFilter, ILogicManagerListener {
    #region Members
    //#################################################################################
    //       CCCTutorialManager
    //#################################################################################
    private static CCCTutorialManager m_Instance;
    /// <summary>
    /// Cached entry of m_Tutorials for m_CurrentTutorialIdx; null once the base tutorial is over.
    /// </summary>
    private CCCTutorial m_CurrentTutorial = null;
    /// <summary>
    /// Key into m_Tutorials, or -1 once the base tutorial is finished; any value of 0 or more keeps
    /// saving through CCCMemoryDB disabled after loading.
    /// </summary>
    private int m_CurrentTutorialIdx = 0;
    /// <summary>
    /// Filled by QueueTrigger and drained one entry per update; while it holds entries, buttons are
    /// refused when no base tutorial is running.
    /// </summary>
    private Queue<string> m_TriggerQueue = new Queue<string>(4);
    /// <summary>
    /// A trigger that was held back or consumed by an additional tutorial and is replayed on the
    /// next update; it is persisted so the replay survives a restart.
    /// </summary>
    private string m_PendingTrigger = string.Empty;
    /// <summary>
    /// Additional tutorials keyed by their Identifier, the same key written into the save data.
    /// </summary>
    private Dictionary<int, CCCTutorialAdditional> m_AdditionalTutorials = new Dictionary<int, CCCTutorialAdditional>(16);
    /// <summary>
    /// Base tutorials keyed by their Idx attribute value; keys need not be contiguous (see
    /// CheckTutorialIndex).
    /// </summary>
    private Dictionary<int, CCCTutorial> m_Tutorials = new Dictionary<int, CCCTutorial>(16);
    /// <summary>
    /// Stored as the block version on write; LoadState picks the read path from it.
    /// </summary>
    private static readonly int m_CurrentDataVersion = 2;
    /// <summary>
    /// Block type key used both for reading and for writing the tutorial state in local storage.
    /// </summary>
    private const byte m_TutorialDataType = 13;
    private static bool m_bTraining = false;
    private static TrainingType m_bTrainingType = TrainingType.NONE;
    /// <summary>
    /// True only while this manager itself has set Time.timeScale to 0, so SetPause changes the
    /// time scale on transitions only.
    /// </summary>
    private bool m_bPause = false;
    private bool m_bDirty = false;
    private bool m_HideCurrentWindow = false;
    /// <summary>
    /// Starts true, so nothing reacts to logic events or triggers until UnblockTutorials clears it.
    /// </summary>
    private bool m_UpdatesBlocked = true;
    /// <summary>
    /// Set to 2 when an additional popup lets a button through; each update lowers it by one, and
    /// while above zero ButtonAllowed refuses buttons if no base tutorial is running, so for two
    /// updates no other button gets through.
    /// </summary>
    private int m_ButtonsForbidden = 0; //If the Tutorial or Popup freezed the buttons and this was the last frame, we give the user extra one frame to use the buttons for better UX.
    private Action<int> m_OnTutorialListener;
    private Action<int> m_OnAdditionalTutorialDone;
    #endregion
    #region PublicFields
    public static CCCTutorialManager Instance {
        get {
            return m_Instance;
        }
    }
    public List<CCCTutorialAdditional> AdditionalTutorials {
        get {
            // Returns a new list on every call, so adding to or removing from it does not change
            // the dictionary.
            List<CCCTutorialAdditional> ret = new List<CCCTutorialAdditional>(m_AdditionalTutorials.Values);
            return ret;
        }
    }
    public List<CCCTutorial> Tutorials {
        get {
            List<CCCTutorial> ret = new List<CCCTutorial>(m_Tutorials.Values);
            return ret;
        }
    }
    private bool HideCurrentWindow {
        get {
            return m_HideCurrentWindow;
        }
        set {
            if (m_HideCurrentWindow != value) {
                // Logs only on an actual change, so repeated sets of the same value stay quiet.
                Debug.LogWarning("Set HideCurrentWindow to " + value);
            }
            m_HideCurrentWindow = value;
        }
    }
    public Action<int> OnTutorialListener {
        get {
            return m_OnTutorialListener;
        }
        set {
            m_OnTutorialListener = value;
        }
    }

    public Action<int> OnAddtionalTutorialDone {
        get {
            return m_OnAdditionalTutorialDone;
        }
        set {
            m_OnAdditionalTutorialDone = value;
        }
    }
    public bool Dirty {
        get {
            return m_bDirty;
        }
        set {
            m_bDirty = value;
        }
    }
    public static bool Training {
        get {
            return m_bTraining;
        }
        set {
            m_bTraining = value;
        }
    }
    public static TrainingType TrainingType {
        get {
            return m_bTrainingType;
        }
        set {
            m_bTrainingType = value;
        }
    }
    public CCCTutorial CurrentTutorial {
        get {
            return m_CurrentTutorial;
        }
    }
    #endregion
    /// <summary>
    /// Version-2 layout: current index, the additional tutorials block, then the pending trigger;
    /// DeSerialize_V2 reads the fields back in exactly this order.
    /// </summary>
    public void Serialize(MemoryStream _ms) {
        CUtils.WriteToStream(_ms, m_CurrentTutorialIdx);
        SerializeAdditionalTutorials(_ms);
        CUtils.WriteToStream(_ms, m_PendingTrigger);
    }

    private void SerializeAdditionalTutorials(MemoryStream _ms) {
        // Count first, then identifier and payload per tutorial, so a reader can skip entries
        // whose identifier it no longer knows.
        CUtils.WriteToStream(_ms, m_AdditionalTutorials.Count); //Write Active Tutorial Count

        //Write Nonempty Tutorials
        List<CCCTutorialAdditional> tutorials = new List<CCCTutorialAdditional>(m_AdditionalTutorials.Values);
        for (int i = 0; i < tutorials.Count; i++) {
            CUtils.WriteToStream(_ms, tutorials[i].Identifier);
            tutorials[i].Serialize(_ms);
        }
    }

    /// <summary>
    /// Version-1 data carries no pending trigger and no identifiers.
    /// </summary>
    public void DeSerialize_V1(MemoryStream _ms) {
        m_CurrentTutorialIdx = CUtils.ReadFromStreamInt(_ms);
        DeSerializeAdditionalTutorials_V1(_ms);
    }

    public void DeSerialize_V2(MemoryStream _ms) {
        m_CurrentTutorialIdx = CUtils.ReadFromStreamInt(_ms);
        DeSerializeAdditionalTutorials_V2(_ms);
        m_PendingTrigger = CUtils.ReadFromStreamString(_ms);
    }

    private void DeSerializeAdditionalTutorials_V1(MemoryStream _ms) {

        //AdditionalTutorials
        List<CCCTutorialAdditional> tutorials = new List<CCCTutorialAdditional>(m_AdditionalTutorials.Values);
        // Entries are matched by position only, so this relies on the dictionary holding the same
        // tutorials in the same enumeration order as when the data was written.
        for (int i = 0; i < tutorials.Count; i++) {
            tutorials[i].DeSerialize_V1(_ms);
        }
    }

    private void DeSerializeAdditionalTutorials_V2(MemoryStream _ms) {
        int amount = CUtils.ReadFromStreamInt(_ms);
        for (int i = 0; i < amount; i++) {
            int identifier = CUtils.ReadFromStreamInt(_ms);
            // Identifiers that no longer exist in the XML are skipped with Skip_V2 so the stream
            // stays aligned for the following entries and the pending trigger.
            CCCTutorialAdditional tut = GetAdditionalTutorial(identifier);
            if (tut != null) {
                tut.DeSerialize_V2(_ms);
            } else {
                CCCTutorialAdditional.Skip_V2(_ms);
            }
        }
    }
    /// <summary>
    /// Returns null for an unknown identifier instead of throwing.
    /// </summary>
    private CCCTutorialAdditional GetAdditionalTutorial(int _Identifier) {
        if (m_AdditionalTutorials != null) {
            CCCTutorialAdditional tmp = null;
            m_AdditionalTutorials.TryGetValue(_Identifier, out tmp);

            return tmp;
        }
        return null;
    }

    protected override void OnApplicationFocus(bool _Focus) {
        // Saves when the application loses focus, as long as saving is currently allowed.
        if (!_Focus && CCCMemoryDB.SaveAllowed) {
            SerializeManager();
        }
    }
    public void SaveState() {
        SerializeManager();
    }

    private void SerializeManager() {
        // Writes only when something has marked the state dirty and saving is allowed; during a
        // running base tutorial LoadState has disabled saving, so most calls write nothing.
        if (m_bDirty && CCCMemoryDB.SaveAllowed) {
            MemoryStream ms = new MemoryStream();
            Serialize(ms);
            CCCLocalDataStorage.Instance.WriteDataBlock(m_TutorialDataType, ms.ToArray(), (int)ms.Length,
                                                                m_CurrentDataVersion);
            m_bDirty = false;
        }
    }

    public int GetCurrentTutorialIdx() {
        return m_CurrentTutorialIdx;
    }

    /// <summary>
    /// Persists through SaveState, which writes only if Dirty is already set and saving is allowed.
    /// </summary>
    public void SetCurrentTutorialIdx(int _Idx) {
        m_CurrentTutorialIdx = _Idx;
        SaveState();
    }

    /// <summary>
    /// Rebuilds both tutorial dictionaries from XML and then overlays saved progress; with no block
    /// or an empty block, fresh initial data is created and saved.
    /// </summary>
    public void LoadState() {
        byte dataType = m_TutorialDataType;
        byte[] data = CCCLocalDataStorage.Instance.GetDataBlock(dataType, false);
        int version = CCCLocalDataStorage.Instance.GetDataBlockVersion(dataType);
        if (data != null && data.Length > 0) {
            MemoryStream ms = new MemoryStream(data);
            // A version other than 0, 1 or 2 matches no case, leaving the dictionaries and index
            // as they were before the call.
            switch (version) {
                case 0:
                    CreateInitialData();
                    break;

                case 1:
                    // Version 1 is first read against the old definition file so the positional V1
                    // layout lines up with its tutorials.
                    CreateTutorials(CSingleton<CDralaviaFileLoader>.GetInstance().GetAbsoluteResourcesPath() + "Xml/tutorials.xml");
                    DeSerialize_V1(ms);
                    m_bDirty = true;
                    SaveState();

                    // Re-encodes the just-loaded state in the V2 layout in memory, then reloads
                    // the new definition file (which clears both dictionaries) and reads it back,
                    // so state carries over by identifier and unknown identifiers are skipped.
                    MemoryStream migrated = new MemoryStream();
                    Serialize(migrated);
                    // Rewind needed because Serialize leaves the position at the end of the
                    // stream.
                    migrated.Position = 0;
                    CreateTutorials(CSingleton<CDralaviaFileLoader>.GetInstance().GetAbsoluteResourcesPath() + "Xml/tutorials_v2.xml");
                    DeSerialize_V2(migrated);
                    break;

                case 2:
                    CreateTutorials(CSingleton<CDralaviaFileLoader>.GetInstance().GetAbsoluteResourcesPath() + "Xml/tutorials_v2.xml");
                    DeSerialize_V2(ms);
                    break;
            }
        } else {
            CreateInitialData();
        }

        // Saving stays blocked for as long as the base tutorial is unfinished;
        // ActivateTutorial(false), the end-button path and SetBaseDone turn it back on.
        if (m_CurrentTutorialIdx >= 0) {
            CCCMemoryDB.SaveAllowed = false;
        } else {
            CCCMemoryDB.SaveAllowed = true;
        }
    }

    /// <summary>
    /// Starts the base tutorial at index 0 and forces one save so the block exists for later loads.
    /// </summary>
    private void CreateInitialData() {
        CreateTutorials(CSingleton<CDralaviaFileLoader>.GetInstance().GetAbsoluteResourcesPath() + "Xml/tutorials_v2.xml");
        m_CurrentTutorialIdx = 0;
        m_bDirty = true;
        SaveState();
    }

    protected override void OnAddManager() {
        // The instance must be set before LoadState, because code reached from there can read
        // Instance.
        m_Instance = this;
        base.OnAddManager();
        LoadState();
        // When the base tutorial is done and every additional one is solved, no listener or button
        // filter is registered, so later triggers reach this manager only through the static
        // ActivateTrigger.
        if (m_CurrentTutorialIdx >= 0 || !AdditionalTutorialsSolved()) {
            CLogicManager.Instance.AddListener(this);
            CGuiButton.AddButtonFilter(this, 0);
            if (m_CurrentTutorialIdx >= 0) {
                // Throws if the saved index is not a key defined in the XML.
                m_CurrentTutorial = m_Tutorials[m_CurrentTutorialIdx];
            }
        }
    }

    /// <summary>
    /// True only if every active additional tutorial passes its end-of-line trigger check and is
    /// afterwards neither active nor showing a popup; inactive or null entries are ignored, and an
    /// empty set counts as solved.
    /// </summary>
    protected bool AdditionalTutorialsSolved() {
        bool ret = true;
        List<CCCTutorialAdditional> addTutorials = new List<CCCTutorialAdditional>(m_AdditionalTutorials.Values);
        for (int i = 0; i < addTutorials.Count; i++) {
            if (addTutorials[i] != null && addTutorials[i].Active) {
                // Uses &= rather than returning early, so every active tutorial is checked even
                // after one fails.
                ret &= addTutorials[i].CheckTriggers(string.Empty, CCCTutorial.ETriggerType.EOL);
                ret &= !addTutorials[i].Active;
                ret &= !addTutorials[i].PopupActive;
            }
        }

        return ret;
    }

    protected override void OnRemoveManager() {
        base.OnRemoveManager();
        if (CLogicManager.Instance != null) {
            CLogicManager.Instance.RemoveListener(this);
        }
        CGuiButton.RemoveButtonFilter(this);
        m_Instance = null;
    }

    protected override void OnUpdateManager(float aTimeElapsed) {
        base.OnUpdateManager(aTimeElapsed);

        // Counted down even while updates are blocked, so the button grace period always runs out.
        if (m_ButtonsForbidden > 0) {
            m_ButtonsForbidden--;
        }

        if (m_UpdatesBlocked) {
            return;
        }

        // At most one queued trigger per update; hiding the window waits until the queue is empty
        // so a queued trigger can still reopen it.
        if (m_TriggerQueue.Count > 0) {
            ActivateTrigger_(m_TriggerQueue.Dequeue());
        } else if (HideCurrentWindow) {
            HideCurrentWindowIfAny();
            HideCurrentWindow = false;
        }

        // Replays the held trigger; if the additional popup is still open, ActivateTrigger_ stores
        // it again, so it is retried on every update until that popup closes.
        if (!string.IsNullOrEmpty(m_PendingTrigger)) {
            string trigger = m_PendingTrigger;
            m_PendingTrigger = string.Empty;
            ActivateTrigger_(trigger);
        } else {
            // Saving is skipped on a replay update and otherwise attempted every update, which
            // writes only when dirty.
            SaveState();
        }
    }

    [SuppressMessage("Microsoft.Naming", "CA1725:ParameterNamesShouldMatchBaseDeclaration")]
    public bool ButtonAllowed(CGuiButton _Button) {
        // Checks run in priority order: error screens, base tutorial, grace counter, trigger
        // queue, then the first additional tutorial with an open popup.
        CGuiScreen screen = _Button.GetScreen();
        if (screen != null) {
            var screenWithPopupRequester = screen.GuiCallbackReceiver as CCCPopupRequester;
            if (screenWithPopupRequester != null && screenWithPopupRequester.IsErrorScreen) {
                return true; //If Screen is an ErrorScreen, any button is allowed
            }
        }

        if (CurrentTutorial != null) {
            // While a base tutorial exists it alone decides, even if its popup is hidden.
            return CurrentTutorial.CheckButtonAllowed(_Button);
        }
        if (m_ButtonsForbidden > 0) {
            return false;
        }
        if (m_TriggerQueue != null && m_TriggerQueue.Count > 0) {
            return false;
        }

        List<CCCTutorialAdditional> addTutorials = new List<CCCTutorialAdditional>(m_AdditionalTutorials.Values);
        for (int i = 0; i < addTutorials.Count; i++) {
            if (addTutorials[i] != null && addTutorials[i].Active && addTutorials[i].PopupActive) {
                bool ret = addTutorials[i].CheckButtonAllowed(_Button);
                if (ret) {
                    m_ButtonsForbidden = 2;
                }
                return ret;
            }
        }
        return true;
    }

    public static bool ActionAllowed(string _ActionIdentifier) {
        // With no manager instance every action is allowed.
        return Instance == null || Instance._ActionAllowed(_ActionIdentifier);
    }

    public bool _ActionAllowed(string _ActionIdentifier) {
        // Same priority as ButtonAllowed, minus the grace counter and queue checks: base tutorial
        // first, then the first additional tutorial showing a popup.
        if (CurrentTutorial != null) {
            return CurrentTutorial.CheckActionAllowed(_ActionIdentifier);
        }

        List<CCCTutorialAdditional> addTutorials = new List<CCCTutorialAdditional>(m_AdditionalTutorials.Values);
        for (int i = 0; i < addTutorials.Count; i++) {
            if (addTutorials[i] != null && addTutorials[i].Active && addTutorials[i].PopupActive) {
                return addTutorials[i].CheckActionAllowed(_ActionIdentifier);
            }
        }

        return true;
    }

    public void CheckIfTutorialNeededAndActivate() {
        if (m_CurrentTutorialIdx >= 0) {
            ActivateTutorial(true);
        }
    }

    /// <summary>
    /// Passing false ends the base tutorial for good: index -1, popup logic removed and saving
    /// re-enabled.
    /// </summary>
    public void ActivateTutorial(bool _bActive) {
        if (_bActive && m_CurrentTutorialIdx >= 0) {
            // Throws if the index is not a key in m_Tutorials.
            m_CurrentTutorial = m_Tutorials[m_CurrentTutorialIdx];
        } else {
            m_CurrentTutorial = null;

            //Remove PopupTutorial if active
            m_CurrentTutorialIdx = -1;
            CLogic logic = CLogicManager.Instance.GetLogic<CCCPopupTutorial>();
            if (logic != null) {
                CLogicManager.Instance.RemoveLogic(logic);
            }
            CCCMemoryDB.SaveAllowed = true;
        }
    }

    public void ActivateNextTutorial(int _NextTutorial) {
        // Advancing requires a running base tutorial and an existing key; anything else, such as
        // -1 or an unknown index, ends the base tutorial and asks the next update to hide the
        // window.
        if (m_CurrentTutorial != null && _NextTutorial >= 0 && m_Tutorials.ContainsKey(_NextTutorial)) {
            m_CurrentTutorial = m_Tutorials[_NextTutorial];
            m_CurrentTutorialIdx = _NextTutorial;
            if (m_CurrentTutorial != null && m_CurrentTutorial.SaveGame) {
                CDralaviaDebug.Log("Tutorial has savegame flag set, saving current gamestate");
                // Saving is allowed only for the duration of this checkpoint save of tutorial,
                // achievement and memory database state, then blocked again because the base
                // tutorial is still running.
                CCCMemoryDB.SaveAllowed = true;
                SaveState();
                CCCAchievementManager.Instance.SaveState();
                CCCMemoryDB.SaveIntoFile(true, true);
                CCCMemoryDB.SaveAllowed = false;
            }
            // Instant tutorials open their popup right away instead of waiting for a START, END or
            // MANUAL trigger.
            if (m_CurrentTutorial != null && m_CurrentTutorial.IsInstantTriggered()) {
                m_CurrentTutorial.PopupActive = true;
                CCCPopupTutorial popupTutorial = GetTutorialPopup(m_CurrentTutorial);
            }
        } else {
            m_CurrentTutorial = null;
            m_CurrentTutorialIdx = -1;
            HideCurrentWindow = true;
        }
        // Runs after the switch so the pause follows the new tutorial; a null tutorial unpauses.
        CheckPause(m_CurrentTutorial);
        if (m_CurrentTutorial != null) {
            CCCPopupTutorial popupTut = CLogicManager.Instance.GetLogic<CCCPopupTutorial>();
            if (popupTut != null) {
                // Keeps an already existing popup screen in step with the new tutorial's popup
                // state.
                popupTut.GuiScreens[0].GuiCamera.SetEnabledDralavia(m_CurrentTutorial.PopupActive);
                popupTut.GuiScreens[0].Enabled(m_CurrentTutorial.PopupActive);
            }
        }
        m_bDirty = true;
        // The listener receives the requested index even when it was rejected and the tutorial
        // ended.
        if (m_OnTutorialListener != null) {
            m_OnTutorialListener(_NextTutorial);
        }
    }

    private void HideCurrentWindowIfAny() {
        CCCPopupTutorial popupTut = CLogicManager.Instance.GetLogic<CCCPopupTutorial>();
        // Null checks let this run when no popup exists or its screen has no camera.
        if (popupTut != null && popupTut.GuiScreens[0] != null && popupTut.GuiScreens[0].GuiCamera != null) {
            popupTut.GuiScreens[0].GuiCamera.SetEnabledDralavia(false);
            popupTut.GuiScreens[0].Enabled(false);
        }
    }

    private void CheckPause(CCCTutorial _Tutorial) {
        if (_Tutorial != null && _Tutorial.PopupActive) {
            // Pausing applies only while the popup is showing and the tutorial asks for it;
            // otherwise the game runs.
            SetPause(_Tutorial.PauseGame);
        } else {
            SetPause(false);
        }
    }

    private void SetPause(bool _bPause) {
        if (m_bPause != _bPause) {
            if (_bPause) {
                CDralaviaDebug.Log("Set Timescale to 0");
                // A time scale of 0 freezes Unity's scaled time, so time-driven gameplay stops
                // until SetPause(false).
                Time.timeScale = 0;
            } else {
                Time.timeScale = 1;
            }
            m_bPause = _bPause;
        }
    }

    public bool IsBaseTutorialActive() {
        return (m_CurrentTutorial != null);
    }

    /// <summary>
    /// Must be called before any trigger or update has an effect, since m_UpdatesBlocked starts
    /// true.
    /// </summary>
    public static void UnblockTutorials() {
        if (Instance != null) {
            Instance.m_UpdatesBlocked = false;
        }
    }

    public static bool IsBaseTutorialActiveStatic() {
        if (Instance != null && Instance.IsBaseTutorialActive()) {
            return true;
        }

        return false;
    }

    public bool IsTutorialActive() {
        // Calls AdditionalTutorialsSolved, so every check also runs the end-of-line trigger check
        // on each active additional tutorial.
        return IsBaseTutorialActive() || !AdditionalTutorialsSolved();
    }

    private void CreateTutorials(string _Filename) {
        // Both dictionaries are cleared first, so a failed load leaves no tutorials at all.
        m_Tutorials.Clear();
        m_AdditionalTutorials.Clear();
        Dralavia.Xml.XmlDocument document;
        try {
            // In the editor the file is loaded from the full path; in builds only the file name is
            // looked up through the file manager.
            if (CDralaviaAppInfo.IsInEditor()) {
                document = CSingleton<CDralaviaFileLoader>.GetInstance().LoadXmlFile(_Filename, false);
            } else {
                document = CCCFileManager.Instance.GetXmlDocument(Path.GetFileName(_Filename));
            }
        } catch (Exception) {
            // Any load error falls back to loading the XML straight from the given path; an error
            // here is not caught.
            document = new Dralavia.Xml.XmlDocument();
            document.Load(_Filename);
        }
        Dralavia.Xml.XmlElement docElem = null;
        if (document != null) {
            docElem = document.DocumentElement;
        }
        if (docElem != null) {
            foreach (Dralavia.Xml.XmlNode node in docElem.ChildNodes) {
                // Only element nodes named tutorial that carry an idx attribute count; an idx of
                // "additional" marks an additional tutorial, every other value a base one.
                if (node.NodeType == Dralavia.Xml.XmlNodeType.Element && node.Name == "tutorial"
                    && node.Attributes.GetNamedItem("idx") != null) {
                    if (node.Attributes.GetNamedItem("idx").InnerText != "additional") {
                        CCCTutorial tutorial = new CCCTutorial(node);
                        // Dictionary.Add throws on a repeated key, so two entries with the same
                        // Idx or Identifier break loading.
                        m_Tutorials.Add(tutorial.Idx, tutorial);
                    } else {
                        CCCTutorialAdditional additionalTutorial = new CCCTutorialAdditional(node);
                        m_AdditionalTutorials.Add(additionalTutorial.Identifier, additionalTutorial);
                    }
                }
            }
        }
    }

    public string GetInfo() {
        if (m_CurrentTutorial != null) {
            return m_CurrentTutorial.GetInfo();
        }
        return "---";
    }

    public void OnLogicAction(CLogic _Logic, CLogicManager.EAction _Action) {
        if (m_UpdatesBlocked) {
            return;
        }
        // Trigger strings have the form #ACTION#logic, for example #ADD# followed by the logic's
        // ToString text.
        if (_Action != CLogicManager.EAction.UPDATE) {         // Update is handeld in OnLogicPostUpdate, since new logic from update stage must be triggered after #UPDATE#
            ActivateTrigger("#" + _Action + "#" + _Logic);
            // START and END triggers of the base tutorial are checked only while its popup is
            // closed.
            if (m_CurrentTutorial != null && !m_CurrentTutorial.PopupActive) {
                if (_Action == CLogicManager.EAction.ADD) {
                    if (m_CurrentTutorial.CheckTriggers(_Logic.ToString(), CCCTutorial.ETriggerType.START)) {
                        ActivatePopup(m_CurrentTutorial);
                    }
                } else if (_Action == CLogicManager.EAction.REMOVE) {
                    if (m_CurrentTutorial.CheckTriggers(_Logic.ToString(), CCCTutorial.ETriggerType.END)) {
                        ActivatePopup(m_CurrentTutorial);
                    }
                }
            }
        }
    }
    public void OnLogicUpdate(CLogic _Logic) {
        //No actions on update
    }

    public void OnLogicPostUpdate(CLogic _Logic) {
        if (m_UpdatesBlocked) {
            return;
        }
        // Fired after the logic's update so logic added during the update stage is in place before
        // tutorials react.
        ActivateTrigger("#POSTUPDATE#" + _Logic);
    }

    public void LogicManagerListener(CLogic _Logic, CLogicManager.EAction _Action) {
        if (m_UpdatesBlocked) {
            return;
        }

        string type = _Logic.ToString();
        ActivateTrigger("#" + _Action + "#" + type);
        if (m_CurrentTutorial != null && !m_CurrentTutorial.PopupActive) {
            if (_Action == CLogicManager.EAction.ADD) {
                if (m_CurrentTutorial.CheckTriggers(type, CCCTutorial.ETriggerType.START)) {
                    ActivatePopup(m_CurrentTutorial);
                }
            } else if (m_CurrentTutorial.CheckTriggers(type, CCCTutorial.ETriggerType.END)) {
                ActivatePopup(m_CurrentTutorial);
            }
        }
    }

    private void ActivatePopup(CCCTutorial _Tutorial) {
        if (!_Tutorial.PopupActive) {
            // Logged but not blocked: the popup still opens for an inactive tutorial.
            if (!_Tutorial.Active) {
                CDralaviaDebug.LogError("Showing Popup for inactive Tutorial!");
            }
            _Tutorial.PopupActive = true;

            // Creates the popup logic on first use and otherwise refreshes it with this tutorial's
            // data.
            CCCPopupTutorial popupTutorialLogic = GetTutorialPopup(_Tutorial);
            CheckPause(_Tutorial);
            PlayPopupSound(_Tutorial);
        }
        // Cleared even when the popup was already open, cancelling a hide requested earlier in the
        // same frame.
        HideCurrentWindow = false;
    }

    private void PlayPopupSound(CCCTutorial _Tutorial) {
        if (_Tutorial.Sfx != string.Empty) {
            CAudioManager.Instance.Play( _Tutorial.Sfx ); 
        }
    }

    public static bool ActivateTrigger(string _Trigger) {
        // Short-circuits: no instance or no active tutorial returns false without touching any
        // state.
        return m_Instance != null && m_Instance.IsTutorialActive() && m_Instance.ActivateTrigger_(_Trigger);
    }

    ///<Summary>Returns if there were any changes because of this trigger</summary>
    private bool ActivateTrigger_(string _Trigger) {
        bool bRet = false;
        if (m_AdditionalTutorials != null) {
            // Additional tutorials go first and win over the base tutorial; iteration runs over a
            // copy of the values.
            List<CCCTutorialAdditional> addTuts = new List<CCCTutorialAdditional>(m_AdditionalTutorials.Values);
            foreach (CCCTutorialAdditional tutorial in addTuts) {
                // An open additional popup swallows the trigger: it may close the popup, and the
                // trigger is stored for replay so the base tutorial sees it on a later update.
                if (tutorial.PopupActive) {
                    UpdateTutorialUserTrigger(tutorial, _Trigger);
                    m_PendingTrigger = _Trigger;
                    return false;
                } else if (!tutorial.PopupActive && tutorial.CheckTriggers(_Trigger, CCCTutorial.ETriggerType.MANUAL)) {
                    HideCurrentWindow = false;
                    ActivatePopup(tutorial);
                    bRet = true;
                }

                // Called right after a popup was opened, so the same trigger can also close it at
                // once if it is that popup's user trigger.
                UpdateTutorialUserTrigger(tutorial, _Trigger);
                if (bRet) {
                    m_PendingTrigger = _Trigger;
                    m_bDirty = true; //The tutorial has been switched or popped up, save this tutorial state
                    return bRet;
                }
            }
        }

        if (m_CurrentTutorial != null) {
            if (!m_CurrentTutorial.PopupActive && m_CurrentTutorial.CheckTriggers(_Trigger, CCCTutorial.ETriggerType.MANUAL)) {
                HideCurrentWindow = false;
                ActivatePopup(m_CurrentTutorial);
                bRet = true;
            }

            //Check if current tutorial has something to do with the Trigger
            CCCTutorial tmp = m_CurrentTutorial;
            // CheckUserTrigger yields the next tutorial index, -1 for no change, or -2 for ending;
            // CheckTutorialIndex maps indices that are not keys onto real keys.
            int idx = m_CurrentTutorial.CheckUserTrigger(_Trigger);
            int sanitizedIdx = CheckTutorialIndex(idx);

            if (sanitizedIdx >= 0) {
                ActivateNextTutorial(sanitizedIdx);
                return bRet;
            } else if (sanitizedIdx == -2) {
                //User Pressed End Button
                m_bDirty = true; //The tutorial has been switched or popped up, save this tutorial state
                if (tmp != null && tmp.PauseGame) {
                    // Set directly because ActivateTutorial(false) does not undo a pause; m_bPause
                    // is left as it was.
                    Time.timeScale = 1;
                }
                ActivateTutorial(false);
                CCCMemoryDB.SaveAllowed = true;
                if (CGameManager.Instance != null) {
                    CGameManager.Instance.SyncPlayerInfoWithServer();
                }
                // Sets the tutorial-done bit without clearing other dirty bits.
                CCCMemoryDB.Dirty |= DirtyFlags.pb_flag_tutorial_done;  //Sync attribute settings
                SaveState();
                HideCurrentWindow = true;
            }
        }
        return bRet;
    }

    private void UpdateTutorialUserTrigger(CCCTutorialAdditional _Tutorial, string _Trigger) {
        if (_Tutorial.PopupActive) {
            int nextTrigger = _Tutorial.CheckUserTrigger(_Trigger);

            // Any result other than -1 closes the additional tutorial; the listener is told before
            // its flags are cleared.
            if (nextTrigger != -1) {
                if (m_OnAdditionalTutorialDone != null) {
                    m_OnAdditionalTutorialDone(_Tutorial.Identifier);
                }

                _Tutorial.Active = false;
                _Tutorial.PopupActive = false;
                m_bDirty = true;
                HideCurrentWindow = true;
                // Unpauses even if this tutorial did not pause the game.
                SetPause(false);
            }
        }
    }

    ///<Summary>Returns the Index of the next Tutorial to show. <code>-1</code> if there are no tutorials left...<code>-2</code> if the tutorial shall be ended (Click to end).</summary>
    private int CheckTutorialIndex(int _Index) {
        // Values of 0 or below, including -1 and -2, pass through unchanged.
        if (_Index <= 0) {
            return _Index;
        }

        if (m_Tutorials.ContainsKey(_Index)) {
            return _Index;
        } else {
            // Jumps to the next larger existing key; for keys 1, 3 and 7 and index 4, BinarySearch
            // returns ~2, so keys[2] = 7 is used.
            List<int> keys = new List<int>(m_Tutorials.Keys);
            keys.Sort();
            int foundIdx = keys.BinarySearch(_Index);
            int nextKeyIdx;
            if (foundIdx < 0) {
                try {
                    // For an index above every key, such as 9 with keys 1, 3 and 7, ~foundIdx is 3
                    // and out of range; the exception is caught and -2 ends the tutorial.
                    nextKeyIdx = keys[~foundIdx];
                } catch (Exception ex) {
                    CDralaviaDebug.LogError("Error finding tutorial index: " + _Index + "->" + foundIdx + " STOPPING TUTORIAL!\n" + ex);
                    nextKeyIdx = -2;
                }
            } else {
                return keys[foundIdx];
            }
            return nextKeyIdx;
        }
    }

    private CCCPopupTutorial GetTutorialPopup(CCCTutorial _Tutorial) {
        CCCPopupTutorialParams param = new CCCPopupTutorialParams();
        param.m_Tutorial = _Tutorial;
        CCCPopupTutorial logic = CLogicManager.Instance.GetLogic<CCCPopupTutorial>();
        // Only one popup logic is kept and reused for every tutorial, base or additional.
        if (logic == null) {
            logic = CLogicManager.Instance.AddLogic<CCCPopupTutorial>(param);
        } else {
            logic.DataFromTutorial(_Tutorial);
        }
        // Without a screen and camera, visibility is left untouched and HideCurrentWindow keeps
        // its previous value.
        if (_Tutorial != null && logic != null && logic.GuiScreens != null && logic.GuiScreens.Count > 0 && logic.GuiScreens[0].GuiCamera) {
            logic.GuiScreens[0].GuiCamera.SetEnabledDralavia(_Tutorial.PopupActive);
            logic.GuiScreens[0].Enabled(_Tutorial.PopupActive);
            HideCurrentWindow = !_Tutorial.PopupActive;
        }

        return logic;
    }

    internal void QueueTrigger(string _EventName) {
        // Processed one per update by OnUpdateManager, even when no tutorial is active.
        m_TriggerQueue.Enqueue(_EventName);
    }

    internal void Reset() {
        // Reloads from local storage and rebuilds both dictionaries from XML; m_CurrentTutorial is
        // not reassigned here.
        LoadState();
    }

    /// <summary>
    /// Sets the base tutorial done (does not touch the additional tutorials).
    /// Saves additionally.
    /// </summary>
    internal void SetBaseDone() {
        m_CurrentTutorialIdx = -1;
        m_CurrentTutorial = null;
        List<CCCTutorial> baseTutorials = new List<CCCTutorial>(m_Tutorials.Values);
        foreach (CCCTutorial tutorial in baseTutorials) {
            tutorial.Active = false;
        }
        // Saving is re-enabled first, otherwise SaveState would write nothing while the base
        // tutorial had blocked saving.
        CCCMemoryDB.SaveAllowed = true;
        m_bDirty = true;
        SaveState();
    }
    /// <summary>
    /// Sets the complete tutorial done (including all additional tutorials).
    /// Saves additionally.
    /// </summary>
    internal void SetAllDone() {
        SetBaseDone();
        List<CCCTutorialAdditional> addTutorials = new List<CCCTutorialAdditional>(m_AdditionalTutorials.Values);
        foreach (CCCTutorialAdditional tutorial in addTutorials) {
            tutorial.Active = false;
        }
        m_bDirty = true;
        // SetBaseDone has already saved once before the additional tutorials were turned off, so
        // this second save records their new state.
        SaveState();
    }
}
