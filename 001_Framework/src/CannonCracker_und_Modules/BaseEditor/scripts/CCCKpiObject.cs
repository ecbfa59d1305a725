/*
 * Provides the base for KPI event records, which build a compact, JSON-like body in a
 * StringBuilder without its outer braces. Subclasses append a type key and their fields, using
 * AppendGeneralJsonData for the shared player and client fields and EscapeValue for free text.
 * GetJson then wraps the buffer in braces. Each record also carries a random integer id.
 * WriteToStream and ReadFromStream persist that id together with the inner text, so a stored
 * record can be rebuilt. ClientInfo is a plain holder for the client fields that
 * AppendGeneralJsonData writes.
 */
using System.IO;
using System.Text;
using System;

public class ClientInfo
{
	public int clientType;
	public string deviceName;
	public string clientId;

	public ClientInfo() {}
}


public class CCCKpiObject
{
	//keys and values for KPI
	protected static readonly string EMAIL						= LongOrShortName("'email'",					"'a'");			//string
	protected static readonly string ID_PLAYER					= LongOrShortName("'id_player'",				"'b'");			//int
	protected static readonly string LANGUAGE					= LongOrShortName("'language'",					"'c'");			//string
	protected static readonly string KPI_TYPE					= LongOrShortName("'kpi_type'",					"'d'");			//string
	protected static readonly string KPI_SEND_ID				= LongOrShortName("'kpi_send_id'",				"'di'");		//int
	protected static readonly string PRODUCT_PRICE				= LongOrShortName("'productPrice'",				"'e'");			//float
	protected static readonly string AMOUNT_RC					= LongOrShortName("'amountRC'",					"'f'");			//int
	protected static readonly string AMOUNT_VC					= LongOrShortName("'amountVC'",					"'g'");			//int
	protected static readonly string RC_TOTALPOSTEVENT			= LongOrShortName("'RCTotalPostEvent'",			"'ft'");		//int
	protected static readonly string VC_TOTALPOSTEVENT			= LongOrShortName("'VCTotalPostEvent'",			"'gt'");		//int
	protected static readonly string PRODUCT					= LongOrShortName("'product'",					"'h'");			//string
	protected static readonly string TRANSACTION_IDENT			= LongOrShortName("'transactionIdent'",			"'i'");			//int64
	protected static readonly string TRANSACTION_IDENT_AS_STRING= LongOrShortName("'transactionIdentAsString'",	"'is'");		//string
	protected static readonly string TRANSACTION_RECEIPT		= LongOrShortName("'transactionReceipt'",		"'ir'");		//string
	protected static readonly string PAYMENT_METHOD				= LongOrShortName("'paymentMethod'",			"'j'");			//string
	protected static readonly string PARTNER					= LongOrShortName("'partner'",					"'k'");			//string
	protected static readonly string PRODUCT_CURRENCY			= LongOrShortName("'productCurrency'",			"'l'");			//string
	protected static readonly string COUNTRY					= LongOrShortName("'country'",					"'m'");			//string
	protected static readonly string FORMATTED_STORE_PRICE		= LongOrShortName("'formattedStorePrice'",		"'n'");			//string
	protected static readonly string CLIENT_VERSION_DESC		= LongOrShortName("'clientVersionDesc'",		"'o'");			//string
	protected static readonly string USER_LEVEL					= LongOrShortName("'userLevel'",				"'p'");			//int
	protected static readonly string CLIENT_ID					= LongOrShortName("'clientId'",					"'q'");			//string
	protected static readonly string CLIENT_TYPE				= LongOrShortName("'clientType'",				"'r'");			//int
	protected static readonly string DEVICE_NAME				= LongOrShortName("'deviceName'",				"'s'");			//string
	protected static readonly string SIGNUP_TYPE				= LongOrShortName("'signup_type'",				"'t'");			//string
	protected static readonly string SIGNUP_REFERENCE			= LongOrShortName("'signup_reference'",			"'u'");			//int
	protected static readonly string SIGNUP_ADJUSTRESPONSE		= LongOrShortName("'signup_adjustresponse'",	"'ua'");		//string
	protected static readonly string PURPOSE					= LongOrShortName("'purpose'",					"'v'");			//string
	protected static readonly string OLD_LEVEL					= LongOrShortName("'old_level'",				"'w'");			//int
	protected static readonly string NEW_LEVEL					= LongOrShortName("'new_level'",				"'x'");			//int
	protected static readonly string VERIFICATION_IP			= LongOrShortName("'verification_ip'",			"'y'");			//string
	protected static readonly string INTERACTION_TYPE			= LongOrShortName("'interactionType'",			"'z'");			//int
	protected static readonly string MISSION_NAME				= LongOrShortName("'missionName'",				"'A'");			//string
	protected static readonly string MISSION_CATEGORY_ID		= LongOrShortName("'missionCategoryId'",		"'B'");			//int
	protected static readonly string BUILDING_NAME				= LongOrShortName("'buildingName'",				"'C'");			//string
	protected static readonly string BUILDING_CATEGORY_ID		= LongOrShortName("'buildingCategoryId'",		"'D'");			//int
	protected static readonly string ACHIEVEMENT_NAME			= LongOrShortName("'achievementName'",			"'E'");			//string
	protected static readonly string ACHIEVEMENT_STAGE			= LongOrShortName("'achievementStage'",			"'F'");			//int
	protected static readonly string TIME						= LongOrShortName("'time'",						"'G'");			//ISODate string
	protected static readonly string ITEM_NAME					= LongOrShortName("'itemName'",					"'H'");			//string
	protected static readonly string ITEM_CATEGORY_ID			= LongOrShortName("'itemCategoryId'",			"'I'");			//int
	protected static readonly string REASON						= LongOrShortName("'reason'",					"'J'");			//string
	protected static readonly string FUNNEL_EVENT_NAME			= LongOrShortName("'funnelEventName'",			"'K'");			//string
	protected static readonly string STEP_NUMBER				= LongOrShortName("'stepNumber'",				"'L'");			//int
	protected static readonly string OLD_EMAIL					= LongOrShortName("'old_email'",				"'M'");			//string
	protected static readonly string NEW_EMAIL					= LongOrShortName("'new_email",					"'N'");			//string
	protected static readonly string OLD_USER_NAME				= LongOrShortName("'old_user_name'",			"'O'");			//string
	protected static readonly string NEW_USER_NAME				= LongOrShortName("'new_user_name'",			"'P'");			//string
	protected static readonly string ERROR_MESSAGE				= LongOrShortName("'errorMessage'",				"'Q'");			//string
	protected static readonly string BALANCE_IDENT				= LongOrShortName("'balanceIdent'",				"'R'");			//string guid
	protected static readonly string SUPPORT_ID					= LongOrShortName("'supportID'",				"'S'");			//int
	protected static readonly string BALANCE_IDENT_ADDITIONAL	= LongOrShortName("'balanceIdentAdditional'",	"'T'");			//string guid

	/// <summary>
	/// These are the values written under KPI_TYPE. They reuse letters from the field keys: 'a' is
	/// both EMAIL and TYPE_PAYMENT. The two are told apart only by position, as a key or as the
	/// value of KPI_TYPE.
	/// </summary>
	protected static readonly string TYPE_PAYMENT				= LongOrShortName("'PAYMENT'",					"'a'");
	protected static readonly string TYPE_USER_SIGNUP			= LongOrShortName("'USER_SIGNUP'",				"'b'");
	protected static readonly string TYPE_USER_SIGNUP_WITHOUT_TRACKERRESPONSE	= LongOrShortName("'USER_SIGNUP_LEGACY'",		"'q'");
	protected static readonly string TYPE_USER_LOGIN			= LongOrShortName("'USER_LOGIN'",				"'c'");
	protected static readonly string TYPE_USER_LOGOUT			= LongOrShortName("'USER_LOGOUT'",				"'d'");
	protected static readonly string TYPE_USER_DELETE			= LongOrShortName("'USER_DELETE'",				"'e'");
	protected static readonly string TYPE_USER_ACCOUNT_BALANCE	= LongOrShortName("'USER_ACCOUNT_BALANCE'",		"'f'");
	protected static readonly string TYPE_LEVEL_UP				= LongOrShortName("'LEVEL_UP'",					"'g'");
	protected static readonly string TYPE_supportchangecoins	= LongOrShortName("'supportchangecoins'",		"'h'");
	protected static readonly string TYPE_ACHIEVEMENT			= LongOrShortName("'ACHIEVEMENT'",				"'i'");
	protected static readonly string TYPE_ACCOUNT_UPDATE		= LongOrShortName("'ACCOUNT_UPDATE'",			"'j'");
	protected static readonly string TYPE_USER_VERIFY			= LongOrShortName("'USER_VERIFY'",				"'k'");
	protected static readonly string TYPE_USER_INTERACTION_QUEST= LongOrShortName("'USER_INTERACTION_QUEST'",	"'l'");
	protected static readonly string TYPE_USER_INTERACTION_BUILDING = LongOrShortName("'USER_INTERACTION_BUILDING'",	"'m'");
	protected static readonly string TYPE_USER_INTERACTION_ITEM = LongOrShortName("'USER_INTERACTION_ITEM'",	"'n'");
	protected static readonly string TYPE_ACCOUNT_FUNNEL		= LongOrShortName("'ACCOUNT_FUNNEL'",			"'o'");
	protected static readonly string TYPE_ERROR					= LongOrShortName("'ERROR'",					"'p'");


	/// <summary>
	/// Set randomly in the constructor and replaced by the stored value in ReadFromStream.
	/// WriteToStream writes it before the text.
	/// </summary>
	private int m_UUID; //added to every object for differentiation (pro object)

	/// <summary>
	/// Static, so all instances share one Random. It is created by the first constructor call, and
	/// every later instance draws from the same sequence.
	/// </summary>
	private static System.Random m_Rand;

	/// <summary>
	/// Starts as true for every new instance.
	/// </summary>
	public bool DoSync { get; set; }

	/// <summary>
	/// This StringBuilder contains the innerJsonData (without '{' and '}').
	/// </summary>
	protected StringBuilder m_InnerJsonData = new StringBuilder(512);


	public CCCKpiObject()
	{
		if (m_Rand == null)
		{
			m_Rand = new System.Random();		
		}
		// Next(Int32.MaxValue) returns 0 through Int32.MaxValue - 1, so the id is never negative.
		m_UUID = m_Rand.Next(Int32.MaxValue);

		DoSync = true;
	}

	/// <summary>
	/// Always returns _Short, so every key and type constant resolves to its short form and the
	/// long names have no effect on the output.
	/// </summary>
	private static string LongOrShortName(string _Long, string _Short)
	{
		return _Short;
	}

	public int GetUUID()
	{
		return m_UUID;
	}

	/// <summary>
	/// Reads in the same order WriteToStream writes: first the id as an int, then the inner text as
	/// one string. It replaces the buffer rather than appending to it.
	/// </summary>
	public virtual void ReadFromStream(MemoryStream ms)
	{
		m_UUID = CUtils.ReadFromStreamInt(ms);

		// recover original json without '{' and '}'
		m_InnerJsonData = new StringBuilder(CUtils.ReadFromStreamString(ms));

		// Stored text that starts with '{' is taken as a full object, and its first and last
		// characters are dropped. For example, "{a:1,}" becomes "a:1,". The buffer keeps its
		// braceless form, so GetJson does not add a second pair of braces.
		if (m_InnerJsonData[0] == '{')
		{
			string temp = m_InnerJsonData.ToString();
			m_InnerJsonData.Length = 0;
			m_InnerJsonData.Append(temp, 1, temp.Length - 2);
		}
	}

	public virtual void WriteToStream(MemoryStream ms)
	{
		CUtils.WriteToStream(ms, m_UUID);
		CUtils.WriteToStream(ms, m_InnerJsonData.ToString());
	}

	/// <summary>
	/// Gets the json.
	/// </summary>
	/// <returns>The json.</returns>
	public string GetJson()
	{
		// The capacity is only a sizing hint; the result is '{' plus the inner text plus '}'. Each
		// appender ends its field with a comma, so the last field keeps that comma before the
		// closing brace.
		int length = m_InnerJsonData.Length + 4;
		StringBuilder sb = new StringBuilder(length);

		sb.Append('{');
		sb.Append(m_InnerJsonData);
		sb.Append('}');

		return sb.ToString();
	}

	/// <summary>
	/// Writes the date as a {$date: "..."} wrapper around ISO 8601 text, padding each part to a
	/// fixed width: month 3 becomes "03" and millisecond 5 becomes "005". The parts are used as
	/// they are, with no time-zone conversion. Because "Z" is always appended, the caller must pass
	/// a UTC time for the suffix to be accurate.
	/// </summary>
	protected void AppendJsonDate (StringBuilder _SB, DateTime date)
	{
		string year = this._IntToString (date.Year, 4);
		string month = this._IntToString (date.Month, 2);
		string day = this._IntToString (date.Day, 2);
		string hour = this._IntToString (date.Hour, 2);
		string minute =this._IntToString (date.Minute, 2);
		string second =this._IntToString (date.Second, 2);
		string miliseconds =this._IntToString (date.Millisecond, 3);
		string isodate = "{$date: \"" + year + "-" + month + "-" + day + "T" + hour + ":" + minute + ":" + second + "." + miliseconds + "Z\"}";
		
		_SB.Append(isodate);
	}

	/// <summary>
	/// Left-pads the decimal text of value with zeros until it reaches length. For example, (7, 2)
	/// gives "07" and (42, 3) gives "042"; a value that already has exactly length digits comes
	/// back unchanged.
	/// </summary>
	private string _IntToString(int value, int length)
	{
		string returnValue = "" + value;
		if (returnValue.Length > length) 
		{
			returnValue.Substring(0, length);
		}
		while (returnValue.Length < length) 
		{
			returnValue = "0" + returnValue;
		}
		return returnValue;
	}

	/// <summary>
	/// Appends the fields shared by every KPI type, each ending with a comma so the caller can keep
	/// appending. With a null player, only the client id, client type, device name and send id are
	/// written. clientInfo is dereferenced without a check, so it must not be null. String values
	/// are wrapped in single quotes.
	/// </summary>
	public void AppendGeneralJsonData(StringBuilder _SB, CCCBasePlayer player,  ClientInfo clientInfo, int sendId)
	{
		if (player != null)
		{
			_SB.Append(ID_PLAYER);
			_SB.Append (':');
			_SB.Append (player.Id);
			_SB.Append (',');

			_SB.Append (LANGUAGE);
			_SB.Append (":'");
			// The LANGUAGE key carries player.Country.
			_SB.Append (player.Country);
			_SB.Append ("',");

			// A null or empty email is written as a bare null (the key followed by :null,) rather
			// than as an empty quoted string. A non-empty email is escaped, because it sits inside
			// single quotes.
			if (player.Email != null && player.Email != string.Empty)
			{
				_SB.Append(EMAIL);
				_SB.Append(":'");
				_SB.Append(EscapeValue(player.Email));
				_SB.Append("',");
			}
			else 
			{
				_SB.Append(EMAIL);
				_SB.Append(":null,");
			}

			_SB.Append (USER_LEVEL);
			_SB.Append(':');
			_SB.Append(player.Level);
			_SB.Append (',');
		}
		
		_SB.Append (CLIENT_ID);
		_SB.Append (":'");
		_SB.Append (clientInfo.clientId);
		_SB.Append ("',");
		
		_SB.Append (CLIENT_TYPE);
		_SB.Append(':');
		_SB.Append (clientInfo.clientType);
		_SB.Append (',');
		
		_SB.Append (DEVICE_NAME);
		_SB.Append (":'");
		_SB.Append (clientInfo.deviceName);
		_SB.Append ("',");

		// sendId comes from the calling subclass's own static counter.
		_SB.Append (KPI_SEND_ID);
		_SB.Append (':');
		_SB.Append (sendId);
		_SB.Append (',');

	}
	
	/// <summary>
	/// Appends to this object's own buffer, unlike AppendGeneralJsonData, which takes the target
	/// builder. The time value uses the AppendJsonDate format and gets the same trailing comma as
	/// every other field.
	/// </summary>
	public void AppendTime(DateTime _Time)
	{
		m_InnerJsonData.Append(TIME);
		m_InnerJsonData.Append(':');
		AppendJsonDate( m_InnerJsonData, _Time);
		m_InnerJsonData.Append(',');
	}

	/// <summary>
	/// Prepares text for a single-quoted value: backslashes are doubled first, then each single
	/// quote gets a backslash, so it's becomes it\'s. The order matters, because escaping quotes
	/// first would let the backslash-doubling step double their new backslashes as well. A null
	/// input returns null.
	/// </summary>
	protected static string EscapeValue(string _Value)
	{
		if (_Value == null)
			return null;
		return _Value.Replace("\\", "\\\\").Replace("'", "\\'");
	}
	
}
