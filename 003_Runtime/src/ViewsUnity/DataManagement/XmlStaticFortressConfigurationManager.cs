/*
 * Maps static fortress configuration records to XML for the generic XmlManager base: the element
 * tag, and the tags of their id, text id and components properties.
 */
using System.Collections.Generic;

public class XmlStaticFortressConfigurationManager : XmlManager<CCCEditableStaticFortressConfiguration>
{
	public XmlStaticFortressConfigurationManager()
		: base()
	{
	}

	public new static string _XmlTagName = "static_fortress_configuration";
	public static Dictionary<string, string> _TagNames = new Dictionary<string, string>()
	{
			{ "id", "id_static_fortress_configuration" },
			{ "textId", "id_text" },
			{ "components", "components" }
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
	/// An unknown property name throws KeyNotFoundException.
	/// </summary>
	public override string GetTagForProperty(string property)
	{
		return _TagNames[property];
	}
}
