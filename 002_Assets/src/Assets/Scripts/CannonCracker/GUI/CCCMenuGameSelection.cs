/*
 * Runs the game-selection menu: a scrolling campaign map of level items built from
 * CCCMemoryDB.PlayerFields, and, once the player reaches the multiplayer level, an opponent picker
 * for asynchronous attacks. OnStart fills in missing player fields, places one level item per
 * field and sums their stars, then starts an opponent search. A leaderboard request is sent, and
 * PluginMessageHandler filters the reply into m_OpponentList. GetNextOpponent then picks an entry
 * not yet shown and asks CCCLeaderBoardManager for its fortress, which returns through
 * PlayerFortressChanged to build a preview. OnEnd unregisters the handler, drops the fortress
 * callback and destroys the preview.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class CCCMenuGameSelection : CCCLogicGuiTutorial, IPlayerFortressDataCallback
{
	/// <summary>
	/// Set once, in the first OnUpdate that sees the Campaign state, so the level frame is enabled
	/// a single time.
	/// </summary>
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
	/// <summary>
	/// One entry per page dot, holding its active and inactive images; SetPageIndex shows exactly
	/// one active dot.
	/// </summary>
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
	/// <summary>
	/// int.MinValue matches no real page, so the first SetPageIndex call always updates every dot.
	/// </summary>
	private int m_LastPageIndex = int.MinValue;
	/// <summary>
	/// EOL is the starting value, so the first ChangeState to Campaign or Multiplayer always passes
	/// its inequality check.
	/// </summary>
	private CCCMenuGameSelection.State m_eState = CCCMenuGameSelection.State.EOL;
	/// <summary>
	/// Starts true, so the first ChangeMultiplayerScreen(true) does nothing and only a switch to
	/// false arms the timer.
	/// </summary>
	private bool m_bShowSearching = true;
	private float m_fSearchTimer = 1f;
	private float m_fSearchTimerDefaultValue = 1f;
	/// <summary>
	/// Key is the absolute honor difference to the local player; the list is sorted ascending by
	/// that key after each reply.
	/// </summary>
	private List<KeyValuePair<int, CCCLeaderboardUserData>> m_OpponentList = new List<KeyValuePair<int, CCCLeaderboardUserData>>();
	/// <summary>
	/// Ids already shown from m_OpponentList; GetNextOpponent clears it once every listed opponent
	/// has been shown, so picking starts over.
	/// </summary>
	private List<int> m_rejectedIds = new List<int>();
	public CCCMenuGameSelection()
	{
		// Names the GUI scene the base class works with for this menu.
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
		// The base start must run first, because every FindElement lookup below searches the
		// screens it sets up.
		base.OnStart();
		CGoogleAnalyticsManager.LogScreen("Campaign");
		this.m_BtnAsyncRefresh = (base.FindElement("GuiButton_AsyncRefresh") as CGuiButton);
		// Refresh stays disabled until PlayerFortressChanged reports a fortress result.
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
		CGuiTextBox playerHonorText = base.FindElement("GUITextBox_PlayerHonor") as CGuiTextBox;
		playerHonorText.Text = CGameManager.Instance.LocalPlayer.Honour.ToString();
		this.m_AttackButtonAsync = (base.FindElement("GuiButton_AsyncAttack") as CGuiButton);
		CCCEnergyManager.SetEnergyPrice(this.m_AttackButtonAsync);
		this.m_MultiplayerHonorWin = (base.FindElement("GuiText_HonorWin") as CGuiTextBox);
		this.m_MultiplayerHonorLose = (base.FindElement("GuiText_HonorLoose") as CGuiTextBox);
		CGuiElement markerLeft = base.FindElement("GuiMarkerLeft");
		CGuiElement markerRight = base.FindElement("GuiMarkerRight");
		CGuiElement header = base.FindElement("GuiElement_Header");
		// Centres the header halfway between the two marker elements, whatever the screen width.
		header.transform.position = Vector3.Lerp(markerLeft.transform.position, markerRight.transform.position, 0.5f);
		CGuiElement level = base.FindElement("LevelItem");
		this.m_ScrollArea = (base.FindElement("ScrollBase") as CCMonoBehaviour.CCCGuiScrollArea);
		// Scales the scroll area by the GUI correction factor on both axes and gives the inner
		// ScrollArea element the same size before Init.
		Vector2 size = this.m_ScrollArea.Size;
		size.x *= CGuiManager.Instance.CorrectionFactor.x;
		size.y *= CGuiManager.Instance.CorrectionFactor.y;
		float widthOffset = (size.x - this.m_ScrollArea.Size.x) * 0.5f;
		this.m_ScrollArea.Size = size;
		CGuiElement scrollAreaElement = CUnityUtils.FindScript<CGuiElement>(this.m_ScrollArea.gameObject, "ScrollArea");
		scrollAreaElement.Size = size;
		this.m_ScrollArea.Init();
		// Appends records for fields the player does not have yet, so the count and the level map
		// include every campaign field; 25 fields would give ceil(25 / 12) = 3 pages.
		int fieldCount = CCCMenuGameSelection.CreateNewPlayerFields();
		int pageCount = Mathf.CeilToInt((float)fieldCount / 12f);
		// SetupLevelMap clones the template for fields 1 and up; field 0 is shown by the template
		// item itself, initialised next, and its stars are added to the total.
		int stars = this.SetupLevelMap(level);
		CCMonoBehaviour.CCCGuiLevelItem levelItem = level.GetComponent<CCMonoBehaviour.CCCGuiLevelItem>();
		levelItem.Init(CCCMemoryDB.PlayerFields[0], this);
		stars += levelItem.GetStars();
		// Fixed denominator of the campaign progress text, shown as "stars/108".
		int maxStars = 108;
		CGuiTextBox campaignProgressText = base.FindElement("GUITextBox_CampaignProgress") as CGuiTextBox;
		campaignProgressText.Text = stars.ToString() + "/" + maxStars;
		// Each snap step is 560 units wide, one page of 12 level items.
		this.m_ScrollArea.SetSnapDimensions(new Vector2(560f, 0f));
		// Finds the field to scroll to: it stops before the first Locked field, or at the first
		// Available field. If fields 0 to 13 are neither and field 14 is Available, the index is
		// 14 and the page is 14 / 12 = 1. If field 0 is Locked, the index stays -1, and integer
		// division gives page 0.
		int lastOpenFieldIndex = -1;
		for (int i = 0; i < CCCMemoryDB.PlayerFields.Count; i++)
		{
			if (CCCMemoryDB.PlayerFields[i].Status == FieldStatus.Locked)
			{
				break;
			}
			lastOpenFieldIndex++;
			if (CCCMemoryDB.PlayerFields[i].Status == FieldStatus.Available)
			{
				break;
			}
		}
		int currentPage = lastOpenFieldIndex / 12;
		this.m_ScrollArea.GoToElement(currentPage, 0);
		// Below the configured multiplayer level, the challenge, live battle and honor elements
		// are hidden, and the lock image shows the required level as a text parameter.
		if (CGameManager.Instance.Level < CCCBaseConfiguration.Instance.MinPlayerLevelMultiplayer)
		{
			CGuiElement challengePlayerElement = base.FindElement("GUIElement_ChallengePlayer");
			challengePlayerElement.RenderActive = false;
			challengePlayerElement.Enabled = false;
			CGuiElement liveBattleElement = base.FindElement("GUIElement_LiveBattle");
			liveBattleElement.RenderActive = false;
			liveBattleElement.Enabled = false;
			CGuiElement playerHonorPosElement = base.FindElement("GUIElement_Player_Honor_Pos");
			playerHonorPosElement.RenderActive = false;
			playerHonorPosElement.Enabled = false;
			CGuiImage lockImage = base.FindElement("GuiImage_Lock") as CGuiImage;
			if (lockImage != null)
			{
				lockImage.RenderActive = true;
				CGuiTextBox lockText = CUnityUtils.FindScript<CGuiTextBox>(lockImage.gameObject, "GuiTextBox");
				lockText.SetTextParameters(new object[]
				{
					CCCBaseConfiguration.Instance.MinPlayerLevelMultiplayer
				});
			}
		}
		else
		{
			CGuiTextBox headlineText = base.FindElement("GuiText_Headline_ChallengePlayer") as CGuiTextBox;
			headlineText.GetComponent<Renderer>().material = CCCGlobalMaterials.BlackTextMaterial;
			headlineText = (base.FindElement("GuiText_LiveBattle") as CGuiTextBox);
			headlineText.GetComponent<Renderer>().material = CCCGlobalMaterials.BlackTextMaterial;
			CGuiButton matchLiveButton = base.FindElement("GuiButton_MatchLive") as CGuiButton;
			if (matchLiveButton != null)
			{
				CCCEnergyManager.SetEnergyPrice(matchLiveButton);
			}
			else
			{
				CDralaviaDebug.LogError("live match button not found!", CDralaviaLogType.Eh);
			}
			// The attack controls stay hidden until a fortress preview exists; RequestOpponent
			// sets off the chain that ends in PlayerFortressChanged.
			this.EnableEnemyAttack(false);
			this.RequestOpponent();
		}
	}
	/// <summary>
	/// Callback from CCCLeaderBoardManager.GetFortress. Refresh is enabled again before any early
	/// return, so the player can always ask for another opponent after a reply.
	/// </summary>
	public void PlayerFortressChanged(CCCPlayerFortressData _PlayerFortressData, CCCLeaderBoardManager.EStatus _eStatus)
	{
		CDralaviaDebug.LogWarning("PlayerFortressChanged");
		this.m_BtnAsyncRefresh.Enabled = true;
		// Drops replies for an opponent other than the current one, such as a late answer after
		// BtnNextAsyncOpponent. With no current opponent, the reply is still used.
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
		// If decoding the components gives null, nothing changes here, and the attack controls
		// keep whatever state they had.
		CCCFullComponent fortressComponent = CCCFortressConfigurationManager.Instance.FromBytes(baseFortressConfiguration.Components, null);
		if (fortressComponent != null)
		{
			if (this.m_ObjPlayerFortress != null)
			{
				// Only one preview exists at a time; the old one is destroyed before the new one
				// is created.
				UnityEngine.Object.DestroyImmediate(this.m_ObjPlayerFortress);
			}
			this.m_ObjPlayerFortress = CCCFortressManager.Instance.CreateFortress(fortressComponent, baseFortressConfiguration.Name, true, false, false, FortressType.EnemyPlayer);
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
					// Parented under the fortress position element, pushed 10 units forward on z
					// and scaled 1.92 in x and y, with z flattened to 0.1.
					this.m_ObjPlayerFortress.transform.parent = this.m_ElemFortressPosition.transform;
					this.m_ObjPlayerFortress.transform.localPosition = new Vector3(0f, 0f, -10f);
					this.m_ObjPlayerFortress.transform.localScale = new Vector3(1.92f, 1.92f, 0.1f);
					// Puts the whole preview hierarchy on the first GUI screen's layer, so it is
					// drawn with that screen.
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
	/// <summary>
	/// Shows or hides every opponent widget at once. Each one is null-checked, because
	/// PlayerFortressChanged and the button handler can call this for elements that might not be
	/// found.
	/// </summary>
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
	/// <summary>
	/// Static so it can run without a menu instance. It returns the total number of player fields
	/// after adding the missing ones.
	/// </summary>
	public static int CreateNewPlayerFields()
	{
		Dictionary<int, CCCBaseField> missingFields = new Dictionary<int, CCCBaseField>();
		foreach (CCCEditableField editableField in CCCEditableField.Manager.GetAll())
		{
			// Dictionary.Add throws if two editable fields share an id.
			missingFields.Add(editableField.Id, editableField.Base);
		}
		foreach (CCCBasePlayerField playerField in CCCMemoryDB.PlayerFields)
		{
			// Removes every field id the player already has, leaving only fields with no player
			// record.
			missingFields.Remove(playerField.FieldId);
		}
		foreach (KeyValuePair<int, CCCBaseField> missingField in missingFields)
		{
			CCCBasePlayerField newPlayerField = new CCCBasePlayerField
			{
				FieldId = missingField.Key,
				Status = FieldStatus.Locked,
				FortressId = 0,
				BaseField = missingField.Value,
				Stars = 0
			};
			// Field id 1 starts Available, so a new player can play at least that field; every
			// other new field starts Locked.
			if (missingField.Key == 1)
			{
				newPlayerField.Status = FieldStatus.Available;
			}
			if (missingField.Value.StaticFortressId != int.MinValue)
			{
				newPlayerField.FortressId = 0;
			}
			// Only campaign fields are stored: those with a positive LevelIndex and not in the
			// Challenge category.
			if (newPlayerField != null && newPlayerField.BaseField != null && newPlayerField.BaseField.LevelIndex > 0 && newPlayerField.BaseField.Category != FieldCategory.Challenge)
			{
				CCCMemoryDB.PlayerFields.Add(newPlayerField);
			}
		}
		// Marks player fields dirty even when nothing was added.
		CCCMemoryDB.Dirty |= DirtyFlags.PlayerFields;
		return CCCMemoryDB.PlayerFields.Count;
	}
	/// <summary>
	/// Does nothing when the page has not changed; otherwise shows the active image on the chosen
	/// dot and the inactive image on every other dot.
	/// </summary>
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
	/// <summary>
	/// Expects at least one index: slot 0 reuses the template object, and slots 1 and up are clones
	/// of it under the same root.
	/// </summary>
	private void SetupPageIndices(int _NumIndices)
	{
		CGuiElement pageIndexRoot = base.FindElement("GUIElement_PageIndex");
		CGuiElement pageIndexTemplate = CUnityUtils.FindScript<CGuiElement>(pageIndexRoot.gameObject, "GUIElement_PageIndex_A");
		this.m_PageIndices = new CCCMenuGameSelection.SPageIndex[_NumIndices];
		this.m_PageIndices[0] = new CCCMenuGameSelection.SPageIndex(pageIndexTemplate.gameObject);
		float spacing = 23f;
		float x = CGuiManager.Instance.GetTranslatedPosition(new Vector3(450f, 0f, 0f)).x;
		// Dots are spread evenly across twice the translated x of 450 and centred on 0. With a
		// translated x of 450 and 3 dots, spacing is 300, buttons are 240 wide, and the dots sit
		// at -300, 0 and 300.
		spacing = 2f * x / (float)_NumIndices;
		float buttonWidth = 0.8f * spacing;
		float startX = spacing * 0.5f + -spacing * ((float)_NumIndices * 0.5f);
		for (int i = 0; i < _NumIndices; i++)
		{
			CGuiButton pageButton;
			if (i != 0)
			{
				GameObject pageIndexObject = UnityEngine.Object.Instantiate<GameObject>(pageIndexTemplate.gameObject);
				pageIndexObject.transform.parent = pageIndexRoot.gameObject.transform;
				pageIndexObject.transform.localPosition = new Vector3(startX + spacing * (float)i, 0f, 0f);
				pageButton = pageIndexObject.GetComponent<CGuiButton>();
				this.m_PageIndices[i] = new CCCMenuGameSelection.SPageIndex(pageIndexObject);
			}
			else
			{
				pageIndexTemplate.transform.localPosition = new Vector3(startX + spacing * (float)i, 0f, 0f);
				pageButton = pageIndexTemplate.GetComponent<CGuiButton>();
			}
			// OnGuiButtonReleased parses the number after "PageIndex" to scroll to that page.
			pageButton.EventIdentifier = "PageIndex" + i;
			pageButton.Size = new Vector2(buttonWidth, pageButton.Size.y);
		}
	}
	public override void OnUpdate()
	{
		// While the leaderboard popup is active, only the popup root is updated and the base
		// update is skipped, so the screen behind gets no input.
		bool popupActive = this.m_Popup != null && this.m_Popup.IsActive();
		if (popupActive)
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
		// Keeps the previous normalized mouse position while Fire1 is held, and forgets it on
		// release, so the first frame of a new press has no delta.
		if (UnityEngine.Input.GetButton("Fire1"))
		{
			Vector3 mousePosNormalized = CUnityUtils.GetMousePosNormalized();
			if (this.m_bHaslastMousePos)
			{
				Vector3 mouseDelta = this.m_vLastMousePos - mousePosNormalized;
				if ((double)mouseDelta.x > 0.05)
				{
					int selectedElementX = this.m_ScrollArea.GetSelectedElementX();
				}
				else if (mouseDelta.x < -0.05f)
				{
					int selectedElementX = this.m_ScrollArea.GetSelectedElementX();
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
			// The popup is updated every frame, active or not.
			this.m_Popup.Update(CUtils.DeltaTime);
		}
	}
	public override void OnGuiButtonReleased(CGuiButton _Button, string _EventIdentifier)
	{
		// Category buttons 1 and 3 switch between the two sections; the event identifier below is
		// still checked for the same press.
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
			// Skips the 9 characters of "PageIndex": "PageIndex2" gives "2", and the scroll area
			// goes to page 2.
			string pageText = _EventIdentifier.Substring(9);
			int pageIndex = int.Parse(pageText);
			this.m_ScrollArea.GoToElement(pageIndex, 0);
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
			// Leaves this menu by removing this logic and adding the player info logic and the
			// editor.
			CLogicManager.Instance.RemoveLogic(this);
			CLogicManager.Instance.AddLogic<CCCMenuPlayerInfoLogic>();
			CLogicManager.Instance.AddLogic<CCCGuiEditor>();
		}
		else if (_EventIdentifier == "BtnLeaderboards")
		{
			CLogicManager.Instance.AddLogicExclusive<CCCMenuLeaderBoards>();
			// The search is cancelled so this menu's plugin handler stops receiving leaderboard
			// replies while the leaderboard screen is open.
			this.CancelSearchingForOpponent();
		}
		else if (_EventIdentifier == "BtnNextAsyncOpponent")
		{
			if (this.m_ObjPlayerFortress != null)
			{
				UnityEngine.Object.DestroyImmediate(this.m_ObjPlayerFortress);
			}
			this.EnableEnemyAttack(false);
			// Refresh stays disabled until PlayerFortressChanged answers for the newly picked
			// opponent.
			this.m_BtnAsyncRefresh.Enabled = false;
			this.GetNextOpponent();
		}
		else if (_EventIdentifier == "BtnStartAsyncBattle")
		{
			if (this.m_CurrentOpponent != null)
			{
				// Does nothing until an opponent has been picked.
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
				// Opens the popup for the current opponent, which may be null.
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
			CCCPopupRequesterParams asyncInfoParams = new CCCPopupRequesterParams();
			// The "InfoAsync" and "InfoSync" identifiers let OnChildLogicRemoved ignore these
			// popups when they close.
			asyncInfoParams.m_Identifier = "InfoAsync";
			asyncInfoParams.m_PopupHeadline = CDralaviaLocaManager.GetInstance().Get(3210);
			asyncInfoParams.m_PopupMessage = CDralaviaLocaManager.GetInstance().Get(3211);
			asyncInfoParams.m_bShowCancel = false;
			asyncInfoParams.m_bShowOK = true;
			asyncInfoParams.m_bShowOKLeft = false;
			CLogicManager.Instance.AddLogicExclusive<CCCPopupRequester>(asyncInfoParams);
		}
		else if (_EventIdentifier == "BtnInfoSync")
		{
			CCCPopupRequesterParams syncInfoParams = new CCCPopupRequesterParams();
			syncInfoParams.m_Identifier = "InfoSync";
			syncInfoParams.m_PopupHeadline = CDralaviaLocaManager.GetInstance().Get(3200);
			syncInfoParams.m_PopupMessage = CDralaviaLocaManager.GetInstance().Get(3201);
			syncInfoParams.m_bShowCancel = false;
			syncInfoParams.m_bShowOK = true;
			syncInfoParams.m_bShowOKLeft = false;
			CLogicManager.Instance.AddLogicExclusive<CCCPopupRequester>(syncInfoParams);
		}
	}
	/// <summary>
	/// Opens the statistics popup for the current opponent. It does nothing if there is no opponent
	/// or no leaderboard manager instance.
	/// </summary>
	private void Statistics()
	{
		CCCLeaderboardUserData opponent = this.m_CurrentOpponent;
		if (opponent != null && CCCLeaderBoardManager.Instance != null)
		{
			CCCPopupPlayerStatisticsParams statisticsParams = new CCCPopupPlayerStatisticsParams();
			statisticsParams.m_PlayerId = opponent.Id;
			statisticsParams.m_Identifier = "PopupPlayerStatistic";
			CCCPopupPlayerStatistics statisticsPopup = CLogicManager.Instance.AddLogicExclusive<CCCPopupPlayerStatistics>(statisticsParams);
		}
	}
	private void ChangeState(CCCMenuGameSelection.State _eState)
	{
		// Switching to the current state does nothing, so the search is not started or cancelled
		// twice.
		if (this.m_eState != _eState)
		{
			// Buttons 0 and 3 are shown in Campaign and buttons 1 and 2 in Multiplayer, so each
			// section shows the button that leads to the other one.
			bool isCampaign = _eState == CCCMenuGameSelection.State.Campaign;
			this.m_CategoryButtons[0].Enabled = isCampaign;
			this.m_CategoryButtons[0].RenderActive = isCampaign;
			this.m_CategoryButtons[1].Enabled = !isCampaign;
			this.m_CategoryButtons[1].RenderActive = !isCampaign;
			this.m_CategoryButtons[2].Enabled = !isCampaign;
			this.m_CategoryButtons[2].RenderActive = !isCampaign;
			this.m_CategoryButtons[3].Enabled = isCampaign;
			this.m_CategoryButtons[3].RenderActive = isCampaign;
			this.m_eState = _eState;
			this.m_LevelFrameElement.RenderActive = isCampaign;
			this.m_LevelFrameElement.Enabled = isCampaign;
			this.m_LevelPageIndex.RenderActive = isCampaign;
			this.m_LevelPageIndex.Enabled = isCampaign;
			this.m_MultiplayerSection.RenderActive = !isCampaign;
			this.m_MultiplayerSection.Enabled = !isCampaign;
			// Leaving multiplayer stops listening for opponent replies; entering it starts a
			// search or a login first.
			if (isCampaign)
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
	/// <summary>
	/// Starts at index 1 because OnStart shows field 0 with the template item. Fields with
	/// LevelIndex 0 or less get no item.
	/// </summary>
	private int SetupLevelMap(CGuiElement _Element)
	{
		CGuiElement scrolledElements = base.FindElement("ScrolledElements");
		CGuiElement campaignMap = CUnityUtils.FindScript<CGuiElement>(scrolledElements.gameObject, "Image_Map_Campaign_A");
		int stars = 0;
		for (int i = 1; i < CCCMemoryDB.PlayerFields.Count; i++)
		{
			if (i < CCCMemoryDB.PlayerFields.Count && CCCMemoryDB.PlayerFields[i].BaseField.LevelIndex > 0)
			{
				// The indicator name uses two digits: field 5 looks for
				// "Element_LevelIndicator_05" on the campaign map.
				CGuiElement levelIndicator = CUnityUtils.FindScript<CGuiElement>(campaignMap.gameObject, string.Format("Element_LevelIndicator_{0:00}", i));
				GameObject levelItemObject = UnityEngine.Object.Instantiate<GameObject>(_Element.gameObject);
				levelItemObject.transform.parent = levelIndicator.transform;
				levelItemObject.transform.localPosition = Vector3.zero;
				CCMonoBehaviour.CCCGuiLevelItem levelItem = levelItemObject.GetComponent<CCMonoBehaviour.CCCGuiLevelItem>();
				levelItem.Init(CCCMemoryDB.PlayerFields[i], this);
				stars += levelItem.GetStars();
			}
		}
		// Sum of the stars of the placed items; OnStart adds field 0's stars to it.
		return stars;
	}
	/// <summary>
	/// Handles results from child logics: the login profile screen and popup requesters.
	/// </summary>
	public override void OnChildLogicRemoved(CLogicResult _Result)
	{
		CCCMenuProfileResult profileResult = _Result as CCCMenuProfileResult;
		if (profileResult != null)
		{
			if (profileResult.LoginSuccess)
			{
				// m_MatchMaking is set when a multiplayer search needed a login first. After a
				// successful login, the matchmaking manager is added; otherwise the level item
				// stored by SetLastLevelItem starts its match.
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
		CCCPopupRequesterResult requesterResult = _Result as CCCPopupRequesterResult;
		// Cancelling any requester except the two info popups ends matchmaking and removes the
		// matchmaking manager.
		if (requesterResult != null && requesterResult.m_Identifier != "InfoAsync" && requesterResult.m_Identifier != "InfoSync" && requesterResult.m_ePopupResult == CCCPopupRequesterResult.EResult.CANCEL)
		{
			this.m_MatchMaking = false;
			CDralaviaMasterManager.Instance.RemoveManager("MatchmakingManager");
		}
	}
	public override void OnEnd()
	{
		base.OnEnd();
		// Unregisters the plugin handler if a search is running, so replies stop reaching this
		// menu after it ends.
		this.CancelSearchingForOpponent();
		// Only clears the callback if it still points at this menu, leaving one set by another
		// logic in place.
		if (CCCLeaderBoardManager.Instance.PlayerFortressCallback == this)
		{
			CCCLeaderBoardManager.Instance.PlayerFortressCallback = null;
		}
		if (this.m_ObjPlayerFortress)
		{
			// Moves the preview far off to x = 3000 before Unity's deferred Destroy, so it is out
			// of view until it is really removed.
			this.m_ObjPlayerFortress.transform.localPosition = new Vector3(3000f, 0f, 0f);
			UnityEngine.Object.Destroy(this.m_ObjPlayerFortress);
		}
	}
	/// <summary>
	/// Remembers which level item to start after a successful login in OnChildLogicRemoved.
	/// </summary>
	public void SetLastLevelItem(CCMonoBehaviour.CCCGuiLevelItem levelItem)
	{
		this.m_LastLevelItem = levelItem;
	}
	private void StartSearchingForOpponent()
	{
		this.ChangeMultiplayerScreen(true);
		CDralaviaDebug.Log("StartSearchingForOpponent", CDralaviaLogType.Eh);
		// Without a connection, the profile logic is opened to log in; the result is handled in
		// OnChildLogicRemoved.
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
	/// <summary>
	/// Safe to call when no search is running; the m_bSearch guard makes it a no-op.
	/// </summary>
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
	/// <summary>
	/// Returns null and logs an error when the list is empty. Otherwise it shows the next opponent
	/// and requests that opponent's fortress.
	/// </summary>
	private CCCLeaderboardUserData GetNextOpponent()
	{
		if (this.m_OpponentList == null || this.m_OpponentList.Count <= 0)
		{
			CDralaviaDebug.LogError("Searching for opponent error", CDralaviaLogType.Eh);
			return null;
		}
		this.ChangeMultiplayerScreen(true);
		// Once every listed opponent has been shown, the rejected list is cleared so picking
		// cycles again.
		if (this.m_rejectedIds.Count >= this.m_OpponentList.Count)
		{
			this.m_rejectedIds.Clear();
		}
		// Starts at a random index and steps forward, wrapping to 0, past rejected ids. With 4
		// entries, indices 2 and 3 rejected and a random start of 2, the search checks 3, then
		// picks 0. attemptsLeft stops the loop after one full pass.
		int opponentIndex = CGameManager.Rand.Next(this.m_OpponentList.Count);
		int attemptsLeft = this.m_OpponentList.Count;
		while (this.m_rejectedIds.Contains(this.m_OpponentList[opponentIndex].Value.Id) && attemptsLeft > 0)
		{
			attemptsLeft--;
			opponentIndex++;
			if (opponentIndex >= this.m_OpponentList.Count)
			{
				opponentIndex = 0;
			}
		}
		this.m_CurrentOpponent = this.m_OpponentList[opponentIndex].Value;
		this.m_rejectedIds.Add(this.m_CurrentOpponent.Id);
		this.m_MultiplayerOpponentLevel.Text = this.m_CurrentOpponent.Level.ToString();
		this.m_MultiplayerOpponentName.Text = CGameManager.ClampUsername(this.m_CurrentOpponent.Name);
		// Win honor uses local-versus-opponent honor; loss honor swaps the two. Both are rounded,
		// and the loss is shown as its absolute value.
		float honorWin = Mathf.Round(CGameManager.GetMatchResultHonorValue((float)CGameManager.Instance.LocalPlayer.Honour, (float)this.m_CurrentOpponent.Honour, true));
		float honorLose = Mathf.Round(CGameManager.GetMatchResultHonorValue((float)this.m_CurrentOpponent.Honour, (float)CGameManager.Instance.LocalPlayer.Honour, false));
		if (honorWin != 0f)
		{
			this.m_MultiplayerHonorWin.Text = CDralaviaLocaManager.GetInstance().Get(42, new object[]
			{
				honorWin.ToString()
			});
		}
		else
		{
			this.m_MultiplayerHonorWin.Text = "0";
		}
		if (honorLose != 0f)
		{
			this.m_MultiplayerHonorLose.Text = CDralaviaLocaManager.GetInstance().Get(41, new object[]
			{
				Mathf.Abs(honorLose).ToString()
			});
		}
		else
		{
			this.m_MultiplayerHonorLose.Text = "0";
		}
		this.ChangeMultiplayerScreen(false);
		// The answer arrives in PlayerFortressChanged, which builds the preview and shows the
		// attack controls.
		CCCLeaderBoardManager.Instance.GetFortress(this.m_CurrentOpponent.Id, this);
		return this.m_CurrentOpponent;
	}
	private void RequestOpponent()
	{
		// The m_bSearch guard keeps the handler registered only once, however often a search is
		// requested.
		if (this.m_bSearch)
		{
			return;
		}
		this.m_bSearch = true;
		// The handler is registered before the request is sent, so a reply cannot come in before
		// anything listens. A failed send is only logged, and m_bSearch stays true.
		CConnectionManager.Instance.AddPluginMessageHandler(new CNetObject.PluginMessageHandler(this.PluginMessageHandler));
		CCCGetLeaderboardRequest request = new CCCGetLeaderboardRequest();
		request.m_Mode = CCCGetLeaderboardRequest.Mode.SearchOpponents;
		request.m_UserId = CGameManager.Instance.LocalPlayer.Id;
		if (!request.Send())
		{
			CDralaviaDebug.LogError("Could not send search request user list");
		}
	}
	private void PluginMessageHandler(CPluginMessage _Msg)
	{
		// Messages of any other type are ignored. A matching reply throws away the previous list,
		// rejected ids and current opponent.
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
			// Each step widens the honor and level windows by the configured amounts: min and max
			// are ceil(factor × value + amount × step). With honor 1000, a below factor of 0.8 and
			// a below amount of -50, the minimum is 750 at step 1 and 700 at step 2.
			this.m_fOpponentHonorMin = Mathf.Ceil(CCCBaseConfiguration.Instance.MatchMakingHonorBelowFactor * CGameManager.Instance.LocalPlayer.Honour + CCCBaseConfiguration.Instance.MatchMakingHonorBelowAmount * step);
			this.m_fOpponentHonorMax = Mathf.Ceil(CCCBaseConfiguration.Instance.MatchMakingHonorAboveFactor * CGameManager.Instance.LocalPlayer.Honour + CCCBaseConfiguration.Instance.MatchMakingHonorAboveAmount * step);
			CDralaviaDebug.Log("HonorMin: " + this.m_fOpponentHonorMin + "; HonorMax: " + this.m_fOpponentHonorMax);
			levelMin = Mathf.Ceil(CCCBaseConfiguration.Instance.MatchMakingLevelBelowFactor * CGameManager.Instance.LocalPlayer.Level + CCCBaseConfiguration.Instance.MatchMakingLevelBelowAmount * step);
			levelMax = Mathf.Ceil(CCCBaseConfiguration.Instance.MatchMakingLevelAboveFactor * CGameManager.Instance.LocalPlayer.Level + CCCBaseConfiguration.Instance.MatchMakingLevelAboveAmount * step);
			CDralaviaDebug.Log("LevelMin: " + levelMin + "; LevelMax: " + levelMax);
			foreach (CCCLeaderboardUserData userData in reply.m_Ranking)
			{
				// Other players at or above the multiplayer minimum level, inside both windows.
				// The added list keeps a player found in an earlier, narrower step from being
				// listed twice.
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
			// Fallback when no step found anyone: every other player at or above the multiplayer
			// minimum level is listed.
			foreach (CCCLeaderboardUserData userData in reply.m_Ranking)
			{
				if (userData.Id != CGameManager.Instance.LocalPlayer.Id && userData.Level >= CCCBaseConfiguration.Instance.MinPlayerLevelMultiplayer)
				{
					int honorDistance = Mathf.Abs(userData.Honour - honour);
					this.m_OpponentList.Add(new KeyValuePair<int, CCCLeaderboardUserData>(honorDistance, userData));
				}
			}
			CDralaviaDebug.LogError("searching opponents failed! all opponents are listed");
		}
		CDralaviaDebug.Log("opponents count: " + this.m_OpponentList.Count);
		this.m_OpponentList.Sort(new Comparison<KeyValuePair<int, CCCLeaderboardUserData>>(CCCMenuGameSelection.SortOpponentFunc));
		this.GetNextOpponent();
		this.ChangeMultiplayerScreen(false);
	}
	/// <summary>
	/// Keys are non-negative honor differences, so the subtraction cannot overflow and sorts by
	/// ascending difference. List.Sort is not stable, so ties end up in no fixed order.
	/// </summary>
	private static int SortOpponentFunc(KeyValuePair<int, CCCLeaderboardUserData> _l, KeyValuePair<int, CCCLeaderboardUserData> _r)
	{
		return _l.Key - _r.Key;
	}
	private void ChangeMultiplayerScreen(bool _bShowSearching)
	{
		// Acts only when the mode changes. Showing "searching" sets the timer to -1, which
		// disables it, and applies at once. Leaving it arms the timer with the default value, so
		// the change is applied later by UpdateMultiplayerSection.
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
	/// <summary>
	/// Counts down only while the timer is positive, and applies the stored mode once, when it
	/// reaches or passes zero.
	/// </summary>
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
	/// <summary>
	/// The active and inactive indicator images of one page dot, found by child name under the
	/// dot's object.
	/// </summary>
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
		/// <summary>
		/// Marks that no section is chosen yet; it is the starting value of m_eState.
		/// </summary>
		EOL
	}
}
