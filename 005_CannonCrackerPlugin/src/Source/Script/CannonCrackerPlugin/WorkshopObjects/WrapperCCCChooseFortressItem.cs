/*
 * Exposes CCMonoBehaviour.CCCChooseFortressItem as a top-level class without adding members.
 */
using UnityEngine;

public class WrapperCCCChooseFortressItem : CCMonoBehaviour.CCCChooseFortressItem
{

}
