/*
 * Wraps a CCCBaseBuff record for editing. Each setter reports the new value as text through
 * ChangeValue and then stores it in _Base, and TextId starts as int.MinValue to mean unset.
 * SetValue and GetValue give string access by property name. An unparsable id falls back to
 * int.MinValue, and an unknown faction falls back to FACTION_NEUTRAL. The static Manager is shared
 * by all instances and returned as ManagerSaveable. DeepClone copies XId and a deep clone of the
 * record.
 */
using System;
using System.Globalization;

/// <summary>
/// This class manages Buff instances in the database..
/// </summary>
public class CCCEditableBuff
    : Editable, CCIDeeplyCloneable<CCCEditableBuff>, CCIValuesSetGet
{
    private CCCBaseBuff _Base;
    private int _XId = int.MinValue;

    #region _Constructors

    public CCCEditableBuff()
    {
        _Base = new CCCBaseBuff();
        // Unset text id. ToString shows this value as "Loka-Id: -2147483648" until a real id is
        // assigned.
        _Base.TextId = int.MinValue;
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

    private static XmlBuffManager _Manager;

    public static XmlBuffManager Manager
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
            // As in the other editables, the first Id on a fresh instance becomes the XId without
            // reporting a change. Later assignments report "id".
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

    public string GameObjectName
    {
        get
        {
            return _Base.GameObjectName;
        }
        set
        {
            // Calling ToString on a null name throws before anything is stored.
            ChangeValue("gameObjectName", value.ToString());
            _Base.GameObjectName = value;
        }
    }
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

    public CCCBaseBuff Base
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

    /// <summary>
    /// Text that fails to parse is still stored and reported, as int.MinValue for numbers or
    /// FACTION_NEUTRAL for the faction.
    /// </summary>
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
        else if (key == "GameObjectName")
        {
            GameObjectName = value;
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
        else if (key == "Faction")
        {
            try
            {
                Faction = (Faction)Enum.Parse(typeof(Faction), value);
            }
            catch (ArgumentException)
            {
                Faction = Faction.FACTION_NEUTRAL;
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
        if (key == "GameObjectName")
        {
            // A null name held in the record is returned as an empty string.
            return (GameObjectName != null) ? GameObjectName.ToString() : (string.Empty);
        }
        if (key == "TextId")
        {
            return TextId.ToString();
        }
        if (key == "Faction")
        {
            return Faction.ToString();
        }
        CDralaviaDebug.LogError("Unknown Key: " + key);
        return string.Empty;
    }

    #region _Reload []

    /// <summary>
    /// A buff caches no related instances, so this method has nothing to refresh.
    /// </summary>
    public void ReloadRelated()
    {
    }
    #endregion
    #endregion

    public override string ToString()
    {
        return "Loka-Id: " + TextId;
    }

    #region _CIDeeplyCloneable_

    public CCCEditableBuff DeepClone()
    {
        // The int.MinValue TextId default is overwritten when the cloned record is assigned to
        // Base.
        CCCEditableBuff ret = new CCCEditableBuff();
        ret.XId = XId;
        ret.Base = Base.DeepClone();
        return ret;
    }
    #endregion
}
