/*
 * Shows a profile popup for the player id passed in CCCPopupPlayerStatisticsParams: OnParams
 * stores the id and OnStart looks up the text boxes, darkens the description labels, sets up a
 * shine effect behind the fortress frame, hides the online icon and then requests statistics and
 * fortress from the leaderboard manager with itself as callback. PlayerStatisticChanged fills the
 * texts only for the matching user id, and PlayerFortressChanged builds a fortress preview under
 * the frame, falling back to static configuration 1. OnEnd unregisters the popup as statistics
 * callback, but only if it is still the registered one.
 */
using UnityEngine;

public class CCCPopupPlayerStatistics : CCCLogicGuiTutorial, IPlayerFortressDataCallback, IPlayerStatisticCallback
{
	#region MembersAndProperties
	//------------------------------------------------------------------------------------------------------
	private int m_PlayerId;
	
	private CGuiTextBox m_TBHeader;
	private CGuiTextBox m_TBHonour;
	private CGuiTextBox m_TBName;
	private CGuiTextBox m_TBLevel;
	private CGuiTextBox m_TBStars;
	private CGuiTextBox m_TBNumStars;
	private CGuiTextBox m_TBWonSync;
	private CGuiTextBox m_TBNumWonSync;
	private CGuiTextBox m_TBLostSync;
	private CGuiTextBox m_TBNumLostSync;
	private CGuiTextBox m_TBFightsSync;
	private CGuiTextBox m_TBNumFightsSync;
    private CGuiTextBox m_TBCampaignProgress;
	private CGuiTextBox m_TBNumCampaignProgress;
    private CGuiTextBox m_TBAchievements;
    private CGuiTextBox m_TBNumAchievements;
    private CGuiImage m_ImgOnline;
	//------------------------------------------------------------------------------------------------------
    private CGuiElement m_FortressBG;
	private CCCCircularShineShaderHelper m_CircularShine;
	private GameObject m_ObjPlayerFortress;
	//------------------------------------------------------------------------------------------------------
	#endregion //MembersAndProperties

	#region PublicMethods
	//------------------------------------------------------------------------------------------------------
	public CCCPopupPlayerStatistics() : base()
	{
		GuiScene = "Scn_Profile";
		// The popup opens without a loading screen.
		m_ShowLoadingScreen = false;
	}
	//------------------------------------------------------------------------------------------------------
	#region CLogic
	//------------------------------------------------------------------------------------------------------
	public override void OnParams(CLogicParams _Params)
	{
		base.OnParams(_Params);
		// The as-cast makes any other params type leave m_PlayerId unchanged.
		CCCPopupPlayerStatisticsParams logicParams = _Params as CCCPopupPlayerStatisticsParams;
		if (logicParams != null)
		{
			m_PlayerId = logicParams.m_PlayerId;
		}
	}
	//------------------------------------------------------------------------------------------------------
	public override void OnStart()
	{
		base.OnStart();

        CGoogleAnalyticsManager.LogScreen("ProfileEnemy");
		
		// Every lookup uses an as-cast; the code below uses the results without null checks, so
		// each element must exist in Scn_Profile.
		m_TBHeader = FindElement("Text_Header") as CGuiTextBox;
		m_TBHonour = FindElement("Text_OpponentHonor") as CGuiTextBox;
		m_TBName = FindElement("Text_OpponentName") as CGuiTextBox;
		m_TBLevel = FindElement("Text_OpponentLevel") as CGuiTextBox;
		m_TBStars = FindElement("Text_StarsCollectedDesc") as CGuiTextBox;
		m_TBNumStars = FindElement("Text_StarsCollectedNmbr") as CGuiTextBox;
		m_TBWonSync = FindElement("Text_MultiBattlesWonDesc") as CGuiTextBox;
		m_TBNumWonSync = FindElement("Text_MultiBattlesWonNmbr") as CGuiTextBox;
		m_TBLostSync = FindElement("Text_MultiBattlesLostDesc") as CGuiTextBox;
		m_TBNumLostSync = FindElement("Text_MultiBattlesLostNmbr") as CGuiTextBox;
		m_TBFightsSync = FindElement("Text_MultiBattlesFoughtDesc") as CGuiTextBox;
		m_TBNumFightsSync = FindElement("Text_MultiBattlesFoughtNmbr") as CGuiTextBox;
        m_TBCampaignProgress = FindElement("Text_CampaingCompletedDesc") as CGuiTextBox;
		m_TBNumCampaignProgress = FindElement("Text_CampaingCompletedNmbr") as CGuiTextBox;
        m_TBAchievements = FindElement("Text_AchievementsDesc") as CGuiTextBox;
        m_TBNumAchievements = FindElement("Text_AchievementsNmbr") as CGuiTextBox;

        // Only the description labels get the black text material; the number labels keep their
        // own.
        m_TBStars.GetComponent<Renderer>().material = CCCGlobalMaterials.BlackTextMaterial;
        m_TBWonSync.GetComponent<Renderer>().material = CCCGlobalMaterials.BlackTextMaterial;
        m_TBLostSync.GetComponent<Renderer>().material = CCCGlobalMaterials.BlackTextMaterial;
        m_TBFightsSync.GetComponent<Renderer>().material = CCCGlobalMaterials.BlackTextMaterial;
        m_TBCampaignProgress.GetComponent<Renderer>().material = CCCGlobalMaterials.BlackTextMaterial;
        m_TBAchievements.GetComponent<Renderer>().material = CCCGlobalMaterials.BlackTextMaterial;

        m_FortressBG = FindElement("SlicedImage_Frame_Left");

		// The shine is centred 80 units below the frame's position.
		m_CircularShine = new CCCCircularShineShaderHelper( "dralavia/CircularShineShader",
															m_FortressBG.GetComponent<Renderer>(),
															m_FortressBG.transform.position + new Vector3(0,-80, 0) );

        m_ImgOnline = FindElement("GuiImage_Icon_Online") as CGuiImage;
        // Hidden until a statistics update reports the player online.
        m_ImgOnline.RenderActive = false;

		// Issued last, so the widgets the callbacks write to are already looked up.
		CCCLeaderBoardManager.Instance.GetStatistics(m_PlayerId, this, true);
		CCCLeaderBoardManager.Instance.GetFortress(m_PlayerId, this);
	}
	//------------------------------------------------------------------------------------------------------
	public void PlayerStatisticChanged(CCCPlayerStatistics _PlayerStatistics)
	{
		// Updates carrying any other user id are ignored.
		if(m_PlayerId == _PlayerStatistics.m_UserId)
		{
			m_TBHeader.SetTextParameters(_PlayerStatistics.m_UserData.Name);
			m_TBName.Text = _PlayerStatistics.m_UserData.Name;
			m_TBHonour.Text = _PlayerStatistics.m_UserData.Honour.ToString();
			m_TBLevel.Text = _PlayerStatistics.m_UserData.Level.ToString();
            // Campaign progress is scaled by 36, e.g. a Campaign value of 18 gives RoundToInt(18 /
            // 36f * 100) = 50, shown as "50%".
            m_TBNumStars.Text = _PlayerStatistics.m_UserData.Stars.ToString()+"/108";
			int campaignPercentage = Mathf.RoundToInt((_PlayerStatistics.m_UserData.Campaign / 36f) * 100);
            m_TBNumCampaignProgress.Text = campaignPercentage.ToString() + "%";
            // Shown as the achieved count over the achievement manager's total rewards count.
            m_TBNumAchievements.Text = _PlayerStatistics.m_UserData.Achievement.ToString() + "/" + CCCAchievementManager.Instance.GetTotalRewardsCount();
            m_ImgOnline.RenderActive = _PlayerStatistics.m_UserData.IsOnline;
            
            m_TBNumWonSync.Text = _PlayerStatistics.m_UserData.NumSyncMatchesWon.ToString();
            m_TBNumLostSync.Text = _PlayerStatistics.m_UserData.NumSyncMatchesLost.ToString();
            m_TBNumFightsSync.Text = _PlayerStatistics.m_UserData.NumSyncMatches.ToString();
		}
	}

	//--------------------------------------------------------------
	/// <summary>
	/// callback when we retrieved a player fortress
	/// </summary>
	/// <param name="_PlayerFortressData">Player fortress data.</param>
	/// <param name="_eStatus">status. when no fortress is set or we got no feedback</param>
	public void PlayerFortressChanged(CCCPlayerFortressData _PlayerFortressData, CCCLeaderBoardManager.EStatus _eStatus)
	{
		CDralaviaDebug.LogWarning("PlayerFortressChanged");

		// The fortress data is used without a null check, even when the status is INVALID.
		CCCBaseFortressConfiguration fortressConfig = _PlayerFortressData.GetBaseFortressConfiguration();
		CCCFullComponent fullComponent = null;

		// The stored configuration is used only when it exists and the status is not INVALID;
		// otherwise static configuration 1 is decoded instead.
		if(fortressConfig != null && 
           _eStatus != CCCLeaderBoardManager.EStatus.INVALID)  //status not valid -> use null fortress from globalSetting
		{
			fullComponent = CCCFortressConfigurationManager.Instance.FromBytes(fortressConfig.Components);
		}
		else //use null fortress from globalSetting
		{
			CCCEditableStaticFortressConfiguration file = CCCEditableStaticFortressConfiguration.Manager.GetById(1);
			fullComponent = CCCFortressConfigurationManager.Instance.FromBytes(file.Components);
		}
		
		if(fullComponent != null)
		{
			m_ObjPlayerFortress = CCCFortressManager.Instance.CreateFortress(fullComponent, "PlayerPreview", true, false, FortressType.EnemyPlayer);
			m_ObjPlayerFortress.name = "PlayerPreview";
            m_ObjPlayerFortress.transform.parent = m_FortressBG.transform;
            m_ObjPlayerFortress.transform.localPosition = new Vector3(0, -100, -50); //-100 workaround for moving fortress!
            // Scales x and y by 1.5 and flattens z to 0.1 under the frame.
            m_ObjPlayerFortress.transform.localScale = new Vector3(1.5f, 1.5f, 0.1f);

			// Moves the preview and all its children onto the layer of the frame's screen.
			CUnityUtils.SetLayerRecursive(m_ObjPlayerFortress, m_FortressBG.GetScreen().Layer);
		}
		else
		{
			CDralaviaDebug.LogError("PlayerFortressChanged(): CCCFullComponent == null!");
		}
	}
	//------------------------------------------------------------------------------------------------------
	public override void OnEnd()
	{
        // Cleared only if still this popup, so a callback registered later by another logic is
        // left in place.
        if (CCCLeaderBoardManager.Instance.PlayerStatisticsCallback == this)
		{
			CCCLeaderBoardManager.Instance.PlayerStatisticsCallback = null;	
		}
		base.OnEnd();
	}
	//------------------------------------------------------------------------------------------------------
	public override void OnGuiButtonReleased(CGuiButton _Button, string _EventIdentifier)
	{
		// Only BtnCancel is handled; every other button is ignored.
		if(_EventIdentifier == "BtnCancel")
		{
			CLogicManager.Instance.RemoveLogic(this);
		}
	}
	//------------------------------------------------------------------------------------------------------
	public override void OnUpdate()
	{
		base.OnUpdate();
		// Advances the fortress shine every frame.
		m_CircularShine.UpdateShader(CUtils.DeltaTime);	
	}
	#endregion //CLogic
	#endregion //PublicMethods
}
//----------------------------------------------------------------------------------------------------------
public class CCCPopupPlayerStatisticsParams : CLogicParams
{
	/// <summary>
	/// Read by CCCPopupPlayerStatistics.OnParams to pick the player whose profile is shown.
	/// </summary>
	public int m_PlayerId;
}
