/*
 * Wraps a CCCBaseDailyLoginReward record for field-by-field editing. Each setter reports the new
 * value to ChangeValue under a lower-camel key and then stores it in the base object. SetValue and
 * GetValue reach the same fields by PascalCase key, parsing with the invariant culture and falling
 * back to int.MinValue or the enum's zero value on bad input. The static Manager is shared by all
 * instances and handed to the Editable base as ManagerSaveable. DeepClone copies XId and a deep
 * copy of the base.
 */
using System;
using System.Globalization;




public class CCCEditableDailyLoginReward : Editable, CCIDeeplyCloneable<CCCEditableDailyLoginReward>, CCIValuesSetGet
{
	//must be in every base class
	private static XmlDailyLoginRewardManager _Manager;
	
	/// <summary>
	/// Holds int.MinValue until the first Id assignment, which is stored here without a ChangeValue
	/// call.
	/// </summary>
	private int _XId = int.MinValue;
	
	//must be in every base class
	private CCCBaseDailyLoginReward _Base;

	
	//CONSTRUCTOR
	public CCCEditableDailyLoginReward()
	{
		_Base = new CCCBaseDailyLoginReward();
		// Only GeneralobjectId gets the no-link sentinel; the other fields keep whatever the new
		// base object holds.
		_Base.GeneralobjectId = int.MinValue;
	}
	
	//ATTRIBUTES: Must be in every base class
	public static XmlDailyLoginRewardManager Manager
	{
		get { return _Manager; }
		set { _Manager = value; }
	}
	
	//ATTRIBUTES: Must be in every base class
	public override IManagerSaveable ManagerSaveable
	{
		get { return _Manager; }
	}
	
	//ATTRIBUTES: Must be in every base class
	public override int XId
	{
		get { return _XId; }
		set { _XId = value; }
	}
	
	//Atributes from Base-Object
	public override int Id
	{
		get{ return _Base.Id; }
		set{
			// Same first-assignment rule as the component: on a new object Id = 3 sets XId to 3
			// silently, and a later Id = 4 is reported as "4".
			if(_XId == int.MinValue)
				_XId = value;
			else
				ChangeValue("id", value.ToString());
			_Base.Id = value;
		}
	}
	public int NumberOfDays
	{
		get{ return _Base.NumberOfDays; }
		set{
			ChangeValue("numberOfDays", value.ToString(CultureInfo.InvariantCulture));
			_Base.NumberOfDays = value;
		}
	}
	public int Vc
	{
		get{ return _Base.Vc; }
		set{
			ChangeValue("vc", value.ToString(CultureInfo.InvariantCulture));
			_Base.Vc = value;
		}
	}
	public int Rc
	{
		get{ return _Base.Rc; }
		set{
			ChangeValue("rc", value.ToString(CultureInfo.InvariantCulture));
			_Base.Rc = value;
		}
	}
	public GeneralobjectCategory GeneralobjectCategory
	{
		get{ return _Base.GeneralobjectCategory; }
		set{
			ChangeValue("generalobjectCategory", value.ToString());
			_Base.GeneralobjectCategory = value;
		}
	}
	public int GeneralobjectId
	{
		get{ return _Base.GeneralobjectId; }
		set{
			ChangeValue("generalobjectId", value.ToString(CultureInfo.InvariantCulture));
			_Base.GeneralobjectId = value;
		}
	}
	public int GeneralobjectAmount
	{
		get{ return _Base.GeneralobjectAmount; }
		set{
			ChangeValue("generalobjectAmount", value.ToString(CultureInfo.InvariantCulture));
			_Base.GeneralobjectAmount = value;
		}
	}
	
	//ATTRIBUTES: Must be in every base class
	public CCCBaseDailyLoginReward Base
	{
		get{ return _Base; }
		set{ _Base = value; }
	}
	
	//Get and Set values for Key-Value-Pairs
	public void SetValue(string key, string value)
	{
		// Each key is routed through its property so ChangeValue runs. Non-numeric text stores
		// int.MinValue; out-of-range text throws OverflowException, which is not caught.
		if(key == "Id")
		{
			try{
				Id = Convert.ToInt32(value, CultureInfo.InvariantCulture);
			}catch(FormatException){
				Id = int.MinValue;
			}
		}
		else if(key == "NumberOfDays")
		{
			try{
				NumberOfDays = Convert.ToInt32(value, CultureInfo.InvariantCulture);
			}catch(FormatException){
				NumberOfDays = int.MinValue;
			}
		}
		else if(key == "Vc")
		{
			try{
				Vc = Convert.ToInt32(value, CultureInfo.InvariantCulture);
			}catch(FormatException){
				Vc = int.MinValue;
			}
		}
		else if(key == "Rc")
		{
			try{
				Rc = Convert.ToInt32(value, CultureInfo.InvariantCulture);
			}catch(FormatException){
				Rc = int.MinValue;
			}
		}
		else if(key == "GeneralobjectCategory")
		{
			try{
				// Unknown or empty category names, and null, fall back to the enum's zero value;
				// numeric strings are accepted as they are.
				GeneralobjectCategory = (GeneralobjectCategory)Enum.Parse(typeof(GeneralobjectCategory), value);
			}catch(ArgumentException eee){
				GeneralobjectCategory = new GeneralobjectCategory();
			}
		}
		else if(key == "GeneralobjectId")
		{
			try{
				GeneralobjectId = Convert.ToInt32(value, CultureInfo.InvariantCulture);
			}catch(FormatException){
				GeneralobjectId = int.MinValue;
			}
		}
		else if(key == "GeneralobjectAmount")
		{
			try{
				GeneralobjectAmount = Convert.ToInt32(value, CultureInfo.InvariantCulture);
			}catch(FormatException){
				GeneralobjectAmount = int.MinValue;
			}
		}
		else
			CDralaviaDebug.LogError("Unknown Key: " + key);
	}
	
	//Get and Set values for Key-Value-Pairs
	public string GetValue(string key)
	{
		// Integers are formatted with the current culture; unknown keys are logged and give the
		// empty string.
		if(key == "Id")
		{
			return Id.ToString();
		}
		else if(key == "NumberOfDays")
		{
			return NumberOfDays.ToString();
		}
		else if(key == "Vc")
		{
			return Vc.ToString();
		}
		else if(key == "Rc")
		{
			return Rc.ToString();
		}
		else if(key == "GeneralobjectCategory")
		{
			return GeneralobjectCategory.ToString();
		}
		else if(key == "GeneralobjectId")
		{
			return GeneralobjectId.ToString();
		}
		else if(key == "GeneralobjectAmount")
		{
			return GeneralobjectAmount.ToString();
		}
		else
			CDralaviaDebug.LogError("Unknown Key: " + key);
		return "";
	}
	
	
	//ATTRIBUTES: Must be in every base class
	public CCCEditableDailyLoginReward DeepClone()
	{
		// XId is copied, so setting Id on the clone is reported through ChangeValue unless the
		// source never had an id assigned.
		var newobject = new CCCEditableDailyLoginReward();
		newobject.XId = this.XId;
		newobject.Base = this.Base.DeepClone();
		return newobject;
	}
}
