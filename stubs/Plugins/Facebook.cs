// Stand-in for Prime31's Facebook plug-in (FacebookAndroid session calls, FacebookManager events, the graph result
// classes FacebookMeResult, FacebookFriendsResult, FacebookFriend): there is no Facebook here, so a login answers
// at once that it failed and the session is never valid.
using System;
using System.Collections.Generic;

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
	public static void login() { FacebookManager.OnLoginFailed("not signed in"); }
	public static void logout() { }
}

public class Facebook
{
	public static Facebook instance = new Facebook();

	public void getMe(Action<string, FacebookMeResult> completionHandler) { completionHandler("not signed in", null); }
	public void getFriends(Action<string, FacebookFriendsResult> completionHandler) { completionHandler("not signed in", null); }
	public void postMessageWithLinkAndLinkToImage(string message, string link, string name, string picture, string caption, Action<string, object> completionHandler) { completionHandler("not signed in", null); }
}
