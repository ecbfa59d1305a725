/*
 * Maps effect records to XML for the generic XmlManager base: the element tag "effect" and the tag
 * of each of its three properties.
 */
using System.Collections.Generic;

public class XmlEffectManager : XmlManager<CCCEditableEffect>
{
	public XmlEffectManager()
		: base()
	{
	}

	public new static string _XmlTagName = "effect";
	public static Dictionary<string, string> _TagNames = new Dictionary<string, string>()
	{
			{ "id", "id_effect" },
			{ "textId", "id_text" },
			{ "gameObjectName", "name_gameobject" }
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

	/// <summary>
	/// An unknown property name throws KeyNotFoundException from the dictionary lookup.
	/// </summary>
	public override string GetTagForProperty(string property)
	{
		return _TagNames[property];
	}
}
