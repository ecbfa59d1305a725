/*
 * Inspector component holding a ship's two end objects and five framework objects ordered left to
 * right, plus its faction, which defaults to pirates.
 */
using System;
using UnityEngine;

[Serializable]
[AddComponentMenu("DRALAVIASetup/PirateShipSetup")]
[System.Reflection.ObfuscationAttribute(Exclude = true)]
public class CPirateShipSetup : MonoBehaviour
{
	public GameObject		EndLeft;
	public GameObject		EndRight;
	public GameObject		FrameworkObjectLeft2;
	public GameObject		FrameworkObjectLeft1;
	public GameObject		FrameworkObjectCenter;
	public GameObject		FrameworkObjectRight1;
	public GameObject		FrameworkObjectRight2;

	public Faction			Faction = Faction.FactionPirates;
}
