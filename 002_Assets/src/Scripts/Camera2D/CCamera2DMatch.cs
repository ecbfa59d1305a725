/*
 * Drives the match camera on top of CCamera2DSmooth. On normal frames the base update runs; an
 * active tracking shot replaces it with a scripted, eased glide toward a clamped target, with an
 * optional zoom. Screen shake runs on its own by moving a parent object created in Activate, so it
 * never changes the camera's own local position. When the local position or ortho size differs
 * from the stored last values, scene background layers are repositioned, and layers with a
 * negative parallax relation are also rescaled. Activate must run before any shake, because it
 * creates that parent.
 */
using UnityEngine;

public class CCamera2DMatch : CCamera2DSmooth
{
	public string ScriptName = "CCamera2DMatch";

	/// <summary>
	/// Half the arena width over 280, corrected for aspect ratio and clamped to [1, 1.3] in
	/// Activate; layer scaling uses it.
	/// </summary>
	protected float m_fOldSceneArenaScaleFactor;

	protected float m_fOldSceneMaxOrthoSize = 200f;

	protected float m_fOldSceneArenaSizeX = 280f;

	/// <summary>
	/// Rises above 1 only when the raw arena scale exceeds 1.3; it holds the part that was cut off,
	/// so this value times the clamped factor gives the raw value.
	/// </summary>
	protected float m_fOldSceneArenaScaleModCorrectionFactor = 1f;

	/// <summary>
	/// Extra layer scale that grows with screen aspect, computed in Activate.
	/// </summary>
	protected float m_correctionScaleFactor;

	/// <summary>
	/// Ratio factor for fixed scrolling, taken from the base and floored at 1; it multiplies the
	/// scale of negative-parallax layers.
	/// </summary>
	protected float m_fAspectRadioCorrectionFactor = 1f;

	/// <summary>
	/// Arena position captured in Activate; horizontal layer offsets are measured from it.
	/// </summary>
	protected Vector3 m_vPositionOrigin;

	protected float m_fLastOrthoSize;

	protected Vector3 m_vLastCameraPosition;

	private static CCamera2DMatch m_instance;

	/// <summary>
	/// Shake state: a step counter runs down from the step count, each step's delay shrinks with
	/// the fraction of steps left, and the saved parent position is where the camera returns.
	/// </summary>
	private bool m_bActiveScreenShake;

	private float m_fScreenShakeOrthoSizeDiff;

	private float m_fScreenShakeStepDelay;

	private int m_iScreenShakeStepNum;

	private float m_fScreenShakeCurrentTimer;

	private int m_iScreenShakeCurrentStep;

	private bool m_bScreenShakeGoNegative = true;

	private float m_fScreenShakeSavedOrthoSize;

	private Vector3 m_fScreenShakeSavedPos;

	/// <summary>
	/// While this is true, Update runs the tracking shot instead of the base update.
	/// </summary>
	private bool m_bTrackingShotActive;

	private Vector2 m_vTrackingShotPositionStart;

	private Vector2 m_vTrackingShotPositionMiddle;

	private Vector2 m_vTrackingShotPositionEnd;

	private Vector2 m_vTrackingShotDirection;

	/// <summary>
	/// Half the distance from start to end; it splits the shot into an accelerating half and a
	/// decelerating half.
	/// </summary>
	private float m_fTrackingShotHalfWay;

	private float m_fTrackingShotSpeedFactor;

	private float m_fTrackingShotMaxVelocity;

	private float m_fTrackingShotAccFactor;

	private float m_fTrackingShotDeAccFactor;

	/// <summary>
	/// Ortho sizes of -1 mark a shot that does not zoom.
	/// </summary>
	private float m_fTrackingShotOrthoSizeStart;

	private float m_fTrackingShotOrthoSizeEnd;

	private float m_fTrackingShotOrthoSizeMaxVelocity;

	/// <summary>
	/// When set, stopping the shot turns input scrolling back on.
	/// </summary>
	private bool m_bTrackingShotEnd_EnableScrolling;

	/// <summary>
	/// Parent of the camera transform, created in Activate; screen shake moves this object.
	/// </summary>
	private GameObject m_Parent;

	/// <summary>
	/// The component is created lazily: the first access initialises the Unity camera through
	/// CCamera2D and adds this component to that camera's GameObject.
	/// </summary>
	public static CCamera2DMatch Instance
	{
		get
		{
			if (m_instance == null)
			{
				CCamera2D.InitCamera(out m_instanceUnityCamera);
				m_instance = m_instanceUnityCamera.gameObject.AddComponent<CCamera2DMatch>();
			}
			return m_instance;
		}
	}

	public bool ActiveScreenShake
	{
		get
		{
			return m_bActiveScreenShake;
		}
	}

	public void Activate(Vector2 _leftBottomBorderPos, Vector2 _rightTopRightPos)
	{
		Activate(_leftBottomBorderPos, _rightTopRightPos, _cameraFlipped: false);
	}

	public void Activate(Vector2 _leftBottomBorderPos, Vector2 _rightTopRightPos, bool _cameraFlipped)
	{
		// Base activation runs first with fixed tuning values; the arena fields read below are
		// used only after it.
		int flags = 17;
		Activate(_leftBottomBorderPos, _rightTopRightPos, 5f, 1.5f, 1f, 1f, 300f, _cameraFlipped, flags);
		float aspectRatio = CGameGlobals.screenAspectRatio;
		float aspectCorrection = 1f;
		// Screens narrower than 4:3 raise the correction; for example, aspect 1.25 gives 1.333 /
		// 1.25 ≈ 1.067.
		if (aspectRatio < 4f / 3f)
		{
			aspectCorrection = 4f / 3f / aspectRatio;
		}
		// Example: an arena 560 wide on a 16:9 screen gives 1 × 560 × 0.5 / 280 = 1.
		m_fOldSceneArenaScaleFactor = aspectCorrection * m_vArenaSize.x * 0.5f / m_fOldSceneArenaSizeX;
		m_fOldSceneArenaScaleModCorrectionFactor = 1f;
		// Clamped to [1, 1.3]; a raw 1.56 becomes 1.3 with a mod correction of 1.2, so their
		// product stays at the raw value.
		if (m_fOldSceneArenaScaleFactor < 1f)
		{
			m_fOldSceneArenaScaleFactor = 1f;
		}
		else if (m_fOldSceneArenaScaleFactor > 1.3f)
		{
			m_fOldSceneArenaScaleModCorrectionFactor = m_fOldSceneArenaScaleFactor / 1.3f;
			if (CCCGlobals.bGeneralShowDebugInfos)
			{
				CDralaviaDebug.LogWarning("OldSceneArenaScaleFactor: " + m_fOldSceneArenaScaleFactor + "; maxValue: " + 1.3f, CDralaviaLogType.Camera);
			}
			m_fOldSceneArenaScaleFactor = 1.3f;
		}
		m_vPositionOrigin = m_vArenaPos;
		if (CCCGlobals.bGeneralShowDebugInfos)
		{
			CDralaviaDebug.Log("position origin " + m_vPositionOrigin);
		}
		// Grows with screen width: 16:9 gives (1.778 / 1.333 − 1) × 0.5 + 1 ≈ 1.167, and the
		// multiplication by 1.04 below makes it ≈ 1.213.
		m_correctionScaleFactor = (CGameGlobals.screenAspectRatio / 1.3333334f - 1f) * 0.5f + 1f;
		if (CCCGlobals.bGeneralShowDebugInfos)
		{
			CDralaviaDebug.Log("additional parallax scale factor: " + m_correctionScaleFactor, CDralaviaLogType.Camera);
		}
		m_correctionScaleFactor *= 1.04f;
		// The camera goes under a new object at the world origin, so shake offsets apply only to
		// the parent.
		m_Parent = new GameObject("CamParent");
		m_Parent.transform.position = Vector3.zero;
		m_instanceUnityCamera.transform.parent = m_Parent.transform;
	}

	public override void ActivateFixScrolling(Vector2 _fixScrollLeftPos, Vector2 _fixScrollRightPos)
	{
		base.ActivateFixScrolling(_fixScrollLeftPos, _fixScrollRightPos);
		// Floored at 1, so the factor can enlarge layer scale but never shrink it.
		GetFixScrollPositionRatioFactor(out m_fAspectRadioCorrectionFactor);
		if (m_fAspectRadioCorrectionFactor < 1f)
		{
			m_fAspectRadioCorrectionFactor = 1f;
		}
	}

	public override float GetFixScrollingVectorFunctionYValue(float _cameraXPos)
	{
		if (m_vFixScrollLeftPosition.y < m_vFixScrollRightPosition.y)
		{
			_cameraXPos -= m_instanceUnityCamera.orthographicSize - m_fOrthoSizeMin;
		}
		return base.GetFixScrollingVectorFunctionYValue(_cameraXPos);
	}

	protected override void Update()
	{
		// During a tracking shot the base update is skipped entirely.
		if (!m_bTrackingShotActive)
		{
			base.Update();
		}
		else if (m_bTrackingShotActive)
		{
			UpdateTrackingShot();
		}
		if (ActiveScreenShake)
		{
			UpdateScreenShake();
		}
		// Shake moves only the parent, so a shake alone leaves the local position unchanged for
		// this check.
		if (m_vLastCameraPosition != base.transform.localPosition || m_fLastOrthoSize != m_instanceUnityCamera.orthographicSize)
		{
			ParallaxEffect();
		}
	}

	/// <summary>
	/// Returns false without touching any layer when there is no scene control; otherwise it
	/// repositions each layer that has a non-null object, starting from that layer's original
	/// position, and returns true.
	/// </summary>
	private bool ParallaxEffect()
	{
		if (CSceneManager.Instance.SceneControl != null)
		{
			Vector3 _backupLocalPosition = base.transform.localPosition;
			if (CSceneManager.Instance.SceneControl.SceneLayers != null)
			{
				// This ratio is 0 at ortho 200 and rises as the view zooms in; ortho 100 gives
				// 0.5.
				float _currentScrollZoomRation = 1f - m_instanceUnityCamera.orthographicSize / m_fOldSceneMaxOrthoSize;
				for (int i = 0; i < CSceneManager.Instance.SceneControl.SceneLayers.Length; i++)
				{
					if (CSceneManager.Instance.SceneControl.SceneLayers[i] == null || !(CSceneManager.Instance.SceneControl.SceneLayers[i].LayerObject != null))
					{
						continue;
					}
					float parallaxRelation = CSceneManager.Instance.SceneControl.SceneLayers[i].ParallaxRelation;
					// Applies only when the arena scale was capped: the relation is multiplied by
					// the raw scale and then clamped to [-1, 1].
					if (m_fOldSceneArenaScaleModCorrectionFactor != 1f)
					{
						parallaxRelation *= m_fOldSceneArenaScaleModCorrectionFactor * m_fOldSceneArenaScaleFactor;
						if (parallaxRelation > 1f)
						{
							parallaxRelation = 1f;
						}
						else if (parallaxRelation < -1f)
						{
							parallaxRelation = -1f;
						}
					}
					float layerScale = 1f;
					// Negative relations shrink as the view zooms in: scale = (A × F − zoom × r²)
					// × C. With A = F = 1, C ≈ 1.213, zoom 0.5 and r = −0.5, this gives (1 −
					// 0.125) × 1.213 ≈ 1.062. Other layers keep scale 1 for the y offset below.
					if (parallaxRelation < 0f)
					{
						layerScale = (m_fAspectRadioCorrectionFactor * m_fOldSceneArenaScaleFactor * 1f - _currentScrollZoomRation * -parallaxRelation * Mathf.Abs(parallaxRelation)) * m_correctionScaleFactor;
						Vector3 localScale = CSceneManager.Instance.SceneControl.SceneLayers[i].LayerObject.transform.localScale;
						localScale.x = layerScale;
						localScale.y = layerScale;
						CSceneManager.Instance.SceneControl.SceneLayers[i].LayerObject.transform.localScale = localScale;
					}
					Transform layerTransform = CSceneManager.Instance.SceneControl.SceneLayers[i].LayerObject.transform;
					Vector3 layerPosition = CSceneManager.Instance.SceneControl.SceneLayerOriginalPositions[i];
					_backupLocalPosition.z = 0f;
					layerPosition.x += m_vPositionOrigin.x;
					// Layers sit on the lower end of the fixed-scroll line plus 220, scaled with
					// the layer; this y is also the floor the layer may not sink below.
					float lowerScrollY = ((m_vFixScrollLeftPosition.y < m_vFixScrollRightPosition.y) ? m_vFixScrollLeftPosition.y : m_vFixScrollRightPosition.y) + 220f;
					layerPosition.y += lowerScrollY * layerScale;
					float minLayerY = layerPosition.y;
					float cameraOffsetX = 0f;
					cameraOffsetX = base.Position.x - m_vPositionOrigin.x;
					float _parallaxY = 0f;
					// Vertical parallax is the slope of the fixed-scroll line times the camera's
					// height above the layer floor.
					_parallaxY = (base.Position.y - minLayerY) * ((m_vFixScrollRightPosition.y - m_vFixScrollLeftPosition.y) / (m_vFixScrollRightPosition.x - m_vFixScrollLeftPosition.x));
					// Horizontal parallax: with r = −0.5 and the camera 100 units right of the
					// origin, the layer moves 50 units right, so it appears to scroll at half
					// speed.
					layerPosition.x -= cameraOffsetX * parallaxRelation;
					// An unmodified relation of exactly -1 pins the layer's y to the camera.
					if (CSceneManager.Instance.SceneControl.SceneLayers[i].ParallaxRelation == -1f)
					{
						layerPosition.y = base.Position.y;
					}
					else
					{
						layerPosition.y -= _parallaxY * parallaxRelation * m_fOldSceneArenaScaleModCorrectionFactor;
						if (layerPosition.y < minLayerY)
						{
							layerPosition.y = minLayerY;
						}
					}
					layerTransform.position = layerPosition;
				}
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Ignored while a shake is running. Otherwise it saves the parent position and at once offsets
	/// the parent down and left by the diff on both axes.
	/// </summary>
	public void StartScreenShake(float _fStepDelay, int _iStepNum, float _fPosDiff)
	{
		if (!ActiveScreenShake)
		{
			m_bActiveScreenShake = true;
			m_fScreenShakeStepDelay = _fStepDelay;
			m_iScreenShakeStepNum = _iStepNum;
			m_fScreenShakeCurrentTimer = m_fScreenShakeStepDelay;
			m_iScreenShakeCurrentStep = m_iScreenShakeStepNum;
			m_fScreenShakeOrthoSizeDiff = _fPosDiff;
			m_fScreenShakeSavedPos = m_Parent.transform.localPosition;
			m_bScreenShakeGoNegative = true;
			SetCamParentPos(new Vector3(m_fScreenShakeSavedPos.x - _fPosDiff, m_fScreenShakeSavedPos.y - _fPosDiff, m_fScreenShakeSavedPos.z));
		}
	}

	/// <summary>
	/// Counts down by frame time and takes a step at each zero. Example with 4 steps, delay 0.1 and
	/// diff 2: the parent starts at saved − 2, returns to saved after 0.1 s, moves to saved + 1
	/// after 0.075 s, returns to saved after 0.05 s, and after 0.025 s the shake stops and restores
	/// the saved position.
	/// </summary>
	public void UpdateScreenShake()
	{
		if (m_fScreenShakeCurrentTimer > 0f)
		{
			m_fScreenShakeCurrentTimer -= CUtils.DeltaTime;
		}
		if (!(m_fScreenShakeCurrentTimer <= 0f))
		{
			return;
		}
		if (--m_iScreenShakeCurrentStep > 0)
		{
			// Keeps the division below from using a zero step count.
			if (m_iScreenShakeStepNum == 0)
			{
				m_iScreenShakeStepNum = 1;
				if (CCCGlobals.bGeneralShowDebugInfos)
				{
					CDralaviaDebug.LogError("Screen Shake Error", CDralaviaLogType.Gameplay);
				}
			}
			// Fraction of steps left; it shortens each following delay and shrinks each offset.
			float stepRatio = (float)m_iScreenShakeCurrentStep / (float)m_iScreenShakeStepNum;
			m_fScreenShakeCurrentTimer = m_fScreenShakeStepDelay * stepRatio;
			// An even number of elapsed steps gets an offset and an odd number returns to the
			// saved position; with the negative flag set, offsets land on the opposite side from
			// the first one.
			if ((m_iScreenShakeStepNum - m_iScreenShakeCurrentStep) % 2 == 0)
			{
				float shakeOffset = stepRatio * m_fScreenShakeOrthoSizeDiff;
				if (m_bScreenShakeGoNegative)
				{
					shakeOffset *= -1f;
				}
				SetCamParentPos(new Vector3(m_fScreenShakeSavedPos.x - shakeOffset, m_fScreenShakeSavedPos.y - shakeOffset, m_fScreenShakeSavedPos.z));
			}
			else
			{
				SetCamParentPos(new Vector3(m_fScreenShakeSavedPos.x, m_fScreenShakeSavedPos.y, m_fScreenShakeSavedPos.z));
			}
		}
		else
		{
			StopScreenShake(_setToStartValue: true);
		}
	}

	/// <summary>
	/// Pass false to leave the parent where the shake put it.
	/// </summary>
	public void StopScreenShake(bool _setToStartValue)
	{
		if (_setToStartValue)
		{
			SetCamParentPos(new Vector3(m_fScreenShakeSavedPos.x, m_fScreenShakeSavedPos.y, m_fScreenShakeSavedPos.z));
		}
		m_bActiveScreenShake = false;
	}

	/// <summary>
	/// Moves the parent rather than the camera, so the camera's own local position is kept.
	/// </summary>
	protected void SetCamParentPos(Vector3 _position)
	{
		m_Parent.transform.localPosition = _position;
	}

	/// <summary>
	/// An end ortho size of -1 means no zoom; velocity is not scaled by distance, and scrolling is
	/// not re-enabled at the end.
	/// </summary>
	public void StartTrackingShot(Vector2 _endPos, float _maxVelocity, float _factorAcc, float _factorDeacc)
	{
		StartTrackingShot(_endPos, _maxVelocity, _veloRelativeToDistance: false, _factorAcc, _factorDeacc, -1f, _enableScrollingAtFinish: false);
	}

	/// <summary>
	/// Same as above, but also zooms to the given ortho size during the shot.
	/// </summary>
	public void StartTrackingShot(Vector2 _endPos, float _maxVelocity, float _factorAcc, float _factorDeacc, float _endOrthoSize)
	{
		StartTrackingShot(_endPos, _maxVelocity, _veloRelativeToDistance: false, _factorAcc, _factorDeacc, _endOrthoSize, _enableScrollingAtFinish: false);
	}

	/// <summary>
	/// Sets up an eased glide from the current position to the clamped end point. A positive end
	/// ortho size that differs from the current target also zooms, and then the position limits of
	/// that size are used.
	/// </summary>
	public void StartTrackingShot(Vector2 _endPos, float _maxVelocity, bool _veloRelativeToDistance, float _factorAcc, float _factorDeacc, float _endOrthoSize, bool _enableScrollingAtFinish)
	{
		m_bTrackingShotEnd_EnableScrolling = _enableScrollingAtFinish;
		m_vTrackingShotPositionStart = base.Position;
		Vector2 _leftBottomBorderPos = m_vPositionLeftBottom;
		Vector2 _rightTopRightPos = m_vPositionRightTop;
		// Limits for the destination zoom level, so the end point is valid once the zoom has
		// finished.
		if (_endOrthoSize > 0f && _endOrthoSize != m_fOrthoSizeTargetValue)
		{
			CalcCameraPositionLimits(_endOrthoSize, out _leftBottomBorderPos, out _rightTopRightPos);
		}
		m_vTrackingShotPositionEnd.x = CUtils.Clamp(_endPos.x, _leftBottomBorderPos.x, _rightTopRightPos.x);
		m_vTrackingShotPositionEnd.y = CUtils.Clamp(_endPos.y, _leftBottomBorderPos.y, _rightTopRightPos.y);
		// With fixed scrolling active, the end y is forced onto the scroll line.
		if (m_bFixScrollActive)
		{
			m_vTrackingShotPositionEnd.y = GetFixScrollingVectorFunctionYValue(m_vTrackingShotPositionEnd.x);
		}
		// A zero-length shot ends at once, and still re-enables scrolling if that was requested.
		if (Vector3.Distance(m_vTrackingShotPositionStart, m_vTrackingShotPositionEnd) == 0f)
		{
			StopTrackingShot();
			return;
		}
		m_bTrackingShotActive = true;
		m_vTrackingShotDirection = (m_vTrackingShotPositionEnd - m_vTrackingShotPositionStart).normalized;
		m_fTrackingShotHalfWay = 0.5f * Vector2.Distance(m_vTrackingShotPositionStart, m_vTrackingShotPositionEnd);
		m_vTrackingShotPositionMiddle = m_vTrackingShotPositionStart + m_fTrackingShotHalfWay * m_vTrackingShotDirection;
		m_fTrackingShotAccFactor = CUtils.Clamp(_factorAcc, 0f, 1f);
		m_fTrackingShotDeAccFactor = CUtils.Clamp(_factorDeacc, 0f, 1f);
		// The sign is dropped; only the magnitude is used.
		m_fTrackingShotMaxVelocity = ((_maxVelocity > 0f) ? _maxVelocity : (0f - _maxVelocity));
		// Relative velocity scales with the half distance: a half way of 250 turns a velocity of 4
		// into 10.
		if (_veloRelativeToDistance)
		{
			m_fTrackingShotMaxVelocity *= m_fTrackingShotHalfWay / 100f;
		}
		if (_endOrthoSize > 0f && _endOrthoSize != m_fOrthoSizeTargetValue)
		{
			m_fTrackingShotOrthoSizeStart = m_instanceUnityCamera.orthographicSize;
			m_fTrackingShotOrthoSizeEnd = _endOrthoSize;
			// Zoom speed is chosen so the zoom and the move finish together. A 400-unit shot at
			// speed 8 takes 50 steps, and zooming from 100 to 200 at 8 × 100 / 400 = 2 also takes
			// 50 steps.
			m_fTrackingShotOrthoSizeMaxVelocity = m_fTrackingShotMaxVelocity * (m_fTrackingShotOrthoSizeEnd - m_fTrackingShotOrthoSizeStart) / (2f * m_fTrackingShotHalfWay);
		}
		else
		{
			m_fTrackingShotOrthoSizeStart = -1f;
			m_fTrackingShotOrthoSizeEnd = -1f;
			m_fTrackingShotOrthoSizeMaxVelocity = 0f;
		}
	}

	protected void UpdateTrackingShot()
	{
		// Velocities are per 60 Hz frame, so at 30 fps each update moves twice as far.
		float frameFactor = 60f * CUtils.DeltaTime;
		Vector3 targetPosition = base.transform.localPosition;
		float distance;
		float easeFactor;
		float easeInDistance;
		// First half: full speed except within acc × half way of the start, where CUtils eases the
		// factor in. For example, a half way of 200 with acc 0.25 gives a 50-unit zone.
		if (Vector2.Distance(base.Position, m_vTrackingShotPositionStart) < m_fTrackingShotHalfWay)
		{
			distance = Vector2.Distance(m_vTrackingShotPositionMiddle, base.Position);
			easeFactor = 1f;
			easeInDistance = m_fTrackingShotHalfWay * m_fTrackingShotAccFactor;
			if (distance > m_fTrackingShotHalfWay - easeInDistance)
			{
				easeFactor = CUtils.GetEaseFactor(CUtils.EaseType.EaseIn, distance - (m_fTrackingShotHalfWay - easeInDistance), 0f, easeInDistance);
			}
		}
		else
		{
			// Second half: CUtils eases the factor out over the last deacc × half way before the
			// end.
			distance = Vector2.Distance(m_vTrackingShotPositionEnd, base.Position);
			easeFactor = CUtils.GetEaseFactor(CUtils.EaseType.EaseOut, distance, 0f, m_fTrackingShotHalfWay * m_fTrackingShotDeAccFactor, 0.01f);
		}
		Vector2 movedPosition = targetPosition;
		movedPosition += m_vTrackingShotDirection * m_fTrackingShotMaxVelocity * easeFactor * frameFactor;
		float x = movedPosition.x;
		float y = movedPosition.y;
		Vector3 currentLocalPosition = base.transform.localPosition;
		targetPosition = new Vector3(x, y, currentLocalPosition.z);
		bool orthoSizeChanged = false;
		// Zoom steps use the same ease factor as the move, which keeps the two in step.
		if (m_fTrackingShotOrthoSizeEnd > 0f && !IsTrackingShotEndOrthoSizeArrived())
		{
			float orthoSize = m_instanceUnityCamera.orthographicSize;
			orthoSize += m_fTrackingShotOrthoSizeMaxVelocity * easeFactor * frameFactor;
			if (m_instanceUnityCamera.orthographicSize != orthoSize)
			{
				orthoSize = CUtils.Clamp(orthoSize, m_fOrthoSizeMin, m_fOrthoSizeMax);
				SetSaveOrthoSize(orthoSize);
				// The target follows the actual size, and the limits are recomputed because they
				// depend on zoom.
				m_fOrthoSizeTargetValue = m_instanceUnityCamera.orthographicSize;
				CalcCameraPositionLimits();
				orthoSizeChanged = true;
			}
		}
		if (base.transform.localPosition != targetPosition)
		{
			Vector3 positionBeforeAdjust = base.transform.localPosition;
			AdjustCameraPosition(ClampTargetCameraPosition(targetPosition));
			// If clamping left the camera where it was while the target differed and no zoom
			// happened, the limits block the shot, and it ends instead of stalling.
			if (!orthoSizeChanged && positionBeforeAdjust == base.transform.localPosition && targetPosition != base.transform.localPosition)
			{
				StopTrackingShot();
				if (CCCGlobals.bGeneralShowDebugInfos)
				{
					CDralaviaDebug.LogWarning("kameraPos: " + base.transform.localPosition + " CalcPos: " + targetPosition);
				}
			}
			// Keeps the base scroll target on the camera's current position.
			m_vPositionTargetValue = base.Position;
		}
		if (IsTrackingShotEndPosArrived(orthoSizeChanged))
		{
			StopTrackingShot();
		}
		// Player zoom or scroll input cancels the shot, except while the base tutorial is active.
		if (!CCCTutorialManager.IsBaseTutorialActiveStatic() && (CInputManager.Instance.ActivatedZoom || CInputManager.Instance.ActivatedScrolling))
		{
			StopTrackingShot();
		}
	}

	protected void StopTrackingShot()
	{
		m_bTrackingShotActive = false;
		if (m_bTrackingShotEnd_EnableScrolling)
		{
			CInputManager.Instance.EnableScrolling = true;
		}
	}

	/// <summary>
	/// The shot has arrived when it is inactive, within 0.01 of the end, or past the end in x along
	/// its direction; a purely vertical shot ends only through the distance check.
	/// </summary>
	protected bool IsTrackingShotEndPosArrived(bool _changedOrthoSize)
	{
		if (!m_bTrackingShotActive)
		{
			return true;
		}
		if (Vector2.Distance(base.Position, m_vTrackingShotPositionEnd) >= 0.01f && (!(m_vTrackingShotDirection.x > 0f) || !(base.Position.x >= m_vTrackingShotPositionEnd.x)) && (!(m_vTrackingShotDirection.x < 0f) || !(base.Position.x <= m_vTrackingShotPositionEnd.x)))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// The zoom has arrived when the shot is inactive, has no zoom, is within 0.01 of the end size,
	/// or has passed that size in the direction of change.
	/// </summary>
	protected bool IsTrackingShotEndOrthoSizeArrived()
	{
		if (!m_bTrackingShotActive || m_fTrackingShotOrthoSizeEnd < 0f)
		{
			return true;
		}
		if (!(Mathf.Abs(m_instanceUnityCamera.orthographicSize - m_fTrackingShotOrthoSizeEnd) < 0.01f) && !(m_fTrackingShotOrthoSizeEnd > m_fTrackingShotOrthoSizeStart && m_instanceUnityCamera.orthographicSize >= m_fTrackingShotOrthoSizeEnd) && !(m_fTrackingShotOrthoSizeEnd < m_fTrackingShotOrthoSizeStart && m_instanceUnityCamera.orthographicSize <= m_fTrackingShotOrthoSizeEnd))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// A non-positive argument keeps the stored manual value.
	/// </summary>
	public override void SetManualOrthoSize(float _manualMinOrthoSize, float _manualMaxOrthoSize)
	{
		if (_manualMaxOrthoSize > 0f)
		{
			m_fMaxOrthoSizeManual = _manualMaxOrthoSize;
		}
		if (_manualMinOrthoSize > 0f)
		{
			m_fMinOrthoSizeManual = _manualMinOrthoSize;
		}
		CalcOrthoSizeLimits();
	}

	/// <summary>
	/// Minimum 100 and maximum 80 percent of the current maximum.
	/// </summary>
	public void SetMaxSaveOrthoSize()
	{
		SetManualOrthoSize(100f, m_fOrthoSizeMax * 0.8f);
	}

	public override float SetCameraOrthoSize(float _orthoSize, bool _instant)
	{
		float result = base.SetCameraOrthoSize(_orthoSize, _instant);
		// The position is clamped again because the allowed area changes with zoom.
		AdjustCameraPosition(ClampTargetCameraPosition(base.Position));
		return result;
	}

	/// <summary>
	/// Manual limits apply only when they are not both negative and are not an inverted positive
	/// pair. Each one is taken only when it lies strictly inside the current range: base 100–300
	/// with manual 120–250 gives 120–250, while a manual maximum of 350 is ignored.
	/// </summary>
	protected override void CalcOrthoSizeLimits()
	{
		base.CalcOrthoSizeLimits();
		if (!(m_fMaxOrthoSizeManual < 0f && m_fMinOrthoSizeManual < 0f) && (!(m_fMaxOrthoSizeManual > 0f) || !(m_fMinOrthoSizeManual > 0f) || !(m_fMaxOrthoSizeManual < m_fMinOrthoSizeManual)))
		{
			if (m_fMaxOrthoSizeManual > 0f && m_fMaxOrthoSizeManual < m_fOrthoSizeMax && m_fMaxOrthoSizeManual > m_fOrthoSizeMin)
			{
				m_fOrthoSizeMax = m_fMaxOrthoSizeManual;
			}
			if (m_fMinOrthoSizeManual > 0f && m_fMinOrthoSizeManual < m_fOrthoSizeMax && m_fMinOrthoSizeManual > m_fOrthoSizeMin)
			{
				m_fOrthoSizeMin = m_fMinOrthoSizeManual;
			}
		}
	}
}
