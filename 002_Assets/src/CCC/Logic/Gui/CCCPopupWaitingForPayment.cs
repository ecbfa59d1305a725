/*
 * Popup shown while a payment is pending, with a message and a pulsing waiting image. Show opens
 * it exclusively with its message, and OnParams can replace the scene name before loading. OnStart
 * finds the screen, the text box and the image, and OnUpdate rescales the image every frame. Close
 * removes it from outside, and it also removes itself once a child logic is removed.
 */
using System;
using UnityEngine;

public class CCCPopupWaitingForPayment : CCCLogicGuiTutorial
{
	private CGuiTextComponent m_Message;
	private CCCPopupWaitingForPaymentParams m_Params;

	private CGuiImage waitingImage;
	private float timeSinceStart;
	private CGuiScreen guiScreen;

	private float imageMinScaleValue = 0.9f;
	private float imageMaxGrowthValue = 0.1f;

	public CCCPopupWaitingForPayment()
	{
		GuiScene = "PopupWaitingForPayment";
		m_ShowLoadingScreen = false;
	}

	public override void OnStart()
	{
		base.OnStart();

		// No break, so the last screen with this name is kept; the image lookup and setMessageText
		// search inside it.
		foreach (CGuiScreen screen in this.GuiScreens)
		{
			if (screen.name.Equals("PopupWaitingForPayment"))
			{
				guiScreen = screen;
			}
		}
		
		// while "PopupWaitingForPaymentMessageText" is the actual name the code is using
		// "MessageText" is the name that was given to the TextBox GUI-Element by the desginer.
		CGuiTextBox TextBox = FindElement("MessageText") as CGuiTextBox;
		if (TextBox == null)
		{
			// fallback - this title is named this way by the programmer
			TextBox =  FindElement("PopupWaitingForPaymentMessageText") as CGuiTextBox;
		}
		
		if (TextBox != null)
		{
			m_Message = TextBox.m_TextComponent;
			// The message is set only when params arrived through OnParams.
			if ((m_Message != null) && (m_Params != null))
				m_Message.Text = m_Params.m_PopupMessage;
		}	

		waitingImage = CUnityUtils.FindScript<CGuiImage>(guiScreen.gameObject, "Image_Waiting");
	}

	public void setMessageText(string textElementName, string message)
	{
		// A null message is handled like a missing component: nothing changes and a log line is
		// written.
		CGuiTextComponent component = CUnityUtils.FindScript<CGuiTextComponent>(guiScreen.gameObject, textElementName);

		if (component != null && message != null)
		{
			component.Text = message;
		}
		else
		{
			CDralaviaDebug.Log("CCCPopupWaitingForPayment.setMessageText: TextComponent missing");
		}
	}

	public override void OnParams(CLogicParams _Params)
	{
		base.OnParams(_Params);
		if(_Params != null)
		{
			m_Params = _Params as CCCPopupWaitingForPaymentParams;
			
			if (m_Params.m_SceneName != null)
			{
				GuiScene = m_Params.m_SceneName;
			}
		}
	}

	public override void OnUpdate()
	{
		base.OnUpdate();

		timeSinceStart = timeSinceStart + Time.deltaTime;

		// Scale swings between 0.8 and 1.0 with a period of about 2.1 seconds; at timeSinceStart
		// 0.5236, sin(1.5708) is 1, giving 0.9 + 0.1 = 1.0.
		float growth = imageMinScaleValue + Mathf.Sin(timeSinceStart * 3.0f) * imageMaxGrowthValue;

		waitingImage.gameObject.transform.localScale = new Vector3(growth, growth, 1);
	}

	public override void OnChildLogicRemoved(CLogicResult _Result)
	{
		base.OnChildLogicRemoved(_Result);
		// Removing any child logic closes this popup as well.
		CLogicManager.Instance.RemoveLogic(this);
	}

	public static void Show(string identifier, string message)
	{
		CCCPopupWaitingForPaymentParams popupParams = new CCCPopupWaitingForPaymentParams();
		popupParams.m_PopupMessage = message;

		popupParams.m_Identifier = identifier;
		CLogicManager.Instance.AddLogicExclusive<CCCPopupWaitingForPayment>(popupParams);
	}

	public static void Close()
	{
		if (CLogicManager.Instance != null)
		{
			// Does nothing when the manager or the popup no longer exists.
			CCCPopupWaitingForPayment popup = CLogicManager.Instance.GetLogic<CCCPopupWaitingForPayment>();
			if (popup != null)
			{
				CLogicManager.Instance.RemoveLogic(popup);
			}
		}
	}
}
