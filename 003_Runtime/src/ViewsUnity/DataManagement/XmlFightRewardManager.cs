/*
 * Supplies the XML tag names for fight reward records to the generic XmlManager base, and adds a
 * lookup of a cached reward by its RewardType.
 */
using System.Collections.Generic;

public class XmlFightRewardManager : XmlManager<CCCEditableFightReward>
{
	public XmlFightRewardManager()
		: base()
	{
	}

	public new static string _XmlTagName = "fight_reward";
	public static Dictionary<string, string> _TagNames = new Dictionary<string, string>()
	{
			{ "id", "id_fight_reward" },
			{ "type", "type" },
			{ "xp", "xp" },
			{ "vc", "vc" },
			{ "rc", "rc" }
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
	/// Returns the first cached reward with an equal RewardType. With no match it throws
	/// NotFoundException, whose message carries the enum value's name.
	/// </summary>
	public CCCEditableFightReward GetByType(RewardType type)
	{
		foreach (CCCEditableFightReward editable in Cache.Values)
		{
			if (editable.Type == type)
				return editable;
		}
		throw new NotFoundException("Did not found CCCEditableFightReward with type = \"" + type + "\"");
	}
}
