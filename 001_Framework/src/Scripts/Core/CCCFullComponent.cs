/*
 * Combines a component's shared definition (CCCBaseComponent) with the player's own copy
 * (CCCBasePlayerComponent) behind one object. Stats such as angles, speeds, ammo ids and Hp are
 * read from the definition. CurrentHp, the defect state and the shield unlocks read and write the
 * player copy, so changes land in the object that CCCBasePlayerComponent streams. Anchorpoints
 * holds the links to attached components.
 */
using System.Collections.Generic;

public class CCCFullComponent
{
    /// <summary>
    /// Properties forward to these references without null checks, so each must be set before its
    /// matching properties are read.
    /// </summary>
    private CCCBaseComponent _BaseComponent;
    private CCCBasePlayerComponent _PlayerComponent;

    /// <summary>
    /// Neither constructor sets this, so it stays null until assigned.
    /// </summary>
    public CCCFullAnchorpoint BaseAnchorpoint;
    public List<CCCFullAnchorpoint> Anchorpoints;

    public CCCBaseComponent Base
    {
        get
        {
            return _BaseComponent;
        }
    }

    public CCCBasePlayerComponent PlayerComponent
    {
        get
        {
            return _PlayerComponent;
        }
        set
        {
            _PlayerComponent = value;
        }
    }

    /// <summary>
    /// Id is the definition's id, while PlayerComponentId is the id of this player's instance.
    /// </summary>
    public int Id
    {
        get
        {
            return _BaseComponent.Id;
        }
    }

    public int PlayerComponentId
    {
        get
        {
            return _PlayerComponent.Id;
        }
    }

    public string GameObjectName 
    { 
        get 
        {
            return _BaseComponent.GameObjectName; 
        } 
    }

    /// <summary>
    /// Hp comes from the definition, while CurrentHp is stored as an int on the player copy.
    /// </summary>
    public float Hp 
    { 
        get 
        {
            return _BaseComponent.Hp; 
        } 
    }

    public int CurrentHp 
    {
        get
        {
            return _PlayerComponent.CurrentHp; 
        }

        // Setting 0 or less marks the player copy as defect. Setting a positive value afterwards
        // does not clear the flag here; that needs SetDefect(false).
        set
        {
            _PlayerComponent.CurrentHp = value;
            if (_PlayerComponent.CurrentHp <= 0)
            {
                _PlayerComponent.SetDefect(true);
            }
        }
    }

    public bool Defect 
    {
        get
        {
            return _PlayerComponent.IsDefect();
        }
    }

    public ComponentCategory Category
    {
        get
        {
            return _BaseComponent.Category;
        }
    }

    public Faction Faction
    {
        get
        {
            return _BaseComponent.Faction;
        }
    }

    public WeaponCategory WeaponCategory
    {
        get
        {
            return _BaseComponent.WeaponCategory;
        }
    }

    public float MaxAngle
    {
        get
        {
            return _BaseComponent.Maxangle;
        }
    }

    public float MinAngle
    {
        get
        {
            return _BaseComponent.Minangle;
        }
    }

    public float AngleChangeSpeed
    {
        get
        {
            return _BaseComponent.AngleChangeSpeed;
        }
    }

    public float PowerChangeSpeed
    {
        get
        {
            return _BaseComponent.PowerChangeSpeed;
        }
    }

    public float Reloadtime
    {
        get
        {
            return _BaseComponent.Reloadtime;
        }
    }

    public int StandardAmmoId
    {
        get 
        {
            return _BaseComponent.StandardAmmoId;
        }
    }

    public int BoostedAmmoId
    {
        get 
        {
            return _BaseComponent.BoostedAmmoId;
        }
    }

    public int StageDef
    {
        get 
        {
            return _BaseComponent.StageDef;
        }
    }

    public int StageOff
    {
        get 
        {
            return _BaseComponent.StageOff;
        }
    }

    public int CoinsPerShot
    {
        get 
        {
            return _BaseComponent.CoinsPerShot;
        }
    }
 
    public CCCFullComponent(CCCBaseComponent baseComponent, CCCBasePlayerComponent playerComponent)
    {
        _BaseComponent = baseComponent;
        _PlayerComponent = playerComponent;
        Anchorpoints = new List<CCCFullAnchorpoint>();
    }

    /// <summary>
    /// Keeps the caller's list itself, so later changes made through either reference are seen by
    /// both.
    /// </summary>
    public CCCFullComponent(CCCBaseComponent baseComponent, CCCBasePlayerComponent playerComponent, List<CCCFullAnchorpoint> anchorpoints)
    {
        _BaseComponent = baseComponent;
        _PlayerComponent = playerComponent;
        Anchorpoints = anchorpoints;
    }

    /// <summary>
    /// Both shield methods forward to the player copy, where an AmmoCategory outside keys 1 to 4
    /// throws KeyNotFoundException.
    /// </summary>
    public bool IsUnlockecShieldCategory(AmmoCategory _shieldCategory)
    {
        return _PlayerComponent.IsUnlockedShieldCategory(_shieldCategory);
    }

    public bool UnlockShieldCategory(AmmoCategory _shieldCategory)
    {
        return _PlayerComponent.UnlockShieldCategory(_shieldCategory);
    }
}
