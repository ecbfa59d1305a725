/*
 * Holds game-wide settings as static fields: feature switches for matches and the editor, sound
 * and music names, project and folder paths, camera sizes, depth positions and numeric tuning
 * values. Members marked const are compile-time constants, so code that reads them gets the value
 * built in, and changing one means rebuilding everything that uses it. The plain static fields can
 * be reassigned at runtime by any code, and every reader then sees the new value. Two dictionaries
 * start empty and are shared by all users of the class.
 */
using UnityEngine;
using System.Collections.Generic;

public class CCCGlobals
{
    public static bool bGeneralShowDebugInfos = false;
    public static bool bActivatePirates = false;

    /// <summary>
    /// Both maps start empty; reading a key that was never added with the indexer throws
    /// KeyNotFoundException.
    /// </summary>
    public static Dictionary<EAchievement, string> Achievements = new Dictionary<EAchievement, string>();
    public static Dictionary<ELeaderboard, string> Leaderboards = new Dictionary<ELeaderboard, string>();

    /// <summary>
    /// Entries are bare file names without a folder; the array order is kept as written, with
    /// global_configuration.xml first.
    /// </summary>
    public static string[] XmlFiles = { "global_configuration.xml", "ai_params_v2.xml", "ammos.xml", "anchorpoints.xml", "buffs.xml", "components.xml", "component_improvements.xml", "component_manufactures.xml", "credits.xml", "daily_login_rewards.xml", "effects.xml", "environments.xml", "fields.xml", "fight_rewards.xml", "fortress_configurations.xml", "game_rewards.xml", "payment_packages.xml", "scenes.xml", "shop_items.xml", "slotprices.xml", "static_fortress_configurations.xml", "texts.xml", "tutorials.xml", "tutorials_v2.xml", "achievements.xml", "achievements_v3.xml" };

    public static string GameName = "A Game";

    public static string[] AIFortressConfigurations = new string[] { "hexagon_01_01", "hexagon_01_02" };
    public static bool MatchAutoSwitchWeaponOnDestroy = false;

    /// <summary>
    /// Being const, any branch on this value is fixed when the code is compiled.
    /// </summary>
    public const bool bRepairDefectComponents = false;

    /// <summary>
    /// The two starting slot ids differ by 10.
    /// </summary>
    public const int FirstSlotIdMedieval = 0;
    public const int FirstSlotIdPirates = 10;

    /// <summary>
    /// Static and not readonly, so runtime code may replace this color for all readers.
    /// </summary>
    public static Color MatchAmmoTextColor = Color.red;
    public const bool bMatchNearMode = true;
    public static bool MatchSyncTestUpdateInvisibleAmmo = true;
    public static bool bMatchAimingHandleFollowMousePos = true;
    public static bool bMatchReloadTime = true;
    public const bool bMatchAimingOffsetToMagnifier = true;
    public static bool bMatchOnlyOneBullet = true;
    public static bool bMatchFollowBullet = true;
    public const bool bMatchShowWeaponSelectionObject = false;
    public static bool bMatchShowEnemyReloadObject = true;
    public static bool bMatchAddAdditionalReloadTime = true;
    public static bool bMatchAimingAutoScroll = true;
    public static bool bMatchAimingInvertLite = false;
    public static bool bMatchShowLastShotWeaponBallisticPath = true;
    public static bool bMatchLoseWithoutWeapon = true;
    public static bool bMatchShowRepeatButton = false;
    public static bool bMatchCreateUfo = false;
    public const bool bComponentAutoRepair = false;
    public const float fMatchAimingAutoScrollMinDistanceValue = 45.0f;

    /// <summary>
    /// These vectors are mutable statics; assigning a new value changes it for every reader.
    /// </summary>
    public static Vector3 editorFortressOffset = new Vector3(0f, 0f, -10f);
    public static Vector3 mouseSelectedOffset = new Vector3(0.0f, 0.0f, -15.0f);
    public static Vector3 componentAttachOffset = new Vector3(0f, 0f, 2.5f);

    public static bool bEditorActivateCategoryElements = false;

    /// <summary>
    /// Colors are RGBA in the 0–1 range; alpha 0.7 and 0.4 make these partly transparent.
    /// </summary>
    public static Color EditorColorShadowObject = new Color(0.0f, 0.0f, 0.0f, 0.7f);
    public static Color EditorColorDeaktivateCategory = new Color(0.7f, 0.7f, 0.7f, 0.4f);

    public static bool bEditorFullFunctionality = true;
    public const bool bEditorLeaveEditorSellObjs = false;
    public static bool bEditorSellVanityItem = false;
    public static bool bEditorShowSpecialRooms = true;
    public static bool bEditorFortressVanityItemAddHp = false;
    public static bool bEditorBuyObjectWithoutSnapOption = false;

    public static bool bShowAndHandleEnvironmentVanitySlots = false;
    public static bool bSellOnlySelectedObject = true;

    public const bool bMarkStandaloneChilds = true;
    public static bool bEditorUpgradeStandaloneObjects = false;   

    public const bool setSystemLanguageAtGameStart = true;
    /// <summary>
    /// Used as a default only together with the const flag above it; both are fixed at compile
    /// time.
    /// </summary>
    public const string defaultLanguageAtGameStart = "eng";

    public static string SoundGuiInfo = "sfx_gui_menu_info";
    public static string SoundGuiNoAction = "sfx_gui_noaction";
    public static string SoundGuiDelete = "sfx_gui_menu_delete";
    public static string SoundGuiReward = "sfx_gui_reward";
    public static string SoundGuiPayment = "sfx_gui_menu_payment";
    public static string SoundGuiPaymentRepair = "sfx_gui_menu_payment_repair";
    public static string SoundGuiPickItem = "sfx_gui_menu_pickitem";
    public static string SoundGuiPlaceItem = "sfx_gui_menu_placeitem";
    public static string SoundGuiWpReloaded = "sfx_wp_reloaded";

    public const string NameAssetProject = "AssetProject";
    public const string NameSourceProject = "CannonCracker";

    /// <summary>
    /// These paths are relative to the project folder and use forward slashes.
    /// </summary>
    public const string PathResourcesFolder = "Assets/Resources";
    public const string PathTexturesFolder = "Assets/Textures";
    public const string NameExportPackagesFolder = "ExportPackages";
    public const string NameImportPackagesFolder = "ImportPackages";
    public const string NameAssetExportPackage = "CCAssetExport.unitypackage";
    public const string NameAssetExportPackageMedieval = "CCAssetExportMedieval.unitypackage";
    public const string NameAssetExportPackagePirates = "CCAssetExportPirates.unitypackage";

    /// <summary>
    /// Unlike the neighbouring folder names, these end with a slash, so a file name can be appended
    /// directly.
    /// </summary>
    public const string PathSteamPunkFolder = "Faction_Steampunk/";
    public const string PathMedievalFolder = "Faction_Medieval/";
    public const string PathPiratesFolder = "Faction_Pirates/";

    public const string NamePrefabFolder = "Prefabs";
    public const string PathEffectsFolder = "Effects";
    public const string PathPaymentFolder = "Payment";
    public const string PathBuffFolder = "Buffs";

    /// <summary>
    /// Ends with a slash, so a file name from XmlFiles can be appended directly.
    /// </summary>
    public const string XmlDatabasePath = "Assets/Resources/Xml/";

    public const float GeneralOutsideXPosition = 3000f;
    public const float GeneralCreateStandaloneObjectYPosition = 100f;
    public const int GeneralMaxUpgradeLevel = 18;

    public const int GeneralMinHPValue = 30;
    public const int GeneralMinAPValue = 60;

    public const float fMatchCountdownSpeedFactor = 2.0f;

    // Max Zoom Settings
    public const bool bMatchManualMaxZoomActive = false;
    /// <summary>
    /// In Unity an orthographic size is half the visible height in world units, so 140 shows 280
    /// units top to bottom; the sizes here run 60, 100, 140 and 300.
    /// </summary>
    public const float fMatchOrthoSizeManualMax = 300.0f;
    public const float fMatchOrthoSizeMin = 100.0f;
    public const float fMatchOrthoSizeStandard = 140.0f;
    public const float OrthoCamSize = 100.0f;
    public const float fMatchOrthoSizeMinZoomIn = 60.0f;
    public const float fMatchOldFortressDistance = 260.0f;

    public const float fMatchDefectDamageFactor = 0.6f; // Defect damage factor it the damage factor for defect towers

    /// <summary>
    /// As fractions these are 5% and 10%; for example 0.05 × 200 = 10 and 0.1 × 200 = 20.
    /// </summary>
    public const float fAdditionalHpFactorCore = 0.05f;
    public const float fAdditionalHpFactorComponent = 0.1f;

    public const int CameraDefaultLayer = 0;

    public const float Countdown = 3.0f;
    public const float TargetTouchYOffset = 2.0f;
    /// <summary>
    /// Small per-step factors; 0.0001 applied 1000 times adds up to 0.1.
    /// </summary>
    public const float AngleChangeSpeedFactor = 0.0001f;
    public const float PowerChangeSpeedFactor = 0.02f;
    
    public const float MatchHandleZPos = -200.0f;
    public const float MatchCalcAmmoTrajectoryFactor = 10.0f;

    public const float TrajectoryLengthTime = 0.75f;

    /// <summary>
    /// Depth values, from nearest negative to largest: explosions −30, flight −20, destroyed and
    /// vanity objects −10, support box −5, fortress 0, meteor 5.
    /// </summary>
    public const float ZPositionDestroyedObject = -10.0f;
    public const float ZPositionFortressObject = 0.0f;
    public const float ZPositionMatchMeteor = 5f;
    public const float ZPositionMatchSupportBox = -5f;
    public const float ZPositionMatchWookaFlight = -20.0f;
    public const float ZPositionMatchVanityItems = -10.0f;
    public const float ZPositionMatchExplosions = -30.0f;

    public const bool FriendlyFire = false;

    public const float ClickWeaponMaxDistance = 40f;

    public const float AimingPositionDelayFactor_Lerp = 3.0f;
    public const float AimingPositionDelayFactor_MoveTowards = 5.0f;

    public const bool TargetElementInverted = false;
    public const bool RestrictedToScrollArea = false;

    /// <summary>
    /// Sentinel values: −1 here and in noneIDValue, −2000 for ammo ids, each chosen outside the
    /// range of valid ids or slot indices.
    /// </summary>
    public const int MatchBuffSlotIdxNone = -1;
    public const float MatchMinPowerFactor = 0.003f;

    public const float MatchTapSpecialDistance = 50f;
    public const int MatchAmmoIdNone = -2000;
    public const float MatchMaxBGScaleFactor = 1.3f;

    public const float MatchNumberYOffset = 10f;

    public const float AngleDiff = 15.0f;
    public const float MatchHitTextZPos = -100.0f;

    /// <summary>
    /// Counts of slots, used as fixed sizes rather than indices.
    /// </summary>
    public const int MaxCastleSlotNum = 4;
    public const int BuffSlotNum = 3;

    public const bool GameSelectionPointNavigation = true;

    /// <summary>
    /// Fractions of the screen size, e.g. 0.2 × 1920 = 384 pixels horizontally and 0.05 × 1080 = 54
    /// pixels at the bottom.
    /// </summary>
    public const float EditorDragBorderPixelFactorHorizontal = 0.2f;
    public const float EditorDragBorderPixelFactorTop = 0.15f;
    public const float EditorDragBorderPixelFactorBottom = 0.05f;

    public const float SnapMaxDistance = 25f;

    public const string hierarchyChildFolderObjectName = "ChildComponents";
    public const string hierarchyIgnoreShipName = "PiratesShip";
    public const string effectChildFolderObjectName = "EffectParent";

    /// <summary>
    /// Editor and menu share the same vertical fortress position of −64.
    /// </summary>
    public const float editorFortressYPos = -64f;
    public const float menuFortressYPos = -64f;
    public const float editorVanityYOffset = -18f;
    public const float editorVanityZOffset = -20f;

    public const float editorVanityEnvironmentXOffset = 21f;

    public const int noneIDValue = -1;

    public const float FortressObjectWidth = 21.0f;
    public const float FortressObjectHeigth = 21.0f;
    public const int PlayerTableSize = 20;

    public const bool SyncWithServer = true;

    public const float AchievementPopupTimer = 5.0f;

    //*************************************
    // Sound Names for Music - to PLAY
    //
    //*************************************
    public const string AUDIONAME_MUSIC_VOLCANO = "msc_volcano";
    public const string AUDIONAME_MUSIC_ICEWORLD = "msc_iceworld";
    public const string AUDIONAME_MUSIC_FOREST = "msc_forest";
    public const string AUDIONAME_MUSIC_MENU = "msc_menu";

    //*************************************
    // calc shield absorption factor
    //*************************************
    public static float ShieldAbsorption = 0.75f;

    //*************************************
    // shield category static id
    //*************************************
    public static int ShieldCategoryCannonStaticId = 276;
    public static int ShieldCategoryCatapultStaticId = 277;
    public static int ShieldCategoryDragonStaticId = 278;
    public static int ShieldCategoryMageStaticId = 279;
}
