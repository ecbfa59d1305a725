/// <summary>
/// Price of a slot in premium and in-game amounts, both zero by default.
/// </summary>
class CCCSlotPrice
{
    public int  m_Premium   = 0;
    public int  m_Ingame    = 0;
}
