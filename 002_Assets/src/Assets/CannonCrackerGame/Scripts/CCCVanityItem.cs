/*
 * Loops the clips of the first Animation under this object, picking a random clip whenever none is
 * playing. Awake caches the clips and either gives them random speeds or, with the delay option,
 * stops playback and sets a start delay that Update counts down before playing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CCCVanityItem : CCCGameObject 
{
	protected Animation m_RootAnimation;  
	private List<AnimationState> m_AniStates;

	protected bool m_bDelayOption=false;
	protected float m_fStartDelay=0f;

	public CCCVanityItem()
	{

	}

    public Animation RootAnimation
    {
        get { return m_RootAnimation; }
    }

    protected override void Awake()
    {
		base.Awake();

		m_RootAnimation = gameObject.GetComponentInChildren<Animation>();
        
		if (m_RootAnimation)
        {
			m_AniStates = new List<AnimationState>();

			foreach(AnimationState ani in m_RootAnimation)
			{
				m_AniStates.Add(ani);

				if(!m_bDelayOption)
					ani.speed = 1.0f - CGameManager.Instance.GetRandomSpeedVariance(10.0f);
			}

			if(m_bDelayOption)
				m_RootAnimation.Stop();
		} 

		if(m_bDelayOption)
			m_fStartDelay = CGameManager.GetRandomDelay(2.0f);
	}

    protected override void Update()
    {
		base.Update();

		// Checking the component also keeps m_AniStates from being read when Awake never created
		// it, since the list exists only alongside an Animation.
		if (m_RootAnimation && !m_RootAnimation.isPlaying)
        {
			bool bPlay = false;

			if(m_fStartDelay>0f)
			{
				m_fStartDelay-=CUtils.DeltaTime;
				if(m_fStartDelay<=0f)
				{
					bPlay = true;
				}
			}
			else
			{
				bPlay = true;
			}

			if(bPlay)
			{
				// With one state or none, no random pick is made and Play restarts the default
				// clip.
				if(CGameManager.Instance!=null && m_AniStates.Count>1)
				{
					int iIndex = CGameManager.Rand.Next(m_AniStates.Count);
					m_RootAnimation.CrossFade(m_AniStates[iIndex].name);

					if(!m_bDelayOption)
						m_AniStates[iIndex].speed = 1.0f - CGameManager.Instance.GetRandomSpeedVariance(10.0f);
				}
			
				// This delay is counted down only after the new clip ends, so it acts as a pause
				// between clips.
				if(m_bDelayOption)
					m_fStartDelay = CGameManager.GetRandomDelay(1.0f);

				m_RootAnimation.Play();
			}
		}
	}

}
