/*
 * Unity component that holds an ammo base sprite object, its faction and its ammo category.
 */
using System.Reflection;
using System;
using UnityEngine;

[Serializable]
[Obfuscation(Exclude = true)]
public class CAmmoSetup : MonoBehaviour
{
	public GameObject BaseSprite;

	public Faction Faction;

	public AmmoCategory AmmoCategory;
}
