/*
 * Wraps a CCCBaseEffect record so it can be edited by string key. Each property setter passes a
 * camelCase key and the new value's text to the inherited ChangeValue, then writes the value into
 * the wrapped base object. SetValue and GetValue map PascalCase keys such as "TextId" onto those
 * properties. The static Manager is shared by every instance and is what ManagerSaveable returns,
 * so it is null until assigned.
 */
using System;
using System.Globalization;

public class CCCEditableEffect : Editable, CCIDeeplyCloneable<CCCEditableEffect>, CCIValuesSetGet {

	#region CLASS

	private static XmlEffectManager _Manager;
	
	#endregion

	#region INSTANCE

	#region Fields

	private CCCBaseEffect _Base;
	private int _XId = Int32.MinValue;

	#endregion

	#region (De)Construction

	public CCCEditableEffect() {
		_Base = new CCCBaseEffect();

		// Int32.MinValue marks an unset text id; it is written straight to the base, so
		// construction makes no ChangeValue call.
		_Base.TextId = Int32.MinValue;
	}

	#endregion

	#region Properties

	public override IManagerSaveable ManagerSaveable {
		get { return _Manager; }
	}

	public static XmlEffectManager Manager
	{
		get { return _Manager; }
		set { _Manager = value; }
	}

	public override int XId {
		get { return _XId; }
		set { _XId = value; }
	}

	public override int Id
	{
		get { return _Base.Id; }
		set
		{
			// While XId still holds its Int32.MinValue sentinel, the first assignment only
			// captures the id into XId; later assignments report through ChangeValue.
			if (_XId == Int32.MinValue)
				_XId = value;
			else
				ChangeValue("id", value.ToString());
		
			_Base.Id = value;
		}
	}

	public int TextId
	{
		get { return _Base.TextId; }
		set {
			ChangeValue(
				"textId",
				Convert.ToString(value, CultureInfo.InvariantCulture)
			);

			_Base.TextId = value;
		}
	}

	public string GameObjectName
	{
		get { return _Base.GameObjectName; }
		set {
			ChangeValue(
				"gameObjectName",
				value.ToString()
			);

			_Base.GameObjectName = value;
		}
	}

	public CCCBaseEffect Base
	{
		get { return _Base; }
		set { _Base = value; }
	}

	#endregion

	#region CCIValuesSetGet

	public void SetValue(string key, string value) {
		switch (key) {
			case "Id":
				// Only a FormatException falls back to the sentinel: "42" gives 42, "abc" gives
				// Int32.MinValue.
				try {
					Id = Convert.ToInt32(value, CultureInfo.InvariantCulture);
				}
				catch (FormatException) {
					Id = Int32.MinValue;
				}
				break;
			case "TextId":
				try {
					TextId = Convert.ToInt32(value, CultureInfo.InvariantCulture);
				}
				catch (FormatException) {
					TextId = Int32.MinValue;
				}
				break;
			case "GameObjectName":
				GameObjectName = value;
				break;
			
			default:
				CDralaviaDebug.LogError("Unknown Key: " + key);
				break;
		}
	}

	public string GetValue(string key) {
		switch (key) {
			case "Id":
				return Id.ToString();
			case "TextId":
				return TextId.ToString();
			case "GameObjectName":
				return GameObjectName != null ? GameObjectName.ToString() : string.Empty;
			default:
				CDralaviaDebug.LogError("Unknown Key: " + key);
				return string.Empty;
		}
	}

	#endregion

	#region Reloading

	public void ReloadRelated() {
		
	}

	#endregion

	#endregion

	#region STATIC

	#region CCIToStringable

	public override string ToString() {
		return "Loka-Id: " + TextId;
	}

	#endregion

	#endregion

	#region CCIDeeplyCloneable

	/// <summary>
	/// XId is copied through its plain setter rather than Id, so the clone is built without any
	/// ChangeValue call.
	/// </summary>
	public CCCEditableEffect DeepClone() {
		CCCEditableEffect data = new CCCEditableEffect();
		
		// XId
		data.XId = XId;

		// Base
		data.Base = Base.DeepClone();

		return data;
	}

	#endregion
}
