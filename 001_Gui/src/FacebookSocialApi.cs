/*
 * Implements SocialApi for Facebook. On an Android device the constructor subscribes to the plugin
 * bridge's events, creates the bridge's GameObject if there is none, and registers each callback
 * by name. Requests then go to the bridge, and its answers come back through the _On handlers. A
 * request that expects an answer keeps its callback in a field; the handler takes and clears it
 * before calling it, so each callback runs at most once.
 */
using System.Collections.Generic;
using UnityEngine;
using Common;
using Tablets.Social.Common;
using Tablets.Social.Facebook;

/// <summary>
/// Social network adapter for Facebook. On an Android device it goes through the
/// FacebookManagerAndroid plugin bridge; elsewhere there is no Facebook and every request fails.
/// </summary>
public sealed class FacebookSocialApi : SocialApi
{
	private const string NOT_AVAILABLE = "Facebook is not available";

	/// <summary>
	/// These are the pending callbacks, one each for user data, friends and app requests. A new
	/// request replaces one that is still waiting.
	/// </summary>
	private Social_OnGetUserDataCallback _onUserDataCallback;
	private System.Action<List<Dictionary<string, string>>> _onFriendsCallback;
	private System.Action<List<string>> _onAppRequestCallback;

	public FacebookSocialApi()
	{
		_isShareAviable = true;
		if (Config.Platform.Android_Device)
		{
			FacebookManagerAndroid.onLogin += _OnLogin;
			FacebookManagerAndroid.onLogout += _OnLogout;
			FacebookManagerAndroid.onPost += _OnPost;
			FacebookManagerAndroid.onMeData += _OnMeData;
			FacebookManagerAndroid.onFriendRequest += _OnFriendRequest;
			FacebookManagerAndroid.onAppRequest += _OnAppRequest;
			// When the bridge has no object yet, a GameObject named after the manager type is
			// created with that type as its component.
			if (FacebookManagerAndroid.gObject == null)
			{
				System.Type managerType = typeof(FacebookManagerAndroid);
				new GameObject(managerType.Name, managerType);
			}
			FacebookManagerAndroid.setLoginCallback("OnLogin");
			FacebookManagerAndroid.setLogoutCallback("OnLogout");
			FacebookManagerAndroid.setPostCallback("OnPost");
			FacebookManagerAndroid.setMeDataCallback("OnMeData");
			FacebookManagerAndroid.setFriendRequestCallback("OnFriendRequest");
			FacebookManagerAndroid.setAppRequestCallback("OnAppRequest");
		}
	}

	public override SocialID snID
	{
		get { return SocialID.Facebook; }
	}

	public static string LocalizedName()
	{
		return TextManager.Singleton.GetText("FACEBOOK");
	}

	public override string GetLocalizedName()
	{
		return LocalizedName();
	}

	public override string GetSuffix()
	{
		return "fb";
	}

	public override void Terminate()
	{
		base.Terminate();
		if (Config.Platform.Android_Device)
		{
			// Removes the same six handlers the constructor added, so a terminated instance gets
			// no more bridge events.
			FacebookManagerAndroid.onLogin -= _OnLogin;
			FacebookManagerAndroid.onLogout -= _OnLogout;
			FacebookManagerAndroid.onPost -= _OnPost;
			FacebookManagerAndroid.onMeData -= _OnMeData;
			FacebookManagerAndroid.onFriendRequest -= _OnFriendRequest;
			FacebookManagerAndroid.onAppRequest -= _OnAppRequest;
		}
	}

	public override void Login(Social_OnLoginCallback callback)
	{
		// An already logged-in player gets success with the stored owner data at once, with no new
		// login through the bridge.
		if (isLogin)
		{
			if (callback != null)
				callback(true, _ownerUserData, null);
			return;
		}

		base.Login(callback);
		// Off Android, the login fails at once with NOT_AVAILABLE, after base.Login has run.
		if (Config.Platform.Android_Device)
			FacebookManagerAndroid.login();
		else
			OnLoginError(NOT_AVAILABLE);
	}

	public override void Logout()
	{
		base.Logout();
		if (Config.Platform.Android_Device)
			FacebookManagerAndroid.logout();
	}

	public override void RequestUserData(Social_OnGetUserDataCallback callback)
	{
		if (Config.Platform.Android_Device)
		{
			_onUserDataCallback = callback;
			FacebookManagerAndroid.requestMeData();
		}
		else if (callback != null)
		{
			// Off Android the callback gets null, the same result as a failed request.
			callback(null);
		}
	}

	protected override void OnPost(SocialPublishData spData)
	{
		if (Config.Platform.Android_Device)
			FacebookManagerAndroid.post(spData.title, spData.text, spData.description, spData.appLink, spData.imageLink);
		else
			OnPostResult(false);
	}

	/// <summary>
	/// Tells the player's friends of an open graph story: the object of the given type and path
	/// on the web canvas. Only a logged player posts stories.
	/// </summary>
	public void SendOpenGraph(SocialPublishData.ShareType type, string objectPath)
	{
		if (!isLogin)
			return;

		// The link is the web canvas for the share type, with the object path appended as obj.
		string link = SocialPublishData.GetWebCanvas(snID, type.ToString()) + "&obj=" + objectPath;
		Log.i("[SNAPI][Facebook] open graph: " + link);
		// This reuses the bridge's post: the type name is the title, the object path is the
		// description and the link is the app link. Off Android, only the log line is written.
		if (Config.Platform.Android_Device)
			FacebookManagerAndroid.post(type.ToString(), null, objectPath, link, null);
	}

	public override void FriendRequest(System.Action<List<Dictionary<string, string>>> callback)
	{
		base.FriendRequest(callback);
		if (Config.Platform.Android_Device)
		{
			_onFriendsCallback = callback;
			FacebookManagerAndroid.friendRequest();
		}
		else if (callback != null)
		{
			callback(null);
		}
	}

	public override void AppRequest(List<string> to, string title, string message, string data, string filters, System.Action<List<string>> callback)
	{
		base.AppRequest(to, title, message, data, filters, callback);
		if (Config.Platform.Android_Device)
		{
			_onAppRequestCallback = callback;
			// Recipients are joined with commas, so a and b become "a,b"; a null list stays null.
			FacebookManagerAndroid.appRequest(to != null ? string.Join(",", to.ToArray()) : null, title, message, data, filters);
		}
		else if (callback != null)
		{
			callback(null);
		}
	}

	private void _OnLogin(Response response)
	{
		// A missing response counts as a failure with no message.
		if (response != null && response.success)
			OnLoginSuccess(null);
		else
			OnLoginError(response != null ? response.errorMsg : null);
	}

	private void _OnLogout(Response response)
	{
		// Only the base state is updated; calling the Logout override here would ask the bridge to
		// log out again.
		base.Logout();
	}

	private void _OnPost(PostResponse response)
	{
		OnPostResult(response != null && response.success);
	}

	private void _OnMeData(MeDataResponse response)
	{
		// The callback is taken and cleared first, so a second answer finds none.
		Social_OnGetUserDataCallback callback = _onUserDataCallback;
		_onUserDataCallback = null;

		SocialUserData userData = null;
		if (response != null && response.success)
		{
			userData = new SocialUserData(SocialID.Facebook);
			userData.userId = response.id;
			userData.userName = response.name;
			// Any gender other than "female", including none, maps to Male.
			userData.sex = response.gender == "female" ? SocialUserData.Sex.Female : SocialUserData.Sex.Male;
		}
		else if (response != null)
		{
			// A failed answer is logged and the callback gets null; a null response is not logged.
			Log.e("[SNAPI][Facebook] me data error: " + response.errorMsg);
		}

		if (callback != null)
			callback(userData);
	}

	private void _OnFriendRequest(FriendRequestResponse response)
	{
		System.Action<List<Dictionary<string, string>>> callback = _onFriendsCallback;
		_onFriendsCallback = null;
		if (callback == null)
			return;

		// A failure, a null response or a missing friend list all give the callback null.
		if (response == null || !response.success || response.friends == null)
		{
			callback(null);
			return;
		}

		List<Dictionary<string, string>> friends = new List<Dictionary<string, string>>();
		foreach (FriendRequestResponse.Friend friend in response.friends)
		{
			// Each friend becomes a dictionary with id, id2 (holding the same id) and name.
			friends.Add(new Dictionary<string, string>() {
				{"id",   friend.id},
				{"id2",  friend.id},
				{"name", friend.name}
			});
		}
		callback(friends);
	}

	private void _OnAppRequest(AppRequestResponse response)
	{
		System.Action<List<string>> callback = _onAppRequestCallback;
		_onAppRequestCallback = null;
		// On success the callback gets the response's recipient list; otherwise it gets null.
		if (callback != null)
			callback(response != null && response.success ? response.to : null);
	}
}
