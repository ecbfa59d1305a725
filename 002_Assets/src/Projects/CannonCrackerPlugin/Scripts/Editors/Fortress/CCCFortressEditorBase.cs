/*
 * Empty MonoBehaviour base that fortress editor components, such as the buff item, derive from.
 */
using UnityEngine;
using System.Reflection;
[Obfuscation(Exclude = true)]
public class CCCFortressEditorBase : MonoBehaviour{}
