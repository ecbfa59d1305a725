/*
 * Shows the player's attack reports as a scrolling list, with win and loss totals and a popup for
 * the chosen opponent. OnStart looks up the popup, scroll area, off-screen template and text boxes
 * first, because BuildAttackReportList uses all of them; it then marks every report as shown. Each
 * report becomes a clone of one template row, and the clone's script is given this menu.
 * ActivatePopup passes an object to the popup. The attack, visit and statistics handlers then read
 * the popup's target object and close the popup. While the popup is active, OnUpdate updates only
 * the popup hierarchy.
 */
using Dralavia.Xml;
using System.Collections.Generic;
using UnityEngine;

[CCCLogicAttributes(SceneName="Scn_AttackReport", InitWaitTime=0f, MinLoadingScreenTime=0.7f, Scene="GUI", Artist="Jordan Miller", Date="03.12.2012")]
public class CCCMenuAttackReport : CCCLogicGuiTutorial
{
	CCMonoBehaviour.CCCGuiScrollAreaVertical m_ScrollArea = null;
	GameObject m_OffScreen = null;
	/// <summary>
	/// Template row found under the off-screen object on the first AddEntry call and reused for
	/// every later clone.
	/// </summary>
	CGuiElement m_Entry = null;
	CGuiTextBox m_TBNumFightsLost = null;
	CGuiTextBox m_TBNumFightsWon = null;
	CGuiTextBox m_TBTotalHonourDiff = null;
	CCCAttackReportPopup m_Popup = null;

	public CCCMenuAttackReport()
    {
        GuiScene = "Scn_AttackReport";

		m_ShowLoadingScreen = false;
    }

	public override void OnStart()
	{
        base.OnStart();

		// Popup
		m_Popup = new CCCAttackReportPopup(FindElement("GUIElement_OpponentPopup"));

		// ScrollArea
		m_ScrollArea = FindElement("ScrollAreaVertical") as CCMonoBehaviour.CCCGuiScrollAreaVertical;

		// OffScreen
		m_OffScreen = GameObject.Find("OffScreen");

		// TextBoxes
		m_TBNumFightsLost = FindElement("GuiTextBox_FightsLost") as CGuiTextBox;
		m_TBNumFightsWon = FindElement("GuiTextBox_FightsWon") as CGuiTextBox;
		m_TBTotalHonourDiff = FindElement("GuiTextBox_TotalCrownDifference") as CGuiTextBox;

		// Build
		BuildAttackReportList();

		// Set all reports to shown
		CCCAttackReportManager.Instance.SetAllShown();
	}

	public override void OnUpdate()
	{
		// While the popup is active, base.OnUpdate is skipped, so only the popup root gets its
		// screen update and post update for this frame.
		if(m_Popup != null && m_Popup.IsActive())
		{
			CGuiElement popupRoot = m_Popup.PopupRoot;

			// Screen update
			popupRoot.ScreenUpdate();
			popupRoot.ScreenPostUpdate(null);
		}
		else
		{
			base.OnUpdate();
		}
		
		// Update popup
		if(m_Popup != null)
		{
			// The popup's own timing update runs every frame, whether or not the popup is active.
			m_Popup.Update(CUtils.DeltaTime);
		}
	}

	void AddEntry(CCCAttackReportManager.AttackReportEntry _AttackReportEntry)
	{
		// The template is prepared only once: the lost name gets the red outlined material, the
		// won name gets the green one, and it is then prepared for cloning, so every clone
		// inherits these materials.
		if(m_Entry == null)
		{
			m_Entry = CUnityUtils.FindScript<CGuiElement>(m_OffScreen, "GuiElement_Container_EditorItem");
			
			// Name lost
			CGuiTextBox nameLost = CUnityUtils.FindScript<CGuiTextBox>(m_Entry.gameObject, "GuiTextBox_Loose");
			nameLost.GetComponent<Renderer>().material = CCCGlobalMaterials.RedTextMaterialOutlined;
			
			// Name won
			CGuiTextBox nameWon = CUnityUtils.FindScript<CGuiTextBox>(m_Entry.gameObject, "GuiTextBox_Win");
			nameWon.GetComponent<Renderer>().material = CCCGlobalMaterials.GreenTextMaterialOutlined;
			
			// Prepare
			m_ScrollArea.PrepareElementForCloning(m_Entry.gameObject);
		}
		
		// Node
		LinkedListNode<GameObject> node = null;
		
		// Create entry and add
		GameObject entryElement = GameObject.Instantiate(m_Entry.gameObject) as GameObject;
		// The clone is appended to the scroll area; the returned list node is handed to the entry
		// script so the entry knows its place in the list.
		node = m_ScrollArea.AppendElement(entryElement);
		
		// Crate script
		CCCScrollAreaItemAttackReportEntry script = entryElement.AddComponent<CCCScrollAreaItemAttackReportEntry>();
		// The entry script gets its list node, then the report data and this menu as its owner.
		script.Init(node);
		script.SetAttackReport(_AttackReportEntry, this);
	}

	public override void OnGuiButtonReleased(CGuiButton _Button, string _EventIdentifier)
	{
		// Unknown event identifiers fall through and are ignored.
		if(_EventIdentifier == "BtnBack")
		{
			CLogicManager.Instance.RemoveLogic(this);
		}
		else if(_EventIdentifier == "BtnDummy")
		{
			// The dummy button closes the popup and clears its target without any other action.
			if(m_Popup != null)
			{
				m_Popup.SetTargetObject(null);
				m_Popup.Deactivate();
			}
		}
		else if(_EventIdentifier == "BtnAttack")
		{
			Attack();
		}
		else if(_EventIdentifier == "BtnVisit")
		{
			Visit();
		}
		else if(_EventIdentifier == "BtnStatistics")
		{
			Statistics();
		}
	}

	public override void OnChildLogicRemoved(CLogicResult _Result)
	{
		CCCPopupRequesterResult PopupRequesterResult = _Result as CCCPopupRequesterResult;
		if(PopupRequesterResult != null)
		{
			// Only an OK answer to the requester identified as "BuyPremiumAmmoRequest" buys
			// energy; every other result is ignored.
			if(PopupRequesterResult.m_ePopupResult == CCCPopupRequesterResult.EResult.OK)
            {
				if (PopupRequesterResult.m_Identifier == "BuyPremiumAmmoRequest")
                {
                    CCCEnergyManager.Instance.BuyPremiumEnergy();
                }
			}
		}
	}
	
	void Attack()
	{
		bool attackConditionsFulfilled = CCCGuiEditor.CheckAttackConditions();
		// When the attack conditions fail, nothing happens and the popup stays open.
		if(attackConditionsFulfilled)
		{
			if(m_Popup != null)
			{
				CCCScrollAreaItemAttackReportEntry reportScript = m_Popup.GetTargetObject() as CCCScrollAreaItemAttackReportEntry;
				if(reportScript != null)
				{
					// A match starts only if the popup target is a report entry; the enemy id and
					// level come from that entry.
					CCCMatchmakingManager.StartAsyncMatch(reportScript.AttackReportEntry.m_EnemyId, reportScript.AttackReportEntry.m_EnemyLevel);
				}

				// Remove popup
				m_Popup.SetTargetObject(null);
				m_Popup.Deactivate();
			}
		}
	}
	
	void Visit()
	{
		// Currently the same behavior as statistics -> visits profile page
		Statistics();
	}
	
	void Statistics()
	{
		if(m_Popup != null)
		{
			CCCScrollAreaItemAttackReportEntry reportScript = m_Popup.GetTargetObject() as CCCScrollAreaItemAttackReportEntry;
			// The statistics popup opens, exclusive of other logics, only for a report-entry
			// target and only while the leaderboard manager exists.
			if(reportScript != null && CCCLeaderBoardManager.Instance != null)
			{
				CCCPopupPlayerStatisticsParams _Params = new CCCPopupPlayerStatisticsParams();
				_Params.m_PlayerId = reportScript.AttackReportEntry.m_EnemyId;
				_Params.m_Identifier = "PopupPlayerStatistic";
				CCCPopupPlayerStatistics playerStats = CLogicManager.Instance.AddLogicExclusive<CCCPopupPlayerStatistics>(_Params);
			}
			
			// Remove popup
			m_Popup.SetTargetObject(null);
			m_Popup.Deactivate();
		}
	}

	public void BuildAttackReportList()
	{
		// Get attack reports
		Dictionary<int, CCCAttackReportManager.AttackReportEntry> attackReports = CCCAttackReportManager.Instance.GetAttackReports();
		
		// Build
		int crownDifference = 0;
		int numWins = 0;
		int numLooses = 0;
		int numFights = 0;
		foreach(KeyValuePair<int, CCCAttackReportManager.AttackReportEntry> report in attackReports)
		{
			AddEntry(report.Value);

			// Count wins and looses
			if(report.Value.m_HonourDiff > 0)
			{
				numWins++;
			}
			else
			{
				numLooses++;
			}
			
			// Honour difference
			crownDifference += report.Value.m_HonourDiff;
			
			// Num fights
			numFights++;
		}
		
		// Total honour difference
		int numLoosesTotal = CCCAttackReportManager.Instance.GetNumLooses();
		int numWinsTotal = CCCAttackReportManager.Instance.GetNumWins();
		m_TBNumFightsLost.SetTextParameters(new object[] {numLoosesTotal });
		m_TBNumFightsWon.SetTextParameters(new object[] {numWinsTotal });
		if(crownDifference > 0)
		{
			// Positive totals get an explicit plus sign; negative values already carry a minus
			// from ToString, and zero shows as "0".
			m_TBTotalHonourDiff.Text = "+" + crownDifference.ToString();
		}
		else
		{
			m_TBTotalHonourDiff.Text = crownDifference.ToString();
		}

		// Scroll to top
		m_ScrollArea.ObjectCountScrollLimit = 0;
		m_ScrollArea.MoveToTop();
		m_ScrollArea.ObjectCountScrollLimit = 6;
	}

	/// <summary>
	/// Does nothing when the popup was not found in OnStart.
	/// </summary>
	public void ActivatePopup(object _Object)
	{
		if(m_Popup != null)
		{
			m_Popup.Activate(_Object);
		}
	}
}
