/*
 * Binds the generic XML store to component records, with their tag name and property-to-tag map,
 * plus lookups by game object name and by ammo id.
 */
using System.Collections.Generic;

public class XmlComponentManager : XmlManager<CCCEditableComponent>
{
	public XmlComponentManager()
		: base()
	{
	}

	public new static string _XmlTagName = "component";
	/// <summary>
	/// Keys are property names, turned into value keys by upper-casing the first letter (for
	/// example "reloadtime" becomes "Reloadtime"); values are the XML tags.
	/// </summary>
	public static Dictionary<string, string> _TagNames = new Dictionary<string, string>()
	{
			{ "id", "id_component" },
			{ "textId", "id_text" },
			{ "gameObjectName", "name_gameobject" },
			{ "faction", "faction" },
			{ "category", "category" },
			{ "requiredLevel", "required_level" },
			{ "repairCostIngame", "repair_cost_ingame" },
			{ "repairCostPremium", "repair_cost_premium" },
			{ "stageDef", "stage_def" },
			{ "stageOff", "stage_off" },
			{ "hp", "hp" },
			{ "nextLevelDefId", "id_next_level_def" },
			{ "nextLevelOffId", "id_next_level_off" },
			{ "nextLevelLinearId", "id_next_level_linear" },
			{ "bestId", "id_best" },
			{ "weaponCategory", "weapon_category" },
			{ "ammoCategory", "ammo_category" },
			{ "reloadtime", "reloadtime" },
			{ "maxangle", "maxangle" },
			{ "minangle", "minangle" },
			{ "angleChangeSpeed", "angle_change_speed" },
			{ "powerChangeSpeed", "power_change_speed" },
			{ "standardAmmoId", "id_standard_ammo" },
			{ "boostedAmmoId", "id_boosted_ammo" },
			{ "vanityitemCategory", "vanityitem_category" },
			{ "flags", "flags" },
			{ "coinsPerShot", "coins_per_shot" }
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

	public CCCEditableComponent GetByGameObjectName(string gameObjectName)
	{
		// Returns the first match in cache order; when several components share a name, only one
		// is returned.
		foreach (CCCEditableComponent editable in Cache.Values)
		{
			if (editable.GameObjectName == gameObjectName)
				return editable;
		}
		// Throws instead of returning null when no component matches.
		throw new NotFoundException("Did not found CCCEditableComponent with gameObjectName = \"" + gameObjectName + "\"");
	}

	public IList<CCCEditableComponent> GetByBoostedAmmoId(int boostedAmmoId)
	{
		List<CCCEditableComponent> result = new List<CCCEditableComponent>();
		// Scans the whole cache; returns an empty list when no component matches.
		foreach (CCCEditableComponent editable in Cache.Values)
		{
			if (editable.BoostedAmmoId == boostedAmmoId)
				result.Add(editable);
		}
		return result;
	}

	public IList<CCCEditableComponent> GetByStandardAmmoId(int standardAmmoId)
	{
		List<CCCEditableComponent> result = new List<CCCEditableComponent>();
		// Same scan as the boosted-ammo lookup, compared against the standard ammo id instead.
		foreach (CCCEditableComponent editable in Cache.Values)
		{
			if (editable.StandardAmmoId == standardAmmoId)
				result.Add(editable);
		}
		return result;
	}
}
