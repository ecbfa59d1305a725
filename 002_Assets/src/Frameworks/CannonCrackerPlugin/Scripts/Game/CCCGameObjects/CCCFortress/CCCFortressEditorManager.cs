/*
 * Runs the fortress editor for the local player as a singleton manager: it builds an editable
 * fortress from the saved configuration, wraps every component in an editor object stored in a
 * dictionary keyed by player component id, and turns per-frame input into selection, drag, snap,
 * buy, sell and upgrade steps. OnUpdateManager drives a press-hold-release flow: a press
 * pre-selects the nearest object, holding past the drag time promotes it to the selected object,
 * and on release SnapTriggerLogic attaches it to the anchor point that GetSnapAttachAnchorPoint
 * picks from the lists ShowAllAttachAnchorPoints fills. Components not attached to the fortress
 * live under a standalone parent object, buffs live in three GUI slots, and vanity items in
 * environment slots placed around the core. Changes reach storage through SaveConfiguration plus
 * dirty flags on CCCMemoryDB, and the X coordinate 3000 serves throughout as the off-screen
 * parking position that several checks treat as "outside the editor".
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CCCFortressEditorManager : CDralaviaManagerBase
{
	/// <summary>
	/// Seconds a press must last before the pre-selected object becomes the dragged selection;
	/// OnUpdateManager adds elapsed time to m_fDragTimer until it reaches this value, and a release
	/// before that is handled as a tap that opens the object's popup instead of a drag.
	/// </summary>
	private static readonly float	m_fDragBeginTime = 0.2f;

	/// <summary>
	/// Assigned in OnAddManager and cleared in OnRemoveManager, so Instance returns null before the
	/// manager is added and after it is removed.
	/// </summary>
	private static CCCFortressEditorManager m_Instance;

	public static CCCFortressEditorManager Instance
	{
		get { return m_Instance; }
	}

	/// <summary>
	/// Exactly one category counts as a weapon; GetWeaponComponentCount and the sell checks rely on
	/// this test.
	/// </summary>
	public static bool IsWeaponCategory(ComponentCategory _Category)
	{
        return (_Category == ComponentCategory.CCC_PLAYER_COMPONENT_WEAPON);
	}
	
	/// <summary>
	/// Six categories count as defense; GetDefenseComponentCount uses this, and SnapTriggerLogic
	/// adds that count to the weapon count before comparing it with the player's
	/// NumAllowedComponents.
	/// </summary>
	public static bool IsDefenseCategory(ComponentCategory _Category)
	{
		return (_Category == ComponentCategory.CCC_PLAYER_COMPONENT_SHIELD ||
				_Category == ComponentCategory.CCC_PLAYER_COMPONENT_FLAG ||
				_Category == ComponentCategory.CCC_PLAYER_COMPONENT_LANTERN ||
				_Category == ComponentCategory.CCC_PLAYER_COMPONENT_WALL ||
				_Category == ComponentCategory.CCC_PLAYER_COMPONENT_TOWER ||
				_Category == ComponentCategory.CCC_PLAYER_COMPONENT_AI);
	}

    /// <summary>
    /// The shield-mode test on the static id runs first, so a shield-mode object is never counted
    /// as vanity even when its category is stone.
    /// </summary>
    public static bool IsVanityCategory(ComponentCategory _Category, int _StaticId)
	{
        if (CGameManager.IsShieldModeObject(_StaticId))
        {
            return false;
        }
        return (_Category == ComponentCategory.CCC_PLAYER_COMPONENT_STONE);
	}				

	//Flag für aktuellen Zustand
	bool m_bEnableFortressEditor = false;
    /// <summary>
    /// When false, OnUpdateManager returns at once, so configuration retries, picking, snapping and
    /// the delayed upgrade save all pause until input is enabled again.
    /// </summary>
    bool m_bEnableInput = true;
	
	// Camera (NECESSARY for working multi-camera setups)
	Camera	m_Camera;

	// Fortress Rest-Object (Fortress Builder, alle nicht zur Festung gehörigen Objekte)
	CCCBaseFortressConfiguration	m_FortressBaseConfiguration;

	//aktuell selektiertes Object
	CCCFortressEditorObjectMovable	m_selectedObjectScript;
    // aktuell selektiertes Object vor dem DragNDrop
    CCCFortressEditorObjectMovable m_PreSelectedObjectScript;
    // alle aktuell im Editor befindlichen Objekte
    Dictionary<int, CCCFortressEditorObject> m_editorObjectDict = new Dictionary<int, CCCFortressEditorObject>();	

    // Touch beginnt innerhalb einer gültigen Region
    bool m_bStartDragOverEditorArea = false;

	// aktuell angedockt AP
	CCCComponent			m_currentAttachComponent;
	/// <summary>
	/// Written together by UpdateSnapAttachAnchorPoint right before SnapTriggerLogic runs; both
	/// stay null when no allowed snap anchor point lies close enough, and SnapTriggerLogic only
	/// attaches when both are set.
	/// </summary>
	CCCFullAnchorpoint		m_currentAttachAp;
	
	// Environment Vanity Slots
	CCCFortressEditorObject[]	m_VanityEnvironmentSlots;

	// Environment Vanity Slots Parent Object
	GameObject			m_editorVanitySlotsParent;
	
	// Buff Objects Array
	CCCFortressEditorBuff	m_selectedBuffObjectScript;
	/// <summary>
	/// Three buff slots whose indices line up with m_editorBuffSlots and
	/// m_editorBuffImagesSlotEmpty; SaveConfiguration only writes buffs while this array has
	/// exactly three entries, and an empty slot is stored as null.
	/// </summary>
	CCCFortressEditorBuff[]	m_editorBuffObjects = new CCCFortressEditorBuff[3];

	// Reseller Object Array
	CGuiElement				m_editorResellerObject;
	/// <summary>
	/// Object remembered by TrySellObject while the sell confirmation is open; SellObjects then
	/// either removes it permanently or leaves it in place.
	/// </summary>
	CCCFortressEditorObjectMovable	m_sellCache;
	
	// Buff Slots Array
	GameObject []		m_editorBuffSlots;
	/// <summary>
	/// Created by CreateGuiBuffElements and reparented under the GUI buff element, so the slots
	/// move together with that GUI element.
	/// </summary>
	GameObject			m_editorBuffSlotsParent;
	/// <summary>
	/// GUI screen layer applied recursively to every buff object CreateInventoryItem builds, so
	/// buffs render with the GUI rather than with the fortress camera.
	/// </summary>
	int					m_GuiLayer;
	/// <summary>
	/// GUI camera handed to each editor buff in ExtendToEditorBuffObject; it is cleared when the
	/// editor is disabled and set again by CreateGuiBuffElements.
	/// </summary>
	Camera				m_GuiCamera;
    /// <summary>
    /// Per-slot plus images: visible while a slot is empty, hidden by AddEditorBuffToBuffSlot and
    /// shown again by RemoveEditorBuffFromBuffSlot.
    /// </summary>
    CGuiImage[] m_editorBuffImagesSlotEmpty;

    // Border Objects
    GameObject m_BorderParentObject;
    /// <summary>
    /// Besides SetEditorBorder, BorderTop also creates this object lazily when no fortress exists
    /// yet.
    /// </summary>
    GameObject m_borderObjectTop;
    GameObject m_borderObjectLeft;
    GameObject m_borderObjectRight;
    /// <summary>
    /// Border trigger scripts; RemoveAllShadowObjects clears their collider lists whenever a new
    /// drag starts over.
    /// </summary>
    List<CCCFortressEditorBorder> m_borderObjectScripts;

	// Festung
    Vector3 m_CurrentFortressPos = (Vector3)new Vector2(0.0f, -64.0f);
    
    /// <summary>
    /// Counts consecutive failed configuration requests and resets on success; since requests
    /// repeat only after more than 5 seconds of enabled editor time, the twelfth failure in a row
    /// (more than about 60 seconds) triggers a fatal disconnect.
    /// </summary>
    int m_FailCount = 0;
    /// <summary>
    /// Root GameObject of the fortress core; ChangeCoreComponent and a core upgrade replace it,
    /// Reset destroys it, and IsEmptySlot reports whether it exists.
    /// </summary>
    [NonSerialized]	GameObject m_FortressObject;

    // Piratenschiff
    CPirateShipSetup m_pirateShipObjectScript;
    /// <summary>
    /// Sprites of the pirate ship, tinted by the isDrag setter while a drag begins.
    /// </summary>
    tk2dSprite[] m_pirateShipObjectSprites;

    // Standalone Objects
    GameObject m_StandaloneObjects;
    /// <summary>
    /// Editor objects that belong to the player but are not attached to the fortress; the sell and
    /// delete paths remove entries from here one by one.
    /// </summary>
    List<CCCFortressEditorObject> m_StandaloneObjectScripts = new List<CCCFortressEditorObject>();

    // Shadow Objects
    GameObject m_ShadowObjects;

    // Snap Objects
    List<CCCFortressEditorObject> m_allSnapObjects = new List<CCCFortressEditorObject>();
    List<CCCFortressEditorObject> m_disallowedSnapObjects = new List<CCCFortressEditorObject>();
    /// <summary>
    /// Every candidate attach point for the current drag, filled by ShowAllAttachAnchorPoints;
    /// GetSnapAttachAnchorPoint skips any entry also found in m_disallowedSnapAPs, and
    /// RemoveAllShadowObjects empties all four snap lists.
    /// </summary>
    List<SnapAnchorPoint> m_allSnapAPs = new List<SnapAnchorPoint>();
    List<SnapAnchorPoint> m_disallowedSnapAPs = new List<SnapAnchorPoint>();

    bool m_isDrag;
    /// <summary>
    /// Time the current press has lasted; reset to 0 on the first frame without a press.
    /// </summary>
    float m_fDragTimer;

    /// <summary>
    /// Result of RequestFortressConfiguration; while it stays null OnUpdateManager keeps retrying
    /// the request.
    /// </summary>
    CCCFullComponent m_CurrentComponents;

    /// <summary>
    /// A value of -1 marks "no price computed"; ResetSellPrices restores it after each sale, and
    /// the sell methods clamp negative values to 0 before paying out.
    /// </summary>
    int m_sellPriceIngame = -1;
    int m_sellPricePremium = -1;

    /// <summary>
    /// X holds the fortress width, computed once and cached (0 means not yet computed); Y is
    /// rewritten on every BorderTop read and holds an absolute top position rather than a size.
    /// </summary>
    Vector2 m_fortressBorderSize = Vector2.zero;

    /// <summary>
    /// Colliders that collision checks should skip; Reset clears the list and RemoveIgnoreCollider
    /// drops the colliders of one object and its children.
    /// </summary>
    List<Collider> m_ignoreCollisionObjects = new List<Collider>();

    bool m_bActiveSnapping = true;

	/// <summary>
	/// Vertical offset computed once in OnAddManager from the camera zoom at that moment and
	/// exposed through OffsetDragNDrop; later zoom changes do not update it.
	/// </summary>
	Vector3 m_vecOffsetDragNDrop;

    public bool ActiveSnapping
    {
        get { return m_bActiveSnapping; }
        set { m_bActiveSnapping = value; }
    }

    public bool EnableInput
    {
        get { return m_bEnableInput; }
        set { m_bEnableInput = value; }
    }
    
	/// <summary>
	/// Receives the player component id of the previously selected object each time
	/// SelectedObjectScript changes to a different value.
	/// </summary>
	static int m_lastObjectSelectedID;

    public bool EnableFortressEditor
    {
        get { return m_bEnableFortressEditor;}
        // Assigning the current value does nothing. Disabling hands the fortress over to normal
        // play (ship reparented, standalone objects deleted, GUI references dropped, extras
        // rebuilt); enabling does the reverse and prepares the GUI slots.
        set
        {
			// Without this early return a repeated assignment would rebuild the buff slot objects
			// or delete the standalone objects a second time.
			if (m_bEnableFortressEditor == value)
				return;

        	m_bEnableFortressEditor = value;			

			if (!m_bEnableFortressEditor)
			{
                // The ship is detached from the fortress while editing; putting it back under the
                // fortress lets it follow the core again in play.
                if (CGameManager.Instance.LocalPlayerCurrentFaction == Faction.CCC_FACTION_PIRATE && m_pirateShipObjectScript != null && m_FortressObject != null)
                {
                    m_pirateShipObjectScript.transform.parent = m_FortressObject.transform;
                }

                // Objects lying loose in the editor are removed from the scene and marked as no
                // longer in use, but they stay in the inventory because the removal is not
                // permanent.
                DeleteStandaloneObjects();

                // Deaktivieren der Kanonen Info
                m_GuiEditorLogic = null;
                // Both GUI references are dropped because the editor GUI is not used outside the
                // editor; they are fetched again on the next enable or update.
                m_GuiCamera = null;
                // so kann die Kanone im echten Spiel benutzt werden
                foreach (CCCFortressEditorObject editorObj in m_editorObjectDict.Values)
                {
                    // Weapons are skipped in both directions, so toggling the editor never
                    // rebuilds or deletes their extras.
                    if (editorObj.ComponentScript.ComponentFull.Category != ComponentCategory.CCC_PLAYER_COMPONENT_WEAPON)
                    {
                        editorObj.ComponentScript.InitWookaExtra(true);
                    }
                }
			}
			else
			{
                // EditorFlag
                if (CCCGuiEditor.GetInstance() != null && m_FortressObject != null)
                {
                    // The GUI editor is told about the current core before the fortress is shown,
                    // so its information refers to the right component.
                    CCCGuiEditor.GetInstance().ChangeCoreElement(m_FortressObject.GetComponent<CCCFortressEditorObject>());
                }

				// Places the core at (0, -64), the same value m_CurrentFortressPos starts with,
				// plus CCCGlobals.editorFortressOffset; ShowFortress only writes
				// EnableFortressEditor when asked to hide, so this call does not loop back into
				// the setter.
				ShowFortress(true, new Vector2(0.0f, -64.0f));

                if (CGameManager.Instance.LocalPlayerCurrentFaction == Faction.CCC_FACTION_PIRATE && m_pirateShipObjectScript != null)
                {
                    // Unparenting keeps the ship where it is when the core is moved or replaced
                    // during editing.
                    m_pirateShipObjectScript.transform.parent = null;
                }
				if (m_FortressBaseConfiguration != null)
				{
					// Buff slots and the reseller element are built only when a configuration was
					// loaded; without it the buff GUI stays empty.
					CreateGuiBuffElements(m_FortressBaseConfiguration.Buffs);
					InitResellerGuiElement();
				}
				
				foreach (CCCFortressEditorObject editorObj in m_editorObjectDict.Values)
				{
					if (editorObj.ComponentScript.ComponentFull.Category != ComponentCategory.CCC_PLAYER_COMPONENT_WEAPON)
					{
						// Extras of non-weapon components are removed for editing and recreated by
						// InitWookaExtra when the editor closes.
						editorObj.ComponentScript.DeleteWookaExtra();
					}
				}
                // The fortress shadow is removed while editing; CreateShadowManual puts it back.
                DestroyShadowManual();
            }				
        }
    }

    public CCCBaseFortressConfiguration FortressBaseConfiguration
    {
        get { return m_FortressBaseConfiguration; }
    }

    /// <summary>
    /// Selected GeneralObject (BuffObject|FortressObject)
    /// </summary>
    public CCCFortressEditorBase SelectedGeneralObjectScript
    {
        // Dispatch compares the exact runtime type, so an object of a derived class matches
        // neither branch and the selection stays unchanged; null clears both the object and the
        // buff selection.
        set
        {
            if (value != null)
            {
                if (value.GetType() == typeof(CCCFortressEditorObjectMovable))
                {
                    SelectedObjectScript = value as CCCFortressEditorObjectMovable;
                }
                else if (value.GetType() == typeof(CCCFortressEditorBuff))
                {
                    SelectedBuffObjectScript = value as CCCFortressEditorBuff;
                }
            }
            else
            {
                SelectedObjectScript = null;
                SelectedBuffObjectScript = null;
            }
        }
    }

    public CCCFortressEditorBuff SelectedBuffObjectScript
    {
        get { return m_selectedBuffObjectScript; }
        // The drag is started only when a different, non-null buff is assigned; assigning the same
        // buff again does not restart it.
        set
        {
            if (m_selectedBuffObjectScript != value)
            {
                m_selectedBuffObjectScript = value;
                if (m_selectedBuffObjectScript != null)
                {
                    m_selectedBuffObjectScript.StartDragAndDrop();
                }
            }
        }
    }

    // alle aktuell im Editor befindlichen Objekte
    public Dictionary<int, CCCFortressEditorObject> EditorObjectDict
    {
        get { return m_editorObjectDict; }
    }


    public CCCFortressEditorObjectMovable PreSelectedObjectScript
    {
        get { return m_PreSelectedObjectScript; }
		// The tutorial manager decides by GameObject name whether the object may be picked; when
		// it may not, the pre-selection becomes null instead of keeping its previous value.
		set 
		{ 
			if (value != null &&  ! CCCTutorialManager.ActionAllowed(value.ComponentScript.gameObject.name))
			{
				m_PreSelectedObjectScript = null;
				return;
			}
			
			m_PreSelectedObjectScript = value; 
		}
    }

    public bool isDrag
    {
        get
        {
            return m_isDrag;
        }

        // The grey tint is applied only on a change from false to true; every other assignment,
        // including true to true, sets the ship sprites back to white.
        set
        {
            if (m_pirateShipObjectSprites != null)
            {
                if (m_isDrag != value && value != false)
                {
                    CUnityUtils.SetSpritesVertexColor(m_pirateShipObjectSprites, CCCGlobals.EditorColorDeaktivateCategory);
                }
                else
                {
                    CUnityUtils.SetSpritesVertexColor(m_pirateShipObjectSprites, Color.white);
                }
            }
        
            m_isDrag = value;
        }
    }
    
    public CCCFortressEditorObjectMovable SelectedObjectScript
    {
        get { return m_selectedObjectScript; }
        // On a real change the previous object's id is stored, the new object is activated, and
        // the reseller (sell drop zone) is shown or hidden.
        set
        {
			if (m_selectedObjectScript != value)
			{
                if (m_selectedObjectScript != null)
                {
                    m_lastObjectSelectedID = m_selectedObjectScript.ComponentScript.ComponentFull.PlayerComponentId;
                }

				m_selectedObjectScript = value;
				
				if (m_selectedObjectScript != null)
				{
					m_selectedObjectScript.StartAktivation();

					// The reseller is shown only while dragging an owned (id >= 0), non-stone
					// object in full-functionality mode; for example an unbought shop preview with
					// id -1 or a vanity stone never shows it.
					if (CCCGlobals.bEditorFullFunctionality && m_editorResellerObject != null && isDrag && m_selectedObjectScript.ComponentScript.ComponentFull.Category != ComponentCategory.CCC_PLAYER_COMPONENT_STONE && m_selectedObjectScript.ComponentScript.ComponentFull.PlayerComponentId >= 0)
					{
						m_editorResellerObject.RenderActive = true;
					}
				}
				else if (CCCGlobals.bEditorFullFunctionality && m_editorResellerObject != null)
				{
					// Clearing the selection hides the reseller again, so it is only visible
					// during a drag.
					m_editorResellerObject.RenderActive = false;
				}
			}
        }
    }
    
	// aktuell angedockt AP
	public CCCComponent CurrentAttachComponent
	{
		get { return m_currentAttachComponent; }
	}
	public CCCFullAnchorpoint CurrentAttachAp
	{
		get { return m_currentAttachAp; }
	}

    // Standalone Objects
    public GameObject StandaloneParentObject
    {
        get 
        {
            // Unity's overloaded null comparison is true for a destroyed object, so after
            // DeleteStandaloneObjects destroyed the parent this getter creates a fresh one.
            if (m_StandaloneObjects == null)
            {
                InitStandaloneParentObject();
            }
            return m_StandaloneObjects; 
        }
    }
    public List<CCCFortressEditorObject> StandaloneObjects
    {
        get
        {
            // The list is recreated if missing, so callers always get a usable list.
            if (m_StandaloneObjectScripts == null)
            {
                m_StandaloneObjectScripts = new List<CCCFortressEditorObject>();
            }
            return m_StandaloneObjectScripts;
        }
    }
    
    /// <summary>
    /// Border - Top Value
    /// </summary>
    public float BorderTop
    {
        get
        {  
            // With a fortress, the top is its Y position plus the height from
            // CCCFortressManager.GetFortressSizeInWorldSpace(6, 7); the result is also stored in
            // m_fortressBorderSize.y.
            if (m_FortressObject != null)
            {
                m_fortressBorderSize.y = m_FortressObject.transform.position.y + CCCFortressManager.GetFortressSizeInWorldSpace(6, 7).y;
                return m_fortressBorderSize.y;
            }
            else
            {
                float fBorderTop = 0.0f;
                // Without a fortress a marker object is created once at the current fortress Y
                // plus 114.66; with the default Y of -64 that is 50.66.
                if (m_borderObjectTop == null)
                {
                    m_borderObjectTop = new GameObject("BorderTop");
                    fBorderTop = m_CurrentFortressPos.y + 114.66f;
                    m_borderObjectTop.transform.position = new Vector3(0.0f, fBorderTop, 0.0f);
                }
                else
                {
                    fBorderTop = m_borderObjectTop.transform.position.y;
                }

                // Once SetEditorBorder has given the top cube a thickness, the lower edge is
                // returned: for a cube at Y 72 with scale 20 the result is 72 - 10 = 62.
                if (m_borderObjectTop.transform.localScale.y > 0.0f)
                {
                    fBorderTop = m_borderObjectTop.transform.position.y;
                    fBorderTop -= m_borderObjectTop.transform.localScale.y * 0.5f;
                }
                return fBorderTop;
            }
        }
    }

    /// <summary>
    /// Border - Left Value
    /// </summary>
    public float BorderLeft
    {
        get
        {
            // The width is looked up once while the cached value is 0; the left border is the
            // fortress X minus half that width.
            if (m_FortressObject != null && m_fortressBorderSize.x == 0.0f)
            {
                m_fortressBorderSize.x = CCCFortressManager.GetFortressSizeInWorldSpace(6, 7).x;
            }
            return (m_FortressObject.transform.position.x - 0.5f * m_fortressBorderSize.x);
        }
    }

    /// <summary>
    /// Border - Right Value
    /// </summary>
    public float BorderRight
    {
        get
        {
            // Same cached width as BorderLeft; the right border is the fortress X plus half of it,
            // so both borders are symmetric around the core.
            if (m_FortressObject != null && m_fortressBorderSize.x == 0.0f)
            {
                m_fortressBorderSize.x = CCCFortressManager.GetFortressSizeInWorldSpace(6, 7).x;
            }
            return (m_FortressObject.transform.position.x + 0.5f * m_fortressBorderSize.x);
        }
    }

    public List<CCCFortressEditorObject> DisallowedSnapObjects
    {
        get { return m_disallowedSnapObjects; }
    }

	public List<CCCFortressEditorObject> AllSnapObjects
    {
		get { return m_allSnapObjects; }
    }

    public List<SnapAnchorPoint> AllSnapAPs
	{
		get { return m_allSnapAPs; }
	}

    public List<SnapAnchorPoint> DisallowedSnapAPs
    {
        get { return m_disallowedSnapAPs; }
    }

	public Vector3 OffsetDragNDrop
	{
		get { return m_vecOffsetDragNDrop; }
	}

    /// <summary>
    /// Set by UpgradeComponent; while true, OnUpdateManager counts m_fSaveUpgradeTimer down and
    /// saves when it reaches zero, and any SaveInventoryChanges call clears the flag.
    /// </summary>
    bool m_bSaveUpgrade = false;

	const float m_fSaveUpgradeTimerDefaultValue = 2.0f;
	/// <summary>
	/// Starts at 2 seconds and is reset to 2 after each timed save; other calls to
	/// SaveInventoryChanges clear the flag but leave the timer as it is.
	/// </summary>
	float m_fSaveUpgradeTimer = m_fSaveUpgradeTimerDefaultValue;

    /// <summary>
    /// Result of the last snap on release; the next frame refreshes the component sprite types once
    /// and clears it.
    /// </summary>
    bool m_bSnapped = false;

    /// <summary>
    /// True while SnapTriggerLogic is waiting in tutorial mode for a valid anchor point;
    /// OnUpdateManager then repeats the snap attempt on every frame for the selected object until a
    /// later snap attempt switches it off.
    /// </summary>
    public bool ManualSnapTriggerCall
    {
        get { return m_bManualSnapTriggerCall; }
    }

    /// <summary>
    /// The new position becomes the default used whenever no explicit position is passed: the core
    /// moves there plus the editor offset, the shadow and vanity parents follow, and the standalone
    /// parent gets the same local position.
    /// </summary>
    public void SetFortressPosition(Vector2 _FortressPos)
    {
        m_CurrentFortressPos = _FortressPos;
        SetFortressCorePosition(m_FortressObject, (Vector2)m_CurrentFortressPos);
        StandaloneParentObject.transform.localPosition = m_CurrentFortressPos;
    }

	#region MonoBehaviour Override

    /// <summary>
    /// Parsed component tree built by CreateFortress; it is also CreateFortress's return value, and
    /// the repair methods only act while it is set.
    /// </summary>
    CCCFullComponent m_FortressConfiguration = null;
	/// <summary>
	/// Sets up the editor camera, creates the standalone and shadow parents, and makes one first
	/// attempt to load the fortress; a failed attempt leaves m_CurrentComponents null so
	/// OnUpdateManager keeps retrying.
	/// </summary>
	protected override void OnAddManager()
	{
        m_Instance	= this;

		CCamera.Instance.ActivateCamera();
		CCamera.Instance.SmoothOption = false;
        // An orthographic size of 100 fixes how many world units the editor view shows; the border
        // and drag offsets elsewhere are in these units.
        CCamera.Instance.OrthoSize = 100.0f;
		
		Camera fortressCam = CCamera.Instance.GetComponent<Camera>();

		// A depth of 25 decides where this camera draws in relation to the other cameras
		// registered with the combiner.
		fortressCam.depth = 25.0f;
		
		CameraCombinerHandler.RegisterCamera(fortressCam);

		m_Camera = fortressCam;

        // stand alone objecte (wheele)
        InitStandaloneParentObject();

        // shadow parent
        m_ShadowObjects = new GameObject("ShadowObjects");

        // The Y offset comes from the zoom factor at this moment, so it only fits the zoom that
        // was active when the manager was added.
        m_vecOffsetDragNDrop = new Vector3(0.0f, 
                                           CUnityUtils.CalcTargetTouchYOffset(CCamera.Instance.ZoomFactor, 0.3f),
                                           0.0f);

        m_GuiEditorLogic = CCCGuiEditor.GetInstance();

        if (m_CurrentComponents == null)
        {
            m_CurrentComponents = RequestFortressConfiguration();
            // CreateStandaloneObjects logs and returns on null, so a failed first request creates
            // nothing here.
            CreateStandaloneObjects(m_CurrentComponents);
            m_RequestRetryTime = 0.0f;
        }
	}

    /// <summary>
    /// Per-frame editor input. Gates run in order: editor enabled, input enabled, configuration
    /// retry, GUI button priority, exclusive logics; then the frame either tracks a press and hold
    /// with nothing selected, or finishes the drag of a selected object or buff, and finally runs
    /// the delayed upgrade save.
    /// </summary>
    protected override void OnUpdateManager(float aTimeElapsed)
	{
        if (!m_bEnableFortressEditor)
        {
            return;
        }

        if (!m_bEnableInput)
        {
            return;
        }

        // The GUI editor instance is fetched again every frame because other methods set the field
        // to null.
        m_GuiEditorLogic = CCCGuiEditor.GetInstance();

        if (m_CurrentComponents == null)
        {
            // A new request is made only after more than 5 seconds have accumulated; the timer
            // only grows on frames that got past the two gates above.
            if (m_RequestRetryTime > 5.0f)
            {
                m_CurrentComponents = RequestFortressConfiguration();
                if (m_CurrentComponents == null)
                {
                    m_FailCount++;
                }
                else
                {
                    m_FailCount = 0;
                }

                // Twelve failed requests in a row end the session; the return skips the rest of
                // the frame.
                if (m_FailCount > 11)
                {
                    CCCLoginManager.Instance.TriggerFatalDisconnect();
                    return;
                }

                // Called even when the request failed; CreateStandaloneObjects then only logs an
                // error.
                CreateStandaloneObjects(m_CurrentComponents);
                m_RequestRetryTime = 0.0f;
            }
            else
            {
                m_RequestRetryTime += aTimeElapsed;
            }
        }

		// A HighestPriority above float.MinValue means a GUI button has claimed the input; then
		// the frame ends unless something is already being dragged and no popup is open, so a tap
		// on a button never starts a pick.
		if (! ( CGuiButton.HighestPriority <= float.MinValue ) )
		{
			if (  ( m_selectedObjectScript == null && m_selectedBuffObjectScript == null) || 
					  (m_GuiEditorLogic != null && m_GuiEditorLogic.CheckOpenPopups()) )
				return;
		}
        
		// Exclusive logics such as the popups shown by ShowTooManyElements block editor input
		// until they close.
		if (CLogicManager.Instance != null && CLogicManager.Instance.NumExclusiveLogics > 0)
		{
			return;
		}

        // The sprite refresh after a successful snap happens one frame later, after the attach is
        // complete.
        if (m_bSnapped)
        {
            SetFortressComponentSpriteType();
            m_bSnapped = false;
        }

        // A release while something is pre-selected but nothing has been promoted to a drag counts
        // as a tap and opens that object's popup; this runs before the release handling below
        // clears the pre-selection.
        if (m_PreSelectedObjectScript != null && m_selectedObjectScript == null)
        {
            // wenn das preslected Objekt noch da ist und kein DragNDrop bisher durchgeführt wurde, bedeutet der Touch einem selekt
            if (CInputManager.Instance.InputClickUp)
            {
                m_GuiEditorLogic.OpenPopup(m_PreSelectedObjectScript);
            }
        }

		if (CInputManager.Instance == null)
			return;
        	
		// check if mouse is over a not existing button
        if (m_selectedObjectScript == null && m_selectedBuffObjectScript == null)
        {
			
			// Re-evaluated on every frame with a press: a press over the GUI scroll area does not
			// count as editor input, and without a GUI editor every press counts.
			if (CInputManager.Instance.InputClick)
			{
				if (m_GuiEditorLogic != null)
				{
					if (m_GuiEditorLogic.IsOverScrollArea(Input.mousePosition))
					{
						// Drag&Drop aktiv
						m_bStartDragOverEditorArea = false;
					}
					else
					{
						m_bStartDragOverEditorArea = true;
					}
				}
				else
				{
					m_bStartDragOverEditorArea = true;
				}
			}
			
			// Picking and dragging need a logged-in session; when logged out every frame takes the
			// release path below.
			bool bLoggedIn = CCCLoginManager.Instance != null && CCCLoginManager.Instance.GetState() == CCELoginState.LOGGED_IN;
			
            if (bLoggedIn && CInputManager.Instance.InputClick)
            {
				if (m_bStartDragOverEditorArea)
				{
					if (CInputManager.Instance.InputClickDown)
					{
						// Fortress objects are picked on the press-down frame unless category
						// highlighting is on and the Specials tab is selected, in which case only
						// buffs can be picked.
						if (m_GuiEditorLogic == null || ! CCCGlobals.bEditorActivateCategoryElements || (m_GuiEditorLogic != null && m_GuiEditorLogic.eCategory != CCCGuiEditor.ECategory.Specials))
						{							
							// weil editorObjects keine Rigibodies sind muss man über Entfernungsabfrage arbeiten
							List<CCCFortressEditorObjectMovable>	PreSelectedUnfilterObjectScript = new List<CCCFortressEditorObjectMovable>(8);
							
							// Touch position in world space, compared against each object's
							// center.
							Vector2	PointInGuiSpace = CUnityUtils.GetInputPosInWorldspace(Input.mousePosition);
							
							foreach (CCCFortressEditorObject editorObj in m_editorObjectDict.Values)
							{
								CCCFortressEditorObjectMovable movObj = editorObj as CCCFortressEditorObjectMovable;
								
								// Only owned objects (id >= 0) that are not shield-mode objects
								// can be picked, so shop previews and vanity slots with negative
								// ids are skipped.
								if (movObj != null && editorObj.ComponentScript.ComponentFull.PlayerComponentId >= 0 && ! CGameManager.IsShieldModeObject(editorObj.ComponentScript.ComponentFull.PlayerComponent.StaticId))
								{						
									// Kategorie beachten
									if (m_GuiEditorLogic == null || ! CCCGlobals.bEditorActivateCategoryElements ||
										(m_GuiEditorLogic != null && m_GuiEditorLogic.eCategory == CCCGuiEditor.ECategory.Decoration && editorObj.ComponentScript.ComponentFull.Category == ComponentCategory.CCC_PLAYER_COMPONENT_STONE) ||
										(m_GuiEditorLogic != null && m_GuiEditorLogic.eCategory == CCCGuiEditor.ECategory.Weapons && editorObj.ComponentScript.ComponentFull.Category == ComponentCategory.CCC_PLAYER_COMPONENT_WEAPON) ||
										(m_GuiEditorLogic != null && m_GuiEditorLogic.eCategory == CCCGuiEditor.ECategory.Walls && editorObj.ComponentScript.ComponentFull.Category != ComponentCategory.CCC_PLAYER_COMPONENT_WEAPON && editorObj.ComponentScript.ComponentFull.Category != ComponentCategory.CCC_PLAYER_COMPONENT_STONE))
									{
                                        Vector2 zPointInGuiSpace = (Vector2)movObj.CenterPosition;
                                        Vector2 length = PointInGuiSpace - zPointInGuiSpace;
                                        float zDistance = length.sqrMagnitude;
										
										// The squared distance must be below 200, i.e. within
										// about 14.14 units of the center: an offset of (10, 9)
										// gives 181 and qualifies, (10, 10) gives 200 and does
										// not.
										if (zDistance < 200.0f)
										{
											PreSelectedUnfilterObjectScript.Add(movObj);
										}
									}
								}
							}

							if (PreSelectedUnfilterObjectScript.Count > 0)
							{
								// holen den vordersten hit
								PreSelectedUnfilterObjectScript.Sort(SortEditorObj);
								for (int n = 0; n < PreSelectedUnfilterObjectScript.Count; ++n)
								{
									if (PreSelectedUnfilterObjectScript[n].HitTestXY(PointInGuiSpace))
									{
										PreSelectedObjectScript = PreSelectedUnfilterObjectScript[n];
										
										// The setter may have rejected the object for tutorial
										// reasons, so the property is read back before playing the
										// animation.
										if (PreSelectedObjectScript != null)
                                        {
											PreSelectedObjectScript.PlaySelectionAnimation();
										}
										
										break;
									}
								}
								
								// If no candidate passed its hit test, the lowest-Z candidate is
								// used; the tutorial gate in the setter can still turn this into
								// null.
								if (PreSelectedObjectScript == null)
								{
									// beim groupDrag wird immer der vorderste selektiert
									PreSelectedObjectScript = PreSelectedUnfilterObjectScript[0];
								}
								
								if (CAudioManager.Instance != null)
								{
									CAudioManager.Instance.Play("sfx_gui_button_fwrd", PlayType.SINGLE);
								}
							}
						}
					}
					
					if (CInputManager.Instance.InputClick)
					{
						// Buffs are only picked with Specials selected or without category
						// highlighting, and only when no fortress object is pre-selected or
						// selected, so one press never picks both kinds.
						if (m_GuiEditorLogic == null || ! CCCGlobals.bEditorActivateCategoryElements || (m_GuiEditorLogic != null && m_GuiEditorLogic.eCategory == CCCGuiEditor.ECategory.Specials))
						{							
							// Achtung erst selects beachten, dann erst buffs => da sonst immer suche nach buffs erst gemacht und beide Aktionssets aktiv sind!
							if (m_PreSelectedObjectScript == null && m_selectedObjectScript == null)
							{
				                for (int i = 0; i < m_editorBuffObjects.Length; i++)
				                {
				                    // The buff hit test takes the raw screen mouse position; the
				                    // first buff hit wins and its drag starts through the
				                    // SelectedBuffObjectScript setter.
				                    if (m_editorBuffObjects[i] != null && m_editorBuffObjects[i].HitTest(Input.mousePosition))
				                    {
				                        SelectedBuffObjectScript = m_editorBuffObjects[i];
				
										if (m_GuiEditorLogic != null)
											m_GuiEditorLogic.OnBeginDrag(true);
				                        break;
				                    }
				                }
							}                				
						}
					}
				}
				
				if (m_bStartDragOverEditorArea)
				{
	                // on MouseDown, warte auf Drag
	                if (m_fDragTimer >= m_fDragBeginTime || isDrag)
	                {
                        // Drag&Drop state active
	                    isDrag = true;
					
	                    // Core (flag) objects are not dragged from here; pressing on a core, or on
	                    // empty space, leaves the selection empty.
	                    if (m_PreSelectedObjectScript != null && m_PreSelectedObjectScript.ComponentScript.ComponentFull.Category != ComponentCategory.CCC_PLAYER_COMPONENT_FLAG)
	                    {
	                        SelectedObjectScript = m_PreSelectedObjectScript;
							if (m_GuiEditorLogic != null)
							{
								// Stones start the GUI drag with true and every other category
								// with false; buffs also pass true.
								if (m_selectedObjectScript.ComponentScript.ComponentFull.Category != ComponentCategory.CCC_PLAYER_COMPONENT_STONE)
									m_GuiEditorLogic.OnBeginDrag(false);
								else
									m_GuiEditorLogic.OnBeginDrag(true);
							}
	                    }
	                    else
	                    {
	                        SelectedObjectScript = null;
	                    }
                    
	                    // Cleared after promotion, so the tap check above cannot open a popup for
	                    // an object that is already being dragged.
	                    PreSelectedObjectScript = null;
	                }
	                else
	                {
	                    // the timer starts counting up after a MouseDown event
	                    m_fDragTimer += aTimeElapsed;
					
						if (CInputManager.Instance.InputClickDown)
						{
	                        // During the hold window, a new press on empty space closes an open
	                        // popup, provided the tutorial allows deselecting.
	                        if (m_PreSelectedObjectScript == null && m_GuiEditorLogic != null && m_GuiEditorLogic.CheckOpenPopups() && CCCTutorialManager.ActionAllowed("#DESELECT_EDITOR_ITEM#"))
	                        {
	                            m_GuiEditorLogic.ClosePopup();
	                        }
						}
	                }
				}		//if (m_bStartDragOverEditorArea)
            }
            else
            {
                // First frame without a press (or without login): drag state and hold timer are
                // reset, the GUI drag ends if something was pre-selected, and the pre-selection is
                // dropped without the tutorial gate of the setter.
                isDrag = false;
                m_fDragTimer = 0.0f;
                if (m_GuiEditorLogic != null && m_PreSelectedObjectScript != null)
                {
                    m_GuiEditorLogic.OnEndDrag();
                }
                m_PreSelectedObjectScript = null;
            }
        }
		////////////////////////////////////////////////////////////////////////
		// edit m_selectedObjectScripts ////////////////////////////////////////
		////////////////////////////////////////////////////////////////////////
		else if (m_selectedObjectScript != null)
		{
			// On release the nearest allowed anchor point is looked up first, because
			// SnapTriggerLogic attaches to the component and anchor point stored by that lookup.
			if (CInputManager.Instance.InputClickUp)
			{
                UpdateSnapAttachAnchorPoint();
                m_bSnapped = SnapTriggerLogic();

				if (m_GuiEditorLogic != null)
				{
					m_GuiEditorLogic.OnEndDrag();
				}
			}
            else if (m_bManualSnapTriggerCall)
            {
                // In tutorial manual-snap mode the attempt repeats every frame without a release
                // until the snap succeeds or the flag is cleared.
                UpdateSnapAttachAnchorPoint();
                SnapTriggerLogic();
            }
		}
		else if (m_selectedBuffObjectScript != null)
		{
			if (CInputManager.Instance.InputClickUp)
            {
                // Buffs need no anchor lookup; SnapTriggerLogic places them into the nearest free
                // slot.
                m_bSnapped = SnapTriggerLogic();

				if (m_GuiEditorLogic != null)
				{
					m_GuiEditorLogic.OnEndDrag();
				}
			}
		}
		
		if (m_bSaveUpgrade)
		{
			// The delayed save counts with CUtils.DeltaTime rather than aTimeElapsed; with the
			// default 2 seconds it fires about 2 seconds after the flag was set.
			m_fSaveUpgradeTimer -= CUtils.DeltaTime;
			if (m_fSaveUpgradeTimer <= 0.0f)
			{
				SaveInventoryChanges();

				m_fSaveUpgradeTimer = m_fSaveUpgradeTimerDefaultValue;
			}
		}
	}	
	
	/// <summary>
	/// Comparison for List.Sort that orders by ascending Z of the center position; that sort is not
	/// stable, so objects with equal Z may come out in either order.
	/// </summary>
	private int SortEditorObj(CCCFortressEditorObjectMovable _l, CCCFortressEditorObjectMovable _r)
	{
		float zL = _l.CenterPosition.z;
		float zR = _r.CenterPosition.z;
		
		if (zL > zR)
			return 1;
		if (zL < zR)
			return -1;
		
		return 0;
	}

    /// <summary>
    /// Rücksetzen der EditorFortress
    /// </summary>
    public void Reset()
    {
        // Clearing both the fortress and its base configuration lets a later CreateFortress call
        // build a new fortress, since it refuses while either is set.
        if (m_FortressObject != null)
        {
            Destroy(m_FortressObject);
        }
        m_FortressObject = null;
        m_FortressBaseConfiguration = null;
        
        DeleteStandaloneObjects();

        if (CCamera.MainCamera != null)
        {
            // The main camera's GameObject is destroyed as well, so a later OnAddManager has to
            // activate a camera again.
            Destroy(CCamera.MainCamera.gameObject);
        }
        if (m_ShadowObjects != null)
        {
            Destroy(m_ShadowObjects);
        }
        if (m_BorderParentObject != null)
        {
            Destroy(m_BorderParentObject);
        }
        if (m_editorBuffSlotsParent != null)
        {
            Destroy(m_editorBuffSlotsParent);
        }
        if (m_editorVanitySlotsParent != null)
        {
            Destroy(m_editorVanitySlotsParent);
        }
        // Ignore colliders refer to objects destroyed above, so the list is emptied with them.
        if (m_ignoreCollisionObjects != null)
        {
            m_ignoreCollisionObjects.Clear();
        }
    }
    
	protected override void OnRemoveManager()
	{        
        // Scene objects are destroyed before the singleton reference is cleared, so Reset can
        // still run with Instance set.
        Reset();
        m_Instance = null;       
	}

    /// <summary>
    /// Activate / Deactivate Fortress Editor
    /// </summary>
    public void ShowFortress(bool _active)
    {
        // With _validPos false the core goes back to m_CurrentFortressPos; the menu background is
        // reset afterwards.
        ShowFortress(_active, false, Vector2.zero);
		// EditorBackground
		CCCMenuBackground.Instance.ResetBackgroundPosition();
    }

    public void ShowFortress(bool _active, Vector2 _position)
    {
        // Passes _validPos true, so the core and vanity parent move to the given position instead
        // of the stored default.
        ShowFortress(_active, true, _position);
    }

    /// <summary>
    /// Activate / Deactivate Fortress Editor
    /// </summary>
    public void ShowFortress(bool _active, bool _validPos, Vector2 _position)
    {
        if (!_active)
        {
            // Hiding also disables the editor, which runs the setter's cleanup before the core is
            // moved away.
            EnableFortressEditor = false;
        }

        //activate Fortress
        if (m_FortressObject != null)
        {
            if (!_active)
            {
                // Parks the core at X 3000, plus the editor offset, out of view; the vanity parent
                // moves with it, and the position is not stored as the new default.
                SetFortressCorePosition(m_FortressObject, true, new Vector3(3000.0f, 0.0f, 0.0f));                
            }
            else
            {
                SetFortressCorePosition(m_FortressObject, _validPos, _position);
            } 
        }
    }

	public void DestroyShadowManual()
	{
		if (m_FortressObject != null)
		{
			// Only the shadow holder on the core object itself is removed; CreateShadowManual asks
			// the fortress manager to build it again.
			CCCShadowHolder fortressShadowHolder = m_FortressObject.GetComponent<CCCShadowHolder>();
			if (fortressShadowHolder != null)
			{
				fortressShadowHolder.destroyMe();
			}
		}
	}
	
	public void CreateShadowManual()
	{
		if (m_FortressObject != null && CCCFortressManager.Instance != null)
		{
			CCCFortressManager.Instance.CreateFortressShadow(m_FortressObject);
		}
	}

    CCCGuiEditor.ECategory m_eCategory;

    public void SetSelectedCategory(CCCGuiEditor.ECategory _category)
	{
        // The tab is stored even when category highlighting is off; colors only change when it is
        // on.
        m_eCategory = _category;

		// Component Highlighting
		if (CCCGlobals.bEditorActivateCategoryElements)
		{
	        // Each tab greys out what cannot be picked there, matching the pick filter in
	        // OnUpdateManager: Walls greys stones and weapons, Weapons greys everything but
	        // weapons, Specials greys all, Decoration greys everything but stones, and EOL
	        // restores all.
	        if (_category == CCCGuiEditor.ECategory.Walls)
	        {
	            foreach (CCCFortressEditorObject editObj in m_editorObjectDict.Values)
	            {
	                if (editObj.ComponentScript.ComponentFull.Category == ComponentCategory.CCC_PLAYER_COMPONENT_STONE||
	                    editObj.ComponentScript.ComponentFull.Category == ComponentCategory.CCC_PLAYER_COMPONENT_WEAPON)
	                {
	                    editObj.ComponentScript.SetVertexColorOverride(CCCGlobals.EditorColorDeaktivateCategory);
	                }
	                else
	                {
	                    editObj.ComponentScript.ResetVertexColorOverride();
	                }
	            }
	        }
	        else if (_category == CCCGuiEditor.ECategory.Weapons)
	        {
	            foreach (CCCFortressEditorObject editObj in m_editorObjectDict.Values)
	            {
	                if (editObj.ComponentScript.ComponentFull.Category != ComponentCategory.CCC_PLAYER_COMPONENT_WEAPON)
	                {
	                    editObj.ComponentScript.SetVertexColorOverride(CCCGlobals.EditorColorDeaktivateCategory);
	                }
	                else
	                {
	                    editObj.ComponentScript.ResetVertexColorOverride();
	                }
	            }
	        }
            else if (_category == CCCGuiEditor.ECategory.Specials)
            {
                foreach (CCCFortressEditorObject editObj in m_editorObjectDict.Values)
                {
                    editObj.ComponentScript.SetVertexColorOverride(CCCGlobals.EditorColorDeaktivateCategory);
                }
            }
	        else if (_category == CCCGuiEditor.ECategory.Decoration)
	        {
	            foreach (CCCFortressEditorObject editObj in m_editorObjectDict.Values)
	            {
	                if (editObj.ComponentScript.ComponentFull.Category != ComponentCategory.CCC_PLAYER_COMPONENT_STONE)
	                {
	                    editObj.ComponentScript.SetVertexColorOverride(CCCGlobals.EditorColorDeaktivateCategory);
	                }
	                else
	                {
	                    editObj.ComponentScript.ResetVertexColorOverride();
	                }
	            }
	        }
	        else if (_category == CCCGuiEditor.ECategory.EOL)
	        {
	            foreach (CCCFortressEditorObject editObj in m_editorObjectDict.Values)
	            {
	                editObj.ComponentScript.ResetVertexColorOverride();
	            }
	        }	
		}
	}
	
    #endregion

    /// <summary>
    /// Löscht Standalone Objekte und löscht die Parent-GameObject
    /// </summary>
    private void DeleteStandaloneObjects()
    {
        // Removes every loose editor object and the parent that holds them; items are only marked
        // no longer in use, not taken out of the inventory.
        if (m_StandaloneObjects != null)
        {
            int count = m_StandaloneObjects.transform.childCount;
            if (count > 0)
            {
                // The children are collected first because RemoveEditorObjects destroys objects
                // immediately, which would shift child indices during a loop over the transform.
                List<CCCFortressEditorObject> effectList = new List<CCCFortressEditorObject>();
                for (int i = 0; i < count; ++i)
                {
                    CCCFortressEditorObject editorObject = m_StandaloneObjects.transform.GetChild(i).GetComponent<CCCFortressEditorObject>();
                    if (editorObject != null)
                    {
                        effectList.Add(editorObject);
                    }
                }

                foreach (CCCFortressEditorObject editorObject in effectList)
                {
                    RemoveEditorObjects(editorObject, false);
                }
            }
            // Destroying the parent also destroys any children that carried no editor object.
            Destroy(m_StandaloneObjects);
        }  
        if (m_StandaloneObjectScripts != null)
        {
            m_StandaloneObjectScripts.Clear();
        }
    }
    private void InitStandaloneParentObject()
    {
        m_StandaloneObjects = new GameObject("StandaloneObjects");
    }

    // Colider-Modes für die Standalone Objekte
    public bool IsIgnoreCollider(Collider _checkCollider)
    {
        // Used by collision checks to ignore contacts with the listed colliders.
        return m_ignoreCollisionObjects.Contains(_checkCollider);
    }
    public void AddIgnoreCollider(Collider _ignoreCollider)
    {
        if (m_ignoreCollisionObjects == null)
        {
            m_ignoreCollisionObjects = new List<Collider>();
        }

        // A collider is stored once, however often it is added.
        if (!m_ignoreCollisionObjects.Contains(_ignoreCollider))
        {
            m_ignoreCollisionObjects.Add(_ignoreCollider);
        }
    }
    public void RemoveIgnoreCollider(GameObject _removeObj)
    {
        if (_removeObj == null)
        {
            return;
        }

        // Every collider on the object and its children is taken off the ignore list, not only the
        // root's.
        Collider[] colList = _removeObj.GetComponentsInChildren<Collider>();
        if (colList != null)
        {
            foreach(Collider c in colList)
            {
                if (m_ignoreCollisionObjects.Contains(c))
                {
                    m_ignoreCollisionObjects.Remove(c);
                }
            }
        }
    }

    public void AddStandaloneObjects(CCCFortressEditorObject _object)
    {
        if (_object == null)
        {
            return;
        }
        // Core (flag) components never count as standalone objects.
        if (_object.ComponentScript != null && _object.ComponentScript.ComponentFull != null && _object.ComponentScript.ComponentFull.Category == ComponentCategory.CCC_PLAYER_COMPONENT_FLAG)
        {
            return;
        }

        // GetComponentsInChildren includes the object itself, so the root and every attached
        // editor object are registered; duplicates are skipped.
        CCCFortressEditorObject[] objectList = _object.gameObject.GetComponentsInChildren<CCCFortressEditorObject>();
        if (objectList != null)
        {
            foreach (CCCFortressEditorObject o in objectList)
            {
                if (o != null && !m_StandaloneObjectScripts.Contains(o))
                {
                    m_StandaloneObjectScripts.Add(o);
                }
            }
        }          
    }
    public void RemoveStandaloneObjects(CCCFortressEditorObject _object)
    {
        if (_object == null)
        {
            return;
        }

        // Counterpart of AddStandaloneObjects for a whole subtree, root included.
        CCCFortressEditorObject[] objectList = _object.gameObject.GetComponentsInChildren<CCCFortressEditorObject>();
        if (objectList != null)
        {
            foreach (CCCFortressEditorObject o in objectList)
            {
                RemoveStandaloneObject(o);
            }
        }          
    }
    public void RemoveStandaloneObject(CCCFortressEditorObject _object)
    {
        if (_object == null)
        {
            return;
        }

        // Objects not in the list are ignored.
        if (m_StandaloneObjectScripts.Contains(_object))
        {
            m_StandaloneObjectScripts.Remove(_object);
        }
    }
    /// <summary>
    /// Creates the ground slots for vanity items around the core and attaches the saved vanity
    /// items to them by index: 6 slots, or 7 for the pirate faction.
    /// </summary>
    private void CreateVanityEnvironmentSlots(CCCBasePlayerComponent[] _VanityItems)
    {
        int numberOfVanitySlots = 0;
		
		int civilianGroundSlots = 6;
        if (CGameManager.Instance.LocalPlayerCurrentFaction == Faction.CCC_FACTION_PIRATE)
        {
			civilianGroundSlots++;
        }
		
		numberOfVanitySlots += civilianGroundSlots;
		
		// EnvironmentParentObject
		m_editorVanitySlotsParent = new GameObject("VanitySlots");
		
		// Positionierung an Fortressposition angang nehmen, das reicht dann zu
		SetVanityPosition(m_editorVanitySlotsParent, new Vector2(3000.0f, 0.0f));
		
		
		m_VanityEnvironmentSlots = new CCCFortressEditorObject[numberOfVanitySlots];
		
        for (int index = 0; index < m_VanityEnvironmentSlots.Length; ++index)
        {
			// EnvironmentSlot_Object
			GameObject envSlot = new GameObject("EnvSlot" + index);
			CCCComponent	comp = envSlot.AddComponent<CCCComponent>();

			
			// Bei Piratenschiff in die Slots am Schiff berücksichtigen, sonst nix berücksichtigen
			Transform		tempParentObj = m_editorVanitySlotsParent.transform;
			AnchorpointType anchorpointType = AnchorpointType.CCC_ATTACHMENT_POINT_ENV;
			AnchorpointOrientation anchorpointOrientation = AnchorpointOrientation.CCC_HEIGHT_ALIGNED;
            // For pirates the first three slots sit on the ship: 0 is a height-aligned rudder
            // point, 1 a width-aligned rudder point, 2 a width-aligned mast point on the ship's
            // EndRight; the rest use the height-aligned environment type under the vanity parent.
            if (CGameManager.Instance.LocalPlayerCurrentFaction == Faction.CCC_FACTION_PIRATE)
			{
				if (index == 0)
				{
					anchorpointType = AnchorpointType.CCC_ATTACHMENT_POINT_RUDDER;
                    if (m_pirateShipObjectScript != null)
                    {
                        tempParentObj = m_pirateShipObjectScript.transform;
                    }
				}
				else if (index == 1)
				{
					anchorpointType = AnchorpointType.CCC_ATTACHMENT_POINT_RUDDER;
					anchorpointOrientation = AnchorpointOrientation.CCC_WIDTH_ALIGNED; 
                    if (m_pirateShipObjectScript != null)
                    {
                        tempParentObj = m_pirateShipObjectScript.transform;
                    }
				}
				else if (index == 2)
				{
					anchorpointType = AnchorpointType.CCC_ATTACHMENT_POINT_MAST;
					anchorpointOrientation = AnchorpointOrientation.CCC_WIDTH_ALIGNED; 
                    if (m_pirateShipObjectScript != null)
                    {
                        tempParentObj = m_pirateShipObjectScript.EndRight.transform;
                    }
				}						
			}	
			
			// Each slot is a generic stone component with one anchor point of the chosen type;
			// saved items attach to Anchorpoints[0].
			CCCFullComponent fullComp = CCCFortressManager.Instance.CreateGeneralFullComponent(ComponentCategory.CCC_PLAYER_COMPONENT_STONE, anchorpointType, anchorpointOrientation);
			// Slot ids run -10, -11, ... (-16 for a seventh slot); being negative they are never
			// treated as owned, and being distinct they get separate dictionary keys.
			fullComp.PlayerComponent.Id = -index - 10;
			comp.ComponentFull = fullComp;
			
			
			// EditorObjectScript zuweisen 
			CCCFortressEditorObject	editorObj = envSlot.AddComponent<CCCFortressEditorObjectMovable>();
			AddEditorObject(editorObj);
			m_VanityEnvironmentSlots[index] = editorObj;
			

			
			// Umhängen an m_editorVanitySlotsParent und Positionierung festlegen
			envSlot.transform.parent = tempParentObj;
            // The local position depends on the slot index and the total slot count.
            envSlot.transform.localPosition = CCCFortressManager.Instance.GetVanityLocalPosition(index, m_VanityEnvironmentSlots.Length);
        }
        // Saved items are attached only when they fit: item i goes to slot i, and a list longer
        // than the slot count (say 7 items for 6 slots) attaches nothing.
        if (_VanityItems != null && _VanityItems.Length <= m_VanityEnvironmentSlots.Length)
        {
            for (int i = 0; i < _VanityItems.Length; ++i)
            {
                if (_VanityItems[i] != null)
                {
					CCCFortressEditorObjectMovable editObj = CreateInventoryItem(_VanityItems[i]) as CCCFortressEditorObjectMovable;
					editObj.AddToAnchorPoint(m_VanityEnvironmentSlots[i].ComponentScript, m_VanityEnvironmentSlots[i].ComponentScript.ComponentFull.Anchorpoints[0]);
                }
            }
        }
    }
    
    /// <summary>
    /// Loads the latest saved configuration for the local slot and builds the fortress, but only
    /// when logged in or reconnecting; otherwise it logs and returns null. Once a fortress exists,
    /// CreateFortress returns the existing configuration without rebuilding.
    /// </summary>
    public CCCFullComponent RequestFortressConfiguration()
    {
        
        if (CCCLoginManager.Instance.GetState() == CCELoginState.LOGGED_IN || CCCLoginManager.Instance.IsReconnecting)
        {
            CCCBaseFortressConfiguration baseConfiguration = CCCFortressConfigurationManager.Instance.LocalLatestConfiguration(CGameManager.Instance.LocalPlayerSlot);
            CCCFullComponent result = CreateFortress(baseConfiguration, FortressType.LocalPlayer);
            return result;
        }
        else
        {
            CDralaviaDebug.LogError("RequestFortressConfiguration failed!!! CCCLoginManager GetState() = " + CCCLoginManager.Instance.GetState());
            return null;
        }
    }
    bool m_bManualSnapTriggerCall;
    /// <summary>
    /// Seconds since the last configuration request; reset after each retry.
    /// </summary>
    float m_RequestRetryTime;

    CCCGuiEditor m_guiEditor;

	/// <summary>
	/// Puts player components that are neither in the fortress tree, nor stones, nor pirate-faction
	/// items into the editor as loose objects laid out in rows of seven; extra core components
	/// found this way are taken out of the inventory afterwards.
	/// </summary>
	public void CreateStandaloneObjects(CCCFullComponent _fortress)
    {
        if (_fortress == null)
        {
            CDralaviaDebug.LogError("CreateStandaloneObjects: CCCFullComponent is null!");
            return;
        }

        List<CCCFullComponent> fortressChildren = new List<CCCFullComponent>();
        // Collects every component attached anywhere in the fortress tree, so only ids outside it
        // become standalone objects.
        CCCFortressConfigurationManager.Instance.GetAllComponents(_fortress, ref fortressChildren, 0);

        List<int> fortressChildIds = new List<int>();
        foreach (CCCFullComponent child in fortressChildren)
        {
            fortressChildIds.Add(child.PlayerComponentId);
        }


        int count = 0;
        int tilecount = 0;

        List<CCCBasePlayerComponent> defectObjectList = new List<CCCBasePlayerComponent>();
        foreach (CCCBasePlayerComponent playerComponent in CCCMemoryDB.PlayerComponents)
        {
            var component = CCCEditableComponent.Manager.GetById(playerComponent.StaticId);
            if (component.Category != ComponentCategory.CCC_PLAYER_COMPONENT_STONE && component.Faction != Faction.CCC_FACTION_PIRATE && !fortressChildIds.Contains(playerComponent.Id))
            {
                // A flag component outside the tree would be a second core; it is logged and
                // collected for removal instead of being shown.
                if (component.Category == ComponentCategory.CCC_PLAYER_COMPONENT_FLAG)
                {
                    CDralaviaDebug.LogError("double core! id: " + playerComponent.Id + " staticid: " + playerComponent.StaticId);
                    defectObjectList.Add(playerComponent);
                    continue;
                }                

                CCCInventoryCollection invColl = CCCInventoryManager.Instance.GetCollection(playerComponent.GeneralobjectCategory, playerComponent.StaticId);
                
                CCCFortressEditorObjectMovable fortressEditorObject = CreateInventoryItem(playerComponent) as CCCFortressEditorObjectMovable;
                if (fortressEditorObject != null)
                {
                    if (fortressEditorObject.ComponentScript.ComponentFull.Category != ComponentCategory.CCC_PLAYER_COMPONENT_STONE)
                    {
                        fortressEditorObject.RemoveFromAnchorPoint(true);
                        fortressEditorObject.StopDragAndDrop();
                        fortressEditorObject.SetForceState();
                        // jedes Objekt ein bisschen verschieben, damit ual nicht aufeinander sitzen
                        int cp = (int)System.Math.Round(tilecount * 0.5f, System.MidpointRounding.AwayFromZero);
                        float x = 25.0f * Mathf.Pow(-1.0f, tilecount) * cp;
                        float y = -5 * cp - 30 * count;
                        fortressEditorObject.transform.position = new Vector3(0.0f, 100.0f, 0.0f) + new Vector3(x, y, 0.0f);

                        CDralaviaDebug.Log("Standalone Object: playerCompId " + playerComponent.Id);
                        tilecount++;
                        // Loose objects still count as in use for the local slot, so they are not
                        // offered as free inventory.
                        invColl.SetItemInUse(playerComponent.Id, CGameManager.Instance.LocalPlayerSlot);
                        
                        // After seven objects the row counter increases and the next object starts
                        // again at X 0, 30 units lower, e.g. (0, 70).
                        if (tilecount % 7 == 0)
                        {
                            count++;
                            tilecount = 0;
                        }
                    }
                }               
                else
                {
                    CDralaviaDebug.LogError("error create standalone objects: static id " + playerComponent.StaticId + "; id " + playerComponent.Id);
                }
            }
        }

        // Removal runs after the loop, outside the enumeration of CCCMemoryDB.PlayerComponents;
        // each removal is also reported as an error through the KPI manager.
        foreach (CCCBasePlayerComponent playerComponent in defectObjectList)
        {
            CCCInventoryCollection invColl = CCCInventoryManager.Instance.GetCollection(playerComponent.GeneralobjectCategory, playerComponent.StaticId);
            if (invColl != null)
            {
                invColl.RemoveItem(playerComponent.Id);
            }

            if (CCCKPIManager.Instance != null)
                CCCKPIManager.Instance.AddError(CGameManager.Instance.LocalPlayer, CCCAppInfo.BundleIdentifier, CCCAppInfo.BuildNumber, CCCAppInfo.Version, "Error Code 0x1601 (Fortress): playerCompId: " + playerComponent.Id + " staticId: " + playerComponent.StaticId);
        }
    }

    /// <summary>
    /// Linear search of the editor dictionary for the given player component id; _validRequest is
    /// true whenever the dictionary exists, so false as a return value then means "not found"
    /// rather than "could not check".
    /// </summary>
    public bool IsLocalPlayerComponent(int _playerComponentId, out bool _validRequest)
    {
        _validRequest = false;

        if (m_editorObjectDict != null)
        {
            _validRequest = true;
            foreach (CCCFortressEditorObject editorComponent in m_editorObjectDict.Values)
            {
                if (editorComponent.ComponentScript.ComponentFull.PlayerComponentId == _playerComponentId)
                {
                    return true;
                }
            }      
        }
        return false;
    }

    /// <summary>
    /// Walks the component tree recursively and makes each component's player component id match an
    /// entry in CCCMemoryDB, reporting through _bChanges whether anything was altered. Depth is
    /// capped: the index starts at 0 and a call with more than 100 returns, so at most 101 levels
    /// are visited.
    /// </summary>
    protected void CheckAndFixUsedComponents(CCCFullComponent _component, int _recIdx, ref bool _bChanges)
    {
        if (CCCGlobals.bGeneralShowDebugInfos)
        {
            CDralaviaDebug.Log("CheckAndFixUsedComponents " + _recIdx);
        }

        if (_component == null || _recIdx > 100)
        {
            return;
        }
        _recIdx++;

        bool bExistingChanges = false;
        bool bCreateNewPlayerComp = true;
        foreach (CCCBasePlayerComponent playerComp in CCCMemoryDB.PlayerComponents)
        {
            if (playerComp.Id == _component.PlayerComponentId)
            {
                bCreateNewPlayerComp = false;
                // workaround
                if (_component.PlayerComponentId == 0)
                {
                    playerComp.Id = CCCMemoryDB.NextId(CCCMemoryDB.PlayerComponents.GetType());
                    _component.PlayerComponent.Id = playerComp.Id;
                    CDralaviaDebug.LogError("CheckAndFixUsedComponents PlayerCompId: 0 ->" + playerComp.Id + "; staticId: " + playerComp.StaticId);
                    bExistingChanges = true;

                    if (CCCKPIManager.Instance != null)
                        CCCKPIManager.Instance.AddError(CGameManager.Instance.LocalPlayer, CCCAppInfo.BundleIdentifier, CCCAppInfo.BuildNumber, CCCAppInfo.Version, "Warning Code 0x1003 (Invalid PlayerComponent): playerCompId: 0 -> " + playerComp.Id + " staticId: " + playerComp.StaticId);
                }
            }
        }

        // Without a matching DB entry a new item is obtained from the inventory collection for the
        // component's Id and its id is written into the component; any exception on this path is
        // only logged and the walk continues.
        if (bCreateNewPlayerComp)
        {
            CDralaviaDebug.LogError("editor object not exists, PlayerCompId: " + _component.PlayerComponentId + "; " + _component.GameObjectName);
            try
            {
                // überprüfen ist Component im Inventar vorhanden und wenn ja wieder einbauen, wenn nein neu erstellen
                CCCInventoryCollection invColl = CCCInventoryManager.Instance.GetCollection(GeneralobjectCategory.CCC_GENERALOBJECT_COMPONENT, _component.Id);
                CCCBasePlayerComponent newPlayerComponent = invColl.BuyNewItem(true, false) as CCCBasePlayerComponent;
                CDralaviaDebug.Log("buy new item, id: " + newPlayerComponent.Id);

                if (CCCKPIManager.Instance != null)
                    CCCKPIManager.Instance.AddError(CGameManager.Instance.LocalPlayer, CCCAppInfo.BundleIdentifier, CCCAppInfo.BuildNumber, CCCAppInfo.Version, "Warning Code 0x1002 (Invalid PlayerComponent): playerCompId: " + _component.PlayerComponentId + " new Item: " + newPlayerComponent.Id);

                _component.PlayerComponent.Id = newPlayerComponent.Id;
                bExistingChanges = true;
            }
            catch (Exception e)
            {
                CDralaviaDebug.LogError(e.Message);
            }
        }

        if (bExistingChanges)
        {
            // Any change marks player components dirty so they are stored again.
            CCCMemoryDB.Dirty |= DirtyFlags.PlayerComponents;
            _bChanges = true;
        }

        // rekursive überprüfung der anhängenden Components
        if (_component.Anchorpoints != null && _component.Anchorpoints.Count > 0)
        {
            // Children are checked through every anchor point that has an attached component.
            foreach (CCCFullAnchorpoint ap in _component.Anchorpoints)
            {
                if (ap.AttachedComponent != null)
                {
                    CheckAndFixUsedComponents(ap.AttachedComponent, _recIdx, ref _bChanges);
                }
            }
        }
    }


	/// <summary>
    /// Wird einmal aufgerufen, sobald der CityDownloader den FortressConfigurationString geladen hat!
    /// </summary>
    public CCCFullComponent CreateFortress(CCCBaseFortressConfiguration _config, FortressType _type)
    {
		if (_config != null && m_FortressBaseConfiguration == null && m_FortressObject == null)
		{
			m_FortressBaseConfiguration = _config;

            if (m_FortressObject != null)
            {
                Destroy(m_FortressObject);
            }

			// Konvertierung BaseConfiguration in PlayerBaseConfigurations
			m_FortressConfiguration = CCCFortressConfigurationManager.Instance.FromBytesLocalPlayerComponents(_config.Components);

            if (m_FortressConfiguration != null)
            {
				// behebt Fehler mit weißen Blöcken
				bool bChanges = false;
				// The recursive id check runs on the parsed tree before the fortress GameObject is
				// built, so the scene objects get the corrected ids.
				CheckAndFixUsedComponents(m_FortressConfiguration, 0, ref bChanges);

                // falscher init wert bei alten savegames
                foreach (CCCBasePlayerComponent comp in CCCMemoryDB.PlayerComponents)
                {
                    // Any DB entry still carrying id 0 gets a new id here as well, also outside
                    // the fortress tree.
                    if (comp.Id == 0)
                    {
                        comp.Id = CCCMemoryDB.NextId(CCCMemoryDB.PlayerComponents.GetType());
                        CCCMemoryDB.Dirty |= DirtyFlags.PlayerComponents;
                        bChanges = true;
                    }
                }


                m_FortressObject = CCCFortressManager.Instance.CreateFortress(m_FortressConfiguration, _config.Name, true, true, _type);
				
				if (bChanges)
				{
					// Corrected ids are saved with force set, so they are written even when the
					// save would otherwise be skipped.
					SaveConfiguration(true, true);						
				}
			}

            if (m_FortressObject != null)
            {
                // Piratenschiff
                if (CGameManager.Instance.LocalPlayerCurrentFaction == Faction.CCC_FACTION_PIRATE)
                {
                    // The ship script and its sprites are cached for the drag tint and for the
                    // pirate vanity slots.
                    CPirateShipSetup shipScript = m_FortressObject.GetComponentInChildren<CPirateShipSetup>();
                    if (shipScript != null)
                    {
                        m_pirateShipObjectScript = shipScript;
                        m_pirateShipObjectSprites = shipScript.GetComponentsInChildren<tk2dSprite>();
                    }
                }

                // Background movement?
                if (EnableFortressEditor)
                {
                    // The core is placed at the stored default position only while the editor is
                    // active; otherwise it stays where CreateFortress put it.
                    SetFortressCorePosition(m_FortressObject);
                }

                // Every component of the new fortress gets an editor object, and the first one
                // found is handed to the GUI editor as the core.
                CCCFortressEditorObject coreScript = Instance.ExtendToEditorFortress(m_FortressObject);

                if (CCCGuiEditor.GetInstance() != null)
                {
                    CCCGuiEditor.GetInstance().ChangeCoreElement(coreScript);
                }

                // GuiBuffElements 
                if (EnableFortressEditor)
                {
                    CreateGuiBuffElements(_config.Buffs);
                    InitResellerGuiElement();
                }

                // Vanity Items
                if (CCCGlobals.bShowAndHandleEnvironmentVanitySlots)
                {
                    CreateVanityEnvironmentSlots(_config.VanityItems);
                }
            }
            else
            {
                CDralaviaDebug.LogError("CCCFortressEditorManager: CreateFortress Error");
            }
        }
		return m_FortressConfiguration;
    }

    /// <summary>
    /// Festungsreparatur
    /// </summary>
    /// <param name="_Ingame"></param>
    /// <param name="_Premium"></param>
    /// <returns></returns>
    public bool GetRepairAllItemsCost(out int _Ingame, out int _Premium)
    {
        _Ingame = 0;
        _Premium = 0;
        bool bCalculated = false;

        if (m_FortressConfiguration != null)
        {
            // editorObjekte können angehängt an die Parent sein oder solche, die frei rum liegen
            CCCFortressEditorObject[] scripts = m_FortressObject.GetComponentsInChildren<CCCFortressEditorObject>();
            foreach (var script in scripts)
            {
                if (script.ComponentScript != null && script.ComponentScript.ComponentFull != null && script.ComponentScript.ComponentFull.PlayerComponent.IsDefect())
                {
                    CCCInventoryCollection invColl = CCCInventoryManager.Instance.GetCollection(GeneralobjectCategory.CCC_GENERALOBJECT_COMPONENT, script.ComponentScript.ComponentFull.Id);
                    if (invColl != null)
                    {
					    // The collection refreshes its defect state before the costs are read.
					    invColl.CheckForDefectItems();
                        _Ingame += invColl.GetRepairCostsIngame();
                        _Premium += invColl.GetRepairCostsPremium();
                    }
                    bCalculated = true;
                }
            }
        }

        return bCalculated;
    }

    /// <summary>
    /// Reparieren aller dafekten Items
    /// </summary>
    public void RepairAllItems()
    {
        if (m_FortressConfiguration != null)
        {
            // editorObjekte können angehängt an die Parent sein oder solche, die frei rum liegen
            bool bEnableRepair = false;
            if (CCCMenuPlayerInfoLogic.GetInstance() != null)
            {
                // The refresh block is set only if it was not already set, and cleared afterwards
                // only in that case, so an outer caller's block survives.
                bEnableRepair = !CCCMenuPlayerInfoLogic.GetInstance().BlockRefresh;
                if (bEnableRepair)
                {
                    CCCMenuPlayerInfoLogic.GetInstance().BlockRefresh = true;
                }
            }
            CCCFortressEditorObject[] scripts = m_FortressObject.GetComponentsInChildren<CCCFortressEditorObject>();
            foreach (var script in scripts)
            {
                if (script.ComponentScript != null && script.ComponentScript.ComponentFull != null && script.ComponentScript.ComponentFull.PlayerComponent.IsDefect())
                {
                    CCCInventoryCollection invColl = CCCInventoryManager.Instance.GetCollection(GeneralobjectCategory.CCC_GENERALOBJECT_COMPONENT, script.ComponentScript.ComponentFull.Id);
                    if (invColl != null)
                    {
                        invColl.RepairItem(script.ComponentScript.ComponentFull.PlayerComponent.Id);
                    }
                    script.ComponentScript.ComponentFull.PlayerComponent.SetDefect(false);
                    // Full HP is the base HP plus the component's extra HP: base 100 with 20 extra
                    // gives 120.
                    script.ComponentScript.ComponentFull.PlayerComponent.CurrentHp = (int)script.ComponentScript.ComponentFull.Hp + script.ComponentScript.AdditionalHP;
                }
            }
            if (CCCMenuPlayerInfoLogic.GetInstance() != null)
            {
                if (bEnableRepair)
                {
                    CCCMenuPlayerInfoLogic.GetInstance().BlockRefresh = false;
                }
            }
        }
    }

    /// <summary>
    /// Try To Repair All Items
    /// </summary>
    /// <returns>
    /// True = no failed Request;
    /// False = failed request;
    /// </returns>
    public bool TryRepairAllItems()
    {
        int IngameCosts;
        int PremiumCosts;
        if (Instance.GetRepairAllItemsCost(out IngameCosts, out PremiumCosts))
        {
            bool bOpenPopup;
            if (CGameManager.Instance.CheckBuyConditions(PremiumCosts, IngameCosts, out bOpenPopup))
            {
                CGameManager.DoBuyAction(BuyItemType.RepairAll);

                CGoogleAnalyticsManager.LogEvent("Restock", "RepairAll", null, IngameCosts);
                return true;
            }
            else if (bOpenPopup)
            {
                CGameManager.SetBuyActionSavedForConvertResult(BuyItemType.RepairAll);
            }
        }

        return false;
    }

    /// <summary>
    /// Restores HP for the matching player component id without charging anything or touching the
    /// inventory.
    /// </summary>
    public void RepairItemManual(int _itemId)
    {
        // editorObjekte können angehängt an die Parent sein oder solche, die frei rum liegen
        CCCFortressEditorObject[] scripts = m_FortressObject.GetComponentsInChildren<CCCFortressEditorObject>();
        foreach (var script in scripts)
        {
            if (script.ComponentScript != null && script.ComponentScript.ComponentFull != null && script.ComponentScript.ComponentFull.PlayerComponentId == _itemId)
            {
                script.ComponentScript.ComponentFull.PlayerComponent.SetDefect(false);
                script.ComponentScript.ComponentFull.PlayerComponent.CurrentHp = (int)script.ComponentScript.ComponentFull.Hp + script.ComponentScript.AdditionalHP;
            }
        }
    }

    /// <summary>
    /// Finds the editor object with the given player component id (the last match wins) and
    /// switches its shield mode.
    /// </summary>
    public void SetShieldModeAmmoCategory(int _shieldItemPlayerId, AmmoCategory _shieldCategory)
    {
        CCCFortressEditorObject obj = null;
        foreach (CCCFortressEditorObject editorObj in m_editorObjectDict.Values)
        {
            if (editorObj.ComponentScript != null && editorObj.ComponentScript.ComponentFull != null && editorObj.ComponentScript.ComponentFull.PlayerComponentId == _shieldItemPlayerId)
            {
                obj = editorObj;
            }
        }
        SetShieldModeAmmoCategory(obj, _shieldCategory);
    }

    /// <summary>
    /// Switches a shield's mode by buying the item for the new mode and swapping the attached mode
    /// component: for example going from wind to magic buys a mage item, removes the dragon child
    /// and its inventory item, and attaches the mage child.
    /// </summary>
    private void SetShieldModeAmmoCategory(CCCFortressEditorObject _shieldObject, AmmoCategory _shieldCategory)
    {
        int shieldAmmoCatID = -1;
        // Ice maps to the catapult item, wind to dragon, magic to mage, and every other value,
        // NONE included, to cannon.
        if (_shieldCategory == AmmoCategory.CCC_AMMO_CATEGORY_ICE)
        {
            shieldAmmoCatID = CCCGlobals.ShieldCategoryCatapultStaticId;
        }
        else if (_shieldCategory == AmmoCategory.CCC_AMMO_CATEGORY_WIND)
        {
            shieldAmmoCatID = CCCGlobals.ShieldCategoryDragonStaticId;
        }
        else if (_shieldCategory == AmmoCategory.CCC_AMMO_CATEGORY_MAGIC)
        {
            shieldAmmoCatID = CCCGlobals.ShieldCategoryMageStaticId;
        }
        else
        {
            shieldAmmoCatID = CCCGlobals.ShieldCategoryCannonStaticId;
        }

        CCCFullComponent shComp;
        AmmoCategory oldShieldAmmoCat = CGameManager.GetShieldCategory(_shieldObject.ComponentScript.ComponentFull, out shComp);
        // Nothing happens when the shield already has this mode.
        if (oldShieldAmmoCat == _shieldCategory)
        {
            if (CCCGlobals.bGeneralShowDebugInfos)
            {
                CDralaviaDebug.Log("already SetAmmoCat: " + _shieldCategory + ", id: " + _shieldObject.ComponentScript.ComponentFull.PlayerComponentId);
            }
            return;
        }

        // buy new item first
        bool bForcePay = false;
        CCCBaseInventoryItem newComponent = null;
        if (shieldAmmoCatID >= 0)
        {
            CCCInventoryCollection invColl = null;

            invColl = CCCInventoryManager.Instance.GetCollection(GeneralobjectCategory.CCC_GENERALOBJECT_COMPONENT, shieldAmmoCatID);

            // The purchase runs first; if it fails, the matching buy action is remembered for
            // after a currency conversion and the shield stays unchanged.
            newComponent = invColl.BuyNewItem(bForcePay, false);
            if (newComponent == null)
            {
                // ungenügendes Geld
                BuyItemType buyAction = BuyItemType.SetShieldModeCatapult;
                if (_shieldCategory == AmmoCategory.CCC_AMMO_CATEGORY_ICE)
                {
                    buyAction = BuyItemType.SetShieldModeCatapult;
                }
                else if (_shieldCategory == AmmoCategory.CCC_AMMO_CATEGORY_WIND)
                {
                    buyAction = BuyItemType.SetShieldModeDragon;
                }
                else if (_shieldCategory == AmmoCategory.CCC_AMMO_CATEGORY_MAGIC)
                {
                    buyAction = BuyItemType.SetShieldModeMage;
                }
                else
                {
                    buyAction = BuyItemType.SetShieldModeNone;
                }

                CGameManager.SetBuyActionSavedForConvertResult(buyAction);
                return;
            }
        }
        
        // From here on -1 means cannon mode: the old mode child is removed and no new child is
        // attached.
        if (shieldAmmoCatID == CCCGlobals.ShieldCategoryCannonStaticId)
        {
            shieldAmmoCatID = -1;
        }

        // remove old
        if (oldShieldAmmoCat != AmmoCategory.CCC_AMMO_CATEGORY_NONE && shComp != null)
        {
            // The old mode child is found by its player component id, detached and removed from
            // the editor, and its item is deleted from the inventory.
            CCCFortressEditorObjectMovable oldShieldComponent = (CCCFortressEditorObjectMovable)m_editorObjectDict[shComp.PlayerComponentId];
            if (oldShieldComponent != null && oldShieldComponent != _shieldObject)
            {                
                oldShieldComponent.RemoveFromAnchorPoint();
                RemoveEditorObject(oldShieldComponent, false);
            }
            else
            {
                CDralaviaDebug.LogError("SetShieldAmmoCategory oldCatObj is null", CDralaviaLogType.CIAS_ERROR);
            }

            CCCInventoryCollection invCollOld = CCCInventoryManager.Instance.GetCollection(GeneralobjectCategory.CCC_GENERALOBJECT_COMPONENT, shComp.PlayerComponent.StaticId);
            invCollOld.RemoveItem(shComp.PlayerComponent.Id);
        }

        if (shieldAmmoCatID >= 0)
        {
            // create new item
            CCCFortressEditorObjectMovable editObj = CreateInventoryItem(newComponent) as CCCFortressEditorObjectMovable;

            if (editObj == null)
            {
                CDralaviaDebug.LogError("Create new Upgrade-InventoryItem failed", CDralaviaLogType.CIAS_ERROR);
                return;
            }

            // The new mode item is attached to the first anchor point the shield offers for it.
            List<CCCFullAnchorpoint> possibleAttachAP = _shieldObject.GetPossibleAttachAnchorPoints(editObj.ComponentScript.ComponentFull, editObj.ComponentScript.ComponentFull.Anchorpoints[0]);
            editObj.AddToAnchorPoint(_shieldObject.ComponentScript, possibleAttachAP[0]);

            if (!bForcePay)
            {
                // The new mode is unlocked on the shield, because bForcePay is never set to true
                // in this method.
                _shieldObject.ComponentScript.ComponentFull.UnlockShieldCategory(_shieldCategory);
            }
        }
        SaveInventoryChanges();

        if (CCCGlobals.bGeneralShowDebugInfos)
        {
            CDralaviaDebug.Log("SetShieldAmmoCategory: " + _shieldCategory, CDralaviaLogType.CIAS_ERROR);
        }
    }

    public float GetTotalHpFactor()
    {
        // Without a fortress the factor is 1.0, i.e. full health.
        if (m_FortressObject != null)
        {
            CCCComponent[] componentList = m_FortressObject.GetComponentsInChildren<CCCComponent>();
            return GetTotalHpFactor(componentList);
        }

        return 1.0f;
    }
    /// <summary>
    /// Ratio of current HP to maximum HP (base plus extra) over all components, floored at 0:
    /// (current 60 of 100+20) and (80 of 80) give 140 / 200 = 0.7. A null array gives 0; with no
    /// usable components both sums are 0, the division yields NaN and Mathf.Max(0, NaN) returns
    /// NaN.
    /// </summary>
    public static float GetTotalHpFactor(CCCComponent[] _fortressObjects)
    {
        if (_fortressObjects == null)
        {
            return 0.0f;
        }

        float hpSum = 0.0f;
        float currentHpSum = 0.0f;

        foreach (CCCComponent op in _fortressObjects)
        {
            if (op != null && op.ComponentFull != null)
            {
                hpSum += op.ComponentFull.Hp + op.AdditionalHP;
                currentHpSum += op.ComponentFull.CurrentHp;
            }
        }

        float factor = currentHpSum / hpSum;
        factor = Mathf.Max(0.0f, factor);
        return factor;
    }
    public static float GetTotalDamageFactor(CCCComponent[] _fortressObjects, bool _bRelativeToDefectDamageFactor)
    {
        // Relative mode maps the health range 0.6..1.0 onto damage 1..0: health 0.8 gives 1 - 0.2
        // / 0.4 = 0.5, health 1.0 gives 0, and any health at or below 0.6 gives 1.
        if (_bRelativeToDefectDamageFactor)
        {
            float minusFactor = GetTotalHpFactor(_fortressObjects) - 0.6f;
            if (minusFactor < 0.0f)
            {
                minusFactor = 0.0f;
            }
            return (1.0f - minusFactor / (1.0f - 0.6f));
        }
        // Plain mode is simply one minus the health factor.
        return (1.0f - GetTotalHpFactor(_fortressObjects));
    }

    public CCCInventoryCollection GetNextLinearUpgradeCollection(CCCBaseComponent _baseComp)
    {
        CCCInventoryCollection invColl = null; ;
        // The next level is the collection whose static id equals NextLevelLinearId of the current
        // base component.
        invColl = CCCInventoryManager.Instance.GetCollection(GeneralobjectCategory.CCC_GENERALOBJECT_COMPONENT, _baseComp.NextLevelLinearId);
        return invColl;
    }
    
	/// <summary>
	/// Replaces an editor object with the next linear level: buys the new item, creates its editor
	/// object, moves it into the old parent slot, re-attaches the old children, and removes the old
	/// object and its inventory item. Returns the new object, the old one when buying fails, or
	/// null when there is no next level.
	/// </summary>
	public CCCFortressEditorObjectMovable UpgradeComponent(CCCFortressEditorObjectMovable _editorObject, bool _ignoreCosts)
    {        
        if (_editorObject == null || _editorObject.ComponentScript == null || _editorObject.ComponentScript.ComponentFull == null)
        {
            return null;
        }

        if (_editorObject.ComponentScript.ComponentFull.Base.NextLevelLinearId < 0)
        {
            return null;
        }

        m_GuiEditorLogic = CCCGuiEditor.GetInstance();

        CCCBasePlayerComponent oldPlayerComp = _editorObject.ComponentScript.ComponentFull.PlayerComponent;
        CCCBaseComponent oldBaseComponent = _editorObject.ComponentScript.ComponentFull.Base;
        CCCComponent oldParent = _editorObject.LinkedParentComponent;
        CCCFullAnchorpoint oldParentAP = _editorObject.LinkedAnchorPoint;
        // The anchor point list is copied because detaching and re-attaching below changes
        // attachments while this list is being walked.
        List<CCCFullAnchorpoint> oldAllAPs = new List<CCCFullAnchorpoint>(_editorObject.ComponentScript.ComponentFull.Anchorpoints);
		
        // Upgrade
        CCCInventoryCollection invColl = GetNextLinearUpgradeCollection(oldBaseComponent);
        // With _ignoreCosts the item is bought without charging; otherwise the purchase is charged
        // and a failure remembers the upgrade for after a currency conversion.
        CCCBaseInventoryItem newComponent = invColl.BuyNewItem(_ignoreCosts, !_ignoreCosts);
        if (newComponent == null)
        {
            if (!_ignoreCosts)
            {
                CGameManager.SetBuyActionSavedForConvertResult(BuyItemType.UpgradeComponent);
            }
			CDralaviaDebug.Log("BuyNewItem failed; Not enough money", CDralaviaLogType.CIAS_ERROR);
            return _editorObject;
        }

        CCCFortressEditorObjectMovable editObj = CreateInventoryItem(newComponent) as CCCFortressEditorObjectMovable;
        if (editObj == null)
        {
            CDralaviaDebug.LogError("Create new Upgrade-InventoryItem failed", CDralaviaLogType.CIAS_ERROR);

            if (CCCKPIManager.Instance != null)
                CCCKPIManager.Instance.AddError(CGameManager.Instance.LocalPlayer, CCCAppInfo.BundleIdentifier, CCCAppInfo.BuildNumber, CCCAppInfo.Version, "Warning Code 0x1501 (Invalid Upgrade): playerCompId: " + oldPlayerComp.Id + " staticId: " + oldPlayerComp.StaticId);
			// neues Objekt hat nicht geklappt, also alte Komponente weiter verwenden
			if (_editorObject.ComponentScript.ComponentFull.Category == ComponentCategory.CCC_PLAYER_COMPONENT_FLAG)
			{
				return _editorObject;
			}		
        }
        else
        {
			// Wenn das Objekt nachgekauft wurde, dann muss es auch als verwendet markiert werden
            invColl.SetItemInUse(newComponent.Id, CGameManager.Instance.LocalPlayerSlot);
        }
		
		// HP Update??? hatte das mal benötigt, weil beim Neukauf die Component neu erstellt wurde und das ding hatte dann HP = 0 obwohl im Fort nur DefectHp war
		if (_editorObject.ComponentScript.ComponentFull.CurrentHp < _editorObject.ComponentScript.ComponentFull.Base.Hp && editObj != null)
		{
			editObj.ComponentScript.ComponentFull.CurrentHp = 0;
			CCCFortressManager.Instance.CheckAndModifyComponentHP(editObj.ComponentScript.ComponentFull);
		}

		// Fortress-Free -- loese Objekt zu einem Standalone-Object
		if (_editorObject.ComponentScript.ComponentFull.Category != ComponentCategory.CCC_PLAYER_COMPONENT_FLAG)
		{
            // A linked component is detached from its parent; an unlinked one is detached with the
            // flag set to true.
            if (oldParentAP != null && oldParent != null)
            {
                //parent = linked keine Fortress-Core
                _editorObject.RemoveFromAnchorPoint();
            }
            else
            {
                CDralaviaDebug.Log("linked parent null", CDralaviaLogType.CIAS_ERROR);
                _editorObject.RemoveFromAnchorPoint(true);
            }
        }
        else
        {
            // neues Fortress aus altem erzeugen!
            Vector3 parentPos = _editorObject.transform.position;
            if (editObj != null)
            {
                editObj.transform.position = parentPos;
            }
                
        }
		
		// Clean Backend
		CCCInventoryCollection removeInvColl = CCCInventoryManager.Instance.GetCollection(GeneralobjectCategory.CCC_GENERALOBJECT_COMPONENT, oldPlayerComp.StaticId);
		// The old item leaves the inventory here; RemoveEditorObject below is called
		// non-permanently, so it does not try to remove it again.
		if (removeInvColl != null)
		{
			removeInvColl.RemoveItem(oldPlayerComp.Id);
		}
		else
		{
            CDralaviaDebug.LogError("Remove item failed!");			
            if (CCCKPIManager.Instance != null)
                CCCKPIManager.Instance.AddError(CGameManager.Instance.LocalPlayer, CCCAppInfo.BundleIdentifier, CCCAppInfo.BuildNumber, CCCAppInfo.Version, "Warning Code 0x1502 (Invalid Upgrade): playerCompId: " + oldPlayerComp.Id + " staticId: " + oldPlayerComp.StaticId);
		}
		
        bool bIsAttached = false;

        // neuen parent hinzufügen
		if (editObj != null)
        {
            editObj.transform.position = _editorObject.transform.position;
			if (oldParentAP != null && oldParent != null)
			{
				  // The new object takes the parent anchor point the old one used; a new core
				  // counts as attached because it has no parent.
				  bIsAttached = editObj.AddToAnchorPoint(oldParent, oldParentAP);
			}
            if (editObj.ComponentScript.ComponentFull.Category == ComponentCategory.CCC_PLAYER_COMPONENT_FLAG)
            {
                bIsAttached = true;
            }
        }
        
        // childs hinzufügen
        if (oldAllAPs != null && oldAllAPs.Count > 0)
        {
            foreach (CCCFullAnchorpoint oldAP in oldAllAPs)
            {
                if (oldAP.AttachedComponent != null && oldAP.AttachedAnchorpoint != null)
                {                    
                    // Each child of the old object is moved to the best matching free anchor point
                    // of the new object, chosen by GetUpgradeComparableAnchorpoint.
                    CCCFullAnchorpoint newAP = GetUpgradeComparableAnchorpoint(editObj, oldAP.Anchorpoint);

                    // get child parent
                    CCCFortressEditorObjectMovable childEditObj = null;
                    foreach (CCCFortressEditorObjectMovable cFortressCompEdit in m_editorObjectDict.Values)
                    {
                        if (cFortressCompEdit.ComponentScript.ComponentFull == oldAP.AttachedComponent)
                        {
                            childEditObj = cFortressCompEdit as CCCFortressEditorObjectMovable;
                        }
                    }
                    if (childEditObj != null)
                    {
                        childEditObj.RemoveFromAnchorPoint();
                        if (newAP != null)
                        {
                            childEditObj.AddToAnchorPoint(editObj.ComponentScript, newAP);   
                        }
                        else
                        {
                            CDralaviaDebug.LogError("new attach ap null", CDralaviaLogType.CIAS_ERROR);
                        }
                    }
                    else
                    {
                        CDralaviaDebug.LogError("child component null", CDralaviaLogType.CIAS_ERROR);
                    }
                }
            }
        }

		// RemoveEditorObject (ausblenden) da schon dormantes Object vorhanden
		RemoveEditorObject(_editorObject, false);


        // falls Fortress-Component gelevelt wird, soll dies abgespeichert werden
        m_bSaveUpgrade = true;
        // A new core becomes the fortress root.
        if (editObj != null && editObj.ComponentScript.ComponentFull.Category == ComponentCategory.CCC_PLAYER_COMPONENT_FLAG)
        {
            m_FortressObject = editObj.gameObject;
        }

        SetFortressComponentSpriteType();

        // if the new objects dont have an parent => set to standalone-object
        if (!bIsAttached && editObj != null && editObj.ComponentScript.ComponentFull.Category != ComponentCategory.CCC_PLAYER_COMPONENT_FLAG)
        {
            CDralaviaDebug.Log("object not attached! standalone object");
			editObj.RemoveFromAnchorPoint(true);
			editObj.SetForceState();
        }
		
		if (CCCAchievementManager.Instance != null && _editorObject.ComponentScript.ComponentFull.Category == ComponentCategory.CCC_PLAYER_COMPONENT_FLAG)
		{
		     // The achievement receives the old core's linear level plus one, i.e. the level just
		     // reached.
		     int newLevel = CCCFortressManager.GetComponentLevelLinear(_editorObject.ComponentScript.ComponentFull);
		     newLevel++;
			 CCCAchievementManager.Instance.OnAbsoluteEvent("Upgrade:Core", newLevel);
		}
    	
        if (m_GuiEditorLogic != null)
        {
            m_GuiEditorLogic.UpgradeSucceeded();
        }

        if (editObj != null)
        {
            CDralaviaDebug.Log("UpgradeComponent successful: id " + editObj.ComponentScript.ComponentFull.PlayerComponent.Id + " staticId " + editObj.ComponentScript.ComponentFull.PlayerComponent.StaticId);
        }

        SaveInventoryChanges();

		if (CCCTutorialManager.Instance!=null)
		{
			if (CCCTutorialManager.Instance.IsBaseTutorialActive())
			{
				CCCKPIManager.Instance.AddFunnel(CGameManager.Instance.LocalPlayer, FunnelEvent.Tutorial_UpgradesCastleCore);
			}
		}

        if (editObj != null)
        {
            CCCKPIManager.Instance.AddUserInteractionBuilding(CGameManager.Instance.LocalPlayer, CDralaviaLocaManager.GetInstance().Get(editObj.ComponentScript.ComponentFull.Base.TextId), (int)editObj.ComponentScript.ComponentFull.Base.Category, CCCFortressManager.GetComponentLevelLinear(editObj.ComponentScript.ComponentFull));
        }
        
        return editObj;
    }

    public void SaveInventoryChanges()
    {
        SaveInventoryChanges(true);
    }
    /// <summary>
    /// Saves the fortress configuration, then marks dormant inventory, player components and player
    /// state dirty so they are stored, and clears the pending upgrade save.
    /// </summary>
    public void SaveInventoryChanges(bool checkRewards)
    {
        SaveConfiguration(checkRewards);		
        CCCMemoryDB.Dirty |= DirtyFlags.InventoryDormant;
        CCCMemoryDB.Dirty |= DirtyFlags.PlayerComponents;
        CCCMemoryDB.Dirty |= DirtyFlags.PlayerState;
        m_bSaveUpgrade = false;
    }

    /// <summary>
    /// Picks the anchor point of an upgraded component that should take over a child from the old
    /// one: first a free point with the same id, otherwise the nearest free point with the same
    /// type and orientation by offset distance; null if neither exists.
    /// </summary>
    private CCCFullAnchorpoint GetUpgradeComparableAnchorpoint(CCCFortressEditorObjectMovable _parentObject, CCCBaseAnchorpoint _oldAP)
    {
        if (_parentObject == null || _oldAP == null)
        {
            return null;
        }
        
        // search for an AP that has the save id
        foreach (CCCFullAnchorpoint ap in _parentObject.ComponentScript.ComponentFull.Anchorpoints)
        {
            if (ap.AttachedAnchorpoint == null && ap.AttachedComponent == null && ap.Anchorpoint.Id == _oldAP.Id)
            {
                return ap;
            }
        }
        
        // search for an AP with same type and orientation
        CCCFullAnchorpoint closestAP = null;
        // Example: old point at offset (10, 0); free candidates at (12, 0) and (0, 10) give
        // distances 2 and about 14.1, so the first wins.
        float npApPos = 0.0f;
        foreach (CCCFullAnchorpoint ap in _parentObject.ComponentScript.ComponentFull.Anchorpoints)
        {
            if (ap.AttachedAnchorpoint == null && ap.AttachedComponent == null && 
                ap.Anchorpoint.BaseType == _oldAP.BaseType &&
                ap.Anchorpoint.Orientation == _oldAP.Orientation)
            {
                float npTempPos = Vector2.Distance(new Vector2(ap.Anchorpoint.OffsetX, ap.Anchorpoint.OffsetY), new Vector2(_oldAP.OffsetX, _oldAP.OffsetY));
                if (closestAP == null || npTempPos < npApPos)
                {
                    closestAP = ap;
                    npApPos = npTempPos;
                }
            }
        }
        return closestAP;
    }
    
    /// <summary>
    /// Laden der Fortress-Prefab und hängen dierses als Child an die Festungsbasis
    /// </summary>
    public CCCFortressEditorObject ExtendToEditorFortress(GameObject _fortress)
    {
        CCCComponent[] componentArray = CUnityUtils.GetScripts<CCCComponent>(_fortress);
        CCCFortressEditorObject coreScript = null;
        CCCFortressEditorObject firstScript = null;
        if (componentArray != null && componentArray.Length > 0)
        {
            List<CCCFortressEditorObject> removeScript = new List<CCCFortressEditorObject>();

            foreach (var component in componentArray)
            {
                // EditorScript
                coreScript = component.gameObject.AddComponent<CCCFortressEditorObjectMovable>();
                // nur für returnwert
                if (firstScript == null)
                {
                    firstScript = coreScript;
                }

                // Only objects with an id of 0 or above are registered; negative ids (previews,
                // vanity slots) get the editor script but stay out of the dictionary.
                if (coreScript != null && coreScript.ComponentScript.ComponentFull.PlayerComponentId >= 0)
                {
                    if (coreScript.ComponentScript.ComponentFull.PlayerComponentId == 0)
                    {
                        CDralaviaDebug.LogError("Invalid PlayerCompId: 0");
                    }
                    // erfolgreiche hinzufügung
                    if (!Instance.AddEditorObject(coreScript))
                    {
                        // AddedObject
                        removeScript.Add(coreScript);
                    }
                }
            }

            //falls doppelte editorObjekte oder welche ohne gültige PlayerId angezeigt werden
            // -> löschen!
            if (removeScript != null && removeScript.Count > 0)
            {
                // Duplicates are cut from the core's own anchor points, taken off the standalone
                // list, and the corrected configuration is saved with force.
                CCCFortressEditorObjectMovable coreMovObj = _fortress.GetComponent<CCCFortressEditorObjectMovable>();
                if (coreMovObj != null)
                {
                    foreach (CCCFortressEditorObject editObj in removeScript)
                    {
                        ForceRemoveFromCore(coreMovObj.ComponentScript.ComponentFull, (editObj as CCCFortressEditorObjectMovable).ComponentScript.ComponentFull);

                        RemoveStandaloneObject(editObj);
                    }

                    SaveConfiguration(true, true);
                }
            }


            CCCFortressEditorObject[] bScripts = removeScript.ToArray();
            for (int n = 0; n < bScripts.Length; ++n)
            {
                CDralaviaDebug.LogError("destroy invalid object in editor: " + bScripts[n].ComponentScript.ComponentFull.GameObjectName + " playerCompId: " + bScripts[n].ComponentScript.ComponentFull.PlayerComponentId);
                // Unity's Destroy removes the duplicates at the end of the frame, so they still
                // exist for the linking loop below.
                Destroy(bScripts[n].gameObject);
            }



            // Every registered object with a base anchor point searches the new components for a
            // non-base anchor point whose attached component has the same player id and stores
            // that point and component as its parent link.
            foreach (CCCFortressEditorObject editorObj in m_editorObjectDict.Values)
            {
                if (editorObj.GetType() == typeof(CCCFortressEditorObjectMovable))
                {
                    CCCFullAnchorpoint parentAp = editorObj.ComponentScript.ComponentFull.BaseAnchorpoint;

                    if (parentAp != null)
                    {
                        foreach (CCCComponent component in componentArray)
                        {
                            if (component != editorObj.ComponentScript)
                            {
                                if (component.ComponentFull.Anchorpoints != null)
                                {
                                    foreach (CCCFullAnchorpoint ap in component.ComponentFull.Anchorpoints)
                                    {
                                        if (ap != component.ComponentFull.BaseAnchorpoint && ap.AttachedAnchorpoint != null && ap.AttachedComponent.PlayerComponentId == editorObj.ComponentScript.ComponentFull.PlayerComponentId)
                                        {
                                            (editorObj as CCCFortressEditorObjectMovable).LinkedAnchorPoint = ap;
                                            (editorObj as CCCFortressEditorObjectMovable).LinkedParentComponent = component;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        return firstScript;
    }

    /// <summary>
    /// Clears only the core's direct anchor points that hold the given child; deeper attachments
    /// are not searched.
    /// </summary>
    protected void ForceRemoveFromCore(CCCFullComponent _core, CCCFullComponent _removeChild)
    {
        if (_core == null)
        {
            return;
        }

        foreach (CCCFullAnchorpoint ap in _core.Anchorpoints)
        {
            if (ap.AttachedComponent != null && ap.AttachedComponent == _removeChild)
            {
                ap.AttachedComponent = null;
                ap.AttachedAnchorpoint = null;
            }
        }
    }

    /// <summary>
    /// Wird aufgerufen, sobald sich ein BuffChip in der dafür vorgesehenen Stelle befindet
    /// </summary>
    public CCCFortressEditorBuff ExtendToEditorBuffObject(CCCBuffObject _buff)
    {
        if (_buff == null)
        {
            return null;
        }
        // EditorScript 
        CCCFortressEditorBuff editObj = _buff.gameObject.AddComponent<CCCFortressEditorBuff>();
        editObj.Buff = _buff.Buff;
        editObj.m_Camera = m_GuiCamera;
        return editObj;
    }

    private void SetFortressCorePosition(GameObject FortressCoreObject)
    {
        SetFortressCorePosition(FortressCoreObject, false, Vector2.zero);
    }

    /// <summary>
    /// Blendet Fortress Base im Editor ein
    /// </summary>
    /// <param name="FortressCoreObject"></param>
    public void SetFortressCorePosition(GameObject FortressCoreObject, Vector2 _position)
    {
        SetFortressCorePosition(FortressCoreObject, true, _position);
    }
    /// <summary>
    /// Places the core at the given position or, when _validPos is false, at the stored default;
    /// the shadow parent gets the same position without the editor offset, which is added to the
    /// core afterwards. The vanity parent moves in both cases, even when there is no core.
    /// </summary>
    private void SetFortressCorePosition(GameObject FortressCoreObject, bool _validPos, Vector2 _position)
    {
        if (FortressCoreObject != null)
        {
            if (_validPos)
            {
                FortressCoreObject.transform.position = _position;
                if (m_ShadowObjects != null)
                {
                    m_ShadowObjects.transform.position = _position;
                }
            }
            else
            {
                FortressCoreObject.transform.position = m_CurrentFortressPos;
                if (m_ShadowObjects != null)
                {
                    m_ShadowObjects.transform.position = m_CurrentFortressPos;
                }
            }
            FortressCoreObject.transform.position += CCCGlobals.editorFortressOffset;
        }


        // Vanity Items mit verschieben
        if (_validPos)
        {
            SetVanityPosition(m_editorVanitySlotsParent, _position);
        }
        else
        {
            SetVanityPosition(m_editorVanitySlotsParent);
        }
        
    }

	private void SetVanityPosition(GameObject VanitySlotsParent)
	{
        SetVanityPosition(VanitySlotsParent, false, Vector2.zero);
    }

    /// <summary>
    /// Blendet Vanities um GiantBase ein
    /// </summary>
    /// <param name="VanitySlotsParent"></param>
    private void SetVanityPosition(GameObject VanitySlotsParent, Vector2 _position)
    {
        SetVanityPosition(VanitySlotsParent, true, _position);
    }
    /// <summary>
    /// Moves the vanity parent to the given position or the stored default, always at Z -20.
    /// </summary>
    private void SetVanityPosition(GameObject VanitySlotsParent, bool _validPos, Vector2 _position)
    {
        if (VanitySlotsParent != null)
        {
            if (!_validPos)
            {
                VanitySlotsParent.transform.position = new Vector3(m_CurrentFortressPos.x, m_CurrentFortressPos.y, -20.0f); ;
            }
            else
            {
                VanitySlotsParent.transform.position = new Vector3(_position.x, _position.y, -20.0f);
            }
        }
    }

    /// <summary>
    /// True until a fortress has been built and again after Reset.
    /// </summary>
    public bool IsEmptySlot()
    {
        if (m_FortressObject != null)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Speichert aktuelle Konfiguration
    /// </summary>
    public bool SaveConfiguration()
    {
        return SaveConfiguration(true, false);
    }
    public bool SaveConfiguration(bool checkRewards)
    {
        return SaveConfiguration(checkRewards, false);
    }
    /// <summary>
    /// Saves buffs, vanity items and the fortress for the local slot, then reloads the latest
    /// configuration in every case; returns whether a save was requested, which needs a fortress
    /// and exactly three buff slots.
    /// </summary>
    public bool SaveConfiguration(bool checkRewards, bool _force)
    {
        bool changesSaved = false;

        // Festung vorhanden?
        if (m_FortressObject != null)
        {
            // alle 3 plätze in der Buffleiste müssen abgespeichert werden (selbst wenn leer)
            if (m_editorBuffObjects != null && m_editorBuffObjects.Length == 3)
            {
                // All three buff positions are written, with null for an empty slot, so the saved
                // position of each buff is kept.
                CCCBasePlayerBuff[] buffs = new CCCBasePlayerBuff[3];
                for (int i = 0; i < buffs.Length; ++i)
                {
                    if (m_editorBuffObjects[i] != null && m_editorBuffObjects[i].Buff != null)
                    {
                        buffs[i] = m_editorBuffObjects[i].Buff.PlayerBuff;
                    }
                    else
                    {
                        buffs[i] = null;
                    }
                }

                CCCBasePlayerComponent[] VanityItems = null;
                if (m_VanityEnvironmentSlots != null)
                {
					VanityItems = new CCCBasePlayerComponent[m_VanityEnvironmentSlots.Length];
                    for (int j = 0; j < VanityItems.Length; ++j)
                    {
                        // Each vanity entry is the player component attached to the slot's first
                        // anchor point; empty slots, and slots without a usable script, stay null.
                        if (m_VanityEnvironmentSlots[j] != null && m_VanityEnvironmentSlots[j].ComponentScript != null && m_VanityEnvironmentSlots[j].ComponentScript.ComponentFull != null && m_VanityEnvironmentSlots[j].ComponentScript.ComponentFull.Anchorpoints != null)
                        {
                            CCCFullAnchorpoint existing = m_VanityEnvironmentSlots[j].ComponentScript.ComponentFull.Anchorpoints[0];
                            if (existing != null && existing.AttachedComponent != null)
                            {
                                VanityItems[j] = existing.AttachedComponent.PlayerComponent;
                            }
                            else
                            {
                                VanityItems[j] = null;
                            }
                        }
                    }                
                }
                else
                {
					CDralaviaDebug.LogWarning("Vanity Environment is null!", CDralaviaLogType.CIAS_ERROR);
					// Without vanity slots six empty entries are saved.
					VanityItems = new CCCBasePlayerComponent[6];
                }

                CCCFortressManager.Instance.SaveConfiguration(CGameManager.Instance.LocalPlayerSlot, m_FortressObject, buffs, VanityItems, _force);
                changesSaved = true;
            }
        }

        m_FortressBaseConfiguration = CCCFortressConfigurationManager.Instance.LocalLatestConfiguration(CGameManager.Instance.LocalPlayerSlot);

        return changesSaved;
    }

    /// <summary>
    /// Hinzufügen des Editorobjektes zur Listenverwaltung
    /// </summary>
    /// <param name="_editorObject"></param>
    public bool AddEditorObject(CCCFortressEditorObject _editorObject)
    {
        if (_editorObject == null)
        {
            return false;
        }
		
		if (CCCGlobals.bGeneralShowDebugInfos)
		{
			CDralaviaDebug.Log("(Try) Add Object: id " + _editorObject.ComponentScript.ComponentFull.PlayerComponentId
                + " staticid: " + _editorObject.ComponentScript.ComponentFull.Base.Id);
		}
        if (m_editorObjectDict.ContainsKey(_editorObject.ComponentScript.ComponentFull.PlayerComponentId) == false)
        {
            m_editorObjectDict.Add(_editorObject.ComponentScript.ComponentFull.PlayerComponentId, _editorObject);
			if (CCCGlobals.bGeneralShowDebugInfos)
			{
				CDralaviaDebug.Log("Add Object!");
			}
            return true;
        }
        else
        {
            CDralaviaDebug.LogError("CCCfortressEditorManager: doppeltes EditorObjekt mit Id: " + _editorObject.ComponentScript.ComponentFull.PlayerComponentId);
            return false;
        }
    }

    /// <summary>
    /// Löschen des Editorobjektes
    /// </summary>
    /// <param name="_editorObject"></param>
    public void RemoveEditorObject(CCCFortressEditorObject _editorObject, bool _bSound)
    {
        RemoveEditorObject(_editorObject, _bSound, false);
    }
    /// <summary>
    /// Unregisters an editor object and destroys its GameObject; for owned items the inventory
    /// marks them as no longer in use, and with _permanent they are also deleted from the
    /// inventory.
    /// </summary>
    public void RemoveEditorObject(CCCFortressEditorObject _editorObject, bool _bSound, bool _permanent)
    {
        if (_editorObject != null)
        {
            // Item aus InventoryCollection herauslösen, dies bereits im InventoryScreen entfernen und inventory speichern
            if (_editorObject.ComponentScript.ComponentFull.PlayerComponentId >= 0)
            {
                if (CCCInventoryManager.Instance != null)
                {
                    CCCInventoryCollection invColl = CCCInventoryManager.Instance.GetCollection(_editorObject.ComponentScript.ComponentFull.GameObjectName);
                    invColl.SetItemNoLongerInUse(_editorObject.ComponentScript.ComponentFull.PlayerComponentId, CGameManager.Instance.LocalPlayerSlot);
                    if (_permanent)
                    {
                        
						// Permanent removal leaves vanity stones in the inventory unless selling
						// vanity items is enabled.
						if (CCCGlobals.bEditorSellVanityItem || _editorObject.ComponentScript.ComponentFull.Category != ComponentCategory.CCC_PLAYER_COMPONENT_STONE)
						{
							invColl.RemoveItem(_editorObject.ComponentScript.ComponentFull.PlayerComponentId);
						}
                    }
                }                
            }
    
            if (CCCGlobals.bGeneralShowDebugInfos)
            {
                CDralaviaDebug.Log("CCCFortressEditorManager RemoveEditorObject: " + _editorObject.gameObject.name);
            }

            // Aus Dictionary entfernen
            if (m_editorObjectDict.ContainsKey(_editorObject.ComponentScript.ComponentFull.PlayerComponentId))
            {
                m_editorObjectDict.Remove(_editorObject.ComponentScript.ComponentFull.PlayerComponentId);
            }
            else
            {
                CDralaviaDebug.LogError("RemoveEditorObject: object not in dict");
            }

            // if currently dragged object
            if (m_selectedObjectScript == _editorObject && _editorObject.GetType() == (typeof(CCCFortressEditorObjectMovable)))
            {
                (_editorObject as CCCFortressEditorObjectMovable).StopDragAndDrop();
                SelectedObjectScript = null;
            }
            
            RemoveStandaloneObject(_editorObject);
            RemoveIgnoreCollider(_editorObject.gameObject);

            if (_editorObject.gameObject != null)
            {
                // The object is moved to the parking position before destruction; DestroyImmediate
                // removes it at once, so later lookups in the same frame no longer find it.
                // Attached children are destroyed with it, and RemoveEditorObjects is what
                // unregisters a whole subtree.
                _editorObject.transform.position = new Vector3(3000.0f, 0.0f, 0.0f);
                GameObject.DestroyImmediate( _editorObject.gameObject );
            }

            if (_bSound)
            {
                if (CAudioManager.Instance != null)
                {
                    CAudioManager.Instance.Play(CCCGlobals.SoundGuiDelete, PlayType.SINGLE);
                }
            }
        }
        else
        {
            CDralaviaDebug.LogError("RemoveEditorObject: object null!");
        }
    }
    
	/// <summary>
    /// Create FortressComponent withour parent
    /// </summary>
    /// <param name="_component"></param>
    /// <returns></returns>
    public CCCFortressEditorObject CreateFortressComponent(CCCFullComponent _component, FortressType _type)
    {
        // Builds a loose component GameObject without a parent and gives it editor objects; the
        // first one is returned.
        GameObject tempObj = CCCFortressManager.Instance.CreateComponent(_component, false, true, true, _type);
        return Instance.ExtendToEditorFortress(tempObj);
    }

    CCCGuiEditor		m_GuiEditorLogic;

	/// <summary>
	/// The reseller is the GUI drop zone for selling; it is only fetched in full-functionality mode
	/// and when a GUI editor exists.
	/// </summary>
	void InitResellerGuiElement()
	{
        if (!CCCGlobals.bEditorFullFunctionality)
        {
            return;
        }
        
        m_GuiEditorLogic = CCCGuiEditor.GetInstance();
        if (m_GuiEditorLogic == null)
        {
            return;
        }
		
        m_editorResellerObject = m_GuiEditorLogic.GetResellerGuiElement();
	}

    /// <summary>
    /// Builds the three buff slots under the GUI buff element and fills them with the saved buffs,
    /// each in its saved position.
    /// </summary>
    private void CreateGuiBuffElements(CCCBasePlayerBuff[] buffs)
    {
        m_GuiEditorLogic = CCCGuiEditor.GetInstance();
        if (m_GuiEditorLogic == null)
        {
            CDralaviaDebug.LogError("CCCGuiEditor null!");
            return;
        }
        
        // BuffSlots erstellen
        m_editorBuffSlotsParent = new GameObject("BuffSlotsParent");
		// Start position for when no GUI buff element is found; otherwise the parent sits under
		// that element at local Z -1.
		m_editorBuffSlotsParent.transform.position = new Vector3(-180.0f, -315.0f, 0.0f);
        // Parent zuweisen um Position später parallel zu verschieben
        CGuiElement editorBuffGuiElement = null;
        if (m_GuiEditorLogic != null)
        {
            editorBuffGuiElement = m_GuiEditorLogic.GetBuffGuiElement();
            if (editorBuffGuiElement != null)
            {
                m_editorBuffSlotsParent.transform.parent = editorBuffGuiElement.transform;
				m_editorBuffSlotsParent.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
            }
        }
        
        m_editorBuffSlots = new GameObject[3];
        
        // +Zeichen bei frei befindlichen elementen, damit nicht komplett leu (2te parentedSlot einfügen)
        if(editorBuffGuiElement != null)
        {
            m_editorBuffImagesSlotEmpty = new CGuiImage[3];
            // Children whose lowercase names contain "slot1", "slot2" or "slot3" provide the plus
            // images for slots 0, 1 and 2; the tests run in that order, so a name matching several
            // takes the first.
            for(int n=0;n < editorBuffGuiElement.transform.childCount; n++)
            {
                // liste prüfen
                int idx = -1;
                Transform tObj = editorBuffGuiElement.transform.GetChild(n);
                if (tObj.name.ToLower().Contains("slot1"))
                {
                    idx = 0;
                }
                else if (tObj.name.ToLower().Contains("slot2"))
                {
                    idx = 1;
                }
                else if (tObj.name.ToLower().Contains("slot3"))
                {
                    idx = 2;                    
                }

                if (idx >= 0)
                {
                    m_editorBuffImagesSlotEmpty[idx] = CUnityUtils.FindScript<CGuiImage>(tObj.gameObject, "Image_Symbol_Plus");
                    if(m_editorBuffImagesSlotEmpty[idx] != null)
                    {
                        m_editorBuffImagesSlotEmpty[idx].RenderActive = true;
                    }
                }
            }          
        }
        // kind muss auch angelegt werden
        for(int n=0; n < 3; n++)
        {
            // Each slot object sits on its plus image, 10 units nearer in Z, so a dropped buff
            // lands on the image's center.
            m_editorBuffSlots[n] = new GameObject("BuffSlot " + n);
            m_editorBuffSlots[n].transform.parent = m_editorBuffImagesSlotEmpty[n].transform;

			// Position auf Z=-10 und mittelpunkt von ImageSlotEmpty damit Drop on Close funktional ist
			m_editorBuffSlots[n].transform.position = m_editorBuffImagesSlotEmpty[n].transform.position + new Vector3(0, 0, -10);
        }
		
		
        // EditorBuffs erstellen
        if (editorBuffGuiElement != null)
        {
            // Layer and camera of the GUI screen are stored for the buff objects created next.
            m_GuiLayer = editorBuffGuiElement.GetScreen().Layer;
            m_GuiCamera = editorBuffGuiElement.GetCamera();
        }
        
        
        // BuffObjekten in die erste freie Stelle ablegen
        if (buffs != null && buffs.Length == 3)
        {
            for (int n = 0; n < buffs.Length; ++n)
            {
                if (buffs[n] != null)
                {
                    CCCFortressEditorBuff editBuff = CreateInventoryItem(buffs[n]) as CCCFortressEditorBuff;
                    AddEditorBuffToBuffSlot(editBuff, n);
                }
            }
        }
    }

    /// <summary>
    /// Create General Inventory Component without parent and force visible
    /// </summary>
    public CCCFortressEditorBase CreateInventoryItem(CCCBaseInventoryItem _item)
    {
		if (_item == null || CCCInventoryManager.Instance == null || CCCFortressManager.Instance == null || CGameManager.Instance == null || CCCInventoryManager.Instance == null)
		{
			CDralaviaDebug.LogError("Error: create inventory item");
			return null;
		}
		
        CCCFortressEditorBase editObj = null;
        GameObject tempObj = null;
        if (_item.GeneralobjectCategory == GeneralobjectCategory.CCC_GENERALOBJECT_COMPONENT || _item.GeneralobjectCategory == GeneralobjectCategory.CCC_GENERALOBJECT_VANITY)
        {
            CCCFullComponent fullComp = null;
            // An owned item (id >= 0) is rebuilt from the stored player component; an unowned one
            // becomes a new component from the collection's prefab, which is how shop previews get
            // negative ids.
            if (_item.Id >= 0)
            {
                fullComp = CCCPlayerComponentManager.Instance.GetFullComponentLocalPlayerComponents(_item.Id);
            }
            else
            {
                CCCInventoryCollection invColl = CCCInventoryManager.Instance.GetCollection(GeneralobjectCategory.CCC_GENERALOBJECT_COMPONENT, _item.StaticId);

                string prefabName = string.Empty;
                if (invColl != null)
                {
                    prefabName = invColl.GameObjectName;
                }

                if (prefabName != string.Empty)
                {
                    fullComp = CCCFortressManager.Instance.CreateFullComponent(prefabName);
                }
            }

            tempObj = CCCFortressManager.Instance.CreateComponent(fullComp, false, true, true, FortressType.LocalPlayer);
            editObj = ExtendToEditorFortress(tempObj);
        }
        else if (_item.GeneralobjectCategory == GeneralobjectCategory.CCC_GENERALOBJECT_BUFF)
        {
            CCCBasePlayerBuff playerBuff = null;
            // An owned buff is looked up by id; an unowned one is used as it was passed in.
            if (_item.Id >= 0)
            {
                playerBuff = CCCPlayerBuffManager.Instance.GetById(_item.Id);
            }
            else
            {
                playerBuff = _item as CCCBasePlayerBuff;
            }

            CCCBuffObject buffObject = CCCFortressManager.Instance.CreateBuffObject(CGameManager.Instance.LocalPlayer.Id, playerBuff);
            if (buffObject != null)
            {
                editObj = ExtendToEditorBuffObject(buffObject);
                // The buff and all its children are moved to the GUI layer so the GUI camera draws
                // them.
                CUnityUtils.SetLayerRecursive(editObj.gameObject, m_GuiLayer);
            }
        }

        return editObj;
    }

    public bool SnapTriggerLogic()
    {
        // Default release handling: not a manual call, not cancelled, and a buy request is shown
        // for unbought items.
        return SnapTriggerLogic(false, false, true);
    }

    /// <summary>
    /// Finishes a drag: first discards objects dropped in places that mean "remove", then buys
    /// unbought items, then attaches the object to the chosen anchor point or puts a buff into a
    /// slot, marks the item in use and saves. Returns true only when the object or buff was
    /// inserted.
    /// </summary>
    public bool SnapTriggerLogic(bool _bManualCall, bool _cancelled, bool _bShowBuyRequest)
    {
        m_GuiEditorLogic = CCCGuiEditor.GetInstance();

		if ( ! CCCTutorialManager.IsBaseTutorialActiveStatic() )
		{
	        // The discard checks run outside the tutorial and with a GUI editor, for a normal
	        // release or a cancelled manual call.
	        if ( m_GuiEditorLogic != null && (! _bManualCall || (_bManualCall && _cancelled != false)) )
	        {
	            if (m_selectedObjectScript != null)
	            {
					if ( ! CCCTutorialManager.IsBaseTutorialActiveStatic() )
					{
		                // In GUIArea wird aber als Standalone belassen
		                if (   m_selectedObjectScript.ComponentScript.ComponentFull.PlayerComponentId < 0
							&& m_GuiEditorLogic.IsOverScrollArea(Input.mousePosition) )
		                {
		                    // wenn nach dem DrapNDrop das Object außerhalb des FortressEditors gedroppt wird, destroyen
		                    RemoveEditorObjects(m_selectedObjectScript, true);
		                    return false;
		                }

		                if (m_selectedObjectScript.ComponentScript.ComponentFull.PlayerComponentId >= 0)
		                {
		                    // FortressEditorobjekte im Editor
		                    if (m_GuiEditorLogic.IsOverScrollArea(CCamera.MainCamera.WorldToScreenPoint(m_selectedObjectScript.transform.position)))
		                    {
		                        RemoveEditorObjects(m_selectedObjectScript, true);
		                        return false;
		                    }

		                    // FortressEditorObjekte außerhalb des Editors
		                    if (m_selectedObjectScript.transform.position.x >= 3000.0f)
		                    {
		                        RemoveEditorObjects(m_selectedObjectScript, true);
		                        return false;
		                    }
		                }
					}

					if (_cancelled)
					{
						RemoveEditorObjects(m_selectedObjectScript, true);
						return false;
					}
	            }
	            else if (m_selectedBuffObjectScript != null)
	            {
	                // A buff dropped over the scroll area, or one with no free slot left, or a
	                // cancelled one, is destroyed before any purchase happens.
	                if (m_GuiEditorLogic.IsOverScrollArea(Input.mousePosition))
	                {
	                    RemoveEditorBuffObject(m_selectedBuffObjectScript);
	                    SelectedBuffObjectScript = null;
	                    return false;
	                }			
					
					// Check for free Buff slot before buying
					if (!CheckFreeBuffSlot() || _cancelled)
					{
						RemoveEditorBuffObject(m_selectedBuffObjectScript);
	                    SelectedBuffObjectScript = null;
	                    return false;
					}
                }
			}
		}
		
        // Items with a negative id have not been bought yet; the purchase happens on drop.
        if (m_selectedObjectScript != null && m_selectedObjectScript.ComponentScript.ComponentFull.PlayerComponentId < 0)
        {
            CCCBaseInventoryItem newPlayerComponent = null;
            CCCInventoryCollection invColl = CCCInventoryManager.Instance.GetCollection(GeneralobjectCategory.CCC_GENERALOBJECT_COMPONENT, m_selectedObjectScript.ComponentScript.ComponentFull.Id);
			
            if (!_cancelled)
            {
                ///////////////////////////////////////
				// overflow check
				int weaponCount = Instance.GetDefenseComponentCount() + Instance.GetWeaponComponentCount();
				CCCBasePlayer player = CGameManager.Instance.LocalPlayer;
				int maxObjects = player.NumAllowedComponents;

                // The limit counts defense plus weapon components: 9 defenses and 3 weapons with
                // 12 allowed passes (12 <= 12). Holding the right mouse button while running in
                // the editor also leads to the too-many-elements popup instead.
                if ((!Input.GetMouseButton(1) || !CDralaviaAppInfo.IsInEditor()) && weaponCount <= maxObjects)
                {
					// Standalone-Objects werden immer angedockt, da das Prinzip auf Anderes Art und Weise funktioniert
					if (CCCGlobals.bEditorBuyObjectWithoutSnapOption || _bManualCall || ( m_allSnapAPs.Count > 0 && m_disallowedSnapAPs.Count < m_allSnapAPs.Count))
					{
						// Buy request
						if (_bShowBuyRequest && !CCCTutorialManager.IsBaseTutorialActiveStatic())
						{
							CDralaviaDebug.Log("WaitForBuyRequest", CDralaviaLogType.CIAS_ERROR);
							// With a buy request, the decision moves into the requester popup; the
							// selection is cleared and nothing is inserted now.
							CCCBuildOverTimeManager.ShowBuyRequester(m_selectedObjectScript, invColl.ShopItem.PremiumCost, invColl.ShopItem.IngameCost, CDralaviaLocaManager.GetInstance().Get(_tableID: invColl.ShopItem.SpecialTextId));
							SelectedGeneralObjectScript = null;
							return false;
						}
						else							
						{							
							bool bCoinsOkay = CGameManager.Instance.CheckBuyConditions(invColl.ShopItem.PremiumCost, invColl.ShopItem.IngameCost, false);
							bool bBoTFree = CCCBuildOverTimeManager.Instance.IsBoTBarFree();
							// Buying directly needs both enough currency and a free
							// build-over-time bar.
							if (bCoinsOkay && bBoTFree)
							{
								
								newPlayerComponent = invColl.BuyNewItem();

								if (CCCAchievementManager.Instance != null)
									CCCAchievementManager.Instance.OnBuyItem(m_selectedObjectScript);
									
								if (newPlayerComponent == null)
								{
									CDralaviaDebug.LogError("BuyItem Error", CDralaviaLogType.CIAS_ERROR);
								}
								// neue Kosten im Guipanel berechnen lassen
								if (m_GuiEditorLogic != null)
								{
									m_GuiEditorLogic.CheckAndUpdateAllPriceTags();
								}
							}
							else
							{
								// Missing both shows the no-worker requester with the in-game
								// cost; missing only currency remembers the purchase if a
								// conversion popup opens; missing only a free bar shows the
								// no-worker requester.
								if (!bCoinsOkay && !bBoTFree)
								{
									CDralaviaDebug.Log("ShowNoMoneyAndNoWorker", CDralaviaLogType.CIAS_ERROR);
									CCCBuildOverTimeManager.ShowNoWorkerBuyRequester(m_selectedObjectScript, invColl.ShopItem.IngameCost);
									SelectedGeneralObjectScript = null;
									return false;
								}
								else if (!bCoinsOkay)
								{
									bool openPopup;
									CGameManager.Instance.CheckBuyConditions(invColl.ShopItem.PremiumCost, invColl.ShopItem.IngameCost, out openPopup);
									if (openPopup)
									{
										CDralaviaDebug.Log("WaitForConvert", CDralaviaLogType.CIAS_ERROR);
										CGameManager.SetBuyActionSavedForConvertResult(BuyItemType.BuyComponent, m_selectedObjectScript);
										SelectedGeneralObjectScript = null;
										return false;
									}
								}
								else if (!bBoTFree)
								{
									CDralaviaDebug.Log("ShowNoWorker", CDralaviaLogType.CIAS_ERROR);
									CCCBuildOverTimeManager.ShowNoWorkerBuyRequester(m_selectedObjectScript);
									SelectedGeneralObjectScript = null;
									return false;
								}
							}
						}
					}
			        else if (! CCCTutorialManager.IsBaseTutorialActiveStatic())
			        {
			            ShowNoValidAPDialog();
			        }
					else if (CCCTutorialManager.IsBaseTutorialActiveStatic())
					{
						// In the tutorial without a valid anchor point, manual snap mode starts
						// and the selection is kept, so OnUpdateManager retries every frame until
						// a snap attempt gets past this check.
						if ( ! m_bManualSnapTriggerCall)
						{
							m_bManualSnapTriggerCall = true;
							CDralaviaDebug.LogError("ManualCall enabled");
						}

						return false;
					}
				}
				else
				{
					ShowTooManyElements(weaponCount - 1, maxObjects);      // - 1 weil man das Schiff noch bauen will						
				}
            }

			if (m_bManualSnapTriggerCall)
			{
				m_bManualSnapTriggerCall = false;
				CDralaviaDebug.Log("ManualCall disabled");
			}
			
		    // Whenever no item was bought (limit reached, no currency, cancelled) the preview and
		    // everything attached to it are removed.
		    if (newPlayerComponent == null)
		    {
                RemoveEditorObjects(m_selectedObjectScript, true);
		        return false;
		    }
            CCCBasePlayerComponent playerComp = newPlayerComponent as CCCBasePlayerComponent;		
			// The bought player component takes over the preview's current HP and replaces it, so
			// the object now carries a real id and can be registered.
			playerComp.CurrentHp = m_selectedObjectScript.ComponentScript.ComponentFull.PlayerComponent.CurrentHp;
			m_selectedObjectScript.ComponentScript.ComponentFull.PlayerComponent = playerComp;
			
			
			// BOT hinzufügen
			Instance.AddEditorObject(m_selectedObjectScript);
			// The build-over-time bar is started with the shop item amount as both values.
			CCCBuildOverTimeManager.Instance.ShowBoTBar(m_selectedObjectScript, false, invColl.ShopItem.Amount, invColl.ShopItem.Amount);	
        }
		////////////////////////////////////////////////////////////////////////
		// reset Buffs /////////////////////////////////////////////////////////
		////////////////////////////////////////////////////////////////////////		
        else if (m_selectedBuffObjectScript != null && m_selectedBuffObjectScript.Buff.PlayerBuff.Id < 0)
        {
            CCCBaseInventoryItem newPlayerBuff = null;
            CCCInventoryCollection invColl = CCCInventoryManager.Instance.GetCollection(GeneralobjectCategory.CCC_GENERALOBJECT_BUFF, m_selectedBuffObjectScript.Buff.PlayerBuff.StaticId);
            if (!_cancelled)
            {
                // With a buy request the buff purchase waits for the requester, and the buff is
                // also remembered for after a currency conversion.
                if (_bShowBuyRequest && !CCCTutorialManager.IsBaseTutorialActiveStatic())
                {
                    CDralaviaDebug.Log("WaitForBuyBuffRequest", CDralaviaLogType.CIAS_ERROR);
                    CCCBuildOverTimeManager.ShowBuyBuffRequester(m_selectedBuffObjectScript, invColl.ShopItem.PremiumCost, invColl.ShopItem.IngameCost, CDralaviaLocaManager.GetInstance().Get(_tableID: invColl.ShopItem.SpecialTextId));
                    CGameManager.SetBuyActionSavedForConvertResult(BuyItemType.BuyBuff, m_selectedBuffObjectScript);
                    return false;
                }
                else
                {
                    bool openPopup;
                    if (CGameManager.Instance.CheckBuyConditions(invColl.ShopItem.PremiumCost, invColl.ShopItem.IngameCost, out openPopup))
                    {
                        newPlayerBuff = invColl.BuyNewItem();
                        if (newPlayerBuff == null)
                        {
                            CDralaviaDebug.LogError("BuyItem Error", CDralaviaLogType.CIAS_ERROR);
                        }

                        // neue Kosten im Guipanel berechnen lassen
                        if (m_GuiEditorLogic != null)
                        {
                            m_GuiEditorLogic.CheckAndUpdateAllPriceTags();
                        }

                        CCCTutorialManager.ActivateTrigger("#BOUGHT:" + invColl.GameObjectName + "#");
                        CCCKPIManager.Instance.AddUserInteractionItemReceived(CGameManager.Instance.LocalPlayer, invColl.GameObjectName);
                    }
                    else if (openPopup)
                    {
                        // ungenügendes Geld
                        CGameManager.SetBuyActionSavedForConvertResult(BuyItemType.BuyBuff, m_selectedBuffObjectScript);
                        return false;
                    }
                }
            }

            // buff from fortressEditor buy failed -> remove
            if (newPlayerBuff == null)
            {
                RemoveEditorBuffObject(m_selectedBuffObjectScript);
                SelectedGeneralObjectScript = null;
                return false;
            }
            m_selectedBuffObjectScript.Buff.PlayerBuff = newPlayerBuff as CCCBasePlayerBuff;
        }
		
        bool bInsertSucceeded = false;
        bool bUsageStateChanged = true;
        string inventoryGameObjName = string.Empty;
        int inventoryId = -1;
		
        if (m_selectedObjectScript != null)
        {
			// PlayerComponentUUIDs nach oben weiterschicken
            if (m_selectedObjectScript.ComponentScript != null && m_selectedObjectScript.ComponentScript.ComponentFull != null)
            {
                inventoryGameObjName = m_selectedObjectScript.ComponentScript.ComponentFull.GameObjectName;
                inventoryId = m_selectedObjectScript.ComponentScript.ComponentFull.PlayerComponentId;
            }
            else
            {
                CDralaviaDebug.LogError("CCCFortressEditorManager: ComponentData null", CDralaviaLogType.CIAS_ERROR);
            }
			
			// An owned, non-stone object released inside the visible reseller rectangle starts a
			// sale; if the sale is refused the object goes on to the normal attach below.
			if (CCCGlobals.bEditorFullFunctionality && m_editorResellerObject != null && m_editorResellerObject.RenderActive
				&&
				m_selectedObjectScript.ComponentScript.ComponentFull.PlayerComponentId >= 0
				&& 
				// dont allow deletion of Vanity objects
				m_selectedObjectScript.ComponentScript.ComponentFull.Category != ComponentCategory.CCC_PLAYER_COMPONENT_STONE)
			{
				Vector2 PosInGui = m_editorResellerObject.transform.position;
				
				Vector2 CheckPos = CUnityUtils.GetMousePosInWorldspace(m_editorResellerObject.GetCamera());
				
				// deleted in Fortress Editor (reseller)
				if (CUnityUtils.IsPointInGUIElement(CheckPos, PosInGui, m_editorResellerObject.Size) == true)
				{
					if (TrySellObject(m_selectedObjectScript))
					{
						SelectedGeneralObjectScript = null;
						return false;
					}
				}
			}
			

			// CoreComponent
			if (m_selectedObjectScript.ComponentScript.ComponentFull.Category != ComponentCategory.CCC_PLAYER_COMPONENT_FLAG)
			{
			    // Non-core objects attach to the anchor point found by the last
			    // UpdateSnapAttachAnchorPoint; without one the object stays loose.
			    if (m_currentAttachComponent != null && m_currentAttachAp != null)
				{
			        bInsertSucceeded = m_selectedObjectScript.AddToAnchorPoint(m_currentAttachComponent, m_currentAttachAp, true);
				}
            	else
            	{
					CDralaviaDebug.LogWarning("attach comp or ap null");
            	}
			}
		  
		    // falls Editor-Objekt neue Core-Position einnimmt => 
			if (bUsageStateChanged && m_selectedObjectScript != null && m_selectedObjectScript.ComponentScript.ComponentFull.Category == ComponentCategory.CCC_PLAYER_COMPONENT_FLAG)
			{
				ChangeCoreComponent(m_selectedObjectScript);
			}

			// reset m_selectedObject nicht hier machen, denn wird unten in  AddToAnchorPoint über drop() gesetzt!

			if(m_GuiEditorLogic != null)
			{	
				m_GuiEditorLogic.CheckAndUpdateAllPriceTags();
			}
			
            // wenn schneven Dragging das Element nicht einsortiert wurde => trotzdem im Vordergrund halten
            if (!bInsertSucceeded && !m_selectedObjectScript.IsLinked())
            {
                // falls aus GuiEditor entfernt
                if (m_selectedObjectScript.transform.position.x >= 3000.0f)
                {
                    m_selectedObjectScript.transform.position = new Vector3(0.0f, 100.0f, m_selectedObjectScript.transform.position.z);
                    CDralaviaDebug.LogWarning ("obj move to center");
                }
                m_selectedObjectScript.transform.position = new Vector3(m_selectedObjectScript.transform.position.x, m_selectedObjectScript.transform.position.y, -30.0f);
            }              
        }
		else if (m_selectedBuffObjectScript != null)
		{	
			// falls BuffObject schon doppelt im Buff-Group ist, einfach löschen -> später nur einmal der funktionale Teil in SaveConfiguration decken
			if (m_selectedBuffObjectScript.Buff != null && m_selectedBuffObjectScript.Buff.BuffData != null || m_selectedBuffObjectScript.Buff.PlayerBuff != null)
			{
				inventoryGameObjName = m_selectedBuffObjectScript.Buff.BuffData.GameObjectName;
				inventoryId = m_selectedBuffObjectScript.Buff.PlayerBuff.Id;
			}
			else
			{
				CDralaviaDebug.LogError("CCCFortressEditorManager: BuffData null", CDralaviaLogType.CIAS_ERROR);
			}			

			// For buffs the usage state changes only if a slot took the buff.
			bInsertSucceeded = AddEditorBuffToBuffSlot(m_selectedBuffObjectScript);
            if (bInsertSucceeded)
            {
                bUsageStateChanged = true;
            }
            else
            {
                bUsageStateChanged = false;
            }

            // keine Wichtigkeit wenn einer null ist, da dann der UsageState nicht geändert werden muss
            SelectedBuffObjectScript = null;
		}

        ////////////////////////////////////////////////////////////////////////
        // UsageState//////////////////////////////////////////////////////
        ////////////////////////////////////////////////////////////////////////        
        if (bUsageStateChanged && inventoryGameObjName != string.Empty && inventoryId >= 0)
        {
			CCCInventoryCollection invColl = CCCInventoryManager.Instance.GetCollection(inventoryGameObjName);
			invColl.SetItemInUse(inventoryId, CGameManager.Instance.LocalPlayerSlot);
        }
		else
		{
			CDralaviaDebug.LogWarning("not in use: " + inventoryGameObjName + " " + inventoryId);
		}

        
		if (bInsertSucceeded)
		{
			CCCTutorialManager.ActivateTrigger("#SNAP_ELEMENT#");
			if (CCCTutorialManager.Instance!=null)
			{
				if (CCCTutorialManager.Instance.IsBaseTutorialActive())
				{
					CCCKPIManager.Instance.AddFunnel(CGameManager.Instance.LocalPlayer, FunnelEvent.Tutorial_PlacesFirstCastleBuilding);
				}
			}
		}
		// Wenn Element nicht erfolgreich gesnappt wurde und man sich im Tutorial befindet, Element löschen
		else if (!bInsertSucceeded && CCCTutorialManager.Instance!=null)
		{
			// In the tutorial an object that did not snap is removed.
			if (CCCTutorialManager.Instance.IsBaseTutorialActive())
			{
				RemoveEditorObject(m_selectedObjectScript, false);
			}
		}

		// letztes Element wird immer gelöscht, 
		// sollte es nicht eingebunden werden soll dies nur im editor vorhanden sein
        SelectedGeneralObjectScript = null;

		if (bInsertSucceeded)
        {
			// After a successful insert the configuration is saved and the fortress upgrade flag
			// set; DisableSync then becomes true if it was already true or if no dirty flags were
			// pending before the save.
			bool bWasDisabled = CCCMemoryDB.DisableSync || CCCMemoryDB.Dirty == DirtyFlags.None;
            SaveConfiguration();
            CCCMemoryDB.Dirty |= DirtyFlags.UpgradeFortress;
			CCCMemoryDB.DisableSync = bWasDisabled;
        }

        return bInsertSucceeded;
    }

    /// <summary>
    /// Stores the nearest allowed snap target for the current drag in the two fields
    /// SnapTriggerLogic attaches to.
    /// </summary>
    public void UpdateSnapAttachAnchorPoint()
    {
        GetSnapAttachAnchorPoint(out m_currentAttachComponent, out m_currentAttachAp);
    }

    /// <summary>
    /// Finds the allowed snap anchor point closest to the dragged object's drag position, within 25
    /// units outside the tutorial; both outputs stay null when none qualifies.
    /// </summary>
    private void GetSnapAttachAnchorPoint(out CCCComponent attachComponent, out CCCFullAnchorpoint attachAp)
    {
        if (SelectedObjectScript == null)
        {
            attachComponent = null;
            attachAp = null;
            CDralaviaDebug.LogError("Selected Object is null");
            return;
        }

        attachComponent = null;
        attachAp = null;
        float fMindis = -1.0f;

        foreach (SnapAnchorPoint snapAp in m_allSnapAPs)
        {
            if (snapAp.Object.ComponentScript != null && snapAp.Object.ComponentScript.ComponentFull.Anchorpoints != null && snapAp.Anchorpoint != null && !m_disallowedSnapAPs.Contains(snapAp))
            {
                // World position of the anchor point: the parent component's position plus the
                // point's offset.
                Vector2 anchorPos = new Vector2(snapAp.Object.ComponentScript.transform.position.x + snapAp.Anchorpoint.Anchorpoint.OffsetX, snapAp.Object.ComponentScript.transform.position.y + snapAp.Anchorpoint.Anchorpoint.OffsetY);

                // exakter beim Höhenausgerichteten abfragen
                Vector2 riptH = new Vector2(snapAp.Anchorpoint.Anchorpoint.OffsetX, snapAp.Anchorpoint.Anchorpoint.OffsetY).normalized;
                // For points that are not width-aligned, the target moves outward along the offset
                // direction by half the dragged object's width: offset (10, 0) with width 20 adds
                // 10 to X. A zero offset normalizes to a zero vector and adds nothing.
                if (snapAp.Anchorpoint.Anchorpoint.Orientation != AnchorpointOrientation.CCC_WIDTH_ALIGNED)
                {
                    anchorPos.x += riptH.x * SelectedObjectScript.Dimensions.m_vSize.x * 0.5f;
                }

                Vector2 dragPos = (Vector2)m_selectedObjectScript.DragPosition;
                float fDistance = Vector2.Distance(anchorPos, dragPos);

                // Distances of 10 and 20 pick the first; 30 is rejected outside the tutorial,
                // while in the tutorial every allowed point qualifies and only the nearest counts.
                if (fDistance < 25.0f || CCCTutorialManager.IsBaseTutorialActiveStatic())
                {
                    if (attachComponent == null || fDistance < fMindis)
                    {
                        attachComponent = snapAp.Object.ComponentScript;
                        attachAp = snapAp.Anchorpoint;
                        fMindis = fDistance;
                    }
                }
            }
        }
    }

	
	/// <summary>
	/// Prices all loose objects together and shows a sell request, unless the sale would leave no
	/// weapon registered in the editor.
	/// </summary>
	public bool TrySellStandaloneObjects(List<CCCFortressEditorObject> _editObjs)
	{
	    if (_editObjs == null)
		{
		    return false;
		}
		
		if (CheckCurrentWeaponNum(_editObjs.ToArray()) <= 0)
		{
            CCCPopupRequester.ShowInfo("CancelSellObjects", CDralaviaLocaManager.GetInstance().Get(_tableID: 1001096), CDralaviaLocaManager.GetInstance().Get(_tableID: 1001095));
			return false;
		}

        int h_sellPriceIngame = 0;
        int h_sellPricePremium = 0;
        foreach(CCCFortressEditorObject i_editObj in _editObjs)
        {
            // m_sellPriceIngame and m_sellPricePremium serve as scratch values for each object
            // here and receive the totals afterwards; each object is priced alone, without its
            // children.
            GetSellPrice(i_editObj, out m_sellPriceIngame, out m_sellPricePremium, false);
            h_sellPriceIngame += m_sellPriceIngame;
            h_sellPricePremium += m_sellPricePremium;
        }
        m_sellPriceIngame = h_sellPriceIngame;
        m_sellPricePremium = h_sellPricePremium;
		// GetSellPrice always returns premium 0, so the request effectively offers the converted
		// in-game amount.
		if (m_sellPriceIngame >= 0 && m_sellPricePremium >= 0)
		{
            CCCPopupCurrencyRequest.ShowInfo("EditorSellStandaloneRequest", CDralaviaLocaManager.GetInstance().Get(_tableID: 3100), CDralaviaLocaManager.GetInstance().Get(_tableID: 1001083), true, m_sellPricePremium, m_sellPriceIngame);
            return true;
		}
		
		return false;
	}

	/// <summary>
	/// Starts the sale of one object with its subtree: refuses when the sale would leave fewer than
	/// one weapon, otherwise caches the object and shows the price request. With 2 weapons, selling
	/// one is allowed; with 1 it is refused.
	/// </summary>
	public bool TrySellObject(CCCFortressEditorObjectMovable _editObj)
	{
		// das Objekt was verkauft wird, das zählt nicht mehr mit 
		CCCFortressEditorObjectMovable[] copyObjs = _editObj.gameObject.GetComponentsInChildren<CCCFortressEditorObjectMovable>();
		if (
			(copyObjs != null && 
			copyObjs.Length > 1 &&
			CheckCurrentWeaponNum(copyObjs) < 1) 
			||
			(_editObj.ComponentScript.ComponentFull.Category == ComponentCategory.CCC_PLAYER_COMPONENT_WEAPON &&
			CheckCurrentWeaponNum() <= 1)
			)
		{
            CCCPopupRequester.ShowInfo("CancelSellObject", CDralaviaLocaManager.GetInstance().Get(_tableID: 1001096), CDralaviaLocaManager.GetInstance().Get(_tableID: 1001095));
			SetBackToLastAnchorPoint(_editObj);

			return false;
		}
		

		m_sellCache = _editObj;
        GetSellPrice(_editObj, out m_sellPriceIngame, out m_sellPricePremium);

        // A request is only shown for a positive price; a zero price logs a warning and returns
        // false.
        if (m_sellPriceIngame >= 0 && m_sellPricePremium >= 0)
        {
            if (m_sellPriceIngame > 0 || m_sellPricePremium > 0)
            {
                CCCPopupCurrencyRequest.ShowInfo("EditorSellRequest", CDralaviaLocaManager.GetInstance().Get(_tableID: 3100), CDralaviaLocaManager.GetInstance().Get(_tableID: 1001083), true, m_sellPricePremium, m_sellPriceIngame);
                return true;
            }
            else
            {
                CDralaviaDebug.LogWarning("Tried to sell an item with zero price", CDralaviaLogType.CIAS_ERROR);
            }
        }
        return false;
    }

    // items in shield keep mode cannon than only the selected _ediObj is selected
	// only for standalone objects and fortress objects, not for buff objects
    public void GetSellPrice(CCCFortressEditorObject _editObj, out int ingame, out int premium)
    {
        if (CCCGlobals.bSellOnlySelectedObject && CGameManager.GetShieldCategory(_editObj.ComponentScript.ComponentFull) == AmmoCategory.CCC_AMMO_CATEGORY_NONE)
        {
            GetSellPrice(_editObj, out ingame, out premium, false);
        }
        else
        {
            GetSellPrice(_editObj, out ingame, out premium, true);
        }
    }

    /// <summary>
    /// Sums the shop costs of the priced objects, applies the sell factor to the in-game part and
    /// converts the premium part into in-game currency, so premium always ends at 0.
    /// </summary>
    public void GetSellPrice(CCCFortressEditorObject _editObj, out int ingame, out int premium, bool _recursive)
    {
        ingame = 0;
        premium = 0;

        // das zu verkaufene Objekt zählt noch in der KomponentList
        // deshalb nur außenrum verkaufen
        CCCFortressEditorObjectMovable[] copyObjs = null;
        if (_recursive)
        {
            copyObjs = _editObj.gameObject.GetComponentsInChildren<CCCFortressEditorObjectMovable>();
        }
        else
        {
            copyObjs = new CCCFortressEditorObjectMovable[1] { (CCCFortressEditorObjectMovable)_editObj };
        }

        if (copyObjs != null)
        {
            foreach (CCCFortressEditorObjectMovable i_editObj in copyObjs)
            {
				// Vanity stones add nothing unless selling vanity items is enabled.
				if (! CCCGlobals.bEditorSellVanityItem && i_editObj.ComponentScript.ComponentFull.Category == ComponentCategory.CCC_PLAYER_COMPONENT_STONE)
				{
					continue;
				}
				
                // rückgabewert kann ingame & premium sein
                CCCInventoryCollection invColl = CCCInventoryManager.Instance.GetCollection(GeneralobjectCategory.CCC_GENERALOBJECT_COMPONENT, i_editObj.ComponentScript.ComponentFull.Id);
                ingame += invColl.ShopItem.IngameCost;
                premium += invColl.ShopItem.PremiumCost;
            }
        }

        // Example with a sell factor of 0.5 and a conversion factor of 100: in-game 1000 and
        // premium 10 give 500 + 1000 = 1500 in-game; the int casts drop fractions, so 333 * 0.5
        // gives 166.
        ingame = (int)(ingame * CCCBaseConfiguration.Instance.PriceSellFactor);
        if (premium > 0)
        {
            ingame += (int)(premium * CCCBaseConfiguration.Instance.PriceSellRCElementConvertFactor);
            premium = 0;
        }
    }

	public void ResetSellPrices()
	{
        m_sellPriceIngame = -1;
        m_sellPricePremium = -1;
	}
	
	/// <summary>
	/// With b true the cached object is paid out and removed permanently together with its subtree;
	/// with b false it stays, except that a core is removed from the editor without deleting its
	/// item. Both paths save without checking rewards and reset the prices.
	/// </summary>
	public void SellObjects( bool b )
	{
        if (b)
        {
            if (m_sellPricePremium < 0)
            {
                m_sellPricePremium = 0;
            }
            if (m_sellPriceIngame < 0)
            {
                m_sellPriceIngame = 0;
            }

            string itemName = string.Empty;
            if (m_sellCache != null)
            {
                // The item name passed along with the currency change has the form "Component_"
                // plus the base id.
                itemName = "Component_" + m_sellCache.ComponentScript.ComponentFull.Base.Id;
            }
			
			CGameManager.Instance.ChangeCoinsAndSendKPI(CGameManager.CoinsChangeType.ComponentSell, m_sellPricePremium, m_sellPriceIngame, itemName);

            if (m_sellCache != null)
            {
                if (CCCBuildOverTimeManager.Instance != null)
                {
                    CCCBuildOverTimeManager.Instance.HandleDeletedObject(m_sellCache);
                }

                m_sellCache.RemoveFromAnchorPoint();

                // When only the selected object is sold, its children are detached first so they
                // stay in the editor.
                if (CCCGlobals.bSellOnlySelectedObject && CGameManager.GetShieldCategory(m_sellCache.ComponentScript.ComponentFull) == AmmoCategory.CCC_AMMO_CATEGORY_NONE)
                {
                    m_sellCache.RemoveFromAllAnchorPoints();
                }
                RemoveEditorObjects(m_sellCache, true, true);
            }
            else
            {
                CDralaviaDebug.LogWarning("m_sellCache is empty");
            }
        }
        else
        {
            SetBackToLastAnchorPoint(m_sellCache);

            if (m_sellCache.ComponentScript.ComponentFull.Category == ComponentCategory.CCC_PLAYER_COMPONENT_FLAG)
            {
                RemoveEditorObject(m_sellCache, true);
            }
        }
        SaveInventoryChanges(false);
   
		// Prices Zurückwerfen 	
		ResetSellPrices();
	}
	
	/// <summary>
	/// Pays out the totals computed by TrySellStandaloneObjects and permanently removes every loose
	/// object.
	/// </summary>
	public void SellStandaloneObjects()
	{
        if (m_sellPricePremium < 0)
        {
            m_sellPricePremium = 0;
        }
        if (m_sellPriceIngame < 0)
        {
            m_sellPriceIngame = 0;
        }

        string itemNames = string.Empty;
        for (int n = 0; n < StandaloneObjects.Count; ++n)
        {
            if (StandaloneObjects[n] != null)
            {
                // Names are joined with semicolons, e.g. "Component_12;Component_40;".
                itemNames += "Component_" + StandaloneObjects[n].ComponentScript.ComponentFull.Base.Id + ";";
            }
        }
		CGameManager.Instance.ChangeCoinsAndSendKPI(CGameManager.CoinsChangeType.ComponentSell, m_sellPricePremium, m_sellPriceIngame, itemNames);

        // The list is copied because RemoveEditorObject removes entries from StandaloneObjects
        // while the loop runs.
        CCCFortressEditorObject[] objList = new CCCFortressEditorObject[StandaloneObjects.Count];
        for (int n = 0; n < StandaloneObjects.Count; ++n)
        {
            objList[n] = StandaloneObjects[n];
        }
        for (int n = 0; n < objList.Length; ++n)
        {
            RemoveEditorObject(objList[n], false, true);
        }
		m_StandaloneObjectScripts.Clear();

        SaveInventoryChanges();
   
		// Prices Zurückwerfen 	
		ResetSellPrices();
	}
	
	public int CheckCurrentWeaponNum()
	{
		return CheckCurrentWeaponNum(null);
	}
	
	/// <summary>
	/// Counts weapons registered in the editor and subtracts the weapons among the given objects: 3
	/// registered weapons and a subtree with 2 leaves 1. Objects in the array are subtracted
	/// whether or not they are registered.
	/// </summary>
	public int CheckCurrentWeaponNum(CCCFortressEditorObject[] _sellObjects)
	{
		int weaponCount = 0;
		foreach (CCCFortressEditorObject obj in m_editorObjectDict.Values)
		{
			if (obj.ComponentScript.ComponentFull.Category == ComponentCategory.CCC_PLAYER_COMPONENT_WEAPON)
			{
				weaponCount++;
			}
		}
		
		if (_sellObjects != null)
		{
			foreach (CCCFortressEditorObject obj in _sellObjects)
			{
				if (obj.ComponentScript.ComponentFull.Category == ComponentCategory.CCC_PLAYER_COMPONENT_WEAPON)
				{
					weaponCount--;
				}
			}
		}
		
		return weaponCount;
	}
	
	private void SetBackToLastAnchorPoint(CCCFortressEditorObjectMovable _editObj)
	{
	}


    /// <summary>
    /// Removes the object and everything attached below it, without deleting items from the
    /// inventory.
    /// </summary>
    public void RemoveEditorObjects(CCCFortressEditorObject _editObj, bool _bSound)
    {
        RemoveEditorObjects(_editObj, _bSound, false);
    }

    /// <summary>
    /// Löscht ALLE angedockten Objekte im EditorObjekt _editObj
    /// </summary>
    /// <param name="_editObj"></param>
    public void RemoveEditorObjects(CCCFortressEditorObject _editObj, bool _bSound, bool _permanent)
    {
        // GetComponentsInChildren includes the object itself; every object is detached first, then
        // each one is unregistered and destroyed.
        CCCFortressEditorObjectMovable[] editObjList = _editObj.gameObject.GetComponentsInChildren<CCCFortressEditorObjectMovable>();
        if (editObjList != null)
        {
            foreach(CCCFortressEditorObjectMovable old in editObjList)
            {
                old.RemoveFromAnchorPoint();
            }
            for (int n = 0; n < editObjList.Length; ++n)
            {
                RemoveEditorObject(editObjList[n], _bSound, _permanent);
            }
        }
        else
        {
            RemoveEditorObject(m_selectedObjectScript, _bSound, _permanent);
        }
    }

	/// <summary>
    /// Durch Drag'n'Drop wird ein Editor-Buff-Object an diese Methode übergeben und in verfügbaren Slot eingeordnet createSymbol and attach it to Fortress
    /// </summary>
    public bool AddEditorBuffToBuffSlot(CCCFortressEditorBuff _editObj)
    {
        if (_editObj == null || m_editorBuffObjects == null)
        {
            return false;
        }

        // freien Akschenplatz entweder randomisiert oder an der Stelle einpfligen, wo es hingezogen wird
        // randomisiert:
        List<int> freeIndex = new List<int>();
        for(int n=0; n <  m_editorBuffObjects.Length; n++)
        {
            if(m_editorBuffObjects[n] == null)
            {
                freeIndex.Add(n);
            }
        }
        int idx=-1;
        float tDistance = 0.0f;
        foreach(int idx_used in freeIndex)
        {
            float calcDis = Vector3.Distance(m_editorBuffSlots[idx_used].transform.position, _editObj.transform.position);
            if(idx < 0 || calcDis < tDistance)
            {
                tDistance = calcDis;
                idx = idx_used;
            }
        }   

        return (idx < 0) ? false : AddEditorBuffToBuffSlot(_editObj, idx);
    }

    /// <summary>
    /// Festungsschildsprite als Child an die FortressEditorobjekte anhängen
    /// Callback in CCComponent ist Zuweisung von Sprite an die Festung
    /// </summary>
    public bool AddEditorBuffToBuffSlot(CCCFortressEditorBuff _editObj, int _buffSlot)
    {
        if (_editObj == null || m_editorBuffObjects == null)
        {
            return false;
        }

        if (_buffSlot >= m_editorBuffObjects.Length)
        {
            return false;
        }

        _editObj.StopDragAndDrop();
        // The field is cleared directly, bypassing the setter, so no new drag is started.
        m_selectedBuffObjectScript = null;

        // buff kann im Slot nur eingebunden werden wenn dieser nicht schon vorhanden ist
        // Callback System in FortressEditorBaseBuff
        for (int n = 0; n < m_editorBuffObjects.Length; ++n)
        {
            if (m_editorBuffObjects[n] != null && m_editorBuffObjects[n].Buff.BuffName == _editObj.Buff.BuffName)
            {
                // löschen
                RemoveEditorBuffObject(_editObj);
                return false;
            }
        }
        
        /////////////////////////
        // Position Buff in Slot
        m_editorBuffObjects[_buffSlot] = _editObj;
        // The buff becomes a child of the slot object at local zero, so it follows the GUI
        // element.
        m_editorBuffObjects[_buffSlot].transform.parent = m_editorBuffSlots[_buffSlot].transform;
        m_editorBuffObjects[_buffSlot].transform.localPosition = Vector3.zero;
		
        if (m_editorBuffImagesSlotEmpty[_buffSlot] != null)
        {
            m_editorBuffImagesSlotEmpty[_buffSlot].RenderActive = false;
        }

        return true;
    }
    
    /// <summary>
    /// Frees every slot holding the buff, detaches it with scale 1 and shows the plus image again;
    /// returns true even if the buff was in no slot.
    /// </summary>
    public bool RemoveEditorBuffFromBuffSlot(CCCFortressEditorBuff _editObj)
    {
        if (_editObj == null || m_editorBuffObjects == null)
        {
            return false;
        }

        for(int n = 0; n < m_editorBuffObjects.Length; ++n)
        {
            if (m_editorBuffObjects[n] == _editObj)
            {
                m_editorBuffObjects[n].transform.parent = null;
                m_editorBuffObjects[n].transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                m_editorBuffObjects[n] = null;
                if (m_editorBuffImagesSlotEmpty[n] != null)
                {
                    m_editorBuffImagesSlotEmpty[n].RenderActive = true;
                }
            }
        }

        return true;
    }
    
    /// <summary>
    /// Marks an owned buff as no longer in use, stops its drag and destroys it at the end of the
    /// frame with the delete sound. It leaves m_editorBuffObjects unchanged;
    /// RemoveEditorBuffFromBuffSlot is what frees a slot.
    /// </summary>
    public void RemoveEditorBuffObject(CCCFortressEditorBuff _editObj)
    {
        if (_editObj == null)
        {
            return;
        }

        // Item aus InventoryCollection herauslösen, dies bereits im InventoryScreen entfernen und inventory speichern
        if (_editObj.Buff.PlayerBuff.Id >= 0)
        {
            CCCInventoryCollection invColl = CCCInventoryManager.Instance.GetCollection(_editObj.Buff.BuffData.GameObjectName);
            invColl.SetItemNoLongerInUse(_editObj.Buff.PlayerBuff.Id, CGameManager.Instance.LocalPlayerSlot);
        }
        else if (CCCGlobals.bGeneralShowDebugInfos)
        {
            CDralaviaDebug.Log("Destroy general item; Id:" + _editObj.Buff.PlayerBuff.Id + "!");
        }

        _editObj.StopDragAndDrop();
        if (_editObj.gameObject != null)
        {
            Destroy(_editObj.gameObject);
        }

        if (CAudioManager.Instance != null)
        {
            CAudioManager.Instance.Play(CCCGlobals.SoundGuiDelete, PlayType.SINGLE);
        }
    }

    /// <summary>
    /// True when at least one of the buff slots is empty.
    /// </summary>
    private bool CheckFreeBuffSlot()
    {
        if(m_editorBuffObjects != null)
        {
            for(int n = 0; n < m_editorBuffObjects.Length; ++n)
            {
                if(m_editorBuffObjects[n] == null)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Makes a dragged core the fortress core: objects on the old core's anchor points are
    /// detached, lifted 20 units and marked disallowed, the old core is removed from the editor,
    /// and the new one is marked in use, placed at the stored position and handed to the GUI
    /// editor.
    /// </summary>
    public void ChangeCoreComponent(CCCFortressEditorObjectMovable _newCoreObj)
    {
        _newCoreObj.StopDragAndDrop();
		
        if (m_FortressObject != null)
        {
            CCCFortressEditorObject oldCoreObj = m_FortressObject.GetComponent<CCCFortressEditorObject>();
			if (oldCoreObj == null)
			{
			    CDralaviaDebug.LogError("CCCfortressEditorManager: Error ChangeCoreElement");
			    return;
			}
			
            // alle angedockten Objeke an Core abhängen
            foreach(CCCFullAnchorpoint ap in oldCoreObj.ComponentScript.ComponentFull.Anchorpoints)
            {
                if (ap.AttachedComponent != null)
                {
                    CCCFortressEditorObjectMovable childEditObj = m_editorObjectDict[ap.AttachedComponent.PlayerComponentId] as CCCFortressEditorObjectMovable;
                    
                    childEditObj.RemoveFromAnchorPoint();

    				// Lifting the detached objects by 20 units and marking them disallowed keeps
    				// them apart from the new core.
    				childEditObj.transform.position += new Vector3(0.0f, 20.0f, 0.0f);
    				childEditObj.PositionState = PositionStateType.disallowed;
                }
            }
            
            // vorher setzen da sonst Parentcheck in RemoveEditorObject fehl schlagen würde
            _newCoreObj.transform.parent = oldCoreObj.transform.parent;
            
            // Removal is not permanent, so the old core's item stays in the inventory, marked as
            // no longer in use.
            RemoveEditorObject(oldCoreObj, false);
        }
        else
        {
            _newCoreObj.transform.parent = null;
        }

        if (_newCoreObj != null && _newCoreObj.ComponentScript != null && _newCoreObj.ComponentScript.ComponentFull != null)
        {
            // setze es als benutzt
            CCCInventoryCollection invColl = CCCInventoryManager.Instance.GetCollection(_newCoreObj.ComponentScript.ComponentFull.GameObjectName);
            invColl.SetItemInUse(_newCoreObj.ComponentScript.ComponentFull.PlayerComponentId, CGameManager.Instance.LocalPlayerSlot);
        }
        
        m_FortressObject = _newCoreObj.gameObject;
        // The new core goes to the stored default position plus the editor offset, and the vanity
        // parent follows.
        SetFortressCorePosition(m_FortressObject, (Vector2)m_CurrentFortressPos);
        _newCoreObj.PositionState = PositionStateType.allowed;
        // CCCGuiEditor bescheid geben und dort alle Informationen neu holen
        if (CCCGuiEditor.GetInstance() != null)
        {
            CCCGuiEditor.GetInstance().ChangeCoreElement(_newCoreObj);
        }
        else
        {
            CDralaviaDebug.LogError("CCCGuiEditor null!");
        }
    }


    /// <summary>
    /// Inseresion einer Trennte zwischen Backend (grün) und Community Bereich
    /// </summary>
    public void SetEditorGuiArea(Vector3 _startPosInGuiScale, float _widthInGuiScale, float _heightInGuiScale)
    {
        // Backend besteht aus _widthInGuiScale Pixel2D, aber in Unity in 4 Teile unterteilt -> in _widthInGuiScale * 0.26041666 Einheiten
        // eigene Werte skallieren für Pixel2D / Unity Multautorenumgebung
        _startPosInGuiScale *= 0.26041666f;
        // Example: a width of 384 GUI units becomes 384 * 0.26041666, about 100 world units.
        _widthInGuiScale *= 0.26041666f;
        _heightInGuiScale *= 0.26041666f;

        // GUI area borders always use a thickness of 40.
        SetEditorBorder(_startPosInGuiScale, _widthInGuiScale, _heightInGuiScale, 40.0f);
    }

    /// <summary>
    /// Core & Ghost Core Borders to Editorfield ( randomized Fortresssizes included )
    /// </summary>
    private void SetEditorBorder()
    {
        // Derives the border box from the core: StageOff 0 or 1 gives 63 x 84, 2 gives 105 x 126,
        // anything higher 147 x 168; the box starts at the core's base anchor point, or 10 units
        // below the core without one.
        if (m_FortressObject != null)
        {
            CCCFortressEditorObject script = m_FortressObject.GetComponent<CCCFortressEditorObject>();
            if (script == null)
            {
                return;
            }

            float tWidth = 105.0f;
            float tHeight = 105.0f;
            float tInnerBorderSize = 20.0f;

            Vector3 startPosition = m_FortressObject.transform.position;
            if (script != null)
            {
                // Fortress hat verschiedene Grundgrößen ( wird im Defaultmesh gespeichert )
                switch (script.ComponentScript.ComponentFull.StageOff)
                {
                    case 0:
                    case 1:
                        tWidth = 63.0f;
                        tHeight = 84.0f;
                        break;
                    case 2:
                        tWidth = 105.0f;
                        tHeight = 126.0f;
                        break;
                    default:
                        tWidth = 147.0f;
                        tHeight = 168.0f;
                        break;
                }

                // Position from BaseAnchorpoint
                if (script.ComponentScript.ComponentFull.BaseAnchorpoint != null)
                {
                    startPosition += new Vector3(script.ComponentScript.ComponentFull.BaseAnchorpoint.Anchorpoint.OffsetX, script.ComponentScript.ComponentFull.BaseAnchorpoint.Anchorpoint.OffsetY, 0.0f);
                }
                else
                {
                    startPosition += new Vector3(0.0f, -10.0f, 0.0f);
                }
            }

            SetEditorBorder(startPosition, tWidth, tHeight, tInnerBorderSize);
        }
    }
    /// <summary>
    /// Core & Ghost Core Borders to Editorfield
    /// </summary>
    /// <param name="corePosition"></param>
    /// <param name="width"></param>
    /// <param name="height"></param>
    /// <param name="borderSize"></param>
    private void SetEditorBorder(Vector3 corePosition, float width, float height, float borderSize)
    {
        // Rebuilds the editor border as left, right and top trigger cubes around a box of the
        // given size whose bottom edge is at corePosition.y; nothing happens unless all three
        // sizes are positive.
        if (width > 0.0f && height > 0.0f && borderSize > 0.0f)
        {
            // remove and delete Borderbox
            if (m_BorderParentObject != null)
            {
                // Destroy runs at the end of the frame, so the old borders vanish together with
                // the creation of the new ones.
                Destroy(m_BorderParentObject);
            }
            if (m_borderObjectScripts == null)
            {
                m_borderObjectScripts = new List<CCCFortressEditorBorder>();
            }
            else
            {
                m_borderObjectScripts.Clear();
            }

            // inserting of 4borders
            m_BorderParentObject = new GameObject("BorderObjects");
            m_BorderParentObject.transform.position = Vector3.zero;


            // left
            m_borderObjectLeft = GameObject.CreatePrimitive(PrimitiveType.Cube);
            m_borderObjectLeft.name = "BorderLeft";
            // Example with core (0, -64), width 105, height 126, border 20: the side cubes are
            // centered at X -62.5 and 62.5 and Y -1, so each spans Y -64 to 62.
            m_borderObjectLeft.transform.position = new Vector3(corePosition.x - width * 0.5f - borderSize * 0.5f, corePosition.y + (height * 0.5f), 50.0f);
            m_borderObjectLeft.transform.localScale = new Vector3(borderSize, height, 100.0f);

            m_borderObjectLeft.transform.parent = m_BorderParentObject.transform;
            m_borderObjectLeft.GetComponent<Collider>().isTrigger = true;
            CCCFortressEditorBorder borderLeft = m_borderObjectLeft.AddComponent<CCCFortressEditorBorder>();
            m_borderObjectScripts.Add(borderLeft);

            // A kinematic Rigidbody lets the trigger report contacts without being moved by
            // physics.
            Rigidbody rigLeft = m_borderObjectLeft.AddComponent<Rigidbody>();
            rigLeft.isKinematic = true;

            // With the Renderer removed, the border stays invisible but keeps its collider.
            Destroy(m_borderObjectLeft.GetComponent<Renderer>());


            // right
            m_borderObjectRight = GameObject.CreatePrimitive(PrimitiveType.Cube);
            m_borderObjectRight.name = "BorderRight";
            m_borderObjectRight.transform.position = new Vector3(corePosition.x + width * 0.5f + borderSize * 0.5f, corePosition.y + (height * 0.5f), 50.0f);
            m_borderObjectRight.transform.localScale = new Vector3(borderSize, height, 100.0f);

            m_borderObjectRight.transform.parent = m_BorderParentObject.transform;
            m_borderObjectRight.GetComponent<Collider>().isTrigger = true;
            CCCFortressEditorBorder borderRight = m_borderObjectRight.AddComponent<CCCFortressEditorBorder>();
            m_borderObjectScripts.Add(borderRight);

            Rigidbody rigRight = m_borderObjectRight.AddComponent<Rigidbody>();
            rigRight.isKinematic = true;

            Destroy(m_borderObjectRight.GetComponent<Renderer>());


            // top
            m_borderObjectTop = GameObject.CreatePrimitive(PrimitiveType.Cube);
            m_borderObjectTop.name = "BorderTop";
            // The top cube's center lies half a border above the box: in the example -64 + 126 +
            // 10 = 72, so its lower edge at 62 is the value BorderTop returns.
            m_borderObjectTop.transform.position = new Vector3(corePosition.x, corePosition.y + height + borderSize * 0.5f, 50.0f);
            m_borderObjectTop.transform.localScale = new Vector3(width, borderSize, 100.0f);

            m_borderObjectTop.transform.parent = m_BorderParentObject.transform;
            m_borderObjectTop.GetComponent<Collider>().isTrigger = true;
            CCCFortressEditorBorder borderTop = m_borderObjectTop.AddComponent<CCCFortressEditorBorder>();
            m_borderObjectScripts.Add(borderTop);

            Rigidbody rigTop = m_borderObjectTop.AddComponent<Rigidbody>();
            rigTop.isKinematic = true;

            Destroy(m_borderObjectTop.GetComponent<Renderer>());
        }
    }

    /// <summary>
    /// Linear search using Equals on each element; a null array gives false.
    /// </summary>
    bool ContainsArrayElement(ref CCCFortressEditorObjectMovable[] _array, CCCFortressEditorObjectMovable _Object)
    {
        if (_array == null)
        {
            return false;
        }

        for (int n = 0; n < _array.Length; ++n)
        {
            if (_array[n].Equals(_Object))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Prepares snapping for a drag: clears the previous ghosts, makes a greyed copy of the dragged
    /// subtree, and places one ghost copy at every anchor point of every other fortress object
    /// where the dragged object could attach, recording each point in the snap lists.
    /// </summary>
    public void ShowAllAttachAnchorPoints(CCCFortressEditorObjectMovable _selectedObject)
    {
        bool bAdjustBorderValues = false;
        // remove all shadowObjects temporary editorFortress
        RemoveAllShadowObjects();

        // Without base anchor points the object cannot attach anywhere, and no ghosts are built.
        List<CCCFullAnchorpoint> listBaseAP = _selectedObject.GetPossibleBaseAnchorPoints();
        if (listBaseAP == null)
        {
            CDralaviaDebug.LogError("CCCFortressEditorManager ShowAllAttachAnchorPoints: Kein BaseAp vorhanden");
            return;
        }
        
        GameObject[] selectedFortressObj = null;
        CCCFortressEditorObjectMovable[] selectedFortressSubObjects = _selectedObject.gameObject.GetComponentsInChildren<CCCFortressEditorObjectMovable>();
        if (selectedFortressSubObjects != null)
        {
            selectedFortressObj = new GameObject[selectedFortressSubObjects.Length];
            for (int nCompCount = 0; nCompCount < selectedFortressSubObjects.Length; ++nCompCount)
            {
                if (selectedFortressSubObjects[nCompCount] != null)
                {
                    selectedFortressObj[nCompCount] = selectedFortressSubObjects[nCompCount].gameObject;
                }
            }
        }
        
        
        // Tiefenkopie des SelectedFortressObjektes MIT InputComponenten für die ghostGameObjects
        GameObject FirstFortressCopyObject = (GameObject)Instantiate(_selectedObject.gameObject, new Vector3(3000.0f, 0.0f, 0.0f), _selectedObject.gameObject.transform.rotation);
        FirstFortressCopyObject.transform.parent = m_ShadowObjects.transform;
        
        CCCFortressManager.Instance.SwitchCollidersToGeneralColliders(FirstFortressCopyObject, true);
        
        
        // FarbMessage wird im zweiten Farb dargestellt, alles wird ausgegraut dargestellt
        CUnityUtils.SetGameObjectSpritesColor(FirstFortressCopyObject, new Color(0.7f, 0.7f, 0.7f,0.0f));
        
        
        // for FirstObject =>  diese Daten nachpflegen
        CCCFortressEditorObjectMovable [] firstObjectList = FirstFortressCopyObject.GetComponentsInChildren<CCCFortressEditorObjectMovable>();
        if (firstObjectList != null)
        {
            for (int nCountFo = 0; nCountFo < firstObjectList.Length; ++nCountFo)
            {
                // Daten von Original auf verkopierte Objekte austauschen
                CCCFortressEditorObjectCollision tempCollController = firstObjectList[nCountFo].gameObject.AddComponent<CCCFortressEditorObjectCollision>();
                tempCollController.ComponentScript = firstObjectList[nCountFo].ComponentScript;

                // Copied objects are matched to their source by name containment, since
                // Instantiate appends "(Clone)" to the copied root's name.
                foreach (CCCFortressEditorObjectMovable targetMovEditObj in selectedFortressSubObjects)
                {
                    if (tempCollController.gameObject.name.Contains(targetMovEditObj.gameObject.name))
                    {
                        // diese Daten werden benötigt um Kollision zu überprüfen (keine Attaches an Sich selbst!)
                        if (targetMovEditObj.ComponentScript != null && targetMovEditObj.ComponentScript.ComponentFull != null)
                        {
                            tempCollController.Category = targetMovEditObj.ComponentScript.ComponentFull.Base.Category;
                            tempCollController.Orientation = targetMovEditObj.GetOrientation();

                            // well placedFortress not regarded => first placement
                            if (firstObjectList.Length == 1 && tempCollController.Category == ComponentCategory.CCC_PLAYER_COMPONENT_STONE)
                            {
                                bAdjustBorderValues = true;
                            }
                        }
                        break;
                    }
                }

                CCCFortressManager.Instance.SetComponentStandardSprite(firstObjectList[nCountFo].gameObject, true);
                // The copies lose their movable editor script, particle emission and extras, so
                // only the collision controller stays active on them.
                Destroy(firstObjectList[nCountFo]);

                tempCollController.ComponentScript.DeleteWookaExtra();
                // Sonderbehebung schadensmodifizierung reset
                ParticleSystem[] tempSystems = firstObjectList[nCountFo].GetComponentsInChildren<ParticleSystem>();
                if (tempSystems != null)
                {
                    foreach (ParticleSystem spS in tempSystems)
                    {
                        spS.enableEmission = false;
                        Destroy(spS);
                    }
                }
            }
        }
        
        // ////////////////////////////////////////////////////////////////////////////////////////////////
        // clone all attachable APs
        int preventCollisionTempObject = 0;
        foreach(CCCFortressEditorObject parentObject in m_editorObjectDict.Values)
        {
            // Targets are registered objects that are not loose and not part of the dragged
            // subtree, so an object never attaches to itself or to its own children.
            if ( (parentObject != null) &&
				 ! StandaloneObjects.Contains(parentObject) && 
				 ! CUnityUtils.ContainsArrayElement<CCCFortressEditorObjectMovable>(ref selectedFortressSubObjects, parentObject as CCCFortressEditorObjectMovable) )
            {
                foreach (CCCFullAnchorpoint listBaseApIter in listBaseAP)
                {
                    // alle verfügbaren Anchorpoints
                    List<CCCFullAnchorpoint> listChildSnapAP = parentObject.GetPossibleAttachAnchorPoints(_selectedObject.ComponentScript.ComponentFull, listBaseApIter);
                    // A null result skips the remaining base points for this parent.
                    if (listChildSnapAP == null)
                    {
                        break;
                    }
                    
                    // The parent is added once per base anchor point, so it can appear in the list
                    // more than once.
                    m_allSnapObjects.Add(parentObject);
                    foreach (CCCFullAnchorpoint childSnapApIter in listChildSnapAP)
                    {                        
                        m_allSnapAPs.Add(new SnapAnchorPoint(parentObject, childSnapApIter));
                        
                        // set ghost
                        Vector3 newObjectFortressPosition = parentObject.transform.position + new Vector3(childSnapApIter.Anchorpoint.OffsetX, childSnapApIter.Anchorpoint.OffsetY, 0.0f);
                        // The ghost is placed so that its base point lands on the parent's point:
                        // parent at (0, 0), target offset (20, 30) and base offset (0, -5) give a
                        // ghost at (20, 35).
                        Vector3 newObjectShadowFortressPosition = newObjectFortressPosition - new Vector3(listBaseApIter.Anchorpoint.OffsetX, listBaseApIter.Anchorpoint.OffsetY, 0.0f);
                        
                        if (!bAdjustBorderValues)
                        {
                            newObjectShadowFortressPosition += new Vector3(0.0f, 0.0f, 10.0f);
                        }
                        else
                        {
                            newObjectShadowFortressPosition += new Vector3(0.0f, 0.0f, -10.0f);
                        }
                        
                        GameObject newShadowObject;
                        // The first ghost reuses the template copy; every further ghost is cloned
                        // from it.
                        if (preventCollisionTempObject++ == 0)
                        {
                            // erstes Objekt aus Memoryaspekten benutzen
                            newShadowObject = FirstFortressCopyObject;
                        }
                        else
                        {
                            // restliche Objekte explizit klonen
                            newShadowObject = (GameObject)Instantiate(FirstFortressCopyObject, newObjectShadowFortressPosition, FirstFortressCopyObject.transform.rotation);
                            CUnityUtils.SetGameObjectSpritesColor(newShadowObject, new Color(0.7f, 0.7f, 0.7f, 0.0f));
                        }
                        newShadowObject.transform.position = newObjectShadowFortressPosition;

                        newShadowObject.transform.parent = m_ShadowObjects.transform;
                        CCCFortressManager.Instance.SwitchCollidersToGeneralColliders(newShadowObject);
                        
                        // freischaltung des Scripts
                        CCCFortressEditorObjectCollision aScript = newShadowObject.GetComponent<CCCFortressEditorObjectCollision>();
                        CCCFortressEditorObjectCollision[] aScriptList = newShadowObject.GetComponentsInChildren<CCCFortressEditorObjectCollision>();
                        if (aScriptList != null)
                        {
                            // Each collision script on the ghost learns its target parent and
                            // anchor point and the dragged objects; only the root script keeps the
                            // full list, and non-stone ghosts enable collision detection.
                            foreach (CCCFortressEditorObjectCollision i in aScriptList)
                            {
                                i.LinkedParent = parentObject;
                                i.LinkedParentAP = childSnapApIter;
                                i.BaseObjectScript = aScript;
                                if (i.gameObject == newShadowObject)
                                {
                                    i.BaseObject = true;
                                    // Benötigt für DestroyShadowObjects
                                    i.AllApObjectScripts = aScriptList;
                                }
                                i.SelectedFortressObjects = selectedFortressObj;

                                if (i.Category != ComponentCategory.CCC_PLAYER_COMPONENT_STONE)
                                {
                                    i.ActiveCollisionDetection = true;
                                }
                                if (i.ComponentScript == null)
                                {
                                    i.ComponentScript = i.GetComponent<CCCComponent>();
                                }
                                if (i.ComponentScript != null)
                                {
                                    i.ComponentScript.m_bInitWooka = false;
                                    i.ComponentScript.DeleteWookaExtra();
                                }
                                i.DestroySelectionAnimation();
                            }
                        }
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Destroys every ghost under the shadow parent, empties all snap lists and clears the collider
    /// lists of the borders and editor objects, so the next drag starts clean.
    /// </summary>
    public void RemoveAllShadowObjects()
    {
        for (int n = m_ShadowObjects.transform.childCount - 1; n >= 0; --n)
        {
            Destroy(m_ShadowObjects.transform.GetChild(n).gameObject);
        }
        
        m_disallowedSnapObjects.Clear();
        m_allSnapObjects.Clear();
        m_allSnapAPs.Clear();
        m_disallowedSnapAPs.Clear();

        if (m_borderObjectScripts != null)
        {
            foreach(CCCFortressEditorBorder border in m_borderObjectScripts)
            {
                border.ClearColliderObjectList();
            }
        }

        if (m_editorObjectDict != null)
        {
            foreach (CCCFortressEditorObject editObj in m_editorObjectDict.Values)
            {
                editObj.ClearColliderObjectList();
            }
        }
    }
	
	
    /// <summary>
    /// Setze für alle EditorFortressComponents den korrekten StatusSprite
    /// </summary>
    public void SetFortressComponentSpriteType()
    {
        // Refreshes the status sprite of every fortress component through the fortress manager.
        CCCFortressManager.Instance.SetFortressComponentSpriteType(m_FortressObject);
    }
	
	public Vector2 CalcWorldPosition(CCCComponent _component, CCCFullAnchorpoint _ap)
	{
        // Anchor point position in world space; the Z coordinate is dropped by the conversion to
        // Vector2.
        return _component.transform.position + new Vector3(_ap.Anchorpoint.OffsetX, _ap.Anchorpoint.OffsetY, 0.0f);
    }
    /// <summary>
    /// Follows parents up to the topmost transform, the same result as Transform.root.
    /// </summary>
    private static Transform GetBaseParent(Transform _obj)
    {
        if (_obj.parent != null)
        {
            return GetBaseParent(_obj.parent);
        }
        return _obj;
    }

    void Start()
    {
       
    }

    /// <summary>
    /// Counts weapon components under the fortress and under the standalone parent together.
    /// </summary>
    public int GetWeaponComponentCount()
    {
        int count = 0;
        if (m_FortressObject != null)
        {
            CCCComponent[] compList = CUnityUtils.GetScripts<CCCComponent>(m_FortressObject);
            foreach (CCCComponent comp in compList)
            {
                if (CCCFortressEditorManager.IsWeaponCategory(comp.ComponentFull.Category))
                {
                    count++;
                }
            }
        }
        if (m_StandaloneObjects != null)
        {
            CCCComponent[] compList = CUnityUtils.GetScripts<CCCComponent>(m_StandaloneObjects);
            foreach (CCCComponent comp in compList)
            {
                if (CCCFortressEditorManager.IsWeaponCategory(comp.ComponentFull.Category))
                {
                    count++;
                }
            }
        }

        return count;
    }

    public int GetDefenseComponentCount()
    {
        int count = 0;
        if (m_FortressObject != null)
        {
            CCCComponent[] compList = CUnityUtils.GetScripts<CCCComponent>(m_FortressObject);
            foreach (CCCComponent comp in compList)
            {
                if (CCCFortressEditorManager.IsDefenseCategory(comp.ComponentFull.Category))
                {
                    count++;
                }
            }
        }        
        if (m_StandaloneObjects != null)
        {
            CCCComponent[] compList = CUnityUtils.GetScripts<CCCComponent>(m_StandaloneObjects);
            foreach (CCCComponent comp in compList)
            {
                if (CCCFortressEditorManager.IsDefenseCategory(comp.ComponentFull.Category))
                {
                    count++;
                }
            }
        }

        return count;
    }

    /// <summary>
    /// Vanity counting passes the base id as the static id, so shield-mode objects are left out.
    /// </summary>
    public int GetVanityComponentCount()
    {
        int count = 0;
        if (m_FortressObject != null)
        {
            CCCComponent[] compList = CUnityUtils.GetScripts<CCCComponent>(m_FortressObject);
            for (int i = 0; i < compList.Length; ++i)
            {
                if (CCCFortressEditorManager.IsVanityCategory(compList[i].ComponentFull.Category, compList[i].ComponentFull.Base.Id))
                {
                    count++;
                }
            }
        }
        if (m_StandaloneObjects != null)
        {
            CCCComponent[] compList = CUnityUtils.GetScripts<CCCComponent>(m_StandaloneObjects);
            for (int i = 0; i < compList.Length; ++i)
            {
                if (CCCFortressEditorManager.IsVanityCategory(compList[i].ComponentFull.Category, compList[i].ComponentFull.Base.Id))
                {
                    count++;
                }
            }
        }

        return count;
    }

    /// <summary>
    /// Core components go through the static count, which counts each GameObject once; loose
    /// components are counted directly.
    /// </summary>
    public int GetComponentCategoryCount(ComponentCategory _category)
    {
        int count = 0;
        
        count += GetComponentCategoryCount(_category, m_FortressObject);

        if (m_StandaloneObjects != null)
        {
            CCCComponent[] compList = CUnityUtils.GetScripts<CCCComponent>(m_StandaloneObjects);
            foreach (CCCComponent comp in compList)
            {
                if (comp.ComponentFull.Category == _category)
                {
                    count++;
                }
            }
        }

        return count;
    }

    /// <summary>
    /// Fortress selbst auseschlüsseln (MatchComponent == ganzesSchiff -> hintere elemente nicht berücksichtigen)
    /// </summary>
    /// <param name="_category"></param>
    /// <param name="_fortressObject"></param>
    /// <returns></returns>
    public static int GetComponentCategoryCount(ComponentCategory _category, GameObject _fortressObject)
    {
        List<CCCComponent> categoryComponents = new List<CCCComponent>();
        return GetComponentCategoryCount(_category, _fortressObject, out categoryComponents);
    }

    /// <summary>
    /// Fortress selbst auseschlüsseln (MatchComponent == ganzesSchiff -> hintere elemente nicht berücksichtigen)
    /// </summary>
    /// <param name="_category"></param>
    /// <param name="_fortressObject"></param>
    /// <returns></returns>
    public static int GetComponentCategoryCount(ComponentCategory _category, GameObject _fortressObject, out List<CCCComponent> _categoryComponents)
    {
        _categoryComponents = new List<CCCComponent>();
        if (_fortressObject != null)
        {
            List<CCCComponent> allComponents = new List<CCCComponent>();
            List<GameObject> allSubObjects = new List<GameObject>();
            // rigibodys suchen und ihe children nochmal checken

            CCCMatchComponent[] matchComponentList = CUnityUtils.GetScripts<CCCMatchComponent>(_fortressObject);
            for (int i = 0; i < matchComponentList.Length; ++i)
            {
                allComponents.Add(matchComponentList[i] as CCCComponent);
                allSubObjects.Add(matchComponentList[i].gameObject);
            }
            // fehlende physischen childs ergaänzen
            CCCComponent[] scriptComponentList = CUnityUtils.GetScripts<CCCComponent>(_fortressObject);
            if (scriptComponentList != null)
            {
                for (int i = 0; i < scriptComponentList.Length; ++i)
                {
                    if (!allSubObjects.Contains(scriptComponentList[i].gameObject))
                    {
                        allComponents.Add(scriptComponentList[i] as CCCComponent);
                    }
                }
            }
            // check
            GetComponentCategoryCount(_category, allComponents.ToArray(), out _categoryComponents);
        }
        return _categoryComponents.Count;
    }

    /// <summary>
    /// Prüfung seperiertes Components-Array -> für Intervall mit Components zwischen nur 2 Components-Arrays vorhanden
    /// </summary>
    /// <param name="_category"></param>
    /// <param name="_components"></param>
    /// <param name="_categoryComponents"></param>
    /// <returns></returns>
    public static int GetComponentCategoryCount(ComponentCategory _category, CCCComponent[] _components, out List<CCCComponent> _categoryComponents)
    {
        _categoryComponents = new List<CCCComponent>();
        if (_components != null)
        {
            for (int i = 0; i < _components.Length; ++i)
            {
                if (_components[i].ComponentFull.Category == _category)
                {
                    _categoryComponents.Add(_components[i]);
                }
            }
        }

        return _categoryComponents.Count;
    }

    /// <summary>
    /// Shows an OK-only notice about the element limit as an exclusive logic, which also blocks
    /// editor input until it closes, and asks the GUI editor for manual updates.
    /// </summary>
    private void ShowTooManyElements(int _numUsedObjects, int _numAllowedObjects)
    {
        // Info: PopupTooManyElements
        CCCPopupRequesterParams popupParams = new CCCPopupRequesterParams();
        popupParams.m_Identifier = "PopupTooManyElements";
        popupParams.m_bShowOKLeft = false;
        popupParams.m_bShowOK = true;
        popupParams.m_bShowCancel = false;
        popupParams.m_PopupHeadline = CDralaviaLocaManager.GetInstance().Get(200);
        popupParams.m_PopupMessage = CDralaviaLocaManager.GetInstance().Get(201, _numUsedObjects, _numAllowedObjects);
        CLogicManager.Instance.AddLogicExclusive<CCCPopupRequester>(popupParams);

        if (CCCGuiEditor.GetInstance() != null)
        {
            CCCGuiEditor.GetInstance().ActiveManualUpdate(10);
        }
    }

    /// <summary>
    /// Same OK-only notice pattern, shown when the dragged object has no valid anchor point.
    /// </summary>
    private void ShowNoValidAPDialog()
    {
        CCCPopupRequesterParams popupParams = new CCCPopupRequesterParams();
        popupParams.m_Identifier = "PopupNoValidAP";
        popupParams.m_bShowOKLeft = false;
        popupParams.m_bShowOK = true;
        popupParams.m_bShowCancel = false;
        popupParams.m_PopupHeadline = CDralaviaLocaManager.GetInstance().Get(3002);
        popupParams.m_PopupMessage = CDralaviaLocaManager.GetInstance().Get(3003);
        CLogicManager.Instance.AddLogicExclusive<CCCPopupRequester>(popupParams);

        if (CCCGuiEditor.GetInstance() != null)
        {
            CCCGuiEditor.GetInstance().ActiveManualUpdate(10);
        }
    }

    /// <summary>
    /// OK-only notice flagged as an error screen for a configuration that cannot be used.
    /// </summary>
    public void ShowInvalidFortressConfigurationDialog()
    {
        CCCPopupRequesterParams popupParams = new CCCPopupRequesterParams();
        popupParams.m_Identifier = "InvalidConfiguration";
        popupParams.m_bShowOKLeft = false;
        popupParams.m_bShowOK = true;
        popupParams.m_bShowCancel = false;
        popupParams.m_PopupHeadline = CDralaviaLocaManager.GetInstance().Get(3000);
        popupParams.m_PopupMessage = CDralaviaLocaManager.GetInstance().Get(3001);
        popupParams.m_bIsErrorScreen = true;
        CLogicManager.Instance.AddLogicExclusive<CCCPopupRequester>(popupParams);
    }
}
