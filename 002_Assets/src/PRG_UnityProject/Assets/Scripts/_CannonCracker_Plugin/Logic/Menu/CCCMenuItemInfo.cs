/*
 * Fills an item-info screen for one inventory item handed in through parameters. OnParams must
 * store the parameters before OnStart, which looks up the screen's text fields and containers and
 * writes the item's name, description and both costs. A component gets a 3D model placed into the
 * item container, plus category rows with gold stars. A buff gets a buff object in that container
 * instead. The star values come from GetCategoriesForComponent, then GetNumStars, then
 * GetNumStarsHelper. The "BtnOk" event removes this logic from the logic manager.
 */
using UnityEngine;
using System.Collections.Generic;

internal class CCCMenuItemInfoParams : CLogicParams
{
	public CCCInventoryCollection m_Item;

	public CCCMenuItemInfoParams(CCCInventoryCollection collection)
	{
		m_Item = collection;
	}
}

internal class CCCMenuItemInfoLogic : CCCLogicGuiTutorial
{
    
	//
	// variables
	//

	// params
	private CCCMenuItemInfoParams m_Params;

	private CGuiScreen guiScreen;

	// star values after rounding
	private float m_Precision = 0.5f;

	// minvalue of 5 stars
	private float m_StarMinValue = 0.5f;

	/// <summary>
	/// Indexed by the numeric value of CCCMenuItemInfoCategory, so the order here must match that
	/// enum's values.
	/// </summary>
	private string[] CategoryImages = new string[]{
		"img_itemInfo_defense",
		"img_itemInfo_anchorpoints",
		"img_itemInfo_buildslots",
		"img_itemInfo_attack",
		"img_itemInfo_reload"
	};

	//
	// functions
	//

	public CCCMenuItemInfoLogic()
    {
		GuiScene = "MenuItemInfo";
		Result = new CCCMenuItemInfoResult();
		m_ShowLoadingScreen = false;
   }
    
	public override void OnParams(CLogicParams _Params)
	{
		base.OnParams(_Params);
		// Parameters of any other type are ignored, leaving m_Params null so OnStart fills
		// nothing.
		if (_Params is CCCMenuItemInfoParams)
		{
			m_Params = (CCCMenuItemInfoParams)_Params;
		}
	}
	
	public override void OnStart()
	{
		base.OnStart();

		// get GuiScreen
		foreach(CGuiScreen screen in GuiScreens) {
			if (screen.name.Equals("ItemInfoGuiScreen")) {
				guiScreen = screen;
			}
		}
		// Description and cost fields are filled for any item type. Only components and buffs also
		// get a model or buff object.
		if (m_Params != null) {
			// fetch ui elements
			CGuiTextComponent name = CUnityUtils.FindGameObject(guiScreen.gameObject, "Text_Name").GetComponent<CGuiTextComponent>();
			CGuiTextComponent description = CUnityUtils.FindGameObject(guiScreen.gameObject, "Text_Description").GetComponent<CGuiTextComponent>();
			CGuiTextComponent vCCost = CUnityUtils.FindGameObject(guiScreen.gameObject, "Text_Vc").GetComponent<CGuiTextComponent>();	
			CGuiTextComponent rCCost = CUnityUtils.FindGameObject(guiScreen.gameObject, "Text_Rc").GetComponent<CGuiTextComponent>();
			CGuiTextComponent weaponAngle = CUnityUtils.FindGameObject(guiScreen.gameObject, "Text_WeaponAngle").GetComponent<CGuiTextComponent>();
			GameObject container = CUnityUtils.FindGameObject(guiScreen.gameObject, "ItemContainerElement");
			GameObject catElement = CUnityUtils.FindGameObject(guiScreen.gameObject, "Element_Categories");

			
			// CASE Component
			if (m_Params.m_Item.GetType() == typeof(CCCInventoryComponentCollection))
			{
				CCCInventoryComponentCollection compCollection = (CCCInventoryComponentCollection)m_Params.m_Item;
				name.LocaId = compCollection.Component.TextId;

				// some weapons are disallowed to rotate (turretTop as example)
				// in this case center the rendering point of model
				if (compCollection.Component.Category == ComponentCategory.WEAPON) {
					container.transform.localPosition = new Vector3(
						0,
						container.transform.localPosition.y,
						container.transform.localPosition.z
						);
				}

				// create and render Component
				GameObject newInstance = CCCFortressManager.Instance.CreateComponent(
					CCCFortressManager.Instance.CreateFullComponent(compCollection.GameObjectName),
					true,
					true,
					true,
					FortressType.LocalPlayer
				);

				// set all layers to ui layer
				CUnityUtils.SetLayerRecursive(newInstance, guiScreen.Layer);

				// bind our model in ui
				newInstance.transform.parent = container.transform;
				newInstance.transform.localPosition = new Vector3(0f, 0f, 0f); // center model

				// define the offset
				newInstance.transform.localPosition = CCCFortressManager.Instance.GetComponentCenterPosition(newInstance.GetComponent<CCCComponent>(), guiScreen.GetComponent<Camera>().orthographicSize, false);

				// Only BASE components show the angle, written as Maxangle plus a degree sign.
				// Other categories leave the angle text untouched.
				if (compCollection.Component.Category == ComponentCategory.BASE) {
					weaponAngle.Text = compCollection.Component.Maxangle.ToString() + "°";
				}

				// define category pictures
				Dictionary<CCCMenuItemInfoCategory, float> itemCategories = GetCategoriesForComponent(compCollection.Component);
				// Index is raised before the lookup, so the first entry fills "Element_Category1".
				// A missing row element is skipped but still uses up its number. Weapons get no
				// entries, so no rows are activated.
				int index = 0;
				foreach (KeyValuePair<CCCMenuItemInfoCategory, float> item in itemCategories) {
					index ++;
					GameObject catElementSub = CUnityUtils.FindGameObject(catElement, "Element_Category" + index);
					if (catElementSub == null) {
							continue;
					}
					catElementSub.GetComponent<CGuiElement>().RenderActive = true;

					// change image
					CGuiImage imgCategory = CUnityUtils.FindGameObject(catElementSub, "Image_Category").GetComponent<CGuiImage>();
					CUnityUtils.ChangeSpriteSameCollection(imgCategory.Sprite, CategoryImages[(int)item.Key]);

					// apply quality stars
					// apply total stars
					float totalVal = item.Value;
					// Each star takes up to one unit of the value, and the last star can be partly
					// filled. Example: 2.5 gives stars 1 and 2 full, star 3 at 0.5, and the loop
					// stops at star 4 because nothing remains.
					for (int i = 1; i <= 5; i++) {
						if (totalVal <= 0) {
							break;
						}
						float curStar = Mathf.Min(totalVal, 1f);
						totalVal = totalVal - curStar;
						CGuiImage starElement = CUnityUtils.FindGameObject(catElementSub, "Image_Star" + i + "_Gold").GetComponent<CGuiImage>();
						starElement.RenderActive = true;
						// The bar runs from 0 to 1, so curStar is the fraction of the gold star
						// sprite that is shown.
						CProgressBar bar = new CProgressBar();
						bar.Init(starElement.Sprite, false, EUVMode.FILL_TRUNCATE, EVertMode.FILL_TRUNCATE);
						bar.SetBorders(0, 1);
						bar.SetValue(curStar);
					}
				}
			}
			// CASE Buff
			else if (m_Params.m_Item.GetType() == typeof(CCCInventoryBuffCollection)) {

				// change main container coords
				container.transform.localPosition = new Vector3(
					0,
					container.transform.localPosition.y,
					container.transform.localPosition.z
					);

				// Only StaticId is set on the buff before the object is created for the local
				// player's id.
				CCCInventoryBuffCollection buffCollection = (CCCInventoryBuffCollection)m_Params.m_Item;
				name.LocaId = buffCollection.Buff.TextId;

				// bind buffs
				CCCBasePlayerBuff buff = new CCCBasePlayerBuff();
				buff.StaticId = buffCollection.Buff.Id;

				CCCBuffObject newInstance = CCCFortressManager.Instance.CreateBuffObject(CGameManager.Instance.LocalPlayer.Id, buff);

				// set all layers to ui layer
				CUnityUtils.SetLayerRecursive(newInstance.gameObject, guiScreen.Layer);

				// bind our model in ui
				newInstance.gameObject.transform.parent = container.transform;
				newInstance.gameObject.transform.localPosition = new Vector3(0f, 0f, 0f); // center model
			}

			// bind description
			description.LocaId = m_Params.m_Item.ShopItem.SubtitleTextId;

			// currency
			vCCost.Text = m_Params.m_Item.ShopItem.IngameCost.ToString();
			rCCost.Text = m_Params.m_Item.ShopItem.PremiumCost.ToString();
		}
	}
	
	/// <summary>
	/// Defense is always added for non-weapons. FORTRESS adds build slots and anchor points, and
	/// BASE adds attack and reload time. Other categories add anchor points only when the 8192 flag
	/// bit is clear.
	/// </summary>
	private Dictionary<CCCMenuItemInfoCategory, float> GetCategoriesForComponent(CCCBaseComponent component) {
		Dictionary<CCCMenuItemInfoCategory, float> result = new Dictionary<CCCMenuItemInfoCategory, float>();

		if (component.Category == ComponentCategory.WEAPON) {
			return result;
		}
		result.Add(CCCMenuItemInfoCategory.Defense, GetNumStars(component, CCCMenuItemInfoCategory.Defense));

		if ((component.Category == ComponentCategory.FORTRESS)) {
			result.Add(CCCMenuItemInfoCategory.Buildslots, GetNumStars(component, CCCMenuItemInfoCategory.Buildslots));
			result.Add(CCCMenuItemInfoCategory.Anchorpoints, GetNumStars(component, CCCMenuItemInfoCategory.Anchorpoints));
		}
		else if (component.Category == ComponentCategory.BASE) {
			result.Add(CCCMenuItemInfoCategory.Attackpoints, GetNumStars(component, CCCMenuItemInfoCategory.Attackpoints));
			result.Add(CCCMenuItemInfoCategory.Reloadtime, GetNumStars(component, CCCMenuItemInfoCategory.Reloadtime));
		}
		// if this is no hp plus, add the anchor slot value
		else if (((int)component.Flags & 8192) != 8192) {
			result.Add(CCCMenuItemInfoCategory.Anchorpoints, GetNumStars(component, CCCMenuItemInfoCategory.Anchorpoints));
		}
		return result;
	}

	private float GetNumStars(CCCBaseComponent component, CCCMenuItemInfoCategory category) {
		float value = 0;
		switch (category) {
			case CCCMenuItemInfoCategory.Anchorpoints:
				// BestId is used unless it holds int.MinValue, in which case the component's own
				// Id is used. The value is the number of anchor points stored for that id.
				if (component.BestId != int.MinValue) {
					value = CCCEditableAnchorpoint.Manager.GetByComponentId(component.BestId).Count;
				} else {
					value = CCCEditableAnchorpoint.Manager.GetByComponentId(component.Id).Count;
				}
				break;
			case CCCMenuItemInfoCategory.Attackpoints:
				value = CCCInventoryManager.Instance.GetAmmoDamage(component);
				break;
			case CCCMenuItemInfoCategory.Buildslots:
				value = CCCInventoryManager.Instance.GetBuildSlots(component);
				break;
			case CCCMenuItemInfoCategory.Defense:
				value = component.Hp;
				break;
			case CCCMenuItemInfoCategory.Reloadtime:
				value = component.Reloadtime;
				break;
		}
		// The raw stat is scaled against the inventory manager's minimum and maximum for the same
		// category.
		return GetNumStarsHelper(CCCInventoryManager.Instance.GetMinValue(category), CCCInventoryManager.Instance.GetMaxValue(category), value);
	}

	/// <summary>
	/// Maps min linearly to m_StarMinValue (0.5) and max to 5, then rounds to the nearest
	/// m_Precision step. Example: min 0, max 100, value 40 gives 4.5 / 100 * 40 + 0.5 = 2.3, and
	/// 2.3 / 0.5 = 4.6 rounds to 5, so the result is 2.5 stars. Values outside min..max fall
	/// outside 0.5..5.
	/// </summary>
	private float GetNumStarsHelper(float min, float max, float value) {
		float relativeValue = (5 - m_StarMinValue) / (max - min) * (value - min) + m_StarMinValue;
		return m_Precision * Mathf.Round(relativeValue / m_Precision);
	}
	
	public override void OnEnd()
	{
		base.OnEnd();
	}
    
	public override void OnGuiButtonReleased(CGuiButton _Button, string _EventIdentifier)
    {
       	if (_EventIdentifier.Equals("BtnOk"))
        {
        	// The logic is removed by its type, not by this instance.
        	CLogicManager.Instance.RemoveLogic(typeof(CCCMenuItemInfoLogic));
        }
	}
}

internal class CCCMenuItemInfoResult : CLogicResult
{
	public CCCMenuItemInfoResult()
	{
	}
}
