/*
 * Wraps a CCCBaseAiParam record for editing. Each getter reads straight from _Base. Each setter
 * first reports the new value as text through ChangeValue, under a lower-camel field name, and
 * then stores it. SetValue and GetValue give string access by PascalCase property name: floats use
 * the invariant culture, values that fail to parse fall back to fixed defaults, and unknown keys
 * are logged. All instances share the static Manager, which is also returned as ManagerSaveable.
 * DeepClone copies XId and a deep clone of the record.
 */
using System;
using System.Globalization;

/// <summary>
/// This class manages AIParam instances in the database..
/// </summary>
public class CCCEditableAiParam
    : Editable, CCIDeeplyCloneable<CCCEditableAiParam>, CCIValuesSetGet
{
    private CCCBaseAiParam _Base;
    /// <summary>
    /// int.MinValue means no XId has been assigned yet. The Id setter checks for this value.
    /// </summary>
    private int _XId = int.MinValue;

    #region _Constructors

    public CCCEditableAiParam()
    {
        _Base = new CCCBaseAiParam();
    }

    #endregion

    #region _Instances/Factories

    /// <summary>
    /// Returns the static manager, so the value is null until Manager has been assigned.
    /// </summary>
    public override IManagerSaveable ManagerSaveable
    {
        get
        {
            return Manager;
        }
    }

    private static XmlAiParamManager _Manager;

    public static XmlAiParamManager Manager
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
            // On a fresh instance, the first Id assignment only records the XId and reports
            // nothing. For example, Id = 5 sets _XId to 5 silently. A later Id = 7 calls
            // ChangeValue("id", "7") while _XId stays 5.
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
    #region Key

    public CCCAIParam Key
    {
        get
        {
            return _Base.Key;
        }
        set
        {
            ChangeValue("key", value.ToString());
            _Base.Key = value;
        }
    }
    #endregion
    #region GrowthType

    public CCCAIParamType GrowthType
    {
        get
        {
            return _Base.GrowthType;
        }
        set
        {
            ChangeValue("growthType", value.ToString());
            _Base.GrowthType = value;
        }
    }
    #endregion
    #region Level1Value

    public float Level1Value
    {
        get
        {
            return _Base.Level1Value;
        }
        set
        {
            // Uses the invariant culture, so 0.5 is reported as "0.5" whatever the machine's
            // locale.
            ChangeValue("level1Value", value.ToString(CultureInfo.InvariantCulture));
            _Base.Level1Value = value;
        }
    }
    #endregion
    #region Level50Value

    public float Level50Value
    {
        get
        {
            return _Base.Level50Value;
        }
        set
        {
            ChangeValue("level50Value", value.ToString(CultureInfo.InvariantCulture));
            _Base.Level50Value = value;
        }
    }
    #endregion
    #region Minimum

    public float Minimum
    {
        get
        {
            return _Base.Minimum;
        }
        set
        {
            ChangeValue("minimum", value.ToString(CultureInfo.InvariantCulture));
            _Base.Minimum = value;
        }
    }
    #endregion
    #region Maximum

    public float Maximum
    {
        get
        {
            return _Base.Maximum;
        }
        set
        {
            ChangeValue("maximum", value.ToString(CultureInfo.InvariantCulture));
            _Base.Maximum = value;
        }
    }
    #endregion

    /// <summary>
    /// Replacing the whole record reports nothing through ChangeValue. DeepClone relies on this.
    /// </summary>
    public CCCBaseAiParam Base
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

    #endregion

    /// <summary>
    /// Numeric text that fails to parse stores int.MinValue or float.MinValue through the normal
    /// setter, so the fallback is reported as a change too. Integer text outside int range throws
    /// OverflowException, which these FormatException handlers do not catch.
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
        else if (key == "Key")
        {
            try
            {
                // Enum.Parse is case-sensitive here. An unknown name, or a null value, raises an
                // ArgumentException subclass and falls back to STEERING_FORCE. A numeric string
                // such as "3" parses even when it names no member.
                Key = (CCCAIParam)Enum.Parse(typeof(CCCAIParam), value);
            }
            catch (ArgumentException)
            {
                Key = CCCAIParam.STEERING_FORCE;
            }
        }
        else if (key == "GrowthType")
        {
            try
            {
                GrowthType = (CCCAIParamType)Enum.Parse(typeof(CCCAIParamType), value);
            }
            catch (ArgumentException)
            {
                GrowthType = CCCAIParamType.TYPE_INDEPENDENT;
            }
        }
        else if (key == "Level1Value")
        {
            try
            {
                Level1Value = Convert.ToSingle(value, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                Level1Value = float.MinValue;
            }
        }
        else if (key == "Level50Value")
        {
            try
            {
                Level50Value = Convert.ToSingle(value, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                Level50Value = float.MinValue;
            }
        }
        else if (key == "Minimum")
        {
            try
            {
                Minimum = Convert.ToSingle(value, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                Minimum = float.MinValue;
            }
        }
        else if (key == "Maximum")
        {
            try
            {
                Maximum = Convert.ToSingle(value, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                Maximum = float.MinValue;
            }
        }
        else
        {
            CDralaviaDebug.LogError("Unknown Key: " + key);
        }
    }

    /// <summary>
    /// Ids and enum values use plain ToString, while floats use the invariant culture, so text from
    /// GetValue parses back through SetValue. An unknown key is logged and gives an empty string.
    /// </summary>
    public string GetValue(string key)
    {
        if (key == "Id")
        {
            return Id.ToString();
        }
        if (key == "Key")
        {
            return Key.ToString();
        }
        if (key == "GrowthType")
        {
            return GrowthType.ToString();
        }
        if (key == "Level1Value")
        {
            float ret = Level1Value;
            return ret.ToString(CultureInfo.InvariantCulture);
        }
        if (key == "Level50Value")
        {
            float ret = Level50Value;
            return ret.ToString(CultureInfo.InvariantCulture);
        }
        if (key == "Minimum")
        {
            float ret = Minimum;
            return ret.ToString(CultureInfo.InvariantCulture);
        }
        if (key == "Maximum")
        {
            return Maximum.ToString(CultureInfo.InvariantCulture);
        }
        CDralaviaDebug.LogError("Unknown Key: " + key);
        return string.Empty;
    }

    #region _CIDeeplyCloneable_

    /// <summary>
    /// Assigning Base directly skips ChangeValue, so the clone reports no changes for the copied
    /// values.
    /// </summary>
    public CCCEditableAiParam DeepClone()
    {
        CCCEditableAiParam ret = new CCCEditableAiParam();
        ret.XId = XId;
        ret.Base = Base.DeepClone();
        return ret;
    }
    #endregion
}
