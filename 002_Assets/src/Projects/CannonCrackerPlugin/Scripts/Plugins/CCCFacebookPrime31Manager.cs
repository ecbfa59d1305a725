/*
 * Game-side Facebook layer over the base manager. It chains login, fetching the user's own details
 * and fetching friends, so each request first gets what it needs, and it returns results through
 * one stored completion handler per request type. Login callbacks collect in a static one-shot
 * event fired by OnLoginFinished. The player's own details live in UserDetails, which copies the
 * numeric id to the local player. The file also holds the friend record and the first-login
 * messages exchanged with the cloud server.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class CCCFacebookPrime31Manager : CFacebookPrime31Manager
{
#region member
	private FacebookMeResult m_UserDetails = null;

	public FacebookMeResult UserDetails
	{
		get { return m_UserDetails; }
		// Non-null details have their id parsed with Convert.ToInt64 and written to the local
		// player. A sync is flagged when the id differs or m_bSyncFBid is still set from Login; a
		// stored 0 and id "42" give FacebookId 42 and SyncFacebookId true. Clearing m_bSyncFBid
		// means a later set with the same id changes nothing.
		set { 
			m_UserDetails = value;
			if( m_UserDetails != null)
			{
				long fbId = Convert.ToInt64( m_UserDetails.id );
				if( CGameManager.Instance.LocalPlayer.FacebookId != fbId || m_bSyncFBid == true )
				{
					CGameManager.Instance.LocalPlayer.FacebookId = fbId;
					CGameManager.Instance.LocalPlayer.SyncFacebookId = true;
					m_bSyncFBid = false;
					CDralaviaDebug.Log( "UserDetails: "+ m_UserDetails.id + " " + m_UserDetails.name + " converted: " + fbId.ToString() );
				}
			}
		}
	}

	// login finished callback chain handler
	static private event Action m_LoginFinishedEvent = null;
	
	// Singleton instance:
	public new static CCCFacebookPrime31Manager Instance{ get{ return CDralaviaMasterManager.Instance.Get<CCCFacebookPrime31Manager>(); } }
	
	/// Whether we want to automatically sync facebookid / DB.
	private bool m_bSyncFBid = true;

	private bool m_bShowLoginMessage = true;
	
	/// <summary>
	/// Pending callbacks for GetMe and GetFriends. Each runs once and is then cleared, and a new
	/// request overwrites an unfinished one.
	/// </summary>
	private Action m_completionHandlerGetMe = null; 
	private Action<List<CCCFacebookUser>> m_completionHandlerGetFriends = null; 
	#endregion
	
#region unity events
	public CCCFacebookPrime31Manager()
	{}
	#endregion
	
#region public methods
	/// <summary>
	/// Reports only whether the player's own details are loaded; no name is returned.
	/// </summary>
	public bool GetUserName()
	{
		if( UserDetails != null )
		{
			return true;
		}
		return false;

	}
	public bool GetUserName( out string first_name, out string last_name  )
	{
		first_name = string.Empty;
		last_name = string.Empty;
		if( UserDetails == null )
			return false;
		
		first_name = UserDetails.first_name;
		last_name = UserDetails.last_name;
		return true;
	}

	public bool GetUserId( out string _userId )
	{
		_userId = string.Empty;
		if( UserDetails == null )
			return false;
		
		_userId = UserDetails.id;
		return true;
	}
	public void Login( Action handler )
	{
		Login(handler, true);
		

	}
	/// <summary>
	/// The flags are set before base.Login because OnLoginFinished reads them. The handler joins
	/// the static event, so it runs when this login finishes.
	/// </summary>
	public void Login( Action handler, bool _showLoginMessage )
	{
		Resources.UnloadUnusedAssets();
		GC.Collect();
		
		m_bSyncFBid = true;
		
		m_bShowLoginMessage = _showLoginMessage;
		AddLoginFinishedEvent( handler );
		base.Login();
	}
	#endregion
	
	
#region protected methods
	protected override void OnLoginFinished(bool _success, string _msg)
	{
		
		CDralaviaDebug.Log(  "OnLoginFinished" );
		base.OnLoginFinished(_success, _msg);
		// forward callbacks
		if( m_LoginFinishedEvent != null )
		{
			// Handlers run once, since the event is emptied after firing, so each Login must
			// register again.
			m_LoginFinishedEvent();
			m_LoginFinishedEvent = null;
		}
		if( m_bShowLoginMessage == true )
		{
			string message = string.Empty;
			if( CDralaviaLocaManager.GetInstance() != null )
			{
				if( _success )
					message = CDralaviaLocaManager.GetInstance().Get(6215);
				else
					message = CDralaviaLocaManager.GetInstance().Get(6216);

				CCCPopupRequester.ShowInfo( "FBLoginFinished", CDralaviaLocaManager.GetInstance().Get(6214), message );
			}
			else
			{
				CDralaviaDebug.LogError( "No DralaviaLocaManager instance!" );
			}
		}
		// Suppressing the message lasts for one login only.
		m_bShowLoginMessage = true;
		// After a successful login with no details yet, fetch them with OnGetUserDetails as the
		// callback.
		if( _success && UserDetails == null )		
		{
			this.GetMe();
		}
	}
	/// <summary>
	/// Continues after the silent login started by GetMe. With a session it retries GetMe with the
	/// stored handler. Otherwise OnGetUserDetails with a null result just runs that handler, so the
	/// caller still gets its callback.
	/// </summary>
	protected void OnGetMeAfterLogin()
	{
		if (IsSessionValid())
		{
			GetMe(m_completionHandlerGetMe);
		}
		else
		{
			OnGetUserDetails("Abort", null);
		}
	}
	public void GetMe()
	{
		// OnGetUserDetails takes (string, object), so this call binds to a different GetMe
		// overload than the ones here.
		GetMe(OnGetUserDetails);
	}
	/// <summary>
	/// Stores the handler, then either logs in silently first or requests the details directly. In
	/// both cases the handler is finally run from OnGetUserDetails.
	/// </summary>
	public void GetMe(Action completionHandler)
	{
		m_completionHandlerGetMe = completionHandler;
		if (IsSessionValid() == false)
		{
			Login(OnGetMeAfterLogin, false);
		}
		else
		{
			GetMe(OnGetUserDetails);
		}
	}

	protected override void OnGetUserDetails(string _message, object _fbResult)
	{			
		if( _fbResult != null )
		{
			FacebookMeResult me = GetFBMeResultObj(_fbResult);

			if (_message != null)
			{
				CDralaviaDebug.LogError("GetMe Message: "+_message);
			}
			
			// Returning here skips the stored handler, which stays set until the next GetMe
			// replaces it.
			if( me == null )
			{
				CDralaviaDebug.LogError("Error FacebookMeResult");
				return;
			}
			UserDetails = me;

			CDralaviaDebug.Log(  "GetMe success" );
		}
		if (m_completionHandlerGetMe != null)
		{
			m_completionHandlerGetMe();
			m_completionHandlerGetMe = null;
		}
	}


	protected  void OnGetFriendsAfterGetMe()
	{
		if (UserDetails != null)
		{
			GetFriends(m_completionHandlerGetFriends);
		}
		else
		{
			OnGetFriendList(null);
		}
	}
	/// <summary>
	/// Makes sure the player's own details exist first. Without them it runs GetMe and then
	/// OnGetFriendsAfterGetMe, which either retries this method or reports a null list.
	/// </summary>
	public void GetFriends( Action<List<CCCFacebookUser>> _friends )
	{
		m_completionHandlerGetFriends = _friends;
		if (UserDetails == null)
		{
			GetMe(OnGetFriendsAfterGetMe);
		}
		else
		{
			base.GetFriends();
		}
	}

	protected override void OnGetFriendList(FacebookFriendsResult _friends)
	{
		// A missing result or data list reaches the caller as null, not as an empty list.
		if (_friends == null || _friends.data == null)
		{
			CDralaviaDebug.LogError("OnGetFriendList: result invalid!");
			if( m_completionHandlerGetFriends != null )
			{
				m_completionHandlerGetFriends( null );
				m_completionHandlerGetFriends = null;
			}
			return;
		}
		
		if(m_completionHandlerGetFriends != null)
		{
			// Each friend becomes a record with userId -1 and its Facebook id parsed to long. The
			// player's own record is added last, so two friends give a list of three.
			List<CCCFacebookUser> retList = new List<CCCFacebookUser>();
			foreach(FacebookFriend friend in _friends.data)
			{
				CCCFacebookUser user = new CCCFacebookUser();
				user.userId = -1;
				user.fbUserId = Convert.ToInt64(friend.id);
				user.fbName = friend.name;
				user.PictureUrl = friend.picture.data.url;
				retList.Add(user);
				CDralaviaDebug.Log( "Friend: " + user.fbName + " fbId: " + user.fbUserId + " fburl:" + user.PictureUrl );
			}

			if (UserDetails != null)
			{
				CCCFacebookUser me = new CCCFacebookUser();
				me.userId = -1;
				me.fbUserId = Convert.ToInt64(UserDetails.id);
				me.fbName = UserDetails.name;
				me.PictureUrl = UserDetails.picture.data.url;
				retList.Add(me);
				CDralaviaDebug.Log( "Me: " + me.fbName + " fbId: " + me.fbUserId + " fburl:" + me.PictureUrl );
			}

			m_completionHandlerGetFriends(retList);
			m_completionHandlerGetFriends = null;
		}
	}

	public override void PublishFeed(string _link, string _name, string _message, string _picture, string _caption, string _description, Action<bool> completionHandler)
	{
		base.PublishFeed( _link, _name, _message, _picture, _caption, _description, completionHandler );
	}
	#endregion
	
	
#region event handling
	/// <summary>
	/// Removing before adding keeps each handler registered at most once, so repeated Login calls
	/// with the same handler invoke it once. Synchronized on a static method locks on the type.
	/// </summary>
	[MethodImpl(MethodImplOptions.Synchronized)]
	protected static void AddLoginFinishedEvent( Action handler)
	{
		m_LoginFinishedEvent -= handler;
		m_LoginFinishedEvent += handler;
	}
	[MethodImpl(MethodImplOptions.Synchronized)]
	protected static void RemoveLoginFinishedEvent( Action handler)
	{
		m_LoginFinishedEvent -= handler;
	}
	#endregion
	
}

///facebook user class with CCC specifics
public class CCCFacebookUser
{
	private string m_FbPictureUrl;
	private Texture m_PictureTexture;
	
	/// <summary>
	/// The int fields start at int.MinValue, and OnGetFriendList sets only userId, to -1.
	/// </summary>
	public int userId = int.MinValue;
	public long fbUserId = 0;
	public string fbName;
	public bool isOnline = false;
	public int honour = int.MinValue;
	public int level = int.MinValue;
	public int internalRank = int.MinValue;

	public Texture PictureTexture { get { return m_PictureTexture; } set { m_PictureTexture = value; } }	
	public string PictureUrl { get { return m_FbPictureUrl; } set { m_FbPictureUrl = value; } }
}
///if it's the first login for the player
public class CCCFirstLoginReply_V2 : CPluginMessage
{
	public bool AlreadyRegisterd;
	public string NewCommonName;
	//only important if first login AND facebook coupon user
	public bool IsCouponUser;
	public int CouponLevel;
	public float CouponValue;
	public DateTime CouponExpiryDate;
	public bool CouponReached;
	public string CouponCode;
	public int FirstLogin;
	
	public CCCFirstLoginReply_V2()
	{
		// Sets the reply message type and plugin id and routes the message to the cloud server.
		m_Type = (int)E_CCCMessageTypes.RC_FirstLogin_V2;
		m_PluginId = CCCPluginInformation.ms_PluginID;
		base.m_eTargetPlugin = ETargetPlugin.CLOUDSERVER;
	}
	
	protected override void SerializeData ()
	{

	}
	
	protected override void DeSerializeData ()
	{
		// Fields are read in wire order. The name and coupon fields are present only when the flag
		// before them says so.
		AlreadyRegisterd = base.ReadBool();
		if(!AlreadyRegisterd)
		{
			NewCommonName = base.ReadString();
			CDralaviaDebug.LogWarning("Create Player: " + NewCommonName);
		}

		IsCouponUser = base.ReadBool();
		if(IsCouponUser)
		{
			CouponLevel = base.ReadInt();
			CouponValue = base.ReadFloat();
			CouponExpiryDate = base.ReadTime();
			CouponReached = base.ReadBool();
			if(CouponReached)
			{
				CouponCode = base.ReadString();
			}
		}		
		// FirstLogin is read only when exactly 8 bytes remain. Any other count, including zero,
		// sets it to 1.
		if(base.BytesLeft() == 8)
		{
			FirstLogin = base.ReadInt();
		}
		else
		{
			FirstLogin = 1;
		}
	}
}
///If it's more than the first login I must get extra informations.
public class CCCFirstLoginRequest_V2 : CPluginMessage
{
	public string LanguageCode;
	
	public CCCFirstLoginRequest_V2():base()
	{
		m_Type = (int)E_CCCMessageTypes.RQ_FirstLogin_V2;
		m_PluginId = CCCPluginInformation.ms_PluginID;
		base.m_eTargetPlugin = ETargetPlugin.CLOUDSERVER;
	}
	
	protected override void SerializeData ()
	{
		base.Write(LanguageCode);
	}
	
	protected override void DeSerializeData ()
	{
	}

}
