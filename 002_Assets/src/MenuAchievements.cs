/*
 * Builds and maintains a scrolling achievements menu. OnStart sorts achievements into claimable,
 * locked and finished sections, each headed by a separator, and queues them. It builds the first
 * seven queued items at once, and OnUpdate builds one more per frame until the queue is empty.
 * After that, OnUpdate hides the loading screen and, when TriggerUpdateEntryList has been called,
 * moves entries whose state changed into their new section. The menu also listens for social
 * gaming events: the Play Games button runs an initialise or authenticate, report, then show
 * chain, and OnDralaviaEvent resumes each step.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
 
class CCCMenuAchievements : CCCLogicGuiTutorial, IDralaviaEventListener
{


    /// <summary>
    /// Kind of a queued item. FillAchievementList casts m_Param by this value: a CCCAchievement for
    /// Entry and a string for Separator, so the two must always be queued together as AddEntry and
    /// AddSeparator do.
    /// </summary>
    private enum ItemType
    {
        Entry,
        Separator,
    }
    private struct SItemParam
    {
        public ItemType m_ItemType;
        public System.Object m_Param;
    }
    // Offscreen stuff for the Prefab
    private Vector3 m_OffscreenPosition = new Vector3(0, 1000, 0);
    private GameObject m_OffScreen;

    /// <summary>
    /// The separator and entry prototypes are looked up under OffScreen on first use and then
    /// cloned for every item; the dummy prototype is found in OnStart.
    /// </summary>
    private CGuiElement m_Separator;
    private CGuiElement m_Entry;
    private CGuiElement m_Dummy;
    // bool - Loading
    private bool m_bLoadingVisible = true;

    // A queue to store the Items which are pending to be added to the ScrollList.
    // 	Items will be added when at least one achievement is updated
    // 	or when a new achievement has been released/unlocked
    private Queue<SItemParam> m_Items = new Queue<SItemParam>(64);

    // Counter Textbox
    private CGuiTextBox m_AchievementCounter = null;
    /// <summary>
    /// Stays -1 until UpdateAchievementCounter takes over the text box's LocaId. From then on, this
    /// copy is used to format the counter text.
    /// </summary>
    private int m_AchievementCounterLocaId = -1;

    //Bool if the list is dirty and must be refreshed
    private bool m_bUpdateEntryList = false;

    // Current Index of the Entries
    private int m_CurrentItemIdx = 0;
    
    // reference to the scroll area
    private CCMonoBehaviour.CCCGuiScrollAreaVertical m_ScrollArea = null;

    /// <summary>
    /// Set in OnUpdate after a successful list refresh; PostUpdate uses it once and then clears it.
    /// </summary>
    private CCCGuiEditor m_ParentLogic = null;

    /// <summary>
    /// Static, so it is shared across menu instances. It is set when initialisation or
    /// authentication is started and cleared by ReportAllAchievements.
    /// </summary>
    public static bool m_bReportAllAchievements = false;
    private bool m_bWaitForAuthFinished = false;
    private bool m_bWaitForReportFinished = false;
    
    /// <summary>
    /// Filled in BuildAchievementList with the claimable and finished achievements; locked ones are
    /// not reported.
    /// </summary>
    private List<CCCAchievement> m_ReportAchievements = new List<CCCAchievement>();
    /// <summary>
    /// Number of report result events still expected. -1 means no report is in progress; each
    /// finished or failed report event lowers it by one.
    /// </summary>
    private int m_iReportedAchievements = -1;

    /// <summary>
    /// True once every queued separator and entry has been turned into a scroll list element.
    /// </summary>
    public bool IsReady
    {
        get
        {
            return m_Items.Count == 0;
        }
    }

    public CCCMenuAchievements()
        : base()
    {        
        GuiScene = "Scn_Achievements";
    }

    // for the init!
    public override void OnStart()
    {
        CGoogleAnalyticsManager.LogScreen("Achievements");
        base.OnStart();

        // The inherited loading flag is turned off and the loading screen is shown directly
        // instead; OnUpdate or OnEnd hides it.
        m_ShowLoadingScreen = false;
        CDralaviaHelper.ShowLoadingScreen(true);
        
        m_ScrollArea = FindElement("ScrollAreaVertical") as CCMonoBehaviour.CCCGuiScrollAreaVertical;
        m_AchievementCounter = FindElement("GuiTextBox_AchivementsCount") as CGuiTextBox;
        m_OffScreen = GameObject.Find("OffScreen");
        // The dummy prototype must exist here, because UpdateEntryList clones it whenever it moves
        // an entry.
        m_Dummy = CUnityUtils.FindScript<CGuiElement>(m_OffScreen.gameObject, "GuiElement_Dummy");

        bool bEnableGameCenter = CCCAppHelper.IsEnabledPlugin(CCCBaseConfiguration.Instance.EnableOutput, CCCAppHelper.PluginType.Gamecenter);
        bool bEnablePlayGames = CCCAppHelper.IsEnabledPlugin(CCCBaseConfiguration.Instance.EnableOutput, CCCAppHelper.PluginType.PlayGames);

        // Both platform buttons are hidden here; the Play Games chain is started through the
        // "btnPlayGames" event in OnGuiButtonReleased.
        CGuiElement btnAchievementsPlayGames = FindElement("GuiButton_GooglePlay");
        if (btnAchievementsPlayGames != null)
        {
            btnAchievementsPlayGames.RenderActive = false;
            btnAchievementsPlayGames.Enabled = false;
        }

        CGuiElement btnAchievementsGameCenter = FindElement("GuiButton_GameCenter");
        if (btnAchievementsGameCenter != null)
        {
            btnAchievementsGameCenter.RenderActive = false;
            btnAchievementsGameCenter.Activated = false;
        }

        // Init ScrollList
        BuildAchievementList();

        // Registers for authentication and report events; OnEnd removes the registration.
        if (CSocialGamingManager.Instance != null)
            CSocialGamingManager.Instance.AddDralaviaEventListener(this);
    }


    public override void OnUpdate()
    {
        base.OnUpdate();

        // we get this outside the BuildAchievementList function because we only want to update the current amount of loading etries so that it shows the loading bar increase a little
        // BuildAchievementList is only called once on start and would freeze everything
        if (FillAchievementList(/* not all! the smaller the value, the more fps we have!*/ 1))
        {
            if (m_bUpdateEntryList)
            {
                // The flag is cleared only when the refresh succeeds. If an unknown element stops
                // it, the refresh is tried again next frame.
                if (UpdateEntryList())
                {
                    m_bUpdateEntryList = false;
                    // A failure to get the editor logic is logged and does not stop the player
                    // info refresh below; the logic kept here is finished off in PostUpdate.
                    try
                    {
                        m_ParentLogic = CCCGuiEditor.GetInstance();
                        if(m_ParentLogic != null)
                            m_ParentLogic.OnUpdate();
                    }
                    catch (Exception ex)
                    {
                        CDralaviaDebug.LogError("GetParentLogic Error: " + ex.Message);
                    }

                   CCCMenuPlayerInfoLogic MenuPlayerInfo = CLogicManager.Instance.GetLogic< CCCMenuPlayerInfoLogic>();
                    MenuPlayerInfo.OnUpdate();
                }
            }
            if (m_bLoadingVisible)
            {
                CDralaviaHelper.ShowLoadingScreen(false);
                m_bLoadingVisible = false;
            }
        }
    }

    public override void OnEnd()
    {
        if (CSocialGamingManager.Instance != null)
            CSocialGamingManager.Instance.RemoveDralaviaEventListener(this);

        base.OnEnd();
        // Just in Case
        if (m_bLoadingVisible)
        {
            CDralaviaHelper.ShowLoadingScreen(false);
            m_bLoadingVisible = false;
        }
    }

    public override void PostUpdate()
    {
        base.PostUpdate();
   
        // Runs the editor logic's PostUpdate once per successful refresh, then clears the
        // reference so later frames skip it.
        if (m_ParentLogic != null)
        {
            m_ParentLogic.PostUpdate();
            m_ParentLogic = null;

            CCCMenuPlayerInfoLogic MenuPlayerInfo = CLogicManager.Instance.GetLogic<CCCMenuPlayerInfoLogic>();
            MenuPlayerInfo.OnUpdate();
        }
    }

    /// <summary>
    /// Only queues the item; its GameObject is created when FillAchievementList dequeues it.
    /// </summary>
    private void AddEntry(CCCAchievement _Reward)
    {
        SItemParam itemData = new SItemParam() { m_ItemType = ItemType.Entry, m_Param = _Reward };
        m_Items.Enqueue(itemData);
    }

    private void AddSeparator(string _SeparatorText)
    {
        SItemParam itemData = new SItemParam() { m_ItemType = ItemType.Separator, m_Param = _SeparatorText };
        m_Items.Enqueue(itemData);
    }

    /// <summary>
    /// On the first call, caches the separator prototype, gives its text the green material and
    /// prepares it for cloning; later calls reuse the cache. Each call clones the prototype,
    /// appends the clone at the end of the scroll list and binds a separator component to the new
    /// node, which UpdateEntryList later uses to find section borders.
    /// </summary>
    private void _AddSeparator(string _SeparatorText)
    {
        if (m_Separator == null)
        {
            // Find the Prototype for the Separator Text
            m_Separator = CUnityUtils.FindScript<CGuiElement>(m_OffScreen, "GuiElement_Container_Separator");

            // Apply the Green Material to the Separator Text
            CGuiTextBox textBox = CUnityUtils.FindScript<CGuiTextBox>(m_Separator.gameObject, "GuiTextBox_SeparatorText");
            textBox.GetComponent<Renderer>().material = CCCGlobalMaterials.GreenTextMaterial;

            // Prepare the Element for cloning
            m_ScrollArea.PrepareElementForCloning(m_Separator.gameObject);
        }

        // Intantiate GameObject
        GameObject newGameobject = GameObject.Instantiate(m_Separator.gameObject) as GameObject;

        // AppendElement
        LinkedListNode<GameObject> newNode = m_ScrollArea.AppendElement(newGameobject);

        // Init - Because - dummies or holder - anyway
        CCCScrollAreaItemAchievementSeparator achievementSeparator = newGameobject.AddComponent<CCCScrollAreaItemAchievementSeparator>();
        // Init needs the node returned by AppendElement, so the element must be appended before
        // the component is set up.
        achievementSeparator.Init(newNode);

        achievementSeparator.SetSeparatorText(_SeparatorText);
    }

    /// <summary>
    /// Works like _AddSeparator but caches the entry prototype with black name and description
    /// text. Each clone gets an achievement component holding its reward and this menu as parent
    /// logic.
    /// </summary>
    private void _AddEntry(CCCAchievement _Reward)
    {
        if (m_Entry == null)
        {
            // Find the Prototype for the Achievement
            m_Entry = CUnityUtils.FindScript<CGuiElement>(m_OffScreen, "GuiElement_Container_Item");

            CGuiTextBox textBox = CUnityUtils.FindScript<CGuiTextBox>(m_Entry.gameObject, "GuiTextBox_Achievement_Name");
            textBox.GetComponent<Renderer>().material = CCCGlobalMaterials.BlackTextMaterial;

            textBox = CUnityUtils.FindScript<CGuiTextBox>(m_Entry.gameObject, "GuiTextBox_Achievement_Description");
            textBox.GetComponent<Renderer>().material = CCCGlobalMaterials.BlackTextMaterial;

            // Prepare the Element for cloning
            m_ScrollArea.PrepareElementForCloning(m_Entry.gameObject);
        }

        // Intantiate GameObject
        GameObject newGameobject = GameObject.Instantiate(m_Entry.gameObject) as GameObject;

        // AppendElement
        LinkedListNode<GameObject> newNode = m_ScrollArea.AppendElement(newGameobject);

        // Init Script - Huuurray
        CCCScrollAreaItemAchievement newAchievement = newGameobject.AddComponent<CCCScrollAreaItemAchievement>();
        newAchievement.Init(newNode);

        // Set the GameReward
        newAchievement.SetGameReward(_Reward);

        // Set the Parentlogic so that we may notify the Parent of any Changes
        newAchievement.SetParentLogic(this);
    }

    public override void OnGuiButtonReleased(CGuiButton _Button, string _EventIdentifier)
    {
        if (_EventIdentifier == "BtnBack")
        {
            CLogicManager.Instance.RemoveLogic(this);
        }
        else if (_EventIdentifier == "btnPlayGames")
        {
            ShowPlayGamesAchievements();
        }
    }

    /// <summary>
    /// Each call advances one step of a chain. With no manager, it initialises Play Games; without
    /// authentication, it authenticates. Both of these wait for the auth event. With reports
    /// pending, it reports and waits for the report events. Otherwise it shows the achievements UI.
    /// For example, when not authenticated: the first call authenticates, the auth finished event
    /// calls again and reports three items, and the third report event calls a final time, which
    /// shows the UI.
    /// </summary>
    protected void ShowPlayGamesAchievements()
    {
        if (!(CCCAppHelper.IsEnabledPlugin(CCCBaseConfiguration.Instance.EnableOutput, CCCAppHelper.PluginType.PlayGames)))
        {
            CDralaviaDebug.Log("BD: Disabled Play Games");
            return;
        }

        if (CSocialGamingManager.Instance == null)
        {
            m_bWaitForAuthFinished = true;
            CDralaviaDebug.Log("ShowPlayGamesAchievements: Init SocialGamingManager");
            // Stores the bool returned by the initialisation as the report flag for the next step.
            m_bReportAllAchievements = CGameManager.InitGooglePlayGames(true);
        }
        else if (!CSocialGamingManager.Instance.IsAuthenticated)
        {
            m_bWaitForAuthFinished = true;
            m_bReportAllAchievements = true;
            CDralaviaDebug.Log("ShowPlayGamesAchievements: Authenticate");
            CSocialGamingManager.Instance.Authenticate();
        }
        else if (m_bReportAllAchievements && CSocialGamingManager.Instance.IsAuthenticated)
        {
            m_bWaitForReportFinished = true;
            CDralaviaDebug.Log("ShowPlayGamesAchievements: ReportAllAchievements");
            m_iReportedAchievements = ReportAllAchievements();
        }
        else
        {
            // All wait state is reset before the achievements UI is shown.
            m_bWaitForAuthFinished = false;
            m_bWaitForReportFinished = false;
            m_iReportedAchievements = -1;
            CDralaviaDebug.Log("Show Play Games Achievements");
            if (CSocialGamingManager.Instance != null)
            {
                CSocialGamingManager.Instance.ShowAchievements();
                CGoogleAnalyticsManager.LogScreen("GameCenter");
            }
        }
    }

    /// <summary>
    /// Counts the sub-achievements in state ReadyToClaim or Claimed whose report call returns true;
    /// that count becomes the number of report events to wait for. An empty list returns 0 early
    /// without clearing the static report flag. Otherwise the flag is cleared even when no manager
    /// exists.
    /// </summary>
    protected int ReportAllAchievements()
    {
        if(m_ReportAchievements == null || m_ReportAchievements.Count == 0)
        {
            CDralaviaDebug.Log("no achievements to report!");
            return 0;
        }

        CDralaviaDebug.Log("Try to report all achievements");
        int reportCount = 0;
        if (CSocialGamingManager.Instance != null)
        {
            foreach (CCCAchievement achievement in m_ReportAchievements)
            {
                CCCSubAchievement[] subAchievements = achievement.GetSubAchievements();
                if (subAchievements != null)
                {
                    foreach (CCCSubAchievement subAchievement in subAchievements)
                    {
                        if (subAchievement.m_eState == CCCSubAchievement.EState.ReadyToClaim || subAchievement.m_eState == CCCSubAchievement.EState.Claimed)
                        {
                            if(subAchievement.ReportToSocialGamingPortal())
                                reportCount++;
                        }
                    }
                }
            }
        }
        m_bReportAllAchievements = false;
        CDralaviaDebug.Log("Reported achievements: " + reportCount);
        return reportCount;
    }

    /// <summary>
    /// Sorts each reward in a fixed order: finished first, then claimable if FirstClaimable is not
    /// null, else locked. A reward that is both finished and claimable therefore lands in Finished.
    /// Three separators, with texts from localisation ids, head the claimable, locked and finished
    /// sections in that order. UpdateEntryList relies on exactly these three separators.
    /// </summary>
    public void BuildAchievementList()
    {
        // Get all Achievements
        List<CCCAchievement> AllRewards = CCCAchievementManager.Instance.GetAllRewards();
        // Get Achievements: - at least 1 Claimable
        List<CCCAchievement> Claimables = new List<CCCAchievement>(AllRewards.Count);
        // Get Achievements: - Locked - or in progress
        List<CCCAchievement> Locked = new List<CCCAchievement>(AllRewards.Count);
        // Get Achievements: - Finished
        List<CCCAchievement> Finished = new List<CCCAchievement>(AllRewards.Count);

        // loop through all
        for (int i = 0; i < AllRewards.Count; i++)
        {
            if (AllRewards[i].IsFinished())
            {
                Finished.Add(AllRewards[i]);
            }
            else if (AllRewards[i].FirstClaimable() != null)
            {
                Claimables.Add(AllRewards[i]);
            }
            else
            {
                Locked.Add(AllRewards[i]);
            }
        }

        // Add Separator
        AddSeparator(CDralaviaLocaManager.GetInstance().Get(144));

        // Add Claimables
        for (int i = 0; i < Claimables.Count; i++)
        {
            AddEntry(Claimables[i]);
            m_ReportAchievements.Add(Claimables[i]);
        }

        // Add Separator
        AddSeparator(CDralaviaLocaManager.GetInstance().Get(143));

        // Add Locked
        for (int i = 0; i < Locked.Count; i++)
        {
            // Add Entry
            AddEntry(Locked[i]);
        }

        // Add Separator
        AddSeparator(CDralaviaLocaManager.GetInstance().Get(147));
        // Add Finished
        for (int i = 0; i < Finished.Count; i++)
        {
            AddEntry(Finished[i]);
            m_ReportAchievements.Add(Finished[i]);
        }

        // Add up to 7 Entries - they are displayed directly
        FillAchievementList(7);

        // Move Container up
        m_ScrollArea.MoveToTop();

        // Update the AchievementCounter
        UpdateAchievementCounter();
    }

    /// <summary>
    /// Dequeues up to _NumItems items and builds them in queue order. It returns false whenever
    /// items were pending at entry, even if this call emptied the queue, so completion is reported
    /// on the following call.
    /// </summary>
    public bool FillAchievementList(int _NumItems)
    {
        // Update some Items to fill the List
        if (m_Items.Count > 0)
        {
            for (int i = 0; i < _NumItems; i++)
            {
                if (m_Items.Count > 0)
                {
                    SItemParam currentItem = m_Items.Dequeue();
                    if (currentItem.m_ItemType == ItemType.Entry)
                    {
                        _AddEntry((CCCAchievement)currentItem.m_Param);
                    }
                    else if (currentItem.m_ItemType == ItemType.Separator)
                    {
                        _AddSeparator((string)currentItem.m_Param);
                    }
                }
            }
            return false;
        }

        // Return if the Building of the List is done
        return true;
    }

    /// <summary>
    /// The refresh is deferred: OnUpdate applies it only once the queue has been fully built.
    /// </summary>
    public void TriggerUpdateEntryList()
    {
        m_bUpdateEntryList = true;
    }

    /// <summary>
    /// Walks the list while tracking the current section: -1 before the first separator, then 0 for
    /// claimable, 1 for locked and 2 for finished. It collects claimable-section entries that are
    /// now finished or no longer claimable, and locked-section entries that became claimable. It
    /// then moves each collected entry, leaving a dummy sized like it in its old place. Returns
    /// false before moving anything if an element is neither an entry nor a separator.
    /// </summary>
    private bool UpdateEntryList()
    {
        LinkedList<GameObject> NodeList = m_ScrollArea.GetNodeList();
        LinkedListNode<GameObject> CurrentItem = NodeList.First;

        int currentSeparator = -1;
        List<LinkedListNode<GameObject>> Finisheds = new List<LinkedListNode<GameObject>>(8);
        List<LinkedListNode<GameObject>> Claimables = new List<LinkedListNode<GameObject>>(8);
        List<LinkedListNode<GameObject>> Locked = new List<LinkedListNode<GameObject>>(4);
        LinkedListNode<GameObject>[] separators = new LinkedListNode<GameObject>[3];

        // Sort the NodeList
        while (CurrentItem != null)
        {
            // Is it an Entry?
            CCCScrollAreaItemAchievement entry = CurrentItem.Value.GetComponent<CCCScrollAreaItemAchievement>();
            if (entry != null)
            {
                // Get the Achievement
                CCCAchievement achievement = entry.GetGameReward();

                // Entries before the first separator fall under -1, which matches no case, so they
                // are never moved.
                switch (currentSeparator)
                {               
                    case 0:
                        // is it finished?
                        if (achievement.IsFinished())
                        {
                            Finisheds.Add(CurrentItem);
                        }
                        // is it no longer claimable?
                        else if (achievement.FirstClaimable() == null)
                        {
                            Locked.Add(CurrentItem);
                        }
                        break;
                    case 1:
                        // is it claimable now?
                        if (achievement.FirstClaimable() != null)
                        {
                            Claimables.Add(CurrentItem);
                        }
                        break;
                    case 2:
                        break;
                }

                CurrentItem = CurrentItem.Next;
            }
            // Is it a Seperator?
            else
            {
                CCCScrollAreaItemAchievementSeparator separator = CurrentItem.Value.GetComponent<CCCScrollAreaItemAchievementSeparator>();
                if (separator != null)
                {
                    currentSeparator++;
                    // Stores section borders by index; the moves below need all three separators
                    // that BuildAchievementList added.
                    separators[currentSeparator] = CurrentItem;
                    CurrentItem = CurrentItem.Next;
                }
                else
                {
                    // Nope.. it is an unknown Item
                    CDralaviaDebug.LogError("Unknown list element found: " + CurrentItem.Value.name);
                    return false;
                }
            }
        }

        // The following three loops only log the names of the entries about to move.
        for (int i = 0; i < Finisheds.Count; i++)
        {
            CCCScrollAreaItemAchievement entry = Finisheds[i].Value.GetComponent<CCCScrollAreaItemAchievement>();
            if (entry != null)
            {
                CCCAchievement achievement = entry.GetGameReward();
                CDralaviaDebug.Log("Achievement: " + CDralaviaLocaManager.GetInstance().Get(achievement.NameId) + "\n");
            }
        }

        for (int i = 0; i < Claimables.Count; i++)
        {
            CCCScrollAreaItemAchievement entry = Claimables[i].Value.GetComponent<CCCScrollAreaItemAchievement>();
            if (entry != null)
            {
                CCCAchievement achievement = entry.GetGameReward();
                CDralaviaDebug.Log("Achievement: " + CDralaviaLocaManager.GetInstance().Get(achievement.NameId) + "\n");
            }
        }

        for (int i = 0; i < Locked.Count; i++)
        {
            CCCScrollAreaItemAchievement entry = Locked[i].Value.GetComponent<CCCScrollAreaItemAchievement>();
            if (entry)
            {
                CCCAchievement achievement = entry.GetGameReward();
                CDralaviaDebug.Log("Achievement: " + CDralaviaLocaManager.GetInstance().Get(achievement.NameId) + "\n");
            }
        }

        // Handle Finished
        for (int i = 0; i < Finisheds.Count; i++)
        {
            // Remember the previous node - will be removed.. 
            LinkedListNode<GameObject> prevNode = Finisheds[i].Previous;

            // Remove Element no longer needed
            GameObject obj = m_ScrollArea.RemoveElement(Finisheds[i]);
            obj.transform.localPosition = m_OffscreenPosition;
            if (prevNode == null)
            {
                prevNode = NodeList.First;
            }
            if (prevNode != null)
            {
                // We need to add a new Dummy - to make sure the size will adjust
                GameObject newObject = GameObject.Instantiate(m_Dummy.gameObject) as GameObject;
                CGuiElement newElement = newObject.GetComponent<CGuiElement>();

                CCCScrollAreaItemDummy newDummy = newObject.AddComponent<CCCScrollAreaItemDummy>();
                LinkedListNode<GameObject> newNode = m_ScrollArea.InsertElementAfter(newObject, prevNode);
                newDummy.Init(newNode);
                newDummy.SetListAndSize(m_ScrollArea, newElement, obj.GetComponent<CGuiElement>(), true);
            }

            // Add it at the End
            LinkedListNode<GameObject> CurentNode = m_ScrollArea.AppendElement(obj);

            // Update Content
            CCCScrollAreaItemAchievement currentItem = obj.GetComponent<CCCScrollAreaItemAchievement>();
            // The element now sits on a new node, so the component is re-initialised and its
            // reward reapplied to refresh the shown content.
            currentItem.Init(CurentNode);
            currentItem.SetGameReward(currentItem.GetGameReward());
        }


        // Handle Locked
        for (int i = 0; i < Locked.Count; i++)
        {
            // Remember the previous node - will be removed.. 
            LinkedListNode<GameObject> prevNode = Locked[i].Previous;

            // Remove Element no longer needed
            GameObject obj = m_ScrollArea.RemoveElement(Locked[i]);
            obj.transform.localPosition = m_OffscreenPosition;

            if (prevNode == null)
            {
                prevNode = NodeList.First;
            }

            if (prevNode != null)
            {
                // We need to add a new Dummy - to make sure the size will adjust
                GameObject newObject = GameObject.Instantiate(m_Dummy.gameObject) as GameObject;
                CGuiElement newElement = newObject.GetComponent<CGuiElement>();

                CCCScrollAreaItemDummy newDummy = newObject.AddComponent<CCCScrollAreaItemDummy>();
                LinkedListNode<GameObject> newNode = m_ScrollArea.InsertElementAfter(newObject, prevNode);
                newDummy.Init(newNode);
                newDummy.SetListAndSize(m_ScrollArea, newElement, obj.GetComponent<CGuiElement>(), true);
            }

            // Add it before the third seperator
            LinkedListNode<GameObject> CurentNode = m_ScrollArea.InsertElementBefore(obj, separators[2]);

            // Update Content
            CCCScrollAreaItemAchievement currentItem = obj.GetComponent<CCCScrollAreaItemAchievement>();
            currentItem.Init(CurentNode);
            currentItem.SetGameReward(currentItem.GetGameReward());
        }



        // Handle Claimables
        for (int i = 0; i < Claimables.Count; i++)
        {
            // Remember the previous node - will be removed.. 
            LinkedListNode<GameObject> prevNode = Claimables[i].Previous;

            // Remove Element no longer needed
            GameObject obj = m_ScrollArea.RemoveElement(Claimables[i]);
            obj.transform.localPosition = m_OffscreenPosition;

            if (prevNode == null)
            {
                // An entry in the locked section always has at least the second separator before
                // it, so this fallback points at that separator.
                prevNode = separators[1];
            }

            if (prevNode != null)
            {
                // We need to add a new Dummy - to make sure the size will adjust
                GameObject newObject = GameObject.Instantiate(m_Dummy.gameObject) as GameObject;
                CGuiElement newElement = newObject.GetComponent<CGuiElement>();

                CCCScrollAreaItemDummy newDummy = newObject.AddComponent<CCCScrollAreaItemDummy>();
                LinkedListNode<GameObject> newNode = m_ScrollArea.InsertElementAfter(newObject, prevNode);
                newDummy.Init(newNode);
                newDummy.SetListAndSize(m_ScrollArea, newElement, obj.GetComponent<CGuiElement>(), true);
            }

            LinkedListNode<GameObject> beforeSecond = separators[1].Previous;
            if (beforeSecond == null)
            {
                beforeSecond = separators[0];
            }

            // insert it after the first seperator
            LinkedListNode<GameObject> CurentNode = m_ScrollArea.InsertElementAfter(obj, separators[0]);

            // Update Content
            CCCScrollAreaItemAchievement currentItem = obj.GetComponent<CCCScrollAreaItemAchievement>();
            currentItem.Init(CurentNode);
            currentItem.SetGameReward(currentItem.GetGameReward());
        }

        UpdateAchievementCounter();
        return true;
    }

    /// <summary>
    /// On the first call, takes the text box's LocaId and sets the box's id to -1; later calls
    /// reuse the saved id. The text is formatted with the finished count and then the total count,
    /// for example 12 and 40.
    /// </summary>
    private void UpdateAchievementCounter()
    {
        int uTotalAchievementsCount = CCCAchievementManager.Instance.GetTotalRewardsCount();
        int uTotalFinishedCount = CCCAchievementManager.Instance.GetTotalFinishedCount();

        if (m_AchievementCounter.LocaId >= 0)
        {
            m_AchievementCounterLocaId = m_AchievementCounter.LocaId;
            m_AchievementCounter.LocaId = -1;
        }

        m_AchievementCounter.Text = CDralaviaLocaManager.GetInstance().Get(m_AchievementCounterLocaId, uTotalFinishedCount, uTotalAchievementsCount);
    }


    /// <summary>
    /// An auth success resumes the chain only if a step is waiting for it. An auth failure clears
    /// both waits. Each report result, success or failure, lowers the expected count, and at zero
    /// or below a waiting chain resumes to show the UI. Every event is also passed to
    /// LoginSocialGamingEvent.
    /// </summary>
    public void OnDralaviaEvent(object aSource, int aEventId, object aEventData)
    {
        if (aEventId == CSocialGamingManager.EVENT_AUTH_PLAYER_FINISHED)
        {
            CDralaviaDebug.Log("CCCMenuAchievements: EVENT_AUTH_PLAYER_FINISHED");
            if (m_bWaitForAuthFinished)
            {
                m_bWaitForAuthFinished = false;
                ShowPlayGamesAchievements();
            }
        }
        else if (aEventId == CSocialGamingManager.EVENT_AUTH_PLAYER_FAILED)
        {
            CDralaviaDebug.Log("CCCMenuAchievements: EVENT_AUTH_PLAYER_FAILED");
            m_bWaitForAuthFinished = false;
            m_bWaitForReportFinished = false;
        }
        else if (aEventId == CSocialGamingManager.EVENT_REPORT_ACHIEVEMENT_FINISHED || aEventId == CSocialGamingManager.EVENT_REPORT_ACHIEVEMENT_FAILED)
        {
            if (aEventId == CSocialGamingManager.EVENT_REPORT_ACHIEVEMENT_FINISHED)
            {
                CDralaviaDebug.Log("CCCMenuAchievements: EVENT_REPORT_ACHIEVEMENT_FINISHED");
            }
            else 
            {
                CDralaviaDebug.Log("CCCMenuAchievements: EVENT_REPORT_ACHIEVEMENT_FAILED");
            }
            m_iReportedAchievements--;
            CDralaviaDebug.Log("Reported achievements remaining: " + m_iReportedAchievements);
            if (m_bWaitForReportFinished && m_iReportedAchievements <= 0)
            {
                // The report flag is already false at this point, so this call reaches the show
                // branch, which also clears the wait flags.
                ShowPlayGamesAchievements();
                m_bWaitForReportFinished = false;
            }
        }

        LoginSocialGamingEvent(aSource, aEventId, aEventData);
    }
	
    /// <summary>
    /// Saves the ForceLoginGPGS preference as 2 after a successful auth and 1 after a failed one; a
    /// missing value reads as -1. It writes and saves only when the stored value differs, so
    /// repeated events of the same kind do not save again.
    /// </summary>
    public static void LoginSocialGamingEvent(object aSource, int aEventId, object aEventData)
    {
        if (aEventId == CSocialGamingManager.EVENT_AUTH_PLAYER_FINISHED)
        {
            CDralaviaDebug.Log("LoginSocialGamingEvent: EVENT_AUTH_PLAYER_FINISHED");
            if (PlayerPrefs.GetInt("ForceLoginGPGS", -1) != 2)
            {
                CDralaviaDebug.Log("OnDralaviaEvent: ForceLoginGPGS Save 2");
                PlayerPrefs.SetInt("ForceLoginGPGS", 2);
                PlayerPrefs.Save();
            }
        }
        else if (aEventId == CSocialGamingManager.EVENT_AUTH_PLAYER_FAILED)
        {
            CDralaviaDebug.Log("LoginSocialGamingEvent: EVENT_AUTH_PLAYER_FAILED");
            if (PlayerPrefs.GetInt("ForceLoginGPGS", -1) != 1)
            {
                CDralaviaDebug.Log("OnDralaviaEvent: ForceLoginGPGS Save 1");
                PlayerPrefs.SetInt("ForceLoginGPGS", 1);
                PlayerPrefs.Save();
            }
        }
    }
}
