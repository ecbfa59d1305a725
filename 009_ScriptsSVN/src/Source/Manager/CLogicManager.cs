using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Runs the logics: AddLogic stacks a co-active layer, AddLogicExclusive opens a modal child of the top logic
/// (the logics beneath it get no GUI events until it is gone; its result goes to the parent via OnChildLogicRemoved).
/// </summary>
public class CLogicManager : CDralaviaManagerBase
{
    public enum EAction
    {
        ADD,
        REMOVE,
        UPDATE,
    }

    private static CLogicManager m_Instance;
    private List<CLogic> m_Logics = new List<CLogic>();
    private List<ILogicManagerListener> m_Listeners = new List<ILogicManagerListener>();
    private List<CLogic> m_PersistentUpdates = new List<CLogic>();
    private List<CLogic> m_RemovedInCreation = new List<CLogic>();
    private bool m_bBlocked;

    public static CLogicManager Instance
    {
        get { return m_Instance; }
    }

    public int NumExclusiveLogics
    {
        get { return m_Logics.FindAll(l => l.m_bExclusive).Count; }
    }

    protected override void OnAddManager()
    {
        m_Instance = this;
    }

    protected override void OnRemoveManager()
    {
        RemoveAllLogics();
        m_Instance = null;
    }

    public T AddLogic<T>() where T : CLogic, new()
    {
        return AddLogic<T>(null);
    }

    public T AddLogic<T>(CLogicParams _Params) where T : CLogic, new()
    {
        return CreateLogic<T>(_Params, false);
    }

    public T AddLogicExclusive<T>() where T : CLogic, new()
    {
        return AddLogicExclusive<T>(null);
    }

    public T AddLogicExclusive<T>(CLogicParams _Params) where T : CLogic, new()
    {
        return CreateLogic<T>(_Params, true);
    }

    private T CreateLogic<T>(CLogicParams _Params, bool _bExclusive) where T : CLogic, new()
    {
        T logic = new T();
        logic.m_Parent = m_Logics.Count > 0 ? m_Logics[m_Logics.Count - 1] : null;
        logic.m_bExclusive = _bExclusive;
        logic.m_Identifier = _Params != null ? _Params.m_Identifier : null;
        m_Logics.Add(logic);
        logic.OnParams(_Params);
        logic.OnPostConstruct();
        logic.OnLoad();
        if (!logic.m_bRemoved)
        {
            LoadScene(logic, logic.Scene);
            CLogicGui logicGui = logic as CLogicGui;
            if (logicGui != null)
            {
                LoadScene(logic, logicGui.GuiScene);
            }
        }
        return logic;
    }

    private static void LoadScene(CLogic _Logic, string _Scene)
    {
        if (!string.IsNullOrEmpty(_Scene))
        {
            _Logic.m_Loads.Add(SceneManager.LoadSceneAsync(_Scene, LoadSceneMode.Additive));
        }
    }

    public void RemoveLogic(CLogic _Logic)
    {
        if (_Logic == null || _Logic.m_bRemoved)
        {
            return;
        }
        // its modal children go with it, the newest first
        for (int i = m_Logics.Count - 1; i >= 0; i--)
        {
            if (i < m_Logics.Count && m_Logics[i].m_Parent == _Logic && m_Logics[i].m_bExclusive)
            {
                RemoveLogic(m_Logics[i]);
            }
        }
        RemoveSingleLogic(_Logic);
    }

    public void RemoveLogic(Type _Type)
    {
        foreach (CLogic logic in m_Logics.ToArray())
        {
            if (_Type.IsInstanceOfType(logic))
            {
                RemoveLogic(logic);
            }
        }
    }

    /// <summary>
    /// Removes only this logic; its children get its parent.
    /// </summary>
    public void RemoveSingleLogic(CLogic _Logic)
    {
        if (_Logic == null || _Logic.m_bRemoved)
        {
            return;
        }
        _Logic.m_bRemoved = true;
        CLogicResult result = _Logic.OnRemove();
        _Logic.OnEnd();
        _Logic.DestroyScenes();
        if (!_Logic.m_bStarted)
        {
            m_RemovedInCreation.Add(_Logic);
        }
        m_Logics.Remove(_Logic);
        m_PersistentUpdates.Remove(_Logic);
        foreach (CLogic logic in m_Logics)
        {
            if (logic.m_Parent == _Logic)
            {
                logic.m_Parent = _Logic.m_Parent;
            }
        }
        foreach (ILogicManagerListener listener in m_Listeners.ToArray())
        {
            listener.OnLogicAction(_Logic, EAction.REMOVE);
        }
        if (_Logic.m_bExclusive && _Logic.m_Parent != null && !_Logic.m_Parent.m_bRemoved)
        {
            _Logic.m_Parent.OnChildLogicRemoved(result);
        }
    }

    /// <summary>
    /// Removes the logics added after the given one.
    /// </summary>
    public void RemoveLogicAfter(CLogic _Logic)
    {
        int index = m_Logics.IndexOf(_Logic);
        if (index < 0)
        {
            return;
        }
        while (m_Logics.Count > index + 1)
        {
            RemoveLogic(m_Logics[m_Logics.Count - 1]);
        }
    }

    public void RemoveLogicAfter(Type _Type)
    {
        RemoveLogicAfter(m_Logics.Find(l => _Type.IsInstanceOfType(l)));
    }

    public void RemoveAllLogics()
    {
        while (m_Logics.Count > 0)
        {
            RemoveLogic(m_Logics[m_Logics.Count - 1]);
        }
    }

    public T GetLogic<T>() where T : CLogic
    {
        return GetLogic<T>(null);
    }

    /// <summary>
    /// The newest started logic of type T (and of the given class name, if one is given).
    /// </summary>
    public T GetLogic<T>(string _ClassName) where T : CLogic
    {
        for (int i = m_Logics.Count - 1; i >= 0; i--)
        {
            T logic = m_Logics[i] as T;
            if (logic != null && logic.m_bStarted && (_ClassName == null || logic.GetType().Name == _ClassName))
            {
                return logic;
            }
        }
        return null;
    }

    public T GetLogicByIdentifier<T>(string _Identifier) where T : CLogic
    {
        for (int i = m_Logics.Count - 1; i >= 0; i--)
        {
            T logic = m_Logics[i] as T;
            if (logic != null && logic.Identifier == _Identifier)
            {
                return logic;
            }
        }
        return null;
    }

    public CLogic GetParentLogic(CLogic _Logic)
    {
        return _Logic != null ? _Logic.m_Parent : null;
    }

    public bool IsLogicInCreation<T>() where T : CLogic
    {
        return m_Logics.Exists(l => l is T && !l.m_bStarted);
    }

    public void AddListener(ILogicManagerListener _Listener)
    {
        if (!m_Listeners.Contains(_Listener))
        {
            m_Listeners.Add(_Listener);
        }
    }

    public void RemoveListener(ILogicManagerListener _Listener)
    {
        m_Listeners.Remove(_Listener);
    }

    /// <summary>
    /// The logic keeps being updated while the manager is blocked.
    /// </summary>
    public void AddPersistentUpdate(CLogic _Logic)
    {
        if (!m_PersistentUpdates.Contains(_Logic))
        {
            m_PersistentUpdates.Add(_Logic);
        }
    }

    public void RemovePersistentUpdate(CLogic _Logic)
    {
        m_PersistentUpdates.Remove(_Logic);
    }

    /// <summary>
    /// A blocked manager gives its logics neither updates (but the persistent ones) nor GUI events.
    /// </summary>
    public void BlockManager(bool _bBlock)
    {
        m_bBlocked = _bBlock;
    }

    internal bool IsClaimed(GameObject _Object)
    {
        return m_Logics.Exists(l => l.m_SceneObjects.Contains(_Object));
    }

    // The screens of a new logic go in front of those of the logics there are.
    private void SetLayerDepth(CLogicGui _Logic)
    {
        float depth = 9;
        foreach (CLogic logic in m_Logics)
        {
            CLogicGui logicGui = logic as CLogicGui;
            if (logicGui != null && logicGui != _Logic && logicGui.m_bStarted)
            {
                depth = Mathf.Max(depth, logicGui.m_fLayerDepth);
            }
        }
        _Logic.SetLayerDepth(depth + 1);
    }

    /// <summary>
    /// Whether the logic gets GUI events: not while the manager is blocked, nor beneath the newest modal logic.
    /// </summary>
    internal bool IsInputActive(CLogic _Logic)
    {
        if (m_bBlocked || _Logic.m_bRemoved || !_Logic.m_bStarted)
        {
            return false;
        }
        int exclusive = m_Logics.FindLastIndex(l => l.m_bExclusive);
        return m_Logics.IndexOf(_Logic) >= exclusive;
    }

    private bool Updates(CLogic _Logic)
    {
        return _Logic.m_bStarted && !_Logic.m_bRemoved && (!m_bBlocked || m_PersistentUpdates.Contains(_Logic));
    }

    protected override void OnUpdateManager(float aTimeElapsed)
    {
        // scenes of logics removed while they loaded go when they are there
        foreach (CLogic logic in m_RemovedInCreation.ToArray())
        {
            if (logic.m_Loads.TrueForAll(op => op.isDone))
            {
                m_RemovedInCreation.Remove(logic);
                logic.OnScenesLoaded();
                logic.DestroyScenes();
            }
        }
        // the logics whose scenes are there get their screens first, then start in order (a match's logic reads its GUI's
        // screen), then the listeners hear of them (the tutorial hears of the match once its GUI has started)
        List<CLogic> starting = new List<CLogic>();
        foreach (CLogic logic in m_Logics.ToArray())
        {
            if (!logic.m_bStarted && !logic.m_bRemoved && logic.m_Loads.TrueForAll(op => op.isDone))
            {
                logic.OnScenesLoaded();
                if (logic is CLogicGui)
                {
                    SetLayerDepth((CLogicGui)logic);
                }
                logic.m_bStarted = true;
                starting.Add(logic);
            }
        }
        foreach (CLogic logic in starting)
        {
            if (!logic.m_bRemoved)
            {
                logic.OnStart();
            }
        }
        foreach (CLogic logic in starting)
        {
            foreach (ILogicManagerListener listener in m_Listeners.ToArray())
            {
                if (!logic.m_bRemoved)
                {
                    listener.OnLogicAction(logic, EAction.ADD);
                }
            }
        }
        foreach (CLogic logic in m_Logics.ToArray())
        {
            if (Updates(logic))
            {
                logic.OnUpdate();
                foreach (ILogicManagerListener listener in m_Listeners.ToArray())
                {
                    listener.OnLogicUpdate(logic);
                }
            }
        }
    }

    protected override void OnLateUpdateManager()
    {
        foreach (CLogic logic in m_Logics.ToArray())
        {
            if (Updates(logic))
            {
                logic.PostUpdate();
                foreach (ILogicManagerListener listener in m_Listeners.ToArray())
                {
                    listener.OnLogicPostUpdate(logic);
                }
            }
        }
    }
}
