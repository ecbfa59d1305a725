/*
 * Drives the visuals of one in-game component: crack-shader damage on its child sprites, a
 * silhouette rendering mode, a short hit flash, end-piece sprite selection for gun companions, an
 * extra Wooka character, and the Wooka king buff display. Start swaps eligible child sprites onto
 * per-renderer crack-shader materials and loads the shared crack texture. Update then turns
 * current plus additional HP into a normalized health value and writes a crack distribution vector
 * and a flash colour into those materials. Silhouette mode can be requested before Start and is
 * applied at the end of Start; after Start, SetSilhouetteMode switches between the modified and
 * restored shader parameters. The shaders and textures are static, loaded lazily and shared by all
 * instances.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Ingame component base class. Contains no direct game mechanics.
/// </summary>
public class CCCComponent : CCCGameObject
{
    /// <summary>
    /// Reference to the collider used to differentiate healing from damage beheavior
    /// </summary>
    public Collider GeneralCollider;

    /// <summary>
    /// Holds HP, category, faction and id data; HpCurrent, Start's shader setup, Update's crack
    /// logic and Wooka seeding all read it, so it must be assigned before they run.
    /// </summary>
    protected CCCFullComponent m_ComponentFull;
    /// <summary>
    /// Status of the component
    /// </summary>
    protected ComponentStatus m_ComponentStatus;
    /// <summary>
    /// Instance of the component controller
    /// </summary>
    protected CCCController m_Controller;

    /// <summary>
    /// GameObject holding individual sprites for the normal renderer (normal and silhouette mode)
    /// </summary>
    public GameObject BaseSprite;
    /// <summary>
    /// GameObject holding individual sprites for the renderer that covers half of the companion
    /// </summary>
    public GameObject EndLeftSidedSprite;
    /// <summary>
    /// GameObject holding individual sprites for the renderer that covers half of the companion
    /// </summary>
    public GameObject EndRightSidedSprite;
    /// <summary>
    /// GameObject holding individual sprites for the renderer that covers the whole width of the companion (or is set for inactive)
    /// </summary>
    public GameObject EndDoubleSidedSprite;
    /// <summary>
    /// Activated for the Middle position; SetNormalSpriteState falls back to BaseSprite when this
    /// is left unassigned.
    /// </summary>
    public GameObject EndNoneSidedSprite;

    /// <summary>
    /// Spawn anchor for the extra Wooka: its x scale becomes the area width and its parent becomes
    /// the Wooka's parent. InitWookaExtra does nothing while it is null.
    /// </summary>
    public GameObject WookaLine;
    public GameObject WookaCharacterObject;
    /// <summary>
    /// Container searched by name in SetWookaKingState; when null that method returns at once.
    /// </summary>
    public GameObject WookaKingObject;

    /// <summary>
    /// Root searched by GetChildCCCComponents; when null no children are found, so InitWookaExtra
    /// sees no connected Wooka.
    /// </summary>
    public Transform ParentOrgaObject;
    /// <summary>
    /// Flash intensity: set to 1 when health drops and lowered each frame until it goes negative.
    /// It is then parked at float.MaxValue so the below-1000 check in Update stops further colour
    /// writes.
    /// </summary>
    float m_fFlashValue = 0;

    /// <summary>
    /// Static caches shared by every instance; each is filled on first access.
    /// </summary>
    private static Shader s_Shader;
    private static Shader s_ShaderPremul;
    private static Texture s_CrackTexture;
    private static Texture s_WhiteTexture;

    /// <summary>
    /// A failed lookup leaves the cache null, so the search and the error log repeat on every
    /// access and callers get null.
    /// </summary>
    public static Shader CrackShader
    {
        get
        {
            if (s_Shader == null)
            {
                s_Shader = Shader.Find("dralavia/CrackShader");
                if (s_Shader == null) {
                    CDralaviaDebug.LogError("Could not find shader!", CDralaviaLogType.Game);
                }
            }
            return s_Shader;
        }
    }

    /// <summary>
    /// Premultiplied variant, used by Start for WookaHouse and GunCompanion sprites; it fails in
    /// the same way as CrackShader.
    /// </summary>
    public static Shader CrackShaderPremul
    {
        get
        {
            if (s_ShaderPremul == null)
            {
                s_ShaderPremul = Shader.Find("dralavia/CrackShaderPremul");
                if (s_ShaderPremul == null)
                {
                    CDralaviaDebug.LogError("Could not find shader! dralavia/CrackShaderPremul", CDralaviaLogType.Game);
                }
            }
            return s_ShaderPremul;
        }
    }

    /// <summary>
    /// Logs nothing when the resource is missing; the cache stays null and the load is retried on
    /// the next access.
    /// </summary>
    public static Texture WhiteTexture
    {
        get
        {
            if (s_WhiteTexture == null)
            {
                s_WhiteTexture = Resources.Load("Effects/AdditionalTextures/PlainWhite", typeof(Texture)) as Texture;
            }
            return s_WhiteTexture;
        }
    }

    public virtual CCCFullComponent ComponentFull
    {
        get { return m_ComponentFull; }
        set { m_ComponentFull = value; }
    }

    public ComponentStatus ComponentStatus
    {
        get { return m_ComponentStatus; }
    }
    public CCCController Controller
    {
        get { return m_Controller; }
        set { m_Controller = value; }
    }
    /// <summary>
    /// Proxy for the HP of the component. Changing the value also changes the value owned directly by the component.
    /// </summary>
    public int HpCurrent
    {
        get
        {
            // Reads and writes go straight through m_ComponentFull, so this property needs
            // ComponentFull to be set.
            return m_ComponentFull.CurrentHp;
        }
        set
        {
            m_ComponentFull.CurrentHp = value;
        }
    }
    /// <summary>
    /// Additional HP for the component
    /// </summary>
    public int AdditionalHP
    {
        // Added to CurrentHp in Update, so extra HP pushes the crack display back toward healthy;
        // the sum is clamped to at most full health.
        get { return m_iAdditionalHP; }
        set { m_iAdditionalHP = value; }
    }
    /// <summary>
    /// Additional HP for the component
    /// </summary>
    public int m_iAdditionalHP = 0;
    /// <summary>
    /// Instance spawned by InitWookaExtra and destroyed by DeleteWookaExtra.
    /// </summary>
    protected GameObject m_Wooka;
    protected CCCWookaExtra m_WookaExtraAnimations;

    /// <summary>
    /// SetWookaKingState turns on exactly one king child object per state; any value outside
    /// Buff_Offense, Buff_Defense and Buff_DefenseAndOffense counts as Normal.
    /// </summary>
    public enum WookaKingState
    {
        Normal = 0,
        Buff_Offense = 1,
        Buff_Defense = 2,
        Buff_DefenseAndOffense = 3
    }

    /// <summary>
    /// GameObject representing the shadow
    /// </summary>
    public GameObject ShadowObject;

    protected override void Awake()
    {
        base.Awake();
        // Every collider under this object becomes a trigger.
        CUnityUtils.SetAllColliderTriggerFlag(gameObject, true);
    }

    /// <summary>
    /// Before Start this only records the requested mode; Start applies it.
    /// </summary>
    private bool m_bIsSilhouette;
    /// <summary>
    /// Starts at -1, below any clamped value, so the first Update always pushes a crack vector; the
    /// first change is never treated as a drop and does not flash.
    /// </summary>
    float m_fHPNormalizedLast = -1f;
    /// <summary>
    /// When false, Start skips InitWooka.
    /// </summary>
    public bool m_bInitWooka = true;
    protected override void Start()
    {
        base.Start();
        // SetSilhouetteMode reads this to decide whether it only stores the flag or changes
        // materials at once.
        Started = true;

        if (ComponentFull != null)
        {
            // Terrain gets crack shaders only when it starts in silhouette mode.
            if (ComponentFull.Category != ComponentCategory.Terrain || m_bIsSilhouette)
            {
                List<tk2dSprite> l_list = CUnityUtils.GetScripts<tk2dSprite>(transform, "ChildComponents");

                foreach (tk2dSprite item in l_list)
                {
                    if (item != null)
                    {
                        // The exact type check leaves subclasses of tk2dAnimatedSprite running;
                        // matching sprites are frozen at their reset frame.
                        if (m_bIsSilhouette && item.GetType() == typeof(tk2dAnimatedSprite))
                        {
                            tk2dAnimatedSprite anim = (tk2dAnimatedSprite)item;
                            anim.StopAndResetFrame();
                            anim.Pause();
                        }
                        // Set when renderer, material or shader is missing; the condition below
                        // tests it before it reads the shader name, so short-circuiting avoids a
                        // null dereference.
                        bool l_bSpriteError = false;

                        Renderer item_renderer = item.GetComponent<Renderer>();
                        if (item_renderer == null || item_renderer.sharedMaterial == null || item_renderer.sharedMaterial.shader == null || item_renderer.sharedMaterial.shader.name == null) 
                        {
                            CDralaviaDebug.LogWarning("Sprite Error: " + ComponentFull.GameObjectName + "; sprite name:" + item.name);
                            l_bSpriteError = true;
                        }

                        // Skips the selection arrow, reload and life bars, king and shadow
                        // sprites, shaders whose name contains "Scissored", and all sprites when
                        // either crack shader failed to load.
                        if ((item.name != null && item.name != "SelectionArrow_Sprite" && !item.name.Contains("Reloadbar") && !item.name.Contains("Lifebar") &&
                            !item.name.Contains("King") && !(item.name =="ShadowSprite") && !l_bSpriteError &&
                            !item_renderer.sharedMaterial.shader.name.Contains("Scissored") && CrackShader != null && CrackShaderPremul != null))
                        {

                            if (ComponentFull.Category != ComponentCategory.WookaHouse && ComponentFull.Category != ComponentCategory.GunCompanion)
                            {
                                // Accessing Renderer.material makes Unity create a per-renderer
                                // material copy, so the sharedMaterial writes below affect only
                                // this renderer and not other users of the original material.
                                item_renderer.material.shader = CCCComponent.CrackShader;
                            }
                            else
                            {
                                item_renderer.material.shader = CrackShaderPremul;
                            }

                            // Loaded once for all instances; if it stays missing, the error is
                            // logged for each sprite and the texture slot is set to null.
                            if (s_CrackTexture == null)
                            {
                                s_CrackTexture = Resources.Load("Effects/CrackTextures/crack_all", typeof(Texture)) as Texture;
                            }
                            if (s_CrackTexture == null)
                            {
                                CDralaviaDebug.LogError("Could not find crack texture!", CDralaviaLogType.Game);
                            }
                            item_renderer.sharedMaterial.SetTexture("_CrackTex", s_CrackTexture);


                            // A zero factor shows no cracks until Update sends the first
                            // health-based vector.
                            item_renderer.sharedMaterial.SetVector("_Factor", Vector4.zero);
                        }
                    }
                }
            }
        }

        if (m_bInitWooka)
        {
            InitWooka();
        }

        if (m_bIsSilhouette)
        {
            // Runs after the shader swap so its texture and factor values replace the ones set
            // above.
            ModifyCrackShaderParameters();
        }
    }

    /// <summary>
    /// Sets the component to be renderered in silhouette mode
    /// </summary>
    /// <param name="_bEnabled">Whether the component should be rendered in silhouette mode</param>
    public void StartInSilhouetteMode(bool _bEnabled)
    {
        // Only stores the flag and changes no material, so a call after Start alters Update's
        // behaviour without re-rendering the sprites.
        m_bIsSilhouette = _bEnabled;
    }

    /// <summary>
    /// Sets the component to be renderered in silhouette mode
    /// </summary>
    /// <param name="_bEnabled">Whether the component should be rendered in silhouette mode</param>
    public void SetSilhouetteMode(bool _bEnabled)
    {
        // Before Start the request is only stored. Afterwards only a real change calls Modify or
        // Restore, which set the flag themselves; a call with the current mode does nothing.
        if (!Started)
        {
            m_bIsSilhouette = _bEnabled;
            return;
        }
        if (m_bIsSilhouette && !_bEnabled)
        {
            RestoreCrackShaderParameters();
        }
        if (!m_bIsSilhouette && _bEnabled)
        {
            ModifyCrackShaderParameters();
        }
    }

    protected override void Update()
    {
        base.Update();
        // Terrain and silhouette components get neither crack updates nor the flash.
        if (ComponentFull != null && ComponentFull.Category != ComponentCategory.Terrain && !m_bIsSilhouette)
        {
            // Integer sum over integer max, divided in float: CurrentHp 40 + AdditionalHP 10 over
            // Hp 100 gives 0.5.
            float hpNorm = (float)(ComponentFull.CurrentHp + AdditionalHP) / ComponentFull.Hp;
            hpNorm = Mathf.Clamp(hpNorm, 0f, 1f);
            // Materials are rewritten only when normalized health changes, not on every frame.
            if (m_fHPNormalizedLast != hpNorm)
            {
                if (hpNorm < m_fHPNormalizedLast)
                    m_fFlashValue = 1f;
                
                List<tk2dSprite> l_list = CUnityUtils.GetScripts<tk2dSprite>(transform, "ChildComponents");

                foreach (tk2dSprite item in l_list)
                {
                    if (item)
                    {
                        Renderer item_renderer = item.GetComponent<Renderer>();
                        // Animated sprites are excluded by exact type and keep their previous
                        // _Factor.
                        if (item != null && item.GetType() != typeof(tk2dAnimatedSprite) &&
                            item_renderer != null && item_renderer.sharedMaterial != null)
                        {
                            item_renderer.sharedMaterial.SetVector("_Factor", GetCrackDistributionVector(hpNorm));
                        }
                    }
                }
                m_fHPNormalizedLast = hpNorm;
            }

            // Example: a drop sets the value to 1, so every colour channel, alpha included,
            // becomes 31. The value then falls by 4 × CUtils.DeltaTime per frame. On the first
            // negative frame white is written once more and the value is parked.
            if (m_fFlashValue < 1000f)
            {
                float clampedFlashValue = m_fFlashValue;
                if(m_fFlashValue < 0f) 
                {
                    clampedFlashValue = 0f;
                    m_fFlashValue = float.MaxValue;
                }

                // The flash goes to m_Sprites rather than to the list gathered above for the crack
                // vector.
                foreach (tk2dSprite item in m_Sprites)
                {
                    if (item != null)
                    {
                        Color color = Color.white + Color.white * clampedFlashValue * 30;
                        Renderer item_renderer = item.GetComponent<Renderer>();
                        if (item_renderer != null && item_renderer.sharedMaterial != null)
                        {
                            item_renderer.sharedMaterial.SetColor("_ColorFactor", color);
                        }
                    }
                }
                // With CUtils.DeltaTime as frame time, the flash fades in about a quarter of a
                // second.
                m_fFlashValue -= CUtils.DeltaTime * 4;
            }
        }
    }

    /// <summary>
    /// Modifies shader parameters to best represent a sillouette 
    /// </summary>
    private void ModifyCrackShaderParameters()
    {
        // Sets all four crack channels to full intensity with the plain white texture instead of
        // crack_all, and tints the sprite to a fixed colour.
        foreach (tk2dSprite item in Sprites)
        {
            if (item != null)
            {
                Renderer item_renderer = item.GetComponent<Renderer>();
                if (item_renderer != null && item_renderer.sharedMaterial != null)
                {
                    item_renderer.sharedMaterial.SetTexture("_CrackTex", CCCComponent.WhiteTexture);
                    item_renderer.sharedMaterial.SetVector("_Factor", Vector4.one);
                    
                    Color l_color = new Color(194.0f / 255.0f, 160.8f / 255.0f, 160.0f / 255.0f, 1.0f);
                    item.color = l_color;
                    // Only materials whose name contains this substring get a black colour offset.
                    if (item_renderer.sharedMaterial.name.Contains("remul"))
                    {
                        item_renderer.sharedMaterial.SetColor("_ColorOffset", Color.black);
                    }
                }
            }
        }
        // The flag is set even when no sprite was changed.
        m_bIsSilhouette = true;
    }

    /// <summary>
    /// Restores the default crack shader parameters
    /// </summary>
    private void RestoreCrackShaderParameters()
    {
        foreach (tk2dSprite item in Sprites)
        {
            if (item != null)
            {
                Renderer item_renderer = item.GetComponent<Renderer>();
                if (item_renderer != null && item_renderer.sharedMaterial != null)
                {
                    // Only materials whose shader name contains "CrackShader" (both variants) are
                    // reset, so sprites skipped in Start keep their colour and texture.
                    if (item_renderer.sharedMaterial.shader.name.Contains("CrackShader"))
                    {
                        item_renderer.sharedMaterial.SetTexture("_CrackTex", s_CrackTexture);
                        item_renderer.sharedMaterial.SetVector("_Factor", Vector4.zero);
                        item.color = Color.white;
                    }
                }
            }
            else {
                // Null entries are logged and skipped, not removed.
                CDralaviaDebug.LogError("RestoreCrackShaderParameters: Sprite error");
            }
        }
        m_bIsSilhouette = false;
    }

    /// <summary>
    /// Gets the crack distribution vector, enabling each channel at showing its crack texture in different intensities.
    /// The higher _fHealth becomes, the lower each intensity will get, except when the corresponding crack channel is disabled.
    /// </summary>
    /// <param name="_fHealth">Normalized health of the component (0.0 - 1.0)</param>
    /// <returns>Distribution vector containing four intensities</returns>
    private Vector4 GetCrackDistributionVector(float _fHealth)
    {
        // Damage fraction is mapped to an angle from 0 to 2π.
        float l_fValue = 1f - _fHealth;

        // Each channel is a half sine wave over its own window: x on [0, π), y on [π/2, 3π/2], z
        // on (π, 2π], w on (3π/2, 2π].
        l_fValue = (l_fValue) * (Mathf.PI * 2f);

        Vector4 l_dsvData = new Vector4();
        // Health 0.75 gives damage 0.25, angle π/2, and vector (1, 0, 0, 0). Health 0.5 gives
        // angle π, where only y is set: sin(π/2) = 1.
        if (l_fValue < Mathf.PI)
        {
            l_dsvData.x = Mathf.Sin(l_fValue);
        }
        if (l_fValue >= Mathf.PI / 2f && l_fValue <= (Mathf.PI * 2f) / 2f + Mathf.PI / 2f)
        {
            l_dsvData.y = Mathf.Sin(l_fValue - (Mathf.PI / 2f));
        }
        if (l_fValue > Mathf.PI)
        {
            l_dsvData.z = Mathf.Sin(l_fValue - Mathf.PI);
        }
        // Health 0 gives angle 2π: y is outside its window, z = sin(π) ≈ 0, and w = sin(π/2) = 1,
        // so full destruction shows channel w at full intensity. Health 1 gives all zeros.
        if (l_fValue > (Mathf.PI * 2f) / 2f + Mathf.PI / 2f)
        {
            l_dsvData.w = Mathf.Sin(l_fValue - ((Mathf.PI * 2f) / 2f + Mathf.PI / 2f)); ;
        }

        return l_dsvData;
    }

    public void SetNormalSpriteState(ComponentPositionType _positionType)
    {
        // Acts only on gun companions that have EndDoubleSidedSprite assigned; any other component
        // is left unchanged.
        if (ComponentFull != null && ComponentFull.Category == ComponentCategory.GunCompanion && EndDoubleSidedSprite != null)
        {
            if (EndNoneSidedSprite == null)
            {
                // With this fallback, Middle activates BaseSprite and the other cases deactivate
                // it.
                EndNoneSidedSprite = BaseSprite;
            }

            GameObject target = BaseSprite;
            // Each listed position activates exactly one of the four end objects; other values
            // change nothing.
            switch (_positionType)
            {
                case ComponentPositionType.Middle:
                    if (EndNoneSidedSprite != null) EndNoneSidedSprite.SetActive(true);
                    if (EndLeftSidedSprite != null) EndLeftSidedSprite.SetActive(false);
                    if (EndRightSidedSprite != null) EndRightSidedSprite.SetActive(false);
                    if (EndDoubleSidedSprite != null) EndDoubleSidedSprite.SetActive(false);
                    target = EndNoneSidedSprite;
                    break;
                case ComponentPositionType.EndDoubleSidedSprite:
                    if (EndNoneSidedSprite != null) EndNoneSidedSprite.SetActive(false);
                    if (EndLeftSidedSprite != null) EndLeftSidedSprite.gameObject.SetActive(false);
                    if (EndRightSidedSprite != null) EndRightSidedSprite.gameObject.SetActive(false);
                    if (EndDoubleSidedSprite != null) EndDoubleSidedSprite.SetActive(true);
                    target = EndDoubleSidedSprite;
                    break;
                case ComponentPositionType.EndLeftSidedSprite:
                    if (EndNoneSidedSprite != null) EndNoneSidedSprite.SetActive(false);
                    if (EndLeftSidedSprite != null) EndLeftSidedSprite.gameObject.SetActive(true);
                    if (EndRightSidedSprite != null) EndRightSidedSprite.SetActive(false);
                    if (EndDoubleSidedSprite != null) EndDoubleSidedSprite.SetActive(false);
                    target = EndLeftSidedSprite;
                    break;
                case ComponentPositionType.EndRightSidedSprite:
                    if (EndNoneSidedSprite != null) EndNoneSidedSprite.SetActive(false);
                    if (EndLeftSidedSprite != null) EndLeftSidedSprite.gameObject.SetActive(false);
                    if (EndRightSidedSprite != null) EndRightSidedSprite.SetActive(true);
                    if (EndDoubleSidedSprite != null) EndDoubleSidedSprite.SetActive(false);
                    target = EndRightSidedSprite;
                    break;
                default:
                    break;
            }
        }
    }

    protected virtual void InitWooka()
    {
        // Start's default Wooka hook; subclasses can override it.
        InitWookaExtra(true);
    }

    /// <summary>
    /// Dynamic Init for Wooka. Only initializes if no connected Wooka was available
    /// </summary>
    public virtual void InitWookaExtra(bool _forceInit)
    {
        if (WookaLine != null)
        {
            bool l_bConnectedWookaAvailable = false;

            // Only directly adjacent children are checked; any child in the Wooka category
            // suppresses spawning.
            CCCComponent[] childComponents = GetChildCCCComponents(false);
            if (childComponents != null)
            {
                foreach (var item in childComponents)
                {
                    if (item.ComponentFull != null && item.ComponentFull.Category == ComponentCategory.Wooka)
                    {
                        l_bConnectedWookaAvailable = true;
                        break;
                    }
                }
            }

            if (!l_bConnectedWookaAvailable)
            {
                string _additionalWooka = CGameManager.Instance.GetRandomWookaExtraName();

                // An empty name from the game manager means no Wooka is spawned.
                if (_additionalWooka != string.Empty)
                {
                    if (m_ComponentFull != null && m_ComponentFull.Faction == Faction.Player)
                    {
                        CGameManager.GetGameObjectInstance(_additionalWooka, m_ComponentFull.Faction, out m_Wooka);
                    }
                    else
                    {
                        // Non-player components spawn the Player-faction instance, but the Faction
                        // set below still uses the component's own faction.
                        CGameManager.GetGameObjectInstance(_additionalWooka, Faction.Player, out m_Wooka);
                        if (CCCGlobals.bGeneralShowDebugInfos)
                        {
                            CDralaviaDebug.Log("init static Medieval WookaExtra");
                        }
                    }

                    // Without a CCharacterAnimationSetup no CCCWookaExtra is added; only the
                    // failure is logged.
                    if (m_Wooka != null && m_Wooka.GetComponent<CCharacterAnimationSetup>() != null)
                    {
                        m_WookaExtraAnimations = m_Wooka.AddComponent<CCCWookaExtra>();

                        m_WookaExtraAnimations.Faction = m_ComponentFull != null ? m_ComponentFull.Faction : Faction.Player;
                        m_WookaExtraAnimations.AreaWidth = WookaLine.transform.localScale.x;
                        if (m_ComponentFull != null)
                        {
                            // Ties the animation seed to the component's id.
                            m_WookaExtraAnimations.RandomSeed = m_ComponentFull.PlayerComponentId;
                        }

                        // Sharing WookaLine's parent puts the local positions below in the same
                        // space as WookaLine's.
                        m_Wooka.transform.parent = WookaLine.transform.parent;
                        if (CCCTutorialManager.Training && CCCTutorialManager.TrainingType == TrainingType.Wookas)
                        {
                            // Wooka training places it at the parent's origin; otherwise it is 5
                            // units up and 0.7 forward from the line.
                            m_Wooka.transform.localPosition = Vector3.zero;
                        }
                        else
                        {
                            m_Wooka.transform.localPosition = WookaLine.transform.localPosition + new Vector3(0f, 5f, .7f);
                        }
                    }
                    else
                    {
                        CDralaviaDebug.Log("WookaExtra init failed");
                    }
                }
            }
        }
    }

    public void DeleteWookaExtra()
    {
        if (m_WookaExtraAnimations != null)
        {
            // CCCWookaExtra was added onto m_Wooka, so this destroys that same GameObject.
            Destroy(m_WookaExtraAnimations.gameObject);
        }
        else
        {
            // Fallback when the extra Wooka was not spawned by this instance: the first
            // CCCWookaExtra found among child components is destroyed.
            List<CCCWookaExtra> l_woeks = CUnityUtils.GetScripts<CCCWookaExtra>(transform, "ChildComponents");
            if (l_woeks != null && l_woeks.Count > 0)
            {
                m_WookaExtraAnimations = l_woeks[0];
                Destroy(m_WookaExtraAnimations.gameObject);
            }
        }
        m_WookaExtraAnimations = null;

        if (m_Wooka != null)
        {
            Destroy(m_Wooka);
        }
    }

    /// <summary>
    /// Wraps on the child components including child components not in direct line
    /// </summary>
    /// <returns></returns>
    public CCCComponent[] GetChildCCCComponents()
    {
        // Convenience overload that includes indirect children.
        return GetChildCCCComponents(true);
    }

    /// <summary>
    /// Wraps on the child components, with or without child components not in direct line
    /// </summary>
    /// <param name="recursiveChilds">
    /// True: including all plants between this plant and the final child
    /// False: including only directly adjacent plants
    /// </param>
    /// <returns></returns>
    public CCCComponent[] GetChildCCCComponents(bool recursiveChilds)
    {
        CCCComponent[] childComponents = null;

        if (ParentOrgaObject == null)
        {
            // Callers must handle null when no ParentOrgaObject is set.
            return null;
        }

        if (recursiveChilds)
        {
            // Unity's GetComponentsInChildren includes ParentOrgaObject itself and, by default,
            // only active objects.
            childComponents = ParentOrgaObject.GetComponentsInChildren<CCCComponent>();
        }
        else
        {
            List<CCCComponent> l_list = CUnityUtils.GetScripts<CCCComponent>(ParentOrgaObject, "ChildComponents");
            childComponents = l_list.ToArray();
        }

        return childComponents;
    }

    public void SetWookaKingState(WookaKingState _state)
    {
        if (WookaKingObject == null) return;

        // Looked up by name on every call; a missing child is skipped.
        GameObject kingHead = CUnityUtils.FindGameObject(WookaKingObject, "WookaKing");
        GameObject normalKing = CUnityUtils.FindGameObject(WookaKingObject, "KingBuff_01");
        GameObject defKing = CUnityUtils.FindGameObject(WookaKingObject, "KingBuff_02");
        GameObject offDefKing = CUnityUtils.FindGameObject(WookaKingObject, "KingBuff_03");

        bool normal = false;
        bool offbuff = false;
        bool defbuff = false;
        bool offbuffdefbuff = false;

        // Offense maps to KingBuff_01, Defense to KingBuff_02, both to KingBuff_03, and Normal to
        // the WookaKing head.
        if (_state == WookaKingState.Buff_Offense) offbuff = true;
        else if (_state == WookaKingState.Buff_Defense) defbuff = true;
        else if (_state == WookaKingState.Buff_DefenseAndOffense) offbuffdefbuff = true;
        else normal = true;

        if (kingHead != null) kingHead.SetActive(normal);
        if (normalKing != null) normalKing.SetActive(offbuff);
        if (defKing != null) defKing.SetActive(defbuff);
        if (offDefKing != null) offDefKing.SetActive(offbuffdefbuff);
    }
}
