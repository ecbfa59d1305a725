/*
 * Holds the shared arena size and the screen's current width-to-height ratio.
 */
using UnityEngine;

public static class CGameGlobals
{
	public static Vector2 ArenaSize = new Vector2(2048.0f, 768.0f);

	public static float screenAspectRatio
	{
		get { return (float)Screen.width / Screen.height; }
	}
}
