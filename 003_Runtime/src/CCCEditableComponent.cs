/*
 * Wraps a CCCBaseComponent record so it can be edited field by field. Each property setter first
 * reports the new value as a string through ChangeValue under a lower-camel key, then writes it
 * into the base object. Links to other components, ammo and anchorpoints are stored as int ids,
 * with int.MinValue meaning no link. Object-valued properties resolve those ids lazily through the
 * static managers of this class, CCCEditableAmmo and CCCEditableAnchorpoint, and cache the
 * results. SetValue and GetValue reach the same properties by PascalCase key. The static Manager
 * has to be assigned before any link is resolved.
 */
using System;
using System.Collections.Generic;
using System.Globalization;




public class CCCEditableComponent : Editable, CCIDeeplyCloneable<CCCEditableComponent>, CCIValuesSetGet
{
	//must be in every base class
	private static XmlComponentManager _Manager;
	
	/// <summary>
	/// Starts at int.MinValue so the first Id assignment can be recognised and stored here without
	/// being reported as a change; after that it keeps that first id.
	/// </summary>
	private int _XId = int.MinValue;
	
	//must be in every base class
	private CCCBaseComponent _Base;

	//Related-Objects
	private CCCEditableComponent _NextLevelDef;
	/// <summary>
	/// Cached related objects filled by the Reload methods; each getter below refreshes its cache
	/// when the cache is null or its Id no longer matches the stored link id.
	/// </summary>
	private CCCEditableComponent _NextLevelOff;
	private CCCEditableComponent _NextLevelLinear;
	private CCCEditableAmmo _BoostedAmmo;
	private CCCEditableAmmo _StandardAmmo;
	/// <summary>
	/// List looked up by BestId; it is replaced on every read of Anchorpoints.
	/// </summary>
	private IList<CCCEditableAnchorpoint> _Anchorpoints;
	
	//CONSTRUCTOR
	public CCCEditableComponent()
	{
		// Link ids start at int.MinValue, the value the Reload methods and OrNull getters treat as
		// no link; they are written to _Base directly, so construction makes no ChangeValue calls.
		_Base = new CCCBaseComponent();
		_Base.TextId = int.MinValue;
		_Base.NextLevelDefId = int.MinValue;
		_Base.NextLevelOffId = int.MinValue;
		_Base.NextLevelLinearId = int.MinValue;
		_Base.StandardAmmoId = int.MinValue;
		_Base.BoostedAmmoId = int.MinValue;
	}
	
	//ATTRIBUTES: Must be in every base class
	public static XmlComponentManager Manager
	{
		// One manager shared by every instance; the Reload methods, related-object getters and
		// OrNull getters all read it, so it must be set before those are used.
		get { return _Manager; }
		set { _Manager = value; }
	}
	
	//ATTRIBUTES: Must be in every base class
	public override IManagerSaveable ManagerSaveable
	{
		// Hands the same static manager to the Editable base as its IManagerSaveable.
		get { return _Manager; }
	}
	
	//ATTRIBUTES: Must be in every base class
	public override int XId
	{
		get { return _XId; }
		set { _XId = value; }
	}
	
	//Atributes from Base-Object
	public override int Id
	{
		get{ return _Base.Id; }
		set{
			// On a fresh object (XId still int.MinValue) the first id is only recorded in XId and
			// not reported; later assignments go through ChangeValue. Example: Id = 5 sets XId to
			// 5 silently, then Id = 8 reports "8" while XId stays 5. This id string uses the
			// current culture, unlike the other int setters.
			if(_XId == int.MinValue)
				_XId = value;
			else
				ChangeValue("id", value.ToString());
			_Base.Id = value;
		}
	}
	public int TextId
	{
		get{ return _Base.TextId; }
		set{
			// Every setter keeps this order: report the new value via ChangeValue, then store it
			// in the base. Numbers are formatted with the invariant culture, enums and strings
			// with plain ToString().
			ChangeValue("textId", value.ToString(CultureInfo.InvariantCulture));
			_Base.TextId = value;
		}
	}
	public string GameObjectName
	{
		get{ return _Base.GameObjectName; }
		set{
			// A null name throws NullReferenceException at value.ToString(), before the base is
			// changed.
			ChangeValue("gameObjectName", value.ToString());
			_Base.GameObjectName = value;
		}
	}
	public Faction Faction
	{
		get{ return _Base.Faction; }
		set{
			ChangeValue("faction", value.ToString());
			_Base.Faction = value;
		}
	}
	public ComponentCategory Category
	{
		get{ return _Base.Category; }
		set{
			ChangeValue("category", value.ToString());
			_Base.Category = value;
		}
	}
	public int RequiredLevel
	{
		get{ return _Base.RequiredLevel; }
		set{
			ChangeValue("requiredLevel", value.ToString(CultureInfo.InvariantCulture));
			_Base.RequiredLevel = value;
		}
	}
	public int RepairCostIngame
	{
		get{ return _Base.RepairCostIngame; }
		set{
			ChangeValue("repairCostIngame", value.ToString(CultureInfo.InvariantCulture));
			_Base.RepairCostIngame = value;
		}
	}
	public int RepairCostPremium
	{
		get{ return _Base.RepairCostPremium; }
		set{
			ChangeValue("repairCostPremium", value.ToString(CultureInfo.InvariantCulture));
			_Base.RepairCostPremium = value;
		}
	}
	public int StageDef
	{
		get{ return _Base.StageDef; }
		set{
			ChangeValue("stageDef", value.ToString(CultureInfo.InvariantCulture));
			_Base.StageDef = value;
		}
	}
	public int StageOff
	{
		get{ return _Base.StageOff; }
		set{
			ChangeValue("stageOff", value.ToString(CultureInfo.InvariantCulture));
			_Base.StageOff = value;
		}
	}
	public float Hp
	{
		get{ return _Base.Hp; }
		set{
			// Floats are reported in invariant form, so 2.5 becomes "2.5" whatever the system
			// locale.
			ChangeValue("hp", value.ToString(CultureInfo.InvariantCulture));
			_Base.Hp = value;
		}
	}
	public int NextLevelDefId
	{
		get{ return _Base.NextLevelDefId; }
		set{
			ChangeValue("nextLevelDefId", value.ToString(CultureInfo.InvariantCulture));
			_Base.NextLevelDefId = value;
		}
	}
	public int NextLevelDefIdOrNull
	{
		get{ 
			// Returns the stored id only if Manager.GetById succeeds for it; any exception,
			// including one from an unset Manager, gives int.MinValue. The looked-up object is
			// discarded. The setter matches the plain NextLevelDefId setter.
			try {
				Manager.GetById(_Base.NextLevelDefId);
				return _Base.NextLevelDefId;
			}
			catch (Exception) {
				return int.MinValue;
			}
		}
		set{
			ChangeValue("nextLevelDefId", value.ToString(CultureInfo.InvariantCulture));
			_Base.NextLevelDefId = value;
		}
	}
	public int NextLevelOffId
	{
		get{ return _Base.NextLevelOffId; }
		set{
			ChangeValue("nextLevelOffId", value.ToString(CultureInfo.InvariantCulture));
			_Base.NextLevelOffId = value;
		}
	}
	public int NextLevelOffIdOrNull
	{
		get{ 
			// Same existence check as NextLevelDefIdOrNull, for the off link.
			try {
				Manager.GetById(_Base.NextLevelOffId);
				return _Base.NextLevelOffId;
			}
			catch (Exception) {
				return int.MinValue;
			}
		}
		set{
			ChangeValue("nextLevelOffId", value.ToString(CultureInfo.InvariantCulture));
			_Base.NextLevelOffId = value;
		}
	}
	public int NextLevelLinearId
	{
		get{ return _Base.NextLevelLinearId; }
		set{
			ChangeValue("nextLevelLinearId", value.ToString(CultureInfo.InvariantCulture));
			_Base.NextLevelLinearId = value;
		}
	}
	public int NextLevelLinearIdOrNull
	{
		get{ 
			// Same existence check, for the linear link.
			try {
				Manager.GetById(_Base.NextLevelLinearId);
				return _Base.NextLevelLinearId;
			}
			catch (Exception) {
				return int.MinValue;
			}
		}
		set{
			ChangeValue("nextLevelLinearId", value.ToString(CultureInfo.InvariantCulture));
			_Base.NextLevelLinearId = value;
		}
	}
	public int BestId
	{
		get{ return _Base.BestId; }
		set{
			ChangeValue("bestId", value.ToString(CultureInfo.InvariantCulture));
			_Base.BestId = value;
		}
	}
	public WeaponCategory WeaponCategory
	{
		get{ return _Base.WeaponCategory; }
		set{
			ChangeValue("weaponCategory", value.ToString());
			_Base.WeaponCategory = value;
		}
	}
	public AmmoCategory AmmoCategory
	{
		get{ return _Base.AmmoCategory; }
		set{
			ChangeValue("ammoCategory", value.ToString());
			_Base.AmmoCategory = value;
		}
	}
	public float Reloadtime
	{
		get{ return _Base.Reloadtime; }
		set{
			ChangeValue("reloadtime", value.ToString(CultureInfo.InvariantCulture));
			_Base.Reloadtime = value;
		}
	}
	public float Maxangle
	{
		get{ return _Base.Maxangle; }
		set{
			ChangeValue("maxangle", value.ToString(CultureInfo.InvariantCulture));
			_Base.Maxangle = value;
		}
	}
	public float Minangle
	{
		get{ return _Base.Minangle; }
		set{
			ChangeValue("minangle", value.ToString(CultureInfo.InvariantCulture));
			_Base.Minangle = value;
		}
	}
	public float AngleChangeSpeed
	{
		get{ return _Base.AngleChangeSpeed; }
		set{
			ChangeValue("angleChangeSpeed", value.ToString(CultureInfo.InvariantCulture));
			_Base.AngleChangeSpeed = value;
		}
	}
	public float PowerChangeSpeed
	{
		get{ return _Base.PowerChangeSpeed; }
		set{
			ChangeValue("powerChangeSpeed", value.ToString(CultureInfo.InvariantCulture));
			_Base.PowerChangeSpeed = value;
		}
	}
	public int StandardAmmoId
	{
		get{ return _Base.StandardAmmoId; }
		set{
			ChangeValue("standardAmmoId", value.ToString(CultureInfo.InvariantCulture));
			_Base.StandardAmmoId = value;
		}
	}
	public int StandardAmmoIdOrNull
	{
		get{ 
			try {
				// Same check, but against CCCEditableAmmo.Manager rather than this class's
				// manager.
				CCCEditableAmmo.Manager.GetById(_Base.StandardAmmoId);
				return _Base.StandardAmmoId;
			}
			catch (Exception) {
				return int.MinValue;
			}
		}
		set{
			ChangeValue("standardAmmoId", value.ToString(CultureInfo.InvariantCulture));
			_Base.StandardAmmoId = value;
		}
	}
	public int BoostedAmmoId
	{
		get{ return _Base.BoostedAmmoId; }
		set{
			ChangeValue("boostedAmmoId", value.ToString(CultureInfo.InvariantCulture));
			_Base.BoostedAmmoId = value;
		}
	}
	public int BoostedAmmoIdOrNull
	{
		get{ 
			try {
				// Same ammo-manager check, for the boosted ammo id.
				CCCEditableAmmo.Manager.GetById(_Base.BoostedAmmoId);
				return _Base.BoostedAmmoId;
			}
			catch (Exception) {
				return int.MinValue;
			}
		}
		set{
			ChangeValue("boostedAmmoId", value.ToString(CultureInfo.InvariantCulture));
			_Base.BoostedAmmoId = value;
		}
	}
	public VanityItemCategory VanityitemCategory
	{
		get{ return _Base.VanityitemCategory; }
		set{
			ChangeValue("vanityitemCategory", value.ToString());
			_Base.VanityitemCategory = value;
		}
	}
	public ComponentFlags Flags
	{
		get{ return _Base.Flags; }
		set{
			ChangeValue("flags", value.ToString());
			_Base.Flags = value;
		}
	}
	public int CoinsPerShot
	{
		get{ return _Base.CoinsPerShot; }
		set{
			ChangeValue("coinsPerShot", value.ToString(CultureInfo.InvariantCulture));
			_Base.CoinsPerShot = value;
		}
	}
	
	//Attributes from Related-Objects
	public CCCEditableComponent NextLevelDef
	{
		// Reloads only when nothing is cached or the cache points at another id, e.g. cached
		// component 5 while NextLevelDefId is now 7. When the id is int.MinValue the reload stores
		// null, so every read repeats it and returns null.
		get{ 
			//Faster and nondistructive update
			if(_NextLevelDef == null || this.NextLevelDefId != _NextLevelDef.Id)
				ReloadNextLevelDef();
			return _NextLevelDef; 
		}
	}
	public CCCEditableComponent NextLevelOff
	{
		// Same lazy refresh as NextLevelDef, using the off link id.
		get{ 
			//Faster and nondistructive update
			if(_NextLevelOff == null || this.NextLevelOffId != _NextLevelOff.Id)
				ReloadNextLevelOff();
			return _NextLevelOff; 
		}
	}
	public CCCEditableComponent NextLevelLinear
	{
		// Same lazy refresh, using the linear link id.
		get{ 
			//Faster and nondistructive update
			if(_NextLevelLinear == null || this.NextLevelLinearId != _NextLevelLinear.Id)
				ReloadNextLevelLinear();
			return _NextLevelLinear; 
		}
	}
	public CCCEditableAmmo BoostedAmmo
	{
		// Same lazy refresh, resolved through the ammo manager.
		get{ 
			//Faster and nondistructive update
			if(_BoostedAmmo == null || this.BoostedAmmoId != _BoostedAmmo.Id)
				ReloadBoostedAmmo();
			return _BoostedAmmo; 
		}
	}
	public CCCEditableAmmo StandardAmmo
	{
		// Same lazy refresh for the standard ammo.
		get{ 
			//Faster and nondistructive update
			if(_StandardAmmo == null || this.StandardAmmoId != _StandardAmmo.Id)
				ReloadStandardAmmo();
			return _StandardAmmo; 
		}
	}
	public IList<CCCEditableAnchorpoint> Anchorpoints
	{
		// Always calls ReloadAnchorpoints, so each read asks the anchorpoint manager again for
		// BestId, or yields null when BestId is int.MinValue.
		get{ 
			//Destructive update
			ReloadAnchorpoints();
			return _Anchorpoints; 
		}
	}
	
	//ATTRIBUTES: Must be in every base class
	public CCCBaseComponent Base
	{
		// Replacing the base skips ChangeValue and leaves the caches as they are; the id-checking
		// getters refresh them on the next read when ids differ.
		get{ return _Base; }
		set{ _Base = value; }
	}
	
	//Get and Set values for Key-Value-Pairs
	public void SetValue(string key, string value)
	{
		// Keys are the PascalCase property names, compared case-sensitively. Each value is
		// assigned through its property, so ChangeValue runs as for a direct set, and an "Id" key
		// follows the first-assignment XId rule. An unknown key is only logged.
		if(key == "Id")
		{
			try{
				// Convert.ToInt32 gives 0 for a null string and throws FormatException for "" or
				// "12.5", which stores int.MinValue; out-of-range text such as "3000000000" throws
				// OverflowException, which is not caught here.
				Id = Convert.ToInt32(value, CultureInfo.InvariantCulture);
			}catch(FormatException){
				Id = int.MinValue;
			}
		}
		else if(key == "TextId")
		{
			try{
				TextId = Convert.ToInt32(value, CultureInfo.InvariantCulture);
			}catch(FormatException){
				TextId = int.MinValue;
			}
		}
		else if(key == "GameObjectName")
		{
			try{
				// Converting a string to a string returns it as given, including null.
				GameObjectName = Convert.ToString(value, CultureInfo.InvariantCulture);
			}catch(FormatException){
				GameObjectName = "";
			}
		}
		else if(key == "Faction")
		{
			try{
				// Enum.Parse is case-sensitive here. An unknown name, "" or null throws an
				// ArgumentException (ArgumentNullException derives from it), and the enum's zero
				// value is stored. A numeric string such as "3" is accepted even if no member has
				// that value.
				Faction = (Faction)Enum.Parse(typeof(Faction), value);
			}catch(ArgumentException eee){
				Faction = new Faction();
			}
		}
		else if(key == "Category")
		{
			try{
				Category = (ComponentCategory)Enum.Parse(typeof(ComponentCategory), value);
			}catch(ArgumentException eee){
				Category = new ComponentCategory();
			}
		}
		else if(key == "RequiredLevel")
		{
			try{
				RequiredLevel = Convert.ToInt32(value, CultureInfo.InvariantCulture);
			}catch(FormatException){
				RequiredLevel = int.MinValue;
			}
		}
		else if(key == "RepairCostIngame")
		{
			try{
				RepairCostIngame = Convert.ToInt32(value, CultureInfo.InvariantCulture);
			}catch(FormatException){
				RepairCostIngame = int.MinValue;
			}
		}
		else if(key == "RepairCostPremium")
		{
			try{
				RepairCostPremium = Convert.ToInt32(value, CultureInfo.InvariantCulture);
			}catch(FormatException){
				RepairCostPremium = int.MinValue;
			}
		}
		else if(key == "StageDef")
		{
			try{
				StageDef = Convert.ToInt32(value, CultureInfo.InvariantCulture);
			}catch(FormatException){
				StageDef = int.MinValue;
			}
		}
		else if(key == "StageOff")
		{
			try{
				StageOff = Convert.ToInt32(value, CultureInfo.InvariantCulture);
			}catch(FormatException){
				StageOff = int.MinValue;
			}
		}
		else if(key == "Hp")
		{
			try{
				// Convert.ToSingle allows thousands separators, so under the invariant culture
				// "1,5" becomes 15, not 1.5; unparseable text stores float.MinValue.
				Hp = Convert.ToSingle(value, CultureInfo.InvariantCulture);
			}catch(FormatException){
				Hp = float.MinValue;
			}
		}
		else if(key == "NextLevelDefId")
		{
			try{
				NextLevelDefId = Convert.ToInt32(value, CultureInfo.InvariantCulture);
			}catch(FormatException){
				NextLevelDefId = int.MinValue;
			}
		}
		else if(key == "NextLevelOffId")
		{
			try{
				NextLevelOffId = Convert.ToInt32(value, CultureInfo.InvariantCulture);
			}catch(FormatException){
				NextLevelOffId = int.MinValue;
			}
		}
		else if(key == "NextLevelLinearId")
		{
			try{
				NextLevelLinearId = Convert.ToInt32(value, CultureInfo.InvariantCulture);
			}catch(FormatException){
				NextLevelLinearId = int.MinValue;
			}
		}
		else if(key == "BestId")
		{
			try{
				BestId = Convert.ToInt32(value, CultureInfo.InvariantCulture);
			}catch(FormatException){
				BestId = int.MinValue;
			}
		}
		else if(key == "WeaponCategory")
		{
			try{
				WeaponCategory = (WeaponCategory)Enum.Parse(typeof(WeaponCategory), value);
			}catch(ArgumentException eee){
				WeaponCategory = new WeaponCategory();
			}
		}
		else if(key == "AmmoCategory")
		{
			try{
				AmmoCategory = (AmmoCategory)Enum.Parse(typeof(AmmoCategory), value);
			}catch(ArgumentException eee){
				AmmoCategory = new AmmoCategory();
			}
		}
		else if(key == "Reloadtime")
		{
			try{
				Reloadtime = Convert.ToSingle(value, CultureInfo.InvariantCulture);
			}catch(FormatException){
				Reloadtime = float.MinValue;
			}
		}
		else if(key == "Maxangle")
		{
			try{
				Maxangle = Convert.ToSingle(value, CultureInfo.InvariantCulture);
			}catch(FormatException){
				Maxangle = float.MinValue;
			}
		}
		else if(key == "Minangle")
		{
			try{
				Minangle = Convert.ToSingle(value, CultureInfo.InvariantCulture);
			}catch(FormatException){
				Minangle = float.MinValue;
			}
		}
		else if(key == "AngleChangeSpeed")
		{
			try{
				AngleChangeSpeed = Convert.ToSingle(value, CultureInfo.InvariantCulture);
			}catch(FormatException){
				AngleChangeSpeed = float.MinValue;
			}
		}
		else if(key == "PowerChangeSpeed")
		{
			try{
				PowerChangeSpeed = Convert.ToSingle(value, CultureInfo.InvariantCulture);
			}catch(FormatException){
				PowerChangeSpeed = float.MinValue;
			}
		}
		else if(key == "StandardAmmoId")
		{
			try{
				StandardAmmoId = Convert.ToInt32(value, CultureInfo.InvariantCulture);
			}catch(FormatException){
				StandardAmmoId = int.MinValue;
			}
		}
		else if(key == "BoostedAmmoId")
		{
			try{
				BoostedAmmoId = Convert.ToInt32(value, CultureInfo.InvariantCulture);
			}catch(FormatException){
				BoostedAmmoId = int.MinValue;
			}
		}
		else if(key == "VanityitemCategory")
		{
			try{
				VanityitemCategory = (VanityItemCategory)Enum.Parse(typeof(VanityItemCategory), value);
			}catch(ArgumentException eee){
				VanityitemCategory = new VanityItemCategory();
			}
		}
		else if(key == "Flags")
		{
			try{
				Flags = (ComponentFlags)Enum.Parse(typeof(ComponentFlags), value);
			}catch(ArgumentException eee){
				Flags = new ComponentFlags();
			}
		}
		else if(key == "CoinsPerShot")
		{
			try{
				CoinsPerShot = Convert.ToInt32(value, CultureInfo.InvariantCulture);
			}catch(FormatException){
				CoinsPerShot = int.MinValue;
			}
		}
		else
			CDralaviaDebug.LogError("Unknown Key: " + key);
	}
	
	//Get and Set values for Key-Value-Pairs
	public string GetValue(string key)
	{
		// Uses the same keys as SetValue. Ints and enums are formatted with the current culture
		// and floats with the invariant one, so float output parses back through SetValue.
		if(key == "Id")
		{
			return Id.ToString();
		}
		else if(key == "TextId")
		{
			return TextId.ToString();
		}
		else if(key == "GameObjectName")
		{
			// A null name comes back as an empty string rather than null.
			return GameObjectName == null ? "" : GameObjectName.ToString();
		}
		else if(key == "Faction")
		{
			return Faction.ToString();
		}
		else if(key == "Category")
		{
			return Category.ToString();
		}
		else if(key == "RequiredLevel")
		{
			return RequiredLevel.ToString();
		}
		else if(key == "RepairCostIngame")
		{
			return RepairCostIngame.ToString();
		}
		else if(key == "RepairCostPremium")
		{
			return RepairCostPremium.ToString();
		}
		else if(key == "StageDef")
		{
			return StageDef.ToString();
		}
		else if(key == "StageOff")
		{
			return StageOff.ToString();
		}
		else if(key == "Hp")
		{
			return Hp.ToString(CultureInfo.InvariantCulture);
		}
		else if(key == "NextLevelDefId")
		{
			return NextLevelDefId.ToString();
		}
		else if(key == "NextLevelOffId")
		{
			return NextLevelOffId.ToString();
		}
		else if(key == "NextLevelLinearId")
		{
			return NextLevelLinearId.ToString();
		}
		else if(key == "BestId")
		{
			return BestId.ToString();
		}
		else if(key == "WeaponCategory")
		{
			return WeaponCategory.ToString();
		}
		else if(key == "AmmoCategory")
		{
			return AmmoCategory.ToString();
		}
		else if(key == "Reloadtime")
		{
			return Reloadtime.ToString(CultureInfo.InvariantCulture);
		}
		else if(key == "Maxangle")
		{
			return Maxangle.ToString(CultureInfo.InvariantCulture);
		}
		else if(key == "Minangle")
		{
			return Minangle.ToString(CultureInfo.InvariantCulture);
		}
		else if(key == "AngleChangeSpeed")
		{
			return AngleChangeSpeed.ToString(CultureInfo.InvariantCulture);
		}
		else if(key == "PowerChangeSpeed")
		{
			return PowerChangeSpeed.ToString(CultureInfo.InvariantCulture);
		}
		else if(key == "StandardAmmoId")
		{
			return StandardAmmoId.ToString();
		}
		else if(key == "BoostedAmmoId")
		{
			return BoostedAmmoId.ToString();
		}
		else if(key == "VanityitemCategory")
		{
			return VanityitemCategory.ToString();
		}
		else if(key == "Flags")
		{
			return Flags.ToString();
		}
		else if(key == "CoinsPerShot")
		{
			return CoinsPerShot.ToString();
		}
		else
			CDralaviaDebug.LogError("Unknown Key: " + key);
		// Reached only after an unknown key has been logged.
		return "";
	}
	
	//Load methods for related objects
	public void ReloadNextLevelDef()
	{
		// int.MinValue clears the cache without asking the manager; any other id goes to
		// Manager.GetById, whose handling of a missing id decides whether this throws.
		if(this.NextLevelDefId != int.MinValue)
			_NextLevelDef = Manager.GetById(this.NextLevelDefId);
		else
			_NextLevelDef = null;
	}
	public void ReloadNextLevelOff()
	{
		if(this.NextLevelOffId != int.MinValue)
			_NextLevelOff = Manager.GetById(this.NextLevelOffId);
		else
			_NextLevelOff = null;
	}
	public void ReloadNextLevelLinear()
	{
		if(this.NextLevelLinearId != int.MinValue)
			_NextLevelLinear = Manager.GetById(this.NextLevelLinearId);
		else
			_NextLevelLinear = null;
	}
	public void ReloadBoostedAmmo()
	{
		// Ammo links are resolved through CCCEditableAmmo.Manager.
		if(this.BoostedAmmoId != int.MinValue)
			_BoostedAmmo = CCCEditableAmmo.Manager.GetById(this.BoostedAmmoId);
		else
			_BoostedAmmo = null;
	}
	public void ReloadStandardAmmo()
	{
		if(this.StandardAmmoId != int.MinValue)
			_StandardAmmo = CCCEditableAmmo.Manager.GetById(this.StandardAmmoId);
		else
			_StandardAmmo = null;
	}
	public void ReloadAnchorpoints()
	{
		// Anchorpoints are fetched by BestId, not Id, via GetByComponentId.
		if(this.BestId != int.MinValue)
			_Anchorpoints = CCCEditableAnchorpoint.Manager.GetByComponentId(this.BestId);
		else
			_Anchorpoints = null;
	}
	public void ReloadRelated()
	{
		// Unlike the single Reload methods, this makes no int.MinValue check: each stored id,
		// sentinel included, is passed straight to its manager, and all six caches are replaced in
		// this order.
		_NextLevelDef = Manager.GetById(this.NextLevelDefId);
		_NextLevelOff = Manager.GetById(this.NextLevelOffId);
		_NextLevelLinear = Manager.GetById(this.NextLevelLinearId);
		_BoostedAmmo = CCCEditableAmmo.Manager.GetById(this.BoostedAmmoId);
		_StandardAmmo = CCCEditableAmmo.Manager.GetById(this.StandardAmmoId);
		_Anchorpoints = CCCEditableAnchorpoint.Manager.GetByComponentId(this.BestId);
	}

	//Other overwritten methods
	public override string ToString()
	{
		// Shows only the text id, e.g. "Loka-Id: 42"; without a text id it shows "Loka-Id:
		// -2147483648".
		return "Loka-Id: " + this.TextId;
	}
	
	
	//ATTRIBUTES: Must be in every base class
	public CCCEditableComponent DeepClone()
	{
		// The constructor's fresh base is immediately replaced by a deep copy of this one. XId is
		// copied, so the clone's first Id assignment is reported as a change. The related-object
		// caches start empty and fill on first read.
		var newobject = new CCCEditableComponent();
		newobject.XId = this.XId;
		newobject.Base = this.Base.DeepClone();
		return newobject;
	}
}
