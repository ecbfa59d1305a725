/*
 * Tells the generic XmlManager base how daily login reward records appear in XML. It supplies the
 * element tag through XmlTagName, and the tag for each record property through TagNames and
 * GetTagForProperty.
 */
using System.Collections.Generic;

public class XmlDailyLoginRewardManager : XmlManager<CCCEditableDailyLoginReward>
{
	public XmlDailyLoginRewardManager()
		: base()
	{
	}

	public new static string _XmlTagName = "daily_login_reward";
	public static Dictionary<string, string> _TagNames = new Dictionary<string, string>()
	{
			{ "id", "id_daily_login_reward" },
			{ "numberOfDays", "number_of_days" },
			{ "vc", "vc" },
			{ "rc", "rc" },
			{ "generalobjectCategory", "generalobject_category" },
			{ "generalobjectId", "id_generalobject" },
			{ "generalobjectAmount", "generalobject_amount" }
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
	/// Throws KeyNotFoundException for a property name missing from _TagNames. Keys match
	/// case-sensitively, so "generalObjectId" fails where "generalobjectId" works.
	/// </summary>
	public override string GetTagForProperty(string property)
	{
		return _TagNames[property];
	}
}
