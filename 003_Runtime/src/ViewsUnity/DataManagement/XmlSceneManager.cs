/*
 * Supplies the XML tag names for scene records to the generic XmlManager base, and adds a lookup
 * of a cached scene by the name of its game object.
 */
using System.Collections.Generic;

public class XmlSceneManager : XmlManager<CCCEditableScene>
{
	public XmlSceneManager()
		: base()
	{
	}

	public new static string _XmlTagName = "scene";
	public static Dictionary<string, string> _TagNames = new Dictionary<string, string>()
	{
			{ "id", "id_scene" },
			{ "textId", "id_text" },
			{ "gameObjectName", "name_gameobject" },
			{ "spriteName", "name_sprite" },
			{ "airDensity", "air_density" },
			{ "gravity", "gravity" },
			{ "numScenarios", "num_scenarios" },
			{ "faction", "faction" },
			{ "windDefaultMax", "wind_default_max" },
			{ "windDefaultTimer", "wind_default_timer" }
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
	/// Scans the cache linearly and returns the first scene whose GameObjectName equals the
	/// argument exactly. A null argument matches only a scene whose name is null, and no match
	/// throws NotFoundException.
	/// </summary>
	public CCCEditableScene GetByGameObjectName(string gameObjectName)
	{
		foreach (CCCEditableScene editable in Cache.Values)
		{
			if (editable.GameObjectName == gameObjectName)
				return editable;
		}
		throw new NotFoundException("Did not found CCCEditableScene with gameObjectName = \"" + gameObjectName + "\"");
	}
}
