/*
 * Wraps a CCCBaseEnvironment record for keyed editing and links it to the effect named by its
 * EffectId. Each setter passes a camelCase key and the value's invariant-culture text to the
 * inherited ChangeValue before storing it in the base object. SetValue parses PascalCase keys back
 * into typed properties, and GetValue formats them so floats round-trip. The linked
 * CCCEditableEffect is resolved through CCCEditableEffect.Manager and cached in _Effect. It is
 * reloaded lazily whenever the cached effect's Id no longer matches EffectId, or explicitly
 * through ReloadRelated. The static Manager is shared by all instances and returned by
 * ManagerSaveable.
 */
using System;
using System.Globalization;

public class CCCEditableEnvironment : Editable, CCIDeeplyCloneable<CCCEditableEnvironment>, CCIValuesSetGet {

	#region CLASS

	private static XmlEnvironmentManager _Manager;
	
	#endregion

	#region INSTANCE

	#region Fields

	private CCCBaseEnvironment _Base;
	/// <summary>
	/// Cache for the effect resolved from EffectId; it can be stale or null and is checked by the
	/// Effect getter.
	/// </summary>
	private CCCEditableEffect _Effect;

	private int _XId = Int32.MinValue;

	#endregion

	#region (De)Construction

	public CCCEditableEnvironment() {
		_Base = new CCCBaseEnvironment();

		// Int32.MinValue means "no effect"; ReloadEffect tests for exactly this value.
		_Base.EffectId = Int32.MinValue;
	}

	#endregion

	#region Properties

	public override IManagerSaveable ManagerSaveable {
		get { return _Manager; }
	}

	public static XmlEnvironmentManager Manager
	{
		get { return _Manager; }
		set { _Manager = value; }
	}

	public override int XId {
		get { return _XId; }
		set { _XId = value; }
	}

	public override int Id
	{
		get { return _Base.Id; }
		set
		{
			// The first assignment while XId is still Int32.MinValue only records the id into XId;
			// later ones go through ChangeValue.
			if (_XId == Int32.MinValue)
				_XId = value;
			else
				ChangeValue("id", value.ToString());
		
			_Base.Id = value;
		}
	}

	public string Type
	{
		get { return _Base.Type; }
		set {
			ChangeValue(
				"type",
				value.ToString()
			);
			
			_Base.Type = value;
		}
	}

	public float Hp
	{
		get { return _Base.Hp; }
		set {
			ChangeValue(
				"hp",
				Convert.ToString(value, CultureInfo.InvariantCulture)
			);
			
			_Base.Hp = value;
		}
	}

	public float Damage
	{
		get { return _Base.Damage; }
		set {
			ChangeValue(
				"damage",
				Convert.ToString(value, CultureInfo.InvariantCulture)
			);
			
			_Base.Damage = value;
		}
	}

	public float Mass
	{
		get { return _Base.Mass; }
		set {
			ChangeValue(
				"mass",
				Convert.ToString(value, CultureInfo.InvariantCulture)
			);
			
			_Base.Mass = value;
		}
	}

	public float SpeedFactor
	{
		get { return _Base.SpeedFactor; }
		set {
			ChangeValue(
				"speedFactor",
				Convert.ToString(value, CultureInfo.InvariantCulture)
			);
			
			_Base.SpeedFactor = value;
		}
	}

	public int EffectId
	{
		get { return _Base.EffectId; }
		set
		{
			ChangeValue(
				"effectId",
				Convert.ToString(value, CultureInfo.InvariantCulture)
			);

			_Base.EffectId = value;
		}
	}

	/// <summary>
	/// The lookup result is discarded and serves only as a check. The stored id comes back only
	/// when GetById returns without throwing. Any exception, including one from an unassigned
	/// Manager, yields Int32.MinValue.
	/// </summary>
	public int EffectIdOrNull {
		get {
			try {
				CCCEditableEffect.Manager.GetById(_Base.EffectId);
				
				return _Base.EffectId;
			}
			catch (Exception) {
				return Int32.MinValue;
			}
		}
		set {
			ChangeValue(
				"effectId",
				Convert.ToString(value, CultureInfo.InvariantCulture)
			);

			_Base.EffectId = value;
		}

	}

	public CCCEditableEffect Effect {
		get {
			// A stale cache is detected by id. For example, if EffectId changes from 3 to 5 while
			// the cached effect has Id 3, it is reloaded. With EffectId at Int32.MinValue, _Effect
			// stays null, so every access runs ReloadEffect again.
			if (_Effect == null || EffectId != _Effect.Id) {
				ReloadEffect();
			}

			return _Effect;
		}
	}

	public CCCBaseEnvironment Base
	{
		get { return _Base; }
		set { _Base = value; }
	}

	#endregion

	#region CCIValuesSetGet

	public void SetValue(string key, string value) {
		switch (key) {
			case "Id":
				try {
					Id = Convert.ToInt32(value, CultureInfo.InvariantCulture);
				}
				catch (FormatException) {
					Id = Int32.MinValue;
				}
				break;
			case "Type":
				Type = value;
				break;
			case "Hp":
				// Parsing uses the invariant culture, so "1.5" reads as 1.5 on any system locale;
				// unparsable text stores Single.MinValue.
				try {
					Hp = Convert.ToSingle(value, CultureInfo.InvariantCulture);
				}
				catch (FormatException) {
					Hp = Single.MinValue;
				}
				break;
			case "Damage":
				try {
					Damage = Convert.ToSingle(value, CultureInfo.InvariantCulture);
				}
				catch (FormatException) {
					Damage = Single.MinValue;
				}
				break;
			case "Mass":
				try {
					Mass = Convert.ToSingle(value, CultureInfo.InvariantCulture);
				}
				catch (FormatException) {
					Mass = Single.MinValue;
				}
				break;
			case "SpeedFactor":
				try {
					SpeedFactor = Convert.ToSingle(value, CultureInfo.InvariantCulture);
				}
				catch (FormatException) {
					SpeedFactor = Single.MinValue;
				}
				break;
			case "EffectId":
				try {
					EffectId = Convert.ToInt32(value, CultureInfo.InvariantCulture);
				}
				catch (FormatException) {
					EffectId = Int32.MinValue;
				}
				break;
			
			default:
				CDralaviaDebug.LogError("Unknown Key: " + key);
				break;
		}
	}

	public string GetValue(string key) {
		switch (key) {
			case "Id":
				return Id.ToString();
			case "Type":
				return Type != null ? Type.ToString() : string.Empty;
			case "Hp":
				// Invariant formatting here matches the parsing in SetValue, so a value read out
				// can be fed back unchanged.
				return Hp.ToString(CultureInfo.InvariantCulture);
			case "Damage":
				return Damage.ToString(CultureInfo.InvariantCulture);
			case "Mass":
				return Mass.ToString(CultureInfo.InvariantCulture);
			case "SpeedFactor":
				return SpeedFactor.ToString(CultureInfo.InvariantCulture);
			case "EffectId":
				return EffectId.ToString();
			default:
				CDralaviaDebug.LogError("Unknown Key: " + key);
				return string.Empty;
		}
	}

	#endregion

	#region Reloading

	public void ReloadEffect() {
		// The Int32.MinValue sentinel skips the manager lookup and clears the cache.
		if (EffectId != Int32.MinValue)
			_Effect = CCCEditableEffect.Manager.GetById(EffectId);
		else
			_Effect = null;
	}

	public void ReloadRelated() {
		ReloadEffect();
	}

	#endregion

	#region CCIToStringable

	public override string ToString() {
		return Type != null ? Type.ToString() : string.Empty;
	}

	#endregion

	#endregion

	#region STATIC

	#endregion

	#region CCIDeeplyCloneable

	/// <summary>
	/// Only XId and the base are copied, not the cached _Effect. The clone resolves its effect on
	/// first access to Effect.
	/// </summary>
	public CCCEditableEnvironment DeepClone() {
		CCCEditableEnvironment data = new CCCEditableEnvironment();
		
		// XId
		data.XId = XId;

		// Base
		data.Base = Base.DeepClone();

		return data;
	}

	#endregion
}
