/*
 * Exposes CCMonoBehaviour.CCCShopItemBase as a top-level class without adding members.
 */
using UnityEngine;

public class WrapperCCCShopItemBase : CCMonoBehaviour.CCCShopItemBase
{

}
