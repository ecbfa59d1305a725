/*
 * Holds inspector-assigned arrays of component and ammo objects; no logic.
 */
using System;
using System.Reflection;
using UnityEngine;

[Serializable, ObfuscationAttribute(Exclude = true)]
public class CComponentExport : MonoBehaviour
{
	public GameObject[] Components;

	public GameObject[] Ammo;
}
