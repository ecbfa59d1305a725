/*
 * Center and size vectors that CCCFortressManager.GetObjectDimensions returns for a GameObject.
 */
using UnityEngine;

public struct ObjectDimensions
{
	public Vector3 m_vCenterPos;
	public Vector3 m_vSize;
}
