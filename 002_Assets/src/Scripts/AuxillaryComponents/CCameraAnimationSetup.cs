/*
 * Unity component that holds four screen-shake parameter sets, one each for component hits,
 * component destruction, environment hits and meteor hits.
 */
using System.Reflection;
using System;
using UnityEngine;

[Serializable]
[AddComponentMenu("DRALAVIASetup/CameraAnimationSetup"), Obfuscation(Exclude = true)]
public class CCameraAnimationSetup : MonoBehaviour
{
	public CCameraScreenShake ScreenShake_HitComponent;

	public CCameraScreenShake ScreenShake_DestroyComponent;

	public CCameraScreenShake ScreenShake_EnvironmentHit;

	public CCameraScreenShake ScreenShake_MeteorHit;
}
