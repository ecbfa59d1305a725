/*
 * Exposes CCMonoBehaviour.CCCGuiLevelItem as a top-level class without adding members.
 */
using UnityEngine;

public class WrapperCCCGuiLevelItem : CCMonoBehaviour.CCCGuiLevelItem
{

}
