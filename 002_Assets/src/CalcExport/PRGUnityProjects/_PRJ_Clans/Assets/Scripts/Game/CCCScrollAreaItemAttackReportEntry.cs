/*
 * Shows one attack report as a scroll-list row. Init finds the child widgets, SetAttackReport
 * stores the entry and parent menu, and UpdateFromUserAttackReport writes the name, level, honour
 * change, win or loss, and time elapsed. A row with no entry is hidden. A tap on the row's button,
 * with little pointer movement between press and release, asks the parent menu to open a popup for
 * this row.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CCCScrollAreaItemAttackReportEntry : CCCScrollAreaItemBase, IGuiCallbackReceiver
{
	CGuiElement m_RootElement;
	CGuiButton m_BtnOpenPopup;
	CGuiTextBox m_TBName;
	CGuiTextBox m_TBRank;
	CGuiTextBox m_TBHonor;
	CGuiTextBox m_TBLevel;
	CGuiImage m_ImgOnline;
	CGuiImageSliced m_ImgRootWinLoose;
	CGuiTextBox m_TBWin;
	CGuiTextBox m_TBLoose;
	CGuiTextBox m_TBTime;

	CCCAttackReportManager.AttackReportEntry m_AttackReportEntry;
	Vector3 m_vBtnInfoClickBeginPos;
	CCCMenuAttackReport m_ParentMenu;

	public CGuiElement RootElement { get { return m_RootElement; } }
	public CCCAttackReportManager.AttackReportEntry AttackReportEntry { get { return m_AttackReportEntry; } }

	/// <summary>
	/// Static, so all rows share the name text scale recorded by the most recent Init.
	/// </summary>
	private static Vector3 s_TextBoxOrigScale = Vector3.one;

	public override void Init(LinkedListNode<GameObject> _ListNode)
	{
		base.Init(_ListNode);
		
		m_RootElement = CUnityUtils.FindScript<CGuiElement>(gameObject, "GuiElement_Root");


		m_BtnOpenPopup = CUnityUtils.FindScript<CGuiButton>(gameObject, "GUIButton_ExtendInfo");
		if (m_BtnOpenPopup)
		{
			m_BtnOpenPopup.GuiCallbackReceiver = this;
		}
		m_TBName = CUnityUtils.FindScript<CGuiTextBox>(gameObject, "GuiTextBox_RankName");
		s_TextBoxOrigScale = m_TBName.m_TextMesh.scale;
		m_TBHonor = CUnityUtils.FindScript<CGuiTextBox>(gameObject, "GuiTextBox_CrownsGained");
		m_TBLevel = CUnityUtils.FindScript<CGuiTextBox>(gameObject, "GuiTextBox_RankLevel");

		m_ImgRootWinLoose = CUnityUtils.FindScript<CGuiImageSliced>(gameObject, "SlicedImage_Frame_WinLoose");
		m_TBLoose = CUnityUtils.FindScript<CGuiTextBox>(m_ImgRootWinLoose.gameObject, "GuiTextBox_Loose");
		m_TBWin = CUnityUtils.FindScript<CGuiTextBox>(m_ImgRootWinLoose.gameObject, "GuiTextBox_Win");
		m_TBTime = CUnityUtils.FindScript<CGuiTextBox>(gameObject, "GuiTextBox_Time");
	}


	/// <summary>
	/// Rebinds only the list node and leaves the widget lookups from Init as they are, so a reused
	/// row does not search its children again.
	/// </summary>
	public void ReInit(LinkedListNode<GameObject> _ListNode)
	{
		base.Init(_ListNode);
	}

	public void SetAttackReport(CCCAttackReportManager.AttackReportEntry _Entry, CCCMenuAttackReport _ParentMenu)
	{
		m_ParentMenu = _ParentMenu;
		m_AttackReportEntry = _Entry;
		UpdateFromUserAttackReport();
	}

	public void UpdateFromUserAttackReport()
	{
		if (m_AttackReportEntry != null)
		{
			m_RootElement.RenderActive = true;
			m_TBName.Text = CGameManager.ClampUsername(m_AttackReportEntry.m_EnemyName);

			// The recorded scale is restored before fitting, so fitting done for an earlier name
			// does not carry over.
			m_TBName.m_TextMesh.scale = s_TextBoxOrigScale;
			m_TBName.FitToSize();
			m_TBLevel.Text = m_AttackReportEntry.m_EnemyLevel.ToString();

			// Positive changes get an explicit plus sign and the rest print as they are: 5 shows
			// "+5", -3 shows "-3" and 0 shows "0".
			if (m_AttackReportEntry.m_HonourDiff > 0)
			{
				m_TBHonor.Text = "+" + m_AttackReportEntry.m_HonourDiff.ToString();
			}
			else
			{
				m_TBHonor.Text = m_AttackReportEntry.m_HonourDiff.ToString();
			}

			bool bWin = m_AttackReportEntry.m_WasWin;

			m_TBWin.Enabled = bWin;
			m_TBWin.RenderActive = bWin;
			m_TBLoose.Enabled = ! bWin;
			m_TBLoose.RenderActive = ! bWin;

			// Shows the largest whole unit of elapsed time. For 1 day and 5 hours the days text
			// gets 1, for 3 hours 20 minutes the hours text gets 3, and under a minute a text with
			// no number is used.
			TimeSpan tsAgo = CTimeManager.GetTime() - m_AttackReportEntry.m_Time;
			if (tsAgo.Days >= 1)
			{
				m_TBTime.Text = CDralaviaLocaManager.GetInstance().Get(220, tsAgo.Days);
			}
			else if (tsAgo.Hours >= 1)
			{
				m_TBTime.Text = CDralaviaLocaManager.GetInstance().Get(221, tsAgo.Hours);
			}
			else if (tsAgo.Minutes >= 1)
			{
				m_TBTime.Text = CDralaviaLocaManager.GetInstance().Get(222, tsAgo.Minutes);
			}
			else
			{
				m_TBTime.Text = CDralaviaLocaManager.GetInstance().Get(223);
			}

		}
		else
		{
			m_RootElement.RenderActive = false;
		}
	}

	#region Gui Event Callback
	
	public void OnGuiEvent( string _EventName, bool _bEventStart )
	{
		if (gameObject.transform != null &&
		    gameObject.transform.parent != null &&
		    gameObject.transform.parent.gameObject != null)
		{
			CGuiCallbackReceiver itemReceiver = gameObject.transform.parent.gameObject.GetComponent<CGuiCallbackReceiver>();
			if(itemReceiver != null)
			{
				itemReceiver.OnGuiEvent(_EventName, _bEventStart);
			}
		}
	}
	
	/// <summary>
	/// Uses the same press and release detection as the achievement row. The popup opens only if
	/// the pointer moved less than 0.1 in normalized units and a parent menu is set.
	/// </summary>
	public void OnGuiButtonEvent( CGuiButton _Button, CStateObjects.EState _eState, string _EventIdentifier )
	{
		if (_eState == CStateObjects.EState.ACTIVE && _Button.m_eState != CStateObjects.EState.ACTIVE)
		{
			if (_EventIdentifier == "BtnPopup")
			{
				m_vBtnInfoClickBeginPos = CUnityUtils.GetMousePosNormalized();
			}
		}
		else if (_eState != CStateObjects.EState.ACTIVE && _Button.m_eState == CStateObjects.EState.ACTIVE && _Button.GetMouseOver())
		{
			if (_EventIdentifier == "BtnPopup")
			{
				if ((m_vBtnInfoClickBeginPos - CUnityUtils.GetMousePosNormalized()).sqrMagnitude < 0.01f && m_ParentMenu != null)
				{
					m_ParentMenu.ActivatePopup(this);
				}
			}
		}
	}
	
	#endregion
}
