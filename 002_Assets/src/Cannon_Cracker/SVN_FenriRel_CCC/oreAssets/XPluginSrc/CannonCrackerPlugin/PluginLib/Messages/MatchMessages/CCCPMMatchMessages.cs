/*
 * Defines the messages exchanged with the match plugin. Each constructor sets the target plugin, a
 * signed type code and plugin id 102, and each class writes or reads its fields in a fixed order
 * through SerializeData and DeSerializeData. Fields carry no tags, so the read order must mirror
 * the write order exactly. Subclasses call the base method first, so parent fields always come
 * before their own. Arrays go out as an int count followed by the elements, with a null array sent
 * as count zero, and the private ReadElementCount checks each incoming count against the bytes
 * left before anything is allocated.
 */
using UnityEngine;

public class CCCPMGamePingOtherRequest : CPluginMessage
{ 
	/// <summary>
	/// Any value the caller sets here is lost, because SerializeData overwrites it with the local
	/// clock just before writing.
	/// </summary>
	public float m_TimeStamp;
	public CCCPMGamePingOtherRequest()
	{
		m_eTargetPlugin = ETargetPlugin.eTP_Match;
		m_Type = -2;
		m_PluginId = 102;
	}

	protected override void SerializeData() 
	{
        // Time.time is Unity's seconds since startup, so the value sent is the sender's clock at
        // the moment of serialization.
        m_TimeStamp = Time.time;
        Write(m_TimeStamp);
    }

	protected override void DeSerializeData() 
	{
        // Deserializing has a side effect: after reading the timestamp, it builds a
        // CCCPMGamePingOther carrying the same value and sends it at once.
        m_TimeStamp = ReadFloat();

        CCCPMGamePingOther pm = new CCCPMGamePingOther();
        pm.m_TimeStamp = m_TimeStamp;
        pm.Send();
    }
}


public class CCCPMGameStart : CPluginMessage
{ 
	/// <summary>
	/// SerializeData always writes slots 0 and 1, so any array assigned here must have at least two
	/// elements.
	/// </summary>
	public int[] m_PlayerIds = new int[2];
	public CCCPMGameStart()
	{
		m_eTargetPlugin = ETargetPlugin.eTP_Match;
		m_Type = 2;
		m_PluginId = 102;
	}

	protected override void SerializeData() 
	{
        Write(m_PlayerIds[0]);
        Write(m_PlayerIds[1]);
    }

	protected override void DeSerializeData() 
	{
        m_PlayerIds[0] = ReadInt();
        m_PlayerIds[1] = ReadInt();
    }
}


public class CCCPMGameStartRequest : CPluginMessage
{ 
	public CCCPMGameStartRequest()
	{
		m_eTargetPlugin = ETargetPlugin.eTP_Match;
		m_Type = 1;
		m_PluginId = 102;
	}

	protected override void SerializeData() 
	{
    }

	protected override void DeSerializeData() 
	{
    }
}


public class CCCPMMatchAmmoSpecialFunctionInit : CPluginMessage {
	public int m_PlayerId;
	public int m_ammoIdx;
	public float m_fXTabPosition;
	public float m_fYTabPosition;
	/// <summary>
	/// This may be null when sending and is then written as count 0. After DeSerializeData it is
	/// always a (possibly empty) array, never null.
	/// </summary>
	public int[] m_iMovableObjectIds;
	
	public CCCPMMatchAmmoSpecialFunctionInit()
	{
		m_eTargetPlugin = ETargetPlugin.eTP_Match;
		m_Type = -107;
		m_PluginId = 102;
	}
	
	protected override void SerializeData()
	{
		Write(m_PlayerId);
		Write(m_ammoIdx);
		Write(m_fXTabPosition);
		Write(m_fYTabPosition);
		// Writes a count prefix, then that many ints. This is the layout ReadElementCount expects
		// on the other side.
		if(null != m_iMovableObjectIds)
		{
			Write(m_iMovableObjectIds.Length);
			for(int cnt = 0; cnt < m_iMovableObjectIds.Length; cnt++)
			{
				Write(m_iMovableObjectIds[cnt]);
			}
		}
		else
		{
			Write(0);
		}
	}
	
	protected override void DeSerializeData()
	{
		m_PlayerId = ReadInt();
		m_ammoIdx = ReadInt();
		m_fXTabPosition = ReadFloat();
		m_fYTabPosition = ReadFloat();
		// The element size passed is 4 because each id is read as a 4-byte int.
		m_iMovableObjectIds = new int[ReadElementCount(4)];
		for(int cnt = 0; cnt < m_iMovableObjectIds.Length; cnt++)
		{
			m_iMovableObjectIds[cnt] = ReadInt();
		}
	}

	/// <summary>
	/// Reads the count prefix and throws FormatException if it is negative or if count × size
	/// exceeds BytesLeft. For example, a count of 10 with size 4 needs 40 bytes, so with 30 bytes
	/// left it throws. The long cast keeps the product from overflowing int, as would happen with
	/// 1,000,000,000 × 4. The check only bounds the count by the remaining bytes; it does not
	/// require the two to match exactly.
	/// </summary>
	private int ReadElementCount(int iElementSize)
	{
		int iCount = ReadInt();
		if (iCount < 0 || (long)iCount * iElementSize > BytesLeft())
		{
			throw new System.FormatException("Invalid element count: " + iCount);
		}
		return iCount;
	}
}

/// <summary>
/// Inherits from the request message, so the payload is player id, buff name, buff index and weapon
/// index, followed by the three fields here. The base constructor runs first, and this constructor
/// then replaces m_Type with -110.
/// </summary>
public class CCCPMMatchBuffInit : CCCPMMatchBuffInitRequest
{ 
	public int m_iMovableObjectIdx;
    public float m_fXCollisionPosition;
    public float m_fYCollisionPosition;

	public CCCPMMatchBuffInit()
	{
		m_eTargetPlugin = ETargetPlugin.eTP_Match;
		m_Type = -110;
		m_PluginId = 102;
	}

	protected override void SerializeData() 
	{
        // The base fields must be written before these. DeSerializeData reads them back in the
        // same order.
        base.SerializeData();
        Write(m_iMovableObjectIdx);
        Write(m_fXCollisionPosition);
        Write(m_fYCollisionPosition);
    }

	protected override void DeSerializeData() 
	{
        base.DeSerializeData();
        m_iMovableObjectIdx = ReadInt();
        m_fXCollisionPosition = ReadFloat();
        m_fYCollisionPosition = ReadFloat();
    }
}


public class CCCPMMatchBuffInitRequest : CPluginMessage
{ 
	public int m_PlayerId;
	public string m_buffName;
	public int m_buffIdx;
	public int m_weaponIdx;

	public CCCPMMatchBuffInitRequest()
	{
		m_eTargetPlugin = ETargetPlugin.eTP_Match;
		m_Type = -86;
		m_PluginId = 102;
	}

	protected override void SerializeData() 
	{
		Write(m_PlayerId); 
		Write(m_buffName);
		Write(m_buffIdx);
		Write(m_weaponIdx);
    }

	protected override void DeSerializeData() 
	{
        m_PlayerId = ReadInt();
        m_buffName = ReadString();
        m_buffIdx = ReadInt();  
        m_weaponIdx = ReadInt();
    }
}


public class CCCPMMatchCancel : CPluginMessage
{ 
	public int m_Reason;

	public CCCPMMatchCancel()
	{
		m_eTargetPlugin = ETargetPlugin.eTP_Match;
		m_Type = -70;
		m_PluginId = 102;
	}

	protected override void SerializeData() 
	{
		Write(m_Reason);
    }

	protected override void DeSerializeData() 
	{
		m_Reason = ReadInt();
    }
}


/// <summary>
/// Base layout for every collision message: object index, then x, then y. Each subclass appends its
/// own fields after these.
/// </summary>
public class CCCPMMatchCollision : CPluginMessage {
    public int m_movableObjectIdx;
    public float m_fXCollisionPosition;
    public float m_fYCollisionPosition;
	
	public CCCPMMatchCollision()
	{
		m_eTargetPlugin = ETargetPlugin.eTP_Match;
		m_Type = -116;
		m_PluginId = 102;
	}
	
	protected override void SerializeData()
	{
		Write(m_movableObjectIdx);
		Write(m_fXCollisionPosition);
		Write(m_fYCollisionPosition);
	}
	
	protected override void DeSerializeData()
	{
		m_movableObjectIdx = ReadInt();
		m_fXCollisionPosition = ReadFloat();
		m_fYCollisionPosition = ReadFloat();
	}
}


public class CCCPMMatchCollisionAmmo : CCCPMMatchCollision {
    public AmmoCollisionType m_collisionType;
    public float m_collisionAngle;

    public CCCPMMatchCollisionAmmo()
	{
		m_eTargetPlugin = ETargetPlugin.eTP_Match;
		m_Type = -109;
		m_PluginId = 102;
	}

	protected override void SerializeData() 
	{
        base.SerializeData();
		// The enum travels as an int. The receiver casts it back without checking its range, so
		// unknown values pass through as they are.
		Write((int)m_collisionType);
        Write((float)m_collisionAngle);
    }

	protected override void DeSerializeData() 
	{
        base.DeSerializeData();  
		m_collisionType = (AmmoCollisionType)ReadInt();
        m_collisionAngle = ReadFloat();
    }
}


/// <summary>
/// Sits three levels deep: collision fields, then ammo type and angle, then the index of the other
/// object.
/// </summary>
public class CCCPMMatchCollisionAmmoAmmo : CCCPMMatchCollisionAmmo {
    public int m_movableObjectIdxOther;

    public CCCPMMatchCollisionAmmoAmmo()
	{
		m_eTargetPlugin = ETargetPlugin.eTP_Match;
		m_Type = -108;
		m_PluginId = 102;
	}

	protected override void SerializeData() 
	{
        base.SerializeData();
        Write(m_movableObjectIdxOther);
    }

	protected override void DeSerializeData() 
	{
        base.DeSerializeData();
        m_movableObjectIdxOther = ReadInt();
    }
}


public class CCCPMMatchCollisionComponent : CCCPMMatchCollision {
	public byte m_PlayerType;
	/// <summary>
	/// These three arrays are written one after another, each with its own count. Nothing checks
	/// that their lengths match.
	/// </summary>
	public int[] m_componentIdx;
	public int[] m_damage;
	public int[] m_componentHp;

	public CCCPMMatchCollisionComponent()
	{
		m_eTargetPlugin = ETargetPlugin.eTP_Match;
		m_Type = -115;
		m_PluginId = 102;
	}

	protected override void SerializeData() 
	{
        base.SerializeData();
		// Written as a single byte, which DeSerializeData reads with ReadByte.
		Write(m_PlayerType);
        if(null != m_componentIdx)
		{
            Write(m_componentIdx.Length);
            for(int cnt = 0; cnt < m_componentIdx.Length; cnt++)
			{
                Write(m_componentIdx[cnt]);
            }
        }
        else
		{
            Write(0);
        }

        if(null != m_damage)
		{
            Write(m_damage.Length);
            for(int cnt = 0; cnt < m_damage.Length; cnt++)
			{
                Write(m_damage[cnt]);
            }
        }
        else
		{
            Write(0);
        }

        if(null != m_componentHp)
		{
            Write(m_componentHp.Length);
            for(int cnt = 0; cnt < m_componentHp.Length; cnt++)
			{
                Write(m_componentHp[cnt]);
            }
        }
        else
		{
            Write(0);
        }
    }

	protected override void DeSerializeData() 
	{
        base.DeSerializeData();
		// The order here must stay byte, component indices, damage, then HP, matching
		// SerializeData.
		m_PlayerType = ReadByte();
        m_componentIdx = new int[ReadElementCount(4)];
        for(int cnt = 0; cnt < m_componentIdx.Length; cnt++)
		{
            m_componentIdx[cnt] = ReadInt();
        }
        m_damage = new int[ReadElementCount(4)];
        for(int cnt = 0; cnt < m_damage.Length; cnt++)
		{
            m_damage[cnt] = ReadInt();
        }
        m_componentHp = new int[ReadElementCount(4)];
        for(int cnt = 0; cnt < m_componentHp.Length; cnt++)
		{
            m_componentHp[cnt] = ReadInt();
        }
    }

	/// <summary>
	/// Works the same way as the other ReadElementCount methods: it rejects negative counts and
	/// counts of 4-byte ints that would exceed the bytes left.
	/// </summary>
	private int ReadElementCount(int iElementSize)
	{
		int iCount = ReadInt();
		if (iCount < 0 || (long)iCount * iElementSize > BytesLeft())
		{
			throw new System.FormatException("Invalid element count: " + iCount);
		}
		return iCount;
	}
}



/// <summary>
/// Every enum field here is cast to byte on the wire, so its values must fit in 0–255 to survive
/// the trip.
/// </summary>
public class CCCPMMatchCollisionEnvironment : CCCPMMatchCollision {
	public EnvironmentCollisionType m_collisionType;
    public PlayerType m_PlayerType;
	public int m_environmentIdx;
    public int m_damage;
    public int m_environmentHp;
    public float m_fXAmmoDirection;
    public float m_fYAmmoDirection;
    public EnvironmentInteractiveType m_environmentType;
    public int m_newObjectIdx;

    public CCCPMMatchCollisionEnvironment()
	{
		m_eTargetPlugin = ETargetPlugin.eTP_Match;
		m_Type = -111;
		m_PluginId = 102;
	}

	protected override void SerializeData()
	{
        base.SerializeData();
		// Bytes and ints are mixed in this layout, so reordering or changing a cast shifts every
		// field after it.
		Write((byte)m_collisionType);
        Write((byte)m_PlayerType);
        Write(m_environmentIdx);
        Write(m_damage);
        Write(m_environmentHp);
        Write(m_fXAmmoDirection);
        Write(m_fYAmmoDirection);
        Write((byte)m_environmentType);
        Write(m_newObjectIdx);
    }
	
	protected override void DeSerializeData() 
	{
        base.DeSerializeData();
		m_collisionType = (EnvironmentCollisionType)ReadByte();
        m_PlayerType = (PlayerType)ReadByte();
        m_environmentIdx = ReadInt();
        m_damage = ReadInt();
        m_environmentHp = ReadInt();
        m_fXAmmoDirection = ReadFloat();
        m_fYAmmoDirection = ReadFloat();
        m_environmentType = (EnvironmentInteractiveType)ReadByte();
        m_newObjectIdx = ReadInt();
    }
}


/// <summary>
/// Appends player id, buff name and weapon index to the collision position.
/// </summary>
public class CCCPMMatchCollisionSupportBox : CCCPMMatchCollision {
	public int m_PlayerId;
	public string m_buffName;
    public int m_weaponIdx;

	public CCCPMMatchCollisionSupportBox()
	{
		m_eTargetPlugin = ETargetPlugin.eTP_Match;
		m_Type = -112;
		m_PluginId = 102;
	}

	protected override void SerializeData() 
	{
        base.SerializeData();
        Write(m_PlayerId);
		Write(m_buffName);
        Write(m_weaponIdx);
    }

	protected override void DeSerializeData() 
	{
        base.DeSerializeData();
        m_PlayerId = ReadInt();  
        m_buffName = ReadString();
        m_weaponIdx = ReadInt();
    }
}


public class CCCPMMatchFinished : CPluginMessage
{
	public byte m_Loser;
	/// <summary>
	/// Must be non-null before sending, along with both defect-element arrays, because
	/// SerializeData reads their fields and lengths directly.
	/// </summary>
	public CCCBaseFight m_Fight;

	public CCCPMMatchFinished()
	{
		m_eTargetPlugin = ETargetPlugin.eTP_Match;
		m_Type = -114;
		m_PluginId = 102;
	}

	protected override void SerializeData()
	{
		Write(m_Loser);

		// This long fixed sequence has to match DeSerializeData field for field; one missed or
		// reordered write misaligns everything after it.
		Write((int) m_Fight.Category);
		Write(m_Fight.StartTime);
		Write(m_Fight.EndTime);
		Write(m_Fight.WinnerId);
		Write(m_Fight.LoserId);
		Write(m_Fight.WinnerXp);
		Write(m_Fight.LoserXp);
		Write(m_Fight.WinnerVc);
		Write(m_Fight.LoserVc);
		Write(m_Fight.WinnerRc);
		Write(m_Fight.LoserRc);
		Write(m_Fight.WinnerHonour);
		Write(m_Fight.LoserHonour);
		Write(m_Fight.WinnerShotsHit);
		Write(m_Fight.LoserShotsHit);
		Write(m_Fight.WinnerShotsMissed);
		Write(m_Fight.LoserShotsMissed);
		Write(m_Fight.WinnerTotalShots);
		Write(m_Fight.LoserTotalShots);
		Write(m_Fight.FirstHitPlayerId);
		Write(m_Fight.FirstDestructionPlayerId);
		Write(m_Fight.WinnerFortressConfigurationId);
		Write(m_Fight.LoserFortressConfigurationId);
		Write(m_Fight.WinnerTotalDestructions);
		Write(m_Fight.LoserTotalDestructions);
		Write(m_Fight.WinnerTotalAmmoHits);
		Write(m_Fight.LoserTotalAmmoHits);
		Write(m_Fight.WinnerDestroyedCore);
		Write((int)m_Fight.WinnerMedals);
		Write((int)m_Fight.LoserMedals);
		Write(m_Fight.WinnerBonusVcTreasureRoom);
		Write(m_Fight.LoserBonusVcTreasureRoom);

        // Only each component's Id is sent. The receiver rebuilds the references from its own
        // component manager.
        Write(m_Fight.WinnerDefectElements.Length);
        foreach (var component in m_Fight.WinnerDefectElements)
        {
            Write(component.Id);
        }

        Write(m_Fight.LoserDefectElements.Length);
        foreach (var component in m_Fight.LoserDefectElements)
        {
            Write(component.Id);
        }
    }

	protected override void DeSerializeData()
	{
		m_Loser = ReadByte();

		// A fresh CCCBaseFight is created on every deserialize, replacing any earlier object.
		m_Fight = new CCCBaseFight();
		m_Fight.Category = (FightCategory) ReadInt();
        m_Fight.StartTime = ReadTime();
        m_Fight.EndTime = ReadTime();
        m_Fight.WinnerId = ReadInt();
		m_Fight.LoserId = ReadInt();
		m_Fight.WinnerXp = ReadInt();
		m_Fight.LoserXp = ReadInt();
		m_Fight.WinnerVc = ReadInt();
		m_Fight.LoserVc = ReadInt();
		m_Fight.WinnerRc = ReadInt();
		m_Fight.LoserRc = ReadInt();
		m_Fight.WinnerHonour = ReadInt();
		m_Fight.LoserHonour = ReadInt();
		m_Fight.WinnerShotsHit = ReadInt();
		m_Fight.LoserShotsHit = ReadInt();
		m_Fight.WinnerShotsMissed = ReadInt();
		m_Fight.LoserShotsMissed = ReadInt();
		m_Fight.WinnerTotalShots = ReadInt();
		m_Fight.LoserTotalShots = ReadInt();
        m_Fight.FirstHitPlayerId = ReadInt();
        m_Fight.FirstDestructionPlayerId = ReadInt();
		m_Fight.WinnerFortressConfigurationId = ReadInt();
		m_Fight.LoserFortressConfigurationId = ReadInt();
		m_Fight.WinnerTotalDestructions = ReadInt();
		m_Fight.LoserTotalDestructions = ReadInt();
		m_Fight.WinnerTotalAmmoHits = ReadInt();
		m_Fight.LoserTotalAmmoHits = ReadInt();
		m_Fight.WinnerDestroyedCore = ReadBool();
		m_Fight.WinnerMedals = (CCCMedals)ReadInt();
		m_Fight.LoserMedals = (CCCMedals)ReadInt();
		m_Fight.WinnerBonusVcTreasureRoom = ReadInt();
		m_Fight.LoserBonusVcTreasureRoom = ReadInt();

		m_Fight.WinnerDefectElements = new CCCBaseComponent[ReadElementCount(4)];
		for (int i = 0; i < m_Fight.WinnerDefectElements.Length; i++)
		{
			// Each id is resolved through CCCEditableComponent.Manager.GetById, and its Base is
			// stored. Both sides therefore need the same component ids registered.
			m_Fight.WinnerDefectElements[i] = CCCEditableComponent.Manager.GetById(ReadInt()).Base;
		}

		m_Fight.LoserDefectElements = new CCCBaseComponent[ReadElementCount(4)];
		for (int i = 0; i < m_Fight.LoserDefectElements.Length; i++)
		{
			m_Fight.LoserDefectElements[i] = CCCEditableComponent.Manager.GetById(ReadInt()).Base;
		}
    }

	private int ReadElementCount(int iElementSize)
	{
		int iCount = ReadInt();
		if (iCount < 0 || (long)iCount * iElementSize > BytesLeft())
		{
			throw new System.FormatException("Invalid element count: " + iCount);
		}
		return iCount;
	}
}

public class CCCPMMatchFortressExchange : CPluginMessage
{
	public CCCBaseFortressConfiguration m_Fortress;
	public CCCBasePlayerComponent[] m_PlayerComponents;
	public CCCBasePlayerComponent[] m_VanityItems;
	public string m_PlayerName;
	public int m_PlayerLevel;

	public CCCPMMatchFortressExchange()
	{
		m_eTargetPlugin = ETargetPlugin.eTP_Match;
		m_Type = -93;
		m_PluginId = 102;
	}

	protected override void SerializeData()
	{
		// Writes the fortress header first. The receiver rebuilds it in the same order in its
		// object initializer.
		Write(m_Fortress.Id);
		Write(m_Fortress.LocalId);
		Write(m_Fortress.Time);
		Write(m_Fortress.PlayerId);
		Write(m_Fortress.Slot);
		Write(m_Fortress.Name);
		// Components is a byte array, sent as a length followed by the raw bytes.
		Write(m_Fortress.Components.Length);
		Write(m_Fortress.Components, 0, m_Fortress.Components.Length);
		Write(m_Fortress.TotalAp);
		Write(m_Fortress.TotalHp);
		Write(m_Fortress.Rating);

		// Unlike m_VanityItems, this array has no null check, so it must be set before sending.
		// Each entry is written as three ints and a bool.
		Write(m_PlayerComponents.Length);
		foreach (var component in m_PlayerComponents)
		{
			Write(component.Id);
			Write(component.StaticId);
			Write(component.CurrentHp);
			Write(component.IsDefect());
		}

		// A null vanity array is sent as count 0, and the receiver then gets an empty array.
		if (m_VanityItems != null)
		{
			Write(m_VanityItems.Length);
			foreach (var component in m_VanityItems)
			{
				if (component != null)
				{
					Write(component.Id);
					Write(component.StaticId);
					Write(component.CurrentHp);
					Write(component.IsDefect());
				}
				else
				{
					// A null slot is written as id -1 with placeholder values, which keeps every
					// slot in its position. The receiver leaves slots with negative ids null.
					Write(-1);
					Write(-1);
					Write(-1);
					Write(false);
				}
			}
		}
		else
		{
			Write(0);
		}

		Write(m_PlayerName);
		Write(m_PlayerLevel);
    }

	protected override void DeSerializeData()
	{
		m_Fortress = new CCCBaseFortressConfiguration {
			Id = ReadInt(),
			LocalId = ReadInt(),
			Time = ReadTime(),
			PlayerId = ReadInt(),
			Slot = ReadInt(),
			Name = ReadString()
		};
		// The element size is 1 because Components holds raw bytes.
		int iComponentsLength = ReadElementCount(1);
		m_Fortress.Components = new byte[iComponentsLength];
		// ReadBytes returns how many bytes it actually read. A shortfall is only logged, and
		// reading continues with a partly filled array.
		if (ReadBytes(m_Fortress.Components, 0, iComponentsLength) != iComponentsLength)
		{
			CDralaviaDebug.LogError("Error reading m_Fortress.Components!");
		}
		m_Fortress.TotalAp = ReadInt();
		m_Fortress.TotalHp = ReadInt();
		m_Fortress.Rating = ReadFloat();

		// The size 12 covers the three 4-byte ints per entry and leaves out the bool, so it is a
		// lower bound. For example, 5 entries need at least 60 bytes left.
		int iPlayerComponentsLength = ReadElementCount(12);
		m_PlayerComponents = new CCCBasePlayerComponent[iPlayerComponentsLength];
		for (int i = 0; i < iPlayerComponentsLength; i++)
		{
			m_PlayerComponents[i] = new CCCBasePlayerComponent {
				Id = ReadInt(),
				StaticId = ReadInt(),
				CurrentHp = ReadInt()
			};
			m_PlayerComponents[i].SetDefect(ReadBool());
		}

		int iVanityItemsLength = ReadElementCount(12);
		m_VanityItems = new CCCBasePlayerComponent[iVanityItemsLength];
		for (int i = 0; i < iVanityItemsLength; i++)
		{
			int iId = ReadInt();
			int iStaticId = ReadInt();
			int iCurrentHp = ReadInt();
			bool bIsDefect = ReadBool();
			
			// Only non-negative ids create an entry. The array keeps its full length, so a slot
			// sent as -1 stays null, mirroring SerializeData.
			if (iId >= 0)
			{
				m_VanityItems[i] = new CCCBasePlayerComponent {
					Id = iId,
					StaticId = iStaticId,
					CurrentHp = iCurrentHp
				};
				m_VanityItems[i].SetDefect(bIsDefect);
			}
		}

		m_PlayerName = ReadString();
		m_PlayerLevel = ReadInt();
    }

	private int ReadElementCount(int iElementSize)
	{
		int iCount = ReadInt();
		if (iCount < 0 || (long)iCount * iElementSize > BytesLeft())
		{
			throw new System.FormatException("Invalid element count: " + iCount);
		}
		return iCount;
	}
}


public class CCCPMMatchFortressExchangeRequest : CPluginMessage
{
	public CCCPMMatchFortressExchangeRequest()
	{
		m_eTargetPlugin = ETargetPlugin.eTP_Match;
		m_Type = -94;
		m_PluginId = 102;
	}

	protected override void SerializeData()
	{
    }

	protected override void DeSerializeData()
	{
    }
}





public class CCCPMMatchLevelScenario : CPluginMessage
{
	public string m_LevelName;
	public int m_iScenario;
	public  CCCPMMatchLevelScenario()
	{
		m_eTargetPlugin = ETargetPlugin.eTP_Match;
		m_Type = -113;
		m_PluginId = 102;
	}

	protected override void SerializeData() 
	{
        Write(m_LevelName);
        Write(m_iScenario);
    }

	protected override void DeSerializeData() 
	{
        m_LevelName = ReadString();
        m_iScenario = ReadInt();
    }
}


public class CCCPMMatchLevelScenarioRequest : CPluginMessage
{ 
	public CCCPMMatchLevelScenarioRequest()
	{
		m_eTargetPlugin = ETargetPlugin.eTP_Match;
		m_Type = -85;
		m_PluginId = 102;
	}
	
	protected override void SerializeData() 
	{
    }

	protected override void DeSerializeData() 
	{
    }
}


/// <summary>
/// The player id travels as a single byte here, whereas CCCPMMatchShotInitRequest sends it as an
/// int.
/// </summary>
public class CCCPMMatchShotInit : CPluginMessage {
    public byte m_iPlayerId;
    public int m_iWeaponId;
    public float m_fShotAngle;
    public float m_fShotPower;
    public int m_iMovableObjectIdx;
	public bool m_bBoosted;

    public CCCPMMatchShotInit()
	{
		m_eTargetPlugin = ETargetPlugin.eTP_Match;
		m_Type = -119;
		m_PluginId = 102;
	}

	protected override void SerializeData()
	{
		Write(m_iPlayerId);
		Write(m_iWeaponId);
        Write(m_fShotAngle);
        Write(m_fShotPower);
        Write(m_iMovableObjectIdx);
		Write(m_bBoosted);
    }
	
	protected override void DeSerializeData()
	{
        // Read order: byte, int, float, float, int, bool, the same order SerializeData writes
        // them.
        m_iPlayerId = ReadByte();
        m_iWeaponId = ReadInt();
        m_fShotAngle = ReadFloat();
        m_fShotPower = ReadFloat();
        m_iMovableObjectIdx = ReadInt();
		m_bBoosted = ReadBool();
    }
}

public class CCCPMMatchShotInitRequest : CPluginMessage {
    public int m_iPlayerId;
    public int m_iWeaponId;
    public float m_fShotAngle;
    public float m_fShotPower;

    public CCCPMMatchShotInitRequest()
	{
		m_eTargetPlugin = ETargetPlugin.eTP_Match;
		m_Type = -120;
		m_PluginId = 102;
	}

	protected override void SerializeData() 
	{
		Write(m_iPlayerId);
        Write(m_iWeaponId);
        Write(m_fShotAngle);
        Write(m_fShotPower);
    }

	protected override void DeSerializeData() 
	{
        m_iPlayerId = ReadInt();
        m_iWeaponId = ReadInt();
        m_fShotAngle = ReadFloat();
        m_fShotPower = ReadFloat();
    }
}

public class CCCPMMatchStart : CPluginMessage
{ 
	public CCCPMMatchStart()
	{
		m_eTargetPlugin = ETargetPlugin.eTP_Match;
		m_Type = -118;
		m_PluginId = 102;
	}

	protected override void SerializeData() 
	{
    }

	protected override void DeSerializeData() 
	{
    }
}


public class CCCPMMatchStartCountdown : CPluginMessage
{ 
	public CCCPMMatchStartCountdown()
	{
		m_eTargetPlugin = ETargetPlugin.eTP_Match;
		m_Type = -117;
		m_PluginId = 102;
	}

	protected override void SerializeData() 
	{
    }

	protected override void DeSerializeData() 
	{
    }
}


public class CCCPMMatchStartCountdownRequest : CPluginMessage
{
	public byte m_PlayerType;
	
	public CCCPMMatchStartCountdownRequest()
	{
		m_eTargetPlugin = ETargetPlugin.eTP_Match;
		m_Type = -89;
		m_PluginId = 102;
	}
	
	protected override void SerializeData() 
	{
		Write(m_PlayerType);
    }

	protected override void DeSerializeData() 
	{
		m_PlayerType = ReadByte();
    }
}


public class CCCPMMatchStartRequest : CPluginMessage
{
	public byte m_PlayerType;

	public CCCPMMatchStartRequest()
	{
		m_eTargetPlugin = ETargetPlugin.eTP_Match;
		m_Type = -90;
		m_PluginId = 102;
	}

	protected override void SerializeData() 
	{
		Write(m_PlayerType);
    }

	protected override void DeSerializeData() 
	{
		m_PlayerType = ReadByte();
    }
}

public class CCCPMMatchWeaponAngleChanged : CPluginMessage
{
	public int m_iPlayerId;
    public int m_iWeaponId;
    public float m_fShotAngle;

    public CCCPMMatchWeaponAngleChanged() 
	{
		m_eTargetPlugin = ETargetPlugin.eTP_Match;
		m_Type = -80;
		m_PluginId = 102;
	}

	/// <summary>
	/// Only the weapon id and the angle go on the wire, in that order, and DeSerializeData reads
	/// the same two.
	/// </summary>
	protected override void SerializeData()
	{
		Write(m_iWeaponId);
        Write(m_fShotAngle);
    }
	
	protected override void DeSerializeData()
	{
        m_iWeaponId = ReadInt();
        m_fShotAngle = ReadFloat();
    }
}

public class CCCPMMatchWindChanged : CPluginMessage
{ 
	public Vector2 m_NewWind;

	public CCCPMMatchWindChanged()
	{
		m_eTargetPlugin = ETargetPlugin.eTP_Match;
		m_Type = -106;
		m_PluginId = 102;
	}

	protected override void SerializeData() 
	{
		// The wind vector is sent as two floats, x then y.
		Write(m_NewWind.x);
		Write(m_NewWind.y);
    }

	protected override void DeSerializeData() 
	{
        // A new Vector2 is built from the two floats in the order they were written.
        m_NewWind = new Vector2();
        m_NewWind.x = ReadFloat();
        m_NewWind.y = ReadFloat();
    }
}
