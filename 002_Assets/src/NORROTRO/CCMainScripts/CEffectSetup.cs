/*
 * Empty component with no fields or logic; it only adds an Add Component menu entry.
 */
using System;
using System.Reflection;
using UnityEngine;

[Serializable, ObfuscationAttribute(Exclude = true)]
[AddComponentMenu("DRALAVIAEffects/EffectSetup")]
public class CEffectSetup : MonoBehaviour
{
}
