/*
 * Wraps a CCCBaseAnchorpoint record for editing. Each scalar setter reports the new value through
 * ChangeValue before storing it in _Base. ComponentId starts as int.MinValue, meaning no host
 * component. The Component property caches the host looked up through CCCEditableComponent.Manager
 * and reloads it when the id changes. SetValue and GetValue give string access by property name,
 * with fallback defaults for text that fails to parse. AttachTypes and Base pass straight through
 * without reporting changes, and DeepClone copies XId and a deep clone of the record.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// This class manages Anchorpoint instances in the database..
/// </summary>
public class CCCEditableAnchorpoint
    : Editable, CCIDeeplyCloneable<CCCEditableAnchorpoint>, CCIValuesSetGet
{
    private CCCBaseAnchorpoint _Base;
    private int _XId = int.MinValue;

    #region _Constructors

    public CCCEditableAnchorpoint()
    {
        _Base = new CCCBaseAnchorpoint();
        // int.MinValue marks an anchor point with no host component. ReloadComponent tests this
        // value before any lookup.
        _Base.ComponentId = int.MinValue;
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

    private static XmlAnchorpointManager _Manager;

    public static XmlAnchorpointManager Manager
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
                // Only reassignments after the first one are reported. A first Id on a fresh
                // instance just becomes the XId.
                ChangeValue("id", value.ToString());
            }
            _Base.Id = value;
        }
    }
    #endregion
    #region BaseType

    public AnchorpointType BaseType
    {
        get
        {
            return _Base.BaseType;
        }
        set
        {
            ChangeValue("baseType", value.ToString());
            _Base.BaseType = value;
        }
    }
    #endregion
    #region Orientation

    public AnchorpointOrientation Orientation
    {
        get
        {
            return _Base.Orientation;
        }
        set
        {
            ChangeValue("orientation", value.ToString());
            _Base.Orientation = value;
        }
    }
    #endregion
    #region ComponentId

    /// <summary>
    /// May be Int.Min!
    /// </summary>
    public int ComponentId
    {
        get
        {
            return _Base.ComponentId;
        }
        set
        {
            ChangeValue("componentId", value.ToString(CultureInfo.InvariantCulture));
            _Base.ComponentId = value;
        }
    }

    /// <summary>
    /// Returns ComponentId only when the component manager's GetById call returns without throwing.
    /// Any exception from the lookup gives int.MinValue instead.
    /// </summary>
    public int ComponentIdOrNull
    {
        get
        {
            try
            {
                CCCEditableComponent.Manager.GetById(_Base.ComponentId);
                return _Base.ComponentId;
            }
            catch (Exception)
            {
                return int.MinValue;
            }
        }
        set
        {
            ChangeValue("componentId", value.ToString(CultureInfo.InvariantCulture));
            _Base.ComponentId = value;
        }
    }
    #endregion
    #region OffsetX

    public float OffsetX
    {
        get
        {
            return _Base.OffsetX;
        }
        set
        {
            ChangeValue("offsetX", value.ToString(CultureInfo.InvariantCulture));
            _Base.OffsetX = value;
        }
    }
    #endregion
    #region OffsetY

    public float OffsetY
    {
        get
        {
            return _Base.OffsetY;
        }
        set
        {
            ChangeValue("offsetY", value.ToString(CultureInfo.InvariantCulture));
            _Base.OffsetY = value;
        }
    }
    #endregion

    #region Related instances

    /// <summary>
    /// For backlinks: component that hosts this point.
    /// </summary>
    private CCCEditableComponent _Component;

    public CCCEditableComponent Component
    {
        get
        {
            // Reloads when nothing is cached or the cached component's Id differs from
            // ComponentId. For example, changing ComponentId from 4 to 9 makes the next read fetch
            // component 9. While the id is int.MinValue, the result is null on every read.
            if (_Component == null || ComponentId != _Component.Id)
            {
                ReloadComponent();
            }
            return _Component;
        }
    }
    #endregion

    /// <summary>
    /// The list is handed out and replaced without ChangeValue, so changes to attach types are not
    /// reported.
    /// </summary>
    public List<AnchorpointType> AttachTypes
    {
        get
        {
            return _Base.AttachTypes;
        }
        set
        {
            _Base.AttachTypes = value;
        }
    }

    public CCCBaseAnchorpoint Base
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
    /// Keys are PascalCase property names. Enum text that fails to parse falls back to TYPE_SYSTEM
    /// or ORIENTATION_UNDEFINED. Numeric text that fails to parse falls back to int.MinValue or
    /// float.MinValue, and each fallback is reported through the setter like any other value.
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
        else if (key == "BaseType")
        {
            try
            {
                BaseType = (AnchorpointType)Enum.Parse(typeof(AnchorpointType), value);
            }
            catch (ArgumentException)
            {
                BaseType = AnchorpointType.TYPE_SYSTEM;
            }
        }
        else if (key == "Orientation")
        {
            try
            {
                Orientation = (AnchorpointOrientation)Enum.Parse(typeof(AnchorpointOrientation), value);
            }
            catch (ArgumentException)
            {
                Orientation = AnchorpointOrientation.ORIENTATION_UNDEFINED;
            }
        }
        else if (key == "ComponentId")
        {
            try
            {
                ComponentId = Convert.ToInt32(value, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                ComponentId = int.MinValue;
            }
        }
        else if (key == "OffsetX")
        {
            try
            {
                OffsetX = Convert.ToSingle(value, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                OffsetX = float.MinValue;
            }
        }
        else if (key == "OffsetY")
        {
            try
            {
                OffsetY = Convert.ToSingle(value, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                OffsetY = float.MinValue;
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
        if (key == "BaseType")
        {
            return BaseType.ToString();
        }
        if (key == "Orientation")
        {
            return Orientation.ToString();
        }
        if (key == "ComponentId")
        {
            // An unset host is returned as "-2147483648", which SetValue turns back into
            // int.MinValue.
            return ComponentId.ToString();
        }
        if (key == "OffsetX")
        {
            float ret = OffsetX;
            return ret.ToString(CultureInfo.InvariantCulture);
        }
        if (key == "OffsetY")
        {
            return OffsetY.ToString(CultureInfo.InvariantCulture);
        }
        CDralaviaDebug.LogError("Unknown Key: " + key);
        return string.Empty;
    }

    #region _Reload []

    public void ReloadComponent()
    {
        if (ComponentId != int.MinValue)
        {
            _Component = CCCEditableComponent.Manager.GetById(ComponentId);
        }
        else
        {
            _Component = null;
        }
    }

    public void ReloadRelated()
    {
        // Only the host component is cached, so refreshing it is all there is to reload.
        ReloadComponent();
    }
    #endregion
    #endregion

    #region _CIDeeplyCloneable_

    public CCCEditableAnchorpoint DeepClone()
    {
        // The fresh instance's int.MinValue ComponentId is overwritten by the cloned record. The
        // cached component is not copied.
        CCCEditableAnchorpoint ret = new CCCEditableAnchorpoint();
        ret.XId = XId;
        ret.Base = Base.DeepClone();
        return ret;
    }
    #endregion
}
