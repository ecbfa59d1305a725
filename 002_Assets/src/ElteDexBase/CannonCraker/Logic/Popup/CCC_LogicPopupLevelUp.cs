/*
 * Shows the level up popup for the level passed in CCCPopupLevelUpParams, listing in a horizontal
 * scroll area what the new level unlocks. OnStart gathers the components and buff shop items whose
 * required level equals that level. It clones the hidden template slot Slot_00 once per item
 * through CreateNewSlot, fills each clone with CreateSlotItem, then positions the list and sets up
 * the Facebook and Line share buttons. Share presses call CShareManager, and the per-network
 * status fields together with the finish callbacks decide whether a further press starts a new
 * share or is blocked.
 */
using System.Collections.Generic;
using UnityEngine;

internal class CCCPopupLevelUpLogic : CCCLogicGuiTutorial
{
	/// <summary>
	/// Set only when the parameters passed in are CCCPopupLevelUpParams. OnStart skips building the
	/// slot list while it is null.
	/// </summary>
	CCCPopupLevelUpParams   m_Params;
	CGuiScreen              m_guiScreen;
	CGuiTextBox				m_LevelText;
	CGuiElement				m_Slot0;
	CGuiTextBox				m_TBEnergyRaise;
    int						m_iSlotIdx = 0;
	CGuiElement				m_UnlockedElementCount;
	CGuiTextBox				m_TBUnlockedElementCount;
	int						m_UnlockedElementCountLocaId;
	CGuiTextBox				m_SwipetoscrollText;
	CCMonoBehaviour.CCCGuiScrollAreaVertical m_ScrollArea;
	CGuiButton				m_BtnFBShare;
	CGuiButton				m_BtnShare;

	/// <summary>
	/// None allows a new share, Active means a share is under way, and Done means Facebook sharing
	/// succeeded. Presses in Active or Done are only logged, and Done also shows a blocked info
	/// popup.
	/// </summary>
	ShareStatus				m_SharedFBStatus = ShareStatus.None;
	ShareStatus				m_SharedLineStatus = ShareStatus.None;

	public CCCPopupLevelUpLogic()
    {
		m_ShowLoadingScreen	= false;
		GuiScene            = "Scn_LevelUp";
		Result              = new CCCPopupLevelUpResult();
    }

	public override void OnParams( CLogicParams _Params )
	{
		base.OnParams( _Params );
		if( _Params as CCCPopupLevelUpParams != null )
		{
			m_Params = _Params as CCCPopupLevelUpParams;
		}
	}

	public override void OnStart()
	{
		base.OnStart();

		// Counts the entries that will appear in the scroll area: one for the unlocked elements
		// entry plus one per new component or buff. A count above 3 shows the swipe hint.
		int iSfx = 0;
		
		// Find GUI Screen
		foreach( CGuiScreen screen in GuiScreens )
		{
			// There is no break, so with several screens of that name the last one is kept.
			if( screen.name.Equals( "GUI_LevelUp" ) )
			{
				m_guiScreen = screen;
			}
		}

		if( m_Params != null )
		{
			m_LevelText		= CUnityUtils.FindGameObject( m_guiScreen.gameObject, "Text_Level" ).GetComponent<CGuiTextBox>();

			m_Slot0			= InitSlotText( "Slot_00" );

			m_ScrollArea    = FindElement( "ScrollAreaSlots" ) as CCMonoBehaviour.CCCGuiScrollAreaVertical;

			m_ScrollArea.Init();
			m_ScrollArea.ScrollAllowed = true;
			
			m_UnlockedElementCount		= FindElement( "Slot_Elements" );
			m_TBUnlockedElementCount	= FindElement( "Text_UnlockedElementCount" ) as CGuiTextBox;
			m_UnlockedElementCountLocaId = m_TBUnlockedElementCount.LocaId;
			
			// check more elements and show equipment button
			if( m_UnlockedElementCount != null && m_TBUnlockedElementCount != null )
			{
				// calc diff alowed components
				CCCBasePlayer	LocalPlayer				= CGameManager.Instance.LocalPlayer;
				// The unlocked count is the difference between the player's allowed components now
				// and at the previous level. For example, 7 now and 5 at level minus one gives 2.
				int				OldNumAllowedComponents	= CCCBasePlayer.CalcNumAllowedElements( LocalPlayer.Level - 1 );
				int				NumUnlocked				= (int)LocalPlayer.NumAllowedComponents - OldNumAllowedComponents;

				// has the player unlocked more elements?
				if( NumUnlocked > 0 )
				{
					m_TBUnlockedElementCount.Text	= CDralaviaLocaManager.GetInstance().Get( m_UnlockedElementCountLocaId, new object[] { NumUnlocked } );
					m_TBUnlockedElementCount.GetComponent<Renderer>().material = CCCGlobalMaterials.BlackTextMaterial;
					// The entry becomes the first element of the scroll area, ahead of the item
					// slots.
					m_ScrollArea.PrepareElementForCloning( m_UnlockedElementCount.gameObject );
					m_ScrollArea.AppendElement( m_UnlockedElementCount.gameObject );

					++iSfx;
				}
				else
				{
					// With nothing newly unlocked, the entry stays in the scene but is not
					// rendered.
					m_UnlockedElementCount.RenderActive = false;
				}
			}
			
			// Text_LevelUp
			CGuiTextBox	Text_LevelUp	= FindElement( "Text_LevelUp" ) as CGuiTextBox;
			Text_LevelUp.GetComponent<Renderer>().material = CCCGlobalMaterials.BlackTextMaterial;

			// Text_Level
			m_LevelText.Text		= CDralaviaLocaManager.GetInstance().Get( m_LevelText.LocaId, m_Params.m_Level.ToString() );
			m_LevelText.RenderActive= true;
			
			// Text +1
			m_TBEnergyRaise			= FindElement( "Text_+1" )			as CGuiTextBox;
			if( m_TBEnergyRaise != null )
			{
				m_TBEnergyRaise.Text = CDralaviaLocaManager.GetInstance().Get( (int)ComponentsTextId.GENERATOR_CONVERSION_CONVERT_RATE, (int)CCCBaseConfiguration.Instance.EnergyLevelUpAdditional );
			}

			// Get all components and buff of this level
            List<CCCBaseComponent> listNewSpecials              = new List<CCCBaseComponent>();
            List<CCCBaseComponent> listNewRaids					= new List<CCCBaseComponent>();
            List<CCCBaseComponent> listNewEquipment             = new List<CCCBaseComponent>();
			List<CCCBaseBuff> listNewBuffs = new List<CCCBaseBuff> ();

            foreach( CCCEditableComponent component in CCCEditableComponent.Manager.GetAll() )
			{
				if( component.RequiredLevel == m_Params.m_Level )
				{
                    // SPECIAL is tested first, so a component flagged both SPECIAL and BASE is
                    // listed as special. Components with neither flag count as equipment.
                    if ((component.Flags & ComponentFlags.SPECIAL) == ComponentFlags.SPECIAL)
					{
						listNewSpecials.Add( component.Base );
					}
                    else if ((component.Flags & ComponentFlags.BASE) == ComponentFlags.BASE)
                    {
                        listNewRaids.Add(component.Base);
                    }
					else
					{
						listNewEquipment.Add( component.Base );
					}
				}
			}

			foreach( CCCEditableShopItem shopElement in CCCEditableShopItem.Manager.GetAll() )
			{
				// Only shop items in the BUFF category count. Their GeneralObjectId is looked up
				// as a buff to get its base data.
				if( shopElement.RequiredLevel == m_Params.m_Level && shopElement.GeneralObjectCategory == GeneralobjectCategory.BUFF )
				{
					// is a buff
					CCCEditableBuff buff = CCCEditableBuff.Manager.GetById( shopElement.GeneralObjectId );
					listNewBuffs.Add( buff.Base );
				}
			}

			// calc all new elements
			iSfx += listNewSpecials.Count + listNewRaids.Count + listNewEquipment.Count + listNewBuffs.Count;

			// is there something to swipe?
			m_SwipetoscrollText		= FindElement( "Text_Swipetoscroll" )		as CGuiTextBox;
			if( iSfx > 3 )
			{
				m_SwipetoscrollText.Text = CDralaviaLocaManager.GetInstance().Get( (int)ComponentsTextId.POPUP_BUTTON_SWIPE_LEVEL );
			}
			else
			{
				m_SwipetoscrollText.Text = string.Empty;
			}

			// Slots are appended in the order specials, raids, equipment, buffs, each cloned from
			// Slot_00 at its position.
			m_ScrollArea.PrepareElementForCloning( m_Slot0.gameObject );

			// add extra slots
            foreach (CCCBaseComponent newComponent in listNewSpecials)
            {
                CGuiElement slot = CreateNewSlot(m_Slot0.gameObject);
                CreateSlotItem(slot, newComponent);
            }

            foreach (CCCBaseComponent newComponent in listNewRaids)
            {
                CGuiElement slot = CreateNewSlot(m_Slot0.gameObject);
                CreateSlotItem(slot, newComponent);
            }

            foreach (CCCBaseComponent newComponent in listNewEquipment)
            {
                CGuiElement slot = CreateNewSlot(m_Slot0.gameObject);
                CreateSlotItem(slot, newComponent);
            }

			foreach( CCCBaseBuff newBuff in listNewBuffs )
			{
				CGuiElement slot = CreateNewSlot(m_Slot0.gameObject);
				CreateSlotItem( slot, newBuff );
			}

			// Disable the first one
			m_Slot0.RenderActive= false;
			m_Slot0.Enabled		= false;
		}

		{
			Vector3 Offset = Vector3.zero;
			// The case value is the node count minus one. Values 1 to 3 give the first element a
			// fixed x offset, and any other value uses MoveToLeft.
			switch( m_ScrollArea.GetNodeListCount() - 1 )
			{
			case 1:
				Offset.x = - 55;
				m_ScrollArea.FirstScrolledElement.transform.localPosition = Offset;
				break;
			case 2:
				Offset.x = -105;
				m_ScrollArea.FirstScrolledElement.transform.localPosition = Offset;
				break;
			case 3:
				Offset.x = -170;
				m_ScrollArea.FirstScrolledElement.transform.localPosition = Offset;
				break;
			default:
				m_ScrollArea.MoveToLeft();
				break;
			}

			m_ScrollArea.ObjectCountScrollLimit = 4;
		}

		// find FBshare-button
		m_BtnFBShare	= FindElement( "GUIButton_FBshare" ) as CGuiButton;
		if( m_BtnFBShare != null )
		{
			// check if sharing available
			if( !CShareManager.IsShareReadyFB() )
			{
				//hide button
				m_BtnFBShare.Enabled = false;
				// Each hidden button also shifts its own parent 60 units left in world space.
				m_BtnFBShare.RenderActive = false;
				// correct button position
				m_BtnFBShare.Parent.transform.position -= new Vector3(60, 0, 0);
			}
			else
			{
				// set text
				CGuiTextBox btnFBShareText = CUnityUtils.FindScript<CGuiTextBox>( m_BtnFBShare.gameObject, "GuiTextBox" );
				btnFBShareText.Text = CDralaviaLocaManager.GetInstance().Get( 6220 );
			}
		}
		
		m_BtnShare		= FindElement( "GUIButton_Share" ) as CGuiButton;
		if( m_BtnShare != null )
		{
			// check if sharing available
			if( !CShareManager.IsShareReadyLine() )
			{
				//hide button
				m_BtnShare.Enabled = false;
				m_BtnShare.RenderActive = false;
				// correct button position
				m_BtnShare.Parent.transform.position -= new Vector3(60, 0, 0);
			}
			else
			{
				// set text
				CGuiTextBox btnShareText = CUnityUtils.FindScript<CGuiTextBox>( m_BtnShare.gameObject, "GuiTextBox" );
				btnShareText.Text = CDralaviaLocaManager.GetInstance().Get( 6220 );
				// The Line button is explicitly enabled and shown when Line sharing is ready.
				m_BtnShare.Enabled = true;
				m_BtnShare.RenderActive = true;
			}
		}

		
		// start sound
		if( CAudioManager.Instance != null )
		{
			CAudioManager.Instance.Play( CCCGlobals.SoundGuiReward, PlayType.GUI );
		}
	}

	CGuiElement InitSlotText( string _SlotName )
	{
		CGuiElement Slot = FindElement( _SlotName );
		// Gives the slot's Text_Weapon box the black text material and returns the slot element
		// itself.
		CGuiTextBox Text = CUnityUtils.FindScript<CGuiTextBox>( Slot.gameObject, "Text_Weapon" );
		Text.GetComponent<Renderer>().material = CCCGlobalMaterials.BlackTextMaterial;
		return Slot;
	}

	CGuiElement CreateGeneralSlot( Vector3 _position, GameObject _obj )
	{		
		// Clones the whole GameObject and places it at the given world position. The returned
		// value is the clone's CGuiElement component.
		GameObject newSlotObj = (GameObject)GameObject.Instantiate( _obj );
		newSlotObj.transform.position	= _position;
		
        return newSlotObj.GetComponent<CGuiElement>();
	}

	CGuiElement CreateNewSlot( GameObject _slotObj )
	{	
		// The clone starts at the template's world position, is appended to the scroll area, and
		// is then prepared for cloning like the template.
		CGuiElement slot = CreateGeneralSlot( _slotObj.transform.position, _slotObj );
		m_ScrollArea.AppendElement( slot.gameObject );		
		m_ScrollArea.PrepareElementForCloning( slot.gameObject );

		return slot;
	}

	Vector3 GetSlotAbsolutePosition( float _distance, ref int _globalIndex, bool _bRaise )
	{
 		// Example: with a distance of 100 and index 2, the position is 200 units right of Slot_00,
 		// and the index becomes 3 if _bRaise is set.
 		Vector3 position = m_Slot0.transform.position + new Vector3( _distance * _globalIndex, 0, 0 );		
		if( _bRaise )
		{
			_globalIndex += 1;
		}
		return position;
	}

	void CreateSlotItem( CGuiElement _slot, object _newSlotItem )
	{
		if( _slot == null )
		{
			return;
		}

		// A null item hides the slot. A missing overlay or text box further down leaves the slot
		// as cloned.
		if( _newSlotItem == null )
		{
			_slot.RenderActive = false;		
			return;
		}
	
		// overlay image
		GameObject overlay = CUnityUtils.FindGameObject( _slot.gameObject, "GUIImage_NoItem" );
		if( overlay == null )
		{
			return;
		}

		CGuiImage image = overlay.GetComponent<CGuiImage>();
		if( image != null )
		{
			image.RenderActive = false;
		}

		// text target object
		CGuiTextBox textObj = _slot.GetComponentInChildren<CGuiTextBox>();
		if( textObj == null )
		{
			return;
		}
	
		GameObject prefabObjInstance = null;

		// The type checks are exact, so subclasses of CCCBaseComponent or CCCBaseBuff get neither
		// text nor object.
		if( _newSlotItem.GetType() == typeof( CCCBaseComponent ) )
		{
			// strings
			int iComponentLevel = CCCFortressManager.GetComponentLevelLinear( CCCEditableComponent.Manager.GetById( (_newSlotItem as CCCBaseComponent).Id ) );
			// Non-generator components above linear level 1 show a text formatted with that level.
			// Generators and level 1 components show their own text id.
			if( (_newSlotItem as CCCBaseComponent).Category != ComponentCategory.CATEGORY_COMPONENT_GENERATOR && iComponentLevel > 1 )
			{
				textObj.Text = CDralaviaLocaManager.GetInstance().Get( 7306, iComponentLevel );
			}
			else
			{
				textObj.Text = CDralaviaLocaManager.GetInstance().Get( (_newSlotItem as CCCBaseComponent).TextId );
			}
			
			// object
			prefabObjInstance = CCCFortressManager.Instance.CreateComponent( CCCFortressManager.Instance.CreateFullComponent( (_newSlotItem as CCCBaseComponent).GameObjectName ), true, true, true, FortressType.LocalPlayer );
		}
		else if( _newSlotItem.GetType() == typeof( CCCBaseBuff ) )
		{
			// strings
			textObj.Text = CDralaviaLocaManager.GetInstance().Get( ( _newSlotItem as CCCBaseBuff ).TextId );
			
			// object
			prefabObjInstance = CGameManager.GetBuffObjectInstance( ( _newSlotItem as CCCBaseBuff ).GameObjectName );
		}
		
		if( prefabObjInstance != null )
		{
			// while process assign 
			CUnityUtils.SetLayerRecursive( prefabObjInstance, _slot.gameObject.layer );
			
			// set material pbr
			if( CCCFortressManager.Instance != null )
			{
				CCCFortressManager.Instance.SetComponentStandardSprite( prefabObjInstance );   
			}
			
			// position
			prefabObjInstance.transform.parent = _slot.gameObject.transform;
			
			// difference of centered of gui-picture and the object pose
			prefabObjInstance.transform.localPosition = overlay.transform.localPosition;
			
			// The object sits on the overlay image's spot inside the slot. It is then shifted by a
			// center offset computed from the GUI camera's orthographic size.
			Vector3 centerOffset = CCCFortressManager.Instance.GetComponentCenterPosition( prefabObjInstance, m_guiScreen.GuiCamera.orthographicSize , false );
			prefabObjInstance.transform.localPosition += centerOffset;

			// Prepared like the slots so the instance is handled as part of the scroll area
			// content.
			m_ScrollArea.PrepareElementForCloning( prefabObjInstance );
		}
	}

	public override void OnUpdate()
	{
		base.OnUpdate();
	}
	
	public override void OnEnd()
	{
		base.OnEnd();
	}
	
	public override void OnGuiButtonReleased( CGuiButton _Button, string _EventIdentifier )
	{	
		if( _EventIdentifier.Equals( "BtnOk" ) )
		{
			CLogicManager.Instance.RemoveLogic( typeof( CCCPopupLevelUpLogic ) );
		}

		else if ( _EventIdentifier.Equals( "BtnFBShare" ) )
		{
			if( CShareManager.Instance != null )
			{
				// A share starts only from None, and the status becomes Active only when
				// ShareLevelUp accepted the request.
				if( m_SharedFBStatus == ShareStatus.None ) 
				{
					if( CShareManager.Instance.ShareLevelUp( ShareType.Facebook, m_Params.m_Level, OnShareFinishedFB ) )
					{
						m_SharedFBStatus = ShareStatus.Active;
					}
				}
				else
				{
					CDralaviaDebug.Log( "PopupLevelUp Share blocked: " + ShareType.Facebook.ToString() );
					if ( m_SharedFBStatus == ShareStatus.Done )
					{   
						CCCPopupRequester.ShowInfo( "Shareblocked", CDralaviaLocaManager.GetInstance().Get( (int)ShareTextIdMapping.POPUP_INFO_HEADLINE) , CDralaviaLocaManager.GetInstance().Get((int)ShareTextIdMapping.POPUP_INFO_BLOCKED ));
					}
				}
			}
		}
		
		else if ( _EventIdentifier.Equals( "BtnShare" ) )
		{
			if ( CShareManager.Instance != null )
			{
				if( m_SharedLineStatus == ShareStatus.None ) 
				{
					if( CShareManager.Instance.ShareLevelUp( ShareType.Line, m_Params.m_Level, OnShareFinishedLine ) )
					{
						m_SharedLineStatus = ShareStatus.Active;
					}
				}
				else
				{
					CDralaviaDebug.Log( "PopupLevelUp Share blocked: " + ShareType.Line.ToString() );
				}
			}
		}
	}
	
	protected void OnShareFinishedFB( bool _success )
	{
		CDralaviaDebug.Log ("PopupLevelUp: OnShareFinishedFB " + _success);
		if( _success )
		{
			// Done blocks further Facebook shares for this popup. A failure returns to None so the
			// player can try again.
			m_SharedFBStatus = ShareStatus.Done;
			
		}
		else
		{
			m_SharedFBStatus = ShareStatus.None;
		}
		
	}
	
	protected void OnShareFinishedLine( bool _success )
	{
		CDralaviaDebug.Log ("PopupLevelUp: OnShareFinishedLine " + _success);
		// Line status returns to None whether or not the share succeeded, so Line can be shared
		// again.
		m_SharedLineStatus = ShareStatus.None;
	}

	// private
	CGuiButton getButtonGameObject( string buttonIdentifier )
	{
		// Searches below the screen found in OnStart. Returns null when no object of that name
		// exists or when it has no CGuiButton.
		GameObject buttonObject = CUnityUtils.FindGameObject( m_guiScreen.gameObject, buttonIdentifier );
		if( buttonObject != null )
		{
			return buttonObject.GetComponent<CGuiButton>();	
		}
		else
		{
			return null;
		}
	}
}

/// <summary>
/// Carries the level just reached. The popup lists what that level unlocks and passes the level to
/// the share requests.
/// </summary>
internal class CCCPopupLevelUpParams : CLogicParams
{
	public int m_Level;

	public CCCPopupLevelUpParams( int newLevel )
	{
		m_Level = newLevel;
	}
}

/// <summary>
/// Assigned as the popup's Result at construction and carries no data.
/// </summary>
internal class CCCPopupLevelUpResult : CLogicResult
{
	public CCCPopupLevelUpResult()
	{
	}
}
