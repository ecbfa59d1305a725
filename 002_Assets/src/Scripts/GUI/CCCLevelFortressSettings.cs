/*
 * Inspector component holding a level's fortress power range, 150 to 270 by default.
 */
using System.Reflection;
using UnityEngine;

[AddComponentMenu("DRALAVIACore/Level Fortress Power Settings")]
[Obfuscation(Exclude = true)]
public class CCCLevelFortressSettings : MonoBehaviour
{
    public float m_PowerMin = 150.0f;
    public float m_PowerMax = 270.0f;
}
