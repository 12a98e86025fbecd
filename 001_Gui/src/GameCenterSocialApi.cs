/*
 * Connects the game's SocialApi contract to Game Center: it signs the player in, reads the local
 * user, reports scores and achievement progress, and opens the native screens. Login sets a
 * pending flag and then either finishes at once (in the editor, or when the user is already
 * authenticated) or asks GameCenterManager to authenticate. The answer comes back through the
 * onAuthenticate event, which Initialize subscribes to and Terminate unsubscribes from.
 * HandleNativeAuthentication clears the flag, so only the first result after a Login call reaches
 * OnLoginSuccess or OnLoginError. On iOS 9 with a config switch on, a coroutine also polls the
 * local user and can finish the login itself.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using Common;
using Tablets.Social.GameCenter;
using UnityEngine;

public class GameCenterSocialApi : SocialApi
{
	//100% progress intended as a 'true' value for achievement progress report like ReportProgress(identifier, 100.0f, ...)
	//not intended for usage as a max progress limit.
	//The max allowed percent progress for achievement is always 100% regardless of current progress value with the possibility of incremental achievements only
	public const double ACHIEVEMENTS_MAX_PROGRESS = 100.0f;

	/// <summary>
	/// True from a Login call until the first authentication result is handled. It is cleared
	/// before the success or error callbacks run, so a late event or a later poll tick is ignored.
	/// </summary>
	private bool handleNativeAuthentication;

	public GameCenterSocialApi()
	{
	}

    public override SocialApi.SocialID snID
    {
        get { return SocialApi.SocialID.GameCenter; }
    }

    /// <summary>
    /// When true, a failed sign-in shows an error dialog and reports the failure only after the
    /// dialog's action fires. Initialize sets it to true.
    /// </summary>
    public static bool EnableAuthenticationErrorMessage { get; set; }

    public static string LocalizedName()
    {
        return TextManager.Singleton.GetText("GAME_CENTER");
    }

    public override string GetLocalizedName()
    {
        return LocalizedName();
    }

	/// <summary>
	/// A null response counts as a failure but is not logged.
	/// </summary>
	private void OnAuthenticate(Response response)
	{
		if (response != null && !response.success)
		{
			Log.e("OnAuthenticate response.error = {0}, response.code = {1}", response.error, response.code);
		}

		HandleNativeAuthentication(response != null && response.success);
	}

	public override void Initialize()
	{
		base.Initialize();

		EnableAuthenticationErrorMessage = true;

		//подписка
		GameCenterManager.onAuthenticate += OnAuthenticate;
		// The manager object is created only when gObject is null. Passing the component type to
		// the GameObject constructor attaches the manager when the object is created.
		if (GameCenterManager.gObject == null)
		{
			var type = typeof(GameCenterManager);
			new GameObject(type.Name, type);
		}
	}

	public override void Terminate()
	{
		base.Terminate();
		//отписка
		GameCenterManager.onAuthenticate -= OnAuthenticate;
	}

	private void HandleNativeAuthentication(bool result)
	{
		Log.d("GameCenterSocialApi.HandleNativeAuthentication({0})", result);

		if (handleNativeAuthentication)
		{
			handleNativeAuthentication = false;

			if (result)
			{
				OnLoginSuccess(null);
			}
			else
			{
				if (EnableAuthenticationErrorMessage)
				{
					ShowAuthenticationError(() => OnLoginError(null));
				}
				else
				{
					OnLoginError(null);
				}
			}
		}
	}

	public override void Login(Social_OnLoginCallback callback)
	{
		Log.d("GameCenterSocialApi.Login()");

		// If the user is already logged in, the callback gets true and the cached owner data at
		// once, and neither base.Login nor any native request runs.
		if (isLogin)
		{
			if (callback != null)
			{
				callback(true, _ownerUserData, null);
			}

			return;
		}

		base.Login(callback);

		// This must be set before any branch that can finish synchronously, because
		// HandleNativeAuthentication drops results while the flag is false.
		handleNativeAuthentication = true;

		if (Config.Platform.Editor)
		{
			HandleNativeAuthentication(true);
		}
		else if (Config.Platform.iOS_Device)
		{
			// If the user is already authenticated, no native request is sent and the login
			// succeeds immediately.
			if (!UnityEngine.Social.localUser.authenticated)
			{
				GameCenterManager.Authenticate();

                if (Config.GetValue(ConfigParam.Ios9XGameCenterAuthTimeOutFixEnabled, false))
                {
                    Log.e("Workaround for iOS 9.X game center auth issue, recheck and remove in future");
                    var regex = new Regex("iPhone OS 9\\.\\d+");
                    // SystemInfo.operatingSystem reports strings like "iPhone OS 9.3", which this
                    // pattern matches. Other iOS versions rely only on the onAuthenticate event.
                    if (regex.IsMatch(SystemInfo.operatingSystem))
                    {
                        AuthTimePassed = 0f;
                        AuthTimeMax = Config.GetValue(ConfigParam.Ios9XGameCenterAuthTimeOutFixMaxTimeSec, 5f);
                        Log.e("Game running on iOS 9.X, wait for {0} sec", AuthTimeMax);
                        GameCore.Instance.StartCoroutine(DelayedAuth(1.0f));
                    }
                }
			}
			else
			{
				HandleNativeAuthentication(true);
			}
		}
		else
		{
			Log.e("Unsupported platform");
			OnLoginError("Unsupported platform");
		}
	}
    
    #region Workaround for iOS 9.X game center auth issue

    private float AuthTimeMax;
    private float AuthTimePassed;

    /// <summary>
    /// With a period of 1 and AuthTimeMax 5, checks run at about 1, 2, 3, 4 and 5 seconds. At about
    /// 6 seconds AuthTimePassed reaches 5 and the login ends with whatever the current
    /// authenticated state is. The loop stops early if the event has already cleared the pending
    /// flag.
    /// </summary>
    private IEnumerator DelayedAuth(float periodTime)
    {
        yield return new WaitForSeconds(periodTime);

        while (handleNativeAuthentication)
        {
            if (AuthTimePassed < AuthTimeMax)
            {
                if (UnityEngine.Social.localUser.authenticated)
                {
					Log.d("Social.localUser.authenticated after " + AuthTimePassed + " sec");
					HandleNativeAuthentication(UnityEngine.Social.localUser.authenticated);
					yield break;
                }
                AuthTimePassed += periodTime;
                Log.e("AuthTimePassed = " + AuthTimePassed);
                yield return new WaitForSeconds(periodTime);
            }
            else
            {
				Log.e("AuthTimeExceed " + AuthTimeMax);
				HandleNativeAuthentication(UnityEngine.Social.localUser.authenticated);
				yield break;
            }
        }
    }

    #endregion Workaround for iOS 9.X game center auth issue

	public override void RequestUserData(Social_OnGetUserDataCallback callback)
	{
		var userData = new SocialUserData(SocialApi.SocialID.GameCenter);

		if (Config.Platform.Editor)
		{
			userData.userName = "Editor GameCenter";
			// Removes the dashes, parses the first 16 hex characters as a UInt64 and writes it in
			// decimal, giving an id that stays the same on one machine. The identifier needs at
			// least 16 hex characters, or Substring or Parse throws.
			userData.userId = System.UInt64.Parse(SystemInfo.deviceUniqueIdentifier.Replace("-", string.Empty).Substring(0, 16), System.Globalization.NumberStyles.HexNumber).ToString();
			userData.sex = SocialUserData.Sex.Male;

			callback(userData);
		}
		else if (Config.Platform.iOS_Device)
		{
			userData.userName = UnityEngine.Social.localUser.userName;
			// Colons are stripped from the Game Center player id before it is used as userId.
			userData.userId = UnityEngine.Social.localUser.id.Replace(":", string.Empty);

			userData.sex = SocialUserData.Sex.Male;

			userData.SetAvatarTexture(UnityEngine.Social.localUser.image);

			callback(userData);
		}
		else
		{
			// On other platforms the callback is never invoked.
			Log.e("WTF");
		}
	}

	protected override void OnPost(SocialPublishData spData)
	{
		base.OnPost(spData);
		// Game Center posting is not implemented here, so every post reports failure after the
		// base bookkeeping.
		OnPostResult(false);
	}

    public override void SendScore(string leaderboardId, long score)
    {
        base.SendScore(leaderboardId, score);

        if (Config.Platform.iOS_Device)
        {
            // The outcome is only logged, and callers are not told about a failed report.
            UnityEngine.Social.ReportScore(score, leaderboardId, success =>
            {
                if (success)
                {
                    Log.d("Leaderboard {0} successfully updated with score = {1}", leaderboardId, score);
                }
                else
                {
                    Log.e("Failed to update leaderboard {0} updated with score = {1}", leaderboardId, score);
                }
            });
        }
    }

	private void ReportProgress(string achievementId, double progress)
	{
        if (Config.Platform.iOS_Device)
        {
            UnityEngine.Social.ReportProgress(achievementId, progress, success =>
            {
                if (success)
                {
                    Log.d("Achievement {0} successfully updated with progress = {1}", achievementId, progress);
                }
                else
                {
                    Log.e("Failed to update achievement {0} updated with progress = {1}", achievementId, progress);
                }
            });
        }
	}
	
	public override void SendAchievement(Logic.Achievement achievement)
	{
		base.SendAchievement (achievement);
        
    	var achievementProto = Logic.GameData.getAchievement(achievement.getId());
		for (var i = 0; i <= achievement.level; i++)
		{
			// Clamps i into the range 1 to the number of external entries, so level 0 maps to the
			// ulvl-1 entry. Levels above the count map to the last entry. Each external entry
			// whose ulvl equals i is reported as 100 percent complete.
			var lvl = Math.Min(Math.Max(i, 1), achievementProto.externalAchievements.Count);
			var ex = achievementProto.externalAchievements.Find((Logic.AchievementExternalProto achiev) => { return achiev.ulvl == lvl; });
			if (ex == null) 
			{
				continue;
			}
			
			if (i == ex.ulvl)
			{
				ReportProgress(ex.id, ACHIEVEMENTS_MAX_PROGRESS);
			} 
			else if (i == achievement.level)
			{
				if(i < achievementProto.externalAchievements.Count)
				{
					ex = achievementProto.externalAchievements.Find((Logic.AchievementExternalProto achiev) => { return achiev.ulvl == i+1; });
					if (ex != null && ex.incremental)	// only incremental achievements should have 'intermediate progress', instead of NotStarted and Completed
					{
						// The double cast avoids integer division: 3 / 10 * 100 gives 30.0 instead
						// of 0. If progressMax is 0, the result is infinity or NaN rather than an
						// exception.
						var progress = (double)achievement.progress / achievement.progressMax * ACHIEVEMENTS_MAX_PROGRESS;
						ReportProgress(ex.id, progress);
					}
				}
			}
		}
	}

	public override void ShowAchievements()
	{
		base.ShowAchievements();
        
        if (Config.Platform.iOS_Device)
		{
			// When the user is not authenticated, nothing is shown and only an error is logged.
			if (UnityEngine.Social.localUser.authenticated)
			{
				UnityEngine.Social.ShowAchievementsUI();
			}
			else
			{
				Log.e("Failed to show achievement because GameCenter is not authorized");
			}
		}
	}

	public override void ShowLeaderboard()
	{
		base.ShowLeaderboard();
        
        if (Config.Platform.iOS_Device)
		{
			if (UnityEngine.Social.localUser.authenticated)
			{
				UnityEngine.Social.ShowLeaderboardUI();
			}
			else
			{
				Log.e("Failed to show leaderboard because GameCenter is not authorized");
			}
		}
	}
    
    public override void ShowDefaultAchievementCompletionBanner(bool value)
	{
        base.ShowDefaultAchievementCompletionBanner(value);
        if (Config.Platform.iOS_Device)
        {
            // Off device, only the base call runs.
            UnityEngine.SocialPlatforms.GameCenter.GameCenterPlatform.ShowDefaultAchievementCompletionBanner(value);
        }
	}    
    
	public static void ShowAuthenticationError(System.Action callback)
	{
		var dlg = Gui.MessageForm.Error()
					.setMessageText("GC_LOGIN_DISABLE");
        
		dlg.DisableClose();

		// With a null callback no action handler is attached. Otherwise the callback runs on any
		// dialog result, and the result value is ignored.
		if (callback != null)
		{
			dlg.setActionHandler(result => callback());
		}
	}
}
