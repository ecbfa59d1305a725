/*
 * Drives one level entry on the campaign selection screen. Init reads the player field's status
 * and maps it to a visual state. SetState then shows or hides the select button, its blue or green
 * background, the start button and the earned stars. Pressing and releasing the start button only
 * counts as a tap when the pointer barely moved and the shared selection logic has not disabled
 * buttons. A tap shows the loading screen and sets m_bStartGame, and the next ScreenUpdate calls
 * StartMatch, which registers the match on the game and logic managers. Init must run before any
 * handler, because they all read m_BtnStartLevel, m_SelectionLogic and m_PlayerField.
 */
namespace CCMonoBehaviour
{
    #region Using...

    using System.Xml.Serialization;


    using UnityEngine;

    #endregion

    /// <summary>
    /// Class representing a level in the campaign selection screen.
    /// </summary>
    [dralaviaCreateWrapperAttribute]
    public class CCCGuiLevelItem : CCCShopItemBase, CGuiButtonGroupCallback
    {
        #region Enums...

        /// <summary>
        /// State of the level.
        /// </summary>
        private enum EState
        {
            /// <summary>
            /// Locked.
            /// </summary>
            LOCKED = 0,

            /// <summary>
            /// Normal level.
            /// </summary>
            NORMAL,

            /// <summary>
            /// Failed.
            /// </summary>
            FAILED,

            /// <summary>
            /// Solved.
            /// </summary>
            SOLVED,

            /// <summary>
            /// End of Level.
            /// </summary>
            EOL
        }

        #endregion

        #region Members...

        /// <summary>
        /// Template objects.
        /// </summary>
        private static GameObject[] s_TemplateObjects;

        /// <summary>
        /// Gui elements.
        /// </summary>
        private CGuiElement[] m_GuiElements;

        /// <summary>
        /// Level number TextBox.
        /// </summary>
        private CGuiTextBox m_TBLevel;

        /// <summary>
        /// Level description TextBox.
        /// </summary>
        private CGuiTextComponent m_TCDescription;

        /// <summary>
        /// Class containing all player information belonging to campaign fields.
        /// </summary>
        private CCCBasePlayerField m_PlayerField;

        /// <summary>
        /// Pointer to the level selection.
        /// </summary>
        private CCCMenuGameSelection m_SelectionLogic;

        /// <summary>
        /// Flag for starting a match.
        /// </summary>
        private bool m_bStartGame;

        /// <summary>
        /// State of the item.
        /// </summary>
        private EState m_eState;

        /// <summary>
        /// Normalized pointer position captured when the start button is pressed; the release
        /// handler compares against it to tell a tap from a drag.
        /// </summary>
        private Vector3 m_ClickBeginPos;

        /// <summary>
        /// Start button found by child name in Init; SetState controls its visibility, and
        /// OnSelection sets its next visual state.
        /// </summary>
        private CGuiButton m_BtnStartLevel;

        #endregion

        #region Properties...

        /// <summary>
        /// Gets/Sets player field info.
        /// </summary>
        public CCCBasePlayerField PlayerField
        {
            get
            {
                return m_PlayerField;
            }
            // Assigning the field does not call SetState, so the visuals keep whatever Init last
            // applied.
            set
            {
                m_PlayerField = value;
            }
        }

        #endregion

        #region Functions...

        /// <summary>
        /// Initialization function.
        /// </summary>
        /// <param name="_FieldInfo">Information about this field.</param>
        /// <param name="selectionLogic">current campaign selection logic</param>
        public void Init(CCCBasePlayerField _FieldInfo, CCCMenuGameSelection selectionLogic)
        {
            // These assignments must precede the status checks below, because SetState's NORMAL
            // and FAILED branches use m_BtnStartLevel.
            m_SelectionLogic = selectionLogic;
            m_PlayerField = _FieldInfo;
            m_BtnStartLevel = CUnityUtils.FindScript<CGuiButton>(gameObject, "GuiButton_StartLevel");
            // The start button begins released; OnSelection later moves it to the over state while
            // the select button is selected.
            m_BtnStartLevel.m_eState = CStateObjects.EState.eReleased;
            CCCEnergyManager.SetEnergyPrice(m_BtnStartLevel);

            // defining GUI Elements that require consistency on state change
            m_GuiElements = new CGuiElement[4];

            // defining toplevel Level Number
            m_TBLevel = CUnityUtils.FindScript<CGuiTextBox>(gameObject, "GuiTextBox_LevelNumber_A1");

            // set condition
            m_TCDescription = GetComponent<CGuiTextComponent>();

            // initialize based on field status
            if (m_PlayerField.Status == FieldStatus.LOCKED)
            {
                // Status maps in order: LOCKED gives LOCKED, FIGHTED gives NORMAL, FAILED with
                // zero stars gives FAILED, and BOSSED or FAILED with nonzero stars gives SOLVED;
                // any other status skips SetState and leaves the prefab's default visuals.
                SetState(EState.LOCKED);
            }
            else if (m_PlayerField.Status == FieldStatus.FIGHTED)
            {
                SetState(EState.NORMAL);
            }
            else if (m_PlayerField.Status == FieldStatus.FAILED && m_PlayerField.Stars == 0)
            {
                // For example, FAILED with Stars 0 lands here, while FAILED with Stars 2 falls
                // through to SOLVED and shows two stars.
                SetState(EState.FAILED);
            }
            else if (m_PlayerField.Status == FieldStatus.BOSSED || m_PlayerField.Status == FieldStatus.FAILED)
            {
                SetState(EState.SOLVED);
            }
        }

        /// <summary>
        /// Sets the state of the item.
        /// </summary>
        /// <param name="_eState">Solved state.</param>
        private void SetState(EState _eState)
        {
            // Each call looks up the select button and its two background images again by child
            // name.
            CGuiButton button = CUnityUtils.FindScript<CGuiButton>(gameObject, "GuiButton_SelectLevel");

            CGuiElement Normal = CUnityUtils.FindScript<CGuiImage>(button.gameObject, "Image_Button_Special_Blue");
            CGuiElement Solved = CUnityUtils.FindScript<CGuiImage>(button.gameObject, "Image_Button_Special_Green");

            // Registering this item as group callback makes the button report selection changes to
            // OnSelection.
            button.GroupCallback = this;

            switch (_eState)
            {
                case EState.LOCKED:
                    {
                        // Locked only hides and disables the select button; the background images
                        // and the start button are left as they were.
                        button.RenderActive = false;
                        button.Enabled = false;
                        break;
                    }
                case EState.NORMAL:
                    {
                        // NORMAL and FAILED apply identical settings: the button is selected, the
                        // blue image is shown, the green one is hidden, and the start button is
                        // active.
                        button.RenderActive = true;
                        button.Enabled = true;
                        button.Selected = true;
                        Normal.RenderActive = true;
                        Normal.Enabled = true;
                        Solved.RenderActive = false;
                        Solved.Enabled = false;
                        m_BtnStartLevel.RenderActive = true;
                        m_BtnStartLevel.Enabled = true;
                    }

                    break;
                case EState.FAILED:
                    {
                        button.RenderActive = true;
                        button.Enabled = true;
                        button.Selected = true;
                        Normal.RenderActive = true;
                        Normal.Enabled = true;
                        Solved.RenderActive = false;
                        Solved.Enabled = false;
                        m_BtnStartLevel.RenderActive = true;
                        m_BtnStartLevel.Enabled = true;
                    }
                    break;
                case EState.SOLVED:
                    {
                        // SOLVED swaps to the green image and shows stars, but does not set
                        // Selected or touch the start button.
                        button.RenderActive = true;
                        button.Enabled = true;
                        Normal.RenderActive = false;
                        Normal.Enabled = false;
                        Solved.RenderActive = true;
                        Solved.Enabled = true;
                        var stars = PlayerField.Stars;
                        SetStars(gameObject, stars);
                        SetStars(gameObject, stars);
                    }
                    break;
            }
        }

        private void SetStars(GameObject go, int numberOfStars)
        {
            // Star images are numbered from 1, so 3 stars enables _1, _2 and _3; zero or negative
            // counts enable none, and this never hides stars that are already visible.
            for (int i = 1; i < 1 + numberOfStars; ++i)
            {
                CUnityUtils.FindScript<CGuiImage>(go, "Image_Icon_CampaignStar_" + i).RenderActive = true;
            }
        }

        /// <summary>
        /// Button press event handling.
        /// </summary>
        /// <param name="_Button">Button the event was triggered by.</param>
        /// <param name="_EventIdentifier">Button event identifier.</param>
        protected override void OnShopButtonPressed(CGuiButton _Button, string _EventIdentifier)
        {
            base.OnShopButtonPressed(_Button, _EventIdentifier);

            if (_EventIdentifier == "BtnStartLevel")
            {
                // Stores where the press began so the release can measure the movement.
                m_ClickBeginPos = CUnityUtils.GetMousePosNormalized();
            }
        }

        /// <summary>
        /// Button release event handling.
        /// </summary>
        /// <param name="_Button">Button the event was triggered by.</param>
        /// <param name="_EventIdentifier">Button event identifier.</param>
        protected override void OnShopButtonReleased(CGuiButton _Button, string _EventIdentifier)
        {
            base.OnShopButtonReleased(_Button, _EventIdentifier);

            if (_EventIdentifier == "BtnStartLevel")
            {
                // The squared distance must be at most 0.02, a distance of about 0.141 in
                // normalized units; moving 0.1 on both axes gives exactly 0.02 and still counts as
                // a tap.
                Vector3 diff = m_ClickBeginPos - CUnityUtils.GetMousePosNormalized();
                if (diff.sqrMagnitude <= 0.02f && !m_SelectionLogic.ButtonsDisabled)
                {
                    // The loading screen appears at once, but the match itself starts on the next
                    // ScreenUpdate through m_bStartGame.
                    CCCLoadingScreenManager.ShowScreen();
                    m_bStartGame = true;
                    // Setting this flag on the shared selection logic makes later releases on any
                    // item holding that logic fail the check above, so one tap starts only one
                    // match.
                    m_SelectionLogic.ButtonsDisabled = true;
                    // KPI funnel events: an active base tutorial records the second-battle event;
                    // otherwise level index 3 with status FIGHTED records the third-battle event.
                    if (CCCTutorialManager.Instance != null && CCCTutorialManager.Instance.IsBaseTutorialActive())
                    {
                        CCCKPIManager.Instance.AddFunnel(CGameManager.Instance.LocalPlayer, FunnelEvent.Tutorial_StartsSecondBattle);
                    }
                    else if (m_PlayerField.BaseField.LevelIndex == 3 && m_PlayerField.Status == FieldStatus.FIGHTED)
                    {
                        CCCKPIManager.Instance.AddFunnel(CGameManager.Instance.LocalPlayer, FunnelEvent.Player_StartsThirdBattle);
                    }
                }
            }
        }

        /// <summary>
        /// Update screen.
        /// </summary>
        public override void ScreenUpdate()
        {
            base.ScreenUpdate();

            // start the match process
            if (m_bStartGame)
            {
                StartMatch();
                // Clearing the flag after the call makes the start run once per tap.
                m_bStartGame = false;
            }
        }

        public void StartMatch()
        {
            StartMatch(true);
        }

        public void StartMatch(bool lookForFortressOnServer)
        {
            // With no player field, nothing starts.
            if (m_PlayerField != null)
            {
                StartMatch(m_PlayerField);
            }
        }

        public static void StartMatch(CCCBasePlayerField _PlayerField)
        {
            // The AI opponent is added from the base field's static fortress id and level index
            // before the match mode is set to Campaign.
            CGameManager.Instance.AddAIPlayer(_PlayerField.BaseField.StaticFortressId, _PlayerField.BaseField.LevelIndex);
            CGameManager.MatchModus = MatchType.Campaign;
            CGameManager.Instance.OnHexMatchStarted(_PlayerField);

            // The scenario id is fixed at 1 and is passed into the match logic parameters below.
            CGameManager.Instance.ScenarioId = 1;
            // Every registered logic is removed before the match logic and match GUI are added, so
            // the selection screen's logic does not stay alongside them.
            CLogicManager.Instance.RemoveAllLogics();

            string sceneName = _PlayerField.BaseField.NameScene;
            CGameManager.Instance.SceneName = sceneName;
            CGameManager.Instance.Field = _PlayerField.BaseField;

            CCCCMatchLogicParams matchLogic = new CCCCMatchLogicParams(sceneName, CGameManager.Instance.ScenarioId, _PlayerField.BaseField);
            // The match GUI parameters carry the editor GUI type.
            CCCGuiMatchParams matchParam = new CCCGuiMatchParams(typeof(CCCGuiEditor));

            CLogicManager.Instance.AddLogic<CCCLogicMatch>(matchLogic);
            CLogicManager.Instance.AddLogic<CCCGuiMatch>(matchParam);
        }

        public void OnSelection(CGuiButton _Button, bool _bSelected)
        {
            // Deselecting returns the start button to released, and selecting moves it to the over
            // state.
            if (_bSelected == false)
            {
                m_BtnStartLevel.NextState = CStateObjects.EState.eReleased;
            }
            else
            {
                m_BtnStartLevel.NextState = CStateObjects.EState.eOver;
            }
        }

        /// <summary>
        /// How many stars did the player earn.
        /// </summary>
        /// <returns>How many stars.</returns>
        public int GetStars()
        {
            if (m_PlayerField != null)
            {
                return m_PlayerField.Stars;
            }

            // Items without a player field report zero stars.
            return 0;
        }

        #endregion
    }
}
