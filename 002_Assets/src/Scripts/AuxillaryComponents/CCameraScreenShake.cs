/*
 * Serializable set of screen-shake start values: the delay per step, the number of steps and the
 * size difference, all filled by the constructor.
 */
using System;

[Serializable]
public class CCameraScreenShake
{
	public float StartStepDelay;

	public int StartStepNum;

	public float StartOrthoSizeDiff;

	public CCameraScreenShake(float _fStepDelay, int _iStepNum, float _fOrthoSizeDiff)
	{
		StartStepDelay = _fStepDelay;
		StartStepNum = _iStepNum;
		StartOrthoSizeDiff = _fOrthoSizeDiff;
	}
}
