using System.Collections.Generic;
using UnityEngine;

internal class CCCPopupPayment : CEnableableMenu
{
	#region MembersAndProperties
	  //-------------------------------------------------------------
    private CCCPopupSpecialOfferCounter m_counterLogic = null;
    //-------------------------------------------------------------
    private static bool s_LogicStartedFlag;
    /// <summary>
    /// Seconds left before the package buttons are forced back to active; a value above zero means
    /// the countdown is running, SetButtonsState(INACTIVE) sets it to 2 and OnUpdate parks it at -1
    /// after re-enabling.
    /// </summary>
    private float m_fButtonDeactivateTimer;
    /// <summary>
    /// Six slots, one for each of BtnProduct00 to BtnProduct05 and GUIElement_Product_00 to _05;
    /// entries stay null until CreatePaymentPackages runs, which is why OnUpdate null-checks each
    /// one.
    /// </summary>
    private CPaymentItem[] m_PaymentItems = new CPaymentItem[6];
    #endregion MembersAndProperties


    #region PublicMethods
    //--------------------------------------------------------------
    /// <summary>
    /// ctor
    /// </summary>
    public CCCPopupPayment()
        : base()
    {
        GuiScene = "Scn_Payment";
    }


    #region CLogic
    //--------------------------------------------------------------
    public override void OnStart()
    {
        base.OnStart();

        CGoogleAnalyticsManager.LogScreen("DiamondStore");

        CCCPaymentHandler.Instance.CheckConsumableProducts();

        s_LogicStartedFlag = true;

        CCCMenuBackground.ShowLogo(false);        

        // Slots are not built here but in OnInitPaymentData, once the manager invokes it with its
        // refreshed data.
        CCCIxtaNoPaymentManager.Instance.RefreshData(OnInitPaymentData);
    }

    //--------------------------------------------------------------
    /// <param name="_Manager"></param>
    private void OnInitPaymentData(CCCIxtaNoPaymentManager _Manager)
    {
        // Without this guard a callback arriving after OnEnd would rebuild the slots and add a
        // counter logic that no OnEnd would ever remove.
        if (!s_LogicStartedFlag)
        {
            return;
        }

        List<CCCIxtaNoOffer> offers = _Manager.GetCurrentOffers(true);
        CreatePaymentPackages(offers);
        CDralaviaDebug.Log("NumOffers: " + offers.Count);
    }
    //--------------------------------------------------------------
    /// <param name="_Button"></param>
    /// <param name="_EventIdentifier"></param>
    public override void OnGuiButtonReleased(CGuiButton _Button, string _EventIdentifier)
    {
        // Back closes the popup even while a purchase is pending, because it is handled before the
        // pending check.
        if (_EventIdentifier.Equals("BtnBack"))
        {
            CLogicManager.Instance.RemoveLogic(this);
            return;
        }

        // Every other button is ignored while a stored purchase exists or a store request is
        // running.
        if (CheckPurchasePending())
        {
            return;
        }

        string productId = string.Empty;
        // Maps the event id to a slot, e.g. "BtnProduct03" gives i = 3 and the product id of
        // m_PaymentItems[3]; an unmatched id leaves productId empty, so a purchase then only goes
        // ahead if some product id is also empty.
        for (int i = 0; i < 6; ++i)
        {
            if (_EventIdentifier.Equals("BtnProduct0" + i))
            {
                productId = m_PaymentItems[i].Product.ProductId;
                CDralaviaDebug.Log("try purchase: " + productId);
                break;
            }
        }

        CProduct productToPurchase = null;
        // CreatePaymentPackages has already written the offer ids into these entries, so this
        // lookup matches the server ids the slots display.
        List<CProduct> products = CCCLoginManager.Instance.GetStaticProducts();

        foreach (CProduct product in products)
        {
            if (product.ProductId.Equals(productId))
            {
                productToPurchase = product;
                break;
            }
        }

        // A purchase needs both a static product (coins, price, text) and a store product with the
        // same identifier; if either is missing the release does nothing.
        if (productToPurchase != null && CPaymentManager.Instance != null)
        {
            List<CPaymentProduct> paymentProducts = CPaymentManager.Instance.GetProducts();
            if (paymentProducts != null)
            {
                foreach (CPaymentProduct paymentProduct in paymentProducts)
                {
                    if (paymentProduct.Identifier == productId)
                    {
                        // Timeouts are switched off under the "Payment" key for the whole store
                        // flow and only switched back on in OnEnd.
                        CConnectionManager.Instance.EnableTimeouts(false, "Payment");

                        // Besides disabling the buttons this arms the two-second timer, so
                        // OnUpdate can re-enable them even if no store callback arrives.
                        SetButtonsState(CStateObjects.EState.STATE_INACTIVE);

                        // The purchase is stored with the manager before the store call, with
                        // empty transaction id and receipt; while the manager holds a current
                        // purchase, CheckPurchasePending blocks every further purchase.
                        CCCPurchase purchaseObj = new CCCPurchase();
                        purchaseObj.m_Coins = productToPurchase.PremiumCoins;
                        purchaseObj.m_ProductId = productId;
                        purchaseObj.m_TransactionId = string.Empty;
                        purchaseObj.m_Price = productToPurchase.CashValue;
                        purchaseObj.m_TextLocaId = productToPurchase.TextLocaId;
                        purchaseObj.m_Base64EncodedTransactionReceipt = string.Empty;
                        CCCIxtaNoPaymentManager.Instance.SetCurrentPurchase(purchaseObj);
                        CDralaviaDebug.Log("purchase case: create purchaseObj");

                        if (CCCPaymentHandler.Instance != null)
                        {
                            // Enabled rather than Active, so OnUpdate's pending recheck is still
                            // allowed to run.
                            CCCPaymentHandler.Instance.RetryPurchaseStatus = RetryPurchaseStatus.Enabled;
                        }

                        CPaymentManager.Instance.PurchaseProduct(paymentProduct);

                        break;
                    }
                }
            }
        }
    }
    //--------------------------------------------------------------
    /// <summary>
    /// 
    /// </summary>
    /// <returns>new purchase required</returns>
    private bool CheckPurchasePending()
    {
        // Returns true when a new purchase must be blocked: first when the manager still holds a
        // current purchase, which also logs a KPI warning and asks the handler to recheck
        // consumables, and otherwise when the store reports an active purchase request.
        CDralaviaDebug.Log("CheckPurchasePending");
        CCCPurchase purchase = CCCIxtaNoPaymentManager.Instance.GetCurrentPurchase();
        if (purchase != null)
        {
            CDralaviaDebug.Log("purchase case: purchase not finished!!!");

            if (CCCKPIManager.Instance != null)
            {
                CCCKPIManager.Instance.AddError(CGameManager.Instance.LocalPlayer,
                                                CCCAppInfo.BundleIdentifier,
                                                CCCAppInfo.BuildNumber,
                                                CCCAppInfo.Version,
                                                "Warning Code 0x400 (purchase not finished)");
            }

            CCCPaymentHandler.Instance.CheckConsumableProducts(true);
            return true;
        }
        else
        {
            CDralaviaDebug.Log("CheckPurchasePending: savedPurchase is null");
        }

        // This second case blocks without logging a KPI warning or rechecking consumables.
        if (CPaymentManager.Instance != null && CPaymentManager.Instance.ActiveRequestPurchase)
        {
            CDralaviaDebug.Log("purchase case: purchase in action!!!");
            return true;
        }

        return false;
    }
    //--------------------------------------------------------------
    /// <param name="_offers"></param>
    private void CreatePaymentPackages(List<CCCIxtaNoOffer> _offers)
    {
        // With no offers nothing is built, so every slot stays null and no counter logic is added.
        if (_offers == null || _offers.Count <= 0)
        {
            return;
        }

        // Stays null when the payment manager is missing; then no formatted prices are set and
        // Init falls back to the raw value or "-".
        List<CPaymentProduct> paymentProducts = null;
        if (CPaymentManager.Instance != null)
        {
            paymentProducts = CPaymentManager.Instance.GetProducts();
        }
        else
        {
            CDralaviaDebug.LogWarning("valid payment packages check: payment manager is null");
        }

        // Indexed directly by slot number 0 to 5 below, so this list must hold at least six
        // entries.
        List<CProduct> staticProducts = CCCLoginManager.Instance.GetStaticProducts();
        CCCIxtaNoEvent eventInstance = null;

        // build the packages and load their data from login products and
        // from the offers
        for (int i = 0; i < m_PaymentItems.Length; ++i)
        {
            if (i < m_PaymentItems.Length)
            {
                // Every slot is rebuilt from its scene element on each call, whether or not an
                // offer exists for it.
                m_PaymentItems[i] = new CPaymentItem(FindElement("GUIElement_Product_0" + i));
                CCCIxtaNoOffer offer = null;
                if (i < _offers.Count)  //if we have an offer we setup known stuff from our server
                {
                    offer = _offers[i];
                    // Offer i overwrites price, premium coins and product id of static product i,
                    // the values Init displays and OnGuiButtonReleased later searches by.
                    staticProducts[i].CashValue = _offers[i].m_Price;
                    staticProducts[i].PremiumCoins = _offers[i].m_PremiumValue;
                    staticProducts[i].ProductId = _offers[i].m_ProductIdentifier;

                    //search for a fitting store product of the paymentManager
                    if (paymentProducts != null)
                    {
                        CPaymentProduct paymentProduct = null;
                        // The loop has no break, so if several store products share the id the
                        // last one wins.
                        foreach (CPaymentProduct tempPaymentProduct in paymentProducts)
                        {
                            if (tempPaymentProduct.Identifier == staticProducts[i].ProductId)
                            {
                                paymentProduct = tempPaymentProduct;
                            }
                        }

                        if (paymentProduct != null)
                        {
                            // Only set on a match; otherwise the entry keeps whatever
                            // FormattedPrice it already had, and Init falls back only when it is
                            // empty.
                            staticProducts[i].FormattedPrice = paymentProduct.FormattedPrice;
                        }
                        else
                        {
                            CDralaviaDebug.LogError("pid not exists: " + staticProducts[i].ProductId);
                        }
                    }

                    // The first offer for which GetEventForOffer returns non-null supplies the
                    // event; later offers are not queried.
                    if (eventInstance == null)
                    {
                        eventInstance = CCCIxtaNoPaymentManager.Instance.GetEventForOffer(offer);
                    }
                }

                //and init all data.. if we have no offer the item is hidden.
                m_PaymentItems[i].Init(staticProducts[i], offer);
            }
        }


        // At most one counter logic is added per build, and it is kept in m_counterLogic so OnEnd
        // can remove it.
        if (eventInstance != null)
        {
            CCCPopupSpecialOfferCounterParams counterParams = new CCCPopupSpecialOfferCounterParams(eventInstance);
            m_counterLogic = CLogicManager.Instance.AddLogic<CCCPopupSpecialOfferCounter>(counterParams);
        }
    }
    //--------------------------------------------------------------
    public override void OnEnd()
    {
        base.OnEnd();

        // Cleared first so any refresh callback still outstanding is ignored from here on.
        s_LogicStartedFlag = false;

        //reactivate Connection timeouts again
        CConnectionManager.Instance.EnableTimeouts(true, "Payment");

        //restore payment button
        CCCMenuPlayerInfoLogic infoLogic = CLogicManager.Instance.GetLogic<CCCMenuPlayerInfoLogic>();
        if (infoLogic != null)
        {
            infoLogic.ToggleVisibilityPaymentButton(true);
        }

        // The time scale is only reset when a match manager exists and the mode is not synchronous
        // online multiplayer.
        if (CCCMatchManager.Instance != null && CGameManager.MatchModus != MatchType.SyncOnlineMultiplayer)
        {
            if (Time.timeScale != 1.0f)
            {
                Time.timeScale = 1.0f;
            }
        }


        if (m_counterLogic != null)
        {
            CLogicManager.Instance.RemoveLogic(m_counterLogic);
        }
    }
    #endregion //CLogic
   
    #region CCCPopupPayment
    //----------------------------------------------------------------------
    /// <param name="_state"></param>
    protected void SetButtonsState(CStateObjects.EState _state)
    {
        // Only INACTIVE arms the timer; ACTIVE leaves it as it is, and OnUpdate parks it at -1
        // itself.
        if (_state == CStateObjects.EState.STATE_INACTIVE)
        {
            m_fButtonDeactivateTimer = 2.0f;
        }

        if (m_PaymentItems != null)
        {
            foreach (CPaymentItem paymentItem in m_PaymentItems)
            {
                paymentItem.SetButtonState(_state);
            }
        }
        CDralaviaDebug.Log("Button State: " + _state.ToString());
    }

    #endregion //CCCPopupPayment
    #endregion //Methods

    //----------------------------------------------------------------------
    public override void OnUpdate()
    {
        base.OnUpdate();

        // Example: the timer is set to 2; with 0.5 s frames the buttons come back on the fourth
        // frame, or on the first frame already if the store reports no active purchase request.
        if (m_fButtonDeactivateTimer > 0)
        {
            m_fButtonDeactivateTimer -= CUtils.DeltaTime;
            if (m_fButtonDeactivateTimer <= 0 || (CPaymentManager.Instance != null && !CPaymentManager.Instance.ActiveRequestPurchase))
            {
                SetButtonsState(CStateObjects.EState.STATE_ACTIVE);
                // Stops the countdown until the next SetButtonsState(INACTIVE).
                m_fButtonDeactivateTimer = -1.0f;
            }
        }

        float deltaTime = CUtils.DeltaTime;
        // Advances the background shine of each built slot.
        for (int i = 0; i < m_PaymentItems.Length; ++i)
        {
            if (m_PaymentItems[i] != null)
            {
                m_PaymentItems[i].Update(deltaTime);
            }
        }

        // Runs once per raised flag and only when the store is idle and no retry is active; if
        // these conditions are never met the flag stays set and the test repeats every frame.
        if (CCCPaymentHandler.Instance.CheckPurchasePending && 
            CPaymentManager.Instance != null && 
            CPaymentManager.Instance.GetState() == CPaymentManager.EState.IDLE &&
            CCCPaymentHandler.Instance.RetryPurchaseStatus != RetryPurchaseStatus.Active)
        {
            CDralaviaDebug.Log("Update CheckPurchasePending");
            //the if is hack, because i don't know why the CPaymentManager is in IDLE
            //state in several cases like after succesfull buy.
            //otherwise some buttons (esp. fortress button) stays
            //in inactive mode...
            CheckPurchasePending();
            // Cleared after the check so it runs once per focus regain.
            CCCPaymentHandler.Instance.CheckPurchasePending = false;
        }
    }

    //--------------------------------------------------------------
    /// <param name="_Focus"></param>
    internal override void OnLateApplicationFocusChanged(bool _Focus)
	{
		base.OnLateApplicationFocusChanged(_Focus);
		if(_Focus)
		{
            CDralaviaDebug.Log("CCCPopupPayment: OnLateApplicationFocusChanged");
            // Only sets the handler flag; the check itself runs later in OnUpdate under its
            // store-state conditions.
            CCCPaymentHandler.Instance.CheckPurchasePending = true; //trigger CheckPurchasePending
		}
	}

    #region CPaymentItem
    //----------------------------------------------------------------------------------
    public class CPaymentItem
    {
        /// <summary>
        /// Child widgets of one package slot, all looked up by name under the root element in the
        /// constructor.
        /// </summary>
        private CGuiElement     m_RootElement;
        private CGuiButton      m_GuiButton;
        private CGuiTextBox     m_TBTitle;
        private CGuiTextBox     m_TBSubTitle;
        private CGuiImage       m_ImgSpecial;
        private CGuiImage       m_ImgProduct;
        private CGuiTextBox     m_TCPrice;
        /// <summary>
        /// Only assigned by Init for a slot that has an offer; a hidden slot keeps null here.
        /// </summary>
        private CProduct        m_Product;
        private CGuiImage       m_ImgBG;

        private CGuiImage               m_ImgSaleBanderole;
        private CGuiTextBox             m_TBSaleBanderole;
        private CGuiImage               m_ImgSaleProductPrice;
        private CGuiTextBox             m_TBSaleNormalProductPrice;
        private CGuiElement             m_GuiSaleNewProductPremiumValue;
        private CGuiTextBox             m_TBSaleNewProductPremiumValue;
        /// <summary>
        /// Drives the shine shader on the slot background each Update.
        /// </summary>
        private CCCCircularShineShaderHelper m_CircularShine;

        //--------------------------------------------------------------
        /// <param name="_Element"></param>
        public CPaymentItem(CGuiElement _Element)
        {
            m_RootElement = _Element;
            // May be null; SetButtonState then does nothing.
            m_GuiButton = m_RootElement.GetComponent<CGuiButton>();

            m_TBTitle = CUnityUtils.FindScript<CGuiTextBox>(m_RootElement.gameObject, "GuiTextbox_ProductName");
            m_TBTitle.gameObject.GetComponent<Renderer>().material = CCCGlobalMaterials.BlackTextMaterial;
            
            m_TBSubTitle = CUnityUtils.FindScript<CGuiTextBox>(m_RootElement.gameObject, "GuiTextBox_RCPrice");
            m_TCPrice = CUnityUtils.FindScript<CGuiTextBox>(m_RootElement.gameObject, "GuiTextbox_ProductPrice");
            GameObject productSymbol = CUnityUtils.FindGameObjectRelaxed(m_RootElement.gameObject, "GUIImage_Symbol_PaymentDiamonds");
            m_ImgProduct = productSymbol.GetComponent<CGuiImage>();

            m_ImgSaleBanderole = CUnityUtils.FindScript<CGuiImage>(m_RootElement.gameObject, "GUIImage_addon_Banderole");
            // The banner text is searched under the banner image, not under the root.
            m_TBSaleBanderole = CUnityUtils.FindScript<CGuiTextBox>(m_ImgSaleBanderole.gameObject, "GuiTextBox_PercentageOff");
            m_TBSaleNormalProductPrice = CUnityUtils.FindScript<CGuiTextBox>(m_RootElement.gameObject, "GuiTextbox_ProductPrice_Special");
            m_ImgSaleProductPrice = CUnityUtils.FindScript<CGuiImageSliced>(m_TBSaleNormalProductPrice.gameObject, "GuiImageSliced_Color_Black");

            m_GuiSaleNewProductPremiumValue = CUnityUtils.FindScript<CGuiElement>(m_RootElement.gameObject, "GUIELEMENT_NewRC");
            // The new-coins text is searched under the GUIELEMENT_NewRC element, not under the
            // root.
            m_TBSaleNewProductPremiumValue = CUnityUtils.FindScript<CGuiTextBox>(m_GuiSaleNewProductPremiumValue.gameObject, "GuiTextBox_RCPrice_NEW");

			// Runs last because it needs m_RootElement already assigned.
			SetupBackgroundImage();
        }

        //-------------------------------------------------------------
        public CProduct Product
        {
            get
            {
                return m_Product;
            }
        }
        //--------------------------------------------------------------
        /// <param name="_Product"></param>
        public void Init(CProduct _Product, CCCIxtaNoOffer _Offer)
        {
            // A slot without an offer is hidden and disabled and keeps its product unset.
            if (_Offer == null)
            {
                m_RootElement.RenderActive = false;
                m_RootElement.Enabled = false;
                return;
            }

            m_RootElement.RenderActive = true;
            m_RootElement.Enabled = true;

            m_Product = _Product;
            m_TBTitle.LocaId = _Product.TextLocaId;
            m_TBSubTitle.Text = _Product.PremiumCoins.ToString();
            // Price text fallback order: the store's formatted price, then in the editor the raw
            // cash value, otherwise "-".
            if (_Product.FormattedPrice != string.Empty)
            {
                m_TCPrice.Text = _Product.FormattedPrice;
            }
            else
            {
                if (CDralaviaAppInfo.IsInEditor())
                {
                    m_TCPrice.Text = _Product.CashValue.ToString(); //for debugging..
                }
                else
                {
                    m_TCPrice.Text = "-";
                }
                CDralaviaDebug.LogWarning("price not check");
            }

            CDralaviaDebug.Log("Offer Data: " + _Offer.m_Price.ToString() + _Offer.m_Currency + "; FormattedPrice" + _Product.FormattedPrice);

            // A default offer means this offer is a variant of it, so the sale banner and the old
            // values are shown.
            if (_Offer.m_DefaultOffer != null)
            {

                int percent = 0;
                // A price difference takes precedence: percent = (price / default price - 1) *
                // 100, truncated toward zero; premium values are compared only when prices are
                // equal, and percent stays 0 when both match.
                if (_Offer.m_Price != _Offer.m_DefaultOffer.m_Price)
                {
                    percent = (int)((_Offer.m_Price / _Offer.m_DefaultOffer.m_Price - 1.0f) * 100);
                }
                else if(_Offer.m_PremiumValue != _Offer.m_DefaultOffer.m_PremiumValue)
                {
                    // Example: 120 coins against a default of 100 gives (int)(1.2 * 100) - 100 =
                    // 20, shown as "+20%".
                    percent = (int)(((float)_Offer.m_PremiumValue / (float)_Offer.m_DefaultOffer.m_PremiumValue) * 100) - 100;
                }

                if (m_ImgSaleBanderole != null)
                {
                    string percentStr = percent.ToString();
                    // Negative values already carry their "-" sign, so only positive ones get a
                    // "+".
                    if (percent > 0)
                    {
                        percentStr = "+" + percentStr;
                    }

                    m_TBSaleBanderole.Text = percentStr + "%";
                }

                // A price change shows the default price as the normal price; failing that, a
                // premium change shows the default coins in the subtitle and the current coins in
                // the new-value element.
                if (m_TBSaleNormalProductPrice != null && _Offer.m_Price != _Offer.m_DefaultOffer.m_Price)
                {
                    m_TBSaleNormalProductPrice.Text = _Offer.m_DefaultOffer.m_Price.ToString();
                }
                else if (m_GuiSaleNewProductPremiumValue != null && m_TBSaleNewProductPremiumValue != null && _Offer.m_PremiumValue != _Offer.m_DefaultOffer.m_PremiumValue)
                {
                    m_TBSubTitle.Text = _Offer.m_DefaultOffer.m_PremiumValue.ToString();
                    // Sets the component's enabled flag as well as RenderActive and Enabled.
                    m_GuiSaleNewProductPremiumValue.enabled = true;
                    m_GuiSaleNewProductPremiumValue.RenderActive = true;
                    m_GuiSaleNewProductPremiumValue.Enabled = true;
                    m_TBSaleNewProductPremiumValue.Text = _Product.PremiumCoins.ToString();

                    // For a premium-only change the normal-price text and its black image are
                    // hidden.
                    if (m_TBSaleNormalProductPrice != null)
                    {
                        m_TBSaleNormalProductPrice.RenderActive = false;
                        m_TBSaleNormalProductPrice.Enabled = false;
                        m_ImgSaleProductPrice.RenderActive = false;
                        m_ImgSaleProductPrice.Enabled = false;
                    }
                }
            }
            else //no limitedTimeOffer
            {
                // Without a default offer the banner and normal-price elements are hidden; the
                // new-value element is not touched here.
                if (m_ImgSaleBanderole != null)
                {
                    m_ImgSaleBanderole.RenderActive = false;
                    m_ImgSaleBanderole.Enabled = false;
                    m_TBSaleBanderole.RenderActive = false;
                    m_TBSaleBanderole.Enabled = false;
                }

                if (m_TBSaleNormalProductPrice != null)
                {
                    m_TBSaleNormalProductPrice.RenderActive = false;
                    m_TBSaleNormalProductPrice.Enabled = false;
                    m_ImgSaleProductPrice.RenderActive = false;
                    m_ImgSaleProductPrice.Enabled = false;
                }
            }
        }

		//----------------------------------------------------------------------
		private void SetupBackgroundImage()
		{
            m_ImgBG = CUnityUtils.FindScript<CGuiImage>(m_RootElement.gameObject, "SlicedImage_Button_Default_Yellow");
            // The shine shader works on the slot's yellow background image.
            m_CircularShine = new CCCCircularShineShaderHelper("dralavia/CircularShineShaderDark", m_ImgBG);
		}
        
        //----------------------------------------------------------------------
        /// <param name="_TimeElapsed"></param>
        public void Update(float _TimeElapsed)
        {
			// Called each frame by the popup's OnUpdate with the frame delta.
			m_CircularShine.UpdateShader(_TimeElapsed);
        }
        //------------------------------------------------------------------------------
        /// <param name="_nextState"></param>
        public void SetButtonState(CStateObjects.EState _nextState)
        {
            // Buttons without a CGuiButton component are skipped silently.
            if (m_GuiButton != null)
            {
                m_GuiButton.NextState = _nextState;
            }
        }
    }
    #endregion //CPaymentItem
}
