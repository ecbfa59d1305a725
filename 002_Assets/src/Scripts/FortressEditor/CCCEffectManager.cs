/*
 * Keeps a list of pending visual effects and, on every manager update, counts each one's delay
 * down by CUtils.DeltaTime. When a delay reaches zero or below, the effect is played through
 * CGameManager.InitExplosion and the event is dropped from the list. Instance resolves the manager
 * through the master manager's registry.
 */
using System.Collections.Generic;
using UnityEngine;

public class CCCEffectEvent
{
    public string EffectName;
    /// <summary>
    /// Remaining seconds before the effect plays; a delay of 0 or less plays it on the next update
    /// after AddEffect.
    /// </summary>
    public float InitDelay;
    public Vector3 Position;
    public string SoundName;
}
/// <summary>
/// Manager that plays queued effects once their delay has run out.
/// </summary>
public class CCCEffectManager : CDralaviaManagerBase
{
    protected List<CCCEffectEvent> m_EffectQueue = new List<CCCEffectEvent>();
    /// <summary>
    /// Scratch list of events that fired this update, cleared at the end of every update.
    /// </summary>
    protected List<CCCEffectEvent> m_RemoveList = new List<CCCEffectEvent>();
    public static CCCEffectManager Instance
    {
        get
        {
            return CDralaviaMasterManager.Instance.Get<CCCEffectManager>();
        }

    }
    //-----------------------------------------------------------------------------
    protected override void OnAddManager()
    {
        base.OnAddManager();
    }

    /// <summary>
    /// Overridden to update all temporary infomations.
    /// </summary>
    protected override void OnUpdateManager(float aTimeElapsed)
    {
        base.OnUpdateManager(aTimeElapsed);

        // Several events can fire in the same update, and each fires only once because it is
        // removed straight after.
        for (int i = 0; i < m_EffectQueue.Count; ++i)
        {
            m_EffectQueue[i].InitDelay -= CUtils.DeltaTime;

            if (m_EffectQueue[i].InitDelay <= 0.0f)
            {
                CGameManager.InitExplosion(m_EffectQueue[i].EffectName, m_EffectQueue[i].Position, m_EffectQueue[i].SoundName);
                m_RemoveList.Add(m_EffectQueue[i]);
            }
        }
        // Removal is done here, after the loop, so the queue is not shrunk while it is being
        // indexed.
        foreach (CCCEffectEvent evt in m_RemoveList)
        {
            m_EffectQueue.Remove(evt);
        }
        m_RemoveList.Clear();
    }

    /// <summary>
    /// Overridden to clean up after the manager.
    /// </summary>
    protected override void OnRemoveManager()
    {
        base.OnRemoveManager();
    }

    /// <summary>
    /// _soundname defaults to null and is passed unchanged to InitExplosion when the effect fires.
    /// </summary>
    public void AddEffect(string _name, float _initTime, Vector3 _position, string _soundname = null)
    {
        CCCEffectEvent effEvent = new CCCEffectEvent();
        effEvent.EffectName = _name;
        effEvent.InitDelay = _initTime;
        effEvent.Position = _position;
        effEvent.SoundName = _soundname;
        m_EffectQueue.Add(effEvent);
        CDralaviaDebug.LogWarning("AddEffect");
    }



}
