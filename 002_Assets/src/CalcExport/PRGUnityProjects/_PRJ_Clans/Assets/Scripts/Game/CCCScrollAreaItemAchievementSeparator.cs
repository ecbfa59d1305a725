/*
 * A heading row for the scroll list. SetSeparatorText clears the localization id before setting
 * plain text, and does nothing when no text box was found.
 */
using UnityEngine;
using System.Collections.Generic;

class CCCScrollAreaItemAchievementSeparator : CCCScrollAreaItemBase
{
	CGuiTextBox m_TextBox;
	public override void Init( LinkedListNode<GameObject> _ListNode )
	{
		base.Init( _ListNode );

		m_TextBox = CUnityUtils.FindScript<CGuiTextBox>(gameObject, "GuiTextBox_SeparatorText");
	}

	public void SetSeparatorText(string _Text)
	{
		if (m_TextBox != null)
		{
			m_TextBox.LocaId = -1;
			m_TextBox.Text = _Text;
		}
	}
}
