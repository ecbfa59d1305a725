/*
 * Wraps the Android Facebook plugin calls in a manager. Login is tracked by a pending flag. Login
 * sets it, and each manager update polls the session; once the session is valid, the flag is
 * cleared and success is reported through OnLoginFinished. The failure event subscribed in Init
 * clears the flag and reports the error instead. Friend lists, feed posts and profile requests are
 * asynchronous, and their results arrive through overridable hooks or callbacks. Init must run
 * before Login, or failures are never reported. OnRemoveManager drops the failure subscription.
 */
using System;

public class CFacebookPrime31Manager : CFacebookManager
{
	private bool m_bLoginPending = false;

	public bool IsSessionValid()
	{
		return FacebookAndroid.isSessionValid();
	}

	public void Login()
	{
		m_bLoginPending = true;
		FacebookAndroid.login();
	}

	public void Logout()
	{
		FacebookAndroid.logout();
	}

	public void GetFriends()
	{
		Facebook.instance.getFriends(delegate(string _Error, FacebookFriendsResult _Result)
		{
			if (_Error != null)
			{
				CDralaviaDebug.LogWarning("Facebook getFriends: " + _Error);
			}
			// The hook runs even after an error, with whatever result object the plugin passed.
			OnGetFriendList(_Result);
		});
	}

	public virtual void PublishFeed(string _link, string _name, string _message, string _picture, string _caption, string _description, Action<bool> completionHandler)
	{
		// A null or empty message falls back to the description. For example, a message of "" with
		// description "Won!" posts "Won!".
		string message = (_message == null || _message == string.Empty) ? _description : _message;
		Facebook.instance.postMessageWithLinkAndLinkToImage(message, _link, _name, _picture, _caption, delegate(string _Error, object _Result)
		{
			if (_Error != null)
			{
				CDralaviaDebug.LogWarning("Facebook publish feed: " + _Error);
			}
			if (completionHandler != null)
			{
				// The handler receives true only when the plugin reported no error; a null handler
				// is skipped.
				completionHandler(_Error == null);
			}
		});
	}

	protected void GetMe(Action<string, object> _CompletionHandler)
	{
		Facebook.instance.getMe(delegate(string _Error, FacebookMeResult _Result)
		{
			_CompletionHandler(_Error, _Result);
		});
	}

	protected FacebookMeResult GetFBMeResultObj(object _fbResult)
	{
		return _fbResult as FacebookMeResult;
	}

	protected virtual void OnLoginFinished(bool _success, string _msg)
	{
		CDralaviaDebug.Log("Facebook login finished: " + _success + " " + _msg);
	}

	protected virtual void OnGetUserDetails(string _message, object _fbResult)
	{
	}

	protected virtual void OnGetFriendList(FacebookFriendsResult _friends)
	{
	}

	public override void Init()
	{
		FacebookManager.loginFailedEvent += OnLoginFailed;
		FacebookAndroid.init();
	}

	protected override void OnRemoveManager()
	{
		FacebookManager.loginFailedEvent -= OnLoginFailed;
	}

	protected override void OnUpdateManager(float aTimeElapsed)
	{
		// Success is detected by polling the session each frame rather than by an event, so it is
		// reported one update after the session becomes valid.
		if (m_bLoginPending && FacebookAndroid.isSessionValid())
		{
			m_bLoginPending = false;
			OnLoginFinished(true, null);
		}
	}

	private void OnLoginFailed(string _Error)
	{
		m_bLoginPending = false;
		OnLoginFinished(false, _Error);
	}
}
