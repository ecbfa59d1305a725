/*
 * Describes one field entry: its faction, distance, category, scene and tileset names, level
 * index, two player positions, a static fortress Id, wind settings, Ap and Hp bounds, and four
 * obsolete Ids. DeepClone copies every property into a new instance, the obsolete ones included.
 * Equals, GetHashCode and the == and != operators go by Id alone, so two entries with the same Id
 * count as one key in a dictionary or hash set even when their other values differ.
 */
using System;

public class CCCBaseField : CCIDeeplyCloneable<CCCBaseField>
{
	public int Id { get; set; }
	public Faction Faction { get; set; }
	public FieldDistance Distance { get; set; }
	public string NameScene{ get; set; }
	public string NameTileset { get; set; }
	public int LevelIndex{ get; set; }
	public int PosPlayer1 { get; set; }
	public int PosPlayer2 { get; set; }
	public FieldCategory Category { get; set; }
	public int StaticFortressId { get; set; }
	public float WindMax { get; set; }
	public float WindTimer { get; set; }
	public float WindMaxChange { get; set; }
	public WindDirection WindDirection { get; set; }
	/// <summary>
	/// The min and max pairs are plain values; nothing in the class keeps MinAp at or below MaxAp,
	/// or MinHp at or below MaxHp.
	/// </summary>
	public int MinAp { get; set; }
	public int MaxAp { get; set; }
	public int MinHp { get; set; }
	public int MaxHp { get; set; }

	// Obsolete but left in for downwards compability:
	[Obsolete]
	public int TitleTextId { get; set; }
	[Obsolete]
	public int DescriptionTextId { get; set; }
	[Obsolete]
	public int SceneId { get; set; }
	[Obsolete]
	public int ScenarioId { get; set; }

	public CCCBaseField()
	{
	}

	/*****************************************
     * Cloning:
     ****************************************/
	public CCCBaseField DeepClone()
	{
		// Copies property by property, so a property added to the class must be added here too, or
		// clones will carry the type default instead of the source value.
		return new CCCBaseField()
		{
			Id = this.Id,
			Faction = this.Faction,
			Distance = this.Distance,
			NameScene = this.NameScene,
			NameTileset = this.NameTileset,
			LevelIndex = this.LevelIndex,
			PosPlayer1 = this.PosPlayer1,
			PosPlayer2 = this.PosPlayer2,
			Category = this.Category,
			StaticFortressId = this.StaticFortressId,
			WindMax = this.WindMax,
			WindTimer = this.WindTimer,
			WindMaxChange = this.WindMaxChange,
			WindDirection = this.WindDirection,
			MinAp = this.MinAp,
			MaxAp = this.MaxAp,
			MinHp = this.MinHp,
			MaxHp = this.MaxHp,

			// Obsolete but left in for downwards compability:
			TitleTextId = this.TitleTextId,
			DescriptionTextId = this.DescriptionTextId,
			SceneId = this.SceneId,
			ScenarioId = this.ScenarioId,
		};
	}

	/*****************************************
     * Comparing:
     ****************************************/
	public override int GetHashCode()
	{
		return Id;
	}

	public override bool Equals(object obj)
	{
		return obj is CCCBaseField && obj != null && ((CCCBaseField)obj).Id == this.Id;
	}

	public static bool operator ==(CCCBaseField left, CCCBaseField right)
	{
		if (!(object.ReferenceEquals(left, null) || object.ReferenceEquals(right, null)))
			return left.Id == right.Id;
		else
			return object.ReferenceEquals(left, right);
	}

	public static bool operator !=(CCCBaseField left, CCCBaseField right)
	{
		if (!(object.ReferenceEquals(left, null) || object.ReferenceEquals(right, null)))
			return !(left.Id == right.Id);
		else
			return !object.ReferenceEquals(left, right);
	}
}
