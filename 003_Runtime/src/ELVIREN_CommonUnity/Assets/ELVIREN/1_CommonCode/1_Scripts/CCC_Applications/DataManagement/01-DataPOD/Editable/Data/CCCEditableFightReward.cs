/*
 * Wraps a CCCBaseFightReward record holding a reward type and three float amounts for keyed
 * editing. Each setter passes a camelCase key and the new value's text to the inherited
 * ChangeValue before writing it into the base object. SetValue parses PascalCase keys into typed
 * values, and GetValue formats them back with the invariant culture so they round-trip. The static
 * Manager is shared by all instances and returned by ManagerSaveable.
 */
using System;
using System.Globalization;

public class CCCEditableFightReward : Editable, CCIDeeplyCloneable<CCCEditableFightReward>, CCIValuesSetGet {

	#region CLASS

	private static XmlFightRewardManager _Manager;
	
	#endregion

	#region INSTANCE

	#region Fields

	private CCCBaseFightReward _Base;

	private int _XId = Int32.MinValue;

	#endregion

	#region (De)Construction

	/// <summary>
	/// No field is preset to a sentinel here, so the base keeps CCCBaseFightReward's own initial
	/// values.
	/// </summary>
	public CCCEditableFightReward() {
		_Base = new CCCBaseFightReward();
	}

	#endregion

	#region Properties

	public override IManagerSaveable ManagerSaveable {
		get { return _Manager; }
	}
	
	public static XmlFightRewardManager Manager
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
			// The first assignment while XId is Int32.MinValue only seeds XId; later ones report
			// through ChangeValue.
			if (_XId == Int32.MinValue)
				_XId = value;
			else
				ChangeValue("id", value.ToString());
		
			_Base.Id = value;
		}
	}

	public RewardType Type {
		get { return _Base.Type; }
		set {
			ChangeValue(
				"type",
				value.ToString()
			);

			_Base.Type = value;
		}
	}

	public float Xp {
		get { return _Base.Xp; }
		set {
			ChangeValue(
				"xp",
				Convert.ToString(value, CultureInfo.InvariantCulture)
			);

			_Base.Xp = value;
		}
	}

	public float Vc {
		get { return _Base.Vc; }
		set {
			ChangeValue(
				"vc",
				Convert.ToString(value, CultureInfo.InvariantCulture)
			);

			_Base.Vc = value;
		}
	}

	public float Rc {
		get { return _Base.Rc; }
		set {
			ChangeValue(
				"rc",
				Convert.ToString(value, CultureInfo.InvariantCulture)
			);

			_Base.Rc = value;
		}
	}

	public CCCBaseFightReward Base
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
				try {
					// Case-sensitive parse; an unknown or null name falls back to
					// RewardType.Permanent.
					Type = (RewardType) Enum.Parse(typeof(RewardType), value);
				}
				catch (ArgumentException) {
					Type = RewardType.Permanent;
				}
				break;
			case "Xp":
				try {
					// Invariant parsing reads "2.5" as 2.5 on any locale; unparsable text stores
					// Single.MinValue.
					Xp = Convert.ToSingle(value, CultureInfo.InvariantCulture);
				}
				catch (FormatException) {
					Xp = Single.MinValue;
				}
				break;
			case "Vc":
				try {
					Vc = Convert.ToSingle(value, CultureInfo.InvariantCulture);
				}
				catch (FormatException) {
					Vc = Single.MinValue;
				}
				break;
			case "Rc":
				try {
					Rc = Convert.ToSingle(value, CultureInfo.InvariantCulture);
				}
				catch (FormatException) {
					Rc = Single.MinValue;
				}
				break;
			
			default:
				// An unknown key is logged and leaves the reward unchanged.
				CDralaviaDebug.LogError("Unknown Key: " + key);
				break;
		}
	}

	public string GetValue(string key) {
		switch (key) {
			case "Id":
				return Id.ToString();
			case "Type":
				return Type.ToString();
			case "Xp":
				return Xp.ToString(CultureInfo.InvariantCulture);
			case "Vc":
				return Vc.ToString(CultureInfo.InvariantCulture);
			case "Rc":
				return Rc.ToString(CultureInfo.InvariantCulture);
			default:
				CDralaviaDebug.LogError("Unknown Key: " + key);
				return string.Empty;
		}
	}

	#endregion

	#region CCIToStringable

	/// <summary>
	/// Shows the reward type's member name, for example "Permanent".
	/// </summary>
	public override string ToString() {
		return Type.ToString();
	}

	#endregion

	#endregion

	#region STATIC

	#endregion

	#region CCIDeeplyCloneable

	/// <summary>
	/// XId is copied via its plain setter, so building the clone triggers no ChangeValue call; the
	/// base is replaced by its own DeepClone.
	/// </summary>
	public CCCEditableFightReward DeepClone() {
		CCCEditableFightReward data = new CCCEditableFightReward();
		
		// XId
		data.XId = XId;

		// Base
		data.Base = Base.DeepClone();

		return data;
	}

	#endregion
}
