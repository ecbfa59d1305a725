/// <summary>
/// Outgoing reply routed like the attack report message, with the same target plugin and plugin id;
/// serializing writes only the m_AttackIds integer.
/// </summary>
public class CCCompleteAttackReportReply : CPluginMessage
{
    public int m_AttackIds;

    public CCCompleteAttackReportReply()
    {
        m_eTargetPlugin = ETargetPlugin.EPlugin_Game;
        m_PluginId = (int)letn.EGamePlugin.EPlugin_CannonCracker;
        m_Type = (int)EMessageType.CCCompleteAttackReportReply;
    }

    protected override void SerializeData()
    {
        Write(m_AttackIds);
    }

    protected override void DeSerializeData()
    {
    }
}
