/*
 * Wraps a CCCBaseAmmo record for editing. Each scalar setter reports the new value through
 * ChangeValue before storing it. TextId and EffectId start as int.MinValue, which means unset. The
 * linked effect and the weapon lists are looked up through the static managers of
 * CCCEditableEffect and CCCEditableComponent, so those managers must be assigned before these
 * properties are read. SetValue and GetValue give string access by property name. ToString shows
 * the text id, and DeepClone copies XId and a deep clone of the record.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// This class manages Ammo instances in the database..
/// </summary>
public class CCCEditableAmmo
    : Editable, CCIDeeplyCloneable<CCCEditableAmmo>, CCIValuesSetGet
{
    private CCCBaseAmmo _Base;
    private int _XId = int.MinValue;

    #region _Constructors

    public CCCEditableAmmo()
    {
        _Base = new CCCBaseAmmo();
        // int.MinValue marks no text and no effect. ReloadEffect tests EffectId against this value
        // before any lookup.
        _Base.TextId = int.MinValue;
        _Base.EffectId = int.MinValue;
    }
    #endregion

    #region _Instances/Factories

    public override IManagerSaveable ManagerSaveable
    {
        get
        {
            return Manager;
        }
    }

    private static XmlAmmoManager _Manager;

    public static XmlAmmoManager Manager
    {
        get
        {
            return _Manager;
        }
        set
        {
            _Manager = value;
        }
    }
    #endregion

    #region XId/Id

    /// <summary>
    /// XML technical id. May be set before Id attribute
    /// *exists*.
    /// </summary>
    public override int XId
    {
        get
        {
            return _XId;
        }
        set
        {
            _XId = value;
        }
    }

    public override int Id
    {
        get
        {
            return _Base.Id;
        }
        set
        {
            if (_XId == int.MinValue)
            {
                _XId = value;
            }
            else
            {
                ChangeValue("id", value.ToString());
            }
            _Base.Id = value;
        }
    }
    #endregion
    #region TextId

    public int TextId
    {
        get
        {
            return _Base.TextId;
        }
        set
        {
            ChangeValue("textId", value.ToString(CultureInfo.InvariantCulture));
            _Base.TextId = value;
        }
    }
    #endregion

    public string GameObjectName
    {
        get
        {
            return _Base.GameObjectName;
        }
        set
        {
            // Calling ToString on a null value throws before _Base changes, so null cannot be
            // assigned here. GetValue still guards against a null name held in the record.
            ChangeValue("gameObjectName", value.ToString());
            _Base.GameObjectName = value;
        }
    }
    #region Faction

    public Faction Faction
    {
        get
        {
            return _Base.Faction;
        }
        set
        {
            ChangeValue("faction", value.ToString());
            _Base.Faction = value;
        }
    }
    #endregion
    #region AmmoCategory

    public AmmoCategory AmmoCategory
    {
        get
        {
            return _Base.AmmoCategory;
        }
        set
        {
            ChangeValue("ammoCategory", value.ToString());
            _Base.AmmoCategory = value;
        }
    }
    #endregion
    #region DefaultDamage

    public float DefaultDamage
    {
        get
        {
            return _Base.DefaultDamage;
        }
        set
        {
            ChangeValue("defaultDamage", value.ToString(CultureInfo.InvariantCulture));
            _Base.DefaultDamage = value;
        }
    }
    #endregion
    #region DefaultMass

    public float DefaultMass
    {
        get
        {
            return _Base.DefaultMass;
        }
        set
        {
            ChangeValue("defaultMass", value.ToString(CultureInfo.InvariantCulture));
            _Base.DefaultMass = value;
        }
    }
    #endregion
    #region EffectId

    /// <summary>
    /// Effect specifying this Ammo's particle tails.
    /// May be Int.Min!
    /// </summary>
    public int EffectId
    {
        get
        {
            return _Base.EffectId;
        }
        set
        {
            ChangeValue("effectId", value.ToString(CultureInfo.InvariantCulture));
            _Base.EffectId = value;
        }
    }

    /// <summary>
    /// Succeeds only if the effect manager returns from GetById without throwing. Any exception
    /// there turns into int.MinValue, so callers get either a resolvable id or the unset marker.
    /// </summary>
    public int EffectIdOrNull
    {
        get
        {
            try
            {
                CCCEditableEffect.Manager.GetById(_Base.EffectId);
                return _Base.EffectId;
            }
            catch (Exception)
            {
                return int.MinValue;
            }
        }
        set
        {
            ChangeValue("effectId", value.ToString(CultureInfo.InvariantCulture));
            _Base.EffectId = value;
        }
    }
    #endregion

    public float DefaultSpeedFactor
    {
        get
        {
            return _Base.DefaultSpeedFactor;
        }
        set
        {
            ChangeValue("defaultSpeedFactor", value.ToString(CultureInfo.InvariantCulture));
            _Base.DefaultSpeedFactor = value;
        }
    }
    #region Related instances

    /// <summary>
    /// Particle effect instanciated for bullets of this type.
    /// </summary>
    private CCCEditableEffect _Effect;

    /// <summary>
    /// Component instances with a table entry for this associating with a boost factor.
    /// for the respective ammotype.
    /// </summary>
    private IList<CCCEditableComponent> _BoostedWeapons;

    /// <summary>
    /// Component instances with a table entry for this associating as basic ammo.
    /// for the respective ammotype.
    /// </summary>
    private IList<CCCEditableComponent> _StandardWeapons;

    public CCCEditableEffect Effect
    {
        get
        {
            // Reloads when nothing is cached or when EffectId no longer matches the cached effect,
            // for example after EffectId changes from 3 to 8. While EffectId is int.MinValue,
            // _Effect stays null, so every read reloads and returns null.
            if (_Effect == null || EffectId != _Effect.Id)
            {
                ReloadEffect();
            }
            return _Effect;
        }
    }

    public IList<CCCEditableComponent> BoostedWeapons
    {
        get
        {
            // Queried again on every read, so the list reflects the component manager's current
            // state. It is null while Id is int.MinValue.
            ReloadBoostedWeapons();
            return _BoostedWeapons;
        }
    }

    public IList<CCCEditableComponent> StandardWeapons
    {
        get
        {
            ReloadStandardWeapons();
            return _StandardWeapons;
        }
    }
    #endregion

    #region AmmoStages

    /// <summary>
    /// Passes the record's list straight through without ChangeValue, so replacing or editing
    /// stages is not reported.
    /// </summary>
    public List<CCCBaseAmmoStage> AmmoStages
    {
        get
        {
            return _Base.AmmoStages;
        }
        set
        {
            _Base.AmmoStages = value;
        }
    }
    #endregion

    public CCCBaseAmmo Base
    {
        get
        {
            return _Base;
        }
        set
        {
            _Base = value;
        }
    }

    #region _Relations/Persistence

    public void SetValue(string key, string value)
    {
        if (key == "Id")
        {
            try
            {
                Id = Convert.ToInt32(value, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                Id = int.MinValue;
            }
        }
        else if (key == "TextId")
        {
            try
            {
                TextId = Convert.ToInt32(value, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                TextId = int.MinValue;
            }
        }
        else if (key == "GameObjectName")
        {
            // Text is stored as-is, with no parsing.
            GameObjectName = value;
        }
        else if (key == "Faction")
        {
            try
            {
                Faction = (Faction)Enum.Parse(typeof(Faction), value);
            }
            catch (ArgumentException)
            {
                // An unknown faction name falls back to FACTION_NEUTRAL, and an unknown category
                // falls back to CAT_COMMON_BALLISTIC.
                Faction = Faction.FACTION_NEUTRAL;
            }
        }
        else if (key == "AmmoCategory")
        {
            try
            {
                AmmoCategory = (AmmoCategory)Enum.Parse(typeof(AmmoCategory), value);
            }
            catch (ArgumentException)
            {
                AmmoCategory = AmmoCategory.CAT_COMMON_BALLISTIC;
            }
        }
        else if (key == "DefaultDamage")
        {
            try
            {
                DefaultDamage = Convert.ToSingle(value, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                DefaultDamage = float.MinValue;
            }
        }
        else if (key == "DefaultMass")
        {
            try
            {
                DefaultMass = Convert.ToSingle(value, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                DefaultMass = float.MinValue;
            }
        }
        else if (key == "EffectId")
        {
            try
            {
                EffectId = Convert.ToInt32(value, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                EffectId = int.MinValue;
            }
        }
        else if (key == "DefaultSpeedFactor")
        {
            try
            {
                DefaultSpeedFactor = Convert.ToSingle(value, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                DefaultSpeedFactor = float.MinValue;
            }
        }

        else
        {
            CDralaviaDebug.LogError("Unknown Key: " + key);
        }
    }

    public string GetValue(string key)
    {
        if (key == "Id")
        {
            int ret = Id;
            return ret.ToString();
        }
        if (key == "TextId")
        {
            int ret = TextId;
            return ret.ToString();
        }
        if (key == "GameObjectName")
        {
            // A null name is returned as an empty string.
            return (GameObjectName != null) ? GameObjectName.ToString() : (string.Empty);
        }
        if (key == "Faction")
        {
            return Faction.ToString();
        }
        if (key == "AmmoCategory")
        {
            return AmmoCategory.ToString();
        }
        if (key == "DefaultDamage")
        {
            float ret = DefaultDamage;
            return ret.ToString(CultureInfo.InvariantCulture);
        }
        if (key == "DefaultMass")
        {
            float ret = DefaultMass;
            return ret.ToString(CultureInfo.InvariantCulture);
        }
        if (key == "EffectId")
        {
            // An unset effect is returned as "-2147483648". SetValue parses that text back to
            // int.MinValue, so the unset marker survives a round trip.
            return EffectId.ToString();
        }
        if (key == "DefaultSpeedFactor")
        {
            return DefaultSpeedFactor.ToString(CultureInfo.InvariantCulture);
        }
        CDralaviaDebug.LogError("Unknown Key: " + key);
        return string.Empty;
    }

    #region _Reload []

    public void ReloadEffect()
    {
        // With an id set, the result comes straight from the manager's GetById, including any
        // exception it throws.
        if (EffectId != int.MinValue)
        {
            _Effect = CCCEditableEffect.Manager.GetById(EffectId);
        }
        else
        {
            _Effect = null;
        }
    }

    public void ReloadBoostedWeapons()
    {
        if (Id != int.MinValue)
        {
            _BoostedWeapons = CCCEditableComponent.Manager.GetByBoostedAmmoId(Id);
        }
        else
        {
            _BoostedWeapons = null;
        }
    }

    public void ReloadStandardWeapons()
    {
        if (Id != int.MinValue)
        {
            _StandardWeapons = CCCEditableComponent.Manager.GetByStandardAmmoId(Id);
        }
        else
        {
            _StandardWeapons = null;
        }
    }

    /// <summary>
    /// Unlike ReloadBoostedWeapons and ReloadStandardWeapons, this method queries both lists
    /// without checking Id against int.MinValue.
    /// </summary>
    public void ReloadRelated()
    {
        ReloadEffect();
        _BoostedWeapons = CCCEditableComponent.Manager.GetByBoostedAmmoId(Id);
        _StandardWeapons = CCCEditableComponent.Manager.GetByStandardAmmoId(Id);
    }
    #endregion
    #endregion

    public override string ToString()
    {
        // For example, a TextId of 42 gives "Loka-Id: 42".
        return "Loka-Id: " + TextId;
    }

    #region _CIDeeplyCloneable_

    public CCCEditableAmmo DeepClone()
    {
        // The constructor's int.MinValue defaults are replaced straight away by the cloned record.
        // Cached effect and weapon lists are not copied and load again on first read.
        CCCEditableAmmo ret = new CCCEditableAmmo();
        ret.XId = XId;
        ret.Base = Base.DeepClone();
        return ret;
    }
    #endregion
}
