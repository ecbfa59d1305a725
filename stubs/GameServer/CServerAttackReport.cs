// Stand-in for the game server's report to a player of an attack on its fortress (CCCompleteAttackReport's entries),
// kept with the player until its client confirms it.
public class CServerAttackReport
{
	public int m_AttackId;
	public double m_Time;
	public int m_EnemyId;
	public int m_EnemyLevel;
	public int m_HonourDiff;
	public string m_EnemyName;
	public bool m_WasWin;
}
