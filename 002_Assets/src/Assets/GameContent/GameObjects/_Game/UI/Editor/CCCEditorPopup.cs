/*
 * Drives the popup shown over a selected object in the fortress editor. The constructor looks up
 * its buttons, images and text boxes by child name, and the fade callbacks place, scale and
 * animate the popup. When fade-in starts, SetupButtons picks the buttons to show from the
 * component category. SetUpgradeButtonActive and SetCancelButtonActive refine that choice by
 * build-over-time state, and AlignButtons lays the visible buttons out in a centered row. A static
 * instance lets UpdateMenu refresh the buttons and name from elsewhere, and CleanUp clears that
 * instance and destroys any shield preview icon.
 */
using UnityEngine;
using System.Collections.Generic;

////------------------------------------------------------------------------------
/// <summary>
/// The popup shown in the fortress editor when having selected an object. Implements the buttons offered in the editor.
/// </summary>
public class CCCEditorPopup : CCCPopupObjectBase
{
	private CGuiTextBox m_UpgradePriceRC;
	private CGuiTextBox m_UpgradePriceVC;
	private CGuiTextBox m_RepairPriceRC;
	private CGuiTextBox m_RepairPriceVC;

	private CGuiImage m_ImgUpgradePriceRC;
	private CGuiImage m_ImgUpgradePriceVC;
	private CGuiImage m_ImgRepairPriceRC;
	private CGuiImage m_ImgRepairPriceVC;

	private CGuiButton m_BtnUpgrade;
	private CGuiButton m_BtnUpgradeBoT; //BoT = Build over Time
	private CGuiTextBox m_BtnUpgradeBoTRcText;
	private CGuiImageSliced m_ImgUpgradeCount;
	private CGuiTextBox m_TBUpgradeCount;
	private CGuiButton m_BtnRepair;
	private CGuiButton m_BtnSell;
	private CGuiButton m_BtnStore;
	private CGuiButton m_BtnShield;
	private CGuiButton m_BtnInfo;

	private static readonly Vector3 s_RepairPosOffset = new Vector3(20f, -30f, 0f);
	private static readonly Vector3 s_UpgradePosOffset = new Vector3(20f, -30f, 0f);
	private static readonly Vector3 s_RefSize = new Vector3(84f, 76f, 0f);

	/// <summary>
	/// World position of the buttons root, captured at construction. OnUpdateAnim lerps the root
	/// from the popup position toward it as the fade value grows.
	/// </summary>
	private Vector3 m_PosElemBtnsRoot;
	private CGuiElement m_ElemBtnsRoot;
	private CGuiElement m_ElemTextRoot;

	private CGuiTextBox m_TBName;
	private CGuiTextBox m_TBLevel;

	private CGuiButton m_BtnShieldModeCatapult;
	private CGuiButton m_BtnShieldModeDragon;
	private CGuiButton m_BtnShieldModeMage;

	private CGuiImage m_ImgModeCatapultVC;
	private CGuiImage m_ImgShieldModeCatapultRC;
	private CGuiImage m_ImgShieldModeDragonVC;
	private CGuiImage m_ImgShieldModeDragonRC;
	private CGuiImage m_ImgShieldModeMageVC;
	private CGuiImage m_ImgShieldModeMageRC;

	private CGuiTextBox m_TBShieldModeCatapultVC;
	private CGuiTextBox m_TBShieldModeCatapultRC;
	private CGuiTextBox m_TBShieldModeDragonVC;
	private CGuiTextBox m_TBShieldModeDragonRC;
	private CGuiTextBox m_TBShieldModeMageVC;
	private CGuiTextBox m_TBShieldModeMageRC;

	/// <summary>
	/// Phase of the pulsing tint on the target. OnUpdateAnim advances it by 10 per second and uses
	/// it as a sine argument.
	/// </summary>
	private float m_fColorAnimState = 0f;

	/// <summary>
	/// Preview icon parented under the shield button by AddPreviewShieldIcon. It is destroyed when
	/// it is replaced, when fade-out finishes, or in CleanUp.
	/// </summary>
	GameObject m_CurrentShieldIcon = null;

	/// <summary>
	/// Set by the constructor and cleared by CleanUp, so the static UpdateMenu reaches the most
	/// recently constructed popup.
	/// </summary>
	static private CCCEditorPopup m_Instance = null;
	//--------------------------------------------------------------------------
	// Constructor
	public CCCEditorPopup(CGuiElement _PopupRoot): base(_PopupRoot)
	{
		// The buttons root and the level text box are used at once, so these children must exist.
		// The BoT button, the upgrade button and the shield-mode images are checked for null, and
		// the text boxes nested in them are only looked up when the parent is found.
		m_ElemBtnsRoot = _PopupRoot.gameObject.FindScript<CGuiElement>("ElemBtnsRoot");
		// Read before any fade animation moves the root, so it holds the fully faded-in target
		// position.
		m_PosElemBtnsRoot = m_ElemBtnsRoot.transform.position;
		m_ElemTextRoot = _PopupRoot.gameObject.FindScript<CGuiElement>("ElemTextRoot");

		m_BtnRepair = _PopupRoot.gameObject.FindScript<CGuiButton>("GuiButton_Repair");
		m_BtnSell = _PopupRoot.gameObject.FindScript<CGuiButton>("GuiButton_Sell");
		m_BtnStore = _PopupRoot.gameObject.FindScript<CGuiButton>("GuiButton_Store");
		m_BtnShield = _PopupRoot.gameObject.FindScript<CGuiButton>("GuiButton_Shield");
		m_BtnUpgrade = _PopupRoot.gameObject.FindScript<CGuiButton>("GuiButton_Upgrade");
		m_BtnUpgradeBoT = _PopupRoot.gameObject.FindScript<CGuiButton>("GuiButton_Upgrade_Bot");
		if (m_BtnUpgradeBoT != null)
		{
			m_BtnUpgradeBoTRcText = m_BtnUpgradeBoT.gameObject.FindScript<CGuiTextBox>("GuiTextBox_BotPricecount");
		}
		m_BtnInfo = _PopupRoot.gameObject.FindScript<CGuiButton>("GuiButton_Info");
		if (m_BtnUpgrade != null)
		{
			m_ImgUpgradeCount = m_BtnUpgrade.gameObject.FindScript<CGuiImageSliced>("SlicedImage_Container_Upgradecount");
			m_TBUpgradeCount = m_BtnUpgrade.gameObject.FindScript<CGuiTextBox>("GuiTextBox_Upgradecount");
		}

		m_TBName = _PopupRoot.gameObject.FindScript<CGuiTextBox>("GuiTextBox_SelectedName");
		m_TBLevel = _PopupRoot.gameObject.FindScript<CGuiTextBox>("GuiTextBox_SelectedLevel");
		m_TBLevel.GetComponent<Renderer>().material.SetColor("_ColorFactor", CCCGlobalMaterials.TextColorYellow);

		m_BtnShieldModeCatapult = _PopupRoot.gameObject.FindScript<CGuiButton>("GuiButton_ShieldMode_Catapult");
		m_BtnShieldModeDragon = _PopupRoot.gameObject.FindScript<CGuiButton>("GuiButton_ShieldMode_Dragon");
		m_BtnShieldModeMage = _PopupRoot.gameObject.FindScript<CGuiButton>("GuiButton_ShieldMode_Mage");
		m_ImgShieldModeCatapultRC = _PopupRoot.gameObject.FindScript<CGuiImage>("Image_Symbol_RC_ShieldMode_Catapult");
		m_ImgModeCatapultVC = _PopupRoot.gameObject.FindScript<CGuiImage>("Image_Symbol_VC_ShieldMode_Catapult");
		m_ImgShieldModeDragonRC = _PopupRoot.gameObject.FindScript<CGuiImage>("Image_Symbol_RC_ShieldMode_Dragon");
		m_ImgShieldModeDragonVC = _PopupRoot.gameObject.FindScript<CGuiImage>("Image_Symbol_VC_ShieldMode_Dragon");
		m_ImgShieldModeMageRC = _PopupRoot.gameObject.FindScript<CGuiImage>("Image_Symbol_RC_ShieldMode_Mage");
		m_ImgShieldModeMageVC = _PopupRoot.gameObject.FindScript<CGuiImage>("Image_Symbol_VC_ShieldMode_Mage");

		// Each shield mode's price text boxes are found inside its own RC and VC images, and both
		// images must be present.
		if (m_ImgShieldModeCatapultRC != null && m_ImgModeCatapultVC != null)
		{
			m_TBShieldModeCatapultRC = m_ImgShieldModeCatapultRC.gameObject.FindScript<CGuiTextBox>("GuiTextBox_Price_RC");
			m_TBShieldModeCatapultVC = m_ImgModeCatapultVC.gameObject.FindScript<CGuiTextBox>("GuiTextBox_Price_VC");
		}
		if (m_ImgShieldModeDragonRC != null && m_ImgShieldModeDragonVC != null)
		{
			m_TBShieldModeDragonRC = m_ImgShieldModeDragonRC.gameObject.FindScript<CGuiTextBox>("GuiTextBox_Price_RC");
			m_TBShieldModeDragonVC = m_ImgShieldModeDragonVC.gameObject.FindScript<CGuiTextBox>("GuiTextBox_Price_VC");
		}
		if (m_ImgShieldModeMageRC != null && m_ImgShieldModeMageVC != null)
		{
			m_TBShieldModeMageRC = m_ImgShieldModeMageRC.gameObject.FindScript<CGuiTextBox>("GuiTextBox_Price_RC");
			m_TBShieldModeMageVC = m_ImgShieldModeMageVC.gameObject.FindScript<CGuiTextBox>("GuiTextBox_Price_VC");
		}
		// Registered only after every lookup is done, so UpdateMenu never sees a partly built
		// popup.
		m_Instance = this;
	}

	public CCCFortressEditorObjectMovable GetTargetObject()
	{
		// The as-cast yields null when the target is not a movable editor object, for example when
		// it is a bare CCCBaseComponent.
		return m_TargetObject as CCCFortressEditorObjectMovable;
	}
	
	void CheckMode()
	{
		if(m_TargetObject != null)
		{
			CCCFortressEditorObjectMovable TargetObject = GetTargetObject();

			// A defective non-trap shows Repair and hides upgrades. A defective catapult, for
			// instance, gets Repair visible and SetUpgradeButtonActive(false). A trap never gets
			// Repair here, even when defective.
			bool blsDefect = ((CCCBaseInventoryItem)TargetObject.ComponentScript.ComponentFull.PlayerComponent).IsDefect() && TargetObject.ComponentScript.ComponentFull.Category != ComponentCategory.Trap;
			
			m_BtnRepair.Enabled = blsDefect;
			m_BtnRepair.RenderActive = blsDefect;
			SetUpgradeButtonActive(!blsDefect);
		}	
	}

	///------------------------------------------------------------------------------
	/// <summary>
	/// puts the new object into the popup.
	/// </summary>
	public override void SetTargetObject(object _Object)
	{
		// OnUpdateAnim leaves the target tinted, so the old target is reset to white before the
		// base class swaps in the new one.
		if (m_TargetObject != null)
		{
			CCCFortressEditorObjectMovable obj = (CCCFortressEditorObjectMovable)m_TargetObject;
			obj.ComponentScript.SetVertexColor(Color.white);
		}

		base.SetTargetObject(_Object);
	}


	///------------------------------------------------------------------------------
	/// <summary>
	/// Update animation.
	/// </summary>
	protected override void OnUpdateAnim(float _fFadeValue)
	{
		base.OnUpdateAnim(_fFadeValue);
		if (m_PopupRoot != null)
		{
			// The fade value scales the popup in x and y only: 0 collapses it and 1 gives full
			// size.
			m_PopupRoot.transform.localScale = new Vector3(_fFadeValue, _fFadeValue, 1);
		}
		if (m_ElemBtnsRoot != null)
		{
			// At fade 0 the buttons sit at the popup center, and at fade 1 they sit at the
			// captured layout position, so they spread outward while fading in.
			Vector3 newPos = Vector3.Lerp(m_PopupRoot.transform.position, m_PosElemBtnsRoot, _fFadeValue);
			m_ElemBtnsRoot.transform.position = newPos;
		}

		if (m_TargetObject != null)
		{
			CCCFortressEditorObjectMovable obj = (CCCFortressEditorObjectMovable)m_TargetObject;
			m_fColorAnimState += CUtils.DeltaTime * 10;
			// Maps the sine from -1..1 to a brightness of 0.6..1.0. With the phase advancing 10
			// per second, one pulse takes about 0.63 seconds.
			float fColorValue = UnityEngine.Mathf.Sin(m_fColorAnimState) * 0.2f + 0.8f;
			obj.ComponentScript.SetVertexColor(new Color(fColorValue, fColorValue, fColorValue, 1.0f));
		}
	}


	///------------------------------------------------------------------------------
	/// <summary>
	/// called when the fadein process is started.
	/// </summary>
	protected override void OnFadeInStart()
	{
		// setup buttons
		SetupButtons();
		SetupComponentName();

		// The object's center and its transform position are both scaled by 3.84, the same factor
		// used for the shield icon scale. For example, a center of (1,2,0) and a position of
		// (10,0,5) give (42.24, 7.68, 0) after z is zeroed.
		ObjectDimensions theDimensions = GetTargetObject().Dimensions;
		Vector3 vPos = theDimensions.m_vCenterPos * 3.84f;
		vPos += GetTargetObject().transform.position * 3.84f;
		vPos.z = 0f; //Fix for defect 13107
		m_PopupRoot.transform.localPosition = vPos;
	}

	///------------------------------------------------------------------------------
	protected override void OnFadeInEnd()
	{
		base.OnFadeInEnd();
		// While the base tutorial runs, fading in fires a tutorial trigger keyed by the name of
		// the component's GameObject.
		if (CCCTutorialManager.Instance != null && CCCTutorialManager.Instance.IsBaseTutorialActive())
		{
			var mobileObj = GetTargetObject();

			if (mobileObj != null)
			{
				CCCTutorialManager.ActivateTrigger(mobileObj.ComponentScript.gameObject.name);
			}
		}
	}

	///------------------------------------------------------------------------------
	/// <summary>
	/// Called when the fade out is done.
	/// </summary>
	protected override void OnFadeOutDone()
	{
		// The field is not nulled here. Unity's overloaded equality makes a destroyed object
		// compare equal to null, so later checks still behave.
		if (m_CurrentShieldIcon != null)
		{
			GameObject.Destroy(m_CurrentShieldIcon);
		}
	}

	//--------------------------------------------------------------------------
	public CCCBaseComponent GetBaseComponent()
	{
		if (m_TargetObject != null)
		{
			// Uses exact type comparisons, so a subclass of either type falls through and the
			// method returns null.
			if (m_TargetObject.GetType() == typeof(CCCFortressEditorObjectMovable))
			{
				CCCFortressEditorObjectMovable obj = GetTargetObject();
				return obj.ComponentScript.ComponentFull.Base;
			}
			else if (m_TargetObject.GetType() == typeof(CCCBaseComponent))
			{
				return (m_TargetObject as CCCBaseComponent);
			}
		}
		return null;
	}

	///------------------------------------------------------------------------------
	void SetupComponentName()
	{
		// Returns early without a base component, leaving the previous name and level text in
		// place.
		CCCBaseComponent comp = GetBaseComponent();
		if (comp == null)
			return;
		CCCInventoryCollection collection = CCCInventoryManager.Instance.GetCollection(GeneralobjectCategory.Component, comp.Id);
		CCCInventoryCollection uncollected = CCCInventoryManager.Instance.GetCollection(GeneralobjectCategory.Component, comp.NextLevelLinearId);
		CCCEditableComponent uncollectedComponent = null;
		CCCEditableComponent currentComponent = CCCEditableComponent.Manager.GetById(collection.StaticId);
		if (uncollected != null)
		{
			uncollectedComponent = CCCEditableComponent.Manager.GetById(uncollected.StaticId);
		}


		// The display name comes from the shop item text of the collection that matches the
		// current component id.
		m_TBName.Text = CDralaviaLocaManager.GetInstance().Get(collection.ShopItem.SpecialTextId);

		// Traps show no level line. A catapult with both stages at 0 and no next level shows a
		// fixed localized text, and every other non-trap shows the computed level information.
		if (currentComponent.Category != ComponentCategory.Trap)
		{
			if (currentComponent.Category == ComponentCategory.Catapult)
			{
				if (currentComponent.StageDef == 0 && currentComponent.StageOff == 0 && currentComponent.NextLevelLinearId < 0)
				{
					m_TBLevel.Text = CDralaviaLocaManager.GetInstance().Get(6013);
				}
				else
				{
					m_TBLevel.Text = CCCFortressManager.GetLevelInformation(CCCFortressManager.GetComponentLevelLinear(currentComponent), currentComponent.BestId, true);
				}
			}
			else
			{
				m_TBLevel.Text = CCCFortressManager.GetLevelInformation(CCCFortressManager.GetComponentLevelLinear(currentComponent), currentComponent.BestId, true);
			}
			m_TBLevel.RenderActive = true;
		}
		else
		{
			m_TBLevel.RenderActive = false;
		}
	}

	public static void UpdateMenu()
	{
		// Does nothing after CleanUp or before any popup has been constructed.
		if (m_Instance != null)
		{
			m_Instance.SetupButtons();
			m_Instance.SetupComponentName();
		}
	}

	///------------------------------------------------------------------------------
	public void SetupButtons()
	{
		CCCFortressEditorObjectMovable obj = GetTargetObject();

		if (obj != null)
		{
			// Upgrade visibility is written several times, and the last writer wins. The category
			// sets a default, CheckMode hides it for defects, and the next-level check below hides
			// it when no next level exists. Trap shows only Store. Barricade shows Info and
			// Upgrade but no Sell or Store. Mage adds Shield and its preview icon. Every other
			// category shows Info, Upgrade and Sell.
			switch (obj.ComponentScript.ComponentFull.Category)
			{
				case ComponentCategory.Trap:
				{
					m_BtnInfo.Enabled = false;
					m_BtnInfo.RenderActive = false;
					SetUpgradeButtonActive(false);
					m_BtnRepair.Enabled = false;
					m_BtnRepair.RenderActive = false;
					m_BtnShield.Enabled = false;
					m_BtnShield.RenderActive = false;
					SetCancelButtonActive(true);
					break;
				}
				case ComponentCategory.Barricade:
				{
					m_BtnInfo.Enabled = true;
					m_BtnInfo.RenderActive = true;
					SetUpgradeButtonActive(true);
					m_BtnShield.Enabled = false;
					m_BtnShield.RenderActive = false;
					SetCancelButtonActive(false);
					CheckMode();

					break;
				}
				case ComponentCategory.Mage:
				{
					m_BtnInfo.Enabled = true;
					m_BtnInfo.RenderActive = true;
					SetUpgradeButtonActive(true);
					m_BtnShield.Enabled = true;
					m_BtnShield.RenderActive = true;
					SetCancelButtonActive(true);
					CheckMode();

					var mageObject = GetTargetObject();
					if (mageObject != null && mageObject.ComponentScript != null)
					{
						AddPreviewShieldIcon(mageObject.ComponentScript.ComponentFull);
					}

					break;
				}
				default:
				{
					m_BtnInfo.Enabled = true;
					m_BtnInfo.RenderActive = true;
					SetUpgradeButtonActive(true);
					m_BtnShield.Enabled = false;
					m_BtnShield.RenderActive = false;
					SetCancelButtonActive(true);
					CheckMode();

					break;
				}
			}

			// A negative next-level id means the component is at its top level, so both upgrade
			// buttons are hidden whatever the category chose.
			if (obj.ComponentScript.ComponentFull.Base.NextLevelLinearId < 0) //no next level
			{
				SetUpgradeButtonActive(false);
			}
			else  // next level available also display next level info
			{
				if (m_TBUpgradeCount != null && m_ImgUpgradeCount != null)
				{
					// The badge shows how many upgrade stages the local player's level allows.
					// When the count is zero or less, the badge is hidden and its old text is left
					// as is.
					int availableUpgrades = CCCFortressManager.GetAvailableUpgradeStagesCount(obj.ComponentScript.ComponentFull.Base.Id, CGameManager.Instance.LocalPlayer.Level);
					if (availableUpgrades > 0)
					{
						m_ImgUpgradeCount.RenderActive = true;
						m_ImgUpgradeCount.Enabled = true;
						m_TBUpgradeCount.Text = availableUpgrades.ToString();
					}
					else
					{
						m_ImgUpgradeCount.RenderActive = false;
						m_ImgUpgradeCount.Enabled = false;
					}
				}
				else
				{
					CDralaviaDebug.LogError("Upgrade count text box null!");
				}
			}
		}
		// Runs even without a target, so the buttons are re-laid out from whatever visibility they
		// already had.
		AlignButtons();
	}

	void AddPreviewShieldIcon(CCCFullComponent objectScript)
	{
		// Removes any earlier icon so that repeated SetupButtons calls, for example through
		// UpdateMenu, do not stack icons.
		if (m_CurrentShieldIcon)
			GameObject.Destroy(m_CurrentShieldIcon);

		m_CurrentShieldIcon = CCCEditorPopupInfoShield.GetShieldIcon(objectScript);
		if (m_CurrentShieldIcon != null)
		{
			m_CurrentShieldIcon.transform.parent = m_BtnShield.transform;
			m_CurrentShieldIcon.transform.localPosition = new Vector3(10f, -10f, -3f);
			m_CurrentShieldIcon.transform.localScale = new Vector3(3.84f, 3.84f, 1f);
			// Copies the button's layer down the icon's hierarchy so the icon sits on the same
			// layer as the button it is attached to.
			CUnityUtils.SetLayerRecursive(m_CurrentShieldIcon, m_BtnShield.gameObject.layer);
		}
	}

	///------------------------------------------------------------------------------
	public override void CleanUp()
	{
		base.CleanUp();
		// Clearing the static instance turns later UpdateMenu calls into no-ops.
		m_Instance = null;
		if (m_CurrentShieldIcon != null)
		{
			GameObject.Destroy(m_CurrentShieldIcon);
		}
	}

	void AlignButtons()
	{
		// The array order is the left-to-right order of the layout. Only buttons whose own render
		// flag is set take part.
		CGuiButton[] Buttons = new CGuiButton[]
		{
			m_BtnInfo,
			m_BtnRepair,
			m_BtnUpgrade,
			m_BtnUpgradeBoT,
			m_BtnShield,
			m_BtnSell,
			m_BtnStore
		};
		List<CGuiButton> activeButtons = new List<CGuiButton>(8);
		for (int i = 0; i < Buttons.Length; i++)
		{
			if (Buttons[i].OwnRenderActive)
			{
				activeButtons.Add(Buttons[i]);
			}
		}

		// Buttons sit 96 apart and are centered on the origin. With 3 buttons, x is 0 and the
		// start is -96, giving -96, 0 and 96. With 4 buttons, x is 48 and the start is -144,
		// giving -144, -48, 48 and 144.
		float x = 0f + (activeButtons.Count % 2 == 0 ? 48f : 0f); //If even, center is 48 from button center.
		float y = x + (activeButtons.Count / 2) * -96f;
		Vector3 offset = new Vector3(y, 0, 10f);
		for (int i = 0; i < activeButtons.Count; i++)
		{
				Vector3 btnOffset = new Vector3(96f * i, 0, 0);
				if(activeButtons[i] != null && activeButtons[i].transform != null)
					activeButtons[i].transform.localPosition = offset + btnOffset;
		}
	}

	void SetUpgradeButtonActive(bool _active)
	{
		// When active, at most one of the normal and build-over-time upgrade buttons is shown.
		// When the target is null, both keep their current state.
		if (_active)
		{
			CCCFortressEditorObjectMovable obj = GetTargetObject();
			if (obj != null)
			{
				bool isFinished;
				bool inProcess = CCCBuildOverTimeManager.Instance.IsComponentInProcess(obj.ComponentScript.ComponentFull.PlayerComponentId, out isFinished);
				// With no process, Upgrade is shown. While a process is running and unfinished,
				// both buttons are hidden. Once the process is finished, the flipped flag hides
				// Upgrade and shows the build-over-time button.
				if (inProcess)
				{
					if (!isFinished)
					{
						m_BtnUpgrade.Enabled = false;
						m_BtnUpgrade.RenderActive = false;

						m_BtnUpgradeBoT.Enabled = false;
						m_BtnUpgradeBoT.RenderActive = false;
					}
					else if(inProcess)
					{
						_active = !_active;
						m_BtnUpgrade.Enabled = _active;
						m_BtnUpgrade.RenderActive = _active;
						m_BtnUpgradeBoT.Enabled = !_active;
						m_BtnUpgradeBoT.RenderActive = !_active;
					}
				}
				else
				{
					m_BtnUpgrade.Enabled = _active;
					m_BtnUpgrade.RenderActive = _active;
					m_BtnUpgradeBoT.Enabled = !_active;
					m_BtnUpgradeBoT.RenderActive = !_active;
				}
			}
		}
		else
		{
			m_BtnUpgrade.Enabled = false;
			m_BtnUpgrade.RenderActive = false;

			m_BtnUpgradeBoT.Enabled = false;
			m_BtnUpgradeBoT.RenderActive = false;
		}
	}

	void SetCancelButtonActive(bool _active)
	{
		// Sell and Store are never both shown. While a build-over-time process is unfinished, both
		// are hidden. Otherwise non-traps get Sell and traps get Store. When the target is null,
		// nothing changes.
		if (_active)
		{
			CCCFortressEditorObjectMovable obj = GetTargetObject();
			if (obj != null)
			{
				bool isFinished;
				bool upgradeableOrRepair = CCCBuildOverTimeManager.Instance.IsComponentInProcess(obj.ComponentScript.ComponentFull.PlayerComponentId, out isFinished);
				if (upgradeableOrRepair && !isFinished)
				{
					m_BtnSell.Enabled = false;
					m_BtnSell.RenderActive = false;

					m_BtnStore.Enabled = false;
					m_BtnStore.RenderActive = false;
				}
				else
				{
					if (obj.ComponentScript.ComponentFull.Category != ComponentCategory.Trap)
					{
						m_BtnSell.Enabled = true;
						m_BtnSell.RenderActive = true;

						m_BtnStore.Enabled = false;
						m_BtnStore.RenderActive = false;
					}
					else
					{
						m_BtnSell.Enabled = false;
						m_BtnSell.RenderActive = false;

						m_BtnStore.Enabled = true;
						m_BtnStore.RenderActive = true;
					}
				}
			}
		}
		else
		{
			m_BtnSell.Enabled = false;
			m_BtnSell.RenderActive = false;

			m_BtnStore.Enabled = false;
			m_BtnStore.RenderActive = false;
		}
	}

	public void SetUpgradeInstantFinishRCText(int _rcValue)
	{
		if (m_BtnUpgradeBoT != null)
		{
			// Looks the text box up again if the constructor did not find it.
			if (m_BtnUpgradeBoTRcText == null)
				m_BtnUpgradeBoTRcText = m_BtnUpgradeBoT.gameObject.FindScript<CGuiTextBox>("GuiTextBox_BotPricecount");
			// Text is only assigned when the formatted value differs, so repeated calls with the
			// same price leave the text box untouched.
			if (m_BtnUpgradeBoTRcText != null && m_BtnUpgradeBoTRcText.Text != _rcValue.ToString())
				m_BtnUpgradeBoTRcText.Text = _rcValue.ToString();
		}
	}
}
