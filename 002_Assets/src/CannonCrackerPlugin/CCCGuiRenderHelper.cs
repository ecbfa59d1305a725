/*
 * Temporarily enlarges the fortress editor's selected object and moves it onto layer m_Layer just
 * before this camera culls. It then restores the saved scale, position and layer after the camera
 * renders, so the change lasts only for this camera's render.
 */
using UnityEngine;

[System.Reflection.Obfuscation(Exclude = true)]
public class CCCGuiRenderHelper : MonoBehaviour
{
	public int m_Layer = 22;

	private Vector3 m_OldScale;
	private Vector3 m_OldPosition;
	private int m_OldLayer;
	
	private void OnPreCull()
	{
		if (CCCFortressEditorManager.Instance != null && CCCFortressEditorManager.Instance.SelectedObjectScript != null)
		{
			CCCFortressEditorObjectMovable selectedObject = CCCFortressEditorManager.Instance.SelectedObjectScript;

			//save items
			m_OldScale = selectedObject.transform.localScale;
			m_OldPosition = selectedObject.transform.position;
			m_OldLayer = selectedObject.gameObject.layer;

			//scale items
			//transform point to isometric point
			float renderoutScale = 3.84f;
			// Position and scale x/y are multiplied by 3.84 and z is forced to 1; e.g. a position
			// (2, 1, 5) becomes (7.68, 3.84, 1).
			selectedObject.transform.position = new Vector3(m_OldPosition.x * renderoutScale, m_OldPosition.y * renderoutScale, 1);
			selectedObject.transform.localScale = new Vector3(m_OldScale.x * renderoutScale, m_OldScale.y * renderoutScale, 1);
			// The layer is applied to the whole child hierarchy, but m_OldLayer holds only the
			// root's layer, so restoring sets every child to that one value.
			CUnityUtils.SetLayerRecursive(selectedObject.gameObject, m_Layer);
		}
	}

	/// <summary>
	/// The selection is read again rather than cached, so restoring assumes it did not change
	/// between the two callbacks.
	/// </summary>
	private void OnPostRender()
	{
		if (CCCFortressEditorManager.Instance != null && CCCFortressEditorManager.Instance.SelectedObjectScript != null)
		{
			CCCFortressEditorObjectMovable selectedObject = CCCFortressEditorManager.Instance.SelectedObjectScript;
			
			//restore items
			selectedObject.transform.localScale = m_OldScale;
			selectedObject.transform.position = m_OldPosition;
			CUnityUtils.SetLayerRecursive(selectedObject.gameObject, m_OldLayer);
		}
	}
}
