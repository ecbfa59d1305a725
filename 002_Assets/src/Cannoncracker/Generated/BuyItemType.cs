/// <summary>
/// Kinds of purchase and shield-mode actions, with None as the zero default.
/// </summary>
public enum BuyItemType
{
	None,
	BuyComponent,
	BuyBuff,
	RepairAll,
	RepairComponent,
	BuyAmmoCoins,
	UpgradeComponent,
	
	SetShieldModeCatapult,
	SetShieldModeDragon,
	SetShieldModeMage,
	SetShieldModeNone,
}
