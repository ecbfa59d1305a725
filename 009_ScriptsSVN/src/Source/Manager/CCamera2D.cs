using UnityEngine;

/// <summary>
/// A camera over a 2D arena: its size and centre, and whether it looks at it mirrored (the player on the right side).
/// </summary>
public class CCamera2D : CCamera
{
	protected static Camera m_instanceUnityCamera;

	protected Vector2 m_vArenaSize;
	protected Vector2 m_vArenaPos;
	protected bool m_bFlippedCamera;

	public Vector2 ArenaSize
	{
		get { return m_vArenaSize; }
	}

	public Vector2 ArenaPos
	{
		get { return m_vArenaPos; }
	}

	public bool FlippedCamera
	{
		get { return m_bFlippedCamera; }
	}
}
