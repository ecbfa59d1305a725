/*
 * Binds the generic XML store to anchorpoint records: tag name, property-to-tag map, a list of
 * attach types parsed from nested elements, and a lookup by component.
 */
using System;
using System.Collections.Generic;
using Dralavia.Xml;

public class XmlAnchorpointManager : XmlManager<CCCEditableAnchorpoint>
{
	public XmlAnchorpointManager()
		: base()
	{
	}

	/// <summary>
	/// Hides the base static field; the XmlTagName override returns this one.
	/// </summary>
	public new static string _XmlTagName = "anchorpoint";
	public static Dictionary<string, string> _TagNames = new Dictionary<string, string>()
	{
			{ "id", "id_anchorpoint" },
			{ "baseType", "base_type" },
			{ "orientation", "orientation" },
			{ "componentId", "id_component" },
			{ "offsetX", "offset_x" },
			{ "offsetY", "offset_y" }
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

	protected override CCCEditableAnchorpoint CreateFromXml(XmlElement xElement)
	{
		CCCEditableAnchorpoint anchorpoint = base.CreateFromXml(xElement);
		// The list is always created, and stays empty when the record has no attach_types element.
		anchorpoint.AttachTypes = new List<AnchorpointType>();
		foreach (XmlNode childNode in xElement.ChildNodes)
		{
			if (childNode.NodeType == XmlNodeType.Element && childNode.Name == "attach_types")
			{
				foreach (XmlNode attachTypeNode in childNode.ChildNodes)
				{
					if (attachTypeNode.NodeType == XmlNodeType.Element && attachTypeNode.Name == "attach_type")
					{
						// Enum.Parse throws for text that matches no member name or number.
						anchorpoint.AttachTypes.Add((AnchorpointType)Enum.Parse(typeof(AnchorpointType), attachTypeNode.InnerText));
					}
				}
				// Only the first attach_types element is read.
				break;
			}
		}
		return anchorpoint;
	}

	/// <summary>
	/// Scans the whole cache; returns an empty list when no anchorpoint matches.
	/// </summary>
	public IList<CCCEditableAnchorpoint> GetByComponentId(int componentId)
	{
		List<CCCEditableAnchorpoint> result = new List<CCCEditableAnchorpoint>();
		foreach (CCCEditableAnchorpoint editable in Cache.Values)
		{
			if (editable.ComponentId == componentId)
				result.Add(editable);
		}
		return result;
	}
}
