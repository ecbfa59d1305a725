/*
 * Trigger volume for the fortress editor. While an object is selected, each collider that enters
 * is reported once to the CCCFortressEditorObjectCollision component on its rigidbody. Colliders
 * that lack a rigidbody or that component go on the manager's ignore list, so later entries skip
 * them.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;
[Obfuscation(Exclude = true)]
public class CCCFortressEditorBorder : MonoBehaviour
{
	/// <summary>
	/// Colliders already reported. A repeat entry is ignored until ClearColliderObjectList empties
	/// this list.
	/// </summary>
	private List<Collider> m_ColliderObjectCollision = new List<Collider>();

	private void OnTriggerEnter(Collider other)
	{
		if(CCCFortressEditorManager.Instance.SelectedObjectScript != null 
		&& !CCCFortressEditorManager.Instance.IsIgnoreCollider(other)
		&& !m_ColliderObjectCollision.Contains(other))
		{
			Rigidbody tmpObj = other.attachedRigidbody;
			if(tmpObj != null)
			{
				CCCFortressEditorObjectCollision objObjectScript = tmpObj.gameObject.GetComponent<CCCFortressEditorObjectCollision>();
				if(objObjectScript != null)
				{
					objObjectScript.ExternCallTriggerStayEvent(gameObject);
					m_ColliderObjectCollision.Add(other);
				}
				else if(CCCFortressEditorManager.Instance != null)
				{
					CCCFortressEditorManager.Instance.AddIgnoreCollider(other);
				}
			}
			else if(CCCFortressEditorManager.Instance != null)
			{
				CCCFortressEditorManager.Instance.AddIgnoreCollider(other);
			}
		}
	}
	
	public void ClearColliderObjectList()
	{
		if (m_ColliderObjectCollision != null)
		{
			m_ColliderObjectCollision.Clear();
		}
	}
}
