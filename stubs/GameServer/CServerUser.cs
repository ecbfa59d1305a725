// Stand-in for the game server's record of one player: login, the info the client reports, its save blocks and fortresses.
using System.Collections.Generic;
using System.Text.Json.Serialization;

public class CServerUser
{
	public int m_Id;
	public string m_Login;
	public string m_Password;
	public string m_Name;
	public string m_Language;
	public double m_LastLogin;
	public int m_Level;
	public int m_Xp;
	public int m_Honour;
	public int m_Achievements;
	public int m_Campaign;
	public int m_Stars;
	public int m_VC;
	public int m_RC;
	public int m_NumSyncMatches;
	public int m_NumSyncMatchesWon;
	public int m_NumSyncMatchesLost;
	public Dictionary<int, CServerBlock> m_Blocks = new Dictionary<int, CServerBlock>();
	// the coupon codes whose gift the user has had
	public List<string> m_Coupons = new List<string>();
	// the attacks on the player's fortress its client has not confirmed yet
	public List<CServerAttackReport> m_AttackReports = new List<CServerAttackReport>();

	// the connection the user is logged in on, null when offline
	[JsonIgnore]
	public CServerConnection m_Connection;

	// honour won this week (m_Week: weeks since 1970)
	public int m_WeekHonour;
	public int m_Week;
	public List<CServerFortress> m_Fortresses = new List<CServerFortress>();
}
