using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class CDralaviaMasterManager
{
    public class CManagerEntry
    {
        public CManagerEntry(CDralaviaManagerBase _Manager)
        {
            m_Manager = _Manager;
            m_UpdateActive = true;
            m_LateUpdateActive = true;
        }
        public bool m_UpdateActive;
        public bool m_LateUpdateActive;
        public CDralaviaManagerBase m_Manager;
    }

    private CDralaviaGenericDelegate<Action<bool>> m_OnLateApplicationFocusChanged;
    public CDralaviaGenericDelegate<Action<bool>> OnLateApplicationFocusChanged
    {
        get { return m_OnLateApplicationFocusChanged; }
        set { m_OnLateApplicationFocusChanged = value; }
    }

    private static List<KeyValuePair<Type, Type>> m_EditorEntryCache;

    protected static CDralaviaMasterManager instance;
    public static CDralaviaMasterManager Instance
    {
        get
        {
            // The first access also creates the updater GameObject that drives OnUpdate and
            // OnLateUpdate.
            if (instance == null)
            {
                instance = new CDralaviaMasterManager();
                CreateUpdater();
            }
            return instance;
        }
    }
    /// <summary>
    /// Snapshot buffer, so managers can add or remove managers during a callback without breaking
    /// the loop. More than 64 managers makes CopyTo throw.
    /// </summary>
    private CManagerEntry[] m_ManagersCopy = new CManagerEntry[64]; 
    private List<CManagerEntry> m_Managers = new List<CManagerEntry>();
    public List<CManagerEntry> Managers
    {
        get { return m_Managers; }
        set { m_Managers = value; }
    }

    public CDralaviaMasterManager()
    {
    }

    ~CDralaviaMasterManager()
    {
    }

    public void OnApplicationQuit()
    {
        CDralaviaDebug.Log("CDralaviaMasterManager() On application quit caught removing all managers!");
        DestroyAllManagers();
    }

    /// <summary>
    /// Creates an updater so that the manager's onUpdate function will be called
    /// </summary>
    static void CreateUpdater()
    {
        // An updater is created only in play mode.
        if (GameObject.Find("MasterManagerUpdater") == null && Application.isPlaying)
        {
            GameObject updater = new GameObject(CUtils.GetSystemStringPrefix("MasterManagerUpdater"));
            updater.AddComponent<CDralaviaMasterManagerUpdater>();
        }
    }

    /// <summary>
    /// Adds a manager.
    /// </summary>
    /// <param name="aManagerName">A unique name for the manager</param>
    public T AddManager<T>(string aManagerName) where T : CDralaviaManagerBase, new()
    {
        // Create script object
        T theManager = new T();

        CDralaviaDebug.Log("Adding manager: " + theManager.ToString() + " as \"" + aManagerName + "\"");
        // The name and editor type are set before OnAddManager, so the hook can already rely on
        // them.
        theManager.Name = aManagerName;

        theManager.m_EditorType = SearchCustomEditorType(theManager.GetType());

        // The entry is added before OnAddManager runs, so the new manager can already be found
        // with Get while it initialises.
        m_Managers.Add(new CManagerEntry(theManager));

        CDralaviaStopWatch.Start("OnAddManager:" + theManager.Name);
        theManager.CallOnAddManager();
        CDralaviaStopWatch.StopAndRemove("OnAddManager:" + theManager.Name);

        return theManager;
    }

    /// <summary>
    /// Get the manager of the given name. Recommend a more thorough way is to use Get<T>().
    /// </summary>
    /// <param name="aManagerName">Name of the manager to return</param>
    /// <returns>The manager or null if not found</returns>
    public CDralaviaManagerBase Get(string aManagerName)
    {
        if (aManagerName == null)
        {
            // Execution continues after the log. With a null name, the call below returns the
            // first manager in the list.
            CDralaviaDebug.LogError("CDralaviaMasterManager::Get() invalid parameter!");
        }

        return Get<CDralaviaManagerBase>(aManagerName);
    }

    /// <summary>
    /// Gets the manager of type T. This function should be avoided if possible since multiple managers could have the same name.
    /// </summary>
    /// <typeparam name="T">The expected type of the manager</typeparam>
    /// <returns>strongly typed manager</returns>
    public T Get<T>() where T : CDralaviaManagerBase
    {
        return Get<T>(null);
    }

    /// <summary>
    /// Get the manager of the given name of type T. If the name of the specific manager is unknown use Get<T>().
    /// </summary>
    /// <typeparam name="T">The expected type of the manager</typeparam>
    /// <param name="aManagerName">Name of the manager to return</param>
    /// <returns>strongly typed manager</returns>
    public T Get<T>(string aManagerName) where T : CDralaviaManagerBase
    {
        // Matches the first manager, in insertion order, whose type is T or derives from T. A null
        // name matches any.
        foreach (CManagerEntry managerEntry in m_Managers)
        {
            if (managerEntry.m_Manager as T != null)
            {
                if (aManagerName == null)
                {
                    return managerEntry.m_Manager as T;
                }
                if (managerEntry.m_Manager.Name == aManagerName)
                {
                    return managerEntry.m_Manager as T;
                }
            }
        }

        return default(T);
    }


    public CManagerEntry GetManagerEntry(Type _T , string aManagerName)
    {
        foreach (CManagerEntry managerEntry in m_Managers)
        {
            // Unlike Get<T>, only the exact type matches, not derived types.
            if (managerEntry.m_Manager.GetType() == _T)
            {
                if (aManagerName == null)
                {
                    return managerEntry;
                }
                if (managerEntry.m_Manager.Name == aManagerName)
                {
                    return managerEntry;
                }
            }
        }

        return null;
    }

    public bool RemoveManager(string aManagerName)
    {
        // Only the first manager with a matching name is removed.
        for (int i = 0; i < m_Managers.Count; i++)
        {
            if (m_Managers[i].m_Manager.Name == aManagerName)
            {
                CDralaviaDebug.Log("Removing manager: \"" + m_Managers[i].m_Manager.Name + "\"");
                // its OnRemoveManager may remove other managers and move it in the list
                CManagerEntry entry = m_Managers[i];
                entry.m_Manager.CallOnRemoveManager();
                // Removed by reference, because the callback may have shifted its index.
                m_Managers.Remove(entry);
                return true;
            }
        }

        return false;
    }


    public void DestroyAllManagers()
    {
        // Managers are removed in reverse order of addition, so later managers, which may depend
        // on earlier ones, go first.
        for (int i = m_Managers.Count - 1; i >= 0; i--)
        {
            m_Managers[i].m_Manager.CallOnRemoveManager();
        }
            
        m_Managers.Clear();
    }

    public void OnUpdate(float timeElapsed)
    {
        UpdateCopy(m_Managers, timeElapsed);
    }

    public void OnUpdate()
    {
        float timeElapsed = CUtils.UpdateTimer();
        OnUpdate(timeElapsed);
    }

    public void OnLateUpdate()
    {
        LateUpdateCopy(m_Managers);
    }

    private void UpdateCopy(List<CManagerEntry> managers, float timeElapsed)
    {
        if (managers != null)
        {
            int count = managers.Count;
            // Only the first count snapshot slots are current. Later slots may hold stale entries
            // from a longer list.
            managers.CopyTo(m_ManagersCopy, 0);

            for (int i = 0; i < count; i++)
            {
                CManagerEntry manager = m_ManagersCopy[i];
                // Entries removed during this frame still get their callback, because the loop
                // uses the snapshot.
                if (manager.m_UpdateActive)
                {
                    manager.m_Manager.CallOnUpdateManager(timeElapsed);
                }
            }
        }
    }

    private void LateUpdateCopy(List<CManagerEntry> managers)
    {
        if (managers != null)
        {
            int count = managers.Count;
            managers.CopyTo(m_ManagersCopy, 0);

            for (int i = 0; i < count; i++)
            {
                if (m_ManagersCopy[i].m_LateUpdateActive)
                {
                    m_ManagersCopy[i].m_Manager.CallOnLateUpdateManager();
                }
            }
        }
    }

    System.Type SearchCustomEditorType(System.Type aEditorFor)
    {

        // The attribute scan runs only in the editor.
        if (!CDralaviaAppInfo.IsInEditor())
        {
            return null;
        }

        // The cache is static, so the assembly scan runs once per domain for all instances.
        if (m_EditorEntryCache == null)
        {
            m_EditorEntryCache = new List<KeyValuePair<Type, Type>>(32);

            // Find the editor classes by their custom manager editor attribute.
            dralaviaCustomManagerEditorAttributes editorAttributes;


            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                foreach (Type t in a.GetTypes())
                {
                    foreach (object attribute in t.GetCustomAttributes(true))
                    {
                        editorAttributes = attribute as dralaviaCustomManagerEditorAttributes;
                        if (editorAttributes != null)
                        {
                            m_EditorEntryCache.Add(new KeyValuePair<Type, Type>(editorAttributes.IsEditorFor, t));
                        }
                    }
                }
            }
        }

        foreach (KeyValuePair<Type, Type> kvt in m_EditorEntryCache)
        { 
            // The first editor registered for the exact type wins.
            if (kvt.Key == aEditorFor)
            {               
                return kvt.Value;
            }
        }

        return null;
    }

    public void OnApplicationFocus(bool _Focus)
    {
        System.Console.WriteLine("OnApplicationFocus Begin: " + _Focus);
        System.Console.Out.Flush();

        // There have been some odd behaviors on iOS where the focus comes back long after
        // the object is released so we need to guard against that
        CDralaviaDebug.Log("OnApplicationFocus Begin: " + _Focus);
        if (m_Managers != null)
        {
            int count = m_Managers.Count;
            m_Managers.CopyTo(m_ManagersCopy, 0);

            for (int i = 0; i < count; i++)
            {
                m_ManagersCopy[i].m_Manager.CallOnApplicationFocus(_Focus);
            }
        }

        // Fired only after every manager has handled the focus change.
        if (m_OnLateApplicationFocusChanged != null && m_OnLateApplicationFocusChanged.Valid)
        {
            m_OnLateApplicationFocusChanged.fire(_Focus);
        }

        CDralaviaDebug.Log("OnApplicationFocus End");
    }

    public void OnApplicationPause(bool _PauseStatus)
    {
        System.Console.WriteLine("OnApplicationPause Begin: " + _PauseStatus);
        System.Console.Out.Flush();

        // There have been some odd behaviors on iOS where the focus comes back long after
        // the object is released so we need to guard against that
        CDralaviaDebug.Log("OnApplicationPause Begin: " + _PauseStatus);
        if (m_Managers != null)
        {
            int count = m_Managers.Count;
            m_Managers.CopyTo(m_ManagersCopy, 0);

            for (int i = 0; i < count; i++)
            {
                m_ManagersCopy[i].m_Manager.CallOnApplicationPause(_PauseStatus);
            }
        }

        CDralaviaDebug.Log("OnApplicationPause End");
    }

    //
    // Update and LateUpdate controll section:
    //
    public void EnableUpdateForAllManagers(bool _bEnable)
    {
        foreach (CManagerEntry entry in m_Managers)
        {
            entry.m_UpdateActive = _bEnable;
        }
    }

    public void EnableLateUpdateForAllManagers(bool _bEnable)
    {
        foreach (CManagerEntry entry in m_Managers)
        {
            entry.m_LateUpdateActive = _bEnable;
        }
    }

    public void EnableUpdateForManager(Type _T, bool _bEnable)
    {
        CManagerEntry entry = GetManagerEntry(_T, null);
        // The entry is used right after the assert, so the type must have been added, and as its
        // exact type.
        CDralaviaDebug.Assert(entry != null);
        entry.m_UpdateActive = _bEnable;
    }

    public void EnableLateUpdateForManager(Type _T, bool _bEnable)
    {
        CManagerEntry entry = GetManagerEntry(_T, null);
        CDralaviaDebug.Assert(entry != null);
        entry.m_LateUpdateActive = _bEnable;
    }
}
