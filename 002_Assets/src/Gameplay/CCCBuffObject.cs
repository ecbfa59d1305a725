/*
 * Tints all child sprites for a set time. StartTimer applies a color, and UpdateObject counts down
 * and restores white once the timer reaches zero; for example, duration 2 with 0.5 steps restores
 * white on the fourth update.
 */
using UnityEngine;

public class CCCBuffObject : MonoBehaviour
{
	public CCCBuff Buff;
	public CGuiImage BGImage;

	private float m_fTimer;

	public void StartTimer(float _duration, Color _color)
	{
		m_fTimer = _duration;
		SetVertexColorOverride(_color);
	}

	public void UpdateObject(float _timeElapsed)
	{
		if (m_fTimer > 0f)
		{
			m_fTimer -= _timeElapsed;
			if (m_fTimer <= 0f)
			{
				SetVertexColorOverride(Color.white);
			}
		}
	}

	public void SetVertexColorOverride(Color _color)
	{
		CUnityUtils.SetSpritesVertexColor(GetComponentsInChildren<tk2dSprite>(), _color);
	}
}
