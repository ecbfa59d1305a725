/*
 * Builds fortress game objects from trees of CCCFullComponent data and answers layout, HP, ammo
 * and upgrade questions about them. A singleton instance, set and cleared by the manager add and
 * remove hooks, forwards configuration saves and lookups to CCCFortressConfigurationManager.
 * CreateFortress calls the main CreateComponent overload, which instantiates each component's
 * prefab and attaches a CCCComponent. It places that component on its parent's anchor point
 * through SetComponentToAnchorPoint and recurses depth-first into every attached child. It then
 * adds colliders, Wooka king, ammo and GUI scaling. Once the whole tree exists,
 * SetFortressComponentSpriteType groups the components into height stages and picks end or middle
 * sprites from their horizontal neighbours. Static helpers derive linear levels, upgrade counts
 * and level requirements from the editable component data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Derives from CDralaviaManagerBase; the add and remove hooks below are the only place the static
/// instance changes.
/// </summary>
public class CCCFortressManager : CDralaviaManagerBase
{
	/// <summary>
	/// Assigned in OnAddManager and cleared in OnRemoveManager, so Instance is null outside that
	/// window; several methods below call through Instance rather than this.
	/// </summary>
	private static CCCFortressManager m_Instance;
	
	public byte[] m_Data;

	//Set Fortressdata-->EndGameStat (wait if data are available) 
	public bool m_bWaitForData = true;
	
	//local Player Fortress
	private CCCComponent m_FortressLocalPlayer;
	private bool m_bWaitForLocalPlayerFortress = false;
    
    //other Player Fortress
	private CCCComponent m_FortressOtherPlayer;
	private bool m_bWaitForOtherPlayerFortress = false;
	
	
	public CCCFortressManager() : base()
	{
		
	}
	
	public static CCCFortressManager Instance		{ get { return m_Instance; }	}
	public bool		WaitForLocalPlayerFortress		{ get { return m_bWaitForLocalPlayerFortress; }	}
	public bool		WaitForOtherPlayerFortress		{ get { return m_bWaitForOtherPlayerFortress; }	}
	
	/// <summary>
	/// A second manager added later simply replaces the first as the static instance.
	/// </summary>
	protected override void		OnAddManager()
	{
		m_Instance = this;
	}
	
	
	protected override void		OnRemoveManager()
	{
		m_Instance = null;
	}
	
	protected override void		OnUpdateManager( float _fTimeElapsed )
	{		
	}
	
	
	//use this with CCCFullComponent
	public void AddConfiguration(int _slot, string _name, CCCFullComponent _configurationTree, CCCBasePlayerBuff[] buffs, CCCBasePlayerComponent[] vanityItems, bool _force)
	{
		// Straight pass-through; slot handling and the meaning of _force are decided by the
		// configuration manager.
		CCCFortressConfigurationManager.Instance.AddConfiguration(_slot, _name, _configurationTree , buffs, vanityItems, _force);
	}
	
	// save a tree with the selected fortress and buffs
	public void SaveConfiguration(int _slot, GameObject _FortressObject, CCCBasePlayerBuff[] buffs, CCCBasePlayerComponent[] vanityItems, bool _force)
	{
		// A null object is ignored without a message, while an object lacking a CCCComponent logs
		// a warning and saves nothing.
		if(_FortressObject != null)
		{
			CCCComponent cccComponent = _FortressObject.GetComponent<CCCComponent>();
			if(cccComponent != null)
			{
				SaveConfiguration(_slot, cccComponent, buffs,vanityItems, _force);
			}
			else
				CDralaviaDebug.LogWarning("CCCFortressManager: Configuration Error", CDralaviaLogType.General);
		}
	}
	
	public void SaveConfiguration(int _slot, CCCComponent _FortressComponent, CCCBasePlayerBuff[] buffs, CCCBasePlayerComponent[] vanityItems, bool _force)
	{
		// Requires the component's data tree; it is saved through the singleton under the fixed
		// name "Test".
		if(_FortressComponent != null && _FortressComponent.ComponentFull != null)
		{
			Instance.AddConfiguration(_slot, "Test", _FortressComponent.ComponentFull, buffs, vanityItems, _force);
		}
	}	
	
	public void FortressConfigurationRequest(bool _UseGatewayServer, int playerId, int slot, CCCFortressConfigurationManager.LatestConfigurationDelegate _callback)
	{
		// Chooses the local or remote lookup only by comparing playerId with the local player's
		// id.
		if(playerId == CGameManager.Instance.LocalPlayer.Id)
		{
			CCCFortressConfigurationManager.Instance.LocalLatestConfiguration(slot, _callback);
		}
		else
			CCCFortressConfigurationManager.Instance.RemoteLatestConfiguration(playerId, slot, _callback);
	}
	
	public GameObject CreateFortress(CCCFullComponent _coreFortressElement, string _name, bool _includedAmmo, bool _Editor, FortressType _type)
    {
    	// Convenience overload that always requests a shadow.
    	return CreateFortress(_coreFortressElement, _name, _includedAmmo, _Editor, true, _type);
    }
	
    public GameObject CreateFortress(CCCFullComponent _coreFortressElement, string _name, bool _includedAmmo, bool _Editor, bool _bCreateShadow, FortressType _type)
    {
    	// The root is built for the world camera and without Wooka init; this overload also runs
    	// sprite-type selection over the finished tree.
    	GameObject fortress = CreateComponent(_coreFortressElement, false, _includedAmmo, _Editor, false, _type);
    	
        if(fortress != null)
        {
	    	if(_bCreateShadow)
	        {
	        	CreateFortressShadow(_coreFortressElement, fortress);
	        }
        }
        
        // Pirate fortresses get a ship prefab spawned 50 units further along z than the fortress
        // and parented to it.
        if(CCCGlobals.bActivatePirates && _coreFortressElement.Faction == Faction.Pirates)
        {
        	Vector3 v3ShipOffsetOrg = new Vector3(0, 0, 50);
        	GameObject Pirateship;
        	CGameManager.GetGameObjectInstance("Pirates_Ship_00_A", Faction.Pirates, out Pirateship, fortress.transform.position + v3ShipOffsetOrg, default(Quaternion));
        	if(Pirateship != null)
        	{
        		Pirateship.name = "PiratesShip";
           		Pirateship.transform.parent = fortress.transform;
	        	CPirateShipSetup shipSetup = Pirateship.GetComponent<CPirateShipSetup>();
	        	if(shipSetup != null)
	        	{
	        		// Moving each end piece by -(0,0,50) plus the global attach offset cancels the
	        		// ship's 50-unit spawn shift for the ends and places them at the attach offset
	        		// instead.
	        		shipSetup.EndLeft.transform.position -= (v3ShipOffsetOrg-CCCGlobals.componentAttachOffset);
	        		shipSetup.EndRight.transform.position -= (v3ShipOffsetOrg-CCCGlobals.componentAttachOffset);
	        	}
	        }
        }
        return fortress;
    }
    
    public void CreateFortressShadow(GameObject _fortress)
    {
    	// Looks up the CCCComponent on the root and forwards its data tree; objects without one
    	// are skipped.
    	if(_fortress == null)
    	{
    		return;
    	}
    	
    	CCCComponent fortressBase = _fortress.GetComponent<CCCComponent>();
    	
    	if(fortressBase != null)
    	{
    		CreateFortressShadow(fortressBase.ComponentFull, _fortress);
    		
    	}
    }
    
    public void CreateFortressShadow(CCCFullComponent _coreFortressElement, GameObject _fortress)
    {	
    }
    
    private GameObject AddShadow(Transform parent)
    {
		// Parents a fresh FortressShadow effect under the given transform and records it as
		// ShadowObject, so the parent must carry a CCCComponent.
		GameObject fortressShadow = CGameManager.GetEffectObjectInstance("FortressShadow");
        fortressShadow.transform.parent = parent;
        CCCComponent comp = parent.GetComponent<CCCComponent>();
        comp.ShadowObject = fortressShadow;
        
        return fortressShadow;
    }
    
    
    /// <summary>
    /// Takes the absolute value and subtracts b until the remainder is below b, e.g. a = -7.5, b =
    /// 2 gives 7.5, 5.5, 3.5 and finally 1.5; b must be positive for the loop to end.
    /// </summary>
    private float FloatModulo(float a, float b)
    {
    	a = System.Math.Abs(a);
    	
    	while(a>=b)
    	{
    		a-=b;
    	}

    	return a;
    }
    
    /// <summary>
    /// Comparison delegate for List.Sort that orders anchor points by ascending OffsetX; equal
    /// offsets compare as 0.
    /// </summary>
    public int CompareByOffset(CCCFullAnchorpoint _Left, CCCFullAnchorpoint _Right)
    {
    	if(_Left.Anchorpoint.OffsetX < _Right.Anchorpoint.OffsetX)
    	{
    		return -1;
    	}
    	else if(_Left.Anchorpoint.OffsetX > _Right.Anchorpoint.OffsetX)
    	{
    		return 1;
    	}
		
		return 0;    	
    }
    
    
   
   public GameObject CreateComponent(CCCBasePlayerComponent _baseComp)
    {
    	// Turns the player's item into a fresh full component; if that comes back null, the build
    	// below also returns null.
    	CCCFullComponent fullComponent = GetFullComponent(_baseComp);
    	// Built as a local-player object for the world camera, outside the editor and with its
    	// included ammo.
    	return Instance.CreateComponent(fullComponent, false, true, false, FortressType.LocalPlayer);
    }
    
    public GameObject CreateComponent(CCCFullComponent _newComponent, bool _GuiCamera, bool _includedAmmo, bool _Editor, FortressType _type)
    {
    	return CreateComponent(_newComponent, _GuiCamera, _includedAmmo, _Editor, false, _type);
    }
   
    public GameObject CreateComponent(CCCFullComponent _newComponent, bool _GuiCamera, bool _includedAmmo, bool _Editor, bool _InitWooka, FortressType _type)
    {
    	// A null component returns null before anything is instantiated.
    	if(_newComponent == null)
    	{
    		return null;
    	}
  
    	// Create new Component 
    	GameObject newComponentObj = CreateComponent(_newComponent, null, null, null, _GuiCamera, _includedAmmo, _Editor, _InitWooka, _type);
    	
    	// Runs only after the whole hierarchy exists, because neighbour detection needs the world
    	// position and mesh bounds of every child.
    	SetFortressComponentSpriteType(newComponentObj);
    	
    	return newComponentObj;
    }
    
    public GameObject CreateComponent(CCCFullComponent _newComponent, CCCBaseAnchorpoint _newComponentAnchorPoint, CCCComponent _parentObject, CCCBaseAnchorpoint _parentObjectAnchorPoint, bool _guiCamera, bool _includedAmmo, bool _Editor, FortressType _type)
    {
    	// Overload that leaves Wooka init off.
    	return CreateComponent(_newComponent, _newComponentAnchorPoint, _parentObject, _parentObjectAnchorPoint, _guiCamera, _includedAmmo, _Editor, false, _type);
    }
    
    /*
    Create Component Object. If a parent is set, Component is placed on parent anchorpoint
    */
    public GameObject CreateComponent(CCCFullComponent _newComponent, CCCBaseAnchorpoint _newComponentAnchorPoint, CCCComponent _parentObject, CCCBaseAnchorpoint _parentObjectAnchorPoint, bool _guiCamera, bool _includedAmmo, bool _Editor, bool _InitWooka, FortressType _type)
    {
    	//create new component	
    	GameObject newComponentObj = null;
    	// A null component falls through and returns null, and so does one without a
    	// GameObjectName.
    	if(_newComponent != null)
    	{
    		if(_newComponent.GameObjectName == null)
    		{
    			return null;
    		}
    		// Instantiates the prefab by name and faction; the code below assumes an object came
    		// back.
    		CGameManager.GetGameObjectInstance(_newComponent.GameObjectName, _newComponent.Faction, out newComponentObj);	
    		// Prefabs with a non-unit x or y scale are normalised: their children move under a new
    		// ScaleParentObj carrying the original scale, so the root has scale 1 and offsets
    		// applied to it later are not scaled.
    		if(newComponentObj.transform.localScale.x != 1 || newComponentObj.transform.localScale.y != 1)
    		{
    			// Children are gathered first because reparenting them inside a GetChild loop
    			// would shift the indices.
    			Transform[] childrenComponentsOrg = new Transform[newComponentObj.transform.childCount];
    			for(int i=0; i<childrenComponentsOrg.Length; i++)
    			{
    				childrenComponentsOrg[i] = newComponentObj.transform.GetChild(i);
    			}
    			GameObject parentObj = new GameObject("ScaleParentObj");
    			parentObj.transform.position = newComponentObj.transform.position;
    			Vector3 scale = newComponentObj.transform.localScale;
    			newComponentObj.transform.localScale = new Vector3(1,1,1);
    			for(int i=0; i<childrenComponentsOrg.Length; i++)
    			{
    				childrenComponentsOrg[i].parent = parentObj.transform;
    			}
    			parentObj.transform.localScale = scale;
    			// Attached only after the root's scale is reset to 1, so the wrapper keeps the
    			// original scale as its own.
    			parentObj.transform.parent = newComponentObj.transform;
    		}
    		//assign fortress component data to newly created object
		   	CheckAndModifyComponentHP(_newComponent);
   			// CheckAndModifyComponentHP has just reset CurrentHp; the new CCCComponent then holds
   			// that same data object.
   			CCCComponent addedComp = newComponentObj.AddComponent<CCCComponent>();
		    addedComp.ComponentFull = _newComponent;
		    // Outside the editor m_bInitWooka is always false; inside it follows _InitWooka.
		    if(!_Editor)
		    {
		    	addedComp.m_bInitWooka = false;
		    }
		    else
		    {
		    	addedComp.m_bInitWooka = _InitWooka;
		    }
		    	
		    // Only children are placed; a root keeps the position it got when instantiated.
		    if(_parentObject != null && _parentObjectAnchorPoint != null)
		    {
		    	SetComponentToAnchorPoint(addedComp, _newComponentAnchorPoint, _parentObject, _parentObjectAnchorPoint);
		    }
		    
		    	    
		    // Create Children
	    	if(_newComponent.Anchorpoints != null && _newComponent.Anchorpoints.Count > 0)
	    	{
		    	// Depth-first: each attached child is built and parented under this component's
		    	// ChildComponents container before this component's colliders and sprites are
		    	// handled, so the GetComponentsInChildren searches further down also reach those
		    	// descendants.
		    	foreach(CCCFullAnchorpoint childAnchorpoint in _newComponent.Anchorpoints)
		    	{
		    		if(childAnchorpoint.AttachedComponent != null)
		    		{
		    			CreateComponent(childAnchorpoint.AttachedComponent, childAnchorpoint.AttachedAnchorpoint, addedComp, childAnchorpoint.Anchorpoint, _guiCamera, _includedAmmo, _Editor, _InitWooka, _type);
		    		}
		    	}    			
	    	}

	    	CComponentSetup componentSetup = newComponentObj.GetComponent<CComponentSetup>();
		    if(componentSetup != null)
		    {
		    	// Sprite and Wooka references are copied from the prefab's setup script so the
		    	// CCCComponent can switch sprites later.
		    	addedComp.BaseSprite = componentSetup.BaseSprite ;
		    	addedComp.EndDoubleSidedSprite = componentSetup.EndDoubleSidedSprite ;
		    	addedComp.EndLeftSidedSprite = componentSetup.EndLeftSidedSprite ;
		    	addedComp.EndRightSidedSprite = componentSetup.EndRightSidedSprite ;
		    	addedComp.WookaLine = componentSetup.WookaLine ;
		    	addedComp.WookaCharacterObject = componentSetup.WookaCharacterObject ;
		    		    	
		    	//Destroy setup data after use
		    	componentSetup.AnchorPoints = null;
		    	// The anchor point helper hierarchy is destroyed immediately, not deferred, so it
		    	// is already gone when the collider and sprite searches later in this call run.
		    	GameObject.DestroyImmediate(componentSetup.AnchorPointParent);

		    	// With a Wooka line present, only its renderer is removed and the line object
		    	// stays referenced; without a line, the whole line parent is destroyed.
		    	if(componentSetup.WookaLineParent != null && componentSetup.WookaLine != null)
		    	{
			    	Renderer meshCollider = componentSetup.WookaLine.GetComponent<Renderer>();
			    	DestroyImmediate(meshCollider);
		    	}
		    	else if(componentSetup.WookaLineParent != null)
		    	{
		    		GameObject.DestroyImmediate(componentSetup.WookaLineParent);
		    	}

		    	// Non-vanity components get one trigger BoxCollider whose size and centre depend
		    	// on category, measured from the base anchor point offset at reference ortho size
		    	// 100, where the multiplier is 1.
		    	if(addedComp.ComponentFull.Category != ComponentCategory.Vanityitem)
			    {
		    		Vector3 componentBaseAPOffset = Instance.GetComponentBaseAnchorPointOffset(addedComp, 100f);
		    		
		    		Vector3 colliderCenterPos = new Vector3(0.0f,6.0f,0.0f);
		    		Vector3 colliderCenterPosRight = new Vector3(8.0f,4.5f,0.0f);
		    		Vector3 colliderCenterPosLeft = new Vector3(-8.0f,4.5f,0.0f);
		    		Vector3 colliderSize = new Vector3(10,11,50);
		    		Vector3 colliderSizeSmall = new Vector3(7,10,50);
	    		
		    		// Default for categories not matched below: the small box centred to the right
		    		// of the base anchor point, e.g. a base anchor point at (-10,0) gives a centre
		    		// of (-2,4.5,0).
		    		Vector3 defaultSize = colliderSizeSmall;
					Vector3 defaultCenter = componentBaseAPOffset + colliderCenterPosRight;
					
					//special position and size for shields and tools
					if(addedComp.ComponentFull.Category == ComponentCategory.Level4)
					{
						// Level4 parts whose base anchor point faces Bottom get the large box
						// raised 6 units; other Level4 parts keep the default.
						CCCFullAnchorpoint baseAP = GetComponentBaseAnchorPoint(addedComp.ComponentFull);
					
						if(baseAP != null && baseAP.Anchorpoint.Orientation == AnchorpointOrientation.Bottom)
						{
							defaultSize = colliderSize;
							defaultCenter = componentBaseAPOffset + colliderCenterPos;
						}
					}
					else if(addedComp.ComponentFull.Category == ComponentCategory.Level0)
					{
						defaultSize = colliderSize;
						defaultCenter = componentBaseAPOffset;
						
						// Level0 weapons shift right for RapidFire or Classic ammo and upward for
						// any other ammo; if GetWeaponType fails, the centre stays on the base
						// anchor point. Non-weapons shift left.
						if(addedComp.ComponentFull.WeaponCategory == WeaponCategory.Weapon)
						{
							AmmoCategory ammoCat;
							if(GetWeaponType(addedComp, out ammoCat))
							{
								if(ammoCat == AmmoCategory.RapidFire || ammoCat == AmmoCategory.Classic)
								{
									defaultCenter += colliderCenterPosRight;
								}
								else
								{
									defaultCenter += colliderCenterPos;
								}
							}
						}
						else
						{
							defaultCenter += colliderCenterPosLeft;
						}
					}
					else if(addedComp.ComponentFull.Category == ComponentCategory.Level2 || addedComp.ComponentFull.Category == ComponentCategory.Level1 || addedComp.ComponentFull.Category == ComponentCategory.Level11 || addedComp.ComponentFull.Category == ComponentCategory.Level10)
					{
						// Matching ignores case; "bridger" also contains "bridge", so such names
						// take the large box and then move 10 left, while other bridges move 10
						// right.
						if(addedComp.ComponentFull.GameObjectName.ToLower().Contains("bridge"))
						{
							defaultSize = colliderSize;
							defaultCenter = componentBaseAPOffset + new Vector3(0.0f,6.0f,0.0f);
							
							if(addedComp.ComponentFull.GameObjectName.ToLower().Contains("bridger"))
							{
								defaultCenter += new Vector3(-10.0f,0.0f,0.0f);
							}
							else
							{
								defaultCenter += new Vector3(10.0f,0.0f,0.0f);
							}
						}
						else
						{
							// Non-bridge components in these categories get a 15x15 box raised 10
							// units.
							defaultSize = new Vector3(15,15,50);
							defaultCenter = componentBaseAPOffset + new Vector3(0.0f,10.0f,0.0f);
						}
					}
					else if(addedComp.ComponentFull.Category == ComponentCategory.Level3)
					{
						// Level3 keeps the small default size but is centred on the object origin
						// rather than on the base anchor point.
						defaultCenter = new Vector3(0,0,0);
					}

     				// Added disabled; in the editor the collider switch enables it after removing
     				// the prefab's own colliders, otherwise it is just switched on.
     				BoxCollider boxCollider = newComponentObj.AddComponent<BoxCollider>();
     				boxCollider.enabled = false;
			        boxCollider.isTrigger = true;
			        boxCollider.size = defaultSize;
			        boxCollider.center = defaultCenter;
			        addedComp.GeneralCollider = boxCollider;
			        
			        
			        //switch in fortress editor, move with parent objects
	    		    if(_Editor)
			        {
			        	// Covers every CCCComponent below this object that already has a
			        	// GeneralCollider, which includes the children built earlier in this call.
			        	SwitchCollidersToGeneralColliders(newComponentObj);
			        }
			        else
			        {
			        	boxCollider.enabled = true;
			        }
			    }
			    else
			    {
			    	//delete default component colliders
			    	DeleteColliders(addedComp);
			    }
			    
		    	//add drag collider child object for component removal
			    if(_Editor)
			    {
			     	// Editor-only child at z -100 with a 20x20 box; the collider switch spares it
			     	// because of its name DragCollider.
			     	GameObject dragCollider = new GameObject("DragCollider");
			    	dragCollider.transform.parent = newComponentObj.transform;
			    	dragCollider.transform.localPosition = new Vector3(0,0,-100);
			    	
			    	BoxCollider boxCollider = dragCollider.AddComponent<BoxCollider>();
					boxCollider.enabled = true;
			    	boxCollider.size = new Vector3(20, 20, 1);
			    	boxCollider.center = new Vector3(0,2.0f,0);
			    }

			    // Falls back to a child named AmmoSpawn when the setup has no spawn point; this
			    // reads componentSetup directly, so Level0 prefabs are expected to carry
			    // CComponentSetup.
			    if(addedComp.ComponentFull.Category == ComponentCategory.Level0 && componentSetup.AmmoSpawnPoint == null)
			    {
			    	Transform ammoSpawnPoint = newComponentObj.transform.FindChild("AmmoSpawn");
			    	if(ammoSpawnPoint != null)
			    	{
			    		componentSetup.AmmoSpawnPoint = ammoSpawnPoint.gameObject;
			    	}
			    }
			    
	    	    //special handling for vanity ---------------------------------------------------------------------------
			    if(addedComp.ComponentFull.Category == ComponentCategory.Vanityitem)
			    {
			    	// The parent is then passed with category Level6, so SetComponentAdditionalHP
			    	// adds 10% of the parent's Hp while that feature flag is on.
			    	newComponentObj.AddComponent<CCCVanityItem>();
			    	
			    	//increase parenting component hp
			    	SetComponentAdditionalHP(_parentObject, ComponentCategory.Level6);
			    	
			    	if(!_Editor)
			    	{
				    	//remove vanity colliders, so there are no weapons shooting at buff items 
				    	Collider[] childColliders = newComponentObj.GetComponentsInChildren<Collider>();
				    	foreach(Collider col in childColliders)
				    	{
				    		Destroy(col);
				    	}
			    	}
			    }
			    else if(addedComp.ComponentFull.Category == ComponentCategory.Level1)
			    {
			    	//wooka wooka get creation info and init

			   		GameObject wKing = null; 
			   		// Only Knights get a king. The normal WookaKing with its Normal state is used
			   		// unless a match manager exists, the mode is LocalMultiplayerport and this is
			   		// the enemy fortress; in that case WookaEvilKing is loaded, and
			   		// WookaKingObject and the state are left unset.
			   		if(addedComp.ComponentFull.Faction == Faction.Knights )
			   		{
			   			if(CCCMatchManager.Instance == null || CGameManager.MatchModus != MatchType.LocalMultiplayerport || _type != FortressType.EnemyPlayer)
			   			{
			    			CGameManager.GetGameObjectInstance("WookaKing", addedComp.ComponentFull.Faction, out wKing);
							addedComp.WookaKingObject = wKing;
							addedComp.SetWookaKingState(CCCComponent.WookaKingState.Normal);
			  			}
			  			else
			  			{
			    			CGameManager.GetGameObjectInstance("WookaEvilKing", addedComp.ComponentFull.Faction, out wKing);
							//special evil wooka king is only a visualisation at fortress and uses no code stuff...
			  			}
			  		}
			  		else
			  		{
			    		CDralaviaDebug.LogWarning("No WookaKing asset for pirates!", CDralaviaLogType.Game);
			  		}
			  		
			  		if(wKing != null)
			  		{
						wKing.transform.parent = addedComp.transform;

						float modScale = 1.0f;

						// In GUI mode the king's particles are stopped and it sits at the base
						// anchor offset scaled to OrthoCamSize; otherwise it uses reference size
						// 100.
						if(_guiCamera)
						{
							wKing.transform.localScale *= modScale;
       
						    ParticleSystem[] partSys = wKing.GetComponentsInChildren<ParticleSystem>();
						    if(partSys != null )
						    {
						    	foreach(ParticleSystem ps in partSys)
						    	{
									ps.Stop();
						    	}
						    }
						    
		               		Vector3 componentBaseAPOffset = GetComponentBaseAnchorPointOffset(addedComp, CCCGlobals.OrthoCamSize);
	
	               			wKing.transform.localPosition = componentBaseAPOffset;
		               	}
		               	else
		               	{
		               		Vector3 componentBaseAPOffset = GetComponentBaseAnchorPointOffset(addedComp, 100f);
		               		wKing.transform.localPosition = componentBaseAPOffset;
		               	}
						// Final nudge of 1.02 down and 2 along -z, scaled by modScale, which is 1
						// here.
						wKing.transform.localPosition += new Vector3(0 ,-1.02f*modScale,-2);
			  		}
			    }
			    
			    //create included ammo
			    if(_includedAmmo && addedComp.ComponentFull != null && addedComp.ComponentFull.Category == ComponentCategory.Level0 && addedComp.ComponentFull.WeaponCategory == WeaponCategory.Cannon && componentSetup.AmmoSpawnPoint != null)
			    {
			    	//create ammo
			    	Vector3 newAmmoLocalPosition = Vector3.zero;  
			    	Quaternion newLocalRotation = new Quaternion();
			    	
			    	// The spawn point's own local position is overwritten with the GUI-scaled
			    	// value, so spawn point and ammo agree; e.g. with an ortho size of 50,
			    	// (0,10,0) becomes (0,5,0).
			    	newAmmoLocalPosition = componentSetup.AmmoSpawnPoint.transform.localPosition;
			    	if(_guiCamera)
			    	{
			    		newAmmoLocalPosition *= CCCGlobals.OrthoCamSize/100f;
			    	}
			    	componentSetup.AmmoSpawnPoint.transform.localPosition = newAmmoLocalPosition;
			    	
			    	newLocalRotation = componentSetup.AmmoSpawnPoint.transform.localRotation;
			    	
			    	// The display ammo is the cannon's standard ammo, parented to the component
			    	// with the spawn point's local pose.
			    	GameObject newAmmoObj = CreateAmmoObject(addedComp.ComponentFull.StandardAmmoId);
			    	newAmmoObj.transform.parent = newComponentObj.transform;
			    	newAmmoObj.transform.localPosition = newAmmoLocalPosition;
			    	newAmmoObj.transform.localRotation = newLocalRotation;
			    	
			    	// The ammo's colliders are removed so the displayed shot takes part in no
			    	// collisions.
			    	Collider[] childColliders = newAmmoObj.GetComponentsInChildren<Collider>();
			    	if(childColliders != null && childColliders.Length > 0)
			    	{
			    		foreach(Collider childCol in childColliders)
			    		{
			    			Destroy(childCol);
			    		}
			    	}
			    }
		    
		    	//set orthographic scale and sprite type
		    	if(_guiCamera)
		    	{
		    		// Non-vanity sprites are made pixel perfect. For vanity items other than
		    		// streamers, windwheels and wells, the setup object is scaled once by
		    		// OrthoCamSize/100 and the loop stops; those three types instead get every
		    		// sprite made pixel perfect and every non-root sprite's position scaled.
		    		tk2dSprite[] childSprites = newComponentObj.GetComponentsInChildren<tk2dSprite>();
					foreach(tk2dSprite cs in childSprites)
					{
						if(componentSetup.ComponentCategory != ComponentCategory.Vanityitem)
						{
							cs.MakePixelPerfect();
						}
						else
						{
							if(!componentSetup.name.ToLower().Contains("streamer") &&
							   !componentSetup.name.ToLower().Contains("windwheel") &&
							   !componentSetup.name.ToLower().Contains("well"))
							{
								componentSetup.transform.localScale *= (CCCGlobals.OrthoCamSize/100f);
								break;
							}
							
							cs.MakePixelPerfect();
							if(cs.gameObject != newComponentObj)
							{
								cs.gameObject.transform.localPosition *= (CCCGlobals.OrthoCamSize/100f);
							}
						}
					}
					
					// GUI previews have particle emission switched off on every system in the
					// subtree.
					ParticleSystem[] partSysts = newComponentObj.GetComponentsInChildren<ParticleSystem>();
					if(partSysts != null)
					{
						foreach(ParticleSystem part in partSysts)
						{
							ParticleSystem.EmissionModule emissionModule = part.emission;
							emissionModule.enabled = false;
						}
					}
		    	}
		    }
		}
	
    	return newComponentObj;
    }
    
    /// <summary>
    /// Resets CurrentHp from Hp, using 60% for defect components and truncating, e.g. a defect
    /// component with Hp 101 gets 60.
    /// </summary>
    public void CheckAndModifyComponentHP(CCCFullComponent _Component)
    {
    	if(!_Component.Defect)
    	{
    		_Component.CurrentHp = (int)(_Component.Hp);
    	}
    	else
    	{
    		_Component.CurrentHp = (int)((float)_Component.Hp*0.6f);
    	}
    }
    
    /// <summary>
    /// Adds a share of the parent's max Hp to both its CurrentHp and AdditionalHP: 5% for Level1
    /// and 10% for any other category, truncated, e.g. Hp 95 gives 9. Each call adds again. It is
    /// skipped when the global flag is off, the parent or its data is missing, or the parent is
    /// already at 0 HP.
    /// </summary>
    public void SetComponentAdditionalHP(CCCComponent _parentObject, ComponentCategory _buffObjectCategory)
    {
    	if(!CCCGlobals.bEditorFortressVanityItemAddHp)
    	{
    		return;
    	}
    	
    	if(_parentObject != null && _parentObject.ComponentFull != null && _parentObject.ComponentFull.CurrentHp > 0)
    	{
    		int hpAdd = 0;
    		
    		if(_buffObjectCategory == ComponentCategory.Level1)
    		{
    			hpAdd = (int)((float)_parentObject.ComponentFull.Hp*0.05f);
    		}
    		else
    		{
    			hpAdd = (int)((float)_parentObject.ComponentFull.Hp*0.1f);
    		}
    			
    		_parentObject.ComponentFull.CurrentHp += hpAdd;
    		_parentObject.AdditionalHP += hpAdd;
    		
    		if(CCCGlobals.bGeneralShowDebugInfos)
    		{
    			CDralaviaDebug.Log(_parentObject.ComponentFull.GameObjectName + " AddCat: " + _buffObjectCategory.ToString() + " AddHP: " + _parentObject.AdditionalHP + " CurrentHP: " + _parentObject.ComponentFull.CurrentHp, CDralaviaLogType.Game);
    		}
    	}
    }
    
    public void SwitchCollidersToGeneralColliders(GameObject parentObj)
    {
    	SwitchCollidersToGeneralColliders(parentObj, false);
    }
    
    public void SwitchCollidersToGeneralColliders(GameObject parentObj, bool _bRemoveCollider)
    {
    	// Applies the per-component switch to every CCCComponent in the subtree that has a general
    	// collider; the immediate-removal flag is passed through.
    	CCCComponent[] foundComp = parentObj.GetComponentsInChildren<CCCComponent>();
    	if(foundComp != null && foundComp.Length > 0)
    	{
    		foreach(var comp in foundComp)
    		{
    			if(comp.GeneralCollider != null)
    			{
    				SwitchCollidersToGeneralColliders(comp, _bRemoveCollider);
    			}
    		}
    	}
    }
    
    // disable component collders and acitvate general
    public void SwitchCollidersToGeneralColliders(CCCComponent obj)
    {
    	SwitchCollidersToGeneralColliders(obj, false);
    }
    
    public void SwitchCollidersToGeneralColliders(CCCComponent obj, bool _bRemoveCollider)
    {
    	// Components without a general collider are left untouched, so their own colliders
    	// survive.
    	if(obj.GeneralCollider == null)
    	{
    		return;
    	}
    	// Collects colliders with CUnityUtils.GetScripts, passing the name of the ChildComponents
    	// container. Every one other than the GeneralCollider and any named DragCollider is
    	// destroyed: deferred by default, immediately when _bRemoveCollider is true.
    	List<Collider> objScripts = CUnityUtils.GetScripts<Collider>(obj.transform, "ChildComponents");
     	if( objScripts != null )
		{
			for( int iObjScriptsIdx = 0; iObjScriptsIdx < objScripts.Count; ++iObjScriptsIdx )
			{
				if(objScripts[iObjScriptsIdx] != null && objScripts[iObjScriptsIdx] != obj.GeneralCollider && objScripts[iObjScriptsIdx].name != "DragCollider")
				{
					if(!_bRemoveCollider)
					{
						Destroy(objScripts[iObjScriptsIdx]);
					}
					else
					{
						DestroyImmediate(objScripts[iObjScriptsIdx]);
					}
					objScripts[iObjScriptsIdx] = null;					
				}
			}
		}
		
		// The general collider is enabled last, after the others have been scheduled for removal.
		obj.GeneralCollider.enabled = true;    	
    }
    
    public void DeleteColliders(CCCComponent obj)
    {
    	// Same collection as the collider switch, but every collider found is destroyed with
    	// deferred Destroy; used for vanity items, which get no general collider.
    	List<Collider> objScripts = CUnityUtils.GetScripts<Collider>(obj.transform, "ChildComponents");
     	if( objScripts != null )
		{
			for( int iObjScriptsIdx = 0; iObjScriptsIdx < objScripts.Count; ++iObjScriptsIdx )
			{
				if(objScripts[iObjScriptsIdx] != null)
				{
					Destroy(objScripts[iObjScriptsIdx]);
					objScripts[iObjScriptsIdx] = null;					
				}
			}
		}		
    }
    
    
    public GameObject CreateAmmoObject(int _ammoId)
    {
    	// Default overload spawning at x 3000 with a default rotation.
    	return CreateAmmoObject(_ammoId, new Vector3(3000,0,0), default(Quaternion));
    }
    	
    public GameObject CreateAmmoObject(int _ammoId, Vector3 _position, Quaternion _rotation)
    {
    	string ammoObjectName = string.Empty;
    	Faction faction;
    	
    	// A null lookup result makes the property access below throw, which lands in the catch;
    	// any lookup failure falls back to the Knights asset Medieval_CannonAmmo_A.
    	try
    	{
	    	CCCEditableAmmo ammo = CCCEditableAmmo.Manager.GetById(_ammoId);
	    	if(ammo == null && CCCGlobals.bGeneralShowDebugInfos)
	    	{
	    		CDralaviaDebug.Log("CCCController: GetById Ammo Error", CDralaviaLogType.Data);
	    	}
	    	
	    	ammoObjectName = ammo.GameObjectName;
	    	faction = ammo.Faction;
    	}
    	catch(Exception catchException)
    	{
    		faction = Faction.Knights;
    		ammoObjectName = "Medieval_CannonAmmo_A";

	    	if(CCCGlobals.bGeneralShowDebugInfos)
	    	{
    			CDralaviaDebug.Log("CatchError: " + catchException.Message, CDralaviaLogType.Data);
	    	}
    	}
    	
    	GameObject newAmmoObj = null;

    	CGameManager.GetGameObjectInstance(ammoObjectName, faction, out newAmmoObj, _position, _rotation);	
    	// Local position is zeroed right after spawning; callers such as CreateComponent reparent
    	// the object and set its local pose afterwards.
    	newAmmoObj.transform.localPosition = Vector3.zero;
    	
    	CAmmoSetup ammoSetup = newAmmoObj.GetComponent<CAmmoSetup>();

    	// The prefab's CAmmoSetup is removed, as setup scripts are elsewhere in this class.
    	if(ammoSetup != null)
    	{
    		Destroy(ammoSetup);
    	}
    	
    	return newAmmoObj;
	}
	
	public CCCBaseAmmoStage GetAmmoStage(int stageOff, CCCEditableAmmo _editableAmmo)
	{
		CCCBaseAmmoStage selectedStage = null;
		if(_editableAmmo != null)
		{
			// Picks the stage whose Stage equals stageOff; with duplicate stage numbers, the last
			// match wins.
			foreach(CCCBaseAmmoStage ammoStage in _editableAmmo.AmmoStages)
			{
				if(ammoStage.Stage == stageOff)
				{
					selectedStage = ammoStage;
				} 
			}
		}
		
		if(selectedStage != null)
		{
    		// Zero Damage, Mass or SpeedFactor on the found stage are filled from the ammo
    		// defaults, with Mass 10 and SpeedFactor 1 when those defaults are zero too. The found
    		// stage object itself is changed, so the filled values stay on it.
    		if(selectedStage.Damage == 0)
    		{
    			selectedStage.Damage = _editableAmmo.DefaultDamage;
    		}
    		if(selectedStage.Mass == 0)
    		{
    			if(_editableAmmo.DefaultMass != 0)
    			{
    				selectedStage.Mass = _editableAmmo.DefaultMass;
    			}
    			else
    			{
    				selectedStage.Mass = 10;
    			}
    		}
    		if(selectedStage.SpeedFactor == 0)
    		{
    			if(_editableAmmo.DefaultSpeedFactor != 0)
    			{
    				selectedStage.SpeedFactor = _editableAmmo.DefaultSpeedFactor;
    			}
    			else
    			{
    				selectedStage.SpeedFactor = 1f;
		    		CDralaviaDebug.LogWarning("Ammo default speed factor 1.0f " + _editableAmmo.GameObjectName, CDralaviaLogType.Data);
    			}
    		}
		}
		else
		{
			// No matching stage: a new stage object carrying the ammo's defaults is returned; with
			// no ammo at all it gets stage 0, damage 50, mass 10, speed factor 1 and a warning.
			selectedStage = new CCCBaseAmmoStage();
			if(_editableAmmo == null)
			{
				selectedStage.Stage = 0;
				selectedStage.Damage = 50;
				selectedStage.Mass = 10;
				selectedStage.SpeedFactor = 1;
				
				CDralaviaDebug.LogWarning("None Ammo Values", CDralaviaLogType.Data);
			}
			else
			{
    			selectedStage.Damage = _editableAmmo.DefaultDamage;
    			if(_editableAmmo.DefaultMass != 0)
    			{
    				selectedStage.Mass = _editableAmmo.DefaultMass;
    			}
    			else
    			{
    				selectedStage.Mass = 10;
    			}
    			if(_editableAmmo.DefaultSpeedFactor != 0)
    			{
    				selectedStage.SpeedFactor = _editableAmmo.DefaultSpeedFactor;
    			}
    			else
    			{
    				selectedStage.SpeedFactor = 1;
    			}
			}			
		}
	
		return selectedStage;
	}
    
    // set local position of childComponent (only offset) and set parent
    public void SetComponentToAnchorPoint(CCCComponent _childComponent, CCCBaseAnchorpoint _childAnchorPoint, CCCComponent _parentComponent, CCCBaseAnchorpoint _parentAnchorPoint)
    {
    	// Places the child so that its anchor point lands on the parent's: local position = parent
    	// anchor offset - child anchor offset under the parent's ChildComponents container, e.g.
    	// parent anchor (20,0) and child anchor (-5,3) give (25,-3,0). Any null argument leaves
    	// the child where it is.
    	if(_childComponent != null && _childAnchorPoint != null && _parentComponent != null && _parentAnchorPoint != null)
    	{
     		Transform childObj = _childComponent.transform;
    		Transform parentObj = _parentComponent.transform;
    		
    		if(childObj != null)
    		{
    			Transform parentOrgaObj = GetParentOrgaObject(_parentComponent);
    			
    			childObj.parent = parentOrgaObj;
				Vector3 parentPos = new Vector3(_parentAnchorPoint.OffsetX, _parentAnchorPoint.OffsetY, 0); 
				Vector3 childPos = new Vector3(_childAnchorPoint.OffsetX, _childAnchorPoint.OffsetY, 0); 
				
				
				childObj.localPosition = parentPos - childPos;

				// Share of the attach offset's z that is later moved onto the child's own
				// ChildComponents container instead of onto the child.
				float moveZDelta = 0;//modify walls and weapons offset
				
				//special pirateship translation
				if(_parentComponent.ComponentFull.Faction == Faction.Pirates && _parentComponent.ComponentFull.Category == ComponentCategory.Level2 && _parentAnchorPoint.Orientation == AnchorpointOrientation.Top && _parentComponent.ComponentFull.GameObjectName.Contains("Base") &&
				   (_childComponent.ComponentFull.Category == ComponentCategory.Level4 || _childComponent.ComponentFull.Category == ComponentCategory.Level0))
				{
					// Level4 and Level0 children on the top anchor of a pirate Level2 "Base" part
					// are pulled back by the full attach offset instead of pushed forward.
					childObj.localPosition -= CCCGlobals.componentAttachOffset;
				}
				else
				{
					//general component attach offset +  moveup for achorpoint alignment
					if(_childComponent.ComponentFull.Category == ComponentCategory.Level4 || _childComponent.ComponentFull.Category == ComponentCategory.Level0)
					{
						// Level4 and Level0 get half the attach offset here; the other half of z
						// goes to their ChildComponents container below, so anything attached to
						// them ends up at the full offset.
						childObj.localPosition += CCCGlobals.componentAttachOffset*0.5f;;
						moveZDelta = CCCGlobals.componentAttachOffset.z*0.5f;
					}
					else if(_childComponent.ComponentFull.Category == ComponentCategory.Level2)
					{
						//less move up for top and middle ladders
						float moveZDeltaLad = 0;
						// Level2 children take 70% of the z offset for "Top" names, 75% for
						// "Middle", else 82%, 80% or 78% by StageDef 0, 1 or higher; the remainder
						// goes to their container. E.g. with a z offset of 10, a "Top" part moves
						// 7 and its container 3.
						if(_childComponent.ComponentFull.GameObjectName.Contains("Top"))
						{
							moveZDeltaLad = CCCGlobals.componentAttachOffset.z*0.7f;
						}
						else if(_childComponent.ComponentFull.GameObjectName.Contains("Middle"))
						{
							moveZDeltaLad = CCCGlobals.componentAttachOffset.z*0.75f;
						}
						else if(_childComponent.ComponentFull.StageDef == 0)
						{
							moveZDeltaLad = CCCGlobals.componentAttachOffset.z*0.82f;
						}
						else if(_childComponent.ComponentFull.StageDef == 1)
						{
							moveZDeltaLad = CCCGlobals.componentAttachOffset.z*0.8f;
						}
						else
						{
							moveZDeltaLad = CCCGlobals.componentAttachOffset.z*0.78f;
						}
						childObj.localPosition += new Vector3(0, 0, moveZDeltaLad);
						moveZDelta = CCCGlobals.componentAttachOffset.z-moveZDeltaLad;
					}
					else if(_childComponent.ComponentFull.Category == ComponentCategory.Vanityitem)
					{
						// Vanity offsets as fractions of the attach offset: pirate planks -35%,
						// other pirate items +25%, names with "shieldmode" -14%,
						// Level2VanityTopLeft anchors +25% and all others -45%.
						if(_childComponent.ComponentFull.Faction == Faction.Pirates)
						{
							if(_childComponent.ComponentFull.GameObjectName.ToLower().Contains("plank"))
							{
								childObj.localPosition -= CCCGlobals.componentAttachOffset*0.35f;
							}
							else
							{
								childObj.localPosition += CCCGlobals.componentAttachOffset*0.25f;
							}
						}
						else if(_childComponent.ComponentFull.GameObjectName.ToLower().Contains("shieldmode"))
						{
							childObj.localPosition -= CCCGlobals.componentAttachOffset*0.14f;
						}
						else
						{
							if(_childAnchorPoint.BaseType == AnchorpointType.Level2VanityTopLeft)
							{
								childObj.localPosition += CCCGlobals.componentAttachOffset*0.25f;
							}
							else
							{
								childObj.localPosition -= CCCGlobals.componentAttachOffset*0.45f;
							}
						}
					}
					else
					{
						// Every other category gets the full attach offset.
						childObj.localPosition += CCCGlobals.componentAttachOffset;
					}
				}
				
				//move up wall and weapons
				if(moveZDelta > 0)
				{
					// GetParentOrgaObject creates the container on demand; because children are
					// built after this call, grandchildren land inside the shifted container.
					Transform childOrgaObj = GetParentOrgaObject(_childComponent);
					childOrgaObj.localPosition = new Vector3(0,0,moveZDelta);
				}
				
				//move down complete component if child, because bottom is important for floor connection
				if(_parentComponent.ComponentFull.Category == ComponentCategory.Level1 && _childComponent.ComponentFull.Category != ComponentCategory.Vanityitem)
				{
					// For a non-vanity child of a Level1 parent, an anchor within 1 unit in x of
					// the parent's base anchor point adds another full attach offset.
					CCCFullAnchorpoint baseAp = GetComponentBaseAnchorPoint(_parentComponent.ComponentFull);
					if(baseAp != null && Mathf.Abs(_parentAnchorPoint.OffsetX - baseAp.Anchorpoint.OffsetX) < 1f)
					{
						//move up
						childObj.localPosition += CCCGlobals.componentAttachOffset;
					}
				}
    		}
    	}
    }

	private Transform GetParentOrgaObject(CCCComponent _compScript)
	{
		// Returns the ChildComponents child, creating it at local zero when absent;
		// ParentOrgaObject is only assigned when the container is created here.
		Transform parentOrgaObject = _compScript.transform.Find("ChildComponents");
		if(parentOrgaObject == null)
		{
			//create childComponents object
			GameObject childCompOrgaObject = new GameObject("ChildComponents");
			parentOrgaObject = childCompOrgaObject.transform;
			parentOrgaObject.parent = _compScript.transform;
			parentOrgaObject.localPosition = Vector3.zero;
			_compScript.ParentOrgaObject = parentOrgaObject;
		}
		
		return parentOrgaObject;
	}
    
    public bool CheckForFightValidFortress(GameObject _fortress)
    {
    	if(_fortress == null)
    	{
    		return false;
    	}
    	
    	CCCComponent fortressBase = _fortress.GetComponent<CCCComponent>();
    	// Needs a CCCComponent with data on the root; the tree walk starts at depth index 0.
    	if(fortressBase != null && fortressBase.ComponentFull != null && CheckForFightValidFortress(fortressBase.ComponentFull, 0))
		{
			return true;
		}
		
		return false;		
    }
    
    public bool CheckForFightValidFortress(CCCFullComponent _component, int _recursiveIdx)
    {
    	// Depth guard: a call with index 11 returns false, so a Level0 attached up to 11 levels
    	// below the root is still found while deeper ones are not.
    	if(_recursiveIdx > 10)
    	{
    		return false;
    	}
    	
    	++_recursiveIdx;
    	
    	// The root must itself be alive and have an anchor list; a root that is Level0 does not
    	// count on its own.
    	if(_component == null || _component.Anchorpoints == null || _component.CurrentHp <= 0)
    	{
    		return false;
    	}
    	
    	// True on the first living Level0 child; living non-weapon children are searched
    	// recursively, and dead ones cut off their whole branch.
    	foreach( CCCFullAnchorpoint anchorpoint in _component.Anchorpoints )
		{
			if(anchorpoint.AttachedComponent != null && anchorpoint.AttachedComponent.CurrentHp > 0)
			{
				if((anchorpoint.AttachedComponent.Category == ComponentCategory.Level0)) //fight component
				{
					return true;
				}
				else if(CheckForFightValidFortress(anchorpoint.AttachedComponent, _recursiveIdx))
				{
					return true;
				}
			}
		}
    	
    	return false;
    }
    
    // Get Global Position of a Component
    public Vector2 GetComponentPosition(CCCComponent _component)
    {
    	if(_component == null)
		{
			return Vector2.zero;
		}
    	
    	// 2D world position plus the base anchor point offset.
    	Vector2 localPos = (Vector2)_component.transform.position;
		Vector2 baseAPCorrVect = Vector2.zero;
		// Uses an explicit BaseAnchorpoint or the single candidate; with several candidates no
		// correction is added, unlike GetComponentBaseAnchorPoint, which picks one.
		if(_component.ComponentFull.BaseAnchorpoint == null)
		{
			List<CCCFullAnchorpoint> possibleBaseAP = GetPossibleBaseAnchorPoints(_component.ComponentFull);
			if(possibleBaseAP != null && possibleBaseAP.Count == 1)
			{
				baseAPCorrVect = new Vector2(possibleBaseAP[0].Anchorpoint.OffsetX, possibleBaseAP[0].Anchorpoint.OffsetY);
			}
		}
		else
		{
			baseAPCorrVect = new Vector2(_component.ComponentFull.BaseAnchorpoint.Anchorpoint.OffsetX, _component.ComponentFull.BaseAnchorpoint.Anchorpoint.OffsetY);
		}
		
		localPos += baseAPCorrVect;
		
		return localPos;
    }
    
    // Return list of possible ap if base ap is null
    // return null (error) or list with at least 1 element (base ap)
    public List<CCCFullAnchorpoint> GetPossibleBaseAnchorPoints(CCCFullComponent _component)
    {
    	if(_component == null || _component.Anchorpoints == null)
    	{
    		return null;
    	}
    	List<CCCFullAnchorpoint> possibleBaseAP = new List<CCCFullAnchorpoint>();
    	
    	foreach( CCCFullAnchorpoint anchorPointIdx in _component.Anchorpoints )
		{
			// Anchor points with a null or empty AttachTypes list count as base candidates.
			if((anchorPointIdx.Anchorpoint.AttachTypes == null || anchorPointIdx.Anchorpoint.AttachTypes.Count == 0))
			{
				possibleBaseAP.Add(anchorPointIdx);
			}
		}
		
		if(possibleBaseAP.Count == 0)
		{
			possibleBaseAP = null;
		}
			
		return possibleBaseAP;
    }
    
    public Vector3 GetComponentBaseAnchorPointOffset(CCCComponent _component, float _GuiOrthoSize)
    {
    	CCCFullAnchorpoint baseAP;
    	return GetComponentBaseAnchorPointOffset(_component, _GuiOrthoSize, out baseAP);
    }
    
    // Calculate Global Offset from BaseAnchorpoint (AP ist used as local offset value) with Orthocamsize
    public Vector3 GetComponentBaseAnchorPointOffset(CCCComponent _component, float _GuiOrthoSize, out CCCFullAnchorpoint _baseAP)
    {
    	Vector3 componentBAPOffset = Vector3.zero;
    	// Offsets are stored for reference ortho size 100, so a GUI size of 50 halves them: anchor
    	// (20,-8) becomes (10,-4,0). With no base anchor point the offset is zero.
    	float compDimMultiplier = _GuiOrthoSize/100f;//divide by 100 is reference ortho size
    
    	CCCFullAnchorpoint baseAP = GetComponentBaseAnchorPoint(_component.ComponentFull);
    	if(baseAP != null)
    	{
    		componentBAPOffset.x = baseAP.Anchorpoint.OffsetX * compDimMultiplier;
    		componentBAPOffset.y = baseAP.Anchorpoint.OffsetY * compDimMultiplier;
    		componentBAPOffset.z = 0;
    	}
    	_baseAP = baseAP;
    	return componentBAPOffset;
    }  
    
    // Get Correctly Base APoint
    public CCCFullAnchorpoint GetComponentBaseAnchorPoint(CCCFullComponent _component)
    {
    	CCCFullAnchorpoint baseAP = null;
    	// An explicit BaseAnchorpoint always wins over the candidate search.
    	if(_component.BaseAnchorpoint != null)
    	{
    		baseAP = _component.BaseAnchorpoint;	
    	}
    	else
    	{
			List<CCCFullAnchorpoint> possibleBaseAP = GetPossibleBaseAnchorPoints(_component);
			if(possibleBaseAP != null && possibleBaseAP.Count > 0)
			{
				if(possibleBaseAP.Count == 1)
				{
					baseAP = possibleBaseAP[0];
				}
				else
				{
					//more than one ap choose most left and most down
					float apOffsetXtest = 0;
					float apOffsetYtest = 0;
					CCCFullAnchorpoint possibleAPTest = null;
					foreach(CCCFullAnchorpoint pAP in possibleBaseAP)
					{
						// A candidate replaces the current pick only if both its absolute OffsetX
						// and its OffsetY are no larger. E.g. (-10,0) first, then (5,-3) replaces
						// it, while (0,2) afterwards would not. The result depends on list order.
						if(possibleAPTest == null || (apOffsetXtest >= Mathf.Abs(pAP.Anchorpoint.OffsetX) && apOffsetYtest >= pAP.Anchorpoint.OffsetY))
						{
							possibleAPTest = pAP;
							apOffsetXtest = Mathf.Abs(pAP.Anchorpoint.OffsetX);
							apOffsetYtest = pAP.Anchorpoint.OffsetY;
						}
					}
					baseAP = possibleAPTest;
				}
    		}
    		else
    		{
    			// No candidates logs an error and returns null; callers here check for null.
    			CDralaviaDebug.LogError("CGameManager: keine Ankerpunktdaten", CDralaviaLogType.Data);
    		}
		}
		
		return baseAP;
    }
    
    // use this for gui orientation
    public Vector3 GetComponentCenterPosition(GameObject _componentObj, float _GuiOrthoSize, bool _flipped = false)
    {
    	if(_componentObj == null )
		{
			CDralaviaDebug.LogError( "GetComponentCenterPosition : ComponentObject null" );
			return Vector3.zero;
		}
		
		CCCComponent comp = _componentObj.GetComponent<CCCComponent>();
	    // A null component on the object is handled by the overload, which warns and returns zero.
	    return  GetComponentCenterPosition(comp, _GuiOrthoSize, _flipped);
    }
    
    
    //used for menus and available components
    //  Ortho
    //		GroupComp			|	ReferenceComp	|	GroupComp
    //		-35					|		0			|	35
    // Vec*		AtachAp*BaseAP		|	AtachAp*BaseAP	|	AtachAp*BaseAP
    // 
    //  Bottom
    // 	
    // 																***
    //		GroupComp					ReferenceComp				GroupComp
    //										***
    // Vec*		AtachAp*BaseAP				AtachAp*BaseAP				AtachAp*BaseAP
    //									+-40| 0 |-40
		
    public Vector3 GetComponentCenterPosition(CCCComponent _component, float _GuiOrthoSize, bool _flipped)
    {
    	if(_component == null )
		{
			CDralaviaDebug.LogWarning( "GetComponentCenterPosition : Component null" );
			return Vector3.zero;
		}

		// Knights use fixed layout constants; every other faction uses the negated mesh-bounds
		// centre.
		if(_component.ComponentFull.Faction == Faction.Knights)
		{
			if(_GuiOrthoSize <= 0)
			{
				_GuiOrthoSize = CCCGlobals.OrthoCamSize;
			}
			// Ratio of the global ortho size to the requested one; a non-positive request uses the
			// global size, giving 1 and so no rescaling.
			float normGui = CCCGlobals.OrthoCamSize/_GuiOrthoSize;
			 
			CCCFullAnchorpoint baseAP;
			Vector3 baseAPOffset = GetComponentBaseAnchorPointOffset(_component, _GuiOrthoSize, out baseAP);
			
			Vector3 halfCompsOffset;
			Vector3 componentPositionCorrect = Vector3.zero;
			
			//possible ortho constellation
			if(baseAP != null && baseAP.Anchorpoint.Orientation == AnchorpointOrientation.Top)
			{
        		// For a base anchor facing Top, Rocket weapons drop 5, Classic weapons 5.5, and
        		// Level4 parts 10.
        		if(_component.ComponentFull.Category == ComponentCategory.Level0)
        		{
					componentPositionCorrect = new Vector3(0, 0, 0);
					AmmoCategory ammoCat;
					if(GetWeaponType(_component, out ammoCat))
					{
						if(ammoCat == AmmoCategory.Rocket)
						{
							componentPositionCorrect += new Vector3(0,-5,0);
						}
						else if(ammoCat == AmmoCategory.Classic)
						{
							componentPositionCorrect += new Vector3(0,-5.5f,0);
						}					
					}
        		}
        		else if(_component.ComponentFull.Category == ComponentCategory.Level4 )
        		{
        			componentPositionCorrect = new Vector3(0, -10, 0);
        		}

				// Exclusive or of "left base anchor" and _flipped: exactly one true gives -35 in
				// x, otherwise +35.
				if((IsLeftBaseAPComponent(_component.ComponentFull) && !_flipped) || (!IsLeftBaseAPComponent(_component.ComponentFull) && _flipped != false))
				{
					halfCompsOffset = new Vector3(-35, 0, 0);
				}
				else
				{
					halfCompsOffset = new Vector3(35, 0, 0);
				}		
			
			}
			//possible picker constellations
			else
			{
				// Picker layout: Level3 moves 15 right, Level0 rises 8, and Mortar weapons rise 2
				// more.
				if(_component.ComponentFull.Category == ComponentCategory.Level3)
				{
					componentPositionCorrect = new Vector3(15, 0, 0);
				}
				else if(_component.ComponentFull.Category == ComponentCategory.Level0)
				{
					componentPositionCorrect = new Vector3(0, 8, 0);
					
					AmmoCategory ammoCat;
					if(GetWeaponType(_component, out ammoCat))
					{
						if(ammoCat == AmmoCategory.Mortar)
						{
							componentPositionCorrect += new Vector3(0,2,0);	
						}
					}
				}

				CCCFullAnchorpoint vanityBaseAP = null;
				if(_component.ComponentFull.Category == ComponentCategory.Vanityitem)
				{
					vanityBaseAP = GetComponentBaseAnchorPoint(_component.ComponentFull);
				}
				// Vanity items whose base anchor is Level3VanityNote sit 40 up; everything else,
				// including names containing "rapunzel", sits 40 down.
				if(vanityBaseAP != null && !_component.ComponentFull.GameObjectName.ToLower().Contains("rapunzel") )
				{
					if(vanityBaseAP.Anchorpoint.AttachTypes != null && vanityBaseAP.Anchorpoint.BaseType == AnchorpointType.Level3VanityNote)
					{
						halfCompsOffset = new Vector3(0, 40, 0);
					}
					else
					{
						halfCompsOffset = new Vector3(0, -40, 0);
					}
				}
				else
				{
					halfCompsOffset = new Vector3(0, -40, 0);
				}
			}
			
			if(_flipped)
			{
				// Flipping mirrors only the base anchor offset; the side constant already follows
				// the flip above.
				baseAPOffset.x = baseAPOffset.x*-1f;
			}
			
			if(normGui != 1.0f)
			{
				// Constants are written for the global ortho size, e.g. global 100 and GUI 50 give
				// normGui 2, turning -35 into -17.5.
				componentPositionCorrect = componentPositionCorrect/normGui;
				halfCompsOffset = halfCompsOffset/normGui;
			}
			
			// Subtracting the base anchor offset moves the base anchor point to the layout
			// position.
			Vector3 finalPos = halfCompsOffset + componentPositionCorrect - baseAPOffset;
			
			return finalPos;
		}
		else
    	{
			// Non-Knights are centred by moving by the negated centre of their mesh bounds.
			return GetObjectDimensions(_component.gameObject).m_vCenterPos*-1f;
    	}
    }
    
    public static ObjectDimensions GetObjectDimensions( GameObject _Obj )
	{
		if( _Obj == null )
			return new ObjectDimensions();
			
		// Min starts at MaxValue and max at MinValue so the first vertex sets both; with no meshes
		// these cancel and the centre comes out as zero.
		const float fMaxSize = float.MaxValue;
		const float fMinSetSize = float.MinValue;
		
		Vector3 vMinSize = new Vector3( fMaxSize, fMaxSize, fMaxSize );
		Vector3 vMaxSize = new Vector3( fMinSetSize, fMinSetSize, fMinSetSize );
		
		//Special Object for Component data like Wooka Area tracking
		Vector3 vPosAlign = _Obj.transform.position;
		
		for( int iChildIdx = 0; iChildIdx < _Obj.transform.childCount; ++iChildIdx )
		{
			Transform childTransform = _Obj.transform.GetChild( iChildIdx );
			// The extent covers the mesh vertices in each direct child's subtree, skipping the
			// ChildComponents and WookaArea children, so attached components do not enlarge their
			// parent.
			if( childTransform != null && childTransform.name != "ChildComponents" && childTransform.name != "WookaArea")
			{
				MeshFilter[] childMeshFilters = childTransform.GetComponentsInChildren<MeshFilter>();
				for( int iChildFilterIdx = 0; iChildFilterIdx < childMeshFilters.Length; ++iChildFilterIdx )
				{
					Mesh mesh = childMeshFilters[iChildFilterIdx].sharedMesh;
					if ((bool)mesh) 
					{
						Bounds bounds = mesh.bounds;
						
						Vector3 filterOffset = childMeshFilters[iChildFilterIdx].gameObject.transform.position;
						
						foreach( Vector3 vVertexPos in mesh.vertices )
						{
							// Vertices are shifted by each mesh object's world position relative
							// to the root only; rotation and scale of those objects are not
							// applied.
							Vector3 vLocalPos = vVertexPos + (filterOffset-vPosAlign);
							if( vLocalPos.x < vMinSize.x )
								vMinSize.x = vLocalPos.x;
								
							if( vLocalPos.x > vMaxSize.x )
								vMaxSize.x = vLocalPos.x;
								
							if( vLocalPos.y < vMinSize.y )
								vMinSize.y = vLocalPos.y;
								
							if( vLocalPos.y > vMaxSize.y )
								vMaxSize.y = vLocalPos.y;
								
							if( vLocalPos.z < vMinSize.z )
								vMinSize.z = vLocalPos.z;
								
							if( vLocalPos.z > vMaxSize.z )
								vMaxSize.z = vLocalPos.z;
						}
					}
					else
					{
						CDralaviaDebug.LogWarning( "sharedMesh is null: " + CUnityUtils.GetNameHierarchy( childMeshFilters[iChildFilterIdx].gameObject ) );
					}
				}
			}
		}
		
		
		ObjectDimensions rV = new ObjectDimensions();
		rV.m_vCenterPos = (vMinSize+vMaxSize)*0.5f;
		rV.m_vSize = vMaxSize-vMinSize;
		return rV;
	}
	
	public static Vector2 GetFortressSizeInWorldSpace(int _countComponentHeight, int _countComponentWidth)
	{
		// A non-positive count in either direction gives zero.
		if(_countComponentHeight <= 0 || _countComponentWidth <= 0)
		{
			return Vector2.zero;
		}
		else
		{
			// 23.1 units per component in width and 21 * 0.91 = 19.11 per stage in height, e.g. 3
			// wide by 2 high gives (69.3, 38.22).
			return new Vector2(23.1f*_countComponentWidth, 21.0f*_countComponentHeight*0.91f);
		}
	}
	
	//remove all unused single components!
	public void SetComponentStandardSprite(GameObject _compObject)
	{
		SetComponentStandardSprite(_compObject, false);
	}
	
	public void SetComponentStandardSprite(GameObject _compObject, bool _bRemoveObj)
	{
		CComponentSetup[] compSetups = _compObject.GetComponentsInChildren<CComponentSetup>();
		if(compSetups != null)
		{
			foreach(CComponentSetup compSetup in compSetups)
			{
				List<tk2dSprite> allCompSprites = CUnityUtils.GetScripts<tk2dSprite>(compSetup.transform, "ChildComponents");
				foreach(tk2dSprite sprite in allCompSprites)
				{
					// Only Level2 setups that have an EndDoubleSidedSprite are affected: each of
					// their other sprites not named PlusLink is hidden by disabling its renderer,
					// or destroyed immediately when _bRemoveObj is true.
					if(compSetup != null && compSetup.ComponentCategory == ComponentCategory.Level2 && sprite.gameObject != compSetup.EndDoubleSidedSprite && sprite.gameObject.name != "PlusLink" && compSetup.EndDoubleSidedSprite != null )
					{
						if(!_bRemoveObj)
						{
							sprite.gameObject.GetComponent<Renderer>().enabled = false;
						}
						else
						{
							DestroyImmediate(sprite.gameObject);
						}
						continue;
					}
				}
			}
		}
	}
	
	public void SetFortressComponentSpritesType(GameObject _component, ComponentPositionType _posType)
	{
		if(_component == null)
		{
			return;
		}
		CCCComponent[] foundComponents = _component.GetComponentsInChildren<CCCComponent>();
		if(foundComponents != null && foundComponents.Length > 0)
		{
			foreach(CCCComponent comp in foundComponents)
			{
				// Sets one position type on every CCCComponent in the subtree without looking at
				// neighbours.
				comp.SetNormalSpriteState(_posType);
			}
		}		
	}
	
	private int SortByCorePos(ComponentPositionDefinition _Left, ComponentPositionDefinition _Right)
    {
    	// Ascending x of the component's centre, so each stage list runs left to right.
    	if(_Left.Position.x < _Right.Position.x)
    	{
    		return -1;
    	}
    	else if(_Left.Position.x > _Right.Position.x)
    	{
    		return 1;
    	}
		
		return 0;    	
    }
	
	public void SetFortressComponentSpriteType(GameObject _coreComponent)
    {
    	if(_coreComponent == null)
    	{
    		return;
    	}
    
    	ComponentPositionDefinition coreComp = new ComponentPositionDefinition();
    	
    	//World Space pos+localpos
    	ObjectDimensions coreDim = GetObjectDimensions(_coreComponent);
    	// Every entry uses world position plus mesh-bounds centre, so comparisons use visual
    	// centres rather than pivots.
    	coreComp.Position = _coreComponent.transform.position + coreDim.m_vCenterPos;
    	coreComp.Component = _coreComponent.GetComponent<CCCComponent>();
    	coreComp.ObjectDimensions = coreDim;
    	
    	Dictionary<int, List<ComponentPositionDefinition>> stageList = new Dictionary<int, List<ComponentPositionDefinition>>();
    	stageList.Add(0, new List<ComponentPositionDefinition>());
    	stageList[0].Add(coreComp);
    	
     	CCCComponent[] childComps = _coreComponent.GetComponentsInChildren<CCCComponent>();
    	foreach(CCCComponent childComp in childComps)
    	{
    		// Exact type match skips subclasses of CCCComponent, and vanity items never take part.
    		if(childComp != coreComp.Component && childComp.GetType() == typeof(CCCComponent) && childComp.ComponentFull.Category != ComponentCategory.Vanityitem)
    		{
    			ComponentPositionDefinition childPosComp = new ComponentPositionDefinition();

    			//World Space pos+localpos
    			ObjectDimensions childDim = GetObjectDimensions(childComp.gameObject);
		    	childPosComp.Position = childComp.transform.position+childDim.m_vCenterPos;
		    	childPosComp.Component = childComp;
    			childPosComp.ObjectDimensions = childDim;
    			
		    	float heightDiff = childPosComp.Position.y-coreComp.Position.y;
		    	// Stages are height differences from the root in units of 21, rounded, e.g. 30
		    	// gives 1.43 and stage 1, 33 gives 1.57 and stage 2; the root is always in stage
		    	// 0.
		    	int diff = Mathf.RoundToInt(heightDiff/21.0f);
				if(!stageList.ContainsKey(diff))
				{
					stageList.Add(diff, new List<ComponentPositionDefinition>());
				}
		    	
		    	stageList[diff].Add(childPosComp);
    		}
    	}
    	
    	foreach(List<ComponentPositionDefinition> compPosList in stageList.Values)
    	{
    		// Each stage is sorted left to right so that neighbours are adjacent list entries.
    		compPosList.Sort(SortByCorePos);
    		SetFortressStageComponentSpriteType(compPosList);
    	}
    }
    
    private void SetFortressStageComponentSpriteType(List<ComponentPositionDefinition> _compDefList)
    {
    	List<ComponentPositionDefinition> allAtachedComps = new List<ComponentPositionDefinition>();
    	List<ComponentPositionDefinition> allSingleComps = new List<ComponentPositionDefinition>();
    	
     	for(int i=0; i<_compDefList.Count; i++)
    	{
    		if(_compDefList[i] != null && _compDefList[i].Component != null)
    		{
    			bool neighbourLeft = false;
    			bool neighbourLeftNeighbourEquals = false;
    			//get potential left neighbour
    			if(i > 0 && _compDefList[i-1] != null && _compDefList[i-1].Component != null)
    			{
    				// Only the directly adjacent list entry is tested on each side.
    				if(IsNeighbourComponent(_compDefList[i], _compDefList[i-1]))
    				{
    					neighbourLeft = true;
    					
    					//special case >wall wall,wall ladder,ladder wall,anchor ladder,ladder anchor, ladder ladder
    					if( (_compDefList[i].Component.ComponentFull.Category == ComponentCategory.Level2 &&
    						_compDefList[i-1].Component.ComponentFull.Category == ComponentCategory.Level2 &&
    						_compDefList[i].Component.ComponentFull.StageDef == _compDefList[i-1].Component.ComponentFull.StageDef &&
    						((_compDefList[i].Component.ComponentFull.GameObjectName.Contains("Middle") && _compDefList[i-1].Component.ComponentFull.GameObjectName.Contains("Middle")) ||
    						(_compDefList[i].Component.ComponentFull.GameObjectName.Contains("Base") && _compDefList[i-1].Component.ComponentFull.GameObjectName.Contains("Base")) ||
    						(_compDefList[i].Component.ComponentFull.GameObjectName.Contains("Bridge") && _compDefList[i-1].Component.ComponentFull.GameObjectName.Contains("Bridge"))))
    						||
    						(_compDefList[i].Component.ComponentFull.Category == ComponentCategory.Level2 &&
    						_compDefList[i-1].Component.ComponentFull.Category == ComponentCategory.Level1 &&
    						_compDefList[i].Component.ComponentFull.StageDef == _compDefList[i-1].Component.ComponentFull.StageDef)
    					)
    					{
    						neighbourLeftNeighbourEquals = true;
    					}
    				}
    			}
    			
    			bool neightbourRight = false;
    			bool neightbourRightNeighbourEquals = false;
     			if(i < _compDefList.Count-1 && _compDefList[i+1] != null && _compDefList[i+1].Component != null)
    			{
    				if(IsNeighbourComponent(_compDefList[i], _compDefList[i+1]))
    				{
    					neightbourRight = true;
    					
    					if( (_compDefList[i].Component.ComponentFull.Category == ComponentCategory.Level2 &&
    						_compDefList[i+1].Component.ComponentFull.Category == ComponentCategory.Level2 &&
    						_compDefList[i].Component.ComponentFull.StageDef == _compDefList[i+1].Component.ComponentFull.StageDef &&
    						((_compDefList[i].Component.ComponentFull.GameObjectName.ToLower().Contains("middle") && _compDefList[i+1].Component.ComponentFull.GameObjectName.ToLower().Contains("middle")) ||
    						(_compDefList[i].Component.ComponentFull.GameObjectName.ToLower().Contains("base") && _compDefList[i+1].Component.ComponentFull.GameObjectName.ToLower().Contains("base")) ||
    						(_compDefList[i].Component.ComponentFull.GameObjectName.ToLower().Contains("bridge") && _compDefList[i+1].Component.ComponentFull.GameObjectName.ToLower().Contains("bridge"))))
							||
    						(_compDefList[i].Component.ComponentFull.Category == ComponentCategory.Level2 &&
    						_compDefList[i+1].Component.ComponentFull.Category == ComponentCategory.Level1 &&
    						_compDefList[i].Component.ComponentFull.StageDef == _compDefList[i+1].Component.ComponentFull.StageDef)
    					)
    					{
    						neightbourRightNeighbourEquals = true;
    					}
    				}
    			}
    			
    			if(neighbourLeft && neightbourRight)
    			{
    				allAtachedComps.Add(_compDefList[i]);
    			}
    			else if(neighbourLeft)
    			{
    				allAtachedComps.Add(_compDefList[i]);
    			}
    			else if(neightbourRight)
    			{
    				allAtachedComps.Add(_compDefList[i]);
    			}
    			else
    			{
    				allSingleComps.Add(_compDefList[i]);
    			}
    			
    			//no space or special case
    			if(neighbourLeftNeighbourEquals && neightbourRightNeighbourEquals)
    			{
    				// Equal neighbours on both sides give the middle sprite.
    				_compDefList[i].Component.SetNormalSpriteState(ComponentPositionType.Middle);
    			}
    			else if(neighbourLeftNeighbourEquals && !_compDefList[i].Component.Flipped ||
    					neightbourRightNeighbourEquals && _compDefList[i].Component.Flipped)
    			{
    				// Since && binds before ||, this covers an equal neighbour on the left of an
    				// unflipped component or on the right of a flipped one; the mirrored cases
    				// below get the left-end sprite.
    				_compDefList[i].Component.SetNormalSpriteState(ComponentPositionType.EndRightSidedSprite);
    			}
    			else if(neightbourRightNeighbourEquals && !_compDefList[i].Component.Flipped || 
    					neighbourLeftNeighbourEquals && _compDefList[i].Component.Flipped)
    			{
    				_compDefList[i].Component.SetNormalSpriteState(ComponentPositionType.EndLeftSidedSprite);
    			}
    			else
    			{
    				// No equal neighbour on either side gives the double-sided end sprite.
    				_compDefList[i].Component.SetNormalSpriteState(ComponentPositionType.EndDoubleSidedSprite);
    			}
    		}
    	}
    }
    
    private bool IsNeighbourComponent(ComponentPositionDefinition compDef1, ComponentPositionDefinition compDef2)
    {
    	if(compDef1 == null || compDef2 == null)
    	{
    		return false;
    	}
    	
    	// Centres within 3 in y and under 25 in x are neighbours, e.g. 23 apart counts and 26
    	// apart does not.
    	if(Mathf.Abs(compDef1.Position.y - compDef2.Position.y) < 3.0f &&
    		Mathf.Abs(compDef1.Position.x - compDef2.Position.x) < 25)
    	{
    		return true;
    	}
    	else
    	{
    		return false;
    	}
    }
    
    private Transform GetComponentChildObjects(GameObject _component)
    {
    	if(_component != null)
    	{
    		// Returns the first direct child named ChildComponents, or null.
    		for(int i=0; i<_component.transform.childCount; i++)
    		{
    			if(_component.transform.GetChild(i).name == "ChildComponents")
    			{
    				return _component.transform.GetChild(i);
    			}
    		}
    	}

    	return null;
    }
	
	public bool IsLeftAnchorPoint(CCCFullComponent _component, CCCFullAnchorpoint _ap)
	{
    	if(_component == null || _ap == null)
    	{
    		return false;
    	}
    	if(_component.Anchorpoints == null)
    	{
    		return false;
    	}
    	// Bottom anchors and anchors at or right of x 0 are never left.
    	if(_ap.Anchorpoint.Orientation == AnchorpointOrientation.Bottom || _ap.Anchorpoint.OffsetX >= 0)
    	{
    		return false;
    	}
    	float minLeft = 0;
    	foreach( CCCFullAnchorpoint anchorPoint in _component.Anchorpoints )
		{
			// The most negative OffsetX is found with 0 meaning unset; only the anchor at that
			// minimum counts as left, e.g. offsets -20, -10 and 15 make only -20 left.
			if(anchorPoint.Anchorpoint.OffsetX < 0 && (minLeft == 0 || anchorPoint.Anchorpoint.OffsetX < minLeft))
			{
				minLeft = anchorPoint.Anchorpoint.OffsetX;
			}
		}
		if(_ap.Anchorpoint.OffsetX <= minLeft)
		{
			return true;
		}
		
		return false;
	}
	
	public bool IsLeftBaseAPComponent(CCCFullComponent _component)
	{	
		if(_component != null)
    	{
    		CCCFullAnchorpoint baseAP = GetComponentBaseAnchorPoint(_component);
    		if(baseAP != null)
    		{
    			// A base anchor exactly at x 0 also counts as left.
    			if(baseAP.Anchorpoint.OffsetX <= 0)
				{
					return true;
				}
    		}
    	}
    	
    	return false;
	}
    
    public CCCBuffObject CreateBuffObject(int _playerId, CCCBasePlayerBuff _newPlayerBuff)
    {
    	CCCBuff buff = CreateBuff(_playerId, _newPlayerBuff);
    	GameObject buffObject = null;
    	CCCBuffObject buffObjectScript = null;
    	if(buff != null)
    	{					
			// Returns null when the buff or its data is missing, or when no prefab is found.
			if(buff.BuffData == null)
			{
				return null;
			}

			buffObject = CGameManager.GetBuffObjectInstance( buff.BuffData.GameObjectName );
			if( buffObject != null )
			{
				CBuffSetup buffSetup = buffObject.GetComponent<CBuffSetup>();
				if(buffSetup != null)
				{
					// The prefab's setup script is removed before the runtime CCCBuffObject is
					// added and given the buff.
					Destroy(buffSetup);
				}
				
				buffObjectScript = buffObject.AddComponent<CCCBuffObject>();
				buffObjectScript.Buff = buff;
			}
		}
		return buffObjectScript;
    }
    
  
	public CCCBuff CreateBuff(int _playerId, CCCBasePlayerBuff _newPlayerBuff)
	{
		if(_newPlayerBuff == null)
		{
			return null;
		}
		
		// Looks up the static buff by StaticId; the editable entry is expected to exist.
		CCCEditableBuff editableBuff = CCCEditableBuff.Manager.GetById(_newPlayerBuff.StaticId);
		CCCBaseBuff baseBuff = editableBuff.Base;
		
		return new CCCBuff(_playerId, baseBuff, _newPlayerBuff);
	}
    
    public static bool IsBuffValid(int _buffId)
    {
    	// Linear search of the player's buffs by Id.
    	foreach(CCCBasePlayerBuff playerBuff in CCCMemoryDB.PlayerBuffs)
    	{
    		if(playerBuff.Id == _buffId)
    		{
    			return true;
    		}
    	}
    	
    	return false;
    }
    
    public CCCFullComponent CreateGeneralFullComponent(ComponentCategory _category, AnchorpointType _apType, AnchorpointOrientation _apOrientation)
    {
    	// In-memory component with player id -1, Hp and CurrentHp 100 and one anchor point of base
    	// type Default that accepts only _apType and has nothing attached.
    	CCCFullComponent generalComponent = new CCCFullComponent(new CCCBaseComponent(), new CCCBasePlayerComponent());
    	generalComponent.Base.Category = _category;
    	generalComponent.Base.VanityitemCategory = VanityItemCategory.None;
    	generalComponent.Base.Hp = 100;
    	generalComponent.PlayerComponent.Id = -1;
    	generalComponent.PlayerComponent.CurrentHp = 100;
    	
    	CCCBaseAnchorpoint generalAP = new CCCBaseAnchorpoint();
	    generalAP.AttachTypes = new List<AnchorpointType>();
	    generalAP.AttachTypes.Add(_apType);
	    generalAP.BaseType = AnchorpointType.Default;
	    generalAP.Orientation = _apOrientation;
	    
    	CCCFullAnchorpoint fullAP = new CCCFullAnchorpoint(generalAP, null, null);
    	
    	generalComponent.Anchorpoints.Add(fullAP);
    	
    	return generalComponent;
    }
    
    public CCCFullComponent CreateFullComponent(string _GameObjectName)
    {
    	// Like GetFullComponent but looked up by prefab name; CurrentHp starts at the base Hp.
    	CCCEditableComponent editableComponent = CCCEditableComponent.Manager.GetByGameObjectName(_GameObjectName);
    	CCCFullComponent fullComponent = new CCCFullComponent(editableComponent.Base, new CCCBasePlayerComponent());
    	fullComponent.PlayerComponent.Id = -1;
    	fullComponent.CurrentHp = (int)fullComponent.Base.Hp;
    	
    	IList<CCCEditableAnchorpoint> anchorPoints = editableComponent.Anchorpoints;
    	foreach(CCCEditableAnchorpoint anchorPoint in anchorPoints)
    	{
			// Each anchor point starts empty, with no attached component or anchor.
			CCCFullAnchorpoint fullAnchorPoint = new CCCFullAnchorpoint(anchorPoint.Base, null, null);    		
			fullComponent.Anchorpoints.Add(fullAnchorPoint);
    	}
    	return fullComponent;
    }

    public CCCFullComponent GetFullComponent(CCCBasePlayerComponent _baseComp)
    {
    	// Looks up the editable component by the player item's StaticId.
    	CCCEditableComponent editableComponent = CCCEditableComponent.Manager.GetById(_baseComp.StaticId);
    	
    	return GetFullComponent(editableComponent);
    }
    
 	public CCCFullComponent GetFullComponent(CCCEditableComponent _editableComp)
    {
    	CCCFullComponent fullComponent = null;
    	
    	// A null editable component yields null; otherwise every anchor point starts empty and
    	// CurrentHp equals the base Hp.
    	if(_editableComp != null)
    	{	
	    	fullComponent = new CCCFullComponent(_editableComp.Base, new CCCBasePlayerComponent());
	    	fullComponent.PlayerComponent.Id = -1;
	    	fullComponent.CurrentHp = (int)fullComponent.Base.Hp;
	    	
	    	IList<CCCEditableAnchorpoint> anchorPoints = _editableComp.Anchorpoints;
	    	foreach(CCCEditableAnchorpoint anchorPoint in anchorPoints)
	    	{
				CCCFullAnchorpoint fullAnchorPoint = new CCCFullAnchorpoint(anchorPoint.Base, null, null);    		
				fullComponent.Anchorpoints.Add(fullAnchorPoint);
	    	}
    	}
    	
    	return fullComponent;
    }
    
    // Is Component Weapon and what type is it
    public bool GetWeaponType(CCCComponent _weapon, out AmmoCategory _ammoCategory)
    {
    	// Cracker is what the out parameter holds whenever false is returned.
    	_ammoCategory = AmmoCategory.Cracker;
    	if(_weapon != null && _weapon.ComponentFull != null && _weapon.ComponentFull.Category == ComponentCategory.Level0)
    	{
    		// Any exception in the ammo lookup logs an error and returns false.
    		try
    		{
	    		CCCEditableAmmo editableAmmo = CCCEditableAmmo.Manager.GetById(_weapon.ComponentFull.StandardAmmoId);
	    		_ammoCategory = editableAmmo.AmmoCategory;
		    }
	    	catch(Exception)
	    	{
				CDralaviaDebug.LogError("GetWeaponType: AmmoId invalid", CDralaviaLogType.General);
				return false;
	    	}
    		
    		return true;
    	}
    	
    	return false;
    }
    
    //returns local position to GUI editor specific calc to fortress background //orthosize 384
    public Vector3 GetVanityLocalPosition(int _idx, int _num)
    {
    	Vector3 offset = new Vector3();
    	if(CGameManager.Instance.LocalPlayerCurrentFaction != Faction.Pirates)
    	{
	    	if(_idx >= 0 )
	    	{
	    		// Non-pirates spread _num items 21 apart around zero, skipping the middle slot,
	    		// e.g. _num 4 gives x -42, -21, 21 and 42 for indices 0 to 3; y is -18. A negative
	    		// index gives zero.
	    		offset.x = -(21f*_num*0.5f)+21f*_idx;
	    		if(_idx >= _num*0.5f )
	    		{
	    			offset.x += 21f;
	    		}
	    		offset.y = -18;
	    		offset.z = 0;
	    	}
    	}
    	else
    	{
    		//special pirate ship gui positions
    		if(_idx == 0 )
    		{
    			offset = new Vector3(0, 0, 0);
    		}
    		else if(_idx == 1 )
    		{
    			offset = new Vector3(0, 70, 0);
    		}
    		else if(_idx == 2 )
    		{
    			offset = new Vector3(10, 10, -5);
    		}
    		else
    		{
    			float jackOffset = 42;
    			
    			if(_idx == 3)
    			{
    				offset.x = -jackOffset*2;
    			}
    			else if(_idx == 4)
    			{
    				offset.x = -jackOffset*1;
    			}
    			else if(_idx == 5)
    			{
    				offset.x = jackOffset*1;
    			}
    			else if(_idx == 6)
    			{
    				offset.x = jackOffset*2;
    			}
    			
    			offset.y = -18;
    		}
    	}
    	
    	return offset;
    }
    
    public int GetCoreWidth(CCCFullComponent core)
    {
    	List<CCCFullAnchorpoint> testAP = new List<CCCFullAnchorpoint>();
    	
    	return GetCoreWidth(core, ref testAP);
    }

    // Get Core width through AnchorPoint (+1 because public core, no anchorpoint)
    public int GetCoreWidth(CCCFullComponent core, ref List<CCCFullAnchorpoint> _anchorpoints)
    {
    	// A null core or anchor list returns -1 and sets the list to null.
    	if(core == null || core.Anchorpoints == null)
    	{
    		_anchorpoints = null;
    		return -1;
    	}
    	if(_anchorpoints == null)
    	{
    		_anchorpoints = new List<CCCFullAnchorpoint>();
    	}
    	int result = 0;
    	foreach(CCCFullAnchorpoint ap in core.Anchorpoints)
    	{
    		// Counts Bottom anchors with nonzero OffsetX and adds one for the core itself, e.g.
    		// bottom anchors at -40, -20, 0, 20 and 40 give 5. Matches are appended to the list
    		// passed in, which is not cleared.
    		if(ap != null && (ap.Anchorpoint.Orientation == AnchorpointOrientation.Bottom) && ap.Anchorpoint.OffsetX != 0 ) 
    		{
    			_anchorpoints.Add(ap);
    			++result;
    		}
    	}

		++result;
    	return result;
    }
    
    // Get Rest Stage from Core Width 3->1 5->2 7->3
    public int GetCoreStage(CCCFullComponent core)
    {
		int coreWidth = GetCoreWidth(core);
		
		return GetCoreStage(coreWidth);
    }
    
    public int GetCoreStage(int _CoreWidth)
    {
		int coreStage = 0;
		// Widths up to 3 give 0, 4 or 5 give 1, wider give 2; a null core's -1 also gives 0.
		if(_CoreWidth <= 3)
		{
			coreStage = 0;	
		}
		else if(_CoreWidth <= 5)
		{
			coreStage = 1;	
		}
		else 
		{
			coreStage = 2;	
		}
		
		return coreStage;   	
    }
    
    //Calc max fortress height - positive for positiv offset values
    public float GetMaxHeight(CCCFullComponent fullComponent)
    {
    	float result = 0;
    	// Height of the highest stack: for each attached anchor, parent anchor y minus child
    	// anchor y plus the child's own maximum, e.g. 20 - (-2) + 15 = 37. The result never drops
    	// below 0.
    	foreach(CCCFullAnchorpoint ap in fullComponent.Anchorpoints)
    	{
    		if(ap.AttachedAnchorpoint == null)
    		{
    			continue;
    		}
    		
    		float localResult = (ap.Anchorpoint.OffsetY - ap.AttachedAnchorpoint.OffsetY) + GetMaxHeight(ap.AttachedComponent);

    		if(localResult > result)
    		{
    			result = localResult;
    		}
    	}
    	return result;
    }
    
    //==== UPGRADE COMPONENT LEVEL UNLOCK ====
    public static int GetLevelRequirement(int _NextLevelLinearId)
    {	
    	// Looks up the inventory collection for the next level's id.
    	CCCInventoryCollection nextGameObjectCollection = CCCInventoryManager.Instance.GetCollection(GeneralobjectCategory.COMPONENT, _NextLevelLinearId );
	    return GetLevelRequirement(nextGameObjectCollection);
    }
    
    public static int GetLevelRequirement(CCCInventoryCollection _InventoryItem)
    {
    	if(_InventoryItem == null)
    	{
    		return 0;
    	}
    	
    	//calculate level requirement 
    	int levelReq = -1;
    	// Component collections use the editable component's RequiredLevel when it is 0 or more;
    	// any other case falls back to the shop item's RequiredLevel, or 0 without a shop item.
    	if(levelReq == -1 && _InventoryItem is CCCInventoryComponentCollection)
    	{
    		CCCEditableComponent editComp = CCCEditableComponent.Manager.GetById(_InventoryItem.StaticId);
    		levelReq = editComp.RequiredLevel;
    	}
    	else if(levelReq == -1)
    	{
    		levelReq = -2;
    	}
    	
    	if(levelReq >= 0)
    		return levelReq;
	   	else
	   		return _InventoryItem.ShopItem != null ? _InventoryItem.ShopItem.RequiredLevel : 0;
    }
    
    //prevent level up if wrong level reqs are set through _NextLevelLinearId
    public static int GetAvailableUpgradeStagesCount(int _activeLevelId, int _playerLevel)
    {
    	int recursiveCount = 0;
    	return GetAvailableUpgradeStagesCount(_activeLevelId, _playerLevel, recursiveCount);
    }
    
    public static int GetAvailableUpgradeStagesCount(int _activeLevelId, int _playerLevel, int _recursiveCount)
    {
    	// Stops at an id of 0 or less, or beyond 21 nested calls, so at most 21 steps are counted.
    	if(_recursiveCount > 20 || _activeLevelId <= 0)
    	{
    		return 0;
    	}
    	_recursiveCount++;
    	
    	CCCEditableComponent activeLevelComp = CCCEditableComponent.Manager.GetById(_activeLevelId);
    	// Counts consecutive next levels whose requirement is at most _playerLevel, e.g. player
    	// level 10 with next levels requiring 5, 8 and 12 returns 2.
    	if(activeLevelComp.Base.NextLevelLinearId > 0 && GetLevelRequirement(activeLevelComp.Base.NextLevelLinearId) <= _playerLevel)
    	{
    		return GetAvailableUpgradeStagesCount(activeLevelComp.Base.NextLevelLinearId, _playerLevel, _recursiveCount)+1;
    	}
    	return 0;
    }
    
    //calculate normal stage ids
    public static int GetComponentLevelLinear(CCCEditableComponent _comp)
    {
    	if(_comp == null)
    	{
    		return 0;
    	}
    	
    	return GetComponentLevelLinear(_comp.GameObjectName, _comp.StageDef, _comp.StageOff, _comp.Category);
    }
    
    public static int GetComponentLevelLinear(CCCFullComponent _comp)
    {
    	if(_comp == null)
    	{
    		return 0;
    	}

    	return GetComponentLevelLinear(_comp.GameObjectName, _comp.StageDef, _comp.StageOff, _comp.Category);
    }
    
    public static int GetComponentLevelLinear(string _compName, int _stageDef, int _stageOff, ComponentCategory _category)
    {
    	int newIdxGen;
    	// Names ending in _A, _B or _C give StageDef*3 + StageOff + 1, or StageDef + StageOff + 1
    	// for Level3, e.g. StageDef 2 and StageOff 1 give 8.
    	if(_compName.EndsWith("_A") || _compName.EndsWith("_B") || _compName.EndsWith("_C"))
    	{
	    	newIdxGen = _stageDef*3;
	    	if(_category == ComponentCategory.Level3)
	    	{
	    		newIdxGen = _stageDef;
	    	}
    		return newIdxGen+_stageOff+1;
    	}
    	else
    	{
    		// Other names give StageDef + 1; for Level3, StageDef 10 or 11 is lowered by 4 and 16
    		// or 17 by 8, e.g. 16 gives 9.
    		int _newStageDef = _stageDef + 1;
    		if(_category == ComponentCategory.Level3)
    		{
    			if(_stageDef == 10 || _stageDef == 11)
    			{
    				_newStageDef -= 4;
    			}
    			else if(_stageDef == 16 || _stageDef == 17)
    			{
    				_newStageDef -= 8;
    			}
    		}
    		return _newStageDef;
    	}
    }
    
    public static string GetComponentName(int _staticId)
    {
    	CCCInventoryCollection inventoryItem = CCCInventoryManager.Instance.GetCollection(GeneralobjectCategory.COMPONENT, _staticId);
    	if(inventoryItem != null)
    	{
    		// Localised shop text for the component; unknown ids give an empty string.
    		return CDralaviaLocaManager.GetInstance().Get(inventoryItem.ShopItem.SpecialTextId);
    	}
    	return string.Empty;
    }
    
    public static string GetLevelInformation(int _currentLevel, int _bestId, bool _fullString)
    {
    	CCCEditableComponent lastEditedFortressEdComp = CCCEditableComponent.Manager.GetById(_bestId);
		int loopCount = 0;
		// Follows NextLevelLinear to the last level, at most 30 steps, and shows that level's
		// linear number.
		while(lastEditedFortressEdComp.NextLevelLinear != null  && loopCount < 30)
		{
			lastEditedFortressEdComp = lastEditedFortressEdComp.NextLevelLinear;
			loopCount++;
		}
		int comptypeLinearId = GetComponentLevelLinear(lastEditedFortressEdComp);
   
		CDralaviaDebug.LogError("GetLevelInformation " + _bestId + " " + lastEditedFortressEdComp.GameObjectName);
    	// Localisation entry 7299 is filled with the current level and the linear number; with
    	// _fullString its result is passed into entry 7306.
    	string localized = CDralaviaLocaManager.GetInstance().Get(7299, _currentLevel.ToString(), comptypeLinearId.ToString());
    	if(_fullString)
    	{
    		localized = CDralaviaLocaManager.GetInstance().Get(7306, localized);
    	}
    	
    	return localized;
    }
    
    public static float GetTreasureRoomBonusFactor(CCCComponent _treasureRoom)
    {
    	if(_treasureRoom == null)
    	{
    		return 0;
    	}
    	return GetTreasureRoomBonusFactor(_treasureRoom.ComponentFull.GameObjectName, _treasureRoom.ComponentFull.StageDef, _treasureRoom.ComponentFull.StageOff, _treasureRoom.ComponentFull.Category);
    }
    
     public static float GetTreasureRoomBonusFactor(CCCEditableComponent _treasureRoom)
    {
    	if(_treasureRoom == null)
    	{
    		return 0;
    	}
    	return GetTreasureRoomBonusFactor(_treasureRoom.GameObjectName, _treasureRoom.StageDef, _treasureRoom.StageOff, _treasureRoom.Category);
    }
    
    public static float GetTreasureRoomBonusFactor(string _compName, int _stageDef, int _stageOff, ComponentCategory _category)
    {
    	// Grows linearly with the linear level, e.g. a start factor of 0.05 at level 8 gives 0.4;
    	// a null component gives 0.
    	return CCCBaseConfiguration.Instance.TreasureRoomBonusStartFactor*GetComponentLevelLinear(_compName, _stageDef, _stageOff, _category);
    }
    
    public string GetFortressObjectName(CCCFortressEditorObjectMovable _obj)
    {
    	if(_obj == null)
    	{
    		return string.Empty;
    	}
   		// The name comes from the inventory collection matching the component's base id; null or
   		// unknown entries give an empty string.
   		CCCBaseComponent baseComp = _obj.ComponentScript.ComponentFull.Base;
    	CCCInventoryCollection collectionComp = CCCInventoryManager.Instance.GetCollection(GeneralobjectCategory.COMPONENT, baseComp.Id);
    	if(collectionComp != null)
    	{
    		return CDralaviaLocaManager.GetInstance().Get(collectionComp.ShopItem.SpecialTextId);
    	}
    	return string.Empty;
    }
}
