/*
 * Exposes CCMonoBehaviour.CCCEditorItem as a top-level class without adding members.
 */
using UnityEngine;

public class WrapperCCCEditorItem : CCMonoBehaviour.CCCEditorItem
{

}
