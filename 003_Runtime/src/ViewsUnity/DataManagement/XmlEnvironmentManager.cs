/*
 * Supplies the XML tag names for environment records to the generic XmlManager base, and adds a
 * lookup of a cached record by its type string.
 */
using System.Collections.Generic;

public class XmlEnvironmentManager : XmlManager<CCCEditableEnvironment>
{
	public XmlEnvironmentManager()
		: base()
	{
	}

	public new static string _XmlTagName = "environment";
	public static Dictionary<string, string> _TagNames = new Dictionary<string, string>()
	{
			{ "id", "id_environment" },
			{ "type", "type" },
			{ "hp", "hp" },
			{ "damage", "damage" },
			{ "mass", "mass" },
			{ "speedFactor", "speed_factor" },
			{ "effectId", "id_effect" }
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
	/// Scans the cached records and returns the first one the cache yields whose Type equals the
	/// argument (ordinal, case-sensitive). When none matches it throws NotFoundException instead of
	/// returning null.
	/// </summary>
	public CCCEditableEnvironment GetByType(string type)
	{
		foreach (CCCEditableEnvironment editable in Cache.Values)
		{
			if (editable.Type == type)
				return editable;
		}
		throw new NotFoundException("Did not found CCCEditableEnvironment with type = \"" + type + "\"");
	}
}
