// Stand-in for UnityEngine.Input, KeyCode, Touch and TouchScreenKeyboard: state fed by the host (EngineHost);
// Down/Up edges last one frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow, Mouse0 = 323, Mouse1, Mouse2
	}
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
		public int tapCount { get; set; }
	}

	public static class Input
	{
		internal static Vector3 s_MousePosition;
		static bool[] s_Buttons = new bool[3], s_Down = new bool[3], s_Up = new bool[3];
		static HashSet<KeyCode> s_Keys = new HashSet<KeyCode>(), s_KeysDown = new HashSet<KeyCode>(), s_KeysUp = new HashSet<KeyCode>();

		public static Vector3 mousePosition { get { return s_MousePosition; } }
		public static bool GetMouseButton(int b) { return s_Buttons[b]; }
		/// <summary>
		/// This always returns 0 for every name. Unity returns the axis value and throws
		/// ArgumentException for an axis that is not set up.
		/// </summary>
		public static float GetAxis(string name) { return 0f; }
		public static bool GetMouseButtonDown(int b) { return s_Down[b]; }
		public static bool GetMouseButtonUp(int b) { return s_Up[b]; }
		// The default input axes: "Fire1" is the left mouse button (or left ctrl), "Fire2" the right, "Fire3" the middle.
		static int Button(string name) { return name == "Fire2" ? 1 : name == "Fire3" ? 2 : 0; }
		/// <summary>
		/// Any name other than Fire2 or Fire3 reads mouse button 0, and keys never count toward a
		/// button. Unity throws for a button name that is not set up.
		/// </summary>
		public static bool GetButton(string name) { return s_Buttons[Button(name)]; }
		public static bool GetButtonDown(string name) { return s_Down[Button(name)]; }
		public static bool GetButtonUp(string name) { return s_Up[Button(name)]; }
		public static bool GetKey(KeyCode k) { return s_Keys.Contains(k); }
		public static bool GetKeyDown(KeyCode k) { return s_KeysDown.Contains(k); }
		public static bool GetKeyUp(KeyCode k) { return s_KeysUp.Contains(k); }
		public static bool anyKey { get { return s_Keys.Count > 0 || s_Buttons[0] || s_Buttons[1] || s_Buttons[2]; } }
		public static bool anyKeyDown { get { return s_KeysDown.Count > 0 || s_Down[0] || s_Down[1] || s_Down[2]; } }
		/// <summary>
		/// There are never any touches here, unlike Unity on a touch device.
		/// </summary>
		public static int touchCount { get { return 0; } }
		public static Touch[] touches { get { return new Touch[0]; } }
		public static Touch GetTouch(int i) { return touches[i]; }

		internal static void SetButton(int b, bool down)
		{
			if (s_Buttons[b] == down) return;
			s_Buttons[b] = down;
			if (down) s_Down[b] = true; else s_Up[b] = true;
		}
		internal static void SetKey(KeyCode k, bool down)
		{
			if (down ? !s_Keys.Add(k) : !s_Keys.Remove(k)) return;
			(down ? s_KeysDown : s_KeysUp).Add(k);
		}
		internal static void EndFrame()
		{
			for (int i = 0; i < 3; i++) s_Down[i] = s_Up[i] = false;
			s_KeysDown.Clear();
			s_KeysUp.Clear();
		}
		internal static void Reset() { EndFrame(); s_Keys.Clear(); s_Buttons = new bool[3]; s_MousePosition = Vector3.zero; TouchScreenKeyboard.s_Current = null; }
	}

	public enum TouchScreenKeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }

	// The on-screen keyboard: Open shows one; the host types its text and finishes it.
	public class TouchScreenKeyboard
	{
		internal static TouchScreenKeyboard s_Current;
		public string text { get; set; }
		public bool active { get; set; }
		public bool done { get; private set; }
		public bool wasCanceled { get; private set; }
		public static bool isSupported { get { return true; } }
		public static bool visible { get { return s_Current != null && s_Current.active; } }

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType type = TouchScreenKeyboardType.Default, bool autocorrection = true, bool multiline = false, bool secure = false, bool alert = false, string textPlaceholder = "")
		{
			return s_Current = new TouchScreenKeyboard { text = text ?? "", active = true };
		}

		internal static void HostSetText(string text, bool done)
		{
			if (s_Current == null) return;
			s_Current.text = text;
			if (done) { s_Current.done = true; s_Current.active = false; }
		}
	}
}
