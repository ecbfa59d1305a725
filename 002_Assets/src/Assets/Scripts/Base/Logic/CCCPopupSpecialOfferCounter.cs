/*
 * Shows a countdown popup until the end time of a sale event. The event comes from the params
 * given in OnParams. OnStart finds the two text boxes, sets a localized headline and draws the
 * counter once. PostUpdate then redraws about once per timer cycle, each time asking
 * CCCIxtaNoPaymentManager for the user's end time of the event and subtracting the current
 * CTimeManager time.
 */
using UnityEngine;
using System;

public class CCCPopupSpecialOfferCounter : CCCLogicGuiTutorial
{
	private CCCPopupSpecialOfferCounterParams m_Params;
	private CGuiTextBox m_TBOfferCountdown;
	private CGuiTextBox m_TBOfferHeadline;
	private float m_fUpdateTimer = 0.0f;

	public CCCPopupSpecialOfferCounter()
	{
		GuiScene = "Scn_SpecialOfferCounter";
	}

	public override void OnParams(CLogicParams _Params)
	{
		base.OnParams(_Params);
		
		CCCPopupSpecialOfferCounterParams para = _Params as CCCPopupSpecialOfferCounterParams;
		
		if(para != null)
		{
			m_Params = para;
		}
	}

	public override void OnStart()
	{
		base.OnStart();
		
		m_TBOfferCountdown = FindElement("GuiTextBox_OfferCountdown") as CGuiTextBox;
		m_TBOfferHeadline = FindElement("GuiTextBox_OfferHeadline") as CGuiTextBox;		
		m_TBOfferHeadline.Text = CDralaviaLocaManager.GetInstance().Get(1000486);

		SetCounter();
	}

	public override void OnEnd()
	{
	
		base.OnEnd();
	}

	public override void PostUpdate()
	{
		base.PostUpdate();

		m_fUpdateTimer = m_fUpdateTimer - CUtils.DeltaTime;
		// The timer starts at 0, so the first PostUpdate redraws at once. Afterwards it is reset
		// to 1 and redraws when CUtils.DeltaTime has summed to 1.
		if(m_fUpdateTimer <= 0.0f)
		{
			SetCounter();
			m_fUpdateTimer = 1.0f;
		}
	}

	private void SetCounter()
	{
		DateTime targetDateTime = CCCIxtaNoPaymentManager.Instance.GetUserCustomEndTimeForEvent(m_Params.m_saleEvent);
		SetCounter(targetDateTime.Subtract(CTimeManager.GetTime()));
	}

	private void SetCounter(TimeSpan _duration)
	{
		if(m_TBOfferCountdown != null)
		{
			string tmp = string.Empty;

			// Days appear only when at least one full day remains. Example: 1 day, 2 h, 3 min, 4 s
			// gives "1 days, 2 hours, 3 min, 4 sec".
			if(_duration.Days > 0)
			{
				tmp = tmp + _duration.Days + " days, ";
			}

			tmp = tmp + _duration.Hours + " hours, " + _duration.Minutes + " min, " + _duration.Seconds + " sec";

			m_TBOfferCountdown.Text = tmp;
		}
	}


}
