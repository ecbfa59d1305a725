/*
 * Once at start, scales a GUI element and its scroll area by one per-axis ratio; both are looked
 * up on this object first and then among its children. The ratio comes from how the GUI manager
 * translates the element's half size. If either component is missing, nothing is resized and only
 * an error is logged.
 */
using UnityEngine;

[UnityEngine.AddComponentMenu("DRALAVIAGui/GuiScrollAreaAdjComponent")]
[System.Reflection.ObfuscationAttribute(Exclude = true)]
public class CGuiScrollAreaAdjComponent : UnityEngine.MonoBehaviour
{
	private CGuiElement							m_element;
	private CCMonoBehaviour.CCCGuiScrollArea	m_scrollarea;
	
	public float		factorX = 1.0f;
	public float		factorY = 1.0f;
	
	public void Start( )
	{
		m_element = GetComponent<CGuiElement>();
		if (m_element == null)
		{
			m_element = transform.GetComponentInChildren<CGuiElement>();
		}
		
		m_scrollarea = GetComponent<CCMonoBehaviour.CCCGuiScrollArea>();
		if (m_scrollarea == null)
		{
			m_scrollarea = transform.GetComponentInChildren<CCMonoBehaviour.CCCGuiScrollArea>();
		}
		
		if (m_element != null && m_scrollarea != null)
		{
			Resize();
		}
		else
		{
			CDralaviaDebug.LogError("CGuiScrollAreaAdjComponent could not be initialized");
		}
	}
	
	private void Resize()
	{
		Vector3 screenPosition = Vector3.zero;
		
		/* determine resizing factors */
		this.factorX = this.m_element.Size.x;
		this.factorY = this.m_element.Size.y;
		
		// Example: a size of (200, 100) halves to (100, 50); if that translates to (150, 75),
		// doubling gives (300, 150) and both factors are 1.5. With no GUI manager, both factors
		// are 1.
		screenPosition = (Vector3) (m_element.Size / 2.0f);
		
		if (CGuiManager.Instance != null)
		{
			screenPosition = CGuiManager.Instance.GetTranslatedPosition(screenPosition);
		}
		
		screenPosition = 2.0f * screenPosition;
		
		this.factorX = screenPosition.x / this.factorX;
		this.factorY = screenPosition.y / this.factorY;
		
		/* apply resizing factors */
		m_element.Size = new Vector2(m_element.Size.x * (this.factorX),m_element.Size.y * (this.factorY));
		
		m_scrollarea.Size = new Vector2(m_scrollarea.Size.x * (this.factorX),m_scrollarea.Size.y * (this.factorY));		
	}
}
