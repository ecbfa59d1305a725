/*
 * Exposes CCMonoBehaviour.CCCGuiScrollArea as a top-level class without adding members.
 */
using UnityEngine;

public class WrapperCCCGuiScrollArea : CCMonoBehaviour.CCCGuiScrollArea
{

}
