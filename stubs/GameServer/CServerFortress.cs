// Stand-in for the game server's copy of a fortress configuration a player sent (CCCAddFortressConfigurationRequest).
public class CServerFortress
{
	public int m_Id;
	public double m_Time;
	public int m_Slot;
	public string m_Name;
	public byte[] m_Components;
	public int m_TotalAp;
	public int m_TotalHp;
	public int[] m_VanityItems;
}
