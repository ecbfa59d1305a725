/*
 * Starts the client. Awake forces normal time scale and keeps the screen awake. When the master
 * manager singleton exists, it starts the core managers in a fixed order. It then loads block data
 * and opens the title menu whether or not that singleton exists. StartManagers reads stored
 * preferences to pick the logging mode and data source, and fills the connection manager's message
 * factory through a callback. It chooses the server from the client version before explicit
 * app-info overrides win. Outside the editor it also reloads localized text and, on capable
 * devices, swaps in a high-resolution font texture.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

[AddComponentMenu("DRALAVIACore/GameINIT")]
[ObfuscationAttribute(Exclude = true)]
public class CGameInit : MonoBehaviour
{
	/// <summary>
	/// Screen.sleepTimeout = -1 is SleepTimeout.NeverSleep, so the display stays on.
	/// </summary>
	protected virtual void Awake()
	{
		Time.timeScale = 1f;
		Screen.sleepTimeout = -1;
		if (CDralaviaMasterManager.Instance != null)
		{
			// Unity defers Destroy to the end of the current frame, so this object is still alive
			// while StartManagers below runs.
			UnityEngine.Object.Destroy(base.gameObject);
			CGuiButton.SfxPressDefault = "sfx_button_default";
			this.StartManagers();
		}
		BlockConverter.Instance.Load();
		CGameInit.PlayMovieOrShowTitle();
	}

	/// <summary>
	/// Forwards straight to StartTitleMenu.
	/// </summary>
	internal static void PlayMovieOrShowTitle()
	{
		CGameInit.StartTitleMenu();
	}

	/// <summary>
	/// Adds the old-style main menu logic and turns off scrolling and zoom. It relies on the
	/// CLogicManager and CInputManager instances that StartManagers adds.
	/// </summary>
	public static void StartTitleMenu()
	{
		CLogicManager.Instance.AddLogic<CCCMenuMainOld>();
		CInputManager.Instance.EnableScrolling = false;
		CInputManager.Instance.EnableZoom = false;
	}

	/// <summary>
	/// Order matters here. Each AddManager call registers a manager by name with the master
	/// manager, and later steps read instances created earlier, such as
	/// CConnectionManager.Instance, CCCFileManager.Instance for texts.xml, and the Facebook manager
	/// before its Init.
	/// </summary>
	protected void StartManagers()
	{
		Time.timeScale = 1f;
		Application.backgroundLoadingPriority = ThreadPriority.BelowNormal;
		CLogicShowError.FontName = "RionSans";
		// Bit flags from the EnableOutput preference, or 0 when the key is missing; the same flags
		// also feed the plugin check further down.
		int outputFlags = 0;
		if (PlayerPrefs.HasKey("EnableOutput"))
		{
			outputFlags = PlayerPrefs.GetInt("EnableOutput");
		}
		// With bit value 2 clear, the log filter silences warnings, errors and asserts; with it
		// set, a log file manager is added instead. For example, EnableOutput = 3 gives 3 & 2 = 2,
		// so the file manager is added, while a missing key gives 0, so the filter is applied.
		if ((outputFlags & 2) == 0)
		{
			CDralaviaDebug.LogFilter = new Dictionary<CDralaviaLogLevel, CDralaviaLogType>
			{
				{
					CDralaviaLogLevel.WARNING,
					CDralaviaLogType.NONE
				},
				{
					CDralaviaLogLevel.ERROR,
					CDralaviaLogType.NONE
				},
				{
					CDralaviaLogLevel.ASSERT,
					CDralaviaLogType.NONE
				}
			};
		}
		else
		{
			CDralaviaMasterManager.Instance.AddManager<CDralaviaLogFileManager>("LogFileManager");
		}
		CDralaviaMasterManager.Instance.AddManager<CHttpRequestManager>("HttpRequestManager");
		CDralaviaMasterManager.Instance.AddManager<CCCDataManager>("DataManager");
		CDralaviaDebug.Log(string.Concat(new object[]
		{
			"Version: ",
			CCCAppInfo.Version,
			"\nBuild date: ",
			CDralaviaAppInfo.BuildDate,
			"\nHudson build number: ",
			CDralaviaAppInfo.BuildNumber,
			"\nBuild machine: ",
			CDralaviaAppInfo.BuildMachineNode,
			" (",
			CDralaviaAppInfo.BuildMachineSystem,
			" ",
			CDralaviaAppInfo.BuildMachineRelease,
			" ",
			CDralaviaAppInfo.BuildMachineVersion,
			")"
		}));
		CDralaviaLocaManager.SetDefaultSystemLanguage();
		CDralaviaMasterManager.Instance.AddManager<CInputManager>("InputManager");
		// The returned manager is kept so the message factory can be registered on it below.
		CConnectionManager connectionManager = CDralaviaMasterManager.Instance.AddManager<CConnectionManager>("ConnectionManager");
		CDralaviaMasterManager.Instance.AddManager<CCCNewsManager>("NewsManager");
		// RegisterPluginMessages is handed to the factory as the callback that fills it with the
		// game's message types.
		connectionManager.RegisterFactory(new CPluginMessageFactory(new Action<CPluginMessageFactory>(this.RegisterPluginMessages)));
		CDralaviaMasterManager.Instance.AddManager<CGuiManager>("GuiManager");
		CDralaviaMasterManager.Instance.AddManager<CCCLoadingScreenManager>("LoadingScreen");
		CDralaviaMasterManager.Instance.AddManager<CLogicManager>("LogicManager");
		CDralaviaMasterManager.Instance.AddManager<CTimeManager>("TimeManager");
		CDralaviaMasterManager.Instance.AddManager<CTimerManager>("TimerManager");
		CDralaviaMasterManager.Instance.AddManager<CCCKPIManager>("KPIManager");
		// Process-wide hook for uncaught exceptions; it only logs them.
		AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CGameInit.UnhandledExceptionHandler);
		CDralaviaMasterManager.Instance.AddManager<CSceneManager>("SceneManager");
		CDralaviaMasterManager.Instance.AddManager<CAudioManager>("AudioManager");
		CCCMemoryDB.LoadSoundManagerDataFromFile();
		CDralaviaMasterManager.Instance.AddManager<CGameManager>("GameManager");
		CDralaviaMasterManager.Instance.AddManager<CCCLoginManager>("LoginManager");
		// The preference changes AlwaysUseBuiltInData only when present, and only a stored 1 gives
		// true, so 0 or 2 both give false.
		if (PlayerPrefs.HasKey("AlwaysUseBuiltInData"))
		{
			CCCFileManager.AlwaysUseBuiltInData = (1 == PlayerPrefs.GetInt("AlwaysUseBuiltInData"));
		}
		// Both static settings are in place before the file manager is added.
		CCCFileManager.XmlFiles = CCCGlobals.XmlFiles;
		CDralaviaMasterManager.Instance.AddManager<CCCFileManager>("FileManager");
		// Outside the editor, localized text is reloaded from texts.xml through the file manager
		// just added, so this must follow it.
		if (!CDralaviaAppInfo.IsInEditor())
		{
			CDralaviaLocaXmlIO locaXmlIO = (CDralaviaLocaXmlIO)CDralaviaLocaManager.GetInstance().IOManager;
			locaXmlIO.ReloadLocaData(CCCFileManager.Instance.GetXmlDocument("texts.xml"));
		}
		if (CCCAppInfo.BundleIdentifier != null)
		{
			CDralaviaDebug.Log("Bundle identifier: " + CCCAppInfo.BundleIdentifier);
		}
		bool facebookEnabled = false;
		// The client version picks the server. DEV and live builds get a fixed address and port,
		// while QA and PRE keep whatever the connection manager already holds. Every branch
		// enables Facebook once the plugin check passes.
		if (CCCAppHelper.IsEnabledPlugin(outputFlags, CCCAppHelper.PluginType.FacebookComplete))
		{
			if (CCCAppInfo.GetCurrentClientVersion() == CCCAppInfo.ClientVersion.DEV)
			{
				CConnectionManager.Instance.ServerAddress = "qa.matchserver.example";
				CConnectionManager.Instance.ServerPort = 10001;
				facebookEnabled = true;
			}
			else if (CCCAppInfo.GetCurrentClientVersion() == CCCAppInfo.ClientVersion.QA || CCCAppInfo.GetCurrentClientVersion() == CCCAppInfo.ClientVersion.PRE)
			{
				facebookEnabled = true;
			}
			else
			{
				CConnectionManager.Instance.ServerAddress = "live.matchserver.example";
				CConnectionManager.Instance.ServerPort = 10001;
				facebookEnabled = true;
			}
		}
		// Share and Facebook managers are added only when the plugin check above succeeded; the
		// Facebook manager is initialized right after it is added.
		if (facebookEnabled)
		{
			CDralaviaMasterManager.Instance.AddManager<CShareManager>("ShareManager");
		}
		if (facebookEnabled)
		{
			CDralaviaMasterManager.Instance.AddManager<CCCFacebookPrime31Manager>("FacebookManager");
			((CFacebookManager)CCCFacebookPrime31Manager.Instance).Init();
		}
		// These app-info settings run last, so they override the version-based server choice. An
		// empty name or "---" means no override, and a port of 0 or less keeps the current one.
		if (CCCAppInfo.ServerName != string.Empty && CCCAppInfo.ServerName != "---")
		{
			CConnectionManager.Instance.ServerAddress = CCCAppInfo.ServerName;
			CDralaviaDebug.LogWarning("Changing ServerAddress to: " + CCCAppInfo.ServerName);
		}
		if (CCCAppInfo.ServerPort > 0)
		{
			CConnectionManager.Instance.ServerPort = CCCAppInfo.ServerPort;
			CDralaviaDebug.LogWarning("Changing ServerPort to: " + CCCAppInfo.ServerPort);
		}
		CGoogleAnalyticsManager.LogEvent("Client", "AppStart", CCCAppInfo.BuildNumber, 0L);
		// Unity reports systemMemorySize in megabytes.
		int systemMemorySize = SystemInfo.systemMemorySize;
		CDralaviaDebug.Log("SystemMemSize: " + systemMemorySize);
		if (!CDralaviaAppInfo.IsInEditor())
		{
			// Clamping to 4096 makes the >= 4096 test below true exactly when the device supports
			// at least 4096. For example, 8192 becomes 4096 and takes the high-res path, 2048
			// takes neither branch, and 0 or less logs an error.
			int maxTextureSize = Mathf.Min(CDralaviaHelper.GetMaxSupportedTextureSize(), 4096);
			long memTotal = CDralaviaHelper.GetMemTotal();
			CDralaviaDebug.Log("MemTotal: " + memTotal);
			long memFree = CDralaviaHelper.GetMemFree();
			CDralaviaDebug.Log("MemFree: " + memFree);
			if (SystemInfo.systemMemorySize >= 800)
			{
				if (maxTextureSize >= 4096)
				{
					CDralaviaDebug.LogWarning("Changing font texture to highres texture");
					TextAsset fontAsset = CSingleton<CDralaviaFileLoader>.GetInstance().LoadFile<TextAsset>(CDralaviaFileLoader.LoadMode.LM_RESOURCES, "Resources/Font/merged.png.bytes", typeof(TextAsset));
					if (fontAsset != null)
					{
						CDralaviaDebug.LogWarning("Texture found");
						// LoadImage replaces the font material's texture contents with the decoded
						// file; GC.Collect and UnloadUnusedAssets follow so the loaded asset can
						// be released.
						byte[] bytes = fontAsset.bytes;
						((Texture2D)CCCGlobalMaterials.BlackTextMaterial.mainTexture).LoadImage(bytes);
						CDralaviaDebug.LogWarning("Change done");
						GC.Collect();
						Resources.UnloadUnusedAssets();
						CDralaviaDebug.LogWarning("Resources cleared");
					}
				}
				else if (maxTextureSize <= 0)
				{
					CDralaviaDebug.LogError("Could not get max supported texture size!");
				}
			}
		}
	}

	private static void UnhandledExceptionHandler(object sender, UnhandledExceptionEventArgs args)
	{
		// Only the message is logged; no stack trace is kept.
		Exception exception = (Exception)args.ExceptionObject;
		CDralaviaDebug.LogError("MyHandler caught : " + exception.Message);
	}

	protected void RegisterPluginMessages(CPluginMessageFactory factory)
	{
		// Types sent on their own go through Register, and coupled types go through RegisterPair
		// with the two objects in the order written.
		factory.Register(new CCCDynamicDataPluginMessage());
		factory.RegisterPair(new CCCGetFightsRequest(), new CCCGetFightsReply());
		factory.RegisterPair(new CCCAddFightRequest(), new CCCAddFightReply());
		factory.RegisterPair(new CCCLatestFortressConfigurationRequest(), new CCCLatestFortressConfiguration());
		factory.Register(new CCCAddPlayerComponentRequest());
		factory.Register(new CCCAddFortressConfigurationRequest());
		factory.Register(new CCCAddFortressConfiguration());
		factory.Register(new CCCAddPlayerComponentReply());
		factory.Register(new CCCPMMatchWeaponAngleChanged());
		factory.Register(new CCCPMMatchBuffInitRequest());
		factory.Register(new CCCPMMatchBuffInit());
		factory.Register(new CCCPMGamePingOtherRequest());
		factory.RegisterPair(new CCCSetUserInfoRequest_V2(), new CCCSetUserInfoReply_V2());
		factory.Register(new CCCPMMatchStartCountdownRequest());
		factory.Register(new CCCPMMatchLevelScenarioRequest());
		factory.Register(new CCCPMMatchFinished());
		factory.Register(new CCCPMMatchCollision());
		factory.Register(new CCCPMMatchCollisionComponent());
		factory.Register(new CCCPMMatchShotInitRequest());
		factory.Register(new CCCPMMatchLevelScenario());
		factory.Register(new CCCPMMatchCollisionEnvironment());
		factory.Register(new CCCGetBestUsersRequest());
		factory.Register(new CCCPMMatchCollisionSupportBox());
		factory.Register(new CCCPMMatchCancel());
		factory.RegisterPair(new CCCGetUserInfoRequest(), new CCCGetUserInfoReply());
		factory.Register(new CCCPMGameStartRequest());
		factory.Register(new CCCPMGamePingOther());
		factory.Register(new CCCPMMatchStart());
		factory.Register(new CCCPMGameStart());
		factory.Register(new CCCPMMatchFortressExchange());
		factory.Register(new CCCPMMatchFortressExchangeRequest());
		factory.Register(new CCCPMMatchShotInit());
		factory.Register(new CCCPMMatchStartRequest());
		factory.Register(new CCCPMMatchStartCountdown());
		factory.Register(new CCCPMMatchAmmoSpecialFunctionInit());
		factory.Register(new CCCPMMatchCollisionAmmo());
		factory.Register(new CCCPMMatchCollisionAmmoAmmo());
		factory.RegisterPair(new CCCPMSyncServerRequest_V4(), new CCCPMSyncServerReply_V4());
		factory.RegisterPair(new CCCPMSyncLocalRequest_V4(), new CCCPMSyncLocalReply_V4());
		factory.RegisterPair(new CCCPMSyncChecksumRequest_V4(), new CCCPMSyncChecksumReply_V4());
		factory.RegisterPair(new CCCPMVersionCheckRequest_V2(), new CCCPMVersionCheckReply_V2());
		factory.Register(new CCCPMMatchWindChanged());
		factory.RegisterPair(new CCCPMVersionCheckRequest(), new CCCPMVersionCheckReply());
		factory.RegisterPair(new CCCBalancingDataCheckRequest(), new CCCBalancingDataCheckReply());
		factory.RegisterPair(new CCCBalancingDataContentRequest(), new CCCBalancingDataContentReply());
		factory.RegisterPair(new CCCAddKpiValueRequest(), new CCCAddKpiValueReply());
		factory.RegisterPair(new CCCGetLeaderboardRequest(), new CCCGetLeaderboardReply());
		factory.RegisterPair(new CCCGetUserOnlineRequest(), new CCCGetUserOnlineReply());
		factory.RegisterPair(new CCCFirstLoginRequest_V2(), new CCCFirstLoginReply_V2());
		factory.RegisterPair(new CCCResetCompleteProgressRequest(), new CCCResetCompleteProgressReply());
		factory.RegisterPair(new CCCChangeLoginCredentialsReply(), new CCCChangeLoginCredentialsRequest());
		factory.RegisterPair(new CCCCheckUsernameRequest(), new CCCCheckUsernameReply());
		factory.RegisterPair(new CCCompleteAttackReport(), new CCCompleteAttackReportReply());
		factory.RegisterPair(new CCCPaymentInfoReply(), new CCCPaymentInfoRequest());
		factory.RegisterPair(new CCCPMCouponGiftReply(), new CCCPMCouponGiftRequest());
		factory.RegisterPair(new CCCPMPurchaseValidationAndroidRequest(), new CCCPMPurchaseValidationReply());
		factory.Register(new CCCPMPurchaseValidationIOSRequest());
		factory.RegisterPair(new CCCBridafenVcmBalanceRequest(), new CCCBridafenVcmBalanceReply());
		factory.RegisterPair(new CCCGetFacebookFriendsRequest(), new CCCGetFacebookFriendsReply());
		factory.RegisterPair(new CCCQueryNewsRequest(), new CCCQueryNewsReply());
	}
}
