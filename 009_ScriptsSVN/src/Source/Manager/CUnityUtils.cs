using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Helpers over the scene tree, the pointer, sprites and the flight of shots.
/// A shot flies on a parabola in its own time (seconds times the speed factor) with the acceleration (wind.x, -wind.y - gravity).
/// </summary>
public static class CUnityUtils
{
	private const float WORLD_LIMIT = 100000.0f;

	#region Scene tree

	/// <summary>
	/// The first object named _Name below _Root (or _Root itself), active or not.
	/// </summary>
	public static GameObject FindGameObject(GameObject _Root, string _Name)
	{
		return FindGameObject(_Root, _Name, StringComparison.Ordinal);
	}

	/// <summary>
	/// As FindGameObject, the name's case not counting.
	/// </summary>
	public static GameObject FindGameObjectRelaxed(GameObject _Root, string _Name)
	{
		return FindGameObject(_Root, _Name, StringComparison.OrdinalIgnoreCase);
	}

	private static GameObject FindGameObject(GameObject _Root, string _Name, StringComparison _Comparison)
	{
		if (_Root == null)
		{
			return null;
		}
		if (string.Equals(_Root.name, _Name, _Comparison))
		{
			return _Root;
		}
		foreach (Transform child in _Root.transform)
		{
			GameObject found = FindGameObject(child.gameObject, _Name, _Comparison);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	public static T FindScript<T>(this GameObject _Root, string _Name) where T : Component
	{
		GameObject found = FindGameObject(_Root, _Name);
		return found != null ? found.GetComponent<T>() : null;
	}

	public static List<T> FindScripts<T>(GameObject _Root) where T : Component
	{
		return new List<T>(_Root.GetComponentsInChildren<T>(true));
	}

	public static T[] GetScripts<T>(GameObject _Root) where T : Component
	{
		return _Root.GetComponentsInChildren<T>(true);
	}

	/// <summary>
	/// The scripts on _Root and below it, leaving out the branches named _Ignore.
	/// </summary>
	public static List<T> GetScripts<T>(Transform _Root, string _Ignore) where T : Component
	{
		return GetScripts<T>(_Root, new List<string> { _Ignore });
	}

	public static List<T> GetScripts<T>(Transform _Root, List<string> _IgnoreList) where T : Component
	{
		List<T> scripts = new List<T>();
		AddScripts(_Root, _IgnoreList, scripts);
		return scripts;
	}

	private static void AddScripts<T>(Transform _Node, List<string> _IgnoreList, List<T> _Scripts) where T : Component
	{
		_Scripts.AddRange(_Node.GetComponents<T>());
		foreach (Transform child in _Node)
		{
			if (_IgnoreList == null || !_IgnoreList.Contains(child.name))
			{
				AddScripts(child, _IgnoreList, _Scripts);
			}
		}
	}

	public static void SetLayerRecursive(GameObject _Object, int _Layer)
	{
		if (_Object == null)
		{
			return;
		}
		_Object.layer = _Layer;
		foreach (Transform child in _Object.transform)
		{
			SetLayerRecursive(child.gameObject, _Layer);
		}
	}

	public static void SetAllColliderTriggerFlag(GameObject _Object, bool _IsTrigger)
	{
		foreach (Collider collider in _Object.GetComponentsInChildren<Collider>(true))
		{
			collider.isTrigger = _IsTrigger;
		}
	}

	public static string GetNameHierarchy(GameObject _Object)
	{
		StringBuilder names = new StringBuilder(_Object.name);
		for (Transform parent = _Object.transform.parent; parent != null; parent = parent.parent)
		{
			names.Insert(0, parent.name + "/");
		}
		return names.ToString();
	}

	/// <summary>
	/// The part of _Text after the last _Separator ("Btn_Buff_2" gives "2").
	/// </summary>
	public static string GetPostfix(string _Text, char _Separator)
	{
		return _Text.Substring(_Text.LastIndexOf(_Separator) + 1);
	}

	public static bool ContainsArrayElement<T>(ref T[] _Array, T _Element)
	{
		return _Array != null && Array.IndexOf(_Array, _Element) >= 0;
	}

	public static void ApplicationQuit()
	{
		Application.Quit();
	}

	#endregion

	#region Visibility and sprites

	public static void SetGameObjectVisible(GameObject _Object, bool _Visible)
	{
		SetGameObjectVisibleRenderer(_Object, _Visible);
	}

	public static void SetGameObjectHide(GameObject _Object)
	{
		SetGameObjectVisibleRenderer(_Object, false);
	}

	public static void SetGameObjectVisibleRenderer(GameObject _Object, bool _Visible)
	{
		if (_Object == null)
		{
			return;
		}
		foreach (Renderer renderer in _Object.GetComponentsInChildren<Renderer>(true))
		{
			renderer.enabled = _Visible;
		}
	}

	public static void SetGameObjectSpritesVisible(GameObject _Object, bool _Visible)
	{
		if (_Object == null)
		{
			return;
		}
		foreach (tk2dBaseSprite sprite in _Object.GetComponentsInChildren<tk2dBaseSprite>(true))
		{
			Renderer renderer = sprite.GetComponent<Renderer>();
			if (renderer != null)
			{
				renderer.enabled = _Visible;
			}
		}
	}

	public static void SetGameObjectSpritesColor(GameObject _Object, Color _Color)
	{
		foreach (tk2dBaseSprite sprite in _Object.GetComponentsInChildren<tk2dBaseSprite>(true))
		{
			sprite.color = _Color;
		}
	}

	public static void SetSpritesVertexColor(tk2dSprite[] _Sprites, Color _Color)
	{
		if (_Sprites == null)
		{
			return;
		}
		foreach (tk2dSprite sprite in _Sprites)
		{
			if (sprite != null)
			{
				sprite.color = _Color;
			}
		}
	}

	/// <summary>
	/// Shows another sprite of the sprite's own collection.
	/// </summary>
	public static void ChangeSpriteSameCollection(tk2dBaseSprite _Sprite, string _SpriteName)
	{
		if (_Sprite != null && !string.IsNullOrEmpty(_SpriteName))
		{
			_Sprite.SetSprite(_SpriteName);
		}
	}

	public static void MakePixelPerfect(GameObject _Object)
	{
		foreach (tk2dBaseSprite sprite in _Object.GetComponentsInChildren<tk2dBaseSprite>(true))
		{
			sprite.MakePixelPerfect();
		}
	}

	public static void FlipHorizontalGameObject(Transform _Transform)
	{
		Vector3 scale = _Transform.localScale;
		scale.x = -scale.x;
		_Transform.localScale = scale;
	}

	public static void FlipHorizontalSpriteObject(Transform _Transform)
	{
		FlipHorizontalSpriteObject(_Transform, false);
	}

	/// <summary>
	/// Mirrors the sprite on _Transform, and with _Recursive the sprites below it.
	/// </summary>
	public static void FlipHorizontalSpriteObject(Transform _Transform, bool _Recursive)
	{
		tk2dBaseSprite[] sprites = _Recursive ? _Transform.GetComponentsInChildren<tk2dBaseSprite>(true) : _Transform.GetComponents<tk2dBaseSprite>();
		foreach (tk2dBaseSprite sprite in sprites)
		{
			Vector3 scale = sprite.scale;
			scale.x = -scale.x;
			sprite.scale = scale;
		}
	}

	#endregion

	#region Pointer and screen

	/// <summary>
	/// The pointer's screen position divided by the screen size (0 to 1).
	/// </summary>
	public static Vector3 GetMousePosNormalized()
	{
		Vector3 position = Input.mousePosition;
		return new Vector3(position.x / Screen.width, position.y / Screen.height, 0.0f);
	}

	public static Vector3 GetMousePosInWorldspace()
	{
		return GetInputPosInWorldspace(Input.mousePosition);
	}

	public static Vector3 GetMousePosInWorldspace(Camera _Camera)
	{
		return GetInputPosInWorldspace(Input.mousePosition, _Camera);
	}

	public static Vector3 GetInputPosInWorldspace(Vector3 _ScreenPosition)
	{
		return GetInputPosInWorldspace(_ScreenPosition, Camera.main);
	}

	private static Vector3 GetInputPosInWorldspace(Vector3 _ScreenPosition, Camera _Camera)
	{
		if (_Camera == null)
		{
			return _ScreenPosition;
		}
		Vector3 position = _Camera.ScreenToWorldPoint(new Vector3(_ScreenPosition.x, _ScreenPosition.y, 0.0f));
		position.z = 0.0f;
		return position;
	}

	/// <summary>
	/// True if the point (seen by _Camera at the screen position _ClickPosition) hits a collider on or below _Root,
	/// leaving out the branches named _Ignore.
	/// </summary>
	public static bool HitTest(Transform _Root, Vector3 _ClickPosition, string _Ignore, Camera _Camera)
	{
		if (_Camera == null)
		{
			return false;
		}
		Ray ray = _Camera.ScreenPointToRay(_ClickPosition);
		foreach (Collider collider in GetScripts<Collider>(_Root, _Ignore))
		{
			RaycastHit hit;
			if (collider.enabled && collider.Raycast(ray, out hit, _Camera.farClipPlane))
			{
				return true;
			}
		}
		return false;
	}

	public static bool IsPointInGUIElement(Vector2 _Point, Vector2 _ElementPosition, Vector2 _ElementSize)
	{
		return Mathf.Abs(_Point.x - _ElementPosition.x) <= _ElementSize.x * 0.5f && Mathf.Abs(_Point.y - _ElementPosition.y) <= _ElementSize.y * 0.5f;
	}

	/// <summary>
	/// The viewport point kept inside the camera's viewport.
	/// </summary>
	public static Vector3 ClampCameraViewPortRect(Camera _Camera, Vector3 _ViewportPoint)
	{
		return new Vector3(Mathf.Clamp01(_ViewportPoint.x), Mathf.Clamp01(_ViewportPoint.y), _ViewportPoint.z);
	}

	/// <summary>
	/// How far above the finger, in world units, a dragged object is held so the finger does not hide it:
	/// _Inches of screen at _ZoomFactor world units per pixel.
	/// </summary>
	public static float CalcTargetTouchYOffset(float _ZoomFactor, float _Inches)
	{
		return _Inches * Screen.dpi * _ZoomFactor;
	}

	#endregion

	#region Level and flight

	/// <summary>
	/// True while the position is inside the arena (centre _ArenaPos, size _ArenaSize) widened by _Range on each side.
	/// </summary>
	public static bool CheckValidLevelPosition(Vector3 _Position, float _Range, Vector2 _ArenaSize, Vector2 _ArenaPos)
	{
		return Mathf.Abs(_Position.x - _ArenaPos.x) <= _ArenaSize.x * 0.5f + _Range
			&& Mathf.Abs(_Position.y - _ArenaPos.y) <= _ArenaSize.y * 0.5f + _Range;
	}

	public static Vector2 ClampWorldspaceVector(Vector2 _Position)
	{
		return new Vector2(Mathf.Clamp(_Position.x, -WORLD_LIMIT, WORLD_LIMIT), Mathf.Clamp(_Position.y, -WORLD_LIMIT, WORLD_LIMIT));
	}

	public static Vector3 GetRandomPoint(Vector3 _Center, float _Radius)
	{
		Vector2 offset = UnityEngine.Random.insideUnitCircle * _Radius;
		return new Vector3(_Center.x + offset.x, _Center.y + offset.y, _Center.z);
	}

	public static Vector3 GetDirectionFromAngle(float _Angle)
	{
		return GetDirectionFromAngle(_Angle, false);
	}

	/// <summary>
	/// The unit direction of an angle in degrees above the horizontal, pointing left when flipped.
	/// </summary>
	public static Vector3 GetDirectionFromAngle(float _Angle, bool _Flipped)
	{
		float radians = _Angle * Mathf.Deg2Rad;
		return new Vector3(_Flipped ? -Mathf.Cos(radians) : Mathf.Cos(radians), Mathf.Sin(radians), 0.0f);
	}

	public static float GetAngleFromDirection(Vector3 _Direction, bool _Flipped)
	{
		return GetAngleFromDirection(_Direction, _Flipped, false);
	}

	/// <summary>
	/// The angle in degrees that GetDirectionFromAngle turns into _Direction: -180 to 180 when _Signed, else 0 to 360.
	/// </summary>
	public static float GetAngleFromDirection(Vector3 _Direction, bool _Flipped, bool _Signed)
	{
		float angle = Mathf.Atan2(_Direction.y, _Flipped ? -_Direction.x : _Direction.x) * Mathf.Rad2Deg;
		return _Signed || angle >= 0.0f ? angle : angle + 360.0f;
	}

	private static Vector2 GetAcceleration(float _Gravity, Vector2 _Wind)
	{
		return new Vector2(_Wind.x, -_Wind.y - _Gravity);
	}

	public static Vector3 GetTrajectoryPosition(Vector3 _Start, Vector3 _Velocity, float _Time, float _Gravity, float _SpeedFactor, Vector2 _Wind)
	{
		float t = _Time * _SpeedFactor;
		Vector2 acceleration = GetAcceleration(_Gravity, _Wind);
		return new Vector3(
			_Start.x + _Velocity.x * t + 0.5f * acceleration.x * t * t,
			_Start.y + _Velocity.y * t + 0.5f * acceleration.y * t * t,
			_Start.z);
	}

	/// <summary>
	/// The velocity, in the shot's own time, with which a trajectory started at that moment goes on the same way.
	/// </summary>
	public static Vector3 GetTrajectoryVelocity(Vector3 _Velocity, float _Time, float _Gravity, float _SpeedFactor, Vector2 _Wind)
	{
		float t = _Time * _SpeedFactor;
		Vector2 acceleration = GetAcceleration(_Gravity, _Wind);
		return new Vector3(_Velocity.x + acceleration.x * t, _Velocity.y + acceleration.y * t, 0.0f);
	}

	/// <summary>
	/// The height of the trajectory where it first reaches the x position _X (the start height if it never does).
	/// </summary>
	public static float GetTrajectoryYPosition(float _X, Vector3 _Start, Vector3 _Velocity, float _Gravity, float _SpeedFactor, Vector2 _Wind)
	{
		Vector2 acceleration = GetAcceleration(_Gravity, _Wind);
		float t;
		if (!GetTimeAtDistance(_X - _Start.x, _Velocity.x, acceleration.x, out t))
		{
			return _Start.y;
		}
		return _Start.y + _Velocity.y * t + 0.5f * acceleration.y * t * t;
	}

	/// <summary>
	/// The first time t &gt;= 0 at which v t + a t^2 / 2 reaches _Distance.
	/// </summary>
	private static bool GetTimeAtDistance(float _Distance, float _Velocity, float _Acceleration, out float _Time)
	{
		_Time = 0.0f;
		if (Mathf.Abs(_Acceleration) < 0.00001f)
		{
			if (Mathf.Abs(_Velocity) < 0.00001f)
			{
				return false;
			}
			_Time = _Distance / _Velocity;
			return _Time >= 0.0f;
		}
		float discriminant = _Velocity * _Velocity + 2.0f * _Acceleration * _Distance;
		if (discriminant < 0.0f)
		{
			return false;
		}
		float root = Mathf.Sqrt(discriminant);
		float t1 = (-_Velocity + root) / _Acceleration;
		float t2 = (-_Velocity - root) / _Acceleration;
		float first = Mathf.Min(t1, t2);
		_Time = first >= 0.0f ? first : Mathf.Max(t1, t2);
		return _Time >= 0.0f;
	}

	/// <summary>
	/// Looks for the lowest angle, from _MinAngle to _MaxAngle in steps of _AngleStep, at which a shot reaches _Target
	/// (distance: x forward, y up) under _Acceleration, and the power it needs (the launch speed being
	/// (power + _AdditionalPower) * _PowerMultiplicator). False if no angle reaches it with at most _MaxPower.
	/// </summary>
	public static bool GetSpeedAndAngle(Vector2 _Target, float _MinAngle, float _MaxAngle, float _AngleStep, float _AdditionalPower, float _MaxPower, float _PowerMultiplicator, Vector2 _Acceleration, out float _Angle, out float _Power)
	{
		_Angle = _MinAngle;
		_Power = 0.0f;
		if (_AngleStep <= 0.0f || _PowerMultiplicator == 0.0f)
		{
			return false;
		}
		bool found = false;
		for (float angle = _MinAngle; angle <= _MaxAngle; angle += _AngleStep)
		{
			float speed;
			if (!GetSpeedForAngle(_Target, angle, _Acceleration, out speed))
			{
				continue;
			}
			float power = speed / _PowerMultiplicator - _AdditionalPower;
			if (!found || power < _Power)
			{
				_Angle = angle;
				_Power = Mathf.Max(power, 0.0f);
				found = true;
			}
			if (power <= _MaxPower)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The launch speed at which a shot at _Angle passes _Target: the height reached at the target's distance grows
	/// with the speed, so it is bisected.
	/// </summary>
	private static bool GetSpeedForAngle(Vector2 _Target, float _Angle, Vector2 _Acceleration, out float _Speed)
	{
		Vector3 direction = GetDirectionFromAngle(_Angle, false);
		float low = 0.0f;
		float high = 100000.0f;
		_Speed = 0.0f;
		if (HeightAtTarget(_Target, direction * high, _Acceleration) < _Target.y)
		{
			return false;
		}
		for (int i = 0; i < 60; i++)
		{
			float middle = (low + high) * 0.5f;
			if (HeightAtTarget(_Target, direction * middle, _Acceleration) < _Target.y)
			{
				low = middle;
			}
			else
			{
				high = middle;
			}
		}
		_Speed = high;
		return true;
	}

	private static float HeightAtTarget(Vector2 _Target, Vector3 _Velocity, Vector2 _Acceleration)
	{
		float t;
		if (!GetTimeAtDistance(_Target.x, _Velocity.x, _Acceleration.x, out t))
		{
			return float.MinValue;
		}
		return _Velocity.y * t + 0.5f * _Acceleration.y * t * t;
	}

	/// <summary>
	/// Follows the trajectory segment by segment: 0 if it hits none of the colliders, 1 if it hits one in its first half,
	/// 2 if in its second half.
	/// </summary>
	public static int CheckForTrajectoryCollision(Collider[] _Colliders, Vector2[] _Trajectory)
	{
		for (int i = 1; i < _Trajectory.Length; i++)
		{
			Vector3 from = _Trajectory[i - 1];
			Vector3 segment = (Vector3)_Trajectory[i] - from;
			Ray ray = new Ray(from, segment.normalized);
			foreach (Collider collider in _Colliders)
			{
				RaycastHit hit;
				if (collider != null && collider.Raycast(ray, out hit, segment.magnitude))
				{
					return i * 2 <= _Trajectory.Length ? 1 : 2;
				}
			}
		}
		return 0;
	}

	#endregion
}
