/// <summary>
/// Product record with ids, three loca ids, cash value, formatted price and premium coins.
/// </summary>
public class CProduct
{
	public int Id;
	public string ProductId;
	public int TextLocaId;
	public int SubtitleLocaId;
	public int SpecialLocaId;
	public float CashValue;
	public string FormattedPrice;
	public int PremiumCoins;
}
