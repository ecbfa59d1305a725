/*
 * Shows one inventory entry in the fortress editor. Each entry has a preview of its component or
 * buff, a price, an item count and a level lock. Init finds the child widgets, builds the preview
 * as a child object and applies the lock state, in an order the later steps depend on.
 * ScreenUpdate refreshes the count and reruns the lock check, which does work only after the local
 * player's level changes. ScreenPostUpdate advances the background shine and toggles the preview
 * sprites when visibility changes. Starting a drag takes the collection's next item for the
 * editor, or creates a new one, and hands it to the fortress editor manager as the selected
 * object.
 */
namespace CCMonoBehaviour
{
    #region Using...

    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    using UnityEngine;

    #endregion

    /// <summary>
    /// Class representing an item in an inventory collection.
    /// </summary>
    [dralaviaCreateWrapperAttribute]
    public class CCCEditorItem : CCCShopItemBase
    {
        #region Enums...

        /// <summary>
        /// Kind of price.
        /// </summary>
        private enum EPrice
        {
            /// <summary>
            /// Virtual currency.
            /// </summary>
            Virtual = 0,

            /// <summary>
            /// Real currency.
            /// </summary>
            Real = 1,

            /// <summary>
            /// End of list.
            /// </summary>
            EOL = 2
        }

        #endregion

        #region Members...

        /// <summary>
        /// Color for items that are not available.
        /// </summary>
        private static readonly Color m_NAColor = new Color(1.0f, 1.0f, 1.0f, 0.5f);

        /// <summary>
        /// Normal color.
        /// </summary>
        public static readonly Color s_NormalColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);

        /// <summary>
        /// Greyed out color.
        /// </summary>
        public static readonly Color s_GreyedOutColor = s_NormalColor;

        /// <summary>
        /// The gameobject template this item represents.
        /// </summary>
        private GameObject m_GameObjectInstance;

        /// <summary>
        /// Item list of sprites.
        /// </summary>
        private List<tk2dSprite> m_CompSprites = new List<tk2dSprite>();

        /// <summary>
        /// Reference to the inventory item.
        /// </summary>
        private CCCInventoryCollection m_InventoryItem;

        /// <summary>
        /// Logic that controls the editor screen.
        /// </summary>
        private CCCGuiEditor m_Logic;

        /// <summary>
        /// TextBox containing the price of this item.
        /// </summary>
        private CGuiTextBox m_TBPrice;

        /// <summary>
        /// TextBox that displays the item count.
        /// </summary>
        private CGuiTextBox m_TBItemCount;

        /// <summary>
        /// TextBox that displays the item name.
        /// </summary>
        private CGuiTextBox m_TBItemName;

        /// <summary>
        /// Picture with this item to background.
        /// </summary>
        private CGuiImageSliced m_ImgItemCountBG;

        /// <summary>
        /// Picture with this item to background.
        /// </summary>
        private CGuiImageSliced m_ImgItemBG;

        /// <summary>
        /// Symbol for virtual currency.
        /// </summary>
        private CGuiImage m_ImgVC;

        /// <summary>
        /// Symbol for real currency.
        /// </summary>
        private CGuiImage m_ImgRC;

        /// <summary>
        /// Id of the loader instance.
        /// </summary>
        private int m_SlotId = -1;

        /// <summary>
        /// Flag for checking if item is available.
        /// </summary>
        private bool m_bAvailable;

        /// <summary>
        /// Flag to indicate whether sprites were visible last frame.
        /// </summary>
        private bool m_WasVisible = true;

        /// <summary>
        /// Holds the last known item count.
        /// </summary>
        private int m_LastItemCount = -1;

        /// <summary>
        /// Shader.
        /// </summary>
        private Shader s_Shader;

        /// <summary>
        /// Renderer.
        /// </summary>
        private Renderer m_BGRenderer;

        /// <summary>
        /// Circular shine code.
        /// </summary>
        private CCCCircularShineShaderHelper m_CircularShine;

        /// <summary>
        /// Level lock Textbox.
        /// </summary>
        private CGuiTextBox m_TBItemLocked;

        /// <summary>
        /// Component Info
        /// </summary>
        private int m_CompRequLevel = -1;

        /// <summary>
        /// Info for level check.
        /// </summary>
        private int m_LastPlayerLevel = -1;

        #endregion

        #region functions...

        /// <summary>
        /// Initialization function.
        /// </summary>
        /// <param name="_Logic">Logic that controls the match.</param>
        /// <param name="_Screen">Current screen.</param>
        /// <param name="_InventoryItem">Inventory item.</param>
        public void Init(CCCGuiEditor _Logic, CGuiScreen _Screen, CCCInventoryCollection _InventoryItem)
        {
            // Order matters: text boxes come before the currency symbols, which are children of
            // the price box; the background and preview must exist before CheckLevelRequirement,
            // which uses m_BGRenderer, m_TBItemLocked and the preview object.
            m_Logic = _Logic;
            m_InventoryItem = _InventoryItem;
            // This slot id is what OnBeginDrag passes to GetNextItemForEditor.
            m_SlotId = CGameManager.Instance.LocalPlayerSlot;

            CGuiButton btnDrag = CUnityUtils.FindScript<CGuiButton>(gameObject, "GuiButtonTrigger");
            if (btnDrag != null)
            {
                // The drag trigger's identifier is "BtnDrag" followed by the item's game object
                // name, which ties each drag event to its item.
                btnDrag.EventIdentifier = "BtnDrag" + m_InventoryItem.GameObjectName;
            }

            this.SetupBackgroundImage();
            this.SetupTextBoxes();
            m_ImgRC = CUnityUtils.FindScript<CGuiImage>(m_TBPrice.gameObject, "Image_Symbol_RC");
            m_ImgVC = CUnityUtils.FindScript<CGuiImage>(m_TBPrice.gameObject, "Image_Symbol_VC");
            this.SetupItemCount();
            this.UpdateItemCount();
            this.SetupComponentPreview(_InventoryItem, _Screen);
            // m_LastPlayerLevel starts at -1, so for any non-negative player level this first call
            // applies either the lock or the unlock visuals.
            this.CheckLevelRequirement();

            var tmp = m_InventoryItem as CCCInventoryComponentCollection;
            // Components of the Editor category hide and disable their info button.
            if (tmp != null && tmp.Component != null && tmp.Component.Category == ComponentCategory.Editor)
            {
                var btn = CUnityUtils.FindScript<CGuiButton>(this.gameObject, "GuiButton_Info");
                if (btn != null)
                {
                    btn.RenderActive = false;
                    btn.Enabled = false;
                }
            }
        }

        public void CheckLevelRequirement()
        {
            if (CGameManager.Instance != null)
            {
                // Work happens only when the level differs from the last one seen, so the
                // per-frame calls from ScreenUpdate usually do nothing.
                if (CGameManager.Instance.LocalPlayer.Level != m_LastPlayerLevel)
                {
                    m_LastPlayerLevel = CGameManager.Instance.LocalPlayer.Level;
                    int lvl = this.GetLevelRequirement();
                    // Available when requirement is at most the player level: with requirement 5,
                    // level 4 locks the item and shows 5 in the lock text; once the level reaches
                    // 5, the next call unlocks it.
                    if (lvl <= m_LastPlayerLevel)
                    {
                        m_bAvailable = true;
                        m_TBItemLocked.RenderActive = false;
                        m_TBItemLocked.Enabled = false;
                        m_TBPrice.RenderActive = true;
                        this.RestoreCrackShaderParameters();
                        // The unlocked branch sets _InactiveColorFactor to (1,1,1,0), and the
                        // locked branch sets (0,-1,-1,0).
                        m_BGRenderer.material.SetVector("_InactiveColorFactor", new Vector4(1.0f, 1.0f, 1.0f, 0.0f));
                        this.MakeBuffSilhuette(false);
                    }
                    else
                    {
                        m_bAvailable = false;
                        m_TBItemLocked.Start();
                        // The required level is passed as the lock text's parameter.
                        m_TBItemLocked.SetTextParameters(lvl);
                        m_TBItemLocked.RenderActive = true;
                        m_TBItemLocked.Enabled = true;
                        m_TBPrice.RenderActive = false;
                        this.ModifyCrackShaderParameters();
                        this.MakeBuffSilhuette(true);
                        m_BGRenderer.material.SetVector("_InactiveColorFactor", new Vector4(0.0f, -1.0f, -1.0f, 0.0f));
                    }
                }
            }
        }

        private void RestoreCrackShaderParameters()
        {
            // Only the first CCCComponent found on this object or its children is switched; if
            // there is none, nothing changes.
            var editorComp = this.GetComponentInChildren<CCCComponent>();
            if (editorComp != null)
            {
                editorComp.SetSilhouetteMode(false);
            }
        }

        private void ModifyCrackShaderParameters()
        {
            // Counterpart of RestoreCrackShaderParameters; turns silhouette mode on for the locked
            // state.
            var editorComp = this.GetComponentInChildren<CCCComponent>();
            if (editorComp != null)
            {
                editorComp.SetSilhouetteMode(true);
            }
        }

        private void SetupBackgroundImage()
        {
            if (s_Shader == null)
            {
                // The shine shader is looked up by name once per item, on the first setup.
                s_Shader = Shader.Find("dralavia/CircularShineShader");
            }

            m_ImgItemBG = CUnityUtils.FindScript<CGuiImageSliced>(gameObject, "SlicedImage_Container_EditorItem");
            // The shine helper is bound to the background image and advanced in every
            // ScreenPostUpdate.
            m_CircularShine = new CCCCircularShineShaderHelper(s_Shader, m_ImgItemBG);
            m_BGRenderer = m_ImgItemBG.GetComponent<Renderer>();
        }

        /// <summary>
        /// Setup item amount.
        /// </summary>
        private void SetupItemCount()
        {
            m_ImgItemCountBG = CUnityUtils.FindScript<CGuiImageSliced>(
                    gameObject,
                    "SlicedImage_Container_Itemcount_ItemContainer");

            // The count container starts hidden; UpdateItemCount shows it once a positive count is
            // seen.
            m_ImgItemCountBG.RenderActive = false;
            m_ImgItemCountBG.Enabled = false;
        }

        /// <summary>
        /// Setup a preview image in the gui instance for the component.
        /// or a buff image
        /// </summary>
        /// <param name="_InventoryItem">Item to display.</param>
        /// <param name="_Screen">Current screen.</param>
        private void SetupComponentPreview(CCCInventoryCollection _InventoryItem, CGuiScreen _Screen)
        {
            // Non-buff items get a full component built from the game object name and instantiated
            // through the fortress manager; buffs get their instance from the game manager.
            if (_InventoryItem.GeneralObjectCategory != GeneralobjectCategory.Buff)
            {
                // don't use the item as it is currently just a gameobjectname
                CCCFullComponent fullComp = CCCFortressManager.Instance.CreateFullComponent(_InventoryItem.GameObjectName);

                m_GameObjectInstance = CCCFortressManager.Instance.CreateComponent(fullComp, null, null, null, true, true, true, FortressType.LocalPlayer);
            }
            else
            {
                m_GameObjectInstance = CGameManager.GetBuffObjectInstance(_InventoryItem.GameObjectName);
            }

            var componentSetup = m_GameObjectInstance.GetComponent<CComponentSetup>();
            var sprites = m_GameObjectInstance.GetComponentsInChildren<tk2dSprite>();
            foreach (var sprite in sprites)
            {
                // For Starter components with a set EndDoubleSidedSprite, every sprite except that
                // one and any named "PlusLink" is hidden and left out of m_CompSprites, so the
                // visibility toggle never shows it again.
                if (componentSetup != null &&
                    componentSetup.ComponentCategory == ComponentCategory.Starter &&
                    sprite.gameObject != componentSetup.EndDoubleSidedSprite &&
                    sprite.gameObject.name != "PlusLink" &&
                    componentSetup.EndDoubleSidedSprite != null)
                {
                    // for preview purposes
                    sprite.gameObject.GetComponent<Renderer>().enabled = false;
                }
                else
                {
                    if (sprite != null && sprite.gameObject != null && sprite.gameObject.name.Contains("WookaKing"))
                    {
                        // Sprites whose name contains "WookaKing" are reset to unit scale for the
                        // preview.
                        sprite.transform.localScale = Vector3.one;
                    }
                    m_CompSprites.Add(sprite);
                }
            }

            // The preview takes the screen's layer, so the camera that renders this screen also
            // draws it.
            CUnityUtils.SetLayerRecursive(m_GameObjectInstance, _Screen.Layer);

            // The base offset is (0,16) at z -10; non-buffs add a center offset that depends on
            // the camera's orthographic size, which stays 0 without a screen.
            Vector3 newPosition = new Vector2(0.0f, 16.0f);
            newPosition.z = -10.0f;
            if (_InventoryItem.GeneralObjectCategory != GeneralobjectCategory.Buff)
            {
                float zoom = 0.0f;
                if (_Screen != null)
                {
                    Camera camera = _Screen.GetComponent<Camera>();
                    zoom = camera.orthographicSize;
                }

                newPosition += CCCFortressManager.Instance.GetComponentCenterPosition(m_GameObjectInstance, zoom, false);
            }

            // Parenting before setting localPosition makes the offset relative to this item, so
            // the preview moves with it.
            m_GameObjectInstance.transform.parent = this.transform;
            m_GameObjectInstance.transform.localPosition = newPosition;
        }

        /// <summary>
        /// Renders preview buff as silhuette.
        /// </summary>
        /// <param name="_EnableSilhuette">Flag for silhuette active / inactive.</param>
        private void MakeBuffSilhuette(bool _EnableSilhuette)
        {
            MakeBuffSilhuette(m_GameObjectInstance, _EnableSilhuette);
        }

        public static void MakeBuffSilhuette(GameObject _TargetObject, bool _EnableSilhuette)
        {
            if (_EnableSilhuette)
            {
                // Reading rend.material gives this renderer its own material instance, so the
                // sharedMaterial calls that follow change only this sprite.
                foreach (tk2dSprite sprite in _TargetObject.GetComponentsInChildren<tk2dSprite>())
                {
                    Renderer rend = sprite.GetComponent<Renderer>();
                    rend.material.shader = CCCComponent.CrackShaderPremul;
                    rend.sharedMaterial.SetTexture("_CrackTex", CCCComponent.WhiteTexture);
                    // A _Factor of one with a white crack texture, plus the fixed tint below,
                    // draws the sprite as a silhouette.
                    rend.sharedMaterial.SetVector("_Factor", Vector4.one);
                    Color col = new Color(194f / 255f, 0.63058823f, 160f / 255f, 1f);
                    sprite.color = col;
                    // _ColorOffset is cleared only for materials whose name contains "remul".
                    if (rend.sharedMaterial.name.Contains("remul"))
                    {
                        rend.sharedMaterial.SetColor("_ColorOffset", Color.black);
                    }
                }
            }
            else
            {
                foreach (tk2dSprite sprite in _TargetObject.GetComponentsInChildren<tk2dSprite>())
                {
                    Renderer rend = sprite.GetComponent<Renderer>();
                    rend.material.shader = CCCComponent.CrackShaderPremul;
                    rend.sharedMaterial.SetTexture("_CrackTex", CCCComponent.WhiteTexture);
                    // Unlocking keeps the crack shader but sets _Factor to zero and restores a
                    // white sprite color.
                    rend.sharedMaterial.SetVector("_Factor", Vector4.zero);
                    sprite.color = Color.white;
                }
            }
        }

        /// <summary>
        /// Button release event handling.
        /// </summary>
        /// <param name="_Button">Button the event was triggered by.</param>
        /// <param name="_eState">State of the button.</param>
        /// <param name="_EventIdentifier">Button event identifier.</param>
        public override void OnGuiButtonEvent(CGuiButton _Button, CStateObjects.EState _eState, string _EventIdentifier)
        {
            if (_EventIdentifier == "BtnItemInfo")
            {
                // The popup opens on the transition out of pressed: the incoming state is not
                // pressed while the button's current state still is.
                if (_eState != CStateObjects.EState.ePressed && _Button.m_eState == CStateObjects.EState.ePressed)
                {
                    if (m_Logic != null)
                    {
                        // open info panel
                        if (m_InventoryItem.GeneralObjectCategory == GeneralobjectCategory.Part || m_InventoryItem.GeneralObjectCategory == GeneralobjectCategory.Buff)
                        {
                            CCCInventoryComponentCollection collection = m_InventoryItem as CCCInventoryComponentCollection;
                            if (collection != null)
                            {
                                // Component collections pass their component, and other
                                // collections pass themselves; the flag tells the popup whether
                                // the player is still below the level requirement.
                                m_Logic.OpenInfoPopup(collection.Component, CGameManager.Instance.LocalPlayer.Level < this.GetLevelRequirement());
                            }
                            else if (m_InventoryItem != null)
                            {
                                m_Logic.OpenInfoPopup(m_InventoryItem, CGameManager.Instance.LocalPlayer.Level < this.GetLevelRequirement());
                            }
                        }
                    }
                }

                // Info events return here and never reach the base handler.
                return;
            }

            base.OnGuiButtonEvent(_Button, _eState, _EventIdentifier);
        }

        /// <summary>
        /// Drag component from inventory.
        /// </summary>
        /// <param name="_Button">Button the event was triggered by.</param>
        /// <param name="_EventIdentifier">Event indentifier.</param>
        protected override void OnBeginDrag(CGuiButton _Button, string _EventIdentifier)
        {
            // Locked items and entries without a collection cannot be dragged.
            if (m_InventoryItem == null || !m_bAvailable)
            {
                return;
            }

            bool bIsDisabledInEditor;
            // The collection supplies its next item for this player slot, or null when there is
            // none; the out flag marks items that are only informational in the editor.
            CCCBaseInventoryItem item = m_InventoryItem.GetNextItemForEditor(m_SlotId, out bIsDisabledInEditor);
            bool bWasBuyAction = false;
            if (item == null)
            {
                // try to buy a new item
                CCCEditableComponent comp = CCCEditableComponent.Manager.GetById(m_InventoryItem.StaticId);
                // Creating a new item is allowed with the right mouse button held while running in
                // the Unity editor, or for defense and weapon categories, non-Part collections or
                // Editor-category components; any other Part only logs a warning.
                if ((Input.GetMouseButton(1) && CDralaviaAppInfo.IsInEditor()) || ((comp != null && comp.Base != null && (CCCFortressEditorManager.IsDefenseCategory(comp.Base.Category)
                     || CCCFortressEditorManager.IsWeaponCategory(comp.Base.Category)))
                     || m_InventoryItem.GeneralObjectCategory != GeneralobjectCategory.Part
                     || (comp != null && comp.Base != null && comp.Base.Category == ComponentCategory.Editor)))
                {
                    bool preventDrag = false;
                    // Treasure and weapon rooms are limited to one each: if one is already placed,
                    // an info popup is shown and the drag is cancelled.
                    if (comp != null && comp.Base != null && comp.Base.Category == ComponentCategory.Treasure_Room && CCCFortressEditorManager.Instance.GetComponentCategoryCount(ComponentCategory.Treasure_Room) >= 1)
                    {
                        preventDrag = true;
                        CCCPopupRequester.ShowInfo("TreasureRoomUsed", CDralaviaLocaManager.GetInstance().Get(78), CDralaviaLocaManager.GetInstance().Get(79));
                        CDralaviaDebug.LogWarning("already treasure room used");
                    }
                    else if (comp != null && comp.Base != null && comp.Base.Category == ComponentCategory.Weapon_Room && CCCFortressEditorManager.Instance.GetComponentCategoryCount(ComponentCategory.Weapon_Room) >= 1)
                    {
                        preventDrag = true;
                        CCCPopupRequester.ShowInfo("WeaponRoomUsed", CDralaviaLocaManager.GetInstance().Get(78), CDralaviaLocaManager.GetInstance().Get(79));
                        CDralaviaDebug.LogWarning("already weapon room used");
                    }

                    // A new item is added only when no room limit blocked it and
                    // ContemplateBuyItem succeeded.
                    if (!preventDrag && this.ContemplateBuyItem(m_InventoryItem, out item))
                    {
                        CCCFortressEditorManager.Instance.isDrag = true;
                        this.AddItem(item);
                        bWasBuyAction = true;
                    }
                }
                else
                {
                    CDralaviaDebug.LogWarning("already all components used");
                }
            }
            else
            {
                if (bIsDisabledInEditor)
                {
                    // item is just informational
                    return;
                }

                // item available. put it in the editor now.
                CCCFortressEditorManager.Instance.isDrag = true;
                this.AddItem(item);
            }

            // Only the creation path notifies the editor logic, fires the "#BEGIN_DRAG#" tutorial
            // trigger and refreshes the count; dragging an existing item does none of these.
            if (bWasBuyAction)
            {
                m_Logic?.OnBeginDrag(true);
                CCCTutorialManager.ActivateTrigger("#BEGIN_DRAG#");
                this.UpdateItemCount();
            }
        }

        /// <summary>
        /// Add a new inventory item to the Gui editor.
        /// </summary>
        /// <param name="_item">Item to add.</param>
        private void AddItem(CCCBaseInventoryItem _item)
        {
            // The created editor object becomes the manager's selected object, which is what the
            // drag then moves.
            CCCFortressEditorBase editorObject = CCCFortressEditorManager.Instance.CreateInventoryItem(_item);
            CCCFortressEditorManager.Instance.SelectedGeneralObjectScript = editorObject;
        }

        /// <summary>
        /// Buys a new component to display in the gui editor
        /// </summary>
        /// <param name="_collection">Shopitem.</param>
        /// <param name="_item">Resulting item.</param>
        /// <returns>T / F.</returns>
        private bool ContemplateBuyItem(CCCInventoryCollection _collection, out CCCBaseInventoryItem _item)
        {
            // Part collections yield a player component, and every other category yields a player
            // buff.
            if (_collection.GeneralObjectCategory == GeneralobjectCategory.Part)
            {
                _item = new CCCBasePlayerComponent();
            }
            else
            {
                _item = new CCCBasePlayerBuff();
            }

            // Id is -1 and StaticId is copied from the collection; the method returns true in
            // every case.
            _item.Id = -1;
            _item.StaticId = _collection.StaticId;

            return true;
        }

        /// <summary>
        /// Update screen.
        /// </summary>
        public override void ScreenUpdate()
        {
            base.ScreenUpdate();
            // The count refresh and the lock check run on every screen update and act only when
            // their values change.
            this.UpdateItemCount();
            this.CheckLevelRequirement();
        }

        /// <summary>
        /// Post screen update function.
        /// </summary>
        /// <param name="_Parent">Parent element</param>
        public override void ScreenPostUpdate(CGuiElement _Parent)
        {
            base.ScreenPostUpdate(_Parent);

            if (m_CircularShine != null)
            {
                // The shine is advanced every frame using this item's world position and the frame
                // delta.
                m_CircularShine.UpdateShader(this.transform.position, CUtils.DeltaTime);
            }

            bool isVisible = this.IsVisible();
            // Renderers are toggled only when visibility changes; m_WasVisible starts true because
            // the preview sprites start enabled.
            if (isVisible != m_WasVisible)
            {
                foreach (var sprite in m_CompSprites)
                {
                    sprite.GetComponent<Renderer>().enabled = isVisible;
                }

                m_WasVisible = isVisible;
            }
        }

        /// <summary>
        /// Initialize component from player inventory.
        /// </summary>
        /// <param name="_basePlayerComponent">Player information.</param>
        protected void InitEditorComponent(CCCBasePlayerComponent _basePlayerComponent)
        {
            List<CCCFullComponent> fullPlayerComponents = CCCPlayerComponentManager.Instance.GetPlayerInventory();
            CCCFullComponent fullComponent = null;

            // A linear search by PlayerComponentId; if no entry matches, fullComponent stays null
            // and is still passed to CreateFortressComponent.
            foreach (CCCFullComponent component in fullPlayerComponents)
            {
                if (component.PlayerComponentId == _basePlayerComponent.Id)
                {
                    fullComponent = component;
                    break;
                }
            }

            CCCFortressEditorObject fortressEditorObject = CCCFortressEditorManager.Instance.CreateFortressComponent(fullComponent, FortressType.LocalPlayer);

            CCCFortressEditorManager.Instance.SelectedObjectScript = (CCCFortressEditorObjectMovable)fortressEditorObject;
        }

        /// <summary>
        /// Updates information about component price.
        /// </summary>
        public void UpdatePriceTextBoxes()
        {
            if (m_InventoryItem != null && m_InventoryItem.ShopItem != null && CGameManager.Instance != null)
            {
                CCCBasePlayer basePlayer = CGameManager.Instance.LocalPlayer;
                // A positive in-game cost shows with the virtual currency symbol; otherwise the
                // premium cost shows with the real currency symbol, so IngameCost 0 and
                // PremiumCost 20 display "20" with the RC symbol.
                if (m_InventoryItem.ShopItem.IngameCost > 0)
                {
                    m_TBPrice.Text = m_InventoryItem.ShopItem.IngameCost.ToString();
                    m_ImgVC.RenderActive = true;
                    m_ImgRC.RenderActive = false;
                }
                else
                {
                    m_TBPrice.Text = m_InventoryItem.ShopItem.PremiumCost.ToString();
                    m_ImgVC.RenderActive = false;
                    m_ImgRC.RenderActive = true;
                }
            }
        }

        /// <summary>
        /// Quick & dirty workaround. Sets up all TextBoxes
        /// </summary>
        private void SetupTextBoxes()
        {
            this.m_TBPrice = CUnityUtils.FindScript<CGuiTextBox>(this.gameObject, "GuiTextBox_Price");
            this.m_TBItemLocked = CUnityUtils.FindScript<CGuiTextBox>(this.gameObject, "GuiTextBox_ItemLocked");
            this.m_TBItemCount = CUnityUtils.FindScript<CGuiTextBox>(this.gameObject, "GuiTextBox_ItemCount_Decoration");
            this.m_TBItemName = CUnityUtils.FindScript<CGuiTextBox>(this.gameObject, "GuiTextBox_Itemdescription");
            // The name box is given the global black text material and the localized text for the
            // shop item's SpecialTextId, so m_InventoryItem must be set first.
            this.m_TBItemName.GetComponent<Renderer>().material = CCCGlobalMaterials.BlackTextMaterial;

            this.m_TBItemName.Text = CDralaviaLocaManager.GetInstance().Get(m_InventoryItem.ShopItem.SpecialTextId);
        }

        /// <summary>
        /// Update amount of items.
        /// </summary>
        private void UpdateItemCount()
        {
            if (m_InventoryItem != null)
            {
                // Unless debug info is on, counts for non-buff items are shown only for
                // Editor-category components or collections that have no component.
                if (!CCCGlobals.bGeneralShowDebugInfos &&
                    m_InventoryItem.ShopItem.GeneralObjectCategory != GeneralobjectCategory.Buff)
                {
                    var tmp = m_InventoryItem as CCCInventoryComponentCollection;
                    if (tmp != null && tmp.Component != null && tmp.Component.Category != ComponentCategory.Editor)
                    {
                        return;
                    }
                }

                // The text and container update only when the count changes; the initial -1 forces
                // the first update. A count of 3 shows "3" with its container, and 0 hides the
                // container.
                int itemCount = m_InventoryItem.CountOkNotInUse();
                if (itemCount != m_LastItemCount)
                {
                    m_TBItemCount.Text = itemCount.ToString();
                    m_LastItemCount = itemCount;

                    if (itemCount > 0)
                    {
                        m_ImgItemCountBG.RenderActive = true;
                        m_ImgItemCountBG.Enabled = true;
                    }
                    else
                    {
                        m_ImgItemCountBG.RenderActive = false;
                        m_ImgItemCountBG.Enabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the Level requirement of the item.
        /// </summary>
        /// <returns>The level logic.</returns>
        private int GetLevelRequirement()
        {
            if (m_InventoryItem != null)
            {
                // m_CompRequLevel caches the requirement: -1 means not yet read, component
                // collections cache their component's RequiredLevel, and other collections cache
                // -2.
                if (m_CompRequLevel == -1 && m_InventoryItem is CCCInventoryComponentCollection)
                {
                    CCCEditableComponent comp = CCCEditableComponent.Manager.GetById(m_InventoryItem.StaticId);
                    m_CompRequLevel = comp.RequiredLevel;
                }
                else if (m_CompRequLevel == -1)
                {
                    m_CompRequLevel = -2;
                }

                // Any negative cached value, including -2, falls back to the shop item's
                // RequiredLevel, or 0 without a shop item.
                if (m_CompRequLevel >= 0)
                {
                    return m_CompRequLevel;
                }
               
                return m_InventoryItem.ShopItem != null ? m_InventoryItem.ShopItem.RequiredLevel : 0;
            }

            return 0;
        }

        /// <summary>
        /// Determines whether the mouse was moved in a certain way.
        /// </summary>
        /// <param name="_vLastPos">Last recorded position.</param>
        /// <param name="_vCurrentPos">Current position.</param>
        /// <returns>Whether the mouse was moved.</returns>
        public override bool CheckMousePos(Vector3 _vLastPos, Vector3 _vCurrentPos)
        {
            Vector3 vDiff = _vLastPos - _vCurrentPos;
            // Movement counts only above a squared length of 0.003, about 0.055 units, and only
            // when it is mainly upward: current y minus last y must exceed half the horizontal
            // change.
            if (vDiff.sqrMagnitude > 0.003f)
            {
                float fFacUp = -vDiff.y;
                // From last (0,0) to current (0.03,0.06): diff is (-0.03,-0.06), the squared
                // length is 0.0045, and the upward amount 0.06 exceeds 0.015, so this returns
                // true.
                if (fFacUp > Mathf.Abs(vDiff.x) * 0.5f)
                {
                    return true;
                }
            }

            return false;
        }

        #endregion
    }
}
