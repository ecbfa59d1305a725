/*
 * Collects gameplay and economy events as KPI objects, queues them in the in-memory database and
 * mirrors many of them to Google Analytics. Each Add method builds a specific KPI object and hands
 * it to AddGeneral. AddGeneral stamps the object with a time from CTimeManager inside a callback,
 * appends it to CCCMemoryDB.KPIObjects, sets the KPI dirty flag and refreshes the player snapshot.
 * While connected, OnUpdateManager periodically passes every queued object to Synchronize, which
 * records it by UUID in m_Synchronizing and sends an add request. A matching reply removes the
 * object from both the pending map and the database, so objects stay queued until the server
 * confirms them.
 */
using System;
using System.Collections.Generic;

public class CCCKPIManager : CDralaviaManagerBase
{
		
	/// <summary>
	/// Seconds of connected time between sync passes; static and public, so changing it affects the
	/// shared manager at once.
	/// </summary>
	public static float SyncInterval = 10f;
	
	private System.Random m_rand;
	
	/// <summary>
	/// Objects sent but not yet confirmed, keyed by UUID, so a reply carrying only the UUID can
	/// find the object to drop from the database.
	/// </summary>
	private Dictionary<int, CCCKpiObject> m_Synchronizing;
	/// <summary>
	/// Connected time accumulated since the last sync pass; it does not advance while disconnected.
	/// </summary>
	private float m_totalElapsedTime;

	/// <summary>
	/// Looked up through the master manager on every access rather than cached here.
	/// </summary>
	public static CCCKPIManager Instance
	{
        get
        {
			return CDralaviaMasterManager.Instance.Get<CCCKPIManager>();
		}
	}

	public CCCKPIManager() : base()
	{
	}

	#region Life Cycle
	
	/// <summary>
	/// The pending map is created before the reply handler is registered, so the handler never runs
	/// against a null dictionary.
	/// </summary>
	protected override void OnAddManager ()
	{
		base.OnAddManager();
		m_rand = new System.Random();
		m_Synchronizing = new Dictionary<int, CCCKpiObject>();
		
		CConnectionManager.Instance.AddPluginMessageHandler(PluginMessageHandler);

	}
	
	/// <summary>
	/// Only plugin 101 messages of type -1 are handled, and they are cast directly to the add-value
	/// reply. A reply whose UUID is not pending is ignored; otherwise the object leaves both the
	/// database and the pending map, and the dirty flag marks the database change.
	/// </summary>
	public void PluginMessageHandler(CPluginMessage msg)
	{
		if(msg.m_PluginId == 101)
		{
			if(msg.m_Type == -1)
			{
				CCCAddKpiValueReply reply = (CCCAddKpiValueReply)msg;
				
				if(m_Synchronizing.ContainsKey(reply.m_UUID) == true)
				{
					CCCKpiObject kpi = m_Synchronizing[reply.m_UUID];
					CCCMemoryDB.KPIObjects.Remove(kpi);
					CCCMemoryDB.Dirty |= DirtyFlags.KPI;
					m_Synchronizing.Remove(reply.m_UUID);
				}
			}
		}
	
	}
	
	/// <summary>
	/// Time counts only while a connection manager exists and reports connected. Once the total
	/// strictly exceeds SyncInterval it resets to 0 rather than subtracting, so the overshoot is
	/// dropped. With 0.5 s frames, the pass runs on the frame that reaches 10.5 s.
	/// </summary>
	protected override void OnUpdateManager(float aTimeElapsed)
	{
		base.OnUpdateManager(aTimeElapsed);
		
		if(CConnectionManager.Instance != null)
		{
			if(CConnectionManager.Instance.IsConnected() == true)
			{
				m_totalElapsedTime += aTimeElapsed;
			
				if(m_totalElapsedTime > SyncInterval)
				{
					m_totalElapsedTime = 0;
					
					foreach(CCCKpiObject kpiObj in CCCMemoryDB.KPIObjects)
					{
						Synchronize(kpiObj);
					}
					
				}
			}
		}
	}
	
	/// <summary>
	/// Objects whose DoSync is false are neither recorded nor sent. Sending the same UUID again
	/// replaces the pending entry, so the map holds at most one object per UUID. The message
	/// carries the object's JSON.
	/// </summary>
	public void Synchronize(CCCKpiObject obj)
	{
		if(obj.DoSync == false)
		{
			return;
		}
		CCCAddKpiValueRequest msg = new CCCAddKpiValueRequest();
		msg.m_UUID = obj.GetUUID();
		msg.m_jsonKPI = obj.GetJson();
		if(m_Synchronizing.ContainsKey(obj.GetUUID()) == true)
		{
			m_Synchronizing[obj.GetUUID()] = obj;
		}else{
			m_Synchronizing.Add(obj.GetUUID(),obj);		
		}
		
		msg.Send();
	}
	
	/// <summary>
	/// Rebuilds the KPI player snapshot and replaces CCCMemoryDB.KPIPlayer with it. tutorialStep is
	/// set only while the base tutorial is active and otherwise keeps its default. Premium coins
	/// are cast to int. The method always returns 0.
	/// </summary>
	public int UpdatePlayer(CCCBasePlayer player)
	{
		CCCKPIPlayer kpiPlayer = new CCCKPIPlayer();
		kpiPlayer.id = player.Id;
		kpiPlayer.level = player.Level;
		
		if(CCCTutorialManager.Instance != null)
		{
			if(CCCTutorialManager.Instance.IsBaseTutorialActive() == true)
			{	
				kpiPlayer.tutorialStep = CCCTutorialManager.Instance.CurrentTutorial.Idx;
			}
		}
		
		kpiPlayer.premiumCoins = (int)player.PremiumCoins;
		
		CCCMemoryDB.KPIPlayer = kpiPlayer;
		CCCMemoryDB.Dirty |= DirtyFlags.KPI;

		return 0;
	}
	#endregion
	
	#region Purchase
	/// <summary>
	/// Records a store purchase as a purchase KPI plus a "Payment" balance entry of the premium
	/// coins, then reports it to Google Analytics. The analytics revenue is parsed from the store's
	/// formatted price, not taken from _revenue.
	/// </summary>
	internal int AddPurchase(CCCBasePlayer _player, float _revenue, int _premiumCoins, string _package, string _transactionIdent, string _transactionReceipt)
	{
		// Stays empty on platforms other than Android, iPhone, WPhone and IWindow.
		string partner = string.Empty;
		
		UserDevicePlatform platform = CGameManager.GetDevicePlatform();
		
		if(platform == UserDevicePlatform.Android)
		{
			partner = "google";
		}
		else if(platform == UserDevicePlatform.IPhone)
		{
			partner = "apple";
		}
		else if(platform == UserDevicePlatform.WPhone || platform == UserDevicePlatform.IWindow)
		{
			partner = "microsoft";
		}
		
		string currencyCode = string.Empty;
		// The return value is not acted on; currencyCode keeps whatever the call leaves in it, or
		// stays empty when there is no payment manager.
		if(CPaymentManager.Instance != null && CPaymentManager.Instance.GetCurrencyCode(out currencyCode) == false)
		{
		}
		CDralaviaDebug.Log("Partner: " + partner + "; Currency:" + currencyCode);
		
		string formattedStorePrice = string.Empty;
		try
		{
			if(CPaymentManager.Instance != null)
			{
				List<CPaymentProduct> p = CPaymentManager.Instance.GetProducts();
				// The loop does not stop at a match, so if several products share the identifier
				// the last one's price wins; with no match the price stays empty.
				foreach(CPaymentProduct product in p)
				{
					if(product.Identifier == _package)
					{
						formattedStorePrice = product.FormattedPrice;
					}
				}
			}
		}
		catch(Exception _Ex)
		{
			CDralaviaDebug.LogError(_Ex);
		}
		
		string version = CCCAppInfo.BundleIdentifier + "," + CCCAppInfo.BuildNumber + "," + CCCAppInfo.Version;
		
		CCCKPIPurchase kpiParam = new CCCKPIPurchase();
		kpiParam.init(_player, CGameManager.GetClientInfo(), _revenue, _premiumCoins, _package, _transactionIdent, partner, currencyCode, _player.Country, formattedStorePrice, version, _transactionReceipt);
		
		AddGeneral(kpiParam,_player);
		
		AddUserBalance("Payment", _player, _premiumCoins, 0, null, null);
		
		double revenue = 0;
		// If parsing fails, an error KPI with the transaction id, package, coins and price text is
		// queued, and revenue stays 0 for the analytics transaction.
		try{ revenue = CUtils.DoubleFromString(formattedStorePrice); }
		catch(Exception ex){ Instance.AddError(CGameManager.Instance.LocalPlayer, CCCAppInfo.BundleIdentifier, CCCAppInfo.BuildNumber, CCCAppInfo.Version,
			"Error Code 0x500 : transaction id: "+ _transactionIdent + ", package: "+ _package +", coins: "+ _premiumCoins +", formattedStorePrice: "+ formattedStorePrice +"; " + ex.Message);}
		
			
		CGoogleAnalyticsManager.LogEvent("Payment", _package, null, _premiumCoins);
		
		CGoogleAnalyticsManager.LogTransaction(_transactionIdent, partner, (double)revenue, 0, 0, currencyCode);
		
		return 0;
	}

	#endregion

	#region Spending
	/// <summary>
	/// The analytics value is the premium amount when it is positive, else the in-game amount.
	/// CheckValues then forces both amounts to zero or negative, so a cost of 30 premium coins is
	/// logged as -30. The same "type_id" string serves as both purpose and identifier.
	/// </summary>
	internal int AddSpending(CCCBasePlayer player, GeneralobjectCategory type, int objectId, int premiumCoins, int ingameCoins)
	{
		if(premiumCoins > 0)
			CGoogleAnalyticsManager.LogEvent((type).ToString(),"Buy", objectId.ToString(), premiumCoins);
		else
			CGoogleAnalyticsManager.LogEvent((type).ToString(),"Buy", objectId.ToString(), ingameCoins);
		
		string sourceInfo = (type).ToString() + "_" + objectId.ToString();
		CheckValues(ref premiumCoins, false, ref ingameCoins, false);
		return AddUserBalance(sourceInfo, player, premiumCoins, ingameCoins, sourceInfo, null); 
	}

	#endregion

	/// <summary>
	/// Both amounts are forced to zero or negative. The identifier names the new object id and the
	/// additional identifier the old one, both prefixed with the category.
	/// </summary>
	internal int AddUpgrade(CCCBasePlayer player, GeneralobjectCategory type, int objectId, int premiumCoins, int ingameCoins, int oldObjId)
	{
		CGoogleAnalyticsManager.LogEvent((type).ToString(),"Upgrade", objectId.ToString(), ingameCoins);
	
		string sourceInfo = (type).ToString() + "_" + objectId.ToString();
		string destinationInfo = (type).ToString() + "_" + oldObjId.ToString();
		CheckValues(ref premiumCoins, false, ref ingameCoins, false);
		return AddUserBalance("Upgrade", player, premiumCoins, ingameCoins, sourceInfo, destinationInfo); 
	}
	
	internal int AddUpgradeInstant(CCCBasePlayer player, GeneralobjectCategory type, int objectId, int premiumCoins, int ingameCoins, int oldObjId)
	{
		CGoogleAnalyticsManager.LogEvent((type).ToString(),"UpgradeInstant", objectId.ToString(), premiumCoins);
		
		string sourceInfo = (type).ToString() + "_" + objectId.ToString();
		string destinationInfo = (type).ToString() + "_" + oldObjId.ToString();
		CheckValues(ref premiumCoins, false, ref ingameCoins, false);
		return AddUserBalance("UpgradeInstant", player, premiumCoins, ingameCoins, sourceInfo, destinationInfo); 
	}
	
	internal int AddUpgradeFinish(CCCBasePlayer player, GeneralobjectCategory type, int objectId, int premiumCoins, int ingameCoins, int oldObjId)
	{
		CGoogleAnalyticsManager.LogEvent((type).ToString(),"UpgradeFinish", objectId.ToString(), premiumCoins);
		
		string sourceInfo = (type).ToString() + "_" + objectId.ToString();
		string destinationInfo = (type).ToString() + "_" + oldObjId.ToString();
		CheckValues(ref premiumCoins, false, ref ingameCoins, false);
		return AddUserBalance("UpgradeFinish", player, premiumCoins, ingameCoins, sourceInfo, destinationInfo); 
	}
	
	
	/// <summary>
	/// The analytics value is the premium amount, logged under the "EnergyRefill" label.
	/// </summary>
	internal int AddAmmoRefill(CCCBasePlayer player, int premiumCoins, int ingameCoins)
	{
		CGoogleAnalyticsManager.LogEvent("Restock","EnergyRefill", null, premiumCoins);
		
		CheckValues(ref premiumCoins, false, ref ingameCoins, false);
		return AddUserBalance("AmmoRefill", player, premiumCoins, ingameCoins, null, null); 
	}
	
	internal int AddRepair(CCCBasePlayer player, GeneralobjectCategory type, int objectId, int premiumCoins, int ingameCoins)
	{
		CGoogleAnalyticsManager.LogEvent((type).ToString(),"Repair", objectId.ToString(), ingameCoins);
		
		
		CheckValues(ref premiumCoins, false, ref ingameCoins, false);
		return AddUserBalance("Repair", player, premiumCoins, ingameCoins, (type).ToString() + "_" + objectId.ToString(), null); 
	}

	#region Convert
	/// <summary>
	/// Premium coins are forced to zero or negative and in-game coins to zero or positive. For
	/// example, 10 and 500 become -10 and +500.
	/// </summary>
	internal int AddConvertRC(CCCBasePlayer player, int premiumCoins, int ingameCoins)
	{
		CGoogleAnalyticsManager.LogEvent("Restock","ConvertRC", null, premiumCoins);
		
		CheckValues(ref premiumCoins, false, ref ingameCoins, true);
		return AddUserBalance("ConvertRC", player, premiumCoins, ingameCoins, null, null); 
	}
	#endregion

	#region Sell
	/// <summary>
	/// Both amounts are forced to zero or positive, and the sold item id goes into the additional
	/// identifier.
	/// </summary>
	internal int AddSell(CCCBasePlayer player, int premiumCoins, int ingameCoins, string sellItemId)
	{
		CGoogleAnalyticsManager.LogEvent("Restock","Sell", (sellItemId).ToString(), ingameCoins);
		
		CheckValues(ref premiumCoins, true, ref ingameCoins, true);
		return AddUserBalance("Sell", player, premiumCoins, ingameCoins, null, sellItemId); 
	}
	#endregion
	
	#region Bonus
	/// <summary>
	/// The purpose string is "Bonus " followed by the achievement name, e.g. "Bonus FirstWin".
	/// </summary>
	internal int AddBonus(CCCBasePlayer player, int premiumCoins, int ingameCoins, string achievementName)
	{
		CGoogleAnalyticsManager.LogEvent("Rewards", "Achievements", achievementName, premiumCoins);
		
		CheckValues(ref premiumCoins, true, ref ingameCoins, true);
		return AddUserBalance("Bonus " + achievementName, player, premiumCoins, ingameCoins, null, null); 
	}
	
	internal int AddFightReward(CCCBasePlayer player, int premiumCoins, int ingameCoins)
	{
		CGoogleAnalyticsManager.LogEvent("Rewards", "Fight", "Won", ingameCoins);

		CheckValues(ref premiumCoins, true, ref ingameCoins, true);
		return AddUserBalance("FightReward", player, premiumCoins, ingameCoins, null, null); 
	}
	
	internal int AddFightInGameBonus(CCCBasePlayer player, int premiumCoins, int ingameCoins)
	{
		CGoogleAnalyticsManager.LogEvent("Rewards", "BonusChest", null, premiumCoins);

		CheckValues(ref premiumCoins, true, ref ingameCoins, true);
		return AddUserBalance("FightBonus", player, premiumCoins, ingameCoins, null, null); 
	}
	#endregion
	
	
	
	/// <summary>
	/// Flips a value's sign only when it contradicts the requested direction, and leaves zero
	/// untouched. With _rcPositive false, 25 becomes -25 and -25 stays; with _vcPositive true, -40
	/// becomes 40.
	/// </summary>
	private void CheckValues(ref int _rcValue, bool _rcPositive, ref int _vcValue, bool _vcPositive)
	{
		if((_rcPositive == true && _rcValue < 0) || (_rcPositive == false && _rcValue > 0))
		{
			_rcValue = _rcValue * (-1);
		}
		if((_vcPositive == true && _vcValue < 0) || (_vcPositive == false && _vcValue > 0))
		{
			_vcValue = _vcValue * (-1);
		}
	}

	
	/// <summary>
	/// Balance entries carry the signed change together with the current totals from CGameManager.
	/// The version is built as "bundle,build,version". The method always returns 0.
	/// </summary>
	internal int AddUserBalance(string purpose, CCCBasePlayer player, int premiumCoins, int ingameCoins, string balanceIdent = null, string balanceIdentAdditional = null)
	{
		string version = CCCAppInfo.BundleIdentifier + "," + CCCAppInfo.BuildNumber + "," + CCCAppInfo.Version;
		
		CCCKPIUserBalance kpiParam = new CCCKPIUserBalance();
		kpiParam.init(player, CGameManager.GetClientInfo(), purpose, premiumCoins,
			ingameCoins, balanceIdent, version, CGameManager.Instance.PremiumCoins, CGameManager.Instance.IngameCoins, balanceIdentAdditional);
		
		AddGeneral(kpiParam, player);		
		
		return 0;
	}
	
	#region signin
	/// <summary>
	/// The numeric partner code depends on the platform, with IWindow and any unlisted platform
	/// both mapping to 0. A null or empty tracker response selects the signup KPI without tracker
	/// data; otherwise the JSON response is passed along. Every sign-in also adds the play-button
	/// funnel event.
	/// </summary>
	internal int AddSignIn(CCCBasePlayer player, string jsonAdjustResponse)
	{
		int partner;
		
		if(CGameManager.GetDevicePlatform() == UserDevicePlatform.Android)
			partner = 7;
		else if(CGameManager.GetDevicePlatform() == UserDevicePlatform.IPhone)
			partner = 5;
		else if(CGameManager.GetDevicePlatform() == UserDevicePlatform.IWindow)
			partner = 0;
		else if(CGameManager.GetDevicePlatform() == UserDevicePlatform.WPhone)
			partner = 8;
		else
			partner = 0;
			
		
		CCCKpiObject kpiParam = null;
		if( jsonAdjustResponse == null || jsonAdjustResponse == string.Empty)
		{
			kpiParam = new CCCKPISignupWithoutTrackerResponse();
			((CCCKPISignupWithoutTrackerResponse)kpiParam).init(player, CGameManager.GetClientInfo(), SignupType.Client, partner);
		}
		else
		{
			kpiParam = new CCCKPISignup();
			((CCCKPISignup)kpiParam).init(player, CGameManager.GetClientInfo(), SignupType.Client, partner, jsonAdjustResponse);
		}
		

		AddGeneral(kpiParam, player);
		
		AddFunnel(player,FunnelEvent.Player_ClicksPlayButton);
		
		return 0;
	}
	
	#region Login
	internal void AddLogin (CCCBasePlayer player)
	{
		CCCKPILogin kpiParam = new CCCKPILogin();
		kpiParam.init(player, CGameManager.GetClientInfo());
		
		AddGeneral(kpiParam, player);	
	}
	#endregion Login
	#endregion signin
	
	#region Logout
	/// <summary>
	/// Synchronize is called straight away instead of waiting for the next sync pass.
	/// </summary>
	internal void AddLogout (CCCBasePlayer player)
	{
		CCCKPILogout kpiParam = new CCCKPILogout();
		kpiParam.init(player, CGameManager.GetClientInfo());
		
		AddGeneral(kpiParam, player);	
		Synchronize(kpiParam);
	}
	#endregion Logout
	
	#region SupportChangeCoins
	/// <summary>
	/// Analytics events fire only for positive amounts. The balance entry skips CheckValues, so the
	/// amounts keep whatever sign the caller passed, and a separate support KPI records the support
	/// id.
	/// </summary>
	internal void AddSupportChangeCoins (CCCBasePlayer player, int addPremiumCoins, int addIngameCoins, int supportID)
	{
		if(addPremiumCoins > 0)
			CGoogleAnalyticsManager.LogEvent("Rewards","Support", "RC", addPremiumCoins);
		
		if(addIngameCoins > 0)
			CGoogleAnalyticsManager.LogEvent("Rewards","Support", "VC", addIngameCoins);
		
		AddUserBalance("Support", player, addPremiumCoins, addIngameCoins, null, null);
		CCCKPISupportChangeCoins kpiParam = new CCCKPISupportChangeCoins();
		kpiParam.init(player, CGameManager.GetClientInfo(), addPremiumCoins, addIngameCoins, supportID);
		
		AddGeneral(kpiParam, player);	
	}
	#endregion SupportChangeCoins
	
	#region Reset
	/// <summary>
	/// Synchronize is called straight away instead of waiting for the next sync pass.
	/// </summary>
	internal void AddReset(CCCBasePlayer player)
	{
		CCCKPIReset kpiParam = new CCCKPIReset();
		kpiParam.init(player, CGameManager.GetClientInfo());
		
		AddGeneral(kpiParam, player);
		Synchronize(kpiParam);
	}
	#endregion Reset
	
	#region LevelUp
	/// <summary>
	/// Funnel events fire only when newLevel equals exactly 5 or 10, so a jump from 4 to 6 records
	/// no level-5 funnel event.
	/// </summary>
	internal void AddLevelUp (CCCBasePlayer _player, int oldLevel, int newLevel)
	{
		if(newLevel == 5)
			Instance.AddFunnel(_player, FunnelEvent.Player_ReachesLevel_5);
		
		else if(newLevel == 10)
			Instance.AddFunnel(_player, FunnelEvent.Player_ReachesLevel_10);
			
	
		CCCKPILevelUp kpiParam = new CCCKPILevelUp();
		kpiParam.init(_player, CGameManager.GetClientInfo(), oldLevel, newLevel);
		
		AddGeneral(kpiParam, _player);	
		
		CGoogleAnalyticsManager.LogEvent("Restock","LevelUp", newLevel.ToString(), 0);
	}
	#endregion
	
	#region Email/Fb/Username
	internal void AddAccountUpdate (CCCBasePlayer _player, string oldEmail, string newEmail, string oldUserName, string newUserName)
	{
		CCCKPIAccountUpdate kpiParam = new CCCKPIAccountUpdate();
		kpiParam.init(_player, CGameManager.GetClientInfo(), oldEmail, newEmail, oldUserName, newUserName);
		
		// A verify KPI is added only when the email changed to a non-empty value.
		if(newEmail != oldEmail && newEmail != string.Empty)
			AddUserVerify(_player);
		
		AddGeneral(kpiParam, _player);	
	}
	
	internal void AddUserVerify (CCCBasePlayer _player)
	{
		// This KPI uses the fixed version string below, not the app info used elsewhere.
		string version = "0.0.0.0";
		CCCKPIUserVerify kpiParam = new CCCKPIUserVerify();
		kpiParam.init(_player, CGameManager.GetClientInfo(), version);
		
		AddGeneral(kpiParam, _player);
	}
	#endregion
	
	#region Missions
	internal void AddUserInteractionQuest (CCCBasePlayer _player, string _missionName, int _missionCategoryId)
	{
		CCCKPIUserInteractionQuest kpiParam = new CCCKPIUserInteractionQuest();
		kpiParam.init(_player, CGameManager.GetClientInfo(), 2, _missionName, _missionCategoryId);
		
		AddGeneral(kpiParam, _player);
	}
	#endregion
	
	#region Buildings
	internal void AddUserInteractionBuilding (CCCBasePlayer _player, string _buildingName, int _buildingCategoryId, int _newLevel)
	{
		
		CCCKPIUserInteractionBuilding kpiParam = new CCCKPIUserInteractionBuilding();
		kpiParam.init(_player, CGameManager.GetClientInfo(), 6, _buildingName, _buildingCategoryId, _newLevel);
		
		AddGeneral(kpiParam, _player);
		
	}
	#endregion
	
	#region Items
	/// <summary>
	/// Received and consumed items differ only in the numeric code passed (19 versus 21); both use
	/// a count of 1 and an empty extra field.
	/// </summary>
	internal void AddUserInteractionItemReceived (CCCBasePlayer _player, string _itemName)
	{
		CCCKPIUserInteractionItem kpiParam = new CCCKPIUserInteractionItem();
		kpiParam.init(_player, CGameManager.GetClientInfo(),
			19, _itemName, 1, string.Empty);
		
		AddGeneral(kpiParam, _player);
	}
	
	internal void AddUserInteractionItemConsumed (CCCBasePlayer _player, string _itemName)
	{
		CCCKPIUserInteractionItem kpiParam = new CCCKPIUserInteractionItem();
		kpiParam.init(_player, CGameManager.GetClientInfo(),
			21, _itemName, 1, string.Empty);
		
		AddGeneral(kpiParam, _player);
	}
	#endregion


	#region Funnel
	/// <summary>
	/// The funnel KPI carries both the enum name and its integer value, and the same name is logged
	/// to Google Analytics.
	/// </summary>
	internal void AddFunnel (CCCBasePlayer _player, FunnelEvent _funnelEvent)
	{
		
		
		CCCKPIFunnel kpiParam = new CCCKPIFunnel();
		kpiParam.init(_player, CGameManager.GetClientInfo(),_funnelEvent.ToString(), (int)_funnelEvent);
		
		CDralaviaDebug.Log("AddFunnel: " + (_funnelEvent).ToString());
		
		CGoogleAnalyticsManager.LogEvent("Funnel", (_funnelEvent).ToString(), null, 0);
		
		AddGeneral(kpiParam, _player);
	}
	#endregion
	
	#region Achievements
	internal void AddAchievement (CCCBasePlayer _player, string _achievementName, int _achievementStage)
	{
		CCCKPIAchievement kpiParam = new CCCKPIAchievement();
		kpiParam.init(_player, CGameManager.GetClientInfo(), _achievementName, _achievementStage);
		
		AddGeneral(kpiParam, _player);	
	}
	#endregion
	
	internal void AddError (CCCBasePlayer _player, string _bundleId, string _versionCode, string _versionId, string _errorMessage)
	{
		CDralaviaDebug.Log("AddKpiError: "+_errorMessage);
		string version = _bundleId + ","+ _versionCode +"," + _versionId;
		
		CCCKPIError kpiParam = new CCCKPIError();
		kpiParam.init(_player, CGameManager.GetClientInfo(), version, _errorMessage);
		
		AddGeneral(kpiParam, _player);	
	}
	
	/// <summary>
	/// The object is added to the database only when CTimeManager invokes the callback with a time.
	/// UpdatePlayer runs immediately after requesting the time, not after the callback.
	/// </summary>
	internal void AddGeneral (CCCKpiObject _obj, CCCBasePlayer player)
	{
		
		CTimeManager.GetTime( delegate (System.DateTime _Time) {
			
			_obj.AppendTime(_Time);
			
			CCCMemoryDB.KPIObjects.Add(_obj);
			CCCMemoryDB.Dirty |= DirtyFlags.KPI;
		});
		
		UpdatePlayer(player);
	}
}
