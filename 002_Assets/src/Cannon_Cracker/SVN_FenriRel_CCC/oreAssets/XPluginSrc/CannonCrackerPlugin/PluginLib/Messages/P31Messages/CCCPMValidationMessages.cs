/*
 * Defines the messages for the P31 target plugin, covering store purchase validation and the
 * version check. The purchase requests share an abstract base that writes the transaction id and
 * CRC first. Each platform subclass then appends its own receipt data and a retry flag. These
 * requests only serialize, while the replies only deserialize. Both version-check replies also
 * start CTimeManager from a server timestamp.
 */
using System;

public class CCCPMPurchaseValidationAmazonRequest : CCCPMPurchaseValidationRequest
{
	public string m_AmazonUserId;
	public string m_ReceiptId;
	public bool m_IsRetry;

	public CCCPMPurchaseValidationAmazonRequest()
	{
		m_eTargetPlugin = ETargetPlugin.eTP_P31;
		m_Type = -8;
	}

	protected override void SerializeData()
	{
		// The base writes the transaction id and CRC before the Amazon-specific fields.
		base.SerializeData();
		Write(m_AmazonUserId);
		Write(m_ReceiptId);
		Write(m_IsRetry);
	}
	
	protected override void DeSerializeData()
	{
	}
}


public class CCCPMPurchaseValidationAndroidRequest : CCCPMPurchaseValidationRequest
{
	public string m_Json;
	public string m_Signature;
	public bool m_IsRetry;
	public CCCPMPurchaseValidationAndroidRequest()
	{
		m_eTargetPlugin = ETargetPlugin.eTP_P31;
		m_Type = -11;
	}

	protected override void SerializeData()
	{
		base.SerializeData();
		Write(m_Json);
		Write(m_Signature);
		Write(m_IsRetry);
    }
	
	protected override void DeSerializeData()
	{
    }
}


public class CCCPMPurchaseValidationIOSRequest : CCCPMPurchaseValidationRequest 
{
    public string m_Receipt;
    public bool m_IsRetry;

	public CCCPMPurchaseValidationIOSRequest()
	{
		m_eTargetPlugin = ETargetPlugin.eTP_P31;
		m_Type = -9;
	}

	protected override void SerializeData()
	{
		base.SerializeData();
		Write(m_Receipt);
		Write(m_IsRetry);
    }
	
	protected override void DeSerializeData()
	{
    }
}


public class CCCPMPurchaseValidationReply : CPluginMessage
{
	public PurchaseValidationStatus m_PurchaseStatus;
	public int m_CRC;
	public string m_TransactionId;

	public CCCPMPurchaseValidationReply()
	{
		m_eTargetPlugin = ETargetPlugin.eTP_P31;
		m_Type = -10;
	}
	
	protected override void SerializeData() 
	{
    }

	protected override void DeSerializeData() 
	{
		// The status enum is read as an int, followed by the CRC and the transaction id.
		m_PurchaseStatus = (PurchaseValidationStatus)ReadInt();
		m_CRC = ReadInt();
		m_TransactionId = ReadString();
    }
}


/// <summary>
/// Sets no m_Type; each concrete subclass supplies one in its constructor. SerializeData here
/// always runs first through the subclasses' base calls.
/// </summary>
public abstract class CCCPMPurchaseValidationRequest : CPluginMessage 
{
	public string m_TransactionId;
	public int m_CRC;


	public CCCPMPurchaseValidationRequest()
	{
		m_eTargetPlugin = ETargetPlugin.eTP_P31;
	}
	
	protected override void SerializeData() 
	{
		Write(m_TransactionId);
		Write(m_CRC);
    }

	protected override void DeSerializeData() 
	{
	}
}

public class CCCPMVersionCheckReply : CPluginMessage
{
	public bool m_IsUpToDate;
	public bool m_IsWrongPlatform;

	public CCCPMVersionCheckReply()
	{
		m_eTargetPlugin = ETargetPlugin.eTP_P31;
		m_Type = -34;
	}

	protected override void SerializeData() 
	{
    }

	protected override void DeSerializeData() 
	{
		m_IsUpToDate = ReadBool();
		m_IsWrongPlatform = ReadBool();

		// The timestamp is cast to long before the division by 1000, so this is integer division:
		// 1234567.0 becomes 1234. The double is always consumed, even when CTimeManager is absent,
		// which keeps the read position correct.
		double dTimestamp = ReadDouble();
		if (CTimeManager.Instance != null)
		{
			CTimeManager.Instance.Init((long)dTimestamp / 1000, CCCLoginManager.OnTimeSyncLost, CCCLoginManager.OnTimeSyncRestored);
		}
    }
}

public class CCCPMVersionCheckReply_V2 : CPluginMessage
{
	public bool m_IsUpToDate;
	public bool m_IsWrongPlatform;
	public long m_ServerStartupTime;
	public String m_UserInfos;

	public CCCPMVersionCheckReply_V2()
	{
		m_eTargetPlugin = ETargetPlugin.eTP_P31;
		m_Type = -88;
	}

	protected override void SerializeData() 
	{
    }

	protected override void DeSerializeData() 
	{
		m_IsUpToDate = ReadBool();
		m_IsWrongPlatform = ReadBool();

		double dTimestamp = ReadDouble();
		if (CTimeManager.Instance != null)
		{
			CTimeManager.Instance.Init((long)dTimestamp / 1000, CCCLoginManager.OnTimeSyncLost, CCCLoginManager.OnTimeSyncRestored);
		}

		// A second double holds the server startup time, which is cast to long without scaling.
		dTimestamp = ReadDouble();
        m_ServerStartupTime = (long)dTimestamp;
        // The string is read only if more than 4 bytes remain. Otherwise m_UserInfos stays null,
        // so payloads that end after the startup time still parse.
        if (BytesLeft() > 4) // str.len();
        {
            m_UserInfos = ReadString();
        }
    }
}


public class CCCPMVersionCheckRequest : CPluginMessage
{
	public UserDevicePlatform Platform;

	public CCCPMVersionCheckRequest()
	{
		m_eTargetPlugin = ETargetPlugin.eTP_P31;
		m_Type = -35;
	}

	protected override void SerializeData() 
	{
		// Writes major, minor and revision from CCCAppInfo, then the platform enum as an int.
		Write(CCCAppInfo.GetVersionMajor());
		Write(CCCAppInfo.GetVersionMinor());
		Write(CCCAppInfo.GetVersionRevision());
		Write((int)Platform);
    }

	protected override void DeSerializeData() 
	{
    }
}
