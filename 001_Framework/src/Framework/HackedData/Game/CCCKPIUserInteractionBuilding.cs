using System;

/// Handles all building interactions from the user
public class CCCKPIUserInteractionBuilding : CCCKpiObject  {

	/// <summary>
	/// Private and static to this class. All instances share it, it starts at 0 and it counts
	/// independently of the other KPI types, so ids are unique only within this type.
	/// </summary>
	private static int m_iSendId;

	/// <summary>
	/// Inits the specified _interaction_type.
	/// </summary>
	/// <param name="_player">_player.</param>
	/// <param name="_clientInfo">_client info.</param>
	/// <param name="_interactionType">_interaction type.</param>
	/// <param name="_buildingName">_building name.</param>
	/// <param name="_buildingCategoryId">_building category id.</param>
	/// <param name="_newLevel">_new level.</param>	
    public void init(CCCBasePlayer _player, ClientInfo _clientInfo, int _interactionType, 
                        String _buildingName, int _buildingCategoryId, int _newLevel)
    {
			// Fields are written in a fixed order: type, general data, interaction type, building
			// name, category id, new level. Each ends with a comma.
			m_InnerJsonData.Append(KPI_TYPE);
			m_InnerJsonData.Append(':');
			m_InnerJsonData.Append(TYPE_USER_INTERACTION_BUILDING);
			m_InnerJsonData.Append(',');

			//General infos
			AppendGeneralJsonData(m_InnerJsonData, _player, _clientInfo, m_iSendId++);

			//specific infos
			m_InnerJsonData.Append(INTERACTION_TYPE);
			m_InnerJsonData.Append(':');
			m_InnerJsonData.Append(_interactionType);
			m_InnerJsonData.Append(',');

			// Only the building name is wrapped in single quotes; the integer fields are written
			// bare.
			m_InnerJsonData.Append(BUILDING_NAME);
			m_InnerJsonData.Append(":'");
			m_InnerJsonData.Append(_buildingName);
			m_InnerJsonData.Append("',");

			m_InnerJsonData.Append(BUILDING_CATEGORY_ID);
			m_InnerJsonData.Append(':');
			m_InnerJsonData.Append(_buildingCategoryId);
			m_InnerJsonData.Append(',');

			m_InnerJsonData.Append(NEW_LEVEL);
			m_InnerJsonData.Append(':');
			m_InnerJsonData.Append(_newLevel);
			m_InnerJsonData.Append(',');


		}
	
}
