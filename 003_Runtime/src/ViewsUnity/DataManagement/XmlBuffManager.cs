/*
 * Binds the generic XML store to buff records, with their tag name and property-to-tag map, plus a
 * lookup by game object name.
 */
using System.Collections.Generic;

public class XmlBuffManager : XmlManager<CCCEditableBuff>
{
	public XmlBuffManager()
		: base()
	{
	}

	public new static string _XmlTagName = "buff";
	public static Dictionary<string, string> _TagNames = new Dictionary<string, string>()
	{
			{ "id", "id_buff" },
			{ "gameObjectName", "name_gameobject" },
			{ "textId", "id_text" },
			{ "faction", "faction" }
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
		// Throws KeyNotFoundException for a property not in the map.
		return _TagNames[property];
	}

	public CCCEditableBuff GetByGameObjectName(string gameObjectName)
	{
		foreach (CCCEditableBuff editable in Cache.Values)
		{
			if (editable.GameObjectName == gameObjectName)
				return editable;
		}
		// Returns the first match in cache order, or throws when none matches.
		throw new NotFoundException("Did not found CCCEditableBuff with gameObjectName = \"" + gameObjectName + "\"");
	}
}
