/*
 * Decodes an attack report message for the game plugin. It reads three counters, then a
 * count-prefixed list of attack entries, each read field by field. The constructor sets the target
 * plugin, plugin id and message type used to route it.
 */
using System;

public class CCCompleteAttackReport : CPluginMessage
{
    public class AttackReportEntry
    {
        public int m_AttackId;
        public DateTime m_Time;
        public int m_EnemyId;
        public int m_EnemyLevel;
        public int m_HonourDiff;
        public string m_EnemyName;
        public bool m_WasWin;
    }

    public int m_LatestHonour;
    public int m_ReportWins;
    public int m_ReportLooses;
    public AttackReportEntry[] m_Entries = new AttackReportEntry[0];

    public CCCompleteAttackReport()
    {
        m_eTargetPlugin = ETargetPlugin.EPlugin_Game;
        m_PluginId = (int)letn.EGamePlugin.EPlugin_CannonCracker;
        m_Type = (int)EMessageType.CCCompleteAttackReport;
    }

    protected override void SerializeData()
    {
    }

    protected override void DeSerializeData()
    {
        m_LatestHonour = ReadInt();
        m_ReportWins = ReadInt();
        m_ReportLooses = ReadInt();
        // The entry count comes first, and a count of 0 leaves an empty array. Each entry's seven
        // fields must then be read in exactly this order, or every later value is misread.
        m_Entries = new AttackReportEntry[ReadInt()];
        for (int i = 0; i < m_Entries.Length; ++i)
        {
            AttackReportEntry entry = new AttackReportEntry();
            entry.m_AttackId = ReadInt();
            entry.m_Time = ReadTime();
            entry.m_EnemyId = ReadInt();
            entry.m_EnemyLevel = ReadInt();
            entry.m_HonourDiff = ReadInt();
            entry.m_EnemyName = ReadString();
            entry.m_WasWin = ReadBool();
            m_Entries[i] = entry;
        }
    }
}
