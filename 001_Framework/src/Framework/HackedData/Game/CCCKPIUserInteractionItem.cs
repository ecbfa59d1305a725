using System;

/// Handles all Item interactions from the user
public class CCCKPIUserInteractionItem : CCCKpiObject  {

		/// <summary>
		/// Static counter shared by all item KPIs. It starts at 0 and is independent of the
		/// counters in the other KPI classes.
		/// </summary>
		private static int m_iSendId;

		/// <summary>
		/// Inits the specified _interaction_type, _item_id ,_item_category and _reason.
		/// </summary>
		/// <param name="_player">_player.</param>
		/// <param name="_clientInfo">_client info.</param>
		/// <param name="_interactionType">_interaction type.</param>
		/// <param name="_itemName">_item_id name.</param>
		/// <param name="_itemCategoryId">_item category Id.</param>
		/// <param name="_reason">_reason.</param>	    
		public void init(CCCBasePlayer _player, ClientInfo _clientInfo, int _interactionType, String _itemName, int _itemCategoryId, String _reason)
		{
			// Fields are written in a fixed order: type, general data, interaction type, item
			// name, category id, reason. Each ends with a comma.
			m_InnerJsonData.Append(KPI_TYPE);
			m_InnerJsonData.Append(':');
			m_InnerJsonData.Append(TYPE_USER_INTERACTION_ITEM);
			m_InnerJsonData.Append(',');

		AppendGeneralJsonData(m_InnerJsonData, _player, _clientInfo, m_iSendId++);

			m_InnerJsonData.Append(INTERACTION_TYPE);
			m_InnerJsonData.Append(":");
			m_InnerJsonData.Append(_interactionType);
			m_InnerJsonData.Append(",");

			// Item name and reason are single-quoted strings; interaction type and category id are
			// written bare.
			m_InnerJsonData.Append(ITEM_NAME);
			m_InnerJsonData.Append(":'");
			m_InnerJsonData.Append(_itemName);
			m_InnerJsonData.Append("',");

			m_InnerJsonData.Append(ITEM_CATEGORY_ID);
			m_InnerJsonData.Append(':');
			m_InnerJsonData.Append(_itemCategoryId);
			m_InnerJsonData.Append(',');

			m_InnerJsonData.Append(REASON);
			m_InnerJsonData.Append(":'");
			m_InnerJsonData.Append(_reason);
			m_InnerJsonData.Append("',");
		}
}
