using System;
using System.Collections.Generic;
using UnityEngine;
public class CCCMenuGameSelection : CCCLogicGuiTutorial, IPlayerFortressDataCallback
{
	private bool m_Loaded;
	private GameObject m_ObjPlayerFortress;
	private CGuiElement m_LevelFrameElement;
	private CGuiElement m_LevelPageIndex;
	private CGuiElement m_MultiplayerSection;
	private CGuiElement m_MultiplayerSearching;
	private CGuiElement m_MultiplayerPlayerInfo;
	private CGuiTextBox m_MultiplayerOpponentLevel;
	private CGuiTextBox m_MultiplayerOpponentName;
	private CGuiTextBox m_MultiplayerHonorWin;
	private CGuiTextBox m_MultiplayerHonorLose;
	private CGuiElement m_MultiplayerSyncInfo;
	private CGuiButton m_BtnAsyncRefresh;
	private CGuiImage m_ImgAsyncOppLevel;
	private CGuiButton m_BtnAsyncOppStats;
	private CGuiElement m_ElemHonor;
	private CCCLeaderboardPopup m_Popup;
	private bool m_MatchMaking;
	private bool m_ButtonsDisabled;
	private CCCBasePlayerField m_MatchAgainstField;
	private CGuiButton m_AttackButtonAsync;
	private CCCMenuGameSelection.SPageIndex[] m_PageIndices;
	private CCMonoBehaviour.CCCGuiScrollArea m_ScrollArea;
	private Vector3 m_vLastMousePos;
	private bool m_bHaslastMousePos;
	private CCMonoBehaviour.CCCGuiLevelItem m_LastLevelItem;
	private bool m_bSearch;
	private CCCLeaderboardUserData m_CurrentOpponent;
	private float m_fOpponentHonorMin;
	private float m_fOpponentHonorMax;
	private CGuiElement m_ElemFortressPosition;
	private CGuiButton[] m_CategoryButtons = new CGuiButton[4];
	private int m_LastPageIndex = int.MinValue;
	private CCCMenuGameSelection.State m_eState = CCCMenuGameSelection.State.EOL;
	private bool m_bShowSearching = true;
	private float m_fSearchTimer = 1f;
	private float m_fSearchTimerDefaultValue = 1f;
	private List<KeyValuePair<int, CCCLeaderboardUserData>> m_OpponentList = new List<KeyValuePair<int, CCCLeaderboardUserData>>();
	private List<int> m_rejectedIds = new List<int>();
	public CCCMenuGameSelection()
	{
		base.GuiScene = "Scn_GameselectionNew";
	}
	public bool ButtonsDisabled
	{
		get
		{
			return this.m_ButtonsDisabled;
		}
		set
		{
			this.m_ButtonsDisabled = value;
		}
	}
	public override void OnStart()
	{
		base.OnStart();
		CGoogleAnalyticsManager.LogScreen("Campaign");
		this.m_BtnAsyncRefresh = (base.FindElement("GuiButton_AsyncRefresh") as CGuiButton);
		this.m_BtnAsyncRefresh.Enabled = false;
		this.m_BtnAsyncOppStats = (base.FindElement("GuiButton_EnemyStatistics") as CGuiButton);
		this.m_MultiplayerSection = base.FindElement("GUIElement_MultiplayerMatchmaking");
		this.m_MultiplayerSearching = base.FindElement("GUIElement_Searching");
		this.m_MultiplayerPlayerInfo = base.FindElement("GUIElement_Playerinfo");
		this.m_MultiplayerSyncInfo = base.FindElement("GUIElement_SynchroMultiplayer");
		this.m_ElemFortressPosition = base.FindElement("GuiElement_FortressPosition");
		this.m_ElemHonor = base.FindElement("GuiElement_Honor");
		this.m_ImgAsyncOppLevel = (base.FindElement("Image_Icon_LevelStar") as CGuiImage);
		this.m_MultiplayerOpponentLevel = (base.FindElement("GuiText_OpponentLevel") as CGuiTextBox);
		this.m_MultiplayerOpponentName = (base.FindElement("GuiText_OpponentName") as CGuiTextBox);
		CGuiTextBox cGuiTextBox = base.FindElement("GUITextBox_PlayerHonor") as CGuiTextBox;
		cGuiTextBox.Text = CGameManager.Instance.LocalPlayer.Honour.ToString();
		this.m_AttackButtonAsync = (base.FindElement("GuiButton_AsyncAttack") as CGuiButton);
		CCCEnergyManager.SetEnergyPrice(this.m_AttackButtonAsync);
		this.m_MultiplayerHonorWin = (base.FindElement("GuiText_HonorWin") as CGuiTextBox);
		this.m_MultiplayerHonorLose = (base.FindElement("GuiText_HonorLoose") as CGuiTextBox);
		CGuiElement cGuiElement = base.FindElement("GuiMarkerLeft");
		CGuiElement cGuiElement2 = base.FindElement("GuiMarkerRight");
		CGuiElement cGuiElement3 = base.FindElement("GuiElement_Header");
		cGuiElement3.transform.position = Vector3.Lerp(cGuiElement.transform.position, cGuiElement2.transform.position, 0.5f);
		CGuiElement level = base.FindElement("LevelItem");
		this.m_ScrollArea = (base.FindElement("ScrollBase") as CCMonoBehaviour.CCCGuiScrollArea);
		Vector2 size = this.m_ScrollArea.Size;
		size.x *= CGuiManager.Instance.CorrectionFactor.x;
		size.y *= CGuiManager.Instance.CorrectionFactor.y;
		float num = (size.x - this.m_ScrollArea.Size.x) * 0.5f;
		this.m_ScrollArea.Size = size;
		CGuiElement cGuiElement4 = CUnityUtils.FindScript<CGuiElement>(this.m_ScrollArea.gameObject, "ScrollArea");
		cGuiElement4.Size = size;
		this.m_ScrollArea.Init();
		int num2 = CCCMenuGameSelection.CreateNewPlayerFields();
		int num3 = Mathf.CeilToInt((float)num2 / 12f);
		int num4 = this.SetupLevelMap(level);
		CCMonoBehaviour.CCCGuiLevelItem component = level.GetComponent<CCMonoBehaviour.CCCGuiLevelItem>();
		component.Init(CCCMemoryDB.PlayerFields[0], this);
		num4 += component.GetStars();
		int num5 = 108;
		CGuiTextBox cGuiTextBox2 = base.FindElement("GUITextBox_CampaignProgress") as CGuiTextBox;
		cGuiTextBox2.Text = num4.ToString() + "/" + num5;
		this.m_ScrollArea.SetSnapDimensions(new Vector2(560f, 0f));
		int num6 = -1;
		for (int i = 0; i < CCCMemoryDB.PlayerFields.Count; i++)
		{
			if (CCCMemoryDB.PlayerFields[i].Status == FieldStatus.Locked)
			{
				break;
			}
			num6++;
			if (CCCMemoryDB.PlayerFields[i].Status == FieldStatus.Available)
			{
				break;
			}
		}
		int num7 = num6 / 12;
		this.m_ScrollArea.GoToElement(num7, 0);
		if (CGameManager.Instance.Level < CCCBaseConfiguration.Instance.MinPlayerLevelMultiplayer)
		{
			CGuiElement cGuiElement5 = base.FindElement("GUIElement_ChallengePlayer");
			cGuiElement5.RenderActive = false;
			cGuiElement5.Enabled = false;
			CGuiElement cGuiElement6 = base.FindElement("GUIElement_LiveBattle");
			cGuiElement6.RenderActive = false;
			cGuiElement6.Enabled = false;
			CGuiElement cGuiElement7 = base.FindElement("GUIElement_Player_Honor_Pos");
			cGuiElement7.RenderActive = false;
			cGuiElement7.Enabled = false;
			CGuiImage cGuiImage = base.FindElement("GuiImage_Lock") as CGuiImage;
			if (cGuiImage != null)
			{
				cGuiImage.RenderActive = true;
				CGuiTextBox cGuiTextBox3 = CUnityUtils.FindScript<CGuiTextBox>(cGuiImage.gameObject, "GuiTextBox");
				cGuiTextBox3.SetTextParameters(new object[]
				{
					CCCBaseConfiguration.Instance.MinPlayerLevelMultiplayer
				});
			}
		}
		else
		{
			CGuiTextBox cGuiTextBox4 = base.FindElement("GuiText_Headline_ChallengePlayer") as CGuiTextBox;
			cGuiTextBox4.GetComponent<Renderer>().material = CCCGlobalMaterials.BlackTextMaterial;
			cGuiTextBox4 = (base.FindElement("GuiText_LiveBattle") as CGuiTextBox);
			cGuiTextBox4.GetComponent<Renderer>().material = CCCGlobalMaterials.BlackTextMaterial;
			CGuiButton cGuiButton = base.FindElement("GuiButton_MatchLive") as CGuiButton;
			if (cGuiButton != null)
			{
				CCCEnergyManager.SetEnergyPrice(cGuiButton);
			}
			else
			{
				CDralaviaDebug.LogError("live match button not found!", CDralaviaLogType.Eh);
			}
			this.EnableEnemyAttack(false);
			this.RequestOpponent();
		}
	}
	public void PlayerFortressChanged(CCCPlayerFortressData _PlayerFortressData, CCCLeaderBoardManager.EStatus _eStatus)
	{
		CDralaviaDebug.LogWarning("PlayerFortressChanged");
		this.m_BtnAsyncRefresh.Enabled = true;
		if (this.m_CurrentOpponent != null && this.m_CurrentOpponent.Id != _PlayerFortressData.UserId)
		{
			return;
		}
		CCCBaseFortressConfiguration baseFortressConfiguration = _PlayerFortressData.GetBaseFortressConfiguration();
		if (baseFortressConfiguration == null)
		{
			this.EnableEnemyAttack(false);
			return;
		}
		CCCFullComponent cCCFullComponent = CCCFortressConfigurationManager.Instance.FromBytes(baseFortressConfiguration.Components, null);
		if (cCCFullComponent != null)
		{
			if (this.m_ObjPlayerFortress != null)
			{
				UnityEngine.Object.DestroyImmediate(this.m_ObjPlayerFortress);
			}
			this.m_ObjPlayerFortress = CCCFortressManager.Instance.CreateFortress(cCCFullComponent, baseFortressConfiguration.Name, true, false, false, FortressType.EnemyPlayer);
			if (this.m_ObjPlayerFortress != null)
			{
				if (this.m_ElemFortressPosition == null)
				{
					UnityEngine.Object.DestroyImmediate(this.m_ObjPlayerFortress);
					this.EnableEnemyAttack(false);
				}
				else
				{
					this.m_ObjPlayerFortress.name = "PlayerPreview";
					this.m_ObjPlayerFortress.transform.parent = this.m_ElemFortressPosition.transform;
					this.m_ObjPlayerFortress.transform.localPosition = new Vector3(0f, 0f, -10f);
					this.m_ObjPlayerFortress.transform.localScale = new Vector3(1.92f, 1.92f, 0.1f);
					CUnityUtils.SetLayerRecursive(this.m_ObjPlayerFortress, base.GuiScreens[0].Layer);
					this.EnableEnemyAttack(true);
				}
			}
			else
			{
				this.EnableEnemyAttack(false);
			}
		}
	}
	public void EnableEnemyAttack(bool _bEnable)
	{
		if (this.m_AttackButtonAsync != null)
		{
			this.m_AttackButtonAsync.RenderActive = _bEnable;
			this.m_AttackButtonAsync.Enabled = _bEnable;
		}
		if (this.m_ElemHonor != null)
		{
			this.m_ElemHonor.Activated = _bEnable;
		}
		if (this.m_ImgAsyncOppLevel != null)
		{
			this.m_ImgAsyncOppLevel.RenderActive = _bEnable;
		}
		if (this.m_BtnAsyncOppStats != null)
		{
			this.m_BtnAsyncOppStats.Activated = _bEnable;
		}
		if (this.m_MultiplayerOpponentLevel != null)
		{
			this.m_MultiplayerOpponentLevel.RenderActive = _bEnable;
		}
		if (this.m_MultiplayerOpponentName != null)
		{
			this.m_MultiplayerOpponentName.RenderActive = _bEnable;
		}
	}
	public static int CreateNewPlayerFields()
	{
		Dictionary<int, CCCBaseField> dictionary = new Dictionary<int, CCCBaseField>();
		foreach (CCCEditableField cCCEditableField in CCCEditableField.Manager.GetAll())
		{
			dictionary.Add(cCCEditableField.Id, cCCEditableField.Base);
		}
		foreach (CCCBasePlayerField cCCBasePlayerField in CCCMemoryDB.PlayerFields)
		{
			dictionary.Remove(cCCBasePlayerField.FieldId);
		}
		foreach (KeyValuePair<int, CCCBaseField> current2 in dictionary)
		{
			CCCBasePlayerField cCCBasePlayerField2 = new CCCBasePlayerField
			{
				FieldId = current2.Key,
				Status = FieldStatus.Locked,
				FortressId = 0,
				BaseField = current2.Value,
				Stars = 0
			};
			if (current2.Key == 1)
			{
				cCCBasePlayerField2.Status = FieldStatus.Available;
			}
			if (current2.Value.StaticFortressId != int.MinValue)
			{
				cCCBasePlayerField2.FortressId = 0;
			}
			if (cCCBasePlayerField2 != null && cCCBasePlayerField2.BaseField != null && cCCBasePlayerField2.BaseField.LevelIndex > 0 && cCCBasePlayerField2.BaseField.Category != FieldCategory.Challenge)
			{
				CCCMemoryDB.PlayerFields.Add(cCCBasePlayerField2);
			}
		}
		CCCMemoryDB.Dirty |= DirtyFlags.PlayerFields;
		return CCCMemoryDB.PlayerFields.Count;
	}
	private void SetPageIndex(int _Index)
	{
		if (this.m_LastPageIndex != _Index)
		{
			for (int i = 0; i < this.m_PageIndices.Length; i++)
			{
				this.m_PageIndices[i].m_Active.RenderActive = (i == _Index);
				this.m_PageIndices[i].m_Inactive.RenderActive = (i != _Index);
			}
			this.m_LastPageIndex = _Index;
		}
	}
	private void SetupPageIndices(int _NumIndices)
	{
		CGuiElement cGuiElement = base.FindElement("GUIElement_PageIndex");
		CGuiElement cGuiElement2 = CUnityUtils.FindScript<CGuiElement>(cGuiElement.gameObject, "GUIElement_PageIndex_A");
		this.m_PageIndices = new CCCMenuGameSelection.SPageIndex[_NumIndices];
		this.m_PageIndices[0] = new CCCMenuGameSelection.SPageIndex(cGuiElement2.gameObject);
		float num = 23f;
		float x = CGuiManager.Instance.GetTranslatedPosition(new Vector3(450f, 0f, 0f)).x;
		num = 2f * x / (float)_NumIndices;
		float num2 = 0.8f * num;
		float num3 = num * 0.5f + -num * ((float)_NumIndices * 0.5f);
		for (int i = 0; i < _NumIndices; i++)
		{
			CGuiButton cGuiButton;
			if (i != 0)
			{
				GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(cGuiElement2.gameObject);
				gameObject.transform.parent = cGuiElement.gameObject.transform;
				gameObject.transform.localPosition = new Vector3(num3 + num * (float)i, 0f, 0f);
				cGuiButton = gameObject.GetComponent<CGuiButton>();
				this.m_PageIndices[i] = new CCCMenuGameSelection.SPageIndex(gameObject);
			}
			else
			{
				cGuiElement2.transform.localPosition = new Vector3(num3 + num * (float)i, 0f, 0f);
				cGuiButton = cGuiElement2.GetComponent<CGuiButton>();
			}
			cGuiButton.EventIdentifier = "PageIndex" + i;
			cGuiButton.Size = new Vector2(num2, cGuiButton.Size.y);
		}
	}
	public override void OnUpdate()
	{
		bool flag = this.m_Popup != null && this.m_Popup.IsActive();
		if (flag)
		{
			CGuiElement popupRoot = this.m_Popup.PopupRoot;
			popupRoot.ScreenUpdate();
			popupRoot.ScreenPostUpdate(null);
		}
		else
		{
			base.OnUpdate();
		}
		if (!this.m_Loaded && this.m_eState == CCCMenuGameSelection.State.Campaign)
		{
			this.m_LevelFrameElement.Enabled = true;
			this.m_Loaded = true;
		}
		if (UnityEngine.Input.GetButton("Fire1"))
		{
			Vector3 mousePosNormalized = CUnityUtils.GetMousePosNormalized();
			if (this.m_bHaslastMousePos)
			{
				Vector3 vector = this.m_vLastMousePos - mousePosNormalized;
				if ((double)vector.x > 0.05)
				{
					int selectedElementX = this.m_ScrollArea.GetSelectedElementX();
				}
				else if (vector.x < -0.05f)
				{
					int selectedElementX2 = this.m_ScrollArea.GetSelectedElementX();
				}
			}
			this.m_vLastMousePos = mousePosNormalized;
			this.m_bHaslastMousePos = true;
		}
		else
		{
			this.m_bHaslastMousePos = false;
		}
		if (this.m_Popup != null)
		{
			this.m_Popup.Update(CUtils.DeltaTime);
		}
	}
	public override void OnGuiButtonReleased(CGuiButton _Button, string _EventIdentifier)
	{
		if (_Button == this.m_CategoryButtons[1])
		{
			this.ChangeState(CCCMenuGameSelection.State.Campaign);
		}
		else if (_Button == this.m_CategoryButtons[3])
		{
			this.ChangeState(CCCMenuGameSelection.State.Multiplayer);
		}
		if (_EventIdentifier.StartsWith("PageIndex"))
		{
			string s = _EventIdentifier.Substring(9);
			int num = int.Parse(s);
			this.m_ScrollArea.GoToElement(num, 0);
		}
		else if (_EventIdentifier == "Campaign")
		{
		}
		else if (_EventIdentifier == "BtnAttack")
		{
		}
		else if (_EventIdentifier == "BtnCloseInfo")
		{
		}
		else if (_EventIdentifier == "BtnBack")
		{
			CLogicManager.Instance.RemoveLogic(this);
			CLogicManager.Instance.AddLogic<CCCMenuPlayerInfoLogic>();
			CLogicManager.Instance.AddLogic<CCCGuiEditor>();
		}
		else if (_EventIdentifier == "BtnLeaderboards")
		{
			CLogicManager.Instance.AddLogicExclusive<CCCMenuLeaderBoards>();
			this.CancelSearchingForOpponent();
		}
		else if (_EventIdentifier == "BtnNextAsyncOpponent")
		{
			if (this.m_ObjPlayerFortress != null)
			{
				UnityEngine.Object.DestroyImmediate(this.m_ObjPlayerFortress);
			}
			this.EnableEnemyAttack(false);
			this.m_BtnAsyncRefresh.Enabled = false;
			this.GetNextOpponent();
		}
		else if (_EventIdentifier == "BtnStartAsyncBattle")
		{
			if (this.m_CurrentOpponent != null)
			{
				CCCMatchmakingManager.StartAsyncMatch(this.m_CurrentOpponent.Id, this.m_CurrentOpponent.Level);
			}
		}
		else if (_EventIdentifier == "BtnStartSyncBattle")
		{
			CDralaviaMasterManager.Instance.AddManager<CCCMatchmakingManager>("MatchmakingManager");
			CGoogleAnalyticsManager.LogScreen("Duel");
		}
		else if (_EventIdentifier == "BtnOpenPopup")
		{
			if (this.m_Popup != null)
			{
				this.m_Popup.Activate(this.m_CurrentOpponent);
			}
		}
		else if (_EventIdentifier == "BtnDummy")
		{
			if (this.m_Popup != null)
			{
				this.m_Popup.SetTargetObject(null);
				this.m_Popup.Deactivate();
			}
		}
		else if (_EventIdentifier == "BtnEnemyStatistics")
		{
			this.Statistics();
		}
		else if (_EventIdentifier == "BtnInfoAsync")
		{
			CCCPopupRequesterParams cCCPopupRequesterParams = new CCCPopupRequesterParams();
			cCCPopupRequesterParams.m_Identifier = "InfoAsync";
			cCCPopupRequesterParams.m_PopupHeadline = CDralaviaLocaManager.GetInstance().Get(3210);
			cCCPopupRequesterParams.m_PopupMessage = CDralaviaLocaManager.GetInstance().Get(3211);
			cCCPopupRequesterParams.m_bShowCancel = false;
			cCCPopupRequesterParams.m_bShowOK = true;
			cCCPopupRequesterParams.m_bShowOKLeft = false;
			CLogicManager.Instance.AddLogicExclusive<CCCPopupRequester>(cCCPopupRequesterParams);
		}
		else if (_EventIdentifier == "BtnInfoSync")
		{
			CCCPopupRequesterParams cCCPopupRequesterParams2 = new CCCPopupRequesterParams();
			cCCPopupRequesterParams2.m_Identifier = "InfoSync";
			cCCPopupRequesterParams2.m_PopupHeadline = CDralaviaLocaManager.GetInstance().Get(3200);
			cCCPopupRequesterParams2.m_PopupMessage = CDralaviaLocaManager.GetInstance().Get(3201);
			cCCPopupRequesterParams2.m_bShowCancel = false;
			cCCPopupRequesterParams2.m_bShowOK = true;
			cCCPopupRequesterParams2.m_bShowOKLeft = false;
			CLogicManager.Instance.AddLogicExclusive<CCCPopupRequester>(cCCPopupRequesterParams2);
		}
	}
	private void Statistics()
	{
		CCCLeaderboardUserData cCCLeaderboardUserData = this.m_CurrentOpponent;
		if (cCCLeaderboardUserData != null && CCCLeaderBoardManager.Instance != null)
		{
			CCCPopupPlayerStatisticsParams cCCPopupPlayerStatisticsParams = new CCCPopupPlayerStatisticsParams();
			cCCPopupPlayerStatisticsParams.m_PlayerId = cCCLeaderboardUserData.Id;
			cCCPopupPlayerStatisticsParams.m_Identifier = "PopupPlayerStatistic";
			CCCPopupPlayerStatistics cCCPopupPlayerStatistics = CLogicManager.Instance.AddLogicExclusive<CCCPopupPlayerStatistics>(cCCPopupPlayerStatisticsParams);
		}
	}
	private void ChangeState(CCCMenuGameSelection.State _eState)
	{
		if (this.m_eState != _eState)
		{
			bool flag = _eState == CCCMenuGameSelection.State.Campaign;
			this.m_CategoryButtons[0].Enabled = flag;
			this.m_CategoryButtons[0].RenderActive = flag;
			this.m_CategoryButtons[1].Enabled = !flag;
			this.m_CategoryButtons[1].RenderActive = !flag;
			this.m_CategoryButtons[2].Enabled = !flag;
			this.m_CategoryButtons[2].RenderActive = !flag;
			this.m_CategoryButtons[3].Enabled = flag;
			this.m_CategoryButtons[3].RenderActive = flag;
			this.m_eState = _eState;
			this.m_LevelFrameElement.RenderActive = flag;
			this.m_LevelFrameElement.Enabled = flag;
			this.m_LevelPageIndex.RenderActive = flag;
			this.m_LevelPageIndex.Enabled = flag;
			this.m_MultiplayerSection.RenderActive = !flag;
			this.m_MultiplayerSection.Enabled = !flag;
			if (flag)
			{
				this.CancelSearchingForOpponent();
			}
			else
			{
				this.StartSearchingForOpponent();
			}
			this.m_CategoryButtons[0].ScreenUpdate();
			this.m_CategoryButtons[1].ScreenUpdate();
			this.m_CategoryButtons[2].ScreenUpdate();
			this.m_CategoryButtons[3].ScreenUpdate();
		}
	}
	private int SetupLevelMap(CGuiElement _Element)
	{
		CGuiElement cGuiElement = base.FindElement("ScrolledElements");
		CGuiElement cGuiElement2 = CUnityUtils.FindScript<CGuiElement>(cGuiElement.gameObject, "Image_Map_Campaign_A");
		int num = 0;
		for (int i = 1; i < CCCMemoryDB.PlayerFields.Count; i++)
		{
			if (i < CCCMemoryDB.PlayerFields.Count && CCCMemoryDB.PlayerFields[i].BaseField.LevelIndex > 0)
			{
				CGuiElement cGuiElement3 = CUnityUtils.FindScript<CGuiElement>(cGuiElement2.gameObject, string.Format("Element_LevelIndicator_{0:00}", i));
				GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(_Element.gameObject);
				gameObject.transform.parent = cGuiElement3.transform;
				gameObject.transform.localPosition = Vector3.zero;
				CCMonoBehaviour.CCCGuiLevelItem component = gameObject.GetComponent<CCMonoBehaviour.CCCGuiLevelItem>();
				component.Init(CCCMemoryDB.PlayerFields[i], this);
				num += component.GetStars();
			}
		}
		return num;
	}
	public override void OnChildLogicRemoved(CLogicResult _Result)
	{
		CCCMenuProfileResult cCCMenuProfileResult = _Result as CCCMenuProfileResult;
		if (cCCMenuProfileResult != null)
		{
			if (cCCMenuProfileResult.LoginSuccess)
			{
				if (this.m_MatchMaking)
				{
					CDralaviaMasterManager.Instance.AddManager<CCCMatchmakingManager>("MatchmakingManager");
					this.m_MatchMaking = false;
				}
				else
				{
					this.m_LastLevelItem.StartMatch();
				}
			}
			else
			{
				this.m_MatchMaking = false;
			}
		}
		CCCPopupRequesterResult cCCPopupRequesterResult = _Result as CCCPopupRequesterResult;
		if (cCCPopupRequesterResult != null && cCCPopupRequesterResult.m_Identifier != "InfoAsync" && cCCPopupRequesterResult.m_Identifier != "InfoSync" && cCCPopupRequesterResult.m_ePopupResult == CCCPopupRequesterResult.EResult.CANCEL)
		{
			this.m_MatchMaking = false;
			CDralaviaMasterManager.Instance.RemoveManager("MatchmakingManager");
		}
	}
	public override void OnEnd()
	{
		base.OnEnd();
		this.CancelSearchingForOpponent();
		if (CCCLeaderBoardManager.Instance.PlayerFortressCallback == this)
		{
			CCCLeaderBoardManager.Instance.PlayerFortressCallback = null;
		}
		if (this.m_ObjPlayerFortress)
		{
			this.m_ObjPlayerFortress.transform.localPosition = new Vector3(3000f, 0f, 0f);
			UnityEngine.Object.Destroy(this.m_ObjPlayerFortress);
		}
	}
	public void SetLastLevelItem(CCMonoBehaviour.CCCGuiLevelItem levelItem)
	{
		this.m_LastLevelItem = levelItem;
	}
	private void StartSearchingForOpponent()
	{
		this.ChangeMultiplayerScreen(true);
		CDralaviaDebug.Log("StartSearchingForOpponent", CDralaviaLogType.Eh);
		if (!CConnectionManager.Instance.IsConnected())
		{
			this.m_MatchMaking = true;
			CLogicManager.Instance.AddLogicExclusive<CCCMenuProfile>();
		}
		else
		{
			this.RequestOpponent();
		}
	}
	private void CancelSearchingForOpponent()
	{
		if (!this.m_bSearch)
		{
			return;
		}
		this.m_bSearch = false;
		CDralaviaDebug.Log("CancelSearchingForOpponent", CDralaviaLogType.Eh);
		CConnectionManager.Instance.RemovePluginMessageHandler(new CNetObject.PluginMessageHandler(this.PluginMessageHandler));
	}
	private CCCLeaderboardUserData GetNextOpponent()
	{
		if (this.m_OpponentList == null || this.m_OpponentList.Count <= 0)
		{
			CDralaviaDebug.LogError("Searching for opponent error", CDralaviaLogType.Eh);
			return null;
		}
		this.ChangeMultiplayerScreen(true);
		if (this.m_rejectedIds.Count >= this.m_OpponentList.Count)
		{
			this.m_rejectedIds.Clear();
		}
		int num = CGameManager.Rand.Next(this.m_OpponentList.Count);
		int num2 = this.m_OpponentList.Count;
		while (this.m_rejectedIds.Contains(this.m_OpponentList[num].Value.Id) && num2 > 0)
		{
			num2--;
			num++;
			if (num >= this.m_OpponentList.Count)
			{
				num = 0;
			}
		}
		this.m_CurrentOpponent = this.m_OpponentList[num].Value;
		this.m_rejectedIds.Add(this.m_CurrentOpponent.Id);
		this.m_MultiplayerOpponentLevel.Text = this.m_CurrentOpponent.Level.ToString();
		this.m_MultiplayerOpponentName.Text = CGameManager.ClampUsername(this.m_CurrentOpponent.Name);
		float num3 = Mathf.Round(CGameManager.GetMatchResultHonorValue((float)CGameManager.Instance.LocalPlayer.Honour, (float)this.m_CurrentOpponent.Honour, true));
		float num4 = Mathf.Round(CGameManager.GetMatchResultHonorValue((float)this.m_CurrentOpponent.Honour, (float)CGameManager.Instance.LocalPlayer.Honour, false));
		if (num3 != 0f)
		{
			this.m_MultiplayerHonorWin.Text = CDralaviaLocaManager.GetInstance().Get(42, new object[]
			{
				num3.ToString()
			});
		}
		else
		{
			this.m_MultiplayerHonorWin.Text = "0";
		}
		if (num4 != 0f)
		{
			this.m_MultiplayerHonorLose.Text = CDralaviaLocaManager.GetInstance().Get(41, new object[]
			{
				Mathf.Abs(num4).ToString()
			});
		}
		else
		{
			this.m_MultiplayerHonorLose.Text = "0";
		}
		this.ChangeMultiplayerScreen(false);
		CCCLeaderBoardManager.Instance.GetFortress(this.m_CurrentOpponent.Id, this);
		return this.m_CurrentOpponent;
	}
	private void RequestOpponent()
	{
		if (this.m_bSearch)
		{
			return;
		}
		this.m_bSearch = true;
		CConnectionManager.Instance.AddPluginMessageHandler(new CNetObject.PluginMessageHandler(this.PluginMessageHandler));
		CCCGetLeaderboardRequest cCCGetLeaderboardRequest = new CCCGetLeaderboardRequest();
		cCCGetLeaderboardRequest.m_Mode = CCCGetLeaderboardRequest.Mode.SearchOpponents;
		cCCGetLeaderboardRequest.m_UserId = CGameManager.Instance.LocalPlayer.Id;
		if (!cCCGetLeaderboardRequest.Send())
		{
			CDralaviaDebug.LogError("Could not send search request user list");
		}
	}
	private void PluginMessageHandler(CPluginMessage _Msg)
	{
		if (_Msg.m_Type != -32)
		{
			return;
		}
		this.m_OpponentList.Clear();
		this.m_rejectedIds.Clear();
		this.m_CurrentOpponent = null;
		CCCGetLeaderboardReply reply = _Msg as CCCGetLeaderboardReply;
		int honour = CGameManager.Instance.LocalPlayer.Honour;
		float levelMin;
		float levelMax;
		List<CCCLeaderboardUserData> added = new List<CCCLeaderboardUserData>();
		int step = 1;
		do
		{
			this.m_fOpponentHonorMin = Mathf.Ceil(CCCBaseConfiguration.Instance.MatchMakingHonorBelowFactor * CGameManager.Instance.LocalPlayer.Honour + CCCBaseConfiguration.Instance.MatchMakingHonorBelowAmount * step);
			this.m_fOpponentHonorMax = Mathf.Ceil(CCCBaseConfiguration.Instance.MatchMakingHonorAboveFactor * CGameManager.Instance.LocalPlayer.Honour + CCCBaseConfiguration.Instance.MatchMakingHonorAboveAmount * step);
			CDralaviaDebug.Log("HonorMin: " + this.m_fOpponentHonorMin + "; HonorMax: " + this.m_fOpponentHonorMax);
			levelMin = Mathf.Ceil(CCCBaseConfiguration.Instance.MatchMakingLevelBelowFactor * CGameManager.Instance.LocalPlayer.Level + CCCBaseConfiguration.Instance.MatchMakingLevelBelowAmount * step);
			levelMax = Mathf.Ceil(CCCBaseConfiguration.Instance.MatchMakingLevelAboveFactor * CGameManager.Instance.LocalPlayer.Level + CCCBaseConfiguration.Instance.MatchMakingLevelAboveAmount * step);
			CDralaviaDebug.Log("LevelMin: " + levelMin + "; LevelMax: " + levelMax);
			foreach (CCCLeaderboardUserData userData in reply.m_Ranking)
			{
				if (userData.Honour >= this.m_fOpponentHonorMin && userData.Honour <= this.m_fOpponentHonorMax && userData.Level >= levelMin && userData.Level <= levelMax && userData.Id != CGameManager.Instance.LocalPlayer.Id && userData.Level >= CCCBaseConfiguration.Instance.MinPlayerLevelMultiplayer && !added.Contains(userData))
				{
					added.Add(userData);
					int honorDistance = Mathf.Abs(userData.Honour - honour);
					this.m_OpponentList.Add(new KeyValuePair<int, CCCLeaderboardUserData>(honorDistance, userData));
				}
			}
			step++;
		}
		while (this.m_OpponentList.Count < CCCBaseConfiguration.Instance.MatchMakingMinNumOpponents && step <= CCCBaseConfiguration.Instance.MatchMakingMaxSearchSteps);
		if (this.m_OpponentList.Count == 0)
		{
			foreach (CCCLeaderboardUserData userData2 in reply.m_Ranking)
			{
				if (userData2.Id != CGameManager.Instance.LocalPlayer.Id && userData2.Level >= CCCBaseConfiguration.Instance.MinPlayerLevelMultiplayer)
				{
					int honorDistance2 = Mathf.Abs(userData2.Honour - honour);
					this.m_OpponentList.Add(new KeyValuePair<int, CCCLeaderboardUserData>(honorDistance2, userData2));
				}
			}
			CDralaviaDebug.LogError("searching opponents failed! all opponents are listed");
		}
		CDralaviaDebug.Log("opponents count: " + this.m_OpponentList.Count);
		this.m_OpponentList.Sort(new Comparison<KeyValuePair<int, CCCLeaderboardUserData>>(CCCMenuGameSelection.SortOpponentFunc));
		this.GetNextOpponent();
		this.ChangeMultiplayerScreen(false);
	}
	private static int SortOpponentFunc(KeyValuePair<int, CCCLeaderboardUserData> _l, KeyValuePair<int, CCCLeaderboardUserData> _r)
	{
		return _l.Key - _r.Key;
	}
	private void ChangeMultiplayerScreen(bool _bShowSearching)
	{
		if (this.m_bShowSearching != _bShowSearching)
		{
			if (_bShowSearching)
			{
				this.m_fSearchTimer = -1f;
				this.SetMultiplayerSection(_bShowSearching);
			}
			else
			{
				this.m_fSearchTimer = this.m_fSearchTimerDefaultValue;
			}
			this.m_bShowSearching = _bShowSearching;
		}
	}
	private void SetMultiplayerSection(bool _bShowSearching)
	{
	}
	private void UpdateMultiplayerSection()
	{
		if (this.m_fSearchTimer > 0f)
		{
			this.m_fSearchTimer -= CUtils.DeltaTime;
			if (this.m_fSearchTimer <= 0f)
			{
				this.SetMultiplayerSection(this.m_bShowSearching);
			}
		}
	}
	private struct SPageIndex
	{
		public CGuiImage m_Active;
		public CGuiImage m_Inactive;
		public SPageIndex(GameObject _BaseObject)
		{
			this.m_Active = CUnityUtils.FindScript<CGuiImage>(_BaseObject, "Image_PageIndicator_Active");
			this.m_Inactive = CUnityUtils.FindScript<CGuiImage>(_BaseObject, "Image_PageIndicator_Inactive");
		}
	}
	private enum State
	{
		Campaign,
		Multiplayer,
		EOL
	}
}
