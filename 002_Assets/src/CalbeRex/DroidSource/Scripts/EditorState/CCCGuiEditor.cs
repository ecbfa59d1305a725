/*
 * Drives the fortress editor screen: it builds one scrollable item list for each of four shop
 * categories, switches the screen's panels between a castle view, an edit view and two dragging
 * states, and sends button presses and popup results on to the fortress-editor, build-over-time,
 * inventory and login managers. OnStart wires up GUI elements in a fixed order and makes the first
 * mode and category choice. OnUpdate then runs every frame: it pumps the popups, retargets the
 * faders, tracks drag-to-sell, moves the background and fortress together, and at most once each
 * offers the daily-login or app-rating popup. Button handlers start actions that open requester
 * popups. Their answers come back through OnChildLogicRemoved, matched by identifier strings, and
 * that is where the purchase or repair is actually carried out.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Holds a single live instance in m_instance, set at the end of OnStart, so other code can reach
/// the running editor through GetInstance.
/// </summary>
public class CCCGuiEditor : CCCLogicGuiTutorial
{
	private CCMonoBehaviour.CCCGuiScrollArea m_ScrollArea;
	private CCCEditorPopupUpgrade m_PopupUpgrade;
	private CCCEditorPopupInfo m_PopupInfo;
	private CCCEditorPopupInfoShield m_PopupInfoShield;
	private float m_OrthoSizeFactor;
	private CGuiButton m_LastFilterButton;

	private int m_ItemIdx;
	/// <summary>
	/// Filled by CreateInventory with every item widget across all categories.
	/// CheckAndUpdateAllPriceTags walks this list to refresh each widget's prices.
	/// </summary>
	private List<CCMonoBehaviour.CCCEditorItem> m_InventoryItems = new List<CCMonoBehaviour.CCCEditorItem>(128);

	private bool m_needLoginForSendPresent = false;

	private CCCFortressEditorObject m_FortressCoreElement = null;
	
	private CGuiImage m_ImgRepairAll = null;
	private CGuiTextBox m_TBPriceIngame = null;
	private CGuiTextBox m_TBPricePremium = null;
	private CGuiElement m_ImgBuffSlots = null;
	private CGuiElement m_ImgReseller = null;
	private CGuiButton m_BtnRepairAll;
	// Popups
	private CCCEditorPopup m_Popup;

	// Counter texts and buttons
	private CGuiTextBox m_TBNumElements;
	private CProgressBar m_DamageBar;

	//faderScripts
	private CFadeInComponentPosition m_FCRightBar = null;
	private CFadeInComponentPosition m_FCLeftBar = null;
	private CFadeInComponentPosition m_FCLeftElementCount = null;
	private CFadeInComponentPosition m_FCBottomBaseButtons = null;
	private CFadeInComponentPosition m_FCBottomContainer = null;
	private CFadeInComponentAlpha m_FCDamageElement = null;
	private CGuiElement m_BackgroundAnchor = null;
	private CGuiElement m_GuiElementBuildOverTime = null;
	private CGuiElement m_GuiElementBoTMessage = null;
	private CCCGuiGeneralMessageSystem m_GuiMessageSystem = null;

	private bool m_bCheckedDailyLogin = false;
	private int m_bDailyLoginOffsetFrames = 25; // wait x frames, so the fortress doesn't steal all action after popup is closed
	private bool m_bCheckedAppRating = false;
	private int m_bAppRatingOffsetFrames = 25; // wait x frames, so the fortress doesn't steal all action after popup is closed

	private int m_iManualUpdate = 0;

	/// <summary>
	/// Objects registered through addDestroyable. removeDestroyables destroys them just before
	/// TryLeaveEditor leaves the editor.
	/// </summary>
	public List<GameObject> DestroyOnLeaveEditor = new List<GameObject>();


	public CCCGuiEditor()
	{
		// Names the GUI scene the base logic loads for this screen.
		GuiScene = "Scn_Editor";
	}

	/// <summary>
	/// The screen states ChangeMode switches between. EOL is only the starting value, so the first
	/// ChangeMode call always takes effect.
	/// </summary>
	public enum EMode
	{
		CastleScreen,
		EditScreen,
		Dragging,
		Dragging_Sell,
		
		EOL
	}


	/// <summary>
	/// When true, GetInventoryForCategory reads collection indices 0 to 2 instead of only 0 and
	/// skips the stage, faction and shop filters. It also adds core pieces to the Walls list.
	/// </summary>
	public static bool ShowAllItemsInInventory = false;

	/// <summary>
	/// Starts at EOL so that the ChangeMode(CastleScreen, true) call in OnStart is never skipped by
	/// the "same mode" check.
	/// </summary>
	private EMode m_Mode = EMode.EOL;
	private ECategory m_eCategory = ECategory.EOL;

	/// <summary>
	/// Indexed by the integer value of ECategory (Weapons 0 through Specials 3), so the enum order
	/// must match the four slots.
	/// </summary>
	private CCategory[] m_Categories = new CCategory[4];
	public CCCGuiGeneralMessageSystem MessageSystem { get { return m_GuiMessageSystem; } }
	private CGuiElement[] m_VisibleEditorBGElements = null;
	/// <summary>
	/// One scroll area per ECategory value, same indexing as m_Categories. LockScrolling and
	/// ChangeCategory index all four without checking, so CreateCompleteInventory has to fill them
	/// first.
	/// </summary>
	private CCMonoBehaviour.CCCGuiScrollArea[] m_CategoryRoots = null;
	private CGuiElement m_ScollAreaContainer = null;
	private CGuiElement m_ElemPopupRoot = null;

	/// <summary>
	/// The localisation id read from the element-count text box in OnStart. It is kept because
	/// CheckAndUpdateAllPriceTags replaces the box's text with the formatted count.
	/// </summary>
	private int m_LocaIdNumElementsTB = -1;


	private CGuiButton m_AmmoButton = null;
	private CGuiElement m_HpElement = null;
	private CGuiButton m_HpButton;

	/// <summary>
	/// Fade targets for the element counter and the right bar. OnUpdate re-applies them every frame
	/// without the direct flag, so they end up deciding where those panels settle, even when
	/// ChangeMode faded them elsewhere.
	/// </summary>
	private float m_fElementCountPosition;
	private float m_fRightBarPosition;

	/// <summary>
	/// Set by SetupModeFaders. Until then ChangeMode does nothing, because the fader references it
	/// drives are still null.
	/// </summary>
	private bool m_bModesInitialized = false;
	private CGuiElement m_guiElementShieldModes = null;

	private CGuiTextBox m_TBAchievementCount = null;
	private CGuiElement m_ElemAchievementCountBG = null;
	/// <summary>
	/// Starts at -1, so the first real count, even 0, refreshes the badge. After that the badge is
	/// only rewritten when the count changes.
	/// </summary>
	private int m_AchievementsToClaimLast = -1;

	private CGuiElement m_ElemPopupUpgradeRoot = null;
	private CGuiElement m_ElemPopupInfoRoot = null;
	private CGuiElement m_ElemPopupInfoShieldRoot = null;

	private CGuiElement m_BGGuiNull = null;

	private CGuiButton m_BtnAttackReport = null;
	private CGuiTextBox m_TBAttackReportCount = null;

	private CGuiButton m_BtnNews = null;
	private CGuiTextBox m_TBNewsCount = null;
	private CGuiImageSliced m_ImgNews = null;

	/// <summary>
	/// One-shot flags. Each tutorial trigger fires once per editor session, the first time its
	/// panel has fully faded in while in EditScreen.
	/// </summary>
	private bool m_BuffbarVisibleTutorialEventSend = false;
	private bool m_EditorVisibleTutorialEventSend = false;

	/// <summary>
	/// Requester identifiers. OnChildLogicRemoved compares each finished popup's m_Identifier
	/// against these to pick a handler.
	/// </summary>
	private static readonly string m_IdentResultRepairAll = "IdentRepairAll";
	public static readonly string m_IdentResultInstantUpgrade = "IdentInstantUpgrade";
	public static readonly string m_IdentResultInstantUpgradeAndNoWorker = "IdentInstantUpgradeAndNoWorker";
	public static readonly string m_IdentResultNoWorkerUpgrade = "IdentNoWorkerUpgrade";
	public static readonly string m_IdentResultNoMoneyAndNoWorkerUpgrade = "IdentNoMoneyAndNoWorkerUpgrade";
	public static readonly string m_IdentResultNoWorkerBuy = "IdentNoWorkerBuy";
	public static readonly string m_IdentResultNoMoneyAndNoWorkerBuy = "IdentNoMoneyAndNoWorkerBuy";
	public static readonly string m_IdentResultUpgradeFinish = "IdentUpgradeFinish";
	public static readonly string m_IdentResultUpgradeCancel = "IdentUpgradeCancel";
	public static readonly string m_IdentResultBuyRequester = "IdentBuyRequester";
	
	/// <summary>
	/// Assigned near the end of OnStart, so GetInstance returns null until an editor has started.
	/// </summary>
	protected static CCCGuiEditor m_instance = null;

	// For shields (mode switches)
	public AmmoCategory PreSelectedShieldCategory { get { if (m_PopupInfoShield != null) { return m_PopupInfoShield.PreSelectedMode; } else { return AmmoCategory.EOL; } } }

	private static readonly Vector3 s_BuffScale = new Vector3(0.7f, 0.7f, 1f);
	private static readonly Vector3 s_BuffLocalPos = new Vector3(0f, 0f, -1f);

	public ECategory eCategory { get { return m_eCategory; } }

	#region CLogic overrides
	/// <summary>
	/// Order matters here. The inventory must exist before SetupCategoryButtons because
	/// ChangeCategory touches every scroll area. The damage bar and popups must exist before the
	/// first OnUpdate, and the faders must exist before the first ChangeMode.
	/// </summary>
	public override void OnStart()
	{
		// Frees assets left over from the previous screen before the editor loads its own.
		Resources.UnloadUnusedAssets();
		CGameManager.MatchModus = MatchType.Campaign;
		base.OnStart();	//late because managers need to be set

		CGameManager.s_bLeavingToMenu = false;

		m_BackgroundAnchor = this.FindElement("GuiElement_Background_Anchor");

		// Bars at bottom have to stay on this size on PC
		// Shadow frame somehow has to get into foregrount, cant put it in render mesh
		m_VisibleEditorBGElements = new CGuiElement[]{ 
			this.FindElement("SlicedImage_Frame_EditorBar"),
			this.FindElement("GuiButton_Rider_Decoration_Active"),
			this.FindElement("GuiButton_Rider_Specials_Active"),
			this.FindElement("GuiButton_Rider_Walls_Active"),
			this.FindElement("GuiButton_Close")
		};

	
		// Runs the tutorial check and shows the fortress at (0, -64) before any inventory or
		// category work that reads fortress state.
		SetupManagers();
		m_needLoginForSendPresent = false;
		
		this.m_ImgBuffSlots = FindElement("GUIElement_PowerUps");

		m_needLoginForSendPresent = false;


		// Creates m_CategoryRoots and all item widgets. SetupCategoryButtons relies on them right
		// after this.
		this.CreateCompleteInventory();
		// Picks Walls as the starting category, which also syncs the fortress manager and logs the
		// screen.
		this.SetupCategoryButtons();

		this.m_Popup = new CCCEditorPopup(this.FindElement("GuiElement_PopupMenu"));

		m_ElemPopupUpgradeRoot = FindElement("GuiElement_PopupUpgrade");
		m_PopupUpgrade = new CCCEditorPopupUpgrade(m_ElemPopupUpgradeRoot);

		m_ElemPopupInfoRoot = FindElement("GuiElement_PopupInfo");
		m_PopupInfo = new CCCEditorPopupInfo(m_ElemPopupInfoRoot);

		m_ElemAchievementCountBG = FindElement("SlicedImage_Frame_AchieveCounter");
		m_ElemAchievementCountBG.RenderActive = false;
		m_TBAchievementCount = FindElement("GuiTextBox_AchieveCounter") as CGuiTextBox;

		m_BtnAttackReport = FindElement("GuiButton_AttackReport") as CGuiButton;
		m_TBAttackReportCount = CUnityUtils.FindScript<CGuiTextBox>(m_BtnAttackReport.gameObject, "GuiTextBox_ReportCounter");
		bool attackReportsAvailable = CCCAttackReportManager.Instance.HasNewAttackReports();
		m_BtnAttackReport.Enabled = attackReportsAvailable;
		m_BtnAttackReport.RenderActive = attackReportsAvailable;

		m_BtnNews = FindElement("GuiButton_News") as CGuiButton;
		m_ImgNews = FindElement("SlicedImage_NewsCounter") as CGuiImageSliced;
		m_TBNewsCount = CUnityUtils.FindScript<CGuiTextBox>(m_BtnNews.gameObject, "GuiTextBox_NewsCounter");
		this.UpdateNewsButton(0);

		m_ElemPopupInfoShieldRoot = FindElement("GuiElement_PopupInfoShield");
		m_PopupInfoShield = new CCCEditorPopupInfoShield(m_ElemPopupInfoShieldRoot);

		this.m_TBNumElements = FindElement("GuiTextBox_ElementCount") as CGuiTextBox;

		// Captured before CheckAndUpdateAllPriceTags below overwrites this box's text with the
		// formatted count.
		m_LocaIdNumElementsTB = m_TBNumElements.LocaId;

		this.m_DamageBar = new CProgressBar();

		// The progress bar reuses the sprite of the "Image_Bar_Fill_Ammo2" image, with repeating
		// UV and vertex modes.
		m_DamageBar.Init((FindElement("Image_Bar_Fill_Ammo2") as CGuiImage).Sprite, false, EUVMode.Repeat, EVertMode.Repeat);
		this.CheckAndUpdateAllPriceTags();
		// The first update happens while m_bModesInitialized is still false, so ChangeMode calls
		// are ignored. The fader null checks inside OnUpdate skip the fade retargeting.
		this.OnUpdate();
		
		CCCLoadingScreenManager.HideScreen(0.8f);

		this.SetupModeFaders();
		// The direct flag snaps the panels into castle-view positions instead of animating from
		// their scene defaults.
		this.ChangeMode(EMode.CastleScreen, true);

		SetupHealthInfo();

		// Adds a render helper to each of the first two GUI screens, each taking its screen's own
		// layer. GuiScreens must hold at least two entries.
		CCCGuiRenderHelper rh = GuiScreens[1].gameObject.AddComponent<CCCGuiRenderHelper>();
		rh.m_Layer = GuiScreens[1].Layer;
		rh = GuiScreens[0].gameObject.AddComponent<CCCGuiRenderHelper>();
		rh.m_Layer = GuiScreens[0].Layer;

		CGuiElement elemLeaderboardButton = FindElement("GuiButton_Leaderboards");
		//For apple review:
		if (CGameManager.Instance.Level < CCCBaseConfiguration.Instance.MinPlayerLevelMultiplayer)
		{
			elemLeaderboardButton.RenderActive = false;
			elemLeaderboardButton.Enabled = false;
		}

		// Login in Editor is required, when User login with temp password, to ensure that the password gets changed. 
		if (CCCTutorialManager.Instance == null || CCCTutorialManager.Instance.GetCurrentTutorialIdx() != 0)
		{
			if(CCCLoginManager.Instance.TempPasswordUsed)
			{
				CLogicManager.Instance.AddLogicExclusive<CCCPopupChangeLoginCredentials>();
			}
			else
			{
				CCCPaymentHandler.Instance.CheckConsumableProducts();
			}
		}

		// Trigger one update of gui to set csites before checking tutorial 
		this.OnUpdate();
		CCCTutorialManager.UnblockTutorials();

		// Send score to ranking
		if (CSocialGamingManager.Instance != null && CCCGlobals.Leaderboards != null && CCCGlobals.Leaderboards.ContainsKey(ELeaderboard.leaderboardHallOfFame))
		{
			CSocialGamingManager.Instance.ReportScore(CCCGlobals.Leaderboards[ELeaderboard.leaderboardHallOfFame], CGameManager.Instance.LocalPlayer.Honour);
		}

		m_GuiElementBoTMessage = FindElement("GuiElement_Deko_Sold");
		if (m_GuiElementBoTMessage != null)
		{
			m_GuiElementBoTMessage.RenderActive = true;
			m_GuiElementBoTMessage.Enabled = true;
			m_GuiMessageSystem = new CCCGuiGeneralMessageSystem(CUnityUtils.FindScript<CGuiTextBox>(m_GuiElementBoTMessage.gameObject, "GuiTextbox_Deko_Sold"));
		}

		// Published only here, after the popups and message system exist, so callers of
		// GetInstance see a fully built editor.
		m_instance = this;

		if (CCCBuildOverTimeManager.Instance != null)
		{
			m_GuiElementBuildOverTime = FindElement("GuiElement_BotInfo");

			if (m_GuiElementBuildOverTime != null)
			{
				CCCBuildOverTimeManager.Instance.InitBotBars(m_GuiElementBuildOverTime);
			}
			else 
			{
				CDralaviaDebug.LogError("Gui BoT Element not found!");
			}
		}

		// Turns on fortress editing last, once the GUI that reacts to fortress input is in place.
		if (CCCFortressEditorManager.Instance != null)
		{
			CCCFortressEditorManager.Instance.EnableFortressEditor = true;
		}
	}

	/// <summary>
	/// Enables or disables all four category scroll areas together. OnUpdate locks them when a drag
	/// enters sell mode and unlocks them once the mouse button is up.
	/// </summary>
	private void LockScrolling(bool _Lock)
	{
		for (int i = 0; i < 4; ++i)
		{
			m_CategoryRoots[i].Enabled = !_Lock;
		}
	}

	private void SetupHealthInfo()
	{
		m_HpElement = FindElement("GUIElement_HealthInfo");
		GameObject btn = GameObject.Find("GuiButton_RepairAll");
		if (btn != null)
		{
			m_HpButton = btn.GetComponent<CGuiButton>();
		}

		
		this.UpdateHpFillbar();
	}

	/// <summary>
	/// Clamps the fortress HP factor to at most 1. The health panel is hidden only at exactly full
	/// HP. The damage bar is updated only for factors in [0, 1). Because OnUpdate calls this every
	/// frame, the component popup's buttons are also rebuilt every frame.
	/// </summary>
	public  void UpdateHpFillbar()
	{
		float f = CCCFortressEditorManager.Instance.GetTotalHpFactor();
		if(f > 1.0f)
		{
			f = 1.0f;
		}

		if(m_HpElement != null)
		{
			// An exact comparison. Any factor below 1.0, however small the gap, keeps the health
			// info visible.
			if(f == 1.0f)
			{
				m_HpElement.RenderActive = false;
				m_HpElement.Enabled = false;
			}
			else
			{
				m_HpElement.RenderActive = true;
				m_HpElement.Enabled = true;
			}
		}
		// Negative factors leave the bar unchanged.
		if(m_DamageBar != null && f >= 0.0f && f < 1.0f)
		{
			float f0 = f - 0.6f;
			if( f0 < 0.0f )
				f0 = 0.0f;
			
			// The bar goes from empty to full as HP drops from 1.0 to 0.6 and stays full below
			// that. Example: f = 0.8 gives f0 = 0.2 and f1 = 1 - 0.2 / ~0.4 = 0.5. f = 0.5 clamps
			// f0 to 0 and gives 1.0.
			float f1 = 1.0f - f0 / 0.39999998f;

			m_DamageBar.SetValueNormalized(f1);
		}
		
		// Repair buttons depend on the current damage, so the popup's buttons are rebuilt whenever
		// the HP display is.
		if (m_Popup != null)
		{
			m_Popup.SetupButtons();
		}
	}

	/// <summary>
	/// Shows the claimable-achievements badge with its count, or hides it at zero. Nothing changes
	/// while the base tutorial is active.
	/// </summary>
	private void UpdateAchievementCounter()
	{
		if (CCCTutorialManager.IsBaseTutorialActiveStatic() == false)
		{
			int achievementsToClaim = CCCAchievementManager.Instance.GetNumAchievementsReadyToClaim();
			// Compared against the cached value so the text box is only touched when the count
			// changes.
			if (achievementsToClaim != m_AchievementsToClaimLast)
			{
				// Refresh view
				if(achievementsToClaim > 0)
				{
					m_ElemAchievementCountBG.RenderActive = true;
					m_TBAchievementCount.Text = achievementsToClaim.ToString();
				}
				else
				{
					m_ElemAchievementCountBG.RenderActive = false;
				}
				m_AchievementsToClaimLast = achievementsToClaim;
			}
		}
	}
	
	/// <summary>
	/// Looks up the six fade components under the second GUI screen, then sets the flag that
	/// unlocks ChangeMode. It must run after the screens are loaded and before ChangeMode is
	/// expected to work.
	/// </summary>
	private void SetupModeFaders()
	{
		m_FCDamageElement = CUnityUtils.FindScript<CFadeInComponentAlpha>(GuiScreens[1].gameObject, "GUIElement_HealthInfo");
		m_FCLeftElementCount = CUnityUtils.FindScript<CFadeInComponentPosition>(GuiScreens[1].gameObject, "GUIElement_ElementCount");
		m_FCRightBar = CUnityUtils.FindScript<CFadeInComponentPosition>(GuiScreens[1].gameObject, "GuiElement_Container_BuffSlots");
		m_FCLeftBar = CUnityUtils.FindScript<CFadeInComponentPosition>(GuiScreens[1].gameObject, "GUIElement_QuestAchievementsOptions");
		m_FCBottomBaseButtons = CUnityUtils.FindScript<CFadeInComponentPosition>(GuiScreens[1].gameObject, "GuiElement_BaseButtons");
		m_FCBottomContainer = CUnityUtils.FindScript<CFadeInComponentPosition>(GuiScreens[1].gameObject, "GUIElement_Container_Folder");

		m_bModesInitialized = true;
	}

	/// <summary>
	/// Applies the panel layout for a mode. _bDirect makes the faders jump instead of animate.
	/// Calls are ignored until SetupModeFaders has run, and so is a request for the mode already
	/// active.
	/// </summary>
	private void ChangeMode(EMode _Mode, bool _bDirect)
	{
		if (m_bModesInitialized == false)
		{
			return;
		}

		// Because of this check, switching to the same mode never re-runs its fades or popup
		// closing.
		if (m_Mode != _Mode)
		{
			m_Mode = _Mode;

			switch (_Mode)
			{
				case EMode.CastleScreen:
				{
					// Castle view: the bottom item container is hidden, and the side bars, base
					// buttons and damage info are shown.
					this.m_fRightBarPosition = 1.0f;
					this.m_FCRightBar.FadeTo(this.m_fRightBarPosition, _bDirect);
					this.m_fElementCountPosition = 0.0f;

					this.m_FCDamageElement.FadeTo(1.0f, _bDirect);
					this.m_FCLeftElementCount.FadeTo(this.m_fElementCountPosition, _bDirect);

					this.m_FCBottomContainer.FadeTo(0.0f, _bDirect);
					this.m_FCLeftBar.FadeTo(1.0f, _bDirect);
					this.m_FCBottomBaseButtons.FadeTo(1.0f, _bDirect);

					break;
				}

				case EMode.EditScreen:
				{
					this.m_FCDamageElement.FadeTo(0.0f, _bDirect);
					this.m_FCBottomContainer.FadeTo(1.0f, _bDirect);
					this.m_FCLeftBar.FadeTo(0.0f, _bDirect);
					this.m_FCBottomBaseButtons.FadeTo(0.0f, _bDirect);

					if ((m_eCategory == ECategory.Weapons) || (m_eCategory == ECategory.Walls))
					{
						m_fElementCountPosition = 1.0f;
					}
					else
					{
						m_fElementCountPosition = 0.0f;
					}

					// The counter is faded to 1 here whatever the category. The per-frame retarget
					// in OnUpdate then moves it to m_fElementCountPosition (1 for Weapons and
					// Walls, 0 otherwise).
					this.m_FCLeftElementCount.FadeTo(1.0f, _bDirect);


					if (m_eCategory == ECategory.Specials)
					{
						m_fRightBarPosition = 1.0f;
					}
					else
					{
						m_fRightBarPosition = 0.0f;
					}
					this.m_FCRightBar.FadeTo(this.m_fRightBarPosition, _bDirect);

					// Entering edit or drag modes closes the component popup and clears its
					// target, so no castle-view popup stays attached to a piece.
					if (this.m_Popup != null)
					{
						this.m_Popup.SetTargetObject(null);
						this.m_Popup.Deactivate();
					}

					break;
				}

				case EMode.Dragging:
				{
					// While dragging, the item container is only faded to 0.294 rather than
					// hidden. It stays partly visible as a drop area for selling.
					this.m_FCBottomContainer.FadeTo(0.294f, _bDirect);
					this.m_FCDamageElement.FadeTo(0.0f, _bDirect);
					this.m_FCLeftBar.FadeTo(0.0f, _bDirect);
					this.m_FCBottomBaseButtons.FadeTo(0.0f, _bDirect);

					if ((m_eCategory == ECategory.Weapons) || (m_eCategory == ECategory.Walls))
					{
						m_fElementCountPosition = 1.0f;
					}
					else
					{
						m_fElementCountPosition = 0.0f;
					}

					this.m_FCLeftElementCount.FadeTo(1.0f, _bDirect);

					if (m_eCategory == ECategory.Specials)
					{
						m_fRightBarPosition = 1.0f;
					}
					else
					{
						m_fRightBarPosition = 0.0f;
					}


					this.m_FCRightBar.FadeTo(this.m_fRightBarPosition, _bDirect);
					
					if (this.m_Popup != null)
					{
						this.m_Popup.SetTargetObject(null);
						this.m_Popup.Deactivate();
					}
					
					break;
				}

				// Sell-drag shows the full bottom container. The rest of this case matches
				// Dragging.
				case EMode.Dragging_Sell:
				{
					this.m_FCBottomContainer.FadeTo(1.0f, _bDirect);
					this.m_FCDamageElement.FadeTo(0.0f, _bDirect);
					this.m_FCLeftBar.FadeTo(0.0f, _bDirect);
					this.m_FCBottomBaseButtons.FadeTo(0.0f, _bDirect);

					if ((m_eCategory == ECategory.Weapons) || (m_eCategory == ECategory.Walls))
					{
						m_fElementCountPosition = 1.0f;
					}
					else
					{
						m_fElementCountPosition = 0.0f;
					}

					this.m_FCLeftElementCount.FadeTo(1.0f, _bDirect);

					if (m_eCategory == ECategory.Specials)
					{
						m_fRightBarPosition = 1.0f;
					}
					else
					{
						m_fRightBarPosition = 0.0f;
					}


					this.m_FCRightBar.FadeTo(this.m_fRightBarPosition, _bDirect);
					
					if (this.m_Popup != null)
					{
						this.m_Popup.SetTargetObject(null);
						this.m_Popup.Deactivate();
					}
					
					break;
				}

			}
		}
	}
	
	/// <summary>
	/// Wraps the four category tabs under the folder container in CCategory objects, indexed by
	/// ECategory. It then selects Walls and hides every tab's item-count badge.
	/// </summary>
	private void SetupCategoryButtons()
	{
		CGuiElement RootScreen = FindElement("GUIElement_Container_Folder");
		m_Categories[(int)ECategory.Weapons] = new CCategory(CUnityUtils.FindGameObject(RootScreen.gameObject, "GUIElement_Rider_Weapons"));
		m_Categories[(int)ECategory.Walls] = new CCategory(CUnityUtils.FindGameObject(RootScreen.gameObject, "GUIElement_Rider_Walls"));
		m_Categories[(int)ECategory.Decoration] = new CCategory(CUnityUtils.FindGameObject(RootScreen.gameObject, "GUIElement_Rider_Decoration"));
		m_Categories[(int)ECategory.Specials] = new CCategory(CUnityUtils.FindGameObject(RootScreen.gameObject, "GUIElement_Rider_Specials"));

		// Must come after CreateCompleteInventory, because ChangeCategory indexes every entry of
		// m_CategoryRoots.
		this.ChangeCategory(ECategory.Walls);

		for (int i = 0; i < 4; i++)
		{
			m_Categories[i].m_ImgItemCount.RenderActive = false;
			m_Categories[i].m_ImgItemCount.Enabled = false;
		}
	}
	
	/// <summary>
	/// Makes one category current. Only its tab is shown as active, only its scroll area is visible
	/// and enabled, and the fortress manager and analytics are told about it. Asking for the
	/// current category does nothing. EOL matches no index, so it would show none.
	/// </summary>
	private void ChangeCategory(ECategory _eCategory)
	{
		if (this.m_eCategory != _eCategory)
		{
			this.m_eCategory = _eCategory;

			for (int i = 0; i < 4; i++)
			{
				m_Categories[i].SetActive(i == (int)_eCategory);

				if (m_CategoryRoots[i] != null)
				{
					m_CategoryRoots[i].Enabled = (i == (int)_eCategory);

					m_CategoryRoots[i].RenderActive = (i == (int)_eCategory);

					//scroll fix
					m_CategoryRoots[i].ScreenUpdate();					
					m_CategoryRoots[i].ScreenPostUpdate(m_CategoryRoots[i].Parent);
				}
			}


			// The fortress manager gets the same category so its selection stays in step with the
			// visible list.
			if( CCCFortressEditorManager.Instance != null )
			{
				CCCFortressEditorManager.Instance.SetSelectedCategory(_eCategory);
			}
			
			if( _eCategory == ECategory.Walls )
				CGoogleAnalyticsManager.LogScreen("BaumenuCastle");
			else if( _eCategory == ECategory.Weapons )
				CGoogleAnalyticsManager.LogScreen("BaumenuWeapons");
			else if( _eCategory == ECategory.Decoration )
				CGoogleAnalyticsManager.LogScreen("BaumenuDecoration");
			else if( _eCategory == ECategory.Specials )
				CGoogleAnalyticsManager.LogScreen("PowerUps");

		}
	}
	
	/// <summary>
	/// Tears down in a fixed order. The base logic ends first, then the build-over-time updates
	/// stop, popup targets are cleared, the fortress is hidden with no category selected, the four
	/// popups clean up, assets are unloaded and the web view is released.
	/// </summary>
	public override void OnEnd()
	{
		base.OnEnd();

		
		if (CCCBuildOverTimeManager.Instance != null)
		{
			CCCBuildOverTimeManager.Instance.UpdateActive = false;
		}

		if(m_Popup != null)
		{
			m_Popup.SetTargetObject(null);
		}

		if(m_GuiMessageSystem != null)
		{
			m_GuiMessageSystem = null;
		}

		if (CCCFortressEditorManager.Instance != null)
		{
			CCCFortressEditorManager.Instance.ShowFortress(false);
			CCCFortressEditorManager.Instance.SetSelectedCategory(ECategory.EOL);
		}

		// Called without null checks, so OnEnd expects OnStart to have created all four popups.
		m_Popup.CleanUp();
		m_PopupInfo.CleanUp();
		m_PopupUpgrade.CleanUp();
		m_PopupInfoShield.CleanUp();

		Resources.UnloadUnusedAssets();
		
		CDralaviaWebView.DeInit();

		
	}
	
	/// <summary>
	/// Checks only the upgrade, info and shield popups. The component popup in m_Popup is not
	/// counted.
	/// </summary>
	public bool AnyPopupActive()
	{
		if(m_PopupUpgrade != null && m_PopupUpgrade.IsActive())
		{
			return true;
		}
		if(m_PopupInfo != null && m_PopupInfo.IsActive())
		{
			return true;
		}
		if(m_PopupInfoShield != null && m_PopupInfoShield.IsActive())
		{
			return true;
		}
		return false;
	}
	
	private bool m_ExitPopupEnabled = false;

	/// <summary>
	/// Per-frame driver. If one of the three modal popups is open, only that popup is rendered and
	/// updated and the method returns early. Otherwise it runs the editor logic: tutorial triggers,
	/// base update, HP bar, popup and fader updates, drag-to-sell, snapping, counters, background
	/// sync and the one-time login and rating prompts.
	/// </summary>
	public override void OnUpdate()
	{

		// The popups are checked in a fixed order (upgrade, info, shield), so if several are
		// active, only the first one found is served this frame.
		if(m_PopupUpgrade != null && m_PopupUpgrade.IsActive())
		{
			//render
			m_ElemPopupUpgradeRoot.ScreenUpdate();
			m_ElemPopupUpgradeRoot.ScreenPostUpdate(null);

			//fadeIn
			m_PopupUpgrade.Update(CUtils.DeltaTime);

			//do nothing else if popup is open (e.g. not adding fortress energy, as can click through popup with this)
			return;
		}
		if(m_PopupInfo != null && m_PopupInfo.IsActive())
		{
			//render
			m_ElemPopupInfoRoot.ScreenUpdate();
			m_ElemPopupInfoRoot.ScreenPostUpdate(null);
			
			//fadeIn
			m_PopupInfo.Update(CUtils.DeltaTime);
			
			//do nothing else if popup is open (e.g. not adding fortress energy, as can click through popup with this)
			return;
		}
		if(m_PopupInfoShield != null && m_PopupInfoShield.IsActive())
		{
			m_ElemPopupInfoShieldRoot.ScreenUpdate();
			m_ElemPopupInfoShieldRoot.ScreenPostUpdate(null);
			
			//fadeIn
			m_PopupInfoShield.Update(CUtils.DeltaTime);
			
			//do nothing else if popup is open (e.g. not adding fortress energy, as can click through popup with this)
			return;
		}

		// Fires once, after the bottom container has fully faded in while in EditScreen. Opening
		// the editor again later in the session does not fire it again.
		if (m_EditorVisibleTutorialEventSend == false && m_FCBottomContainer != null && m_FCBottomContainer.IsFadedIn() && m_Mode == EMode.EditScreen)
		{
			CCCTutorialManager.ActivateTrigger("#EDITOR_FULLY_VISIBLE#");
			m_EditorVisibleTutorialEventSend = true;
		}

		if (m_BuffbarVisibleTutorialEventSend == false && m_FCRightBar != null && m_FCRightBar.IsFadedIn() && m_Mode == EMode.EditScreen)
		{
			CCCTutorialManager.ActivateTrigger("#BUFFBAR_FULLY_VISIBLE#");
			m_BuffbarVisibleTutorialEventSend = true;
		}

		// The base update runs only when no modal popup is open, after the tutorial-trigger
		// checks.
		base.OnUpdate();

		this.UpdateHpFillbar();

		float fTimeDelta = CUtils.DeltaTime;

		if (this.m_Popup != null)
		{
			this.m_Popup.Update(fTimeDelta);
		}
		// These popups were found inactive above, yet each still gets an update every frame so its
		// fade state can advance.
		if(m_PopupUpgrade != null)
		{
			m_PopupUpgrade.Update(fTimeDelta);
		}
		if(m_PopupInfo != null)
		{
			m_PopupInfo.Update(fTimeDelta);
		}
		if(m_PopupInfoShield != null)
		{
			m_PopupInfoShield.Update(fTimeDelta);
		}
		// Re-applies the stored fade targets each frame, not directly. This is what lets the
		// category buttons change the panel positions simply by setting the two fields.
		if (m_FCLeftElementCount != null)
		{
			m_FCLeftElementCount.FadeTo(m_fElementCountPosition, false);
		}
		if (m_FCRightBar != null)
		{
			m_FCRightBar.FadeTo(m_fRightBarPosition, false);
		}

		// Thresholds on the normalised mouse y. Going below 0.1 enters sell-drag, and only going
		// above 0.2 leaves it. Between the two the current mode is kept, so small movements near
		// the edge do not toggle the mode back and forth.
		const float buttomContainerPart = 0.1f;
		const float sellContainerPart = 0.2f;
		if (Input.GetMouseButton(0))
		{
			if (m_Mode == EMode.Dragging)
			{
				Vector3 mousePos = CUnityUtils.GetMousePosNormalized();
				
				if (mousePos.y < buttomContainerPart && 
				    !CCCTutorialManager.IsBaseTutorialActiveStatic())
				{
					this.LockScrolling(true);
					// Scrolling is locked while in sell-drag. Sell-drag is never entered during
					// the base tutorial.
					this.ChangeMode(EMode.Dragging_Sell, false);
				}
				
			}
			
			else if (m_Mode == EMode.Dragging_Sell)
			{
				Vector3 mousePos = CUnityUtils.GetMousePosNormalized();
				
				// Leaving the sell zone returns to ordinary dragging but keeps scrolling locked
				// until the mouse button is released.
				if (mousePos.y > sellContainerPart)
				{
					this.ChangeMode(EMode.Dragging, false);
				}
			}
		}
		else
		{
			// Any frame without the left button held unlocks scrolling, whatever the mode.
			this.LockScrolling(false);
		}

		// Snapping is off while the pointer is over the scroll-area container, except during the
		// base tutorial, when it always stays on.
		if( m_ScollAreaContainer.HitTest(Input.mousePosition) && 
			!CCCTutorialManager.IsBaseTutorialActiveStatic())
		{
			CCCFortressEditorManager.Instance.ActiveSnapping = false;
		}
		else
		{
			CCCFortressEditorManager.Instance.ActiveSnapping = true;
		}

		
		this.UpdateAchievementCounter();
		this.UpdateAttackReportButton();

		// Background movement
		CCCMenuBackground bglogic = CCCMenuBackground.Instance;
		if (bglogic != null)
		{
			// The anchor's y is clamped to [-384, 0] and mapped to the fortress y as y / 3.84 +
			// 36. Example: -384 becomes -64 (the y passed in SetupManagers) and 0 becomes 36.
			Vector3 position = m_BackgroundAnchor.transform.position;
			position.y = Mathf.Clamp(position.y, -384.0f, 0.0f);

			// The background's "GuiNull" element is found once and cached.
			if (m_BGGuiNull == null)
			{
				m_BGGuiNull = bglogic.FindElement("GuiNull");
			}

			m_BGGuiNull.transform.position = position;
			CCCFortressEditorManager.Instance.SetFortressPosition(new Vector2(position.x, position.y / 3.84f + 36.0f));
		}

		if (this.m_GuiMessageSystem != null)
		{
			m_GuiMessageSystem.UpdateEditorGuiMessage();
		}

		// Check if we can show daily login popup
		if (!m_bCheckedDailyLogin && CCCLoginManager.Instance != null && CCCLoginManager.Instance.GetState() == CCELoginState.LOGGED_IN && 
			CConnectionManager.Instance != null && CConnectionManager.Instance.IsConnected() && CCCTutorialManager.Instance != null && 
			CCCTutorialManager.Instance.IsBaseTutorialActive() == false && CTimeManager.Instance != null && CTimeManager.IsTimeAvailalbe() && 
			CLogicManager.Instance != null && CLogicManager.Instance.NumExclusiveLogics == 0 &&
			m_bDailyLoginOffsetFrames-- <= 0)
		{
			// Reaching this point needs login, connection, no base tutorial, server time and no
			// exclusive logic. The frame counter is post-decremented only when all of these hold,
			// so the block first runs on the 26th qualifying frame. During the countdown the whole
			// condition is false, so the else branch below (the app-rating check) runs instead.
			CCCPopupTutorial tutorialPopup = CLogicManager.Instance.GetLogic<CCCPopupTutorial>();
			if (tutorialPopup == null || tutorialPopup.GuiScreens.Count == 0 || tutorialPopup.GuiScreens[0] == null || tutorialPopup.GuiScreens[0].GuiCamera == null)
			{
				DateTime now = CTimeManager.GetToday();
				TimeSpan diff = now.Subtract(CCCMemoryDB.DailyLoginDate);
				// Only whole days count. Example: a gap of 23 hours gives 0 days, so no reward
				// popup is shown and the stored date is not moved.
				if (diff.Days > 0)
				{
					++CCCMemoryDB.DailyLoginCount;
					// The login streak runs from 1 to 30 and then starts again at 1.
					if (CCCMemoryDB.DailyLoginCount > 30)
					{
						CCCMemoryDB.DailyLoginCount = 1;
					}
					CCCMemoryDB.DailyLoginDate = now;
					CCCMemoryDB.Dirty |= DirtyFlags.TutorialData;
					CDralaviaDebug.Log("DailyLogin: " + diff.Days + " current DailyLoginCount:" + CCCMemoryDB.DailyLoginCount);
					CLogicManager.Instance.AddLogicExclusive<CCCPopupDailyLogin>(new CCCPopupDailyLoginParams(CCCMemoryDB.DailyLoginCount));
				}
				// Marked as checked only when no tutorial popup is on screen. If one is showing,
				// the check repeats on later frames.
				m_bCheckedDailyLogin = true;
			}
		}
		//otherwise login and other popups have priority
		else
		{
			// Check if we can show app rating popup
			if (!m_bCheckedAppRating && CCCMemoryDB.AppRatingActive &&
				CGameManager.Instance.LocalPlayer.Level >= CCCBaseConfiguration.Instance.AppRatingPlayerLevel
				&& CCCLoginManager.Instance != null && CCCLoginManager.Instance.GetState() == CCELoginState.LOGGED_IN &&
				CConnectionManager.Instance != null && CConnectionManager.Instance.IsConnected() && CCCTutorialManager.Instance != null &&
				CCCTutorialManager.Instance.IsBaseTutorialActive() == false && CTimeManager.Instance != null && CTimeManager.IsTimeAvailalbe() &&
				CLogicManager.Instance != null && CLogicManager.Instance.NumExclusiveLogics == 0 )
			{
				// This counter only counts down while the rating conditions hold, and it is
				// separate from the daily-login one.
				if (m_bAppRatingOffsetFrames-- <= 0)
				{
					CCCPopupTutorial tutorialPopup = CLogicManager.Instance.GetLogic<CCCPopupTutorial>();
					if (tutorialPopup == null || tutorialPopup.GuiScreens.Count == 0 || tutorialPopup.GuiScreens[0] == null || tutorialPopup.GuiScreens[0].GuiCamera == null)
					{
						DateTime now = CTimeManager.GetToday();
						TimeSpan diff = now.Subtract(CCCMemoryDB.AppRatingDate);
						// The prompt is shown once at least AppRatingReminderHours have passed
						// since the stored rating date. Showing it resets that date.
						if (diff.TotalHours >= CCCBaseConfiguration.Instance.AppRatingReminderHours)
						{
							CCCMemoryDB.AppRatingDate = now;
							CCCMemoryDB.Dirty |= DirtyFlags.TutorialData;
							CLogicManager.Instance.AddLogicExclusive<CCCPopupAppRating>();
						}
						// Marked as checked even when too little time has passed, so the rating
						// check runs at most once per editor session once it gets past the frame
						// delay and the tutorial-popup check.
						m_bCheckedAppRating = true;
					}
				}
			}
		}

		//Debug daily login popup if in editor
		if (CDralaviaAppInfo.IsInEditor() && Input.GetKeyDown(KeyCode.D))
		{
			this.DebugDailyPopup();
		}
		//Debug rating popup if in editor
		else if (CDralaviaAppInfo.IsInEditor() && Input.GetKeyDown(KeyCode.R))
		{
			this.DebugRatingPopup();
		}
		
	}
	
	/// <summary>
	/// Forces the daily-login popup under the same login, connection, tutorial and logic checks,
	/// but without the frame delay or the day comparison. The count still advances and wraps after
	/// 30.
	/// </summary>
	internal void DebugDailyPopup()
	{
		if (CCCLoginManager.Instance != null && CCCLoginManager.Instance.GetState() == CCELoginState.LOGGED_IN && 
		    CConnectionManager.Instance != null && CConnectionManager.Instance.IsConnected() && CCCTutorialManager.Instance != null && 
		    CCCTutorialManager.Instance.IsBaseTutorialActive() == false && CTimeManager.Instance != null && CTimeManager.IsTimeAvailalbe() && 
		    CLogicManager.Instance != null && CLogicManager.Instance.NumExclusiveLogics == 0)
		{
			CCCPopupTutorial tutorialPopup = CLogicManager.Instance.GetLogic<CCCPopupTutorial>();
			if (tutorialPopup == null || tutorialPopup.GuiScreens.Count == 0 || tutorialPopup.GuiScreens[0] == null || tutorialPopup.GuiScreens[0].GuiCamera == null)
			{								
				++CCCMemoryDB.DailyLoginCount;
				if (CCCMemoryDB.DailyLoginCount > 30) 
				{
					CCCMemoryDB.DailyLoginCount = 1;
				}
				CCCMemoryDB.DailyLoginDate = CTimeManager.GetToday();
				CCCMemoryDB.Dirty |= DirtyFlags.TutorialData;
				CLogicManager.Instance.AddLogicExclusive<CCCPopupDailyLogin>(new CCCPopupDailyLoginParams(CCCMemoryDB.DailyLoginCount));
			}
		}
	}
	
	/// <summary>
	/// Forces the app-rating popup under the same guards, without the level, flag, delay or time
	/// checks, and without updating the stored rating date.
	/// </summary>
	internal void DebugRatingPopup()
	{
		if (CCCLoginManager.Instance != null && CCCLoginManager.Instance.GetState() == CCELoginState.LOGGED_IN && 
		    CConnectionManager.Instance != null && CConnectionManager.Instance.IsConnected() && CCCTutorialManager.Instance != null && 
		    CCCTutorialManager.Instance.IsBaseTutorialActive() == false && CTimeManager.Instance != null && CTimeManager.IsTimeAvailalbe() && 
		    CLogicManager.Instance != null && CLogicManager.Instance.NumExclusiveLogics == 0 )
		{
			CCCPopupTutorial tutorialPopup = CLogicManager.Instance.GetLogic<CCCPopupTutorial>();
			if (tutorialPopup == null || tutorialPopup.GuiScreens.Count == 0 || tutorialPopup.GuiScreens[0] == null || tutorialPopup.GuiScreens[0].GuiCamera == null)
			{								
				CLogicManager.Instance.AddLogicExclusive<CCCPopupAppRating>();
			}
		}
	}
	

	
	//late updates
	public override void PostUpdate()
	{
		base.PostUpdate();

		// While the counter set by ActiveManualUpdate is positive, each PostUpdate runs one extra
		// OnUpdate and counts down.
		if (m_iManualUpdate > 0)
		{
			OnUpdate();
			--m_iManualUpdate;
		}
	}
	
	/// <summary>
	/// Requests that many extra OnUpdate passes, one per PostUpdate. A new call replaces any count
	/// still remaining.
	/// </summary>
	public void ActiveManualUpdate(int _numFrames)
	{
		m_iManualUpdate = _numFrames;
	}
	
	/// <summary>
	/// Collects the inventory collections for one category into a new array, filtered and then
	/// sorted with CompareByCategory. An unknown category such as EOL returns an empty array.
	/// </summary>
	private CCCInventoryCollection[] GetInventoryForCategory(ECategory _eCatFilter)
	{
		List<CCCInventoryCollection> FilteredInventory = new List<CCCInventoryCollection>(64);
		CCCInventoryCollection[] kTestArray;

		switch (_eCatFilter)
		{
			case ECategory.Walls:
			{
				// The index passed to the collection getters runs only 0 normally, and 0 to 2 when
				// ShowAllItemsInInventory is set.
				for (int i = 0; i < (ShowAllItemsInInventory?3:1); i++)
				{
					kTestArray = CCCInventoryManager.Instance.GetHolderWallDefenseCollections(i);
					for (int j = 0; j < kTestArray.Length; j++)
					{
						CCCInventoryComponentCollection invComp = (CCCInventoryComponentCollection)kTestArray[j];
						if (ShowAllItemsInInventory ||
						    (invComp.Component.StageDef == 0 && invComp.Component.StageOff == 0 && 
							 invComp.Component.Faction == CGameManager.Instance.LocalPlayerCurrentFaction &&
						     kTestArray[j].ShopItem != null && kTestArray[j].ShopItem.RequiredLevel >= 0))
						{
							//Clutter breaks the selection of fortresses with components in editor
							if( !CCCGlobals.bEditorShowSpecialRooms && (invComp.Component.Category == ComponentCategory.ClutterMovable ||
							    invComp.Component.Category == ComponentCategory.ClutterStatic) )
								continue;

							FilteredInventory.Add(invComp);
						}
					}
					// Core pieces only ever appear when everything is shown. Inside this branch
					// the filter is always true, so only the width check below selects them.
					if(ShowAllItemsInInventory)
					{
						kTestArray = CCCInventoryManager.Instance.GetCoreCollections(i);
						for (int j = 0; j < kTestArray.Length; j++)
						{
							CCCInventoryComponentCollection invComp = (CCCInventoryComponentCollection)kTestArray[j];
							if (ShowAllItemsInInventory ||
								(invComp.Component.StageDef == 0 && invComp.Component.StageOff == 0 && 
								 invComp.Component.Faction == CGameManager.Instance.LocalPlayerCurrentFaction &&
								 kTestArray[j].ShopItem != null && kTestArray[j].ShopItem.RequiredLevel >= 0))
							{
								CCCEditableComponent editCompData = CCCEditableComponent.Manager.GetById(invComp.StaticId);
								
								var config = CCCFortressManager.Instance.GetFullComponent(editCompData);
								var coreWidth = CCCFortressManager.Instance.GetCoreWidth(config);
								
								// Only cores whose computed width is exactly 5 are listed.
								if(coreWidth == 5)
								{
									FilteredInventory.Add(invComp);
								}
							}
						}
					}
				}
				
				break;
			}
			case ECategory.Weapons:
			{
				for (int i = 0; i < (ShowAllItemsInInventory?3:1); i++)
				{
					kTestArray = CCCInventoryManager.Instance.GetWeaponCollections(i);
					for (int j = 0; j < kTestArray.Length; j++)
					{
						CCCInventoryComponentCollection invComp = (CCCInventoryComponentCollection)kTestArray[j];
						if (ShowAllItemsInInventory ||
						    (invComp.Component.StageDef == 0 && invComp.Component.StageOff == 0 && 
						    invComp.Component.Faction == CGameManager.Instance.LocalPlayerCurrentFaction &&
							kTestArray[j].ShopItem != null && kTestArray[j].ShopItem.RequiredLevel >= 0))
						{
							FilteredInventory.Add(invComp);
						}
					}
				}
				break;
			}
				
			case ECategory.Decoration:
			{
				// Decorations use index 0 only and have no stage filter. Shield-mode objects are
				// excluded because they share these collections.
				kTestArray = CCCInventoryManager.Instance.GetVanityItemCollections(0);
				for (int j = 0; j < kTestArray.Length; j++)
				{
					//PowerupItems have extra variable, because of a collision with shield modes (they use same Vanity item XMLs).
					//PowerUp items do not have ShopItem and will not be added to editable components
					if(kTestArray[j].Faction == CGameManager.Instance.LocalPlayerCurrentFaction 
					   && kTestArray[j].ShopItem != null && kTestArray[j].ShopItem.RequiredLevel >= 0 
					   && !CGameManager.IsShieldModeObject(kTestArray[j].StaticId))
					{
						FilteredInventory.Add(kTestArray[j]);
					}
				}
				break;
			}
				
			case ECategory.Specials:
			{
				kTestArray = CCCInventoryManager.Instance.GetBuffCollections();
				for (int j = 0; j < kTestArray.Length; j++)
				{
					// Buffs whose game object name contains "Mun" are left out of the Specials
					// list.
					if(kTestArray[j].ShopItem != null && 
					   kTestArray[j].ShopItem.RequiredLevel >= 0 && !kTestArray[j].GameObjectName.Contains("Mun"))
					{
						FilteredInventory.Add(kTestArray[j]);
					}
				}
				break;
			}

		}
		
		// Sorted before the widgets are created, so the on-screen order follows CompareByCategory.
		FilteredInventory.Sort(CompareByCategory);
		
		return FilteredInventory.ToArray();
	}
	
	/// <summary>
	/// Orders collections for display by level requirement (lower first), then editable component
	/// category (lower first), then ammo category for two weapons, then Flags (higher first), then
	/// premium cost (lower first). It returns 0 only when all of these tie.
	/// </summary>
	public static int CompareByCategory(CCCInventoryCollection x, CCCInventoryCollection y)
	{
		int reqX = x.GetLevelRequirement();
		int reqY = y.GetLevelRequirement();
		if (reqX > reqY)
		{
			return +1;
		}
		if (reqX < reqY)
		{
			return -1;
		}
		
		// If either id has no editable component, the category, ammo and flag keys are skipped and
		// the comparison falls through to price.
		CCCEditableComponent editableX = CCCEditableComponent.Manager.GetById(x.StaticId);
		CCCEditableComponent editableY = CCCEditableComponent.Manager.GetById(y.StaticId);
		if (editableX != null && editableY != null)
		{
			//sort defenses > weapons > decoration
			if(editableX.Category < editableY.Category)
			{
				return -1;
			}
			if(editableX.Category > editableY.Category)
			{
				return +1;
			}
			//sort by ammo category for weapons
			if(editableX.Category == ComponentCategory.Weapon && editableY.Category == ComponentCategory.Weapon)
			{
				if(editableX.AmmoCategory < editableY.AmmoCategory)
				{
					return -1;
				}
				else if (editableX.AmmoCategory > editableY.AmmoCategory)
				{
					return +1;
				}
			}
			// Note the reversed direction here. A larger Flags value sorts earlier.
			if (editableX.Flags > editableY.Flags)
			{
				return -1;
			}
			if (editableX.Flags < editableY.Flags)
			{
				return +1;
			}
			
		}
		
		// Reading PremiumCost requires both collections to have a ShopItem.
		int costsX = x.ShopItem.PremiumCost;
		int costsY = y.ShopItem.PremiumCost;
		if (costsX > costsY)
		{
			return +1;
		}
		if (costsX < costsY)
		{
			return -1;
		}
		
		return 0;
	}
	
	/// <summary>
	/// For each GUI screen that contains "ScrollBase", uses that object as the Weapons scroll area
	/// and clones it three times for the other categories. It then fills each one with its filtered
	/// inventory. The clones are made before any items are added, so each starts empty.
	/// </summary>
	private void CreateCompleteInventory()
	{
		m_CategoryRoots = new CCMonoBehaviour.CCCGuiScrollArea[4];
		foreach (CGuiScreen screen in GuiScreens)
		{
			if (screen != null && screen.gameObject != null && screen.gameObject.transform != null)
			{
				// Screens without a scroll-area template are skipped.
				GameObject scrollAreaPfb = CUnityUtils.FindGameObject(screen.gameObject, "ScrollBase");
				if (scrollAreaPfb == null)
				{
					continue;
				}

				m_ScollAreaContainer = FindElement("ScollAreaContainer");
				// Slot 0 is the template itself. Slots 1 to 3 are clones under the same parent at
				// local origin, so all four overlap and ChangeCategory shows only one of them.
				m_CategoryRoots[0] = scrollAreaPfb.GetComponent<CCMonoBehaviour.CCCGuiScrollArea>();
				for (int i = 1; i < 4; ++i)
				{
					GameObject cloned = GameObject.Instantiate(scrollAreaPfb) as GameObject;
					cloned.transform.parent = scrollAreaPfb.transform.parent;
					cloned.transform.localPosition = new Vector3(0f, 0f, 0f);
					m_CategoryRoots[i] = cloned.GetComponent<CCMonoBehaviour.CCCGuiScrollArea>();
				}

				// The loop index is cast to ECategory, which ties slot i to the enum value i (0
				// Weapons, 1 Walls, 2 Decoration, 3 Specials).
				for (int i = 0; i < 4; ++i)
				{
					CCCInventoryCollection[] inventoryForCurrentCategory = GetInventoryForCategory((ECategory)i);
					CreateInventory(screen, m_CategoryRoots[i], inventoryForCurrentCategory);
				}
			}
		}
	}

	/// <summary>
	/// Turns the scroll area's single "GUIElement_ItemContainer" into one widget per inventory
	/// entry. It clears leftovers, clones the template for entries 1 onward, lays them out in a
	/// row, initialises them and sets up scrolling. Every created widget is added to
	/// m_InventoryItems.
	/// </summary>
	private void CreateInventory(CGuiScreen _Screen, CCMonoBehaviour.CCCGuiScrollArea _ScrollArea, CCCInventoryCollection[] _Inventory)
	{
		GameObject goItemContainer = CUnityUtils.FindGameObjectRelaxed(_ScrollArea.gameObject, "GUIElement_ItemContainer");
		GameObject goItemContainerRoot = CUnityUtils.FindGameObjectRelaxed(_ScrollArea.gameObject, "ScrolledElements");
		
		if(goItemContainerRoot != null)
		{
			// The scrolled content is reset to local origin so each list starts scrolled to its
			// beginning.
			goItemContainerRoot.transform.localPosition = Vector3.zero;
		}
		
		if(goItemContainer != null)
		{ 

			if(goItemContainer.transform.parent.childCount > 1)
			{
				int childCount = goItemContainer.transform.parent.GetChildCount();
				// Removes siblings from the last index down to 1, skipping the template. Going
				// backwards keeps the remaining indices valid while destroying. The child at index
				// 0 is never removed.
				for(int i = childCount-1; i > 0; --i)
				{
					GameObject go = goItemContainer.transform.parent.GetChild(i).gameObject;
					if(go != goItemContainer)
					{
						UnityEngine.Object.DestroyImmediate(go);
					}
				}
			}

			//hotfix: destroy all remaining components, as it would just render the last one
			CComponentSetup[] getAllRemainingComponentSetups =  goItemContainer.GetComponentsInChildren<CComponentSetup>();
			if(getAllRemainingComponentSetups != null && getAllRemainingComponentSetups.Length > 0)
			{
				foreach(CComponentSetup remainingComponentSetup in getAllRemainingComponentSetups)
				{
					UnityEngine.Object.DestroyImmediate(remainingComponentSetup.gameObject);
				}
			}
			
			goItemContainer.transform.localPosition = Vector3.zero;
			
			if (_Inventory.Length > 0)
			{
				// The template widget doubles as the first item, so an inventory of n entries
				// creates only n - 1 copies.
				CCMonoBehaviour.CCCEditorItem firstItem = goItemContainer.GetComponent<CCMonoBehaviour.CCCEditorItem>();
				m_InventoryItems.Add(firstItem);
				// The copies are instantiated before the template is initialised with entry 0, so
				// each copy starts from the template's own state.
				for (int i = 1; i < _Inventory.Length; i++)
				{
					GameObject NewItem = GameObject.Instantiate(goItemContainer, goItemContainer.transform.localPosition + Vector3.zero, Quaternion.identity) as GameObject;
					CCMonoBehaviour.CCCEditorItem oitem = NewItem.GetComponent<CCMonoBehaviour.CCCEditorItem>();
					NewItem.transform.parent = goItemContainer.transform.parent;
					// Items are spaced by the widget width. Example: with Size.x = 120, entry 3
					// sits at x = 360 from the template.
					NewItem.transform.localPosition = goItemContainer.transform.localPosition + new Vector3(oitem.Size.x * i, 0, 0);
					oitem.Init(this, _Screen, _Inventory[i]);
					ShowGiftButton(NewItem, _Inventory[i]);
					m_InventoryItems.Add(oitem);
				}
				
				// The first item is initialised last, after all copies have been cloned from it.
				firstItem.Init(this, _Screen, _Inventory[0]);
				ShowGiftButton(goItemContainer, _Inventory[0]);
				
				_ScrollArea.Init();
				_ScrollArea.ReferenceItem = firstItem;
			}
			else
			{
				_ScrollArea.Init();
			}
			
			CCMonoBehaviour.CCCEditorItem item = goItemContainer.GetComponent<CCMonoBehaviour.CCCEditorItem>();
			// Snapping works only on the vertical axis, in steps of one item height. This step
			// runs for empty lists too and reads the template's size.
			_ScrollArea.SetSnapDimensions(new Vector2(0f, item.Size.y));
			
			// Keeps the first scroll area filled, which is category 0 (Weapons).
			if(m_ScrollArea == null)
			{
				m_ScrollArea = _ScrollArea;
			}
			
		}
	}
	
	public void ShowGiftButton(GameObject _item, CCCInventoryCollection _inventoryCollection)
	{
	}
	
	/// <summary>
	/// Asks the fortress manager to save. On failure it opens an "InvalidConfiguration" OK
	/// requester and returns false, and the caller then stays in the editor.
	/// </summary>
	private bool SaveData()
	{
		if( !CCCFortressEditorManager.Instance.SaveConfiguration() )
		{
			CCCPopupRequesterParams requesterParams = new CCCPopupRequesterParams();
			requesterParams.m_PopupMessage = "(DummyRequester)\nInvalid fortress configuration!";
			requesterParams.m_PopupOK = "OK";
			requesterParams.m_PopupCancel = string.Empty;
			requesterParams.m_Identifier = "InvalidConfiguration";
			CLogicManager.Instance.AddLogicExclusive<CCCPopupRequester>(requesterParams);
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Handles release events. Identifiers are matched exactly, or by substring for the editor,
	/// leaderboard and options buttons, and the first match in order wins.
	/// </summary>
	public override void OnGuiButtonReleased(CGuiButton _Button, string _EventIdentifier)
	{
		if (_EventIdentifier == "BtnRepairAll")
		{
			int price_nocoins, price_coins;
			// The repair-all request is offered only when the manager reports a repair cost. The
			// confirmed result comes back as m_IdentResultRepairAll in OnChildLogicRemoved.
			if (CCCFortressEditorManager.Instance.GetRepairAllItemsCost(out price_nocoins, out price_coins))
			{
				CCCPopupCurrencyRequest.ShowInfoCurrency(m_IdentResultRepairAll, CCCPopupCurrencyRequest.PopupCurrencyType.repair, true, price_coins, price_nocoins);
			}
		}
		else if (_EventIdentifier == "BtnBack")
		{
			ChangeMode(EMode.CastleScreen, false);
		}
		else if (_EventIdentifier.Contains("BtnEditor"))
		{
			if( (object)CCCTutorialManager.Instance != null && CCCTutorialManager.Instance.IsBaseTutorialActive() )
			{
				CCCKPIManager.Instance.AddFunnel(CGameManager.Instance.LocalPlayer, FunnelEvent.Tutorial_OpensEditor);
			}

			ChangeMode(EMode.EditScreen, false);
			
			CGoogleAnalyticsManager.LogScreen("BaumenuOpen");
		}
		else if (_EventIdentifier.Contains("BtnLeaderboards"))
		{
			CLogicManager.Instance.AddLogicExclusive<CCCMenuLeaderBoards>();
		}
		else if (_EventIdentifier.Contains("BtnOptions"))
		{
            CLogicManager.Instance.AddLogicExclusive<CCCMenuSettings>();
        }
		else if (_EventIdentifier == "BtnStartBattle")
		{
			// If the castle is damaged (factor below 0.999) and the "#CASTLE_DAMAGED#" trigger
			// fires, the tutorial takes over and the editor is not left this time.
			bool tutorialTriggered = false;
			float fHpFactor = CCCFortressEditorManager.Instance.GetTotalHpFactor();
			if (fHpFactor < 0.999f)
			{
				tutorialTriggered = CCCTutorialManager.ActivateTrigger("#CASTLE_DAMAGED#");
			}

			if (!tutorialTriggered)
			{
				TryLeaveEditor();
			}
		}
		else if (_EventIdentifier == "BtnAchievements")
		{
			CLogicParams popupParams = new CLogicParams();
			popupParams.m_Identifier = "PopupAchievement";
			CLogicManager.Instance.AddLogicExclusive<CCCMenuAchievements>(popupParams);
		}
		else if (_EventIdentifier == "BtnReport")
		{
			CLogicParams popupParams = new CLogicParams();
			popupParams.m_Identifier = "PopupReport";
			CLogicManager.Instance.AddLogicExclusive<CCCMenuAttackReport>(popupParams);
		}
		else if (_EventIdentifier == "BtnShieldCatapult")
		{
			PreSelectShieldMode(AmmoCategory.Catapult);
		}
		else if (_EventIdentifier == "BtnShieldDragon")
		{
			PreSelectShieldMode(AmmoCategory.Dragon);
		}
		else if (_EventIdentifier == "BtnShieldMage")
		{
			PreSelectShieldMode(AmmoCategory.Mage);
		}
		else if (_EventIdentifier == "BtnShieldNone")
		{
			PreSelectShieldMode(AmmoCategory.EOL);
		}
		else if (_EventIdentifier == "BtnAddBuff")
		{
			ChangeCategory(ECategory.Specials);
			ChangeMode(EMode.EditScreen, false);
		}
		else if (_EventIdentifier == "BtnShieldActivate")
		{
			ActivateSelectedShieldMode();
		}
		else if (_EventIdentifier == "BtnExitGame")
		{
			// The exit prompt is allowed only in castle view once the item container has fully
			// faded out.
			if (m_Mode == EMode.CastleScreen && m_FCBottomContainer.IsFadedOut())
			{
				CDralaviaDebug.Log("BtnExitGame pressed");
				ShowExitPopup();
			}
		}
		else if (_EventIdentifier == "BtnNews")
		{
			CLogicManager.Instance.AddLogicExclusive<CCCPopupNews>();
		}
	}

	/// <summary>
	/// m_ExitPopupEnabled stops a second exit prompt from opening until OnQuitPressed reports the
	/// answer.
	/// </summary>
	public void ShowExitPopup()
	{
		if (!m_ExitPopupEnabled)
		{
			m_ExitPopupEnabled = true;
			CCCMenuMainOld.ShowExitPopup(new System.Action<bool>(OnQuitPressed));
		}
	}

	/// <summary>
	/// Clears the guard before passing the answer on, so the prompt can be shown again if the
	/// player stays.
	/// </summary>
	private void OnQuitPressed(bool _Ok)
	{
		m_ExitPopupEnabled = false;
	
		CCCMenuMainOld.OnQuitPressed(_Ok);
	}

	/// <summary>
	/// Stores the chosen mode in the shield popup and re-activates it on its current target so its
	/// view reflects the choice. Nothing is applied to the fortress until
	/// ActivateSelectedShieldMode.
	/// </summary>
	public void PreSelectShieldMode(AmmoCategory _shieldMode)
	{
		if (m_PopupInfoShield != null)
		{
			m_PopupInfoShield.PreSelectShieldMode(_shieldMode);
			m_PopupInfoShield.Activate(m_PopupInfoShield.GetTargetObject());
		}
	}

	// Do the actual shield mode change
	public void ActivateSelectedShieldMode()
	{
		// Returns early when the component popup has no target. GetActiveComponent logs an error
		// in that case.
		CCCComponent activeComponent = GetActiveComponent();
		if (activeComponent == null)
		{
			return;
		}

		AmmoCategory currMode = CGameManager.GetShieldCategory(activeComponent.ComponentFull);
		// Only an actual change is sent to the fortress manager. The shield popup is then
		// refreshed for the new mode.
		if (currMode != PreSelectedShieldCategory)
		{
			CCCFortressEditorManager.Instance.SetShieldModeAmmoCategory(activeComponent.ComponentFull.PlayerComponentId, PreSelectedShieldCategory);
			if (m_PopupInfoShield != null)
			{
				m_PopupInfoShield.Activate(m_PopupInfoShield.GetTargetObject());
				m_PopupInfoShield.UpdateShieldModeButtons(activeComponent.ComponentFull);
			}
		}
	}

	/// <summary>
	/// Handles press events. Each category button sets its category, leaves plain dragging for
	/// EditScreen, and sets the fade targets OnUpdate applies: the counter at 1 for Weapons and
	/// Walls, the right bar at 1 only for Specials.
	/// </summary>
	public override void OnGuiButtonPressed(CGuiButton _Button, string _EventIdentifier)
	{
		if (_EventIdentifier == "BtnCategoryWeapons")
		{
			this.m_LastFilterButton = _Button;
			ChangeCategory(ECategory.Weapons);

			// Only plain Dragging switches. In sell-drag the mode stays as it is.
			if (m_Mode == EMode.Dragging)
			{
				ChangeMode(EMode.EditScreen, false);
			}


			this.m_fElementCountPosition = 1.0f;
			this.m_fRightBarPosition = 0.0f;
		}
		else if (_EventIdentifier == "BtnCategoryWalls")
		{
			this.m_LastFilterButton = _Button;
			ChangeCategory(ECategory.Walls);

			if (m_Mode == EMode.Dragging)
			{
				ChangeMode(EMode.EditScreen, false);
			}

			this.m_fElementCountPosition = 1.0f;
			this.m_fRightBarPosition = 0.0f;
		}
		else if (_EventIdentifier == "BtnCategoryDecoration")
		{
			this.m_LastFilterButton = _Button;
			ChangeCategory(ECategory.Decoration);

			if (m_Mode == EMode.Dragging)
			{
				ChangeMode(EMode.EditScreen, false);
			}

			this.m_fElementCountPosition = 0.0f;
			this.m_fRightBarPosition = 0.0f;
		}
		else if (_EventIdentifier == "BtnCategorySpecials")
		{
			this.m_LastFilterButton = _Button;
			ChangeCategory(ECategory.Specials);

			if (m_Mode == EMode.Dragging)
			{
				ChangeMode(EMode.EditScreen, false);
			}

			this.m_fElementCountPosition = 0.0f;
			this.m_fRightBarPosition = 1.0f;
		}
		else if (_EventIdentifier == "BtnUpgrade")
		{
			// The upgrade, info and shield popups open only from castle view, acting on the
			// component popup's current target.
			if (m_PopupUpgrade != null && m_Mode == EMode.CastleScreen)
			{
				m_PopupUpgrade.Activate(m_Popup.GetTargetObject());
			}
		}
		else if (_EventIdentifier == "BtnUpgradeBot")
		{
			//using popup
			CCCBuildOverTimeManager.ShowFinishRunningUpgradeRequester(m_Popup.GetTargetObject());
		}
		else if (_EventIdentifier == "BtnUpgradeClose")
		{
			m_PopupUpgrade.Deactivate();
			m_PopupUpgrade.SetTargetObject(null);
		}
		else if (_EventIdentifier == "BtnInfoClose")
		{
			m_PopupInfo.Deactivate();
			m_PopupInfo.SetTargetObject(null);
		}
		else if (_EventIdentifier == "BtnInfoShieldClose" ||
				_EventIdentifier == "BtnInfoShieldOk")
		{
			m_PopupInfoShield.Deactivate();
			m_PopupInfoShield.SetTargetObject(null);
		}
		else if (_EventIdentifier == "BtnUpgradeUpgrade")
		{
			this.UpgradeActiveComponent();
		}
		else if (_EventIdentifier == "BtnUpgradeQuick")
		{
			CCCBuildOverTimeManager.ShowInstantUpgradeRequester(m_Popup.GetTargetObject());
		}
		else if (_EventIdentifier == "BtnRepair")
		{
            // Step one of repair. The pre-check only gathers prices and the name, and the currency
            // popup asks for confirmation. The repair itself runs in RepairActiveComponent(false)
            // when "PopupRepairPrice" returns OK in OnChildLogicRemoved.
            CCCGuiEditor.RepairInfo ri = RepairActiveComponent(true);
            if (ri != null)
            {
                // The popup shows only the ingame price (m_PriceVC). The headline and message are
                // localised texts formatted with the component name.
                CCCPopupCurrencyRequest request = CLogicManager.Instance.AddLogicExclusive<CCCPopupCurrencyRequest>(new CCCPopupCurrencyParams()
                {
                    m_bShowCancel = true,
                    m_bShowOK = true,
                    m_bShowVC = true,
                    m_bShowRC = false,
                    m_iVC = ri.m_PriceVC,
                    m_Identifier = "PopupRepairPrice",
                    m_PopupHeadline = CDralaviaLocaManager.GetInstance().Get (198, ri.m_ComponentName),
                    m_PopupMessage = CDralaviaLocaManager.GetInstance().Get (199, ri.m_ComponentName)
                });
            }
		}
		else if (_EventIdentifier == "BtnInfo")
		{
			if (m_PopupInfo != null && m_Mode == EMode.CastleScreen)
			{
				OpenInfoPopup(m_Popup.GetTargetObject(), false);
			}
		}
		else if (_EventIdentifier == "BtnSell")
		{
			if (m_Popup != null)
			{
				// Selling needs a popup target. Pieces in a running build-over-time process open
				// the cancel requester instead. Power-ups are not sold: they are detached, removed
				// from the editor and deselected, and a message is shown.
				CCCFortressEditorObjectMovable target = m_Popup.GetTargetObject();
				if (target != null)
				{
					//BoT - don't allow selling while in progress
					if (!CCCBuildOverTimeManager.Instance.IsComponentInProcess(target.ComponentScript.ComponentFull.PlayerComponentId))
					{
						//PowerUps cant be sold through the editor UI
						if (target.ComponentScript.ComponentFull.Category != ComponentCategory.PowerUp)
						{
							CCCFortressEditorManager.Instance.TrySellObject(target);
						}
						else
						{
							if (m_GuiMessageSystem != null)
							{
								m_GuiMessageSystem.ShowEditorGuiMessage(CDralaviaLocaManager.GetInstance().Get(43));
							}
							target.RemoveFromAnchorPoint();
							CCCFortressEditorManager.Instance.RemoveEditorObject(target, false, false);
							DeselectTargetFortressComponent();
						}
					}
					//when in progress, show info for cancelation
					else
					{
						CCCBuildOverTimeManager.ShowCancelUpgradeRequester();
					}
				}
			}
		}
		else if (_EventIdentifier == "BtnShield")
		{
			if (m_PopupInfoShield != null && m_Mode == EMode.CastleScreen)
			{
				// The shield popup opens with the target's current shield category preselected, so
				// confirming without changes does nothing.
				m_PopupInfoShield.PreSelectShieldMode(CGameManager.GetShieldCategory(m_Popup.GetTargetObject().ComponentScript.ComponentFull));
				m_PopupInfoShield.Activate(m_Popup.GetTargetObject());
			}
		}
	}
	
	/// <summary>
	/// Refreshes the upgrade view and the menu, starts the upgrade process for the popup target,
	/// closes the upgrade popup, and then rebuilds the component popup's buttons for the new state.
	/// </summary>
	public void UpgradeActiveComponent()
	{
		m_PopupUpgrade.UpdateView();
		CCCEditorPopup.UpdateMenu();

		CCCBuildOverTimeManager.Instance.StartUpgradeProcess(m_Popup.GetTargetObject(), true);

		UpgradeSucceeded();
		
		UpdateComponentPopup();
	}
	
	//gets active component, but not only shield
	public CCCComponent GetActiveComponent()
	{
		// Returns null and logs an error when there is no popup or it has no target. Callers that
		// read members of the result straight away need a target to be present.
		if (m_Popup == null || m_Popup.GetTargetObject() == null)
		{
			CDralaviaDebug.LogError("GetActiveComponent: target object is null");
			return null;
		}
		return m_Popup.GetTargetObject().ComponentScript;
	}

	/// <summary>
	/// With _PreCheck true it only returns both repair prices and the localised component name.
	/// With false it repairs if CheckBuyConditions accepts the prices, or else saves a pending
	/// RepairComponent buy action. That path then refreshes the popup buttons and the HP bar.
	/// </summary>
	public RepairInfo RepairActiveComponent(bool _PreCheck)
	{
        RepairInfo repairInfo = null;
		CCCFullComponent fullComponent = GetActiveComponent().ComponentFull;

		if (fullComponent != null)
		{
			CCCBaseComponent activeBaseComponent = fullComponent.Base;
			CCCBasePlayerComponent activePlayerComponent = m_Popup.GetTargetObject().ComponentScript.ComponentFull.PlayerComponent;

			CCCInventoryCollection inventory = CCCInventoryManager.Instance.GetCollection(GeneralobjectCategory.CastleParts, activeBaseComponent.Id);

			RepairInfo ri = new RepairInfo();
            // Both prices come from the inventory collection found by the base component id in the
            // CastleParts category.
            int priceRC = inventory.GetRepairCostsPremium();
            int priceVC = inventory.GetRepairCostsIngame();
            ri.m_PriceRC = priceRC;
            ri.m_PriceVC = priceVC;
            repairInfo = ri;
            ri.m_ComponentName = CDralaviaLocaManager.GetInstance().Get(inventory.ShopItem.SpecialTextId);

            // Returning here skips the purchase, the button refresh and the HP update. Only the
            // gathered info is returned.
            if (_PreCheck)
		    {
		        return repairInfo;
		    }

			// The repair targets the player component id of the popup target. A mismatch with the
			// full component's id is only logged.
			if (activeBaseComponent != null && CGameManager.Instance.CheckBuyConditions(
				priceRC,
				priceVC))
			{
				inventory.CheckForDefectItems();
				if (fullComponent.PlayerComponentId != activePlayerComponent.Id)
				{
                    CDralaviaDebug.LogWarning("PlayercomponentId differs!");
				}
				inventory.RepairItem(activePlayerComponent.Id);
			}
			else
			{
				// Records the pending repair so it can continue after a currency conversion.
				CGameManager.SetBuyActionSavedForConvertResult(BuyItemType.RepairComponent);
			}
		}
		else
		{
            CDralaviaDebug.LogError("Repair not possible, fullComp == null!");
		}

		// Buttons and the HP bar are refreshed after both outcomes, because the damage state may
		// have changed.
		if (m_Popup != null)
		{
			m_Popup.SetupButtons();
		}
		this.UpdateHpFillbar();
        return repairInfo;
    }
	
	/// <summary>
	/// Leaves only when no standalone pieces are left, energy is available and the fortress saves.
	/// Because of short-circuiting, SaveData runs only after CheckEnergy passes.
	/// </summary>
	private void TryLeaveEditor()
	{
		// Standalone pieces block leaving, and the manager's dialog explains the invalid
		// configuration.
		if (CCCFortressEditorManager.Instance != null && CCCFortressEditorManager.Instance.StandaloneObjects != null && CCCFortressEditorManager.Instance.StandaloneObjects.Count > 0)
		{
			CCCFortressEditorManager.Instance.ShowInvalidFortressConfigurationDialog();
		}
		else if (CCCEnergyManager.Instance.CheckEnergy() && this.SaveData())
		{
			
			// Registered objects are destroyed before the logic switch so they do not carry over
			// past the editor.
			removeDestroyables();
			this.LeaveEditor();
		}
	}
	
	/// <summary>
	/// Registers an object to destroy when leaving through TryLeaveEditor. Null is ignored and an
	/// object is added at most once.
	/// </summary>
	public void addDestroyable(GameObject obj)
	{
		if (obj == null)
		{
			return;
		}
		
		if (DestroyOnLeaveEditor == null)
		{
			DestroyOnLeaveEditor = new List<GameObject>();
		}
		
		if (!DestroyOnLeaveEditor.Contains(obj))
		{
			DestroyOnLeaveEditor.Add(obj);
		}
	}
	
	protected void removeDestroyables()
	{
		if (DestroyOnLeaveEditor == null)
		{
			return;
		}
		foreach (GameObject obj in DestroyOnLeaveEditor)
		{
			// Unity's Destroy is deferred to the end of the frame, so clearing the list right
			// after is fine.
			UnityEngine.Object.Destroy(obj);
		}
		DestroyOnLeaveEditor.Clear();
	}
	
	
	/// <summary>
	/// Same standalone-piece and energy checks as TryLeaveEditor, without saving or leaving. It
	/// returns true only when both pass.
	/// </summary>
	public static bool CheckAttackConditions()
	{
		if (CCCFortressEditorManager.Instance != null && CCCFortressEditorManager.Instance.StandaloneObjects != null && CCCFortressEditorManager.Instance.StandaloneObjects.Count > 0)
		{
			CCCFortressEditorManager.Instance.ShowInvalidFortressConfigurationDialog();
		}
		else if (CCCEnergyManager.Instance.CheckEnergy())
		{
			return true;
		}
		return false;
	}

	
	/// <summary>
	/// Shows the loading screen first, then swaps the logic stack: it removes the player-info menu
	/// and this editor and adds game selection. The tutorial funnel event is recorded afterwards.
	/// </summary>
	private void LeaveEditor()
	{
		CCCLoadingScreenManager.ShowScreen (0f, 0f);
		CLogicManager.Instance.RemoveLogic(typeof (CCCMenuPlayerInfoLogic));
		CLogicManager.Instance.RemoveLogic(this);
		CLogicManager.Instance.AddLogic<CCCMenuGameSelection>();

		if ((object)CCCTutorialManager.Instance != null && CCCTutorialManager.Instance.IsBaseTutorialActive())
		{
			CCCKPIManager.Instance.AddFunnel(CGameManager.Instance.LocalPlayer, FunnelEvent.Tutorial_EntersBattleScreen);
		}
	}
	
	/// <summary>
	/// True when the position hits any of the frame, tab or close elements gathered in OnStart.
	/// Null entries are skipped.
	/// </summary>
	public bool IsOverScrollArea(Vector3 _position)
	{
		if (m_VisibleEditorBGElements != null)
		{
			for (int i = 0; i < m_VisibleEditorBGElements.Length; i++)
			{
				if (m_VisibleEditorBGElements [i] != null)
				{
					if (m_VisibleEditorBGElements[i].HitTest(_position))
					{
						return true;
					}
				}
			}
		}
		return false;
	}
	
	public CGuiElement GetBuffGuiElement()
	{
		return this.m_ImgBuffSlots;
	}

	/// <summary>
	/// Looks up "GuiElement_Reseller" on first use and caches it. If it is not found, the lookup is
	/// tried again on the next call.
	/// </summary>
	public CGuiElement GetResellerGuiElement()
	{
		if (this.m_ImgReseller == null)
		{
			GameObject bff = GameObject.Find("GuiElement_Reseller");
			if (bff != null)
			{
				this.m_ImgReseller = bff.GetComponent<CGuiElement>();
			}
		}
		return this.m_ImgReseller;
	}
	
	//callback 
	public override void OnChildLogicRemoved(CLogicResult _Result)
	{
		// Receives the results of requesters this editor opened. Several independent if-chains run
		// in turn, each matching res.m_Identifier. Most handlers get OK as a bool, so they also
		// run on cancel.
		if (_Result is CCCPopupRequesterResult)
		{
			CCCPopupRequesterResult res = (CCCPopupRequesterResult)_Result;
			if(res.m_ePopupResult == CCCPopupRequesterResult.EResult.OK)
			{

				if (res.m_Identifier == "PopupRepairPrice")
				{
					// Step two of the repair started by BtnRepair. It runs only on OK.
					RepairActiveComponent(false);
				}

				if (res.m_Identifier == "BuyPremiumAmmoRequest")
				{
					CCCEnergyManager.Instance.BuyPremiumEnergy();
				}
				else if (res.m_Identifier == m_IdentResultRepairAll)
				{
					if (CCCFortressEditorManager.Instance != null)
					{
						CCCFortressEditorManager.Instance.TryRepairAllItems();
					}
				}
                else if (res.m_Identifier == "downloadManager")
                {
                    // Only when the download manager is gone does this restart the quality-package
                    // download, dropping the fortress editor manager and the logics above the
                    // background.
                    if (DownloadManager.instance == null)
                    {
                        // re-starting download manager and resources download
                        CDralaviaMasterManager.Instance.RemoveManager("FortressEditorManager");
                        CLogicManager.Instance.RemoveLogicAfter(typeof(CCCMenuBackground));
                        CLogicManager.Instance.AddLogic<CCCMenuDownloadQualityPackages>();
                    }

				}
			}

			// Each build-over-time requester maps to one static handler in
			// CCCBuildOverTimeManager, with the OK result passed as a bool.
			if(res.m_Identifier == m_IdentResultNoWorkerUpgrade)
			{
				CCCBuildOverTimeManager.HandleNoWorkerUpgradeRequesterResult(
					res.m_ePopupResult == CCCPopupRequesterResult.EResult.OK);
			}
			else if(res.m_Identifier == m_IdentResultNoMoneyAndNoWorkerUpgrade)
			{
				// The "no money and no worker" cases fall back to the saved last relevant object
				// when the component popup no longer has a target, since it may have been closed
				// meanwhile.
				CCCFortressEditorObjectMovable editorObj = m_Popup.GetTargetObject();
				if (editorObj == null)
				{
					editorObj = CGameManager.GetSavedLastRelevantObj() as CCCFortressEditorObjectMovable;
				}
				CCCBuildOverTimeManager.HandleNoWorkerUpgradeRequesterResult(
					res.m_ePopupResult == CCCPopupRequesterResult.EResult.OK, editorObj);
			}

			if(res.m_Identifier == m_IdentResultNoWorkerBuy)
			{
				CCCBuildOverTimeManager.HandleNoWorkerBuyRequesterResult(
					res.m_ePopupResult == CCCPopupRequesterResult.EResult.OK);
			}
			else if(res.m_Identifier == m_IdentResultNoMoneyAndNoWorkerBuy)
			{
				CCCFortressEditorObjectMovable editorObj = m_Popup.GetTargetObject();
				if (editorObj == null)
				{
					editorObj = CGameManager.GetSavedLastRelevantObj() as CCCFortressEditorObjectMovable;
				}
				CCCBuildOverTimeManager.HandleNoVcAndNoWorkerBuyRequesterResult(
					res.m_ePopupResult == CCCPopupRequesterResult.EResult.OK, editorObj);
			}

			if(res.m_Identifier == m_IdentResultInstantUpgrade)
			{
				CCCBuildOverTimeManager.HandleInstantUpgradeRequesterResult(
					res.m_ePopupResult == CCCPopupRequesterResult.EResult.OK, m_Popup.GetTargetObject());
			}
			else if(res.m_Identifier == m_IdentResultInstantUpgradeAndNoWorker)
			{
				CCCBuildOverTimeManager.HandleInstantUpgradeAndNoWorkerRequesterResult(
					res.m_ePopupResult == CCCPopupRequesterResult.EResult.OK, m_Popup.GetTargetObject());
			}

			if(res.m_Identifier == m_IdentResultUpgradeFinish)
			{
				CCCBuildOverTimeManager.HandleFinishRunningUpgradeRequesterResult(
					res.m_ePopupResult == CCCPopupRequesterResult.EResult.OK, m_Popup.GetTargetObject());
			}
			else if(res.m_Identifier == m_IdentResultUpgradeCancel)
			{
				CCCBuildOverTimeManager.HandleCancelUpgradeRequesterResult(
					res.m_ePopupResult == CCCPopupRequesterResult.EResult.OK, m_Popup.GetTargetObject());
			}

			if(res.m_Identifier == m_IdentResultBuyRequester)
			{
				CCCBuildOverTimeManager.HandleBuyRequesterResult(
					res.m_ePopupResult == CCCPopupRequesterResult.EResult.OK);
			}



			// Sell confirmation. Deselecting happens only on OK, but SellObjects is told the
			// answer either way, and prices and HP are refreshed afterwards.
			if (res.m_Identifier == "EditorSellRequest")
			{
				if(res.m_ePopupResult == CCCPopupRequesterResult.EResult.OK)
				{
					this.DeselectTargetFortressComponent();
				}

				CCCFortressEditorManager.Instance.SellObjects(res.m_ePopupResult == CCCPopupRequesterResult.EResult.OK);
				CheckAndUpdateAllPriceTags();
				this.UpdateHpFillbar();
			}
			else if (res.m_Identifier == "EditorSellStandaloneRequest")
			{
				if(res.m_ePopupResult == CCCPopupRequesterResult.EResult.OK)
				{
					// Confirming the sale of standalone pieces sells them and goes straight to
					// LeaveEditor, not through TryLeaveEditor.
					CCCFortressEditorManager.Instance.SellStandaloneObjects();

					this.LeaveEditor();
				}
			}
		}
	}

	/// <summary>
	/// Clears the manager's selection and closes the component popup along with its target.
	/// </summary>
	void DeselectTargetFortressComponent()
	{
		CCCFortressEditorManager.Instance.SelectedObjectScript = null;
		m_Popup.Deactivate();
		m_Popup.SetTargetObject(null);
	}
	CCCFullComponent CreateTestFullComponent(CCCEditableComponent _editComp)
	{
		//create test component
		CCCFullComponent testComponent = new CCCFullComponent(_editComp.Base, new CCCBasePlayerComponent());
		return testComponent;
	}

	public GameObject GetAnchorPointImage()
	{
		return GameObject.Find("Img_AnchorPoint");
	}

	//outside changes the core
	public void ChangeCoreElement(CCCFortressEditorObject _newCoreObj)
	{
		m_FortressCoreElement = _newCoreObj;
	}

	
	/// <summary>
	/// Refreshes the repair-all price, every item widget's price text and the element counter. The
	/// counter is the defense plus weapon component count against NumAllowedComponents. These
	/// counts, with the vanity count, are also reported as absolute achievement events.
	/// </summary>
	public void CheckAndUpdateAllPriceTags()
	{
		this.CheckRepairAllButton();

		foreach (CCMonoBehaviour.CCCEditorItem item in m_InventoryItems)
		{
			item.UpdatePriceTextBoxes();
		}

		{
			CCCBasePlayer player = CGameManager.Instance.LocalPlayer;
			// Decorations are not counted here. They are reported only to the "VanityItems"
			// achievement.
			int numArtwork = CCCFortressEditorManager.Instance.GetDefenseComponentCount() + CCCFortressEditorManager.Instance.GetWeaponComponentCount();
			int numMax = player.NumAllowedComponents;
			m_TBNumElements.Text = CDralaviaLocaManager.GetInstance().Get(m_LocaIdNumElementsTB, numArtwork, numMax);


			CCCAchievementManager.Instance.OnAbsoluteEvent("CastleParts", numArtwork);
			CCCAchievementManager.Instance.OnAbsoluteEvent("VanityItems", CCCFortressEditorManager.Instance.GetVanityComponentCount());
		}
	}

	/// <summary>
	/// Works only when the repair-all image is set. It shows the element when the manager reports a
	/// repair cost, and greys out each price that exceeds the player's coins of that kind.
	/// </summary>
	private void CheckRepairAllButton()
	{
		if (m_ImgRepairAll != null)
		{
			bool bShow;
			int costIngame = 0;
			int costPremium = 0;
			if (CCCFortressEditorManager.Instance != null && CCCFortressEditorManager.Instance.GetRepairAllItemsCost(out costIngame, out costPremium))
			{
				bShow = true;
				
				m_TBPriceIngame.Text = costIngame.ToString();
				m_TBPricePremium.Text = costPremium.ToString();
			}
			else
			{
				bShow = false;
			}
			
			m_ImgRepairAll.RenderActive = bShow;
			m_ImgRepairAll.Enabled = bShow;
			
			
			// When no repair is needed both costs stay 0, so the texts keep the normal color.
			if (costIngame > CGameManager.Instance.IngameCoins)
			{
				m_TBPriceIngame.Color = CCMonoBehaviour.CCCEditorItem.s_GreyedOutColor;
			}
			else
			{
				m_TBPriceIngame.Color = CCMonoBehaviour.CCCEditorItem.s_NormalColor;
			}
			
			if (costPremium > CGameManager.Instance.PremiumCoins)
			{
				m_TBPricePremium.Color = CCMonoBehaviour.CCCEditorItem.s_GreyedOutColor;
			}
			else
			{
				m_TBPricePremium.Color = CCMonoBehaviour.CCCEditorItem.s_NormalColor;
			}
		}
	}

	//advertising uses this to check for closed popups:
	public bool CheckOpenPopups()
	{
		//popup has no valid target component:
		if (m_Popup.m_eState == CCCPopupObjectBase.EState.FADED_OUT ||
			m_Popup.m_eState == CCCPopupObjectBase.EState.EOL)
		{
			// Faded out or EOL counts as closed. Any other state, fading included, counts as open.
			return false;
		}
		return true;
	}
	
	//props = editorobject
	public void OpenPopup(CCCFortressEditorObjectMovable _PreSelectedObjectScript)
	{
		// The component popup opens only with full editor functionality, and only in castle view.
		if (!CCCGlobals.bEditorFullFunctionality)
		{
			return;
		}
		
		if (this.m_Popup != null && this.m_Mode == EMode.CastleScreen)
		{
			this.m_Popup.Activate(_PreSelectedObjectScript);
		}
		
		//find
		if (this.m_guiElementShieldModes == null)
		{
			// The shield-modes element is looked up on the first call and cached, even when the
			// popup was not opened.
			this.m_guiElementShieldModes = FindElement("GuiElement_ShieldModes");
		}
	}

	//for doppelganger anchorpoint
	public void OpenInfoPopup(object Obj, bool _ShowSilhouette = true)
	{
		// Activates the info popup for any object and toggles its silhouette. BtnInfo passes
		// false.
		if (m_PopupInfo != null)
		{
			m_PopupInfo.Activate(Obj);
			m_PopupInfo.ShowSilhouette(_ShowSilhouette);
		}
	}
	
	public Vector3 GetBottomContainerPos()
	{
		return m_FCBottomContainer.gameObject.transform.position;
	}
	
	//dragging from greyed out button
	public void OnBeginDrag(bool _OpenButtomContainer)
	{
		//start item drag
		if (_OpenButtomContainer)
		{
			// Dragging an item out of the list opens the half-shown drop container. Otherwise the
			// screen returns to castle view and the component popup is closed.
			ChangeMode(EMode.Dragging, false);
		}

		//start fragment drag
		else
		{
			ChangeMode(EMode.CastleScreen, false);
			ClosePopup();
		}
	}
	
	//Each time put element into right touch position on end of dragging 
	public void OnEndDrag()
	{
		//set new state anyway, BUT on CastleScreen
		ChangeMode(EMode.CastleScreen, false);	
	}
	
	/// <summary>
	/// Hides the menu logo, clears the dev info text, and runs the tutorial check. It adds the
	/// leaderboard manager if it is missing, then shows the fortress and resets the background when
	/// the fortress editor manager exists.
	/// </summary>
	private void SetupManagers()
	{
		CCCMenuBackground.ShowLogo(false);
		if (CDevManager.Instance != null)
		{
			CDevManager.Instance.InfoText = string.Empty;
		}
		
		// TUTORIAL
		if (CCCTutorialManager.Instance != null)
		{
			CCCTutorialManager.Instance.CheckIfTutorialNeededAndActivate();
		}

		// LEADERBOARDMANAGER
		if (CCCLeaderBoardManager.Instance == null)
		{
			CDralaviaMasterManager.Instance.AddManager<CCCLeaderBoardManager>("LeaderBoardManager");
		}

		// FORTRESS VISUALIZATION
		if (CCCFortressEditorManager.Instance != null)
		{
			// This starting y of -64 is the same value OnUpdate derives when the background anchor
			// sits at its lowest clamped y.
			CCCFortressEditorManager.Instance.ShowFortress(true, new Vector2(0, -64.0f));
			CCCMenuBackground.Instance.ResetBackgroundPosition();	//moves background
		}
	}

	//for back button DROID!
	public void ClosePopup()
	{
		if (m_Popup != null)
		{
			m_Popup.SetTargetObject(null);
			m_Popup.Deactivate();
		}
	}

	public void UpgradeSucceeded()
	{
		if (m_PopupUpgrade != null)
		{
			m_PopupUpgrade.Deactivate();
		}
	}

	public CCCFortressEditorObjectMovable GetPopupTargetObject()
	{
		return m_Popup != null ? m_Popup.GetTargetObject() : null;
	}

	/// <summary>
	/// One category tab: an Active and an Inactive child, of which only one is shown, plus an
	/// item-count badge and its text box.
	/// </summary>
	private class CCategory
	{
		public CCategory(GameObject _RootObj)
		{
			m_RootObject = _RootObj;
			// Children are found by name with the relaxed lookup. The constructor reads components
			// off the result directly, so each named child must exist.
			m_Elements[ACTIVE] = CUnityUtils.FindGameObjectRelaxed(m_RootObject, "Active").GetComponent<CGuiElement>();
			m_Elements[INACTIVE] = CUnityUtils.FindGameObjectRelaxed(m_RootObject, "Inactive").GetComponent<CGuiElement>();
			m_ImgItemCount = CUnityUtils.FindGameObjectRelaxed(m_RootObject, "Itemcount").GetComponent<CGuiImage>();
			m_TBItemCount = CUnityUtils.FindGameObjectRelaxed(m_ImgItemCount.gameObject, "ItemCount").GetComponent<CGuiTextBox>();
		}
		
		private static readonly int ACTIVE = 0;
		private static readonly int INACTIVE = 1;
		private static readonly int NUMSTATES = 2;
		
		private GameObject m_RootObject;
		private CGuiElement[] m_Elements = new CGuiElement[NUMSTATES];

		public CGuiTextBox m_TBItemCount;
		public CGuiImage m_ImgItemCount;

		/// <summary>
		/// Shows and enables one of the two state elements and hides and disables the other.
		/// </summary>
		public void SetActive(bool _bActive)
		{
			m_Elements[ACTIVE].RenderActive = _bActive;
			m_Elements[ACTIVE].Enabled = _bActive;
			m_Elements[INACTIVE].RenderActive = !_bActive;
			m_Elements[INACTIVE].Enabled = !_bActive;
		}
	}

	/// <summary>
	/// Repair prices and the localised component name, returned by RepairActiveComponent.
	/// </summary>
	public class RepairInfo
	{
		public int m_PriceRC;
		public int m_PriceVC;
		public string m_ComponentName;
	}

	/// <summary>
	/// The integer values double as indices into m_Categories and m_CategoryRoots. EOL (4) means no
	/// category.
	/// </summary>
	public enum ECategory
	{
		Weapons = 0,
		Walls = 1,
		Decoration = 2,
		Specials = 3,
		EOL = 4,
	}
	
	// STATICS
	public static CCCGuiEditor GetInstance()
	{
		return m_instance;
	}

	protected void UpdateComponentPopup()
	{
		if(m_Popup != null)
		{
			m_Popup.SetupButtons();
		}
	}

	/// <summary>
	/// Runs every frame from OnUpdate. It shows the attack-report button only when new reports
	/// exist and then writes the report count.
	/// </summary>
	private void UpdateAttackReportButton()
	{
		bool reportsAvailable = CCCAttackReportManager.Instance.HasNewAttackReports();
		m_BtnAttackReport.Enabled = reportsAvailable;
		m_BtnAttackReport.RenderActive = reportsAvailable;
		if (reportsAvailable)
		{
			int numReports = CCCAttackReportManager.Instance.GetNumAttackReports();
			m_TBAttackReportCount.Text = numReports.ToString();
		}
	}

	private void UpdateNewsButton(int _NumNews)
	{
		m_BtnNews.Activated = false;
	}

    /// <summary>
    /// Passes the instant-finish price on to the component popup, if there is one.
    /// </summary>
    public void UpdatePopupInstantFinishUpgradeButton(int _rcValue)
    {
        if(m_Popup != null)
        {
            m_Popup.SetUpgradeInstantFinishRCText(_rcValue);
        }
    }
	#endregion
}
