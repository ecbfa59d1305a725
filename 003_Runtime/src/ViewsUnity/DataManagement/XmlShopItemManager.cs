/*
 * Supplies the XML tag names for shop item records to the generic XmlManager base, and adds a
 * query for all cached shop items that offer one general object.
 */
using System.Collections.Generic;

public class XmlShopItemManager : XmlManager<CCCEditableShopItem>
{
	public XmlShopItemManager()
		: base()
	{
	}

	public new static string _XmlTagName = "shop_item";
	public static Dictionary<string, string> _TagNames = new Dictionary<string, string>()
	{
			{ "id", "id_shop_item" },
			{ "generalObjectId", "id_general_object" },
			{ "generalObjectCategory", "general_object_category" },
			{ "subtitleTextId", "id_subtitle_text" },
			{ "specialTextId", "id_special_text" },
			{ "ingameCost", "ingame_cost" },
			{ "premiumCost", "premium_cost" },
			{ "requiredLevel", "required_level" },
			{ "amount", "amount" },
			{ "startTime", "start_time" },
			{ "endTime", "end_time" }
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
	/// Builds a new list of every cached item whose GeneralObjectId matches, in cache order. It
	/// returns an empty list rather than throwing when none match, and one object sold in several
	/// offers yields several entries.
	/// </summary>
	public List<CCCEditableShopItem> GetByGeneralObjectId(int generalObjectId)
	{
		List<CCCEditableShopItem> result = new List<CCCEditableShopItem>();
		foreach (CCCEditableShopItem editable in Cache.Values)
		{
			if (editable.GeneralObjectId == generalObjectId)
				result.Add(editable);
		}
		return result;
	}
}
