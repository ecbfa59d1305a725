/*
 * Adds the close time limit read by CCCPopupRequesterTimed, defaulting to 0.
 */
using UnityEngine;

public class CCCPopupRequesterTimedParams : CCCPopupRequesterParams 
{
	public float m_fTimeLimit = 0.0f;
}
