/// Handles all error kpis
public class CCCKPIError : CCCKpiObject
{
    /// <summary>
    /// Shared by every CCCKPIError instance; each init hands the current value to
    /// AppendGeneralJsonData and then increments it, so successive error records get 0, 1, 2 and so
    /// on.
    /// </summary>
    private static int m_iSendId;

	/// Inits the specified player.
    public void init(CCCBasePlayer player, ClientInfo clientInfo, string clientVersionDesc, string _errorMessage)
    {
        // The record opens with the KPI type marker, before the general player and client fields.
        m_InnerJsonData.Append(KPI_TYPE);
        m_InnerJsonData.Append(':');
        m_InnerJsonData.Append(TYPE_ERROR);
        m_InnerJsonData.Append(',');

        AppendGeneralJsonData(m_InnerJsonData, player, clientInfo, m_iSendId++);

        m_InnerJsonData.Append(FORMATTED_STORE_PRICE);
        m_InnerJsonData.Append(":'");
        m_InnerJsonData.Append(clientVersionDesc);
        m_InnerJsonData.Append("',");

        m_InnerJsonData.Append(ERROR_MESSAGE);
        m_InnerJsonData.Append(":'");
        m_InnerJsonData.Append(_errorMessage);
        m_InnerJsonData.Append("',");
    }
}
