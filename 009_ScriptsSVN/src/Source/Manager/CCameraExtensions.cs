/*
 * Extension that switches a Unity camera's rendering on or off.
 */
using UnityEngine;

public static class CCameraExtensions
{
	public static void SetEnabledDralavia(this Camera _Camera, bool _Enabled)
	{
		_Camera.enabled = _Enabled;
	}
}
