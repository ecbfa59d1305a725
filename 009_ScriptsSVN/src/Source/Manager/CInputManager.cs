/*
 * Polls Unity's mouse input each frame in OnUpdateManager and stores the button-down, held and up
 * states, the click position, a drag delta and a wheel zoom value in fields that callers read
 * through properties until the next update. A drag only counts as scrolling once the pointer has
 * moved SCROLL_THRESHOLD pixels from the press point. From then on, each frame reports the
 * movement since the previous frame. The static instance is set when the manager is added, and
 * removal clears it and closes the touch keyboard. The keyboard's text is mirrored in a field, so
 * KeyboardText still returns it after the keyboard finishes or closes.
 */
using System;
using UnityEngine;

/// <summary>
/// Reads the pointer once per frame: clicks, scrolling (dragging) and zooming (mouse wheel), and the on-screen keyboard.
/// </summary>
public class CInputManager : CDralaviaManagerBase
{
	/// <summary>
	/// Distance in pixels from the press point that starts scrolling; a move of 6 by 8 has
	/// magnitude 10 and starts it.
	/// </summary>
	private const float SCROLL_THRESHOLD = 10.0f;
	/// <summary>
	/// Turns the wheel axis into CurrentZoom, so a wheel reading of 0.1 gives 2.
	/// </summary>
	private const float ZOOM_FACTOR = 20.0f;

	/// <summary>
	/// A later added instance replaces this one, and removal clears it only if it still refers to
	/// the removed manager.
	/// </summary>
	private static CInputManager m_Instance;

	private bool m_bEnableScrolling = true;
	private bool m_bEnableZoom = true;
	private bool m_bForceClick;
	private bool m_bInputClick;
	private bool m_bInputClickDown;
	private bool m_bInputClickUp;
	private bool m_bScrolling;
	private bool m_bActivatedScrolling;
	private bool m_bActivatedZoom;
	private float m_fCurrentZoom;
	private Vector3 m_vInputClickPosition;
	private Vector3 m_vLastPosition;
	private Vector2 m_vCurrentScrollDeltaPosition;
	private TouchScreenKeyboard m_Keyboard;
	private string m_KeyboardText = string.Empty;

	public static CInputManager Instance
	{
		get { return m_Instance; }
	}

	public bool EnableScrolling
	{
		get { return m_bEnableScrolling; }
		// Clearing the current results makes readers see no scroll right away rather than at the
		// next update.
		set { m_bEnableScrolling = value; if (!value) { m_bActivatedScrolling = false; m_vCurrentScrollDeltaPosition = Vector2.zero; } }
	}

	public bool EnableZoom
	{
		get { return m_bEnableZoom; }
		set { m_bEnableZoom = value; if (!value) { m_bActivatedZoom = false; m_fCurrentZoom = 0.0f; } }
	}

	/// <summary>
	/// While set, a drag stays a click (aiming) and neither scrolls nor zooms.
	/// </summary>
	public bool ForceClick
	{
		get { return m_bForceClick; }
		set { m_bForceClick = value; }
	}

	public bool InputClick
	{
		get { return m_bInputClick; }
	}

	public bool InputClickDown
	{
		get { return m_bInputClickDown; }
	}

	public bool InputClickUp
	{
		get { return m_bInputClickUp; }
	}

	public Vector3 InputClickPosition
	{
		get { return m_vInputClickPosition; }
	}

	public bool ActivatedScrolling
	{
		get { return m_bActivatedScrolling; }
	}

	public bool ActivatedZoom
	{
		get { return m_bActivatedZoom; }
	}

	public Vector2 CurrentScrollDeltaPosition
	{
		get { return m_vCurrentScrollDeltaPosition; }
	}

	public float CurrentZoom
	{
		get { return m_fCurrentZoom; }
	}

	public string KeyboardText
	{
		// An open keyboard gives its live text; otherwise the text stored when it finished, closed
		// or was set is returned.
		get { return m_Keyboard != null ? m_Keyboard.text : m_KeyboardText; }
		set { m_KeyboardText = value ?? string.Empty; if (m_Keyboard != null) m_Keyboard.text = m_KeyboardText; }
	}

	protected override void OnAddManager()
	{
		base.OnAddManager();
		m_Instance = this;
	}

	protected override void OnRemoveManager()
	{
		CloseKeyboard();
		if (m_Instance == this)
		{
			m_Instance = null;
		}
		base.OnRemoveManager();
	}

	protected override void OnUpdateManager(float _TimeElapsed)
	{
		Vector3 position = Input.mousePosition;
		m_bInputClickDown = Input.GetMouseButtonDown(0);
		m_bInputClickUp = Input.GetMouseButtonUp(0);
		m_bInputClick = Input.GetMouseButton(0);

		// A press resets both the click point and the scroll reference to the press position and
		// clears any earlier scrolling.
		if (m_bInputClickDown)
		{
			m_vInputClickPosition = position;
			m_vLastPosition = position;
			m_bScrolling = false;
		}
		else if (m_bInputClick || m_bInputClickUp)
		{
			m_vInputClickPosition = position;
		}

		// The scroll and zoom results are reset every frame, so they only ever hold the current
		// frame's input.
		m_vCurrentScrollDeltaPosition = Vector2.zero;
		m_bActivatedScrolling = false;
		// The press frame is skipped because m_vLastPosition was just set to the current position.
		if (m_bInputClick && !m_bInputClickDown && !m_bForceClick && m_bEnableScrolling)
		{
			Vector2 delta = position - m_vLastPosition;
			// Before the threshold is crossed, m_vLastPosition stays at the press point, so the
			// distance is measured from there. After that it moves every frame, so delta becomes
			// per-frame movement.
			if (!m_bScrolling && delta.magnitude >= SCROLL_THRESHOLD)
			{
				m_bScrolling = true;
			}
			if (m_bScrolling)
			{
				m_vCurrentScrollDeltaPosition = delta;
				m_vLastPosition = position;
				// A held but motionless pointer stays in scrolling mode without reporting
				// activated scrolling.
				m_bActivatedScrolling = delta != Vector2.zero;
			}
		}
		// After a release, the next drag must cross the threshold again.
		if (!m_bInputClick)
		{
			m_bScrolling = false;
		}

		m_fCurrentZoom = 0.0f;
		m_bActivatedZoom = false;
		float wheel = Input.GetAxis("Mouse ScrollWheel");
		if (m_bEnableZoom && !m_bForceClick && wheel != 0.0f)
		{
			m_fCurrentZoom = wheel * ZOOM_FACTOR;
			m_bActivatedZoom = true;
		}

		// The final text is copied, but the keyboard reference is kept until CloseKeyboard.
		if (m_Keyboard != null && (m_Keyboard.done || m_Keyboard.wasCanceled))
		{
			m_KeyboardText = m_Keyboard.text;
		}
	}

	/// <summary>
	/// Position of the pointer on the screen relative to its centre, -0.5 to 0.5 on each axis.
	/// </summary>
	public Vector2 GetInputPosition()
	{
		Vector3 position = Input.mousePosition;
		return new Vector2(position.x / Screen.width - 0.5f, position.y / Screen.height - 0.5f);
	}

	/// <summary>
	/// True if the last click hit a collider of the object or of one of its children.
	/// </summary>
	public bool CheckGameObjectClicked(GameObject _Object)
	{
		Camera camera = Camera.main;
		if (_Object == null || camera == null)
		{
			return false;
		}
		// Uses the stored click position, which is where the pointer was on the last frame the
		// button was down or released.
		Ray ray = camera.ScreenPointToRay(m_vInputClickPosition);
		foreach (Collider collider in _Object.GetComponentsInChildren<Collider>())
		{
			RaycastHit hit;
			// Each collider is tested on its own, so other objects in front of it do not block the
			// hit.
			if (collider.enabled && collider.Raycast(ray, out hit, camera.farClipPlane))
			{
				return true;
			}
		}
		return false;
	}

	public void StartTextFieldModification(string _Text)
	{
		StartTextFieldModification(_Text, TouchScreenKeyboardType.Default, false, false);
	}

	public void StartTextFieldModification(string _Text, TouchScreenKeyboardType _Type, bool _Secure)
	{
		StartTextFieldModification(_Text, _Type, _Secure, false);
	}

	public void StartTextFieldModification(string _Text, TouchScreenKeyboardType _Type, bool _Secure, bool _AutoCorrection)
	{
		m_KeyboardText = _Text ?? string.Empty;
		m_Keyboard = TouchScreenKeyboard.Open(m_KeyboardText, _Type, _AutoCorrection, false, _Secure);
	}

	public void ChangeTextFieldModification(string _Text)
	{
		KeyboardText = _Text;
	}

	public void CloseKeyboard()
	{
		if (m_Keyboard != null)
		{
			m_KeyboardText = m_Keyboard.text;
			// The text is kept in m_KeyboardText so KeyboardText still returns it after the
			// reference is dropped.
			m_Keyboard.active = false;
			m_Keyboard = null;
		}
	}

	public static bool IsBackKeyReleased()
	{
		// Returns true only on the frame the key is released.
		return Input.GetKeyUp(KeyCode.Escape);
	}
}
