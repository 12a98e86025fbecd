/*
 * Implements SocialApi for a guest account with no network: Login succeeds at once, user data is
 * built locally and handed back synchronously, and every post is reported as failed.
 */
using Logic;

public class GuestSocialApi : SocialApi
{
	public GuestSocialApi()
	{
	}

    public override SocialApi.SocialID snID
    {
        get { return SocialApi.SocialID.Guest; }
    }

    public static new string LocalizedName()
    {
        return string.Empty;
    }

	public override string GetLocalizedName()
    {
        return LocalizedName();
    }

	public override void Login(SocialApi.Social_OnLoginCallback callback)
    {
        base.Login(callback);
        OnLoginSuccess(null);
    }

	public override void OnLoginError(string errorText)
    {
        base.OnLoginError(errorText);
    }

	public override void OnLoginSuccess(string response)
    {
        base.OnLoginSuccess(response);

        Log.d("GA.OnLoginSuccess");
    }

    public override void RequestUserData(SocialApi.Social_OnGetUserDataCallback callback)
    {
        SocialUserData guestUserData = new SocialUserData(SocialApi.SocialID.Guest);
        guestUserData.userName = Common.TextManager.Singleton.GetText("GUEST_USERNAME");
        // The id comes from Common.Platform.GetUniqueIdentifier rather than a server, and the name
        // is the localized GUEST_USERNAME text.
        guestUserData.userId = Common.Platform.GetUniqueIdentifier();
        guestUserData.sex = SocialUserData.Sex.Male;
        callback.Invoke(guestUserData);
    }

	protected override void OnPost(SocialPublishData spData)
    {
        base.OnPost(spData);

        OnPostResult(false);
    }
}
