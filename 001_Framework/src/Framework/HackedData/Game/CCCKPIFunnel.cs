/// Handles all calls for funnel statistics
public class CCCKPIFunnel : CCCKpiObject  {
    /// <summary>
    /// Counter shared by all funnel records and kept apart from the other KPI classes' counters;
    /// each init passes the current value and then increments it.
    /// </summary>
    private static int m_iSendId;

    /// Inits the specified player.
    public void init(CCCBasePlayer player, ClientInfo clientInfo, string funnelEventName, int stepNumber)
    {
        m_InnerJsonData.Append(KPI_TYPE);
        m_InnerJsonData.Append(":");
        m_InnerJsonData.Append(TYPE_ACCOUNT_FUNNEL);
        m_InnerJsonData.Append(",");

        AppendGeneralJsonData(m_InnerJsonData, player, clientInfo, m_iSendId++);

        m_InnerJsonData.Append(FUNNEL_EVENT_NAME);
        m_InnerJsonData.Append(":'");
        m_InnerJsonData.Append(funnelEventName);
        m_InnerJsonData.Append("',");

        // The step number is written as a bare number, while the event name above is quoted.
        m_InnerJsonData.Append(STEP_NUMBER);
        m_InnerJsonData.Append(':');
        m_InnerJsonData.Append(stepNumber);
        m_InnerJsonData.Append(',');
    }
}
