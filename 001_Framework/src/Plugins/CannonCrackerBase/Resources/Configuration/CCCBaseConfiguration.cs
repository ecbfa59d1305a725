/*
 * Holds the game's settings as public fields of one shared object and converts them to and from a
 * dictionary of raw text values. Each constructor call makes the new object the one Instance
 * returns, so the last subclass built wins, and Instance is null until one exists. A subclass
 * passes raw values to FromDictionary, which fills the fields through GetInt, GetFloat or
 * GetString with a default per key. ToDictionary writes the fields back under the same keys
 * through the MakeValue overloads. Numbers are written and parsed with the invariant culture,
 * independent of the device locale.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

public abstract class CCCBaseConfiguration
{
	//Singleton
	private static CCCBaseConfiguration _instance;
	/// <summary>
	/// Returns the object built most recently, with no lazy creation: before any subclass has been
	/// constructed it returns null, and a later construction replaces the earlier one without
	/// notice.
	/// </summary>
	public static CCCBaseConfiguration Instance
	{
		get
		{
			return _instance;
		}
	}

	// @@ConfigurationBegin: Fields
	public float PriceSellFactor;
	/// <summary>
	/// The settings are public mutable fields, so any code can change a value after loading;
	/// ToDictionary writes out whatever they hold at that moment, not what was originally read.
	/// </summary>
	public float PriceSellRCElementConvertFactor;

	public int MaxPlayerLevel;

	public float HonourAverage;
	public float HonourFalloff;
	public float HonourAmountLoss;
	public float HonourMaxLoss;
	public int HonourStart;
	public int HonourMaxInBattle;
	public int HonorMinGainWhenWon;
	public float MatchMakingHonorBelowFactor;
	public float MatchMakingHonorBelowAmount;
	public float MatchMakingHonorAboveFactor;
	public float MatchMakingHonorAboveAmount;
	public float MatchMakingLevelBelowFactor;
	public float MatchMakingLevelBelowAmount;
	public float MatchMakingLevelAboveFactor;
	public float MatchMakingLevelAboveAmount;

	public int MatchMakingMinNumOpponents;
	public int MatchMakingMaxSearchSteps;

	public int StartMoneyIngame;
	public int StartMoneyPremium;
	public int StartAmmoCoins;

	public float XPGrowthLevelUp;
	public float XPSizeOfNumbers;
	public float XPGrowthXpFactor;
	public int XPBaseXpLevelUp;
	public float XPMultiplayerXpAmount;
	public float XPAmountWhenLost;

	public float VCGrowthIncome;
	public float VCSizeOfNumbers;
	public float VCBaseIncome;
	public float VCMultiplayerGoldAmount;
	public float VCGoldAmountWhenLost;
	public int VCStartGold;

	public float CastleStrengthFactor;

	public float RCSizeOfNumbers;
	public float RCGrowthValueFactor;
	public float RCBaseInitRcValue;
	public float RCBaseGoldRcRatio;

	public float EnergyMax;
	public float EnergyRCPerUnit;
	public float EnergyBattleReduction;
	public float EnergyAutoRefillTimePerUnit;
	public float EnergyLevelUpAdditional;
	public float EnergyRefillUnits;

	public int WeaponRoomExplosionDamage;
	public float WeaponRoomExplosionRange;
	public float WeaponRoomAmmoLessCostStartFactor;

	public float TreasureRoomBonusStartFactor;

	public int MinPlayerLevelMultiplayer;

	public float BuffShieldGlobalDuration;
	public float BuffDefenseMultiplicator;
	public float BuffOffenseMultiplicator;

	public float AmmoCatapultSplitDamageFactor;
	public float AmmoFireSpecialDamageFactor;

	public int EnvironmentBonusSteps;
	public float EnvironmentBonusStepExponent;
	public int EnvironmentBonusMinVC;
	public int EnvironmentBonusMaxVC;
	/// <summary>
	/// Neither RC property has storage of its own; each always returns its VC field, so the VC keys
	/// set both pairs, and neither RC name is a key in FromDictionary or ToDictionary.
	/// </summary>
	public int EnvironmentBonusMinRC { get { return EnvironmentBonusMinVC; } }
	public int EnvironmentBonusMaxRC { get { return EnvironmentBonusMaxVC; } }

	public string LinkHelp;
	public string LinkContact;
	public string LinkFanpage;
	public string LinkEula;
	public string LinkPrivacy;
	public string LinkLogoScreen;

	public float XPDisplayFactor;

	public string FBLink;
	public string FBName;
	public string FBPictureResultWon;
	public string FBPictureResultLost;
	public string FBPictureLevelUp;

	/// <summary>
	/// Kept as a plain int rather than the enum; 0 and 1 line up with ECouponSystem's DEFAULT and
	/// BRIDAFEN, and any other loaded number is kept as is without a check.
	/// </summary>
	public int CouponSystem;

	public enum ECouponSystem
	{
		DEFAULT = 0,
		BRIDAFEN = 1
	}

	public int SyncMatchMakingQueries;
	public float SyncMatchMakingFactor;
	public int SyncMatchMakingFlags;

	public int EnableOutput;

	public int AppRatingPlayerLevel;
	public int AppRatingReminderHours;
	public string LinkGooglePlay;
	public string LinkAppleStore;
	public string LinkAmazonStore;
	public string LinkRatingFeedback;

	public int NumElementsMax;
	public int NumElementsStart;
	public float NumElementsLevelFactor;

	public float UfoSpeed;
	public float UfoYRange;
	public float UfoStartRange;
	// @@ConfigurationEnd: Fields

	protected class Value
	{
		/// <summary>
		/// SValue carries the value as text in every case, and EType records which MakeValue
		/// overload produced it; the Get methods read only SValue and ignore EType, so the tag
		/// never changes what they parse.
		/// </summary>
		public string SValue;
		public ValueType EType;
	}

	/// <summary>
	/// The VALUE_ names are aliases of the T_ names with the same numbers (FLOAT 0, INT 1, STRING
	/// 2), so either spelling compares equal.
	/// </summary>
	protected enum ValueType
	{
		T_FLOAT,
		T_INT,
		T_STRING,
		VALUE_FLOAT = T_FLOAT,
		VALUE_INT = T_INT,
		VALUE_STRING = T_STRING,
}

	public CCCBaseConfiguration()
	{
		// The base constructor runs before a subclass constructor body, so Instance already points
		// at the new object while the subclass is still initialising, and its settings keep their
		// type defaults (0, 0f, null) until FromDictionary is called.
		_instance = this;
	}

	/// <summary>
	/// Reads each field from rawValues by its key, using the default written beside it as the
	/// fallback. A missing key, a value that fails to parse, or even a null dictionary produces
	/// only a logged warning and the default, so an empty dictionary still yields a complete set of
	/// settings.
	/// </summary>
	protected void FromDictionary(Dictionary<string, Value> rawValues)
	{
		//@@ConfigurationBegin: Mapping
		PriceSellFactor = GetFloat("price_sell_factor", rawValues, 0.5f);
		// Keys mix snake_case names such as price_sell_factor with names spelt like the field;
		// each must match its key in ToDictionary exactly, because the default string comparison
		// in Dictionary is case-sensitive, e.g. a stored Price_Sell_Factor would be missed and
		// this field would fall back to 0.5.
		PriceSellRCElementConvertFactor = GetFloat("PriceSellRCElementConvertFactor", rawValues, 1.5f);
		MaxPlayerLevel = GetInt("max_player_level", rawValues, 100);
		HonourAverage = GetFloat("honour_average", rawValues, 50.0f);
		HonourFalloff = GetFloat("honour_falloff", rawValues, 3.0f);
		HonourAmountLoss = GetFloat("honour_amount_loss", rawValues, 0.75f);
		HonourMaxLoss = GetFloat("honour_max_loss", rawValues, 0.05f);
		HonourStart = GetInt("HonourStart", rawValues, 10);
		HonourMaxInBattle = GetInt("HonourMaxInBattle", rawValues, 100);
		HonorMinGainWhenWon = GetInt("HonorMinGainWhenWon", rawValues, 1);
		MatchMakingHonorBelowFactor = GetFloat("MatchMakingHonorBelowFactor", rawValues, 0.5f);
		// Negative defaults pass through unchanged, and GetFloat accepts a leading minus sign, so
		// a stored "-100" reads back as -100.0f.
		MatchMakingHonorBelowAmount = GetFloat("MatchMakingHonorBelowAmount", rawValues, -100.0f);
		MatchMakingHonorAboveFactor = GetFloat("MatchMakingHonorAboveFactor", rawValues, 2.0f);
		MatchMakingHonorAboveAmount = GetFloat("MatchMakingHonorAboveAmount", rawValues, 100.0f);
		MatchMakingLevelBelowFactor = GetFloat("MatchMakingLevelBelowFactor", rawValues, 0.75f);
		MatchMakingLevelBelowAmount = GetFloat("MatchMakingLevelBelowAmount", rawValues, -3.0f);
		MatchMakingLevelAboveFactor = GetFloat("MatchMakingLevelAboveFactor", rawValues, 1.33f);
		MatchMakingLevelAboveAmount = GetFloat("MatchMakingLevelAboveAmount", rawValues, 3.0f);
		MatchMakingMinNumOpponents = GetInt("MatchMakingMinNumOpponents", rawValues, 5);
		MatchMakingMaxSearchSteps = GetInt("MatchMakingMaxSearchSteps", rawValues, 20);
		StartMoneyIngame = GetInt("start_money_ingame", rawValues, 1500);
		StartMoneyPremium = GetInt("start_money_premium", rawValues, 100);
		StartAmmoCoins = GetInt("start_ammo_coins", rawValues, 5);
		XPGrowthLevelUp = GetFloat("XPGrowthLevelUp", rawValues, 3.3f);
		XPSizeOfNumbers = GetFloat("XPSizeOfNumbers", rawValues, 1.7f);
		XPGrowthXpFactor = GetFloat("XPGrowthXpFactor", rawValues, 1.0f);
		XPBaseXpLevelUp = GetInt("XPBaseXpLevelUp", rawValues, 1);
		XPMultiplayerXpAmount = GetFloat("XPMultiplayerXpAmount", rawValues, 1.0f);
		XPAmountWhenLost = GetFloat("XPAmountWhenLost", rawValues, 0.6f);
		VCGrowthIncome = GetFloat("VCGrowthIncome", rawValues, 0.35f);
		VCSizeOfNumbers = GetFloat("VCSizeOfNumbers", rawValues, 1.0f);
		// The integer literal 2 converts implicitly to 2.0f to fit the float default parameter of
		// GetFloat.
		VCBaseIncome = GetFloat("VCBaseIncome", rawValues, 2);
		VCMultiplayerGoldAmount = GetFloat("VCMultiplayerGoldAmount", rawValues, 0.8f);
		VCGoldAmountWhenLost = GetFloat("VCGoldAmountWhenLost", rawValues, 0.6f);
		VCStartGold = GetInt("VCStartGold", rawValues, 3000);
		CastleStrengthFactor = GetFloat("CastleStrengthFactor", rawValues, 0.006f);
		RCSizeOfNumbers = GetFloat("RCSizeOfNumbers", rawValues, 1.0f);
		RCGrowthValueFactor = GetFloat("RCGrowthValueFactor", rawValues, 0.4f);
		RCBaseInitRcValue = GetFloat("RCBaseInitRcValue", rawValues, 1.0f);
		RCBaseGoldRcRatio = GetFloat("RCBaseGoldRcRatio", rawValues, 10.0f);
		EnergyMax = GetFloat("EnergyMax", rawValues, 5.0f);
		EnergyRCPerUnit = GetFloat("EnergyRCPerUnit", rawValues, 15.0f);
		EnergyBattleReduction = GetFloat("EnergyBattleReduction", rawValues, 1.0f);
		EnergyAutoRefillTimePerUnit = GetFloat("EnergyAutoRefillTimePerUnit", rawValues, 1200.0f);
		EnergyLevelUpAdditional = GetFloat("EnergyLevelUpAdditional", rawValues, 1.0f);
		EnergyRefillUnits = GetFloat("EnergyRefillUnits", rawValues, 1.0f);
		WeaponRoomExplosionDamage = GetInt("WeaponRoomExplosionDamage", rawValues, 500);
		WeaponRoomExplosionRange = GetFloat("WeaponRoomExplosionRange", rawValues, 30);
		WeaponRoomAmmoLessCostStartFactor = GetFloat("WeaponRoomAmmoLessCostStartFactor", rawValues, 0.5f);
		TreasureRoomBonusStartFactor = GetFloat("TreasureRoomBonusStartFactor", rawValues, 0.05f);
		MinPlayerLevelMultiplayer = GetInt("MinPlayerLevelMultiplayer", rawValues, 4);
		BuffShieldGlobalDuration = GetFloat("BuffShieldGlobalDuration", rawValues, 15);
		BuffDefenseMultiplicator = GetFloat("BuffDefenseMultiplicator", rawValues, 0.5f);
		BuffOffenseMultiplicator = GetFloat("BuffOffenseMultiplicator", rawValues, 2.0f);
		AmmoCatapultSplitDamageFactor = GetFloat("AmmoCatapultSplitDamageFactor", rawValues, 0.5f);
		AmmoFireSpecialDamageFactor = GetFloat("AmmoFireSpecialDamageFactor", rawValues, 0.5f);
		EnvironmentBonusSteps = GetInt("EnvironmentBonusSteps", rawValues, 10);
		EnvironmentBonusStepExponent = GetFloat("EnvironmentBonusStepExponent", rawValues, 2.0f);
		EnvironmentBonusMinVC = GetInt("EnvironmentBonusMinVC", rawValues, 1);
		EnvironmentBonusMaxVC = GetInt("EnvironmentBonusMaxVC", rawValues, 10);
		// GetString falls back only when the key is missing or its Value entry is null; a present
		// entry whose SValue is null is returned as null, not as this default.
		LinkHelp = GetString("LinkHelp", rawValues, "http://MISSING");
		LinkContact = GetString("LinkContact", rawValues, "http://MISSING");
		LinkFanpage = GetString("LinkFanpage", rawValues, "http://MISSING");
		LinkEula = GetString("LinkEula", rawValues, "http://MISSING");
		LinkPrivacy = GetString("LinkPrivacy", rawValues, "http://MISSING");
		LinkLogoScreen = GetString("LinkLogoScreen", rawValues, "http://MISSING");
		XPDisplayFactor = GetFloat("XPDisplayFactor", rawValues, 0.1f);
		FBLink = GetString("FBLink", rawValues, "https://www.facebook.com/samplegamepage");
		FBName = GetString("FBName", rawValues, "King of Castles");
		FBPictureResultWon = GetString("FBPictureResultWon", rawValues, "https://www.facebook.com/samplegamepage/photos/sample-picture");
		FBPictureResultLost = GetString("FBPictureResultLost", rawValues, "https://www.facebook.com/samplegamepage/photos/sample-picture");
		FBPictureLevelUp = GetString("FBPictureLevelUp", rawValues, "https://www.facebook.com/samplegamepage/photos/sample-picture");
		// The default 0 is ECouponSystem.DEFAULT.
		CouponSystem = GetInt("CouponSystem", rawValues, 0);
		SyncMatchMakingQueries = GetInt("SyncMatchMakingQueries", rawValues, 10);
		SyncMatchMakingFactor = GetFloat("SyncMatchMakingFactor", rawValues, 0.6f);
		SyncMatchMakingFlags = GetInt("SyncMatchMakingFlags", rawValues, 8);
		EnableOutput = GetInt("EnableOutput", rawValues, 3);
		AppRatingPlayerLevel = GetInt("AppRatingPlayerLevel", rawValues, 5);
		AppRatingReminderHours = GetInt("AppRatingReminderHours", rawValues, 24);
		LinkGooglePlay = GetString("LinkGooglePlay", rawValues, "https://play.google.com/store/apps/details?id=com.samplestudio.samplegame");
		LinkAppleStore = GetString("LinkAppleStore", rawValues, "https://itunes.apple.com/us/app/sample-game/id0000000000?l=de&ls=1&mt=8");
		LinkAmazonStore = GetString("LinkAmazonStore", rawValues, "amzn://android?p=com.otherstudio.othergame");
		LinkRatingFeedback = GetString("LinkRatingFeedback", rawValues, "http://www.samplegame.example");
		NumElementsMax = GetInt("NumElementsMax", rawValues, 60);
		NumElementsStart = GetInt("NumElementsStart", rawValues, 6);
		NumElementsLevelFactor = GetFloat("NumElementsLevelFactor", rawValues, 0.5f);
		UfoSpeed = GetFloat("UfoSpeed", rawValues, 50);
		UfoYRange = GetFloat("UfoYRange", rawValues, 100);
		UfoStartRange = GetFloat("UfoStartRange", rawValues, 10);
		//@@ConfigurationEnd: Mapping
	}

	/// <summary>
	/// Builds a new dictionary holding the mapped fields under the keys FromDictionary reads, so
	/// its result can be passed back to FromDictionary. Add throws ArgumentException on a repeated
	/// key, so each key may appear only once in this list.
	/// </summary>
	protected Dictionary<string, Value> ToDictionary()
	{
		Dictionary<string, Value> values = new Dictionary<string, Value>();
		// @@ConfigurationBegin: Unmapping
		values.Add("price_sell_factor", MakeValue(PriceSellFactor));
		values.Add("PriceSellRCElementConvertFactor", MakeValue(PriceSellRCElementConvertFactor));
		values.Add("max_player_level", MakeValue(MaxPlayerLevel));
		values.Add("honour_average", MakeValue(HonourAverage));
		values.Add("honour_falloff", MakeValue(HonourFalloff));
		values.Add("honour_amount_loss", MakeValue(HonourAmountLoss));
		values.Add("honour_max_loss", MakeValue(HonourMaxLoss));
		values.Add("HonourStart", MakeValue(HonourStart));
		values.Add("HonourMaxInBattle", MakeValue(HonourMaxInBattle));
		values.Add("HonorMinGainWhenWon", MakeValue(HonorMinGainWhenWon));
		values.Add("MatchMakingHonorBelowFactor", MakeValue(MatchMakingHonorBelowFactor));
		values.Add("MatchMakingHonorBelowAmount", MakeValue(MatchMakingHonorBelowAmount));
		values.Add("MatchMakingHonorAboveFactor", MakeValue(MatchMakingHonorAboveFactor));
		values.Add("MatchMakingHonorAboveAmount", MakeValue(MatchMakingHonorAboveAmount));
		values.Add("MatchMakingLevelBelowFactor", MakeValue(MatchMakingLevelBelowFactor));
		values.Add("MatchMakingLevelBelowAmount", MakeValue(MatchMakingLevelBelowAmount));
		values.Add("MatchMakingLevelAboveFactor", MakeValue(MatchMakingLevelAboveFactor));
		values.Add("MatchMakingLevelAboveAmount", MakeValue(MatchMakingLevelAboveAmount));
		values.Add("MatchMakingMinNumOpponents", MakeValue(MatchMakingMinNumOpponents));
		values.Add("MatchMakingMaxSearchSteps", MakeValue(MatchMakingMaxSearchSteps));
		values.Add("start_money_ingame", MakeValue(StartMoneyIngame));
		values.Add("start_money_premium", MakeValue(StartMoneyPremium));
		values.Add("start_ammo_coins", MakeValue(StartAmmoCoins));
		values.Add("XPGrowthLevelUp", MakeValue(XPGrowthLevelUp));
		values.Add("XPSizeOfNumbers", MakeValue(XPSizeOfNumbers));
		values.Add("XPGrowthXpFactor", MakeValue(XPGrowthXpFactor));
		values.Add("XPBaseXpLevelUp", MakeValue(XPBaseXpLevelUp));
		values.Add("XPMultiplayerXpAmount", MakeValue(XPMultiplayerXpAmount));
		values.Add("XPAmountWhenLost", MakeValue(XPAmountWhenLost));
		values.Add("VCGrowthIncome", MakeValue(VCGrowthIncome));
		values.Add("VCSizeOfNumbers", MakeValue(VCSizeOfNumbers));
		values.Add("VCBaseIncome", MakeValue(VCBaseIncome));
		values.Add("VCMultiplayerGoldAmount", MakeValue(VCMultiplayerGoldAmount));
		values.Add("VCGoldAmountWhenLost", MakeValue(VCGoldAmountWhenLost));
		values.Add("VCStartGold", MakeValue(VCStartGold));
		values.Add("CastleStrengthFactor", MakeValue(CastleStrengthFactor));
		values.Add("RCSizeOfNumbers", MakeValue(RCSizeOfNumbers));
		values.Add("RCGrowthValueFactor", MakeValue(RCGrowthValueFactor));
		values.Add("RCBaseInitRcValue", MakeValue(RCBaseInitRcValue));
		values.Add("RCBaseGoldRcRatio", MakeValue(RCBaseGoldRcRatio));
		values.Add("EnergyMax", MakeValue(EnergyMax));
		values.Add("EnergyRCPerUnit", MakeValue(EnergyRCPerUnit));
		values.Add("EnergyBattleReduction", MakeValue(EnergyBattleReduction));
		values.Add("EnergyAutoRefillTimePerUnit", MakeValue(EnergyAutoRefillTimePerUnit));
		values.Add("EnergyLevelUpAdditional", MakeValue(EnergyLevelUpAdditional));
		values.Add("EnergyRefillUnits", MakeValue(EnergyRefillUnits));
		values.Add("WeaponRoomExplosionDamage", MakeValue(WeaponRoomExplosionDamage));
		values.Add("WeaponRoomExplosionRange", MakeValue(WeaponRoomExplosionRange));
		values.Add("WeaponRoomAmmoLessCostStartFactor", MakeValue(WeaponRoomAmmoLessCostStartFactor));
		values.Add("TreasureRoomBonusStartFactor", MakeValue(TreasureRoomBonusStartFactor));
		values.Add("MinPlayerLevelMultiplayer", MakeValue(MinPlayerLevelMultiplayer));
		values.Add("BuffShieldGlobalDuration", MakeValue(BuffShieldGlobalDuration));
		values.Add("BuffDefenseMultiplicator", MakeValue(BuffDefenseMultiplicator));
		values.Add("BuffOffenseMultiplicator", MakeValue(BuffOffenseMultiplicator));
		values.Add("AmmoCatapultSplitDamageFactor", MakeValue(AmmoCatapultSplitDamageFactor));
		values.Add("AmmoFireSpecialDamageFactor", MakeValue(AmmoFireSpecialDamageFactor));
		values.Add("EnvironmentBonusSteps", MakeValue(EnvironmentBonusSteps));
		values.Add("EnvironmentBonusStepExponent", MakeValue(EnvironmentBonusStepExponent));
		values.Add("EnvironmentBonusMinVC", MakeValue(EnvironmentBonusMinVC));
		values.Add("EnvironmentBonusMaxVC", MakeValue(EnvironmentBonusMaxVC));
		values.Add("LinkHelp", MakeValue(LinkHelp));
		values.Add("LinkContact", MakeValue(LinkContact));
		values.Add("LinkFanpage", MakeValue(LinkFanpage));
		values.Add("LinkEula", MakeValue(LinkEula));
		values.Add("LinkPrivacy", MakeValue(LinkPrivacy));
		values.Add("LinkLogoScreen", MakeValue(LinkLogoScreen));
		values.Add("XPDisplayFactor", MakeValue(XPDisplayFactor));
		values.Add("FBLink", MakeValue(FBLink));
		values.Add("FBName", MakeValue(FBName));
		values.Add("FBPictureResultWon", MakeValue(FBPictureResultWon));
		values.Add("FBPictureResultLost", MakeValue(FBPictureResultLost));
		values.Add("FBPictureLevelUp", MakeValue(FBPictureLevelUp));
		values.Add("CouponSystem", MakeValue(CouponSystem));
		values.Add("SyncMatchMakingQueries", MakeValue(SyncMatchMakingQueries));
		values.Add("SyncMatchMakingFactor", MakeValue(SyncMatchMakingFactor));
		values.Add("SyncMatchMakingFlags", MakeValue(SyncMatchMakingFlags));
		values.Add("EnableOutput", MakeValue(EnableOutput));
		values.Add("AppRatingPlayerLevel", MakeValue(AppRatingPlayerLevel));
		values.Add("AppRatingReminderHours", MakeValue(AppRatingReminderHours));
		values.Add("LinkGooglePlay", MakeValue(LinkGooglePlay));
		values.Add("LinkAppleStore", MakeValue(LinkAppleStore));
		values.Add("LinkAmazonStore", MakeValue(LinkAmazonStore));
		values.Add("LinkRatingFeedback", MakeValue(LinkRatingFeedback));
		values.Add("NumElementsMax", MakeValue(NumElementsMax));
		values.Add("NumElementsStart", MakeValue(NumElementsStart));
		values.Add("NumElementsLevelFactor", MakeValue(NumElementsLevelFactor));
		values.Add("UfoSpeed", MakeValue(UfoSpeed));
		values.Add("UfoYRange", MakeValue(UfoYRange));
		values.Add("UfoStartRange", MakeValue(UfoStartRange));
		// @@ConfigurationEnd: Unmapping
		return values;
	}

	/// <summary>
	/// Parses SValue with Convert.ToInt32 under the invariant culture: "1500" gives 1500, while
	/// "4.5" or "abc" throws FormatException and "3000000000" throws OverflowException. These, and
	/// the KeyNotFoundException for a missing key, all land in the catch and return _Default. A
	/// null SValue is not an error here, because Convert.ToInt32 turns a null string into 0.
	/// </summary>
	int GetInt(string key, Dictionary<string, Value> dict, int _Default)
	{
		try
		{
			return Convert.ToInt32(dict[key].SValue, CultureInfo.InvariantCulture);
		}
		catch (Exception)
		{
			// Each fallback logs the key and the default used, so an absent or misspelt entry
			// shows up in the log instead of passing silently.
			CDralaviaDebug.LogWarning("CCCBaseConfiguration: Could not get value for: " + key + " using default: " + _Default);
			return _Default;
		}
	}

	/// <summary>
	/// Follows the same pattern as GetInt with Convert.ToSingle: under the invariant culture
	/// "0.006" parses to 0.006f whatever the device language, a null SValue yields 0f, and text
	/// that is not a number falls back to _Default with a warning.
	/// </summary>
	float GetFloat(string key, Dictionary<string, Value> dict, float _Default)
	{
		try
		{
			return Convert.ToSingle(dict[key].SValue, CultureInfo.InvariantCulture);
		}
		catch (Exception)
		{
			CDralaviaDebug.LogWarning("CCCBaseConfiguration: Could not get value for: " + key + " using default: " + _Default);
			return _Default;
		}
	}

	/// <summary>
	/// No conversion is done, so only a missing key, a null dictionary or a null Value entry
	/// reaches the catch; the stored text, null included, is returned exactly as held.
	/// </summary>
	string GetString(string key, Dictionary<string, Value> dict, string _Default)
	{
		try
		{
			return dict[key].SValue;
		}
		catch (Exception)
		{
			CDralaviaDebug.LogWarning("CCCBaseConfiguration: Could not get value for: " + key + " using default: " + _Default);
			return _Default;
		}
	}

	/// <summary>
	/// Tags the value T_INT and writes it with the invariant culture, e.g. 1500 becomes "1500", the
	/// form GetInt reads back.
	/// </summary>
	Value MakeValue(int value)
	{
		Value v = new Value();
		v.EType = ValueType.T_INT;
		v.SValue = value.ToString(CultureInfo.InvariantCulture);
		return v;
	}

	/// <summary>
	/// Invariant formatting always uses a dot as the decimal separator, e.g. 0.5f becomes "0.5"
	/// even on a locale that writes "0,5", which matches the invariant parsing in GetFloat.
	/// </summary>
	Value MakeValue(float value)
	{
		Value v = new Value();
		v.EType = ValueType.T_FLOAT;
		v.SValue = value.ToString(CultureInfo.InvariantCulture);
		return v;
	}

	/// <summary>
	/// String.ToString(IFormatProvider) returns the same string, so the text is stored as is;
	/// because it is called on the field itself, each string field must be non-null when
	/// ToDictionary runs, or a NullReferenceException escapes from it.
	/// </summary>
	Value MakeValue(string value)
	{
		Value v = new Value();
		v.EType = ValueType.T_STRING;
		v.SValue = value.ToString(CultureInfo.InvariantCulture);
		return v;
	}
}
