/*
 * Popup parameters for messager popups; adds nothing to the requester parameters.
 */
using UnityEngine;

public class CCCMessagerPopupParams : CCCPopupRequesterParams
{
}
