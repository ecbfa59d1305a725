/*
 * Adds a menu-listed environment component with no extra behaviour.
 */
using UnityEngine;

[AddComponentMenu("DRALAVIAGame/EnvironmentObject")]
public class CCCEnvironmentObject : CCCEnvironment
{
}
