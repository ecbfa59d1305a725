/*
 * Runs a coupon-entry popup: the player taps the code field, types on the on-screen keyboard, and
 * presses OK to send the code to the server as a CCCPMCouponGiftRequest. OnStart registers
 * PluginMessageHandler with the connection manager and OnEnd removes it, so replies are handled
 * only while the popup is active. A valid reply carries a ';'-separated reward list.
 * CouponCodeValid applies that list to coins, premium coins and inventory, then closes the popup
 * and shows a summary. Rejected input or an invalid reply goes through CouponCodeInvalid, and
 * m_bWaitForReply blocks a second send until a reply with the expected plugin id and type arrives.
 */
using UnityEngine;



//------------------------------------------------------------------------------
// CCCPopupCouponBridafenLogic
//------------------------------------------------------------------------------
internal class CCCPopupCouponBridafenLogic : CCCLogicGuiTutorial
{
    private CGuiScreen		m_guiScreen;
    private CGuiTextBox		m_TBHeadline;
    private CGuiTextBox		m_TBDescription;
    private CGuiTextBox		m_TBCouponCode;
    /// <summary>
    /// Set once the code field is tapped; from then on OnUpdate copies the keyboard text into the
    /// field every frame.
    /// </summary>
    private bool			m_bClickCouponText = false;
    /// <summary>
    /// Field text captured in OnStart; OK treats the code as not entered while the field still
    /// shows exactly this text.
    /// </summary>
    private string			m_sInitText = null;
    /// <summary>
    /// True from sending a request until PluginMessageHandler gets the matching reply; while set,
    /// OK only logs a warning.
    /// </summary>
    private bool			m_bWaitForReply = false;
    /// <summary>
    /// Longest keyboard input copied into the field, dashes included; with 6, "ABC-12" is taken but
    /// "ABC-123" is not.
    /// </summary>
    private int				m_iMaxCodeLength = 6;



    //--------------------------------------------------------------------------
    //
    //--------------------------------------------------------------------------
    public CCCPopupCouponBridafenLogic()
    {
        m_ShowLoadingScreen = false;
        GuiScene            = "Scn_Coupon_Bridafen";
        Result 				= new CCCPopupCouponResult();
    }
    


    //--------------------------------------------------------------------------
    //
    //--------------------------------------------------------------------------
    public override void                            OnParams                    ( CLogicParams _Params)
    {
        base.OnParams(_Params);
    }

    //--------------------------------------------------------------------------
    //
    //--------------------------------------------------------------------------
    public override void                            OnStart                     ()
    {
        base.OnStart();

        // Keeps the last screen whose name equals the scene name.
        foreach(CGuiScreen screen in GuiScreens)
        {
            if(screen.name.Equals(GuiScene)) {
                m_guiScreen = screen;
            }
        }   
        
        m_TBHeadline    = FindElement("GuiTextBox_CouponHeadline") as CGuiTextBox;
        m_TBDescription = FindElement("GuiTextBox_Description") as CGuiTextBox;
        m_TBCouponCode  = FindElement("GuiTextBox_CouponCode") as CGuiTextBox;



        // The placeholder is captured only when the field exists; otherwise m_sInitText stays
        // null.
        if(null != m_TBCouponCode)
        {
            m_sInitText = m_TBCouponCode.Text;
        }

        // Paired with the removal in OnEnd so the handler stops receiving connection messages once
        // the popup ends.
        CConnectionManager.Instance.AddPluginMessageHandler(PluginMessageHandler);
    }

    //--------------------------------------------------------------------------
    //
    //--------------------------------------------------------------------------
    public override void                            OnUpdate                    ()
    {
        base.OnUpdate();

        // Input longer than m_iMaxCodeLength is not copied, so the field keeps its last accepted
        // text; typing a seventh character leaves the six-character text shown.
        if(m_bClickCouponText)
        {
            string sCouponCode = CInputManager.Instance.KeyboardText;

            if(null != sCouponCode)
            {
                if(null != m_TBCouponCode)
                {
                    if(sCouponCode.Length <= m_iMaxCodeLength)
                    {
                        m_TBCouponCode.Text = sCouponCode;
                    }
                }
            }
        }
    }

    //--------------------------------------------------------------------------
    //
    //--------------------------------------------------------------------------
    public override void                            OnEnd                       ()
    {
        base.OnEnd();
        CConnectionManager.Instance.RemovePluginMessageHandler(PluginMessageHandler);
    }

    //--------------------------------------------------------------------------
    //
    //--------------------------------------------------------------------------
    public override void                            OnGuiButtonReleased         ( CGuiButton _Button, string _EventIdentifier)
    {
        // OK submits only when no request is pending and the field exists, is not empty and
        // differs from its placeholder.
        if(_EventIdentifier.Equals("BtnOk"))
        {
            if(!m_bWaitForReply)
            {
                if(null != m_TBCouponCode && 
                   m_TBCouponCode.Text != string.Empty &&
                   m_TBCouponCode.Text != m_sInitText)    
                {
                    var couponMsg =
                        new CCCPMCouponGiftRequest();

                    string couponCode = m_TBCouponCode.Text;

                    // Dashes are stripped before sending: "ABC-123" splits into "ABC" and "123"
                    // and is sent as "ABC123".
                    if(m_TBCouponCode.Text.Contains("-"))
                    {
                        string[] splitString = m_TBCouponCode.Text.Split('-');

                        if(null == splitString ||
                           0 == splitString.Length)
                        {
                            CouponCodeInvalid(true);
                            return;
                        }

                        couponCode = string.Empty;
                        foreach(var split in splitString)
                        {
                            couponCode += split;
                        }
                    }


                    couponMsg.m_CouponGiftReqCode = couponCode;
                    couponMsg.Send();
                    m_bWaitForReply = true;
                }
                else
                {
                    // A missing field or an untouched field still showing the placeholder closes
                    // the popup silently; other rejected text, such as the empty string left after
                    // tapping the field, also shows the invalid-code message.
                    CouponCodeInvalid(null != m_TBCouponCode && 
                                      m_TBCouponCode.Text != m_sInitText);
                }
            }
            else
            {
                CDralaviaDebug.LogWarning("wait for reply");
            }
        }
        else if(_EventIdentifier.Equals("BTN_CodeBridafen"))
        {
            if(null != m_TBCouponCode)
            {
                // Tapping the field clears it and opens the keyboard on empty text; after this,
                // OnUpdate mirrors keyboard input back into the field.
                m_bClickCouponText = true;

                m_TBCouponCode.Text = string.Empty;
                CInputManager.Instance.StartTextFieldModification(m_TBCouponCode.Text, TouchScreenKeyboardType.Default, true);
            }
        }
    }

    //--------------------------------------------------------------------------
    // 
    //--------------------------------------------------------------------------
    protected void CouponCodeValid(string _codeResult)
    {
        // PARSE RESULT
        if(_codeResult == null || 
           _codeResult.Length == 0)
        {
            // A null or empty reward string aborts without closing the popup.
            CDralaviaDebug.LogError("Coupon code result error");
            return;
        }

        CDralaviaDebug.Log(_codeResult);

        string[] splitResult = null;

        try
        {
            // The reply lists rewards as ';'-separated "Category_Value" entries, e.g.
            // "VC_100;RC_5;Component_12;" gives "VC_100", "RC_5", "Component_12" and a trailing
            // empty entry.
            splitResult = _codeResult.Split(';');
        }
        catch(System.Exception e)
        {
            CDralaviaDebug.LogError("split error: " + e.Message);
        }

        if(null == splitResult ||
           0 == splitResult.Length)
        {
            CDralaviaDebug.LogError("coupon code result split error");
            return;
        }

        // Collects the localized names of unlocked items for the final message; currency entries
        // add nothing to it.
        string resultCollectionC = string.Empty;

        for(int crntCat = 0; crntCat < splitResult.Length; ++crntCat)
        {
            // The first empty entry or entry without '_' ends the list, so the trailing empty
            // entry after a final ';' stops the loop normally.
            if( splitResult[crntCat] == string.Empty || 
                splitResult[crntCat].Contains("_") == false)
            {
                break;
            }

            string[] splitValues = splitResult[crntCat].Split('_');

            if(null == splitValues ||
               2 != splitValues.Length)
            {
                CDralaviaDebug.LogError("error: split object values");
            }

            int objID                   = 0;
            int objCoins                = 0;
            int objDiamond              = 0;
            GeneralobjectCategory objCat;

            try
            {
                // Component and Buff entries fall through to the item unlock below, using Value as
                // the object id; VC and RC entries credit currency and move on to the next entry
                // with continue.
                if(splitValues[0] == GeneralobjectCategory.Component.ToString())
                {
                    objCat = GeneralobjectCategory.Component;
                }
                else if(splitValues[0] == GeneralobjectCategory.Buff.ToString())
                {
                    objCat = GeneralobjectCategory.Buff;
                }
                else if(splitValues[0] == "VC")
                {
                    // VC adds the value to ingame coins ("VC_100" adds 100), records a KPI balance
                    // change labelled with the reply and the typed code, and logs an analytics
                    // event.
                    objCoins = System.Convert.ToInt32(splitValues[1]);
                    CGameManager.Instance.IngameCoins += objCoins;

                    CCCKPIManager.Instance.AddUserBalance("Coupon:" + _codeResult + "/" + m_TBCouponCode.Text,
                                                          CGameManager.Instance.LocalPlayer, 0, objCoins);

                    CDralaviaDebug.Log("AddUserBalance " + _codeResult + " VC: " + objCoins);
                    CGoogleAnalyticsManager.LogEvent("Rewards", "Coupon", "VC", objCoins);
                    continue;
                }	
                else if(splitValues[0] == "RC")
                {
                    // RC does the same for premium coins, passing the amount in the KPI slot that
                    // VC leaves at 0.
                    objDiamond = System.Convert.ToInt32(splitValues[1]);
                    CGameManager.Instance.PremiumCoins += objDiamond;

                    CCCKPIManager.Instance.AddUserBalance("Coupon:" + _codeResult + "/" + m_TBCouponCode.Text, 
                                                          CGameManager.Instance.LocalPlayer, objDiamond, 0);
        
                    CDralaviaDebug.Log("AddUserBalance " + _codeResult + " RC: " + objDiamond);  
                    CGoogleAnalyticsManager.LogEvent("Rewards", "Coupon", "RC", objDiamond);  
                    continue;
                }
                else
                {
                    // An unknown category stops processing: rewards applied from earlier entries
                    // stay, and the popup is neither closed nor followed by the summary.
                    CDralaviaDebug.LogError("gift coupon result category error");
                    return;
                }

                objID = System.Convert.ToInt32(splitValues[1]);


                // Object ids must be positive; zero or a negative id aborts the same way.
                if(0 >= objID)
                {
                    CDralaviaDebug.LogError("obj id error: " + objID);
                    return;
                }



                CGoogleAnalyticsManager.LogEvent("Rewards", "Coupon", objCat.ToString() + "_" + objID.ToString(), 1);
            }
            catch(System.Exception e)
            {
                // A non-numeric value makes Convert.ToInt32 throw, which also aborts here.
                CDralaviaDebug.LogError("obj values convert error: " + e.Message);
                return;
            }

            // UNLOCK ITEM
            CCCInventoryCollection collection = CCCInventoryManager.Instance.GetCollection(objCat, objID);
            // A missing inventory collection for the category and id aborts.
            if(null == collection)
            {
                CDralaviaDebug.LogError("obj error: " + objID);
                return;
            }

            // Each Component or Buff entry grants one new item of its collection.
            var item = collection.BuyNewItem(true);
            CDralaviaDebug.Log("Coupon Code Valid");

            if(objCat == GeneralobjectCategory.Component)
            {
                // Components are also created as editor objects, placed at world position (0, 55,
                // -30), detached from any anchor point and taken out of drag-and-drop.
                CCCFortressEditorObjectMovable comp = 
                    CCCFortressEditorManager.Instance.CreateInventoryItem(item) as CCCFortressEditorObjectMovable;
                
                comp.transform.position = new Vector3(0, 55, -30);
                comp.RemoveFromAnchorPoint(true);
                comp.StopDragAndDrop();

                comp.SetForceState();
            }
            else if(objCat == GeneralobjectCategory.Buff)
            {

            }
            
            // SET IN USE
            collection.SetItemInUse(item.Id, CGameManager.Instance.LocalPlayerSlot);


            // The separator goes before every name but the first, so two items give "NameA,
            // NameB".
            if(resultCollectionC != string.Empty)
            {
                resultCollectionC += ", ";
            }
            resultCollectionC += CDralaviaLocaManager.GetInstance().Get(collection.ShopItem.SpecialTextId);
            


        }

        // REMOVE LOGICS
        CLogicManager.Instance.RemoveLogic(typeof(CCCPopupCouponBridafenLogic));
        CLogicManager.Instance.RemoveLogic(typeof(CCCMenuSettings));

        // The summary uses localized entry 22 filled with the joined item names; when only
        // currency was granted, the name list is empty.
        CCCPopupRequester.ShowInfo("CouponValid_AddBonusObj", 
                                   CDralaviaLocaManager.GetInstance().Get(21), 
                                   CDralaviaLocaManager.GetInstance().Get(22, resultCollectionC));

    }

    //--------------------------------------------------------------------------
    // 
    //--------------------------------------------------------------------------
    protected void CouponCodeInvalid(bool _showMessage)
    {
        // Always closes the popup; _showMessage only decides whether the invalid-code info popup
        // follows.
        CDralaviaDebug.Log("Coupon Code Invalid");

        // REMOVE
        CLogicManager.Instance.RemoveLogic(typeof(CCCPopupCouponBridafenLogic));

        // SHOW MESSAGE
        if(_showMessage)
        {
            CCCPopupRequester.ShowInfo("CouponInvalid", 
                                       CDralaviaLocaManager.GetInstance().Get(19), 
                                       CDralaviaLocaManager.GetInstance().Get(20));
        }
    }
    



    //--------------------------------------------------------------------------
    // 
    //--------------------------------------------------------------------------
    public void PluginMessageHandler(CPluginMessage msg)
    {
        // Only messages with plugin id 101 and type -12 count as coupon replies; all others are
        // ignored.
        if(null != msg 
           && (msg.m_PluginId == 101)
           && msg.m_Type == -12)
        {
            // The pending flag is cleared first, so a new code can be sent if processing aborts
            // and the popup stays open.
            m_bWaitForReply = false;
            
            // Messages with this id and type are expected to be CCCPMCouponGiftReply instances.
            CCCPMCouponGiftReply coupRes = msg as CCCPMCouponGiftReply;

            if(coupRes.m_CouponValid)
            {
                CouponCodeValid(coupRes.m_CouponGiftCode);
            }
            else
            {
                CouponCodeInvalid(true);
            }
        }
    }

}
