/*
 * Starts analytics and ad plugins according to the client build type, and forwards install, open
 * and purchase events to them. Callers reach the manager through Instance, which is looked up in
 * CDralaviaMasterManager. Each Track method checks the relevant manager's Instance for null and
 * skips that service when it is null. The lifecycle overrides only pass through to the base class.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using com.adjust.sdk;

public class CTrackingManager : CDralaviaManagerBase {

	public static CTrackingManager Instance{ get{ return CDralaviaMasterManager.Instance.Get<CTrackingManager>(); } }

	protected override void OnAddManager() {
		base.OnAddManager();
	}

	protected override void OnUpdateManager(float aTimeElapsed) {
		base.OnUpdateManager (aTimeElapsed);
	}

	protected override void OnApplicationFocus(bool _PauseStatus) {
		if(_PauseStatus) {
		}
	}

	protected override void OnRemoveManager() {
		base.OnRemoveManager();
	}

	public void InitPlugins() {
		// There are three cases. STEAM starts CAdjustManager and Chartboost, GOOGLE_PLAY and
		// AMAZON start nothing, and every other version starts CFlurryManager and Chartboost.
		if(CGameManager.GetCurrentClientVersion() == CGameManager.ClientVersion.STEAM) {
			string _MyAppToken = string.Empty;
			_MyAppToken = "ADJUST_APP_TOKEN";
			Util.Environment _Mode;
			// The environment comes from a case-insensitive substring test on the server name. A
			// name containing the test host selects Sandbox, and any other name selects
			// Production.
			if(CCCAppInfo.ServerName.ToLower().Contains("qa.gameserver.example"))
				_Mode = Util.Environment.Sandbox;
			else
				_Mode = Util.Environment.Production;
			CAdjustManager.Init(_MyAppToken,_Mode,Util.LogLevel.Info,false);
			
			String id = "CHARTBOOST_ANDROID_APP_ID"; //android id
			String sig = "CHARTBOOST_ANDROID_APP_SIGNATURE"; //android sig
			String id_Ios = "CHARTBOOST_IOS_APP_ID"; //ios id
			String sig_ios = "CHARTBOOST_IOS_APP_SIGNATURE"; //ios sig
			CDralaviaChartboostManager.InitChartBoost(id,sig,id_Ios,sig_ios,false);
		} else if(CGameManager.GetCurrentClientVersion() == CGameManager.ClientVersion.GOOGLE_PLAY
			|| CGameManager.GetCurrentClientVersion() == CGameManager.ClientVersion.AMAZON)
		 {
		} else {
			string _MyAppToken = string.Empty;
			_MyAppToken = "FLURRY_API_KEY";
			CFlurryManager.InitFlurry(_MyAppToken);
			
			String id = "CHARTBOOST_ANDROID_APP_ID"; //android id
			String sig = "CHARTBOOST_ANDROID_APP_SIGNATURE"; //android sig
			String id_Ios = "CHARTBOOST_IOS_APP_ID"; //ios id
			String sig_ios = "CHARTBOOST_IOS_APP_SIGNATURE"; //ios sig
			CDralaviaChartboostManager.InitChartBoost(id,sig,id_Ios,sig_ios,false);
		}
	}

	public void TrackInstall() {
		CDralaviaDebug.Log("Tracking install");
		if(CFlurryManager.Instance != null)
			CFlurryManager.Instance.LogEvent("install");
	}
	
	public void TrackOpenGeneral() {
		CDralaviaDebug.Log("TrackOpenGeneral");
		if(CAdjustManager.Instance != null) {
			CDralaviaDebug.Log("TrackOpen Adjust");
			// This open event has no currency and goes only to CAdjustManager. TrackOpen sends the
			// currency-tagged open event to CFlurryManager on its own.
			CAdjustManager.Instance.trackEvent("t0odee");
		}
	}

	public void TrackOpen(string _currencyCode) {
		if(CFlurryManager.Instance != null) {
			Dictionary<string, string> flurryParams = new Dictionary<string, string>();
			flurryParams.Add("currency_code", _currencyCode);
			CFlurryManager.Instance.LogEvent("open", flurryParams);
		}
	}

	public void TrackPurchase(float _revenue, string _productCurrency, int _premiumCoins, string _package) {
		if(CFlurryManager.Instance != null) {
			Dictionary<string, string> flurryParams = new Dictionary<string, string>();
			// float.ToString() uses the current culture, so the decimal separator in this value
			// depends on the device locale.
			flurryParams.Add("revenue", _revenue.ToString());
			flurryParams.Add("premium_coins", _premiumCoins.ToString());
			flurryParams.Add("package", _package);
			flurryParams.Add("currence_code", _productCurrency);
			CFlurryManager.Instance.LogEvent("purchase", flurryParams);
		}
		if(CAdjustManager.Instance != null) {
			CDralaviaDebug.Log("TrackRevenue Adjust");
			// Revenue is multiplied by 100 before it reaches CAdjustManager, so 2.5 is sent as
			// 250. The Flurry parameters above keep the unscaled value.
			CAdjustManager.Instance.trackRevenue(_revenue*100);
		}
	}
}
