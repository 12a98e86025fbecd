/*
 * Connects the shared social layer to Twitter by scheduling one queued task per operation: init
 * when constructed, then login, logout, user lookup or posting. Each task is configured in the
 * lambda given to Schedule. Its result comes back through the handlers or callback set there, so
 * callers get answers asynchronously. User data comes from the credentials check, and posting
 * reports through OnPostResult.
 */
using System.Collections.Generic;
using Common;
using Social.Tasks.Twitter;

/// <summary>
/// Social network adapter for Twitter. Every plugin call runs as a task of the Twitter task queue,
/// so the calls never overlap.
/// </summary>
public sealed class TwitterSocialApi : SocialApi
{
	private const string VERIFY_CREDENTIALS = "1.1/account/verify_credentials.json";

	public TwitterSocialApi()
	{
		_isShareAviable = true;
		TwitterTask.Schedule<TwitterInit>();
	}

	public override SocialID snID
	{
		get { return SocialID.Twitter; }
	}

	public static string LocalizedName()
	{
		return TextManager.Singleton.GetText("TWITTER");
	}

	public override string GetLocalizedName()
	{
		return LocalizedName();
	}

	public override string GetSuffix()
	{
		return "tw";
	}

	public override void Login(Social_OnLoginCallback callback)
	{
		// An existing login answers at once with the cached owner data and schedules nothing.
		if (isLogin)
		{
			if (callback != null)
				callback(true, _ownerUserData, null);
			return;
		}

		base.Login(callback);
		TwitterTask.Schedule<TwitterLogin>(task =>
		{
			task.SuccessHandler = OnLoginSuccess;
			task.FailureHandler = OnLoginError;
		});
	}

	public override void Logout()
	{
		base.Logout();
		TwitterTask.Schedule<TwitterLogout>();
	}

	/// <summary>
	/// The user is read from the account's credentials; the screen name is shown as the name.
	/// </summary>
	public override void RequestUserData(Social_OnGetUserDataCallback callback)
	{
		TwitterTask.Schedule<TwitterApiRequest>(task =>
		{
			task.Method = "get";
			task.Path = VERIFY_CREDENTIALS;
			task.Callback = (success, response) =>
			{
				// The callback always runs; it gets null when the request failed or the response
				// isn't a dictionary.
				SocialUserData userData = null;
				IDictionary<string, object> user = response as IDictionary<string, object>;
				if (success && user != null)
				{
					userData = new SocialUserData(SocialID.Twitter);
					userData.userId = _getString(user, "id_str");
					userData.userName = _getString(user, "screen_name");
					userData.avatarUrl = _getString(user, "profile_image_url");
				}
				if (callback != null)
					callback(userData);
			};
		});
	}

	private static string _getString(IDictionary<string, object> data, string key)
	{
		object value;
		// A missing key or a null value gives null; anything else is turned into its string form.
		return data.TryGetValue(key, out value) && value != null ? value.ToString() : null;
	}

	protected override void OnPost(SocialPublishData spData)
	{
		TwitterTask.Schedule<TwitterPostStatus>(task =>
		{
			task.PostData = spData;
			task.PostResultHandler = OnPostResult;
		});
	}
}
