using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A screen's or a game state's logic, run by the CLogicManager:
/// OnParams, OnPostConstruct, OnLoad, (its scenes load), OnStart, then each frame OnUpdate and PostUpdate; OnRemove and OnEnd at removal.
/// </summary>
public class CLogic
{
    private string m_Scene;
    private CLogicResult m_Result;
    internal string m_Identifier;
    internal CLogic m_Parent;
    internal bool m_bExclusive;
    internal bool m_bStarted;
    internal bool m_bRemoved;
    internal List<AsyncOperation> m_Loads = new List<AsyncOperation>();
    internal List<GameObject> m_SceneObjects = new List<GameObject>();

    /// <summary>
    /// Name of the (non GUI) scene this logic loads.
    /// </summary>
    public string Scene
    {
        get { return m_Scene; }
        set { m_Scene = value; }
    }

    public string Identifier
    {
        get { return m_Identifier; }
    }

    public CLogicResult Result
    {
        get { return m_Result; }
        set { m_Result = value; }
    }

    public virtual void OnParams(CLogicParams _Params) { }

    public virtual void OnPostConstruct() { }

    public virtual void OnLoad() { }

    public virtual void OnStart() { }

    public virtual void OnUpdate() { }

    public virtual void PostUpdate() { }

    public virtual void OnEnd() { }

    /// <summary>
    /// Called when the logic is removed; the result goes to the parent logic.
    /// </summary>
    public virtual CLogicResult OnRemove()
    {
        return m_Result;
    }

    public virtual void OnChildLogicRemoved(CLogicResult _Result) { }

    internal virtual void OnScenesLoaded()
    {
        foreach (GameObject go in Object.FindObjectsOfType<GameObject>())
        {
            if (go.transform.parent == null && go.name == m_Scene && !CLogicManager.Instance.IsClaimed(go))
            {
                m_SceneObjects.Add(go);
            }
        }
    }

    internal virtual void DestroyScenes()
    {
        foreach (GameObject go in m_SceneObjects)
        {
            if (go != null)
            {
                Object.Destroy(go);
            }
        }
        m_SceneObjects.Clear();
    }

    public override string ToString()
    {
        return GetType().Name;
    }
}
