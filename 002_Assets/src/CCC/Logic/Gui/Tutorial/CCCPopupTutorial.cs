/*
 * Runs a tutorial popup. OnStart finds its text boxes, two buttons, the arrow children and the
 * Elements node, then DataFromTutorial fills them from a CCCTutorial; it can be called again for
 * later steps. OnUpdate counts two timers with unscaled delta time, one firing the "#timer#"
 * trigger and one enabling the buttons, and it drives playing animations by hand while
 * Time.timeScale is near zero. Inner images are opened, updated or closed through
 * CCCTutorialPopupObject, based on the current and previous active counts.
 */
using UnityEngine;
using System.Collections.Generic;

internal class CCCPopupTutorial : CCCLogicGuiTutorial
{
	private class CAnimationEntry
	{
		public Animation m_Animation;
		public List<AnimationState> m_AnimationStates;
	}

	private CGuiTextBox		m_TBMessage;
	private CGuiTextBox		m_TBMessage2;
	private CGuiTextBox		m_TBHeader;
	private CGuiTextBox		m_TBBubble;
	private CCCPopupTutorialParams m_Params;
	/// <summary>
	/// Filled in OnStart with BtnDone and BtnTutorialOk; AllowButtons switches all of them
	/// together.
	/// </summary>
	private List<CGuiButton>	m_Buttons = new List<CGuiButton>(4);
	private List<CGuiElement>		m_Arrows = new List<CGuiElement>(4);
	/// <summary>
	/// Countdown in seconds that fires "#timer#" once when it crosses zero; a start of zero or less
	/// never fires.
	/// </summary>
	private float				m_fTimer;
	private float				m_fBtnTimer;
	private CGuiElement			m_NulImages;
	private List<CAnimationEntry> m_AnimEntries;
	/// <summary>
	/// Unscaled time summed only while Time.timeScale is near zero, used to pose animations by
	/// hand.
	/// </summary>
	private float				m_fAnimTime;
	private CCCTutorialPopupObject				m_Elements;
	/// <summary>
	/// Active inner-element count from the previous DataFromTutorial call, which decides between
	/// Activate and UpdateElementList.
	/// </summary>
	private int					m_iLastNumActiveElements;

	public CCCPopupTutorial()
	{
		m_ShowLoadingScreen = false;
		GuiScene = "Scn_Tutorial";
	}

	public override void OnParams(CLogicParams _Params)
	{
		CCCPopupTutorialParams Params = _Params as CCCPopupTutorialParams;
		m_Params = Params;
	}

	public override void OnStart()
	{
		base.OnStart();
		m_TBMessage = FindElement("TutorialText") as CGuiTextBox;
		m_TBMessage2 = FindElement("TutorialText2") as CGuiTextBox;
		m_TBMessage2.GetComponent<Renderer>().material = CCCGlobalMaterials.BlackTextMaterial;
		m_TBHeader = FindElement("TutorialHeader") as CGuiTextBox;
		m_TBBubble = FindElement("BubbleText") as CGuiTextBox;
		string[]		Buttons = new string[] {"BtnDone", "BtnTutorialOk"};
		for(int i=0;i<Buttons.Length;i++)
		{
			CGuiButton		Btn = FindElement(Buttons[i]) as CGuiButton;
			m_Buttons.Add(Btn);
		}

		CGuiElement		ArrowParent = FindElement("Arrows");
		// Every child of Arrows is collected hidden; each step shows only the arrows it names.
		for(int i=0;i<ArrowParent.transform.childCount;i++)
		{
			CGuiElement		Arrow = ArrowParent.transform.GetChild(i).GetComponent<CGuiElement>();
			Arrow.RenderActive = false;
			m_Arrows.Add(Arrow);
		}
		m_NulImages = FindElement("Elements");
		m_Elements = new CCCTutorialPopupObject(m_NulImages);

		DataFromTutorial(m_Params.m_Tutorial);
		CLogicManager.Instance.AddPersistentUpdate(this);
		
		// Animations under the first screen are recorded with a list of their states, which
		// OnUpdate poses while time is stopped.
		List<Animation> Anims = CUnityUtils.FindScripts<Animation>(GuiScreens[0].gameObject);
		if(Anims != null && Anims.Count > 0)
		{
			m_AnimEntries = new List<CAnimationEntry>(Anims.Count);
			for(int i=0;i<Anims.Count;i++)
			{
				CAnimationEntry Entry = new CAnimationEntry();
                Entry.m_Animation = Anims[i];
                Entry.m_AnimationStates = new List<AnimationState>();
                foreach(AnimationState A in Anims[i])
                {
                    Entry.m_AnimationStates.Add(A);
                }
                m_AnimEntries.Add(Entry);
			}
		}
	}

	public override void OnEnd()
	{
		base.OnEnd();
		CLogicManager.Instance.RemovePersistentUpdate(this);
	}

	public override void OnUpdate()
	{
		base.OnUpdate();
		float fDT = CUtils.DeltaTimeUnaffected;
		if(m_Elements != null)
		{
			m_Elements.Update(fDT);
		}
		if(m_fTimer > 0)
		{
			m_fTimer -= fDT;
			if(m_fTimer <= 0)
			{
				CCCTutorialManager.ActivateTrigger("#timer#");				
			}
		}
		
		// Counts only while the first screen is active, and the -0.005 bound lets it run just past
		// zero: from 1.0 at 0.016 per frame it reaches -0.008 after 63 frames, enables the buttons
		// and stops. A start below -0.005 never counts, so the buttons keep the disabled state
		// from DataFromTutorial.
		if(m_fBtnTimer >= -0.005f && GuiScreens != null && GuiScreens.Count > 0 && GuiScreens[0] != null && GuiScreens[0].gameObject.activeSelf)
		{
			m_fBtnTimer -= fDT;
			if(m_fBtnTimer < 0)
			{
				AllowButtons(true);				
			}
		}
		// Each playing state is set to m_fAnimTime wrapped by its length: length 2 and m_fAnimTime
		// 5 give local time 1 and normalizedTime 0.5. Sample runs for stopped animations too.
		if(Time.timeScale < 0.001f && m_AnimEntries != null)
		{
			m_fAnimTime += fDT;
			for(int i=0;i<m_AnimEntries.Count;i++)
			{
				if(m_AnimEntries[i].m_Animation != null)
				{
					if(m_AnimEntries[i].m_Animation.isPlaying)
					{
						for(int j=0;j<m_AnimEntries[i].m_AnimationStates.Count;j++)
						{
							float		fLocalTime = m_fAnimTime % m_AnimEntries[i].m_AnimationStates[j].length;
							m_AnimEntries[i].m_AnimationStates[j].normalizedTime = fLocalTime / m_AnimEntries[i].m_AnimationStates[j].length;
						}
					}
					m_AnimEntries[i].m_Animation.Sample();
				}
			}
		}
	}

	/// <summary>
	/// Applies a tutorial step and may be called repeatedly: arrows are re-hidden, image positions
	/// restored and the buttons locked again on each call.
	/// </summary>
	public void DataFromTutorial(CCCTutorial _Tutorial)
	{
		SetupTextBox(m_TBMessage, _Tutorial.GetMessageLocaId());
		SetupTextBox(m_TBMessage2, _Tutorial.GetMessageLocaId());
		SetupTextBox(m_TBHeader, _Tutorial.GetHeaderLocaId());
		SetupTextBox(m_TBBubble, _Tutorial.GetBubbleLocaId());

		m_fTimer = _Tutorial.Timer;
		m_fBtnTimer = _Tutorial.BtnTimer;
		
		foreach (var arrowItem in m_Arrows)
		{
			arrowItem.RenderActive = false;
		}

		if (_Tutorial.ArrowData != null)
		{
			foreach (var arrowData in _Tutorial.ArrowData)
			{
				CGuiElement Arrow = GetArrow(arrowData.m_ArrowName);
					
				if(Arrow != null && _Tutorial.ArrowData != null)
				{
					Arrow.RenderActive = true;

					// With an anchor name, the arrow is placed in world space at that object plus
					// m_vPos; otherwise m_vPos is local, optionally passed through
					// GetTranslatedPosition. Both cases rotate it m_fRotZ degrees about Z.
					if (arrowData.m_PosObjectName != string.Empty)
					{
						GameObject item = GameObject.Find(arrowData.m_PosObjectName);
						CGuiElement itemGuiElement = item.GetComponent<CGuiElement>();
						Arrow.gameObject.transform.position = item.transform.position + arrowData.m_vPos;
		  				Arrow.gameObject.transform.localRotation = Quaternion.AngleAxis(arrowData.m_fRotZ, Vector3.forward);
					}
					else
					{
						Arrow.gameObject.transform.localPosition = arrowData.m_vPos;
			  			Arrow.gameObject.transform.localRotation = Quaternion.AngleAxis(arrowData.m_fRotZ, Vector3.forward);
		  				if(arrowData.m_bPosAdjust)
			  				Arrow.gameObject.transform.position = CGuiManager.Instance.GetTranslatedPosition(Arrow.gameObject.transform.position);
			  		}
		  			RestartAnimation(Arrow);
				}
			}
		}

		// Each child of Elements is paired with whether the step names it; the first matching
		// image entry wins.
		if (m_NulImages)
		{
			int			iNumActiveElements = 0;
			List<KeyValuePair<CGuiElement, bool>>	Elements = new List<KeyValuePair<CGuiElement, bool>>(m_NulImages.transform.childCount);
			for(int i=0;i<m_NulImages.transform.childCount;i++)
			{
				Transform trans = m_NulImages.transform.GetChild(i);
				if ((trans != null) && (trans.gameObject != null))
				{
					CGuiElement		Element = trans.gameObject.GetComponent<CGuiElement>();
					bool			bActive = false;
					if(_Tutorial.Images != null)
					{
						foreach(CCCTutorial.CElementData eData in _Tutorial.Images)
						{
							if(Element.gameObject.name == eData.m_Name)
							{
								// The first local position seen is stored in the step data, so a
								// later step without a wanted position puts the element back
								// there.
								if(eData.m_NeedsOrigPos)
								{
									eData.m_OrigPos = Element.gameObject.transform.localPosition;
									eData.m_NeedsOrigPos = false;
								}
								StopAnimation(Element);
								if(eData.m_RestartAnimation)
								{
									RestartAnimation(Element);
								}
								if(eData.m_HasWantedPos)
								{
									Element.gameObject.transform.localPosition = eData.m_WantedPos;
								}
								else
								{
									Element.gameObject.transform.localPosition = eData.m_OrigPos;
								}

								bActive = true;
								iNumActiveElements++;
								break;
							}
						}
					}
					Elements.Add(new KeyValuePair<CGuiElement, bool>(Element, bActive));
				}
			}	
			// The inner popup opens only when the count rises from zero; if elements were already
			// shown, the list is updated in place, and zero active closes it.
			if(iNumActiveElements > 0)
			{
				if(m_iLastNumActiveElements > 0)
				{
					CCCTutorialPopupObject.UpdateElementList(Elements);
				}
				else
				{
					CDralaviaDebug.Log("Opening tutorial inner popup");
					m_Elements.Activate(Elements);
				}
			}
			else
			{
				CDralaviaDebug.Log("Closing tutorial inner popup");
				m_Elements.Deactivate();
			}
			m_iLastNumActiveElements = iNumActiveElements;		
		}

		// Buttons stay disabled until the button timer runs out in OnUpdate.
		AllowButtons(false);
	}

	/// <summary>
	/// A negative loca id hides the box; a null box is ignored.
	/// </summary>
	private void SetupTextBox(CGuiTextBox _TextBox, int _LocaId)
	{
		if (_TextBox != null)
		{
			if (_LocaId >= 0)
			{
				_TextBox.LocaId = _LocaId;
				_TextBox.RenderActive = true;
			}
			else
			{
				_TextBox.RenderActive = false;
			}
		}
	}
	/// <summary>
	/// Also passes the result on to this logic's parent, if there is one.
	/// </summary>
	public override void OnChildLogicRemoved(CLogicResult _Result)
	{
		base.OnChildLogicRemoved(_Result);
		CLogic Parent = CLogicManager.Instance.GetParentLogic(this);
		if(Parent != null)
		{
			Parent.OnChildLogicRemoved(_Result);
		}
	}
	/// <summary>
	/// Returns the last arrow with that name, or null if none matches.
	/// </summary>
	public CGuiElement GetArrow(string _Name)
	{
		CGuiElement		E = null;
		for(int i=0;i<m_Arrows.Count;i++)
		{
			if(m_Arrows[i].name == _Name)
			{
				E = m_Arrows[i];
			}
		}
		return E;
	}

	/// <summary>
	/// Matches on event identifiers. Cancel records its two funnel events only while the base
	/// tutorial is active.
	/// </summary>
	public override void OnGuiButtonReleased( CGuiButton _Button, string _EventIdentifier )
	{
		base.OnGuiButtonReleased( _Button, _EventIdentifier);
		if(_EventIdentifier == "BtnTutorialOk")
		{
			CLogicManager.Instance.AddLogicExclusive<CCCPopupChangeUsername>();		
		}
		else if(_EventIdentifier == "BtnTutorialCancel")
		{
			if(CCCTutorialManager.Instance != null)
			{
				if(CCCTutorialManager.Instance.IsBaseTutorialActive())
				{
					CCCKPIManager.Instance.AddFunnel(CGameManager.Instance.LocalPlayer, FunnelEvent.Tutorial_SetsUserName_NotNow);
					CCCKPIManager.Instance.AddFunnel(CGameManager.Instance.LocalPlayer, FunnelEvent.Tutorial_End);
				}
			}
		}
	}

	/// <summary>
	/// Leaves each animation on its first frame and stopped: states go to time zero and are sampled
	/// before playback stops.
	/// </summary>
	private void StopAnimation(CGuiElement _Element)
	{
		List<Animation> Anims = CUnityUtils.FindScripts<Animation>(_Element.gameObject);
		if(Anims != null)
		{
			for(int i=0;i<Anims.Count;i++)
			{
				Anims[i].Play();
				foreach(AnimationState A in Anims[i])
				{
					A.normalizedTime = 0.0f;
					A.enabled = true;
				}
				Anims[i].Sample();
				Anims[i].Stop();
			}
		}
	}
	/// <summary>
	/// Applies frame zero the same way, then rewinds, enables and plays each animation again from
	/// its start.
	/// </summary>
	private void RestartAnimation(CGuiElement _Element)
	{
		List<Animation> Anims = CUnityUtils.FindScripts<Animation>(_Element.gameObject);
		if(Anims != null)
		{
			for(int i=0;i<Anims.Count;i++)
			{
				Anims[i].Play();
				foreach(AnimationState A in Anims[i])
				{
					A.normalizedTime = 0.0f;
				}
				Anims[i].Sample();
				Anims[i].Stop();
			}
			for(int i=0;i<Anims.Count;i++)
			{
				Anims[i].Stop();
				Anims[i].Rewind();
				Anims[i].Sample();
				Anims[i].enabled = true;
				Anims[i].Play();
			}
		}
	}

	private void AllowButtons(bool _bAllow)
	{
		for(int i=0;i<m_Buttons.Count;i++)
		{
			m_Buttons[i].Enabled = _bAllow;
		}
	}
}
