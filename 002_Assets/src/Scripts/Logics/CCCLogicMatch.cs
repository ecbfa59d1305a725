/*
 * Starts and ends a match: it picks the scene, instantiates the level tileset, creates the match
 * manager and sets up wind and music. OnParams must first receive CCCCMatchLogicParams, because
 * OnStart reads m_Params and its scene name without checks. Wind comes from the editable scene's
 * defaults, overridden by the level field where it gives values. OnEnd removes the players,
 * handlers and match manager that OnStart relied on.
 */
using UnityEngine;

public class CCCLogicMatch : CLogic
{
    private CCCCMatchLogicParams m_Params;
    /// <summary>
    /// Static, so it keeps the previous match's track; a scene other than the three named ones
    /// reuses it.
    /// </summary>
    static public string soundname;

    public CCCLogicMatch()
    {
        Scene = "Scn_Forest";
    }

    public override void OnParams(CLogicParams _Params)
    {
        base.OnParams(_Params);

        CCCCMatchLogicParams aParams = _Params as CCCCMatchLogicParams;
        if (aParams != null)
        {
            m_Params = aParams;
            // The scene from the params replaces the "Scn_Forest" default set in the constructor.
            base.Scene = m_Params.m_strScene;
        }
    }

    public override void OnLoad()
    {
        base.OnLoad();
    }

    public override void OnStart()
    {
        CCCEditableScene aEditableScene = CCCEditableScene.Manager.GetByGameObjectName(m_Params.m_strScene);

        string aLoadPath;
        // Without a level field, the scenario index selects an entry from all editable fields and
        // that entry's Base tileset is used.
        if (m_Params.m_LevelField != null)
        {
            aLoadPath = m_Params.m_LevelField.NameTileset;
        }
        else
        {
            var aAllFields = CCCEditableField.Manager.GetAll();
            aLoadPath = aAllFields[m_Params.m_iScenario].Base.NameTileset;
        }

        Object aTilesetBase = Resources.Load(aLoadPath, typeof(GameObject));

        GameObject aTilesetInstance = null;
        // If the load fails the instance stays null and is still handed to the match manager
        // below.
        if (aTilesetBase != null)
        {
            aTilesetInstance = (GameObject)Object.Instantiate(aTilesetBase);
            aTilesetInstance.name = "LevelTileSet";

            // Need to copy this here because in OnStart, LogicParams is not properly initialized anymore
            if (CDevManager.Instance != null)
            {
                CDevManager.Instance.InfoText = aLoadPath;
            }
        }
        else
        {
            CDralaviaDebug.LogError("Loading Tileset: " + aLoadPath + " FAILED");
        }

        // The manager is added here, ahead of the CCCMatchManager.Instance calls that follow.
        CDralaviaMasterManager.Instance.AddManager<CCCMatchManager>("MatchManager");
        CCCMatchManager.Instance.SetSceneEnvironment(aTilesetInstance, null);
        CCCMatchManager.Instance.LevelReady = true;

        float aMaxWind = aEditableScene.WindDefaultMax;
        float aWindTimer = aEditableScene.WindDefaultTimer;
        WindDirection aWindDirection = WindDirection.WD_EAST_WEST;
        float aMaxWindChangeValue = 0.3f;
        if (m_Params.m_LevelField != null)
        {
            // -1.0 in the field keeps the scene default, e.g. WindMax -1 with a scene maximum of 5
            // leaves 5.
            aMaxWind = m_Params.m_LevelField.WindMax != -1.0f ? m_Params.m_LevelField.WindMax : aMaxWind;
            aWindTimer = m_Params.m_LevelField.WindTimer != -1.0f ? m_Params.m_LevelField.WindTimer : aWindTimer;
            aWindDirection = m_Params.m_LevelField.WindDirection;
            aMaxWindChangeValue = m_Params.m_LevelField.WindMaxChange;
            // Values above 1 are read as percentages: 30 becomes 0.3, while 0.5 or exactly 1.0
            // stay unchanged.
            if (aMaxWindChangeValue > 1.0f)
            {
                aMaxWindChangeValue = aMaxWindChangeValue / 100.0f;
            }


        }

        CCCMatchManager.Instance.SetWindMaxAndInitWindGui(aMaxWind);
        CCCMatchManager.Instance.SetWindTimer(aWindTimer);
        CCCMatchManager.Instance.SetWindDirection(aWindDirection);
        CCCMatchManager.Instance.SetWindMaxChangeValue(aMaxWindChangeValue);


        // The rematch flag is cleared here so the next match start is not treated as a rematch.
        if (CGameManager.Instance.Rematch)
        {
            CGameManager.Instance.OnHexMatchReStarted();
            CGameManager.Instance.Rematch = false;
        }

        if (CAudioManager.Instance != null)
        {
            CAudioManager.Instance.DeactivateGlobalAudioListener();

            if (this.Scene == "Scn_Forest")
            {
                soundname = "msc_forest";
            }
            else if (this.Scene == "Scn_IceWorld")
            {
                soundname = "msc_iceworld";
            }
            else if (this.Scene == "Scn_Volcano")
            {
                soundname = "msc_volcano";
            }
            // Menu music fades out over 2.0 while the match track fades in over 3.0.
            CAudioManager.Instance.FadeOutAndDestroyGameObject("msc_menu", 2.0f);
            CAudioManager.Instance.PlayAndFadeIn(soundname, PlayType.BACKGROUND_LOOP, 3.0f);
        }

        // Remove Editor
        CLogicManager.Instance.RemoveLogic(typeof(CCCLogicEditor));
    }

    public override void OnEnd()
    {
        CInputManager.Instance.EnableScrolling = false;
        CInputManager.Instance.EnableZoom = false;

        // Player and handler cleanup runs only while CGameManager exists; removing the match
        // manager below does not depend on it.
        if (CGameManager.Instance != null)
        {
            CGameManager.Instance.RemoveOtherPlayers();
            CGameManager.Instance.RemoveGameLeaveHandler();
            CGameManager.Instance.RemoveHexHandler();
        }

        CDralaviaMasterManager.Instance.RemoveManager("MatchManager");

        if (CAudioManager.Instance != null)
        {
            // IF THE FOLLING LINE SHALL BE ENABLED AGAIN, THEN THE AUDIO MANAGER IN THE GAZEBO MUST BE SPLIT INTO A PRE-LOADING PART
            // AND A PLAY PART, AS IT IS ALREADY THE CASE IN THE AUDIO MANAGER FOR THE MENU...
            CDralaviaDebug.LogWarning("CAudioManager.Instance.RemoveByNames(CCCGlobals.AUDIONAMES_MATCH)");
        }
    }
}
