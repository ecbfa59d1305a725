/*
 * Maps payment package records to XML for the generic XmlManager base. XmlTagName, TagNames and
 * GetTagForProperty return the "payment_package" element tag and the tag of each of its eight
 * properties.
 */
using System.Collections.Generic;

public class XmlPaymentPackageManager : XmlManager<CCCEditablePaymentPackage>
{
	public XmlPaymentPackageManager()
		: base()
	{
	}

	public new static string _XmlTagName = "payment_package";
	public static Dictionary<string, string> _TagNames = new Dictionary<string, string>()
	{
			{ "id", "id_payment_package" },
			{ "gameObjectName", "name_gameobject" },
			{ "premiumCoins", "premium_coins" },
			{ "cashValue", "cash_value" },
			{ "status", "status" },
			{ "textId", "id_text" },
			{ "subtitleTextId", "id_subtitle_text" },
			{ "specialTextId", "id_special_text" }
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
	/// A property name absent from _TagNames throws KeyNotFoundException.
	/// </summary>
	public override string GetTagForProperty(string property)
	{
		return _TagNames[property];
	}
}
