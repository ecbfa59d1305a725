/*
 * Exposes CCMonoBehaviour.CCCGuiScrollAreaVertical as a top-level class without adding members.
 */
using UnityEngine;

public class WrapperCCCGuiScrollAreaVertical : CCMonoBehaviour.CCCGuiScrollAreaVertical
{
}
