/*
 * Supplies the XML tag names for field records to the generic XmlManager base, and adds a query
 * for every cached field tied to one static fortress id. The property keys in _TagNames are the
 * only names GetTagForProperty accepts; any other name throws KeyNotFoundException.
 */
using System.Collections.Generic;

public class XmlFieldManager : XmlManager<CCCEditableField>
{
	public XmlFieldManager()
		: base()
	{
	}

	public new static string _XmlTagName = "field";
	public static Dictionary<string, string> _TagNames = new Dictionary<string, string>()
	{
			{ "id", "id_field" },
			{ "faction", "faction" },
			{ "distance", "distance" },
			{ "nameScene", "name_scene" },
			{ "nameTileset", "name_tileset" },
			{ "levelIndex", "level_index" },
			{ "posPlayer1", "pos_player1" },
			{ "posPlayer2", "pos_player2" },
			{ "category", "category" },
			{ "staticFortressId", "id_static_fortress" },
			{ "windMax", "wind_max" },
			{ "windTimer", "wind_timer" },
			{ "windMaxChange", "wind_max_change" },
			{ "windDirection", "wind_direction" },
			{ "minAp", "min_ap" },
			{ "maxAp", "max_ap" },
			{ "minHp", "min_hp" },
			{ "maxHp", "max_hp" },
			{ "titleTextId", "id_title_text" },
			{ "descriptionTextId", "id_description_text" },
			{ "sceneId", "id_scene" },
			{ "scenarioId", "id_scenario" }
		};

	public override string XmlTagName
	{
		get
		{
			return _XmlTagName;
		}
	}

	public override Dictionary<string, string> TagNames
	{
		get
		{
			return _TagNames;
		}
	}

	public override string GetTagForProperty(string property)
	{
		return _TagNames[property];
	}

	/// <summary>
	/// Unlike the single-record lookups beside it, this does not throw NotFoundException. It
	/// collects all cached fields whose StaticFortressId matches into a new list, which is empty
	/// when none do, so callers check Count rather than catch.
	/// </summary>
	public IList<CCCEditableField> GetByStaticFortressId(int staticFortressId)
	{
		List<CCCEditableField> result = new List<CCCEditableField>();
		foreach (CCCEditableField editable in Cache.Values)
		{
			if (editable.StaticFortressId == staticFortressId)
				result.Add(editable);
		}
		return result;
	}
}
