/*
 * Converts ammo records between an XML document and CCCEditableAmmo objects for the XmlManager
 * base class. The base builds each object and this class fills in its nested stage list. Save
 * first rewrites that stage list inside the record's XML element, then calls the base save. The
 * lookup methods scan the cached objects one by one.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Dralavia.Xml;

public class XmlAmmoManager : XmlManager<CCCEditableAmmo>
{
	public XmlAmmoManager()
		: base()
	{
	}

	/// <summary>
	/// Hides the base static of the same name; the XmlTagName override below returns this value.
	/// </summary>
	public new static string _XmlTagName = "ammo";
	/// <summary>
	/// Keys are property names and values are XML element tags. GetTagForProperty indexes this map
	/// directly, so a key that is not listed throws KeyNotFoundException.
	/// </summary>
	public static Dictionary<string, string> _TagNames = new Dictionary<string, string>()
	{
			{ "id", "id_ammo" },
			{ "textId", "id_text" },
			{ "gameObjectName", "name_gameobject" },
			{ "faction", "faction" },
			{ "ammoCategory", "ammo_category" },
			{ "defaultDamage", "default_damage" },
			{ "defaultMass", "default_mass" },
			{ "effectId", "id_effect" },
			{ "defaultSpeedFactor", "default_speed_factor" }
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

	protected override CCCEditableAmmo CreateFromXml(XmlElement xElement)
	{
		CCCEditableAmmo newAmmo = base.CreateFromXml(xElement);
		// The list is always replaced, so a record with no ammo_stages element ends up with an
		// empty list rather than null.
		newAmmo.AmmoStages = new List<CCCBaseAmmoStage>();
		//parse ammo stages
		foreach (XmlNode childNode in xElement.ChildNodes)
		{
			if (childNode.NodeType == XmlNodeType.Element)
			{
				if (childNode.Name == "ammo_stages")
				{
					foreach (XmlNode ammoStageNode in childNode.ChildNodes)
					{
						if (ammoStageNode.NodeType == XmlNodeType.Element)
						{
							if (ammoStageNode.Name == "ammo_stage")
							{
								// A stage field missing from the XML keeps whatever value the new
								// CCCBaseAmmoStage already holds.
								CCCBaseAmmoStage ammoStage = new CCCBaseAmmoStage();
								foreach (XmlNode propertyNode in ammoStageNode.ChildNodes)
								{
									if (propertyNode.NodeType != XmlNodeType.Element)
										continue;

									if (propertyNode.Name == "stage")
									{
										try
										{
											// Invariant culture makes text such as "1.5" parse the
											// same way on every locale. Text that cannot be parsed
											// stores MinValue as a marker. Only FormatException is
											// caught, so an integer such as "99999999999" raises
											// OverflowException to the caller.
											ammoStage.Stage = Convert.ToInt32(propertyNode.InnerText, CultureInfo.InvariantCulture);
										}
										catch (FormatException)
										{
											ammoStage.Stage = Int32.MinValue;
										}
									}
									if (propertyNode.Name == "damage")
									{
										try
										{
											ammoStage.Damage = Convert.ToSingle(propertyNode.InnerText, CultureInfo.InvariantCulture);
										}
										catch (FormatException)
										{
											ammoStage.Damage = Single.MinValue;
										}
									}
									if (propertyNode.Name == "mass")
									{
										try
										{
											ammoStage.Mass = Convert.ToSingle(propertyNode.InnerText, CultureInfo.InvariantCulture);
										}
										catch (FormatException)
										{
											ammoStage.Mass = Single.MinValue;
										}
									}
									if (propertyNode.Name == "speed_factor")
									{
										try
										{
											ammoStage.SpeedFactor = Convert.ToSingle(propertyNode.InnerText, CultureInfo.InvariantCulture);
										}
										catch (FormatException)
										{
											ammoStage.SpeedFactor = Single.MinValue;
										}
									}
								}
								newAmmo.AmmoStages.Add(ammoStage);
							}
						}
					}
					// Only the first ammo_stages element is read; any later ones are ignored.
					break;
				}
			}
		}
		return newAmmo;
	}

	public override void Save(Editable editable)
	{
		XmlElement xEditable = null;
		// Finds the record whose id-tag child has text equal to XId. The comparison is between
		// strings, so "007" does not match an XId of 7.
		foreach (XmlNode node in XmlRoot.ChildNodes)
		{
			if (node.NodeType == XmlNodeType.Element)
			{
				foreach (XmlNode childNode in node.ChildNodes)
				{
					if (childNode.NodeType == XmlNodeType.Element)
					{
						if (GetTagForProperty("id") == childNode.Name
							&& String.Empty + editable.XId == childNode.InnerText)
						{
							xEditable = (XmlElement)node;
							break;
						}
					}
				}
				if (xEditable != null)
					break;
			}
		}
		CCCEditableAmmo ammo = (CCCEditableAmmo)editable;
		XmlElement xAmmoStages = null;
		// xEditable is null when no record matched, and in that case this loop throws
		// NullReferenceException.
		foreach (XmlNode childNode in xEditable.ChildNodes)
		{
			if (childNode.NodeType == XmlNodeType.Element
				&& childNode.Name == "ammo_stages")
			{
				// RemoveAll clears the existing children and attributes, so the stages are rebuilt
				// from scratch rather than appended after the old ones.
				childNode.RemoveAll();
				xAmmoStages = (XmlElement)childNode;
				break;
			}
		}
		if (xAmmoStages == null)
		{
			xAmmoStages = Document.CreateElement("ammo_stages");
			xEditable.AppendChild(xAmmoStages);
		}
		// A null AmmoStages still leaves an empty ammo_stages element in the record.
		if (ammo.AmmoStages != null)
		{
			foreach (CCCBaseAmmoStage ammoStage in ammo.AmmoStages)
			{
				XmlElement xAmmoStage = Document.CreateElement("ammo_stage");
				XmlElement xStage = Document.CreateElement("stage");
				xStage.InnerText = String.Empty + ammoStage.Stage;
				xAmmoStage.AppendChild(xStage);
				XmlElement xDamage = Document.CreateElement("damage");
				// Invariant formatting writes 1.5 as "1.5", never "1,5", which matches the
				// invariant parsing in CreateFromXml.
				xDamage.InnerText = ammoStage.Damage.ToString(CultureInfo.InvariantCulture);
				xAmmoStage.AppendChild(xDamage);
				XmlElement xMass = Document.CreateElement("mass");
				xMass.InnerText = ammoStage.Mass.ToString(CultureInfo.InvariantCulture);
				xAmmoStage.AppendChild(xMass);
				XmlElement xSpeedFactor = Document.CreateElement("speed_factor");
				xSpeedFactor.InnerText = ammoStage.SpeedFactor.ToString(CultureInfo.InvariantCulture);
				xAmmoStage.AppendChild(xSpeedFactor);
				xAmmoStages.AppendChild(xAmmoStage);
			}
		}
		// The base save runs only after the stage elements have been rebuilt in Document.
		base.Save(editable);
	}

	/// <summary>
	/// Returns the first match in Cache.Values order and throws NotFoundException when nothing
	/// matches.
	/// </summary>
	public CCCEditableAmmo GetByTextId(int textId)
	{
		foreach (CCCEditableAmmo editable in Cache.Values)
		{
			if (editable.TextId == textId)
				return editable;
		}
		throw new NotFoundException("Did not found CCCEditableAmmo with textId = \"" + textId + "\"");
	}

	public CCCEditableAmmo GetByGameObjectName(string gameObjectName)
	{
		foreach (CCCEditableAmmo editable in Cache.Values)
		{
			if (editable.GameObjectName == gameObjectName)
				return editable;
		}
		throw new NotFoundException("Did not found CCCEditableAmmo with gameObjectName = \"" + gameObjectName + "\"");
	}

	/// <summary>
	/// Returns a new list. When nothing matches the list is empty; this method never throws for
	/// that case.
	/// </summary>
	public IList<CCCEditableAmmo> GetByFaction(Faction faction)
	{
		List<CCCEditableAmmo> result = new List<CCCEditableAmmo>();
		foreach (CCCEditableAmmo editable in Cache.Values)
		{
			if (editable.Faction == faction)
				result.Add(editable);
		}
		return result;
	}

	public IList<CCCEditableAmmo> GetByAmmoCategory(AmmoCategory ammoCategory)
	{
		List<CCCEditableAmmo> result = new List<CCCEditableAmmo>();
		foreach (CCCEditableAmmo editable in Cache.Values)
		{
			if (editable.AmmoCategory == ammoCategory)
				result.Add(editable);
		}
		return result;
	}

	public IList<CCCEditableAmmo> GetByEffectId(int effectId)
	{
		List<CCCEditableAmmo> result = new List<CCCEditableAmmo>();
		foreach (CCCEditableAmmo editable in Cache.Values)
		{
			if (editable.EffectId == effectId)
				result.Add(editable);
		}
		return result;
	}
}
