// Stand-in for Prime31's Facebook plug-in (FacebookAndroid session calls, FacebookManager events, the graph result
// classes FacebookMeResult, FacebookFriendsResult, FacebookFriend): there is no Facebook here, so a login answers
// on the next frame (as the native side's messages reach Unity) that it failed, and the session is never valid.
using System;
using System.Collections.Generic;
using UnityEngine;

public class FacebookPictureData
{
	public string url;
}

public class FacebookPicture
{
	public FacebookPictureData data = new FacebookPictureData();
}

public class FacebookMeResult
{
	public string id;
	public string name;
	public string first_name;
	public string last_name;
	public FacebookPicture picture = new FacebookPicture();
}

public class FacebookFriend
{
	public string id;
	public string name;
	public FacebookPicture picture = new FacebookPicture();
}

public class FacebookFriendsResult
{
	public List<FacebookFriend> data = new List<FacebookFriend>();
}

public static class FacebookManager
{
	public static event Action<string> loginFailedEvent;

	internal static void OnLoginFailed(string _Error) { if (loginFailedEvent != null) loginFailedEvent(_Error); }
}

public static class FacebookAndroid
{
	public static void init() { }
	public static bool isSessionValid() { return false; }
	public static void login() { FacebookEvents.Post(() => FacebookManager.OnLoginFailed("not signed in")); }
	public static void logout() { }
}

public class Facebook
{
	public static Facebook instance = new Facebook();

	public void getMe(Action<string, FacebookMeResult> completionHandler) { completionHandler("not signed in", null); }
	public void getFriends(Action<string, FacebookFriendsResult> completionHandler) { completionHandler("not signed in", null); }
	public void postMessageWithLinkAndLinkToImage(string message, string link, string name, string picture, string caption, Action<string, object> completionHandler) { completionHandler("not signed in", null); }
}

// The plug-in's event object: answers posted by the native side reach the game in its next Update.
public class FacebookEvents : MonoBehaviour
{
	static Action s_Pending;
	static GameObject s_Object;

	internal static void Post(Action _Answer)
	{
		if (s_Object == null)
		{
			s_Object = new GameObject("FacebookManager");
			UnityEngine.Object.DontDestroyOnLoad(s_Object);
			s_Object.AddComponent<FacebookEvents>();
		}
		s_Pending += _Answer;
	}

	void Update()
	{
		Action answers = s_Pending;
		s_Pending = null;
		if (answers != null) answers();
	}
}
