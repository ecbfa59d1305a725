/*
 * Plain data component whose public fields are set in the inspector. It holds a component's base,
 * gun and end sprites, its anchor points, its effect and spawn objects, and its category, faction
 * and weapon category. It has no behaviour of its own.
 */
using System;
using System.Reflection;
using UnityEngine;

[Serializable, ObfuscationAttribute(Exclude = true)]
public class CComponentSetup : MonoBehaviour
{
	public GameObject BaseSprite;

	public GameObject GunSprite;

	public GameObject[] BaseSprites;

	public GameObject EndLeftSidedSprite;

	public GameObject EndRightSidedSprite;

	public GameObject EndDoubleSidedSprite;

	public ComponentCategory ComponentCategory;

	public GameObject AnchorPointParent;

	public AnchorPointDefinition[] AnchorPoints;

	public GameObject WookaLineParent;

	public GameObject WookaLine;

	public Faction Faction;

	public GameObject GunEffect;

	public GameObject AmmoSpawnPoint;

	public GameObject WookaCharacterObject;

	public WeaponCategory WeaponCategory;
}
