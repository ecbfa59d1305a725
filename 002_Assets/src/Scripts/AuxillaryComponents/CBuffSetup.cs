/*
 * Empty Unity component, listed in the editor's Add Component menu under the setup group.
 */
using System.Reflection;
using System;
using UnityEngine;

[Serializable]
[AddComponentMenu("DRALAVIASetup/BuffSetup"), Obfuscation(Exclude = true)]
public class CBuffSetup : MonoBehaviour
{
}
