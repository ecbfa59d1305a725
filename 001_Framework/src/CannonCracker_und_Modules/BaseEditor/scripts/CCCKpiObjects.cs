/// <summary>
/// Defines the concrete KPI records, one class per event type, each filling the inherited buffer in
/// its init method. Every init writes the KPI_TYPE key and its type value first, then the shared
/// player and client fields through AppendGeneralJsonData, then its own fields, each ending in a
/// comma. Each class keeps its own static send counter, which init passes on and then increments,
/// so send ids count from 0 per event type. An instance is meant to be constructed, given one init
/// call, and then read through GetJson or WriteToStream; a second init call on the same instance
/// appends a second copy of every field.
/// </summary>
public class CCCKPIPurchase : CCCKpiObject
{
	/// <summary>
	/// Counts the purchase records built so far. The static constructor sets it to 0, which is also
	/// the default for an int.
	/// </summary>
	private static int m_iSendId;

	static CCCKPIPurchase()
	{
		m_iSendId = 0;
	}

	public CCCKPIPurchase()
	{
	}

	public void init(CCCBasePlayer player, ClientInfo clientInfo, float productPrice, int premiumCoins, string product, string _transactionIdent, string partner, string productCurrency, string country, string formattedStorePrice, string clientVersionDesc, string transactionReceipt)
	{
		long transactionIdent = 0;

		m_InnerJsonData.Append(KPI_TYPE);
		m_InnerJsonData.Append(':');
		m_InnerJsonData.Append(TYPE_PAYMENT);
		m_InnerJsonData.Append(',');
			
		// Passes the current count and then increments it, so the first purchase gets send id 0
		// and the next gets 1. The other KPI classes keep separate counts.
		AppendGeneralJsonData(m_InnerJsonData, player, clientInfo, m_iSendId++);

		m_InnerJsonData.Append(PRODUCT_PRICE);
		m_InnerJsonData.Append(':');
		// Invariant culture keeps a dot as the decimal separator, so 1.99 stays 1.99. Under a
		// comma-decimal culture it would become 1,99, and the comma would split the value into two
		// fields.
		m_InnerJsonData.Append(productPrice.ToString(System.Globalization.CultureInfo.InvariantCulture));
		m_InnerJsonData.Append(',');

		m_InnerJsonData.Append(AMOUNT_RC);
		m_InnerJsonData.Append(':');
		m_InnerJsonData.Append(premiumCoins);
		m_InnerJsonData.Append(',');

		m_InnerJsonData.Append(PRODUCT);
		m_InnerJsonData.Append(":'");
		m_InnerJsonData.Append(product);
		m_InnerJsonData.Append("',");

		m_InnerJsonData.Append(TRANSACTION_IDENT);
		m_InnerJsonData.Append(':');
		m_InnerJsonData.Append(transactionIdent);
		m_InnerJsonData.Append(',');

		m_InnerJsonData.Append(TRANSACTION_IDENT_AS_STRING);
		m_InnerJsonData.Append(":'");
		m_InnerJsonData.Append(_transactionIdent);
		m_InnerJsonData.Append("',");

		// The payment method is the same fixed text for every purchase.
		m_InnerJsonData.Append(PAYMENT_METHOD);
		m_InnerJsonData.Append(":'inapp-purchase',");
	
		m_InnerJsonData.Append(PARTNER);
		m_InnerJsonData.Append(":'");
		m_InnerJsonData.Append(partner);
		m_InnerJsonData.Append("',");

		m_InnerJsonData.Append(PRODUCT_CURRENCY);
		m_InnerJsonData.Append(":'");
		m_InnerJsonData.Append(productCurrency);
		m_InnerJsonData.Append("',");
		
		m_InnerJsonData.Append(COUNTRY);
		m_InnerJsonData.Append(":'");
		m_InnerJsonData.Append(country);
		m_InnerJsonData.Append("',");
		
		m_InnerJsonData.Append(FORMATTED_STORE_PRICE);
		m_InnerJsonData.Append(":'");
		m_InnerJsonData.Append(formattedStorePrice);
		m_InnerJsonData.Append("',");
		
		m_InnerJsonData.Append(CLIENT_VERSION_DESC);
		m_InnerJsonData.Append(":'");
		m_InnerJsonData.Append(clientVersionDesc);
		m_InnerJsonData.Append("',");

		// The receipt goes through EscapeValue, so backslashes and single quotes inside it cannot
		// end the quoted value early.
		m_InnerJsonData.Append(TRANSACTION_RECEIPT);
		m_InnerJsonData.Append(":'");
		m_InnerJsonData.Append(EscapeValue(transactionReceipt));
		m_InnerJsonData.Append("',");
	}

}


/// <summary>
/// Records a signup with its type, a reference number and a tracker response text.
/// </summary>
public class CCCKPISignup : CCCKpiObject
{
	private static int m_iSendId;

	static CCCKPISignup()
	{
		m_iSendId = 0;
	}

	public CCCKPISignup()
	{
	}

	public void init(CCCBasePlayer player, ClientInfo clientInfo, SignupType signupType, int _signupReference, string _adjustResponse)
	{
		m_InnerJsonData.Append(KPI_TYPE);
		m_InnerJsonData.Append(':');
		m_InnerJsonData.Append(TYPE_USER_SIGNUP);
		m_InnerJsonData.Append(',');
			
		AppendGeneralJsonData(m_InnerJsonData, player, clientInfo, m_iSendId++);

		m_InnerJsonData.Append(SIGNUP_TYPE);
		m_InnerJsonData.Append(":'");
		// Enum ToString writes the name of the SignupType member, not its numeric value.
		m_InnerJsonData.Append(signupType.ToString());
		m_InnerJsonData.Append("',");

		m_InnerJsonData.Append(SIGNUP_REFERENCE);
		m_InnerJsonData.Append(':');
		m_InnerJsonData.Append(_signupReference);
		m_InnerJsonData.Append(',');

		m_InnerJsonData.Append(SIGNUP_ADJUSTRESPONSE);
		m_InnerJsonData.Append(":'");
		m_InnerJsonData.Append(_adjustResponse);
		m_InnerJsonData.Append("',");
	}
	
}

/// <summary>
/// Records the same fields as CCCKPISignup minus the tracker response, tagged with its own type
/// value.
/// </summary>
public class CCCKPISignupWithoutTrackerResponse : CCCKpiObject
{
	private static int m_iSendId;
	
	static CCCKPISignupWithoutTrackerResponse()
	{
		m_iSendId = 0;
	}
	
	public CCCKPISignupWithoutTrackerResponse()
	{
	}
	
	public void init(CCCBasePlayer player, ClientInfo clientInfo, SignupType signupType, int _signupReference)
	{
		m_InnerJsonData.Append(KPI_TYPE);
		m_InnerJsonData.Append(':');
		// This type value keeps these records separate from signups that include a response.
		m_InnerJsonData.Append(TYPE_USER_SIGNUP_WITHOUT_TRACKERRESPONSE);
		m_InnerJsonData.Append(',');
		
		AppendGeneralJsonData(m_InnerJsonData, player, clientInfo, m_iSendId++);
		
		m_InnerJsonData.Append(SIGNUP_TYPE);
		m_InnerJsonData.Append(":'");
		m_InnerJsonData.Append(signupType.ToString());
		m_InnerJsonData.Append("',");
		
		m_InnerJsonData.Append(SIGNUP_REFERENCE);
		m_InnerJsonData.Append(':');
		m_InnerJsonData.Append(_signupReference);
		m_InnerJsonData.Append(',');
	}
	
}

/// <summary>
/// Login, logout and reset records carry only the type value and the shared fields.
/// </summary>
public class CCCKPILogin : CCCKpiObject
{
	private static int m_iSendId;

	static CCCKPILogin()
	{
		m_iSendId = 0;
	}

	public CCCKPILogin()
	{
	}

	public void init(CCCBasePlayer player, ClientInfo clientInfo)
	{
		m_InnerJsonData.Append(KPI_TYPE);
		m_InnerJsonData.Append(':');
		m_InnerJsonData.Append(TYPE_USER_LOGIN);
		m_InnerJsonData.Append(',');
			
		AppendGeneralJsonData(m_InnerJsonData, player, clientInfo, m_iSendId++);
	}
	
}

public class CCCKPILogout : CCCKpiObject
{
	private static int m_iSendId;

	static CCCKPILogout()
	{
		m_iSendId = 0;
	}

	public CCCKPILogout()
	{
	}

	public void init(CCCBasePlayer player, ClientInfo clientInfo)
	{
		m_InnerJsonData.Append(KPI_TYPE);
		m_InnerJsonData.Append(':');
		m_InnerJsonData.Append(TYPE_USER_LOGOUT);
		m_InnerJsonData.Append(',');
			
		AppendGeneralJsonData(m_InnerJsonData, player, clientInfo, m_iSendId++);
	}
	
}



/// <summary>
/// Tagged with TYPE_USER_DELETE. Like login and logout, it has no fields of its own.
/// </summary>
public class CCCKPIReset : CCCKpiObject
{
	private static int m_iSendId;

	static CCCKPIReset()
	{
		m_iSendId = 0;
	}

	public CCCKPIReset()
	{
	}

	public void init(CCCBasePlayer player, ClientInfo clientInfo)
	{
		m_InnerJsonData.Append(KPI_TYPE);
		m_InnerJsonData.Append(':');
		m_InnerJsonData.Append(TYPE_USER_DELETE);
		m_InnerJsonData.Append(',');
			
		AppendGeneralJsonData(m_InnerJsonData, player, clientInfo, m_iSendId++);
	}
	
}

// Register account balance on server side
public class CCCKPIUserBalance : CCCKpiObject
{
	private static int m_iSendId;

	static CCCKPIUserBalance()
	{
		m_iSendId = 0;
	}

	public CCCKPIUserBalance()
	{
	}
	
	/// <summary>
	/// Writes the change in both currencies, the totals after the event, a purpose text, the client
	/// version and two optional identifiers. Its string separators produce the same text as the
	/// char separators used in the other classes.
	/// </summary>
	public void init(CCCBasePlayer player, ClientInfo clientInfo, string purpose, int amountRC, int amountVC, string balanceIdent, string clientVersionDesc, int totalRCPostEvent, int totalVCPostEvent, string balanceIdentAdditional)
	{
		m_InnerJsonData.Append(KPI_TYPE);
		m_InnerJsonData.Append(":");
		m_InnerJsonData.Append(TYPE_USER_ACCOUNT_BALANCE);
		m_InnerJsonData.Append(",");

		AppendGeneralJsonData(m_InnerJsonData, player, clientInfo, m_iSendId++);

		m_InnerJsonData.Append(PURPOSE);
		m_InnerJsonData.Append(":'");
		m_InnerJsonData.Append(purpose);
		m_InnerJsonData.Append("',");

		m_InnerJsonData.Append(AMOUNT_RC);
		m_InnerJsonData.Append(":");
		m_InnerJsonData.Append(amountRC);
		m_InnerJsonData.Append(",");
		
		m_InnerJsonData.Append(AMOUNT_VC);
		m_InnerJsonData.Append(":");
		m_InnerJsonData.Append(amountVC);
		m_InnerJsonData.Append(",");

		// Balance Ident
		if (balanceIdent != null && balanceIdent != string.Empty) 
		{
			m_InnerJsonData.Append(BALANCE_IDENT);
			m_InnerJsonData.Append(":'");
			m_InnerJsonData.Append(balanceIdent);
			m_InnerJsonData.Append("',");
		}
		else
		{
			// A null or empty balanceIdent is written as a bare null (the key followed by :null,)
			// rather than as an empty quoted string.
			m_InnerJsonData.Append(BALANCE_IDENT);
			m_InnerJsonData.Append(":null,");
		}
		
		m_InnerJsonData.Append(CLIENT_VERSION_DESC);
		m_InnerJsonData.Append(":'");
		m_InnerJsonData.Append(clientVersionDesc);
		m_InnerJsonData.Append("',");
		
		m_InnerJsonData.Append(RC_TOTALPOSTEVENT);
		m_InnerJsonData.Append(":");
		m_InnerJsonData.Append(totalRCPostEvent);
		m_InnerJsonData.Append(",");
		
		m_InnerJsonData.Append(VC_TOTALPOSTEVENT);
		m_InnerJsonData.Append(":");
		m_InnerJsonData.Append(totalVCPostEvent);
		m_InnerJsonData.Append(",");

		// Balance Ident Additional
		if (balanceIdentAdditional != null && balanceIdentAdditional != string.Empty) 
		{
			m_InnerJsonData.Append(BALANCE_IDENT_ADDITIONAL);
			m_InnerJsonData.Append(":'");
			m_InnerJsonData.Append(balanceIdentAdditional);
			m_InnerJsonData.Append("',");
		}
		else
		{
			// The additional identifier follows the same rule as balanceIdent: null or empty
			// becomes a bare null.
			m_InnerJsonData.Append(BALANCE_IDENT_ADDITIONAL);
			m_InnerJsonData.Append(":null,");
		}
	}
	
}

public class CCCKPILevelUp : CCCKpiObject
{
	private static int m_iSendId;

	static CCCKPILevelUp()
	{
		m_iSendId = 0;
	}

	public CCCKPILevelUp()
	{
	}

	/// <summary>
	/// Writes both levels. AppendGeneralJsonData also writes player.Level when a player is given,
	/// so the record can hold three level values.
	/// </summary>
	public void init(CCCBasePlayer player, ClientInfo clientInfo, int oldLevel, int newLevel)
	{
		m_InnerJsonData.Append(KPI_TYPE);
		m_InnerJsonData.Append(':');
		m_InnerJsonData.Append(TYPE_LEVEL_UP);
		m_InnerJsonData.Append(',');
			
		AppendGeneralJsonData(m_InnerJsonData, player, clientInfo, m_iSendId++);

		m_InnerJsonData.Append(OLD_LEVEL);
		m_InnerJsonData.Append(':');
		m_InnerJsonData.Append(oldLevel);
		m_InnerJsonData.Append(',');

		m_InnerJsonData.Append(NEW_LEVEL);
		m_InnerJsonData.Append(':');
		m_InnerJsonData.Append(newLevel);
		m_InnerJsonData.Append(',');
	}
}

public class CCCKPISupportChangeCoins : CCCKpiObject
{
	private static int m_iSendId;

	static CCCKPISupportChangeCoins()
	{
		m_iSendId = 0;
	}

	public CCCKPISupportChangeCoins()
	{
	}

	/// <summary>
	/// The coin values are absolute amounts, but they use the same AMOUNT_RC and AMOUNT_VC keys as
	/// the balance record; only the type value tells the two apart.
	/// </summary>
	public void init(CCCBasePlayer player, ClientInfo clientInfo, int absolutePremiumCoins, int absoluteIngameCoins, int supportID)
	{
		m_InnerJsonData.Append(KPI_TYPE);
		m_InnerJsonData.Append(':');
		m_InnerJsonData.Append(TYPE_supportchangecoins);
		m_InnerJsonData.Append(',');
			
		AppendGeneralJsonData(m_InnerJsonData, player, clientInfo, m_iSendId++);

		m_InnerJsonData.Append(AMOUNT_RC);
		m_InnerJsonData.Append(':');
		m_InnerJsonData.Append(absolutePremiumCoins);
		m_InnerJsonData.Append(',');

		m_InnerJsonData.Append(AMOUNT_VC);
		m_InnerJsonData.Append(':');
		m_InnerJsonData.Append(absoluteIngameCoins);
		m_InnerJsonData.Append(',');

		m_InnerJsonData.Append(SUPPORT_ID);
		m_InnerJsonData.Append(':');
		m_InnerJsonData.Append(supportID);
		m_InnerJsonData.Append(',');
	}
}

public class CCCKPIAchievement : CCCKpiObject
{
	private static int m_iSendId;

	static CCCKPIAchievement()
	{
		m_iSendId = 0;
	}

	public CCCKPIAchievement()
	{
	}

	/// <summary>
	/// Records an achievement name as a quoted string and its stage as a bare integer.
	/// </summary>
	public void init(CCCBasePlayer player, ClientInfo clientInfo, string achievementName, int achievementStage)
	{
		m_InnerJsonData.Append(KPI_TYPE);
		m_InnerJsonData.Append(':');
		m_InnerJsonData.Append(TYPE_ACHIEVEMENT);
		m_InnerJsonData.Append(',');
		
		AppendGeneralJsonData(m_InnerJsonData, player, clientInfo, m_iSendId++);

		m_InnerJsonData.Append(ACHIEVEMENT_NAME);
		m_InnerJsonData.Append(":'");
		m_InnerJsonData.Append(achievementName);
		m_InnerJsonData.Append("',");

		m_InnerJsonData.Append(ACHIEVEMENT_STAGE);
		m_InnerJsonData.Append(':');
		m_InnerJsonData.Append(achievementStage);
		m_InnerJsonData.Append(',');

	}
}

public class CCCKPIAccountUpdate : CCCKpiObject
{
	private static int m_iSendId;
	
	static CCCKPIAccountUpdate()
	{
		m_iSendId = 0;
	}
	
	public CCCKPIAccountUpdate()
	{
	}
	
	/// <summary>
	/// All four values go through EscapeValue. A null value comes back as null, which
	/// StringBuilder.Append writes as nothing, so that field becomes ''.
	/// </summary>
	public void init(CCCBasePlayer player, ClientInfo clientInfo, string old_email, string new_email, string old_user_name, string new_user_name)
	{
		m_InnerJsonData.Append(KPI_TYPE);
		m_InnerJsonData.Append(':');
		m_InnerJsonData.Append(TYPE_ACCOUNT_UPDATE);
		m_InnerJsonData.Append(',');
		
		AppendGeneralJsonData(m_InnerJsonData, player, clientInfo, m_iSendId++);
		
		m_InnerJsonData.Append(OLD_EMAIL);
		m_InnerJsonData.Append(":'");
		m_InnerJsonData.Append(EscapeValue(old_email));
		m_InnerJsonData.Append("',");
		
		m_InnerJsonData.Append(NEW_EMAIL);
		m_InnerJsonData.Append(":'");
		m_InnerJsonData.Append(EscapeValue(new_email));
		m_InnerJsonData.Append("',");

		m_InnerJsonData.Append(OLD_USER_NAME);
		m_InnerJsonData.Append(":'");
		m_InnerJsonData.Append(EscapeValue(old_user_name));
		m_InnerJsonData.Append("',");

		m_InnerJsonData.Append(NEW_USER_NAME);
		m_InnerJsonData.Append(":'");
		m_InnerJsonData.Append(EscapeValue(new_user_name));
		m_InnerJsonData.Append("',");
	}
	
}


public class CCCKPIUserVerify : CCCKpiObject
{
	private static int m_iSendId;
	
	static CCCKPIUserVerify()
	{
		m_iSendId = 0;
	}
	
	public CCCKPIUserVerify()
	{
	}
	
	/// <summary>
	/// Adds the verification IP as a quoted string after the shared fields.
	/// </summary>
	public void init(CCCBasePlayer player, ClientInfo clientInfo, string verification_ip)
	{
		m_InnerJsonData.Append(KPI_TYPE);
		m_InnerJsonData.Append(':');
		m_InnerJsonData.Append(TYPE_USER_VERIFY);
		m_InnerJsonData.Append(',');
		
		AppendGeneralJsonData(m_InnerJsonData, player, clientInfo, m_iSendId++);
		
		m_InnerJsonData.Append(VERIFICATION_IP);
		m_InnerJsonData.Append(":'");
		m_InnerJsonData.Append(verification_ip);
		m_InnerJsonData.Append("',");
	}
	
}

public class CCCKPIUserInteractionQuest : CCCKpiObject
{
	private static int m_iSendId;
	
	static CCCKPIUserInteractionQuest()
	{
		m_iSendId = 0;
	}
	
	public CCCKPIUserInteractionQuest()
	{
	}
	
	/// <summary>
	/// The interaction type and category id are written as bare integers, and the mission name is
	/// written as a quoted string.
	/// </summary>
	public void init(CCCBasePlayer _player, ClientInfo _clientInfo, int _interactionType, string _missionName, int _missionCategoryId)
	{
		m_InnerJsonData.Append(KPI_TYPE);
		m_InnerJsonData.Append(':');
		m_InnerJsonData.Append(TYPE_USER_INTERACTION_QUEST);
		m_InnerJsonData.Append(',');

		AppendGeneralJsonData(m_InnerJsonData, _player, _clientInfo, m_iSendId++);

		m_InnerJsonData.Append(INTERACTION_TYPE);
		m_InnerJsonData.Append(':');
		m_InnerJsonData.Append(_interactionType);
		m_InnerJsonData.Append(',');
		
		m_InnerJsonData.Append(MISSION_NAME);
		m_InnerJsonData.Append(":'");
		m_InnerJsonData.Append(_missionName);
		m_InnerJsonData.Append("',");
		
		m_InnerJsonData.Append(MISSION_CATEGORY_ID);
		m_InnerJsonData.Append(':');
		m_InnerJsonData.Append(_missionCategoryId);
		m_InnerJsonData.Append(',');
	}
}
