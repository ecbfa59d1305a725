using System;
using UnityEngine;

/// <summary>
/// This is the base class for any managers, meaning this is the base implementation
/// of the manager pattern.  Managers need to be added in DralaviaGlobalManager.  
/// All managers need to be derived from this class.
/// </summary>
public class CDralaviaManagerBase : UnityEngine.Object
{
    /// <summary>
    /// Set by CDralaviaMasterManager.AddManager and used to look managers up in Get and
    /// RemoveManager.
    /// </summary>
    private string m_Name;

    /// <summary>
    /// Assigned by the master manager only in the editor; it stays null in builds.
    /// </summary>
    public System.Type m_EditorType;

    /// <summary>
    /// Managers are created through AddManager&lt;T&gt;() with new T(), which this accessibility
    /// permits for derived types.
    /// </summary>
    protected internal CDralaviaManagerBase() { }

    /// <summary>
    /// It is a good idea to accociate each manager name with the ClassName of the manager.  
    /// </summary>
    /// <value>Manager name</value>
    public string Name
    {
        get { return m_Name; }
        set { m_Name = value;  }
    }

    /// <summary>
    /// Runs on the garbage collector's finalizer thread, only to log when a manager is collected.
    /// </summary>
    ~CDralaviaManagerBase()
    {
        CDralaviaDebug.Log("~" + ToString(),  CDralaviaLogType.Memory);
    }

    /// <summary>
    /// Called upon the add to the manager.
    /// This base implementation doesn't do anything but is helpful for specialized version.
    /// </summary>
    protected virtual void OnAddManager() { }

    /// <summary>
    /// This base implemetation doesn't do anything either but it's means for the derived class
    /// to know when the manager is going to be removed.
    /// </summary>
    protected virtual void OnRemoveManager() { }

	/// <summary>
	/// Executed during the MasterController's update loop.
    /// This base implemetation doesn't do anything either so it's means for the derived class
    /// to know when the manager is going to be updated.
	/// </summary>
	/// <param name="aTimeElapsed">The time elapsed since the last update cycle.</param>
    protected virtual void OnUpdateManager(float aTimeElapsed) { }

    protected virtual void OnLateUpdateManager() { }

    protected virtual void OnApplicationFocus(bool _Focus) { }

    protected virtual void OnApplicationPause(bool _PauseStatus) { }

    /// <summary>
    /// These internal wrappers let CDralaviaMasterManager invoke the protected hooks without making
    /// them public.
    /// </summary>
    internal void CallOnAddManager() { OnAddManager(); }

    internal void CallOnRemoveManager() { OnRemoveManager(); }

    internal void CallOnUpdateManager(float aTimeElapsed) { OnUpdateManager(aTimeElapsed); }

    internal void CallOnLateUpdateManager() { OnLateUpdateManager(); }

    internal void CallOnApplicationFocus(bool _Focus) { OnApplicationFocus(_Focus); }

    internal void CallOnApplicationPause(bool _PauseStatus) { OnApplicationPause(_PauseStatus); }
}
