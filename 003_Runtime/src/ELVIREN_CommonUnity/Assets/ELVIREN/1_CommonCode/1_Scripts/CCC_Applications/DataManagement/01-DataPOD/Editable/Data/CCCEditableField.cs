/*
 * Wraps a CCCBaseField record for keyed editing and links it to a static fortress configuration.
 * Each setter hands a camelCase key and the new value's text to the inherited ChangeValue, then
 * stores the value in the base object. SetValue turns PascalCase keys and strings into typed
 * values, with a fallback for each kind of value. Numbers that fail to parse become MinValue
 * sentinels, and enum names that fail become a fixed default member. GetValue writes values back
 * as text that SetValue can read again. The fortress named by StaticFortressId is looked up
 * through CCCEditableStaticFortressConfiguration.Manager and cached, reloading lazily when the ids
 * differ or when ReloadRelated is called.
 */
using System;
using System.Globalization;

public class CCCEditableField : Editable, CCIDeeplyCloneable<CCCEditableField>, CCIValuesSetGet {

	#region CLASS

	private static XmlFieldManager _Manager;
	
	#endregion

	#region INSTANCE

	#region Fields

	private CCCBaseField _Base;
	/// <summary>
	/// Cached fortress configuration for StaticFortressId; validated against the id on each read of
	/// StaticFortress.
	/// </summary>
	private CCCEditableStaticFortressConfiguration _StaticFortress;

	private int _XId = Int32.MinValue;

	#endregion

	#region (De)Construction

	public CCCEditableField() {
		_Base = new CCCBaseField();
		// Both obsolete ids start at the Int32.MinValue sentinel and are written directly, so
		// construction makes no ChangeValue call. StaticFortressId keeps whatever initial value
		// CCCBaseField gives it.
		_Base.SceneId = Int32.MinValue;
		_Base.ScenarioId = Int32.MinValue;
	}

	#endregion

	#region Properties

	public override IManagerSaveable ManagerSaveable {
		get { return _Manager; }
	}

	public static XmlFieldManager Manager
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
			// The first assignment while XId is Int32.MinValue only seeds XId; any later id change
			// is reported through ChangeValue.
			if (_XId == Int32.MinValue)
				_XId = value;
			else
				ChangeValue("id", value.ToString());
		
			_Base.Id = value;
		}
	}

	public Faction Faction
	{
		get { return _Base.Faction; }
		set {
			ChangeValue(
				"faction",
				value.ToString()
			);
			
			_Base.Faction = value;
		}
	}

	public FieldDistance Distance
	{
		get { return _Base.Distance; }
		set {
			ChangeValue(
				"distance",
				value.ToString()
			);
			
			_Base.Distance = value;
		}
	}

	public string NameScene
	{
		get { return _Base.NameScene; }
		set {
			ChangeValue(
				"nameScene",
				value.ToString()
			);
			
			_Base.NameScene = value;
		}
	}

	public string NameTileset
	{
		get { return _Base.NameTileset; }
		set {
			ChangeValue(
				"nameTileset",
				value.ToString()
			);
			
			_Base.NameTileset = value;
		}
	}

	public int LevelIndex
	{
		get { return _Base.LevelIndex; }
		set {
			ChangeValue(
				"levelIndex",
				Convert.ToString(value, CultureInfo.InvariantCulture)
			);
			
			_Base.LevelIndex = value;
		}
	}
	
	public int PosPlayer1
	{
		get { return _Base.PosPlayer1; }
		set {
			ChangeValue(
				"posPlayer1",
				Convert.ToString(value, CultureInfo.InvariantCulture)
			);
			
			_Base.PosPlayer1 = value;
		}
	}

	public int PosPlayer2
	{
		get { return _Base.PosPlayer2; }
		set {
			ChangeValue(
				"posPlayer2",
				Convert.ToString(value, CultureInfo.InvariantCulture)
			);
			
			_Base.PosPlayer2 = value;
		}
	}

	public FieldCategory Category
	{
		get { return _Base.Category; }
		set {
			ChangeValue(
				"category",
				value.ToString()
			);
			
			_Base.Category = value;
		}
	}

	public int StaticFortressId
	{
		get { return _Base.StaticFortressId; }
		set
		{
			ChangeValue(
				"staticFortressId",
				Convert.ToString(value, CultureInfo.InvariantCulture)
			);

			_Base.StaticFortressId = value;
		}
	}

	/// <summary>
	/// Serves as an existence check: the fetched configuration is discarded. The stored id is
	/// returned only if GetById completes without throwing. Any exception, including one from a
	/// null Manager, returns Int32.MinValue instead.
	/// </summary>
	public int StaticFortressIdOrNull {
		get {
			try {
				CCCEditableStaticFortressConfiguration.Manager.GetById(_Base.StaticFortressId);
				
				return _Base.StaticFortressId;
			}
			catch (Exception) {
				return Int32.MinValue;
			}
		}
		set {
			ChangeValue(
				"staticFortressId",
				Convert.ToString(value, CultureInfo.InvariantCulture)
			);

			_Base.StaticFortressId = value;
		}

	}

	public float WindMax
	{
		get { return _Base.WindMax; }
		set {
			ChangeValue(
				"windMax",
				Convert.ToString(value, CultureInfo.InvariantCulture)
			);
			
			_Base.WindMax = value;
		}
	}

	public float WindTimer
	{
		get { return _Base.WindTimer; }
		set {
			ChangeValue(
				"windTimer",
				Convert.ToString(value, CultureInfo.InvariantCulture)
			);
			
			_Base.WindTimer = value;
		}
	}

	public float WindMaxChange
	{
		get { return _Base.WindMaxChange; }
		set {
			ChangeValue(
				"windMaxChange",
				Convert.ToString(value, CultureInfo.InvariantCulture)
			);
			
			_Base.WindMaxChange = value;
		}
	}

	public WindDirection WindDirection
	{
		get { return _Base.WindDirection; }
		set {
			ChangeValue(
				"windDirection",
				value.ToString()
			);
			
			_Base.WindDirection = value;
		}
	}

	public int MinAp
	{
		get { return _Base.MinAp; }
		set {
			ChangeValue(
				"minAp",
				Convert.ToString(value, CultureInfo.InvariantCulture)
			);
			
			_Base.MinAp = value;
		}
	}

	public int MaxAp
	{
		get { return _Base.MaxAp; }
		set {
			ChangeValue(
				"maxAp",
				Convert.ToString(value, CultureInfo.InvariantCulture)
			);
			
			_Base.MaxAp = value;
		}
	}

	public int MinHp
	{
		get { return _Base.MinHp; }
		set {
			ChangeValue(
				"minHp",
				Convert.ToString(value, CultureInfo.InvariantCulture)
			);
			
			_Base.MinHp = value;
		}
	}

	public int MaxHp
	{
		get { return _Base.MaxHp; }
		set {
			ChangeValue(
				"maxHp",
				Convert.ToString(value, CultureInfo.InvariantCulture)
			);
			
			_Base.MaxHp = value;
		}
	}

	/// <summary>
	/// Although marked obsolete, this and the next three ids are still read and written by SetValue
	/// and GetValue under their own keys.
	/// </summary>
	[Obsolete]
	public int TitleTextId
	{
		get { return _Base.TitleTextId; }
		set {
			ChangeValue(
				"titleTextId",
				Convert.ToString(value, CultureInfo.InvariantCulture)
			);
			
			_Base.TitleTextId = value;
		}
	}

	[Obsolete]
	public int DescriptionTextId
	{
		get { return _Base.DescriptionTextId; }
		set {
			ChangeValue(
				"descriptionTextId",
				Convert.ToString(value, CultureInfo.InvariantCulture)
			);
			
			_Base.DescriptionTextId = value;
		}
	}

	[Obsolete]
	public int SceneId
	{
		get { return _Base.SceneId; }
		set
		{
			ChangeValue(
				"sceneId",
				Convert.ToString(value, CultureInfo.InvariantCulture)
			);

			_Base.SceneId = value;
		}
	}

	[Obsolete]
	public int ScenarioId
	{
		get { return _Base.ScenarioId; }
		set
		{
			ChangeValue(
				"scenarioId",
				Convert.ToString(value, CultureInfo.InvariantCulture)
			);

			_Base.ScenarioId = value;
		}
	}

	public CCCEditableStaticFortressConfiguration StaticFortress {
		get {
			// The cache is refreshed when it is empty or its Id differs from StaticFortressId. For
			// example, if the id is changed to 7 while the cache holds Id 4, the next read
			// reloads. With the id at Int32.MinValue, the cache stays null and each read repeats
			// the reload.
			if (_StaticFortress == null || StaticFortressId != _StaticFortress.Id) {
				ReloadStaticFortress();
			}

			return _StaticFortress;
		}
	}

	public CCCBaseField Base
	{
		get { return _Base; }
		set { _Base = value; }
	}

	#endregion

	#region CCIValuesSetGet

	/// <summary>
	/// Keys are matched case-sensitively, so "levelIndex" lands in the default branch. Each handled
	/// key assigns through its property, so ChangeValue sees every change, including fallback
	/// values.
	/// </summary>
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
			case "Faction":
				try {
					// Enum.Parse here is case-sensitive and also accepts a numeric string. An
					// unknown name, or a null value (ArgumentNullException derives from
					// ArgumentException), falls back to Faction.Player.
					Faction = (Faction) Enum.Parse(typeof(Faction), value);
				}
				catch (ArgumentException) {
					Faction = Faction.Player;
				}
				break;
			case "Distance":
				try {
					// Unrecognised distance names fall back to FieldDistance.Close.
					Distance = (FieldDistance) Enum.Parse(typeof(FieldDistance), value);
				}
				catch (ArgumentException) {
					Distance = FieldDistance.Close;
				}
				break;
			case "NameScene":
				NameScene = value;
				break;
			case "NameTileset":
				NameTileset = value;
				break;
			case "LevelIndex":
				try {
					LevelIndex = Convert.ToInt32(value, CultureInfo.InvariantCulture);
				}
				catch (FormatException) {
					LevelIndex = Int32.MinValue;
				}
				break;
			case "PosPlayer1":
				try {
					PosPlayer1 = Convert.ToInt32(value, CultureInfo.InvariantCulture);
				}
				catch (FormatException) {
					PosPlayer1 = Int32.MinValue;
				}
				break;
			case "PosPlayer2":
				try {
					PosPlayer2 = Convert.ToInt32(value, CultureInfo.InvariantCulture);
				}
				catch (FormatException) {
					PosPlayer2 = Int32.MinValue;
				}
				break;
			case "Category":
				try {
					// Unrecognised category names fall back to FieldCategory.Enemy.
					Category = (FieldCategory) Enum.Parse(typeof(FieldCategory), value);
				}
				catch (ArgumentException) {
					Category = FieldCategory.Enemy;
				}
				break;
			case "StaticFortressId":
				try {
					StaticFortressId = Convert.ToInt32(value, CultureInfo.InvariantCulture);
				}
				catch (FormatException) {
					StaticFortressId = Int32.MinValue;
				}
				break;
			case "WindMax":
				try {
					// Invariant parsing reads "0.25" as 0.25 regardless of locale; bad text stores
					// Single.MinValue.
					WindMax = Convert.ToSingle(value, CultureInfo.InvariantCulture);
				}
				catch (FormatException) {
					WindMax = Single.MinValue;
				}
				break;
			case "WindTimer":
				try {
					WindTimer = Convert.ToSingle(value, CultureInfo.InvariantCulture);
				}
				catch (FormatException) {
					WindTimer = Single.MinValue;
				}
				break;
			case "WindMaxChange":
				try {
					WindMaxChange = Convert.ToSingle(value, CultureInfo.InvariantCulture);
				}
				catch (FormatException) {
					WindMaxChange = Single.MinValue;
				}
				break;
			case "WindDirection":
				try {
					// Unrecognised direction names fall back to WindDirection.Balanced.
					WindDirection = (WindDirection) Enum.Parse(typeof(WindDirection), value);
				}
				catch (ArgumentException) {
					WindDirection = WindDirection.Balanced;
				}
				break;
			case "MinAp":
				try {
					MinAp = Convert.ToInt32(value, CultureInfo.InvariantCulture);
				}
				catch (FormatException) {
					MinAp = Int32.MinValue;
				}
				break;
			case "MaxAp":
				try {
					MaxAp = Convert.ToInt32(value, CultureInfo.InvariantCulture);
				}
				catch (FormatException) {
					MaxAp = Int32.MinValue;
				}
				break;
			case "MinHp":
				try {
					MinHp = Convert.ToInt32(value, CultureInfo.InvariantCulture);
				}
				catch (FormatException) {
					MinHp = Int32.MinValue;
				}
				break;
			case "MaxHp":
				try {
					MaxHp = Convert.ToInt32(value, CultureInfo.InvariantCulture);
				}
				catch (FormatException) {
					MaxHp = Int32.MinValue;
				}
				break;
			case "TitleTextId":
				try {
					TitleTextId = Convert.ToInt32(value, CultureInfo.InvariantCulture);
				}
				catch (FormatException) {
					TitleTextId = Int32.MinValue;
				}
				break;
			case "DescriptionTextId":
				try {
					DescriptionTextId = Convert.ToInt32(value, CultureInfo.InvariantCulture);
				}
				catch (FormatException) {
					DescriptionTextId = Int32.MinValue;
				}
				break;
			case "SceneId":
				try {
					SceneId = Convert.ToInt32(value, CultureInfo.InvariantCulture);
				}
				catch (FormatException) {
					SceneId = Int32.MinValue;
				}
				break;
			case "ScenarioId":
				try {
					ScenarioId = Convert.ToInt32(value, CultureInfo.InvariantCulture);
				}
				catch (FormatException) {
					ScenarioId = Int32.MinValue;
				}
				break;
			
			default:
				// An unknown key is only logged; no field changes.
				CDralaviaDebug.LogError("Unknown Key: " + key);
				break;
		}
	}

	public string GetValue(string key) {
		switch (key) {
			case "Id":
				return Id.ToString();
			case "Faction":
				// Enum values are returned by member name, which is the form Enum.Parse in
				// SetValue accepts.
				return Faction.ToString();
			case "Distance":
				return Distance.ToString();
			case "NameScene":
				// A null string is returned as empty text rather than null.
				return NameScene != null ? NameScene.ToString() : string.Empty;
			case "NameTileset":
				return NameTileset != null ? NameTileset.ToString() : string.Empty;
			case "LevelIndex":
				return LevelIndex.ToString();
			case "PosPlayer1":
				return PosPlayer1.ToString();
			case "PosPlayer2":
				return PosPlayer2.ToString();
			case "Category":
				return Category.ToString();
			case "StaticFortressId":
				return StaticFortressId.ToString();
			case "WindMax":
				// Wind floats use invariant formatting so they parse back identically in SetValue.
				return WindMax.ToString(CultureInfo.InvariantCulture);
			case "WindTimer":
				return WindTimer.ToString(CultureInfo.InvariantCulture);
			case "WindMaxChange":
				return WindMaxChange.ToString(CultureInfo.InvariantCulture);
			case "WindDirection":
				return WindDirection.ToString();
			case "MinAp":
				return MinAp.ToString();
			case "MaxAp":
				return MaxAp.ToString();
			case "MinHp":
				return MinHp.ToString();
			case "MaxHp":
				return MaxHp.ToString();
			case "TitleTextId":
				return TitleTextId.ToString();
			case "DescriptionTextId":
				return DescriptionTextId.ToString();
			case "SceneId":
				return SceneId.ToString();
			case "ScenarioId":
				return ScenarioId.ToString();
			default:
				CDralaviaDebug.LogError("Unknown Key: " + key);
				return string.Empty;
		}
	}

	#endregion

	#region Reloading

	public void ReloadStaticFortress() {
		// Int32.MinValue means "no fortress" and clears the cache without consulting the manager.
		if (StaticFortressId != Int32.MinValue)
			_StaticFortress = CCCEditableStaticFortressConfiguration.Manager.GetById(StaticFortressId);
		else
			_StaticFortress = null;
	}

	public void ReloadRelated() {
		ReloadStaticFortress();
	}

	#endregion

	#endregion

	#region STATIC
	#endregion

	#region CCIDeeplyCloneable

	/// <summary>
	/// The clone gets XId and a cloned base but no cached fortress; it resolves its fortress on
	/// first access to StaticFortress.
	/// </summary>
	public CCCEditableField DeepClone() {
		CCCEditableField data = new CCCEditableField();
		
		// XId
		data.XId = XId;

		// Base
		data.Base = Base.DeepClone();

		return data;
	}

	#endregion
}
