using System;
using UnityEngine;

namespace CCMonoBehaviour
{
	/// <summary>
	/// One entry of the fortress chooser, standing for castle slot m_SlotIdx, with an edit button
	/// and a buy button.
	/// </summary>
	[dralaviaCreateWrapper]
	public class CCCChooseFortressItem : CCCShopItemBase
	{
		public CCCChooseFortressItem()
		{
		}

		// the castle slot this item stands for (set by the view)
		public int m_SlotIdx;

		public override void Start()
		{
			base.Start();
			// The price is read once at Start, so a slot index changed later keeps the old price.
			this.m_SlotPrice = CCCCastleSlotPricesManager.Instance.GetPriceForSlot(this.m_SlotIdx);
			this.m_BtnEditor = CUnityUtils.FindScript<CGuiButton>(base.gameObject, "GuiButton_EditFortress");
			this.m_BtnBuy = CUnityUtils.FindScript<CGuiButton>(base.gameObject, "GuiButton_BuySlot");
		}

		// an owned slot can be edited, the next one bought
		public override void ScreenUpdate()
		{
			base.ScreenUpdate();
			int numSlots = CGameManager.Instance.LocalPlayer.NumCastleSlots;
			// With NumCastleSlots = 2, slots 0 and 1 are editable, slot 2 shows the buy button,
			// and slot 3 shows neither.
			this.m_BtnEditor.Enabled = this.m_SlotIdx < numSlots;
			this.m_BtnBuy.RenderActive = this.m_BtnBuy.Enabled = this.m_SlotIdx == numSlots;
		}

		protected override void OnShopButtonReleased(CGuiButton _Button, string _EventIdentifier)
		{
			// Events are matched by substring, so any identifier containing these names triggers
			// the branch.
			if (_EventIdentifier.Contains("BtnEditFortress"))
			{
				// the editor opens again on this slot; a slot not built yet starts as the fortress of the slot left
				// (every slot arranges the same components: the editor lays out the ones a fortress lacks beside it)
				CCCBaseFortressConfiguration current = CCCFortressConfigurationManager.Instance.LocalLatestConfiguration(CGameManager.Instance.LocalPlayerSlot);
				if (CCCFortressConfigurationManager.Instance.LocalLatestConfiguration(this.m_SlotIdx) == null && current != null)
				{
					CCCFortressConfigurationManager.Instance.AddConfiguration(this.m_SlotIdx, current.Name, CCCFortressConfigurationManager.Instance.FromBytesLocalPlayerComponents(current.Components), null, current.VanityItems, true);
					CCCInventoryManager.Instance._InitInventory();
				}
				// The player slot is switched before the editor logic is created, so the editor
				// reads the new slot.
				CGameManager.Instance.LocalPlayerSlot = this.m_SlotIdx;
				// Both logics are removed before being added again, so only one editor pair runs;
				// the editor logic goes in before its GUI.
				CLogicManager.Instance.RemoveLogic(typeof(CCCGuiEditor));
				CLogicManager.Instance.RemoveLogic(typeof(CCCLogicEditor));
				CLogicManager.Instance.AddLogic<CCCLogicEditor>(new CCCCMenuEditorLogicParams(this.m_SlotIdx));
				CLogicManager.Instance.AddLogic<CCCGuiEditor>();
			}
			else if (_EventIdentifier.Contains("BtnBuy"))
			{
				this.ContemplateBuySlot();
			}
		}

		private void ContemplateBuySlot()
		{
			// The slot count is capped at 4, and nothing is charged unless CheckBuyConditions
			// passes.
			if (CGameManager.Instance.LocalPlayer.NumCastleSlots < 4 && CGameManager.Instance.CheckBuyConditions(this.m_SlotPrice.m_Premium, this.m_SlotPrice.m_Ingame))
			{
				CGameManager.Instance.ChangeCoinsAndSendKPI(CGameManager.CoinsChangeType.BuySlot, -this.m_SlotPrice.m_Premium, -this.m_SlotPrice.m_Ingame, string.Empty);
				// Raising the count makes the next ScreenUpdate turn this item to edit and offer
				// the following slot for sale.
				CGameManager.Instance.LocalPlayer.NumCastleSlots++;
				CCCMemoryDB.Dirty |= DirtyFlags.FortressSlots;
				if (CAudioManager.Instance != null)
				{
					CAudioManager.Instance.Play(CCCGlobals.SoundGuiPayment, PlayType.SimpleSound);
				}
			}
		}

		private CGuiButton m_BtnEditor;

		private CGuiButton m_BtnFight;

		private CGuiButton m_BtnBuy;

		private CCCSlotPrice m_SlotPrice;

		private Color m_ColorGrayedOut = new Color(0.5f, 0.5f, 0.5f, 1f);
	}
}
