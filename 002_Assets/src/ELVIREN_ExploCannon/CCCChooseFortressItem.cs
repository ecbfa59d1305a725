using System;
using UnityEngine;

namespace CCMonoBehaviour
{
	[dralaviaCreateWrapper]
	public class CCCChooseFortressItem : CCCShopItemBase
	{
		public CCCChooseFortressItem()
		{
		}

		protected override void OnShopButtonReleased(CGuiButton _Button, string _EventIdentifier)
		{
			if (_EventIdentifier.Contains("BtnEditFortress"))
			{
				CLogicManager.Instance.AddLogic<CCCGuiEditor>();
			}
			else if (_EventIdentifier.Contains("BtnBuy"))
			{
				this.ContemplateBuySlot();
			}
		}

		private void ContemplateBuySlot()
		{
			if (CGameManager.Instance.LocalPlayer.NumCastleSlots < 4 && CGameManager.Instance.CheckBuyConditions(this.m_SlotPrice.m_Premium, this.m_SlotPrice.m_Ingame))
			{
				CGameManager.Instance.ChangeCoinsAndSendKPI(CGameManager.CoinsChangeType.BuySlot, -this.m_SlotPrice.m_Premium, -this.m_SlotPrice.m_Ingame, string.Empty);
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

		private CCCSlotPrice m_SlotPrice;

		private Color m_ColorGrayedOut = new Color(0.5f, 0.5f, 0.5f, 1f);
	}
}
