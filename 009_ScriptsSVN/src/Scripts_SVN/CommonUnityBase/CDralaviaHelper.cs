/*
 * Platform helpers. Two setters only record the loading-screen flag and the indicator position,
 * one method reads the maximum texture size, and two report memory figures in KiB from the .NET
 * GC.
 */
using System;
using UnityEngine;

public static class CDralaviaHelper
{
	private static bool s_LoadingScreenShown;
	private static Vector2 s_LoadingIndicatorPos;

	public static void ShowLoadingScreen(bool _Show)
	{
		s_LoadingScreenShown = _Show;
	}

	public static void SetLoadingIndicatorPos(float _X, float _Y)
	{
		s_LoadingIndicatorPos = new Vector2(_X, _Y);
	}

	public static int GetMaxSupportedTextureSize()
	{
		return SystemInfo.maxTextureSize;
	}

	public static long GetMemTotal()
	{
		return GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / 1024;
	}

	public static long GetMemFree()
	{
		// Managed heap bytes are read without forcing a collection. Both figures are divided by
		// 1024 with integer truncation, so they are compared in whole KiB.
		return GetMemTotal() - GC.GetTotalMemory(false) / 1024;
	}
}
