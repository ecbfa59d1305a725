/*
 * Builds one tutorial step from an XML node. The step holds localization ids, arrows, images,
 * allowed buttons and actions, start triggers and end triggers. At runtime, callers gate input
 * through CheckButtonAllowed (only while PopupActive) and CheckActionAllowed (only while Active).
 * CheckTriggers feeds game events into the start triggers, which latch and mark CCCTutorialManager
 * dirty. CheckUserTrigger maps an end event to the next tutorial index and can queue a follow-up
 * event. Trigger flags and Active are what the save code persists.
 */
using System.Collections.Generic;
using System.IO;
using Dralavia.Xml;

public class CCCTutorial
{
    public enum ECheckType
    {
        ONCE,
        ALWAYS
    }
	
	public enum ETriggerType
	{
		ADD,
		START,
		END,
		MANUAL,
		INSTANT,
		EOL
	}

	// From XML File:
	private int m_Idx;
	private int m_MessageLocaId = -1;
	private int m_HeaderLocaId = -1;
	private int m_BubbleLocaId = -1;

	/// <summary>
	/// These stay null unless the XML has a matching child, and the checks below treat null as "no
	/// restriction".
	/// </summary>
	private System.Collections.Generic.List<string> m_AllowedButtons;
	private System.Collections.Generic.List<string> m_AllowedActions;
	private System.Collections.Generic.List<CUserTrigger> m_UserTriggers;
	private List<CElementData> m_Images;
	private string m_Sfx;

	/// <summary>
	/// Protected so that CCCTutorialAdditional can serialize the triggers in list order.
	/// </summary>
	protected List<CTrigger> m_Triggers = new List<CTrigger>();

	private float m_fTimer;
	private float m_fBtnTimer;

	private bool m_bPauseGame;
	private bool m_bSaveGame;

	// Ingame:
	private bool m_bActive = true;

	private List<CArrowData> m_ArrowData = new List<CArrowData>(1);
    
    private bool m_bPopupActive;

	/// <summary>
	/// A missing idx, or the value "additional", gives Int32.MaxValue.
	/// </summary>
	public CCCTutorial(XmlNode _Node)
	{
		var refAttrib = _Node.Attributes;
		var go = refAttrib.GetNamedItem("idx");

		if (go != null && go.InnerText != "additional")
		{
			m_Idx = System.Convert.ToInt32(go.InnerText);
		}
		else
		{
			m_Idx = System.Int32.MaxValue;
		}

		go = refAttrib.GetNamedItem("timer");
		if (go != null)
		{
			m_fTimer = (float)System.Convert.ToDouble(go.InnerText, System.Globalization.CultureInfo.InvariantCulture);
		}

		go = refAttrib.GetNamedItem("btntimer");
		if (go != null)
		{
			m_fBtnTimer = (float)System.Convert.ToDouble(go.InnerText, System.Globalization.CultureInfo.InvariantCulture);
		}
		else
		{
			// Without btntimer the default is 0.75, whereas a missing timer stays 0.
			m_fBtnTimer = 0.75f;
		}

		go = refAttrib.GetNamedItem("pause");
		if (go != null)
		{
			// Any value other than "0" enables pausing, so "false" also gives true.
			m_bPauseGame = !(go.InnerText == "0");
		}

		go = refAttrib.GetNamedItem("save");
		if (go != null)
		{
			m_bSaveGame = !(go.InnerText == "0");
		}

		go = refAttrib.GetNamedItem("sfx");
		if (go != null)
		{
			m_Sfx = go.InnerText;
		}
		else
		{
			m_Sfx = string.Empty;
		}

		// Children are handled by element name; text, comments and unknown names are skipped.
		foreach (XmlNode Node in _Node.ChildNodes)
		{
			if (Node.NodeType != XmlNodeType.Element)
				continue;

			XmlAttributeCollection tmpRef;
			go = null;
			tmpRef = null;

			if (Node.Name == "loca")
			{
				tmpRef = Node.Attributes;
				go = tmpRef.GetNamedItem("header");
                if (go != null)
                {
                    m_HeaderLocaId = System.Convert.ToInt32(go.InnerText);
                }
				
				go = tmpRef.GetNamedItem("text");
				if (go != null)
				{
					m_MessageLocaId = System.Convert.ToInt32(go.InnerText);
				}
				
				go = tmpRef.GetNamedItem("bubble");
				if (go != null)
				{
					m_BubbleLocaId = System.Convert.ToInt32(go.InnerText);
				}
			}
			else if ( Node.Name == "arrow")
			{
				CArrowData newData = new CArrowData();
				tmpRef = Node.Attributes;
				bool bDummy;
				// The position flag is discarded; missing x, y or z stay 0.
				newData.m_vPos = ExtractData(Node, out bDummy);
				go = tmpRef.GetNamedItem("rotZ");
				if (go != null)
				{
					newData.m_fRotZ = System.Convert.ToSingle(go.InnerText, System.Globalization.CultureInfo.InvariantCulture);
				}
				
				go = tmpRef.GetNamedItem("adj");
				if (go != null)
				{
					// Only "1" counts as true here, unlike pause and save.
					newData.m_bPosAdjust = (go.InnerText == "1");
				}
				else
				{
					newData.m_bPosAdjust = false;
				}
				
				go = tmpRef.GetNamedItem("object");
				if (go != null)
				{
					newData.m_PosObjectName = go.InnerText;
				}
				else
				{
					newData.m_PosObjectName = string.Empty;
				}
				
				go = tmpRef.GetNamedItem("name");
				if (go != null)
				{
					newData.m_ArrowName = go.InnerText;
				}
				else
				{
					// set a default name
					newData.m_ArrowName = "NulArrow";
				}
				
				m_ArrowData.Add(newData);
			}
			else if (Node.Name == "element")
			{
				if (m_Images == null)
				{
					m_Images = new List<CElementData>();
				}
				bool hasPos;
				bool restartAnim;
				UnityEngine.Vector3 position = ExtractData(Node, out hasPos, out restartAnim);
				m_Images.Add(new CElementData(Node.InnerText, position, hasPos, restartAnim));
			}
			else if (Node.Name == "allowed_button")
			{
				tmpRef = Node.Attributes;
				go = tmpRef.GetNamedItem("id");
				if (go != null)
				{
					if (m_AllowedButtons == null)
					{
						m_AllowedButtons = new List<string>();
					}
					m_AllowedButtons.Add(go.InnerText);
				}
			}
			else if (Node.Name == "allowed_action")
			{
				tmpRef = Node.Attributes;
				go = tmpRef.GetNamedItem("id");
				if (go != null)
				{
					if (m_AllowedActions == null)
					{
						m_AllowedActions = new List<string>();
					}
					m_AllowedActions.Add(go.InnerText);
				}
			}
			else if (Node.Name == "trigger_start")
			{
				CTrigger newTrigger = new CTrigger();
				tmpRef = Node.Attributes;
				go = tmpRef.GetNamedItem("type");
				// A missing type keeps the field default INSTANT, and any unrecognized type also
				// maps to INSTANT.
				if (go != null)
				{
					if (go.InnerText == "addlogic")
					{
						newTrigger.m_eTriggerType = ETriggerType.ADD;
					}
					else if (go.InnerText == "startlogic")
					{
						newTrigger.m_eTriggerType = ETriggerType.START;
					}
					else if (go.InnerText == "endlogic")
					{
						newTrigger.m_eTriggerType = ETriggerType.END;
					}
					else if (go.InnerText == "manual")
					{
						newTrigger.m_eTriggerType = ETriggerType.MANUAL;
					}
					else
					{
						newTrigger.m_eTriggerType = ETriggerType.INSTANT;
					}
				}
				go = tmpRef.GetNamedItem("check");
				// A missing check leaves the enum default, ONCE.
				if (go != null)
				{
					if (go.InnerText == "always")
					{
						newTrigger.m_eCheckType = ECheckType.ALWAYS;
					}
					else
					{
						newTrigger.m_eCheckType = ECheckType.ONCE;
					}
				}
				newTrigger.m_TriggerName = Node.InnerText;
				m_Triggers.Add(newTrigger);
			}
			else if (Node.Name == "trigger_end")
			{
				if (m_UserTriggers == null)
				{
					m_UserTriggers = new List<CUserTrigger>();
				}
				tmpRef = Node.Attributes;
				// The default next step is this index plus one. When idx was absent (MaxValue),
				// the default unchecked arithmetic wraps this to Int32.MinValue.
				int nextTut = m_Idx + 1;
				go = tmpRef.GetNamedItem("next");
				if (go != null)
				{
					nextTut = System.Convert.ToInt32(go.InnerText);
				}
				string emitEvent = string.Empty;
				go = tmpRef.GetNamedItem("emit");
				if (go != null)
				{
					emitEvent = go.InnerText;
				}
				m_UserTriggers.Add(new CUserTrigger(Node.InnerText, nextTut, emitEvent));
			}
		}
	}
	
	public int Idx
	{
		get
		{
			return m_Idx;
		}
	}
	
	public bool SaveGame
	{
		get
		{
			return m_bSaveGame;
		}
	}
	
	public string Sfx
	{
		get
		{
			return m_Sfx;
		}
	}
	
	public List<CTrigger> Triggers
	{
		get
		{
			return m_Triggers;
		}
	}
	
	public bool Active
	{
		get
		{
			return m_bActive;
		}
		set
		{
			m_bActive = value;
		}
	}

    public bool PopupActive
    {
        get
        {
            return m_bPopupActive;
        }
        set
        {
            m_bPopupActive = value;
        }
    }
	
	public bool PauseGame
	{
		get
		{
			return m_bPauseGame;
		}
	}
	
	public List<CElementData> Images
	{
		get
		{
			return m_Images;
		}
	}
	
	public List<CArrowData> ArrowData
	{
		get
		{
			return m_ArrowData;
		}
	}
	
	public float Timer
	{
		get
		{
			return m_fTimer;
		}
	}

	public float BtnTimer
    {
        get
        {
            return m_fBtnTimer;
        }
    }
	
	/// <summary>
	/// Builds a debug dump, including resolved header and message texts and each trigger's latched
	/// state.
	/// </summary>
	public string GetInfo()
	{
		string Info = "Idx: " + m_Idx + "\tActive: " + Active + " PopupActive: " + PopupActive + "\n";
		Info += "HeaderId: " + m_HeaderLocaId + "\n";
		Info += "HeaderText: " + CDralaviaLocaManager.GetInstance().Get(m_HeaderLocaId) + "\n";
		Info += "LocaId: " + m_MessageLocaId + "\n";
		Info += "LocaText: " + CDralaviaLocaManager.GetInstance().Get(m_MessageLocaId) + "\n";
		Info += "\nAllowed Buttons:";
		if(m_AllowedButtons != null)
		{
			foreach(string EntryButton in m_AllowedButtons)
			{
				Info += "\n " + EntryButton;
			}
		}
		Info += "\n\nAllowed Actions:";
		if(m_AllowedActions != null)
		{
			foreach(string EntryAction  in m_AllowedActions)
			{
				Info += "\n " + EntryAction;
			}
		}
		for(int i = 0; i < m_Triggers.Count; ++i)
		{
			Info += " Trigger: " + m_Triggers[i].m_TriggerName + " State: " + m_Triggers[i].Triggered + "\n";
		}
		return Info;
	}
	
	/// <summary>
	/// Restricts buttons only while the popup is shown and an allowed list exists; a null button
	/// always passes. For example, with list {"ok"}, a button whose EventIdentifier is "back" is
	/// refused.
	/// </summary>
	public bool CheckButtonAllowed(CGuiButton _Button)
	{
		if(PopupActive && (m_AllowedButtons != null) && (_Button != null))
		{
			foreach(string EntryButton in m_AllowedButtons)
			{
				if(EntryButton == _Button.EventIdentifier)
				{
					return true;
				}
			}
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Gates on Active rather than PopupActive. With no allowed_action entries, every action
	/// passes.
	/// </summary>
	public bool CheckActionAllowed(string _ActionIdentifier)
	{
		if (!Active)
		{
			return true;
		}
		
		if(m_AllowedActions != null)
		{
			foreach(string EntryAction in m_AllowedActions)
			{
				if(EntryAction == _ActionIdentifier)
				{
					return true;
				}
			}
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// The first entry with a matching name wins. A non-empty emit event is queued before the next
	/// index is returned. -1 means no end trigger matched.
	/// </summary>
	public int CheckUserTrigger(string _Trigger)
	{
		if(m_UserTriggers != null)
		{
			foreach(CUserTrigger Entry in m_UserTriggers)
			{
				if(_Trigger == Entry.m_TriggerName)
				{
					if(Entry.m_EmitEvent != string.Empty)
					{
						CCCTutorialManager.Instance.QueueTrigger(Entry.m_EmitEvent);
					}
					return Entry.m_NextTutorial;
				}
			}
		}
		return -1;
	}
	
	public string GetMessage()
	{
		return CDralaviaLocaManager.GetInstance().Get(m_MessageLocaId);
	}
	
	public int GetMessageLocaId()
	{
		return m_MessageLocaId;
	}
	
	public int GetHeaderLocaId()
	{
		return m_HeaderLocaId;
	}
	
	public int GetBubbleLocaId()
	{
		return m_BubbleLocaId;
	}
	
	/// <summary>
	/// Any one of x, y, z marks the position as wanted. x="2" alone gives (2,0,0) and true.
	/// </summary>
	private UnityEngine.Vector3 ExtractData(XmlNode _Node, out bool _HasWantedPos)
	{
		UnityEngine.Vector3 vec = new UnityEngine.Vector3();
		XmlAttributeCollection tmpRef = _Node.Attributes;
		bool bWantedPos = false;
		
		XmlNode node = tmpRef.GetNamedItem("x");
		if (node != null)
		{
			vec.x = System.Convert.ToSingle(node.InnerText, System.Globalization.CultureInfo.InvariantCulture);
			bWantedPos = true;
		}
		
		node = tmpRef.GetNamedItem("y");
		if (node != null)
		{
			vec.y = System.Convert.ToSingle(node.InnerText, System.Globalization.CultureInfo.InvariantCulture);
			bWantedPos = true;
		}
		
		node = tmpRef.GetNamedItem("z");
		if (node != null)
		{
			vec.z = System.Convert.ToSingle(node.InnerText, System.Globalization.CultureInfo.InvariantCulture);
			bWantedPos = true;
		}

		_HasWantedPos = bWantedPos;
		return vec;
	}
	
	private UnityEngine.Vector3 ExtractData(XmlNode _Node, out bool _HasWantedPos, out bool _RestartAnim)
	{
		XmlAttributeCollection tmpRef = _Node.Attributes;
		
		_RestartAnim = false;
		XmlNode anim_node = tmpRef.GetNamedItem("restartanim");
		if (anim_node != null)
		{
			// "false" in any case, or "0", disables the restart; any other value enables it, and a
			// missing attribute disables it.
			_RestartAnim = !(anim_node.InnerText.ToLowerInvariant() == "false" || anim_node.InnerText == "0");
		}
		
		return ExtractData (_Node, out _HasWantedPos);
	}

	/// <summary>
	/// True only when every trigger is INSTANT, and also for an empty list.
	/// </summary>
	public bool IsInstantTriggered()
	{
		bool all = true;
		for(int i = 0; i < m_Triggers.Count; ++i)
		{
			all &= m_Triggers[i].IsInstantTriggered();
		}
		return all;
	}

    /// <summary>
    /// &amp;= evaluates every trigger without stopping early, so each ONCE trigger can latch even
    /// after an earlier one fails. With ONCE triggers A and B, calling with A latches A and returns
    /// false. A later call with B returns true.
    /// </summary>
    public bool CheckTriggers(string _Trigger, ETriggerType _TriggerType)
	{
		if (!Active)
		{
			return false;
		}
		
		bool all = true;
		for(int i = 0; i < m_Triggers.Count; ++i)
		{
			all &= m_Triggers[i].Check(_Trigger, _TriggerType);
		}
		return all;
	}
	
	public class CArrowData
	{
		public UnityEngine.Vector3 m_vPos;
		public float m_fRotZ;
		public bool m_bPosAdjust;
		public string m_ArrowName;
        public string m_PosObjectName = string.Empty;
	}

	public class CElementData
	{
		public string m_Name;
		public UnityEngine.Vector3 m_WantedPos;
		public UnityEngine.Vector3 m_OrigPos;
		public bool m_HasWantedPos;
		public bool m_RestartAnimation;
		public bool m_NeedsOrigPos = true;
		public CElementData(string _Name, UnityEngine.Vector3 _WantedPos, bool _bWantedPos, bool _bRestartAnim)
		{
			m_Name = _Name;
			m_WantedPos = _WantedPos;
			m_HasWantedPos = _bWantedPos;
			m_RestartAnimation = _bRestartAnim;
		}
	}
	
	public class CTrigger
	{
		public ETriggerType m_eTriggerType = ETriggerType.INSTANT;
		private bool m_bTriggered = false;
		public ECheckType m_eCheckType;
		public string m_TriggerName;

		public bool Triggered
		{
			get
			{
				return m_bTriggered;
			}
		}

		/// <summary>
		/// The key combines the name checksum and the check type; CCCTutorialAdditional.GetTrigger
		/// matches saved records against it.
		/// </summary>
		public override int GetHashCode()
		{
			return (int)CChecksumCalculator.Instance.ComputeChecksum(m_TriggerName) + (int)m_eCheckType;
		}
		
		/// <summary>
		/// A ONCE trigger latches on its first exact name and type match, then returns true for
		/// every later call whatever the input. An ALWAYS trigger is true only for the matching
		/// call itself.
		/// </summary>
		internal bool Check(string _Trigger, ETriggerType _TriggerType)
		{
			if (m_eCheckType == ECheckType.ONCE)
			{
				if (!m_bTriggered
				    && m_eTriggerType == _TriggerType
				    && m_TriggerName == _Trigger)
				{
					m_bTriggered = true;
					CCCTutorialManager.Instance.Dirty = true;
				}
				return m_bTriggered;
			}
			else
			{
				if (m_eTriggerType == _TriggerType
				    && m_TriggerName == _Trigger)
				{
					return true;
				}
				return false;
			}
		}
		
		/// <summary>
		/// Writes the name checksum followed by the latched flag.
		/// </summary>
		internal void Serialize(MemoryStream _MS)
		{
			CUtils.WriteToStream(_MS, (int)CChecksumCalculator.Instance.ComputeChecksum(m_TriggerName));
			CUtils.WriteToStream(_MS, m_bTriggered);
		}
		
		/// <summary>
		/// Reads only the flag; the caller must walk triggers in the same order they were saved.
		/// </summary>
		internal void DeSerialize_V1(MemoryStream _MS)
		{
			m_bTriggered = CUtils.ReadFromStreamBool(_MS);
		}
		
		internal void DeSerialize_V2(MemoryStream _MS)
		{
			m_bTriggered = CUtils.ReadFromStreamBool(_MS);
		}

		internal bool IsInstantTriggered()
		{
			return m_eTriggerType == ETriggerType.INSTANT;
		}
		
		internal static void Skip_V2(MemoryStream _Ms)
		{
			CUtils.ReadFromStreamBool(_Ms);
		}
	}
	
	public class CUserTrigger
	{
		public int m_NextTutorial;
		public string m_TriggerName;
		public string m_EmitEvent;
		public CUserTrigger(string _TriggerName, int _NextTutorialIdx, string _EmitEvent)
		{
			m_NextTutorial = _NextTutorialIdx;
			m_TriggerName = _TriggerName;
			m_EmitEvent = _EmitEvent;
		}
	}
}
