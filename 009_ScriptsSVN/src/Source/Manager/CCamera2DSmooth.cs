using UnityEngine;

/// <summary>
/// A 2D arena camera that the player scrolls and zooms (through CInputManager) and that glides towards its target
/// position and size, kept inside the arena. With fix scrolling its height follows the line between two points
/// (the ground between the fortresses), the line at the bottom of the view.
/// </summary>
public class CCamera2DSmooth : CCamera2D
{
	private const float ORTHO_SIZE_MIN = 50.0f;

	protected Vector2 m_vPositionLeftBottom;
	protected Vector2 m_vPositionRightTop;
	protected Vector2 m_vPositionTargetValue;
	protected Vector2 m_vCameraLimitLeftBottom;
	protected Vector2 m_vCameraLimitRightTop;
	protected Vector2 m_vFixScrollLeftPosition;
	protected Vector2 m_vFixScrollRightPosition;
	protected bool m_bFixScrollActive;
	protected float m_fOrthoSizeMin = ORTHO_SIZE_MIN;
	protected float m_fOrthoSizeMax = ORTHO_SIZE_MIN;
	protected float m_fOrthoSizeTargetValue;
	protected float m_fMinOrthoSizeManual = -1.0f;
	protected float m_fMaxOrthoSizeManual = -1.0f;
	protected float m_fMaxOrthoSize;
	protected float m_fPositionSmooth = 5.0f;
	protected float m_fZoomSmooth = 5.0f;
	protected float m_fScrollSpeed = 1.0f;
	protected float m_fZoomSpeed = 1.0f;
	protected bool m_bActivated;

	private bool m_bActivatedZoomAdvanced;

	public Vector2 Position
	{
		get { return transform.localPosition; }
	}

	public float OrthoSizeTargetValue
	{
		get { return m_fOrthoSizeTargetValue; }
	}

	/// <summary>
	/// While set (the camera following a shot) the size follows its target at once.
	/// </summary>
	public bool ActivatedZoomAdvanced
	{
		get { return m_bActivatedZoomAdvanced; }
		set { m_bActivatedZoomAdvanced = value; }
	}

	/// <summary>
	/// Shows the arena from _LeftBottom to _RightTop, zoomed out as far as _MaxOrthoSize and the arena allow.
	/// </summary>
	public void Activate(Vector2 _LeftBottom, Vector2 _RightTop, float _PositionSmooth, float _ZoomSmooth, float _ScrollSpeed, float _ZoomSpeed, float _MaxOrthoSize, bool _CameraFlipped, int _Flags)
	{
		m_vPositionLeftBottom = _LeftBottom;
		m_vPositionRightTop = _RightTop;
		m_vArenaSize = _RightTop - _LeftBottom;
		m_vArenaPos = (_LeftBottom + _RightTop) * 0.5f;
		m_fPositionSmooth = _PositionSmooth;
		m_fZoomSmooth = _ZoomSmooth;
		m_fScrollSpeed = _ScrollSpeed;
		m_fZoomSpeed = _ZoomSpeed;
		m_fMaxOrthoSize = _MaxOrthoSize;
		m_bFlippedCamera = _CameraFlipped;
		m_bFixScrollActive = false;
		Vector3 position = transform.localPosition;
		position.z = _CameraFlipped ? Mathf.Abs(position.z) : -Mathf.Abs(position.z);
		transform.localPosition = position;
		transform.localRotation = _CameraFlipped ? Quaternion.Euler(0.0f, 180.0f, 0.0f) : Quaternion.identity;
		m_bActivated = true;

		CalcOrthoSizeLimits();
		m_fOrthoSizeTargetValue = m_fOrthoSizeMax;
		SetSaveOrthoSize(m_fOrthoSizeMax);
		CalcCameraPositionLimits();
		SetCameraPosition(m_vArenaPos);
	}

	public virtual void ActivateFixScrolling(Vector2 _FixScrollLeftPos, Vector2 _FixScrollRightPos)
	{
		m_vFixScrollLeftPosition = _FixScrollLeftPos;
		m_vFixScrollRightPosition = _FixScrollRightPos;
		m_bFixScrollActive = true;
		SetCameraPosition(Position);
	}

	/// <summary>
	/// The camera height at _CameraXPos: the fix scroll line's height there plus half the view.
	/// </summary>
	public virtual float GetFixScrollingVectorFunctionYValue(float _CameraXPos)
	{
		float width = m_vFixScrollRightPosition.x - m_vFixScrollLeftPosition.x;
		float slope = width != 0.0f ? (m_vFixScrollRightPosition.y - m_vFixScrollLeftPosition.y) / width : 0.0f;
		return m_vFixScrollLeftPosition.y + (_CameraXPos - m_vFixScrollLeftPosition.x) * slope + m_instanceUnityCamera.orthographicSize;
	}

	/// <summary>
	/// How much wider the arena is than the stretch between the fix scroll points.
	/// </summary>
	protected void GetFixScrollPositionRatioFactor(out float _Factor)
	{
		float width = Mathf.Abs(m_vFixScrollRightPosition.x - m_vFixScrollLeftPosition.x);
		_Factor = width > 0.0f ? m_vArenaSize.x / width : 1.0f;
	}

	protected virtual void Update()
	{
		if (!m_bActivated || m_instanceUnityCamera == null)
		{
			return;
		}
		CInputManager input = CInputManager.Instance;
		if (input != null)
		{
			if (input.ActivatedZoom)
			{
				m_fOrthoSizeTargetValue = CUtils.Clamp(m_fOrthoSizeTargetValue - input.CurrentZoom * m_fZoomSpeed, m_fOrthoSizeMin, m_fOrthoSizeMax);
			}
			if (input.ActivatedScrolling)
			{
				Vector2 delta = input.CurrentScrollDeltaPosition * (2.0f * OrthoSize / Screen.height) * m_fScrollSpeed;
				if (m_bFlippedCamera)
				{
					delta.x = -delta.x;
				}
				m_vPositionTargetValue = ClampTargetCameraPosition(m_vPositionTargetValue - delta);
			}
		}

		float step = Mathf.Min(1.0f, CUtils.DeltaTime * m_fZoomSmooth);
		if (OrthoSize != m_fOrthoSizeTargetValue)
		{
			float size = SmoothOption && !m_bActivatedZoomAdvanced ? Mathf.Lerp(OrthoSize, m_fOrthoSizeTargetValue, step) : m_fOrthoSizeTargetValue;
			SetSaveOrthoSize(Mathf.Abs(size - m_fOrthoSizeTargetValue) < 0.01f ? m_fOrthoSizeTargetValue : size);
			CalcCameraPositionLimits();
		}

		Vector2 target = ClampTargetCameraPosition(m_vPositionTargetValue);
		Vector2 position = SmoothOption ? Vector2.Lerp(Position, target, Mathf.Min(1.0f, CUtils.DeltaTime * m_fPositionSmooth)) : target;
		if (Vector2.Distance(position, target) < 0.01f)
		{
			position = target;
		}
		AdjustCameraPosition(ClampTargetCameraPosition(position));
	}

	public void SetCameraPosition(Vector2 _Position)
	{
		Vector3 position = ClampTargetCameraPosition(_Position);
		AdjustCameraPosition(position);
		m_vPositionTargetValue = position;
	}

	protected void AdjustCameraPosition(Vector3 _Position)
	{
		transform.localPosition = new Vector3(_Position.x, _Position.y, transform.localPosition.z);
	}

	/// <summary>
	/// The position kept where the view stays inside the arena (on the fix scroll line when it is active).
	/// </summary>
	protected Vector3 ClampTargetCameraPosition(Vector3 _Position)
	{
		_Position.x = CUtils.Clamp(_Position.x, m_vCameraLimitLeftBottom.x, m_vCameraLimitRightTop.x);
		if (m_bFixScrollActive)
		{
			_Position.y = GetFixScrollingVectorFunctionYValue(_Position.x);
		}
		_Position.y = CUtils.Clamp(_Position.y, m_vCameraLimitLeftBottom.y, m_vCameraLimitRightTop.y);
		return _Position;
	}

	/// <summary>
	/// The lowest and highest camera positions at which a view of _OrthoSize stays inside the arena.
	/// </summary>
	protected void CalcCameraPositionLimits(float _OrthoSize, out Vector2 _LeftBottom, out Vector2 _RightTop)
	{
		Vector2 half = new Vector2(_OrthoSize * m_instanceUnityCamera.aspect, _OrthoSize);
		_LeftBottom = m_vPositionLeftBottom + half;
		_RightTop = m_vPositionRightTop - half;
		if (_LeftBottom.x > _RightTop.x)
		{
			_LeftBottom.x = _RightTop.x = m_vArenaPos.x;
		}
		if (_LeftBottom.y > _RightTop.y)
		{
			_LeftBottom.y = _RightTop.y = m_vArenaPos.y;
		}
	}

	protected void CalcCameraPositionLimits()
	{
		CalcCameraPositionLimits(m_instanceUnityCamera.orthographicSize, out m_vCameraLimitLeftBottom, out m_vCameraLimitRightTop);
	}

	/// <summary>
	/// The largest size shows the whole arena's height or width, at most the size given to Activate.
	/// </summary>
	protected virtual void CalcOrthoSizeLimits()
	{
		m_fOrthoSizeMax = m_fMaxOrthoSize;
		if (m_vArenaSize.x > 0.0f && m_vArenaSize.y > 0.0f)
		{
			m_fOrthoSizeMax = Mathf.Min(m_fOrthoSizeMax, m_vArenaSize.y * 0.5f, m_vArenaSize.x * 0.5f / m_instanceUnityCamera.aspect);
		}
		m_fOrthoSizeMin = Mathf.Min(ORTHO_SIZE_MIN, m_fOrthoSizeMax);
	}

	/// <summary>
	/// Narrower size limits than the arena allows, applied by the camera kinds that use them.
	/// </summary>
	public virtual void SetManualOrthoSize(float _ManualMinOrthoSize, float _ManualMaxOrthoSize)
	{
		m_fMinOrthoSizeManual = _ManualMinOrthoSize;
		m_fMaxOrthoSizeManual = _ManualMaxOrthoSize;
		CalcOrthoSizeLimits();
	}

	/// <summary>
	/// Sets the camera's size at once, kept within the limits.
	/// </summary>
	protected void SetSaveOrthoSize(float _OrthoSize)
	{
		m_instanceUnityCamera.orthographicSize = CUtils.Clamp(_OrthoSize, m_fOrthoSizeMin, m_fOrthoSizeMax);
	}

	public float SetCameraOrthoSize(float _OrthoSize)
	{
		return SetCameraOrthoSize(_OrthoSize, true);
	}

	/// <summary>
	/// Sets the target size (at once if _Instant) and returns it kept within the limits.
	/// </summary>
	public virtual float SetCameraOrthoSize(float _OrthoSize, bool _Instant)
	{
		m_fOrthoSizeTargetValue = CUtils.Clamp(_OrthoSize, m_fOrthoSizeMin, m_fOrthoSizeMax);
		if (_Instant)
		{
			SetSaveOrthoSize(m_fOrthoSizeTargetValue);
			CalcCameraPositionLimits();
		}
		return m_fOrthoSizeTargetValue;
	}
}
