/// <summary>
/// Inventory item whose category is set to Buff when constructed.
/// </summary>
public class CCCBasePlayerBuff : CCCBaseInventoryItem
{
    public CCCBasePlayerBuff()
    {
        this.GeneralobjectCategory = GeneralobjectCategory.Buff;
    }
}
