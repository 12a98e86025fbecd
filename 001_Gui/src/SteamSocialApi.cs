/*
 * Steam backend that reads the player name and Steam id from Steamworks, logs in immediately
 * without any dialog, and reports every post as failed.
 */
using Common;

public sealed class SteamSocialApi : SocialApi
{
	/// <summary>
	/// Steamworks is initialized when the instance is constructed, before Initialize runs; a
	/// failure is only logged.
	/// </summary>
	public SteamSocialApi()
	{
		Log.i("Initializing...");
		if (Steamworks.Initialize())
		{
			Log.i("Initialized");
		}
		else
		{
			Log.e("Initialization failed");
		}
	}

	private void GenUserData(Social_OnGetUserDataCallback userDataCallback)
	{
		SocialUserData socialUserData = new SocialUserData(SocialID.Steam);
		socialUserData.userName = Steamworks.GetPlayerName();
		socialUserData.userId = Steamworks.GetSteamId().ToString();
		userDataCallback(socialUserData);
	}

	public override void RequestUserData(Social_OnGetUserDataCallback callback)
	{
		GenUserData(callback);
	}

	public override SocialID snID
	{
		get
		{
			return SocialID.Steam;
		}
	}

	public static string LocalizedName()
	{
		return TextManager.Singleton.GetText("STEAM");
	}

	public override string GetLocalizedName()
	{
		return LocalizedName();
	}

	/// <summary>
	/// Because user data is built synchronously, a first login invokes the callback before Login
	/// returns; later calls answer at once with the stored user.
	/// </summary>
	public override void Login(Social_OnLoginCallback callback)
	{
		if (isLogin)
		{
			if (callback != null)
			{
				callback(true, _ownerUserData, null);
			}
		}
		else
		{
			base.Login(callback);
			OnLoginSuccess(null);
		}
	}

	public override void Logout()
	{
		base.Logout();
	}

	protected override void OnPost(SocialPublishData spData)
	{
		OnPostResult(isSuccess: false);
	}

	public override void Terminate()
	{
		base.Terminate();
		Steamworks.Shutdown();
	}
}
