/*
 * Shows another player's fortress as a preview inside a popup. OnStart needs the player id that
 * OnParams stored, shows a waiting text and asks the leaderboard manager for that fortress, with
 * this popup as the callback. PlayerFortressChanged turns the returned bytes into a configuration
 * and builds the fortress under the message element. OnEnd unregisters the callback and destroys
 * the preview.
 */
using System;
using UnityEngine;

public class CCCPopupVisitPlayerFortress : CCCPopupRequester, IPlayerFortressDataCallback
{
	private int						m_PlayerId;
	private GameObject				m_ObjPlayerFortress;
	protected CGuiImageSliced		m_Background;
	protected CGuiButton			m_ButtonRight;

	public override void OnParams( CLogicParams _Params )
	{
		base.OnParams( _Params );
		CCCPopupVisitPlayerFortressParams Params = _Params as CCCPopupVisitPlayerFortressParams;
		if (Params != null)
		{
			m_PlayerId = Params.m_PlayerId;
		}
	}
	public override void OnStart()
	{
		base.OnStart();

		m_Message.Text = "Waiting for server";
		CCCLeaderBoardManager.Instance.GetFortress(m_PlayerId, this);
	}

	public void PlayerFortressChanged(
		CCCPlayerFortressData _PlayerFortressData, 
		CCCLeaderBoardManager.EStatus _eStatus)
	{
		CDralaviaDebug.LogWarning("PlayerFortressChanged");
		
		CCCBaseFortressConfiguration fortressConfiguration 
			= _PlayerFortressData.GetBaseFortressConfiguration();
		CCCFullComponent config = CCCFortressConfigurationManager.Instance.FromBytes(
			fortressConfiguration.Components, 
			null);
		
		if(config != null && _eStatus != CCCLeaderBoardManager.EStatus.INVALID)
		{					
			m_ObjPlayerFortress = CCCFortressManager.Instance.CreateFortress(
				config, 
				fortressConfiguration.Name, 
				true,
				false,
				FortressType.EnemyPlayer);
			m_ObjPlayerFortress.name = "PlayerPreview";
			// The preview is parented to the message element and put on its screen's layer, so it
			// moves and draws with the popup.
			m_ObjPlayerFortress.transform.parent = m_Message.transform;
			m_ObjPlayerFortress.transform.localPosition = new Vector3(0.0f, -120.0f, 0.0f);
	
			m_ObjPlayerFortress.transform.localScale = new Vector3(2.5f, 2.5f, 0.1f);
			CUnityUtils.SetLayerRecursive(m_ObjPlayerFortress, m_Message.GetScreen().Layer);
			
			m_Message.RenderActive = false;
		}
	}

	public override void OnEnd()
	{
		// The callback is cleared only while it still points at this popup, so a newer
		// registration is left in place.
		if (CCCLeaderBoardManager.Instance.PlayerFortressCallback == (IPlayerFortressDataCallback) this)
		{
			CCCLeaderBoardManager.Instance.PlayerFortressCallback = null;
		}
		if (m_ObjPlayerFortress)
		{
			// Destroy takes effect later in the frame, so the object is first moved far to the
			// side.
			m_ObjPlayerFortress.transform.localPosition = new Vector3(3000.0f, 0.0f, 0.0f);
			UnityEngine.Object.Destroy(m_ObjPlayerFortress);
		}
		base.OnEnd();
	}
}
