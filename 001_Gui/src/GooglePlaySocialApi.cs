/*
 * Connects a SocialApi base to Google Play Games by forwarding calls to the static
 * GooglePlayServicesManager and turning its events back into the base class's login and user-data
 * flow. The constructor subscribes handlers to the manager's events and creates its GameObject if
 * none exists, and Terminate removes the same handlers. On Android, Login starts a games sign-in
 * whose event ends in OnLoginSuccess or OnLoginError, and a loaded player reaches
 * _OnGetMyUserDataAfterLoginCallback. In the Editor, login and user data are made locally. Scores
 * and achievements go to the manager, with achievement progress on a 10000-step scale.
 */
using System;
using UnityEngine;
using Tablets.Social.Common;

public class GooglePlaySocialApi : SocialApi {
	/// <summary>
	/// Passed to every reveal, unlock and set-steps call; ShowDefaultAchievementCompletionBanner
	/// sets it to the inverse of its argument, and it starts false.
	/// </summary>
	private bool _immediate;


	// CONSTRUCTOR
	public GooglePlaySocialApi() {
		_isShareAviable = false;

		// finish initialization after GooglePlayServicesManager is done
		GooglePlayServicesManager.onConnect           += _OnConnect;
		GooglePlayServicesManager.onSignIn            += _OnSignIn;
		GooglePlayServicesManager.onSignOut           += _OnSignOut;
		GooglePlayServicesManager.onDisconnect        += _OnDisconnect;
		GooglePlayServicesManager.onPlayerLoad        += _OnPlayerLoad;
		GooglePlayServicesManager.onPlayerImageLoad   += _OnPlayerImageLoad;
		GooglePlayServicesManager.onAchievementsShow  += _OnAchievementsShow;
		GooglePlayServicesManager.onLeaderboardsShow  += _OnLeaderboardsShow;

		// The events above are static, so they are subscribed whether or not the manager object
		// exists yet; it is only created when none is present.
		if(GooglePlayServicesManager.gObject == null) {
			new GameObject(typeof(GooglePlayServicesManager).Name, typeof(GooglePlayServicesManager));
		}
	}


	// PROPERTIES
	public override SocialID snID { get { return SocialID.GooglePlay; } }

	// PUBLIC METHODS
	public static string LocalizedName() {
		return Common.TextManager.Singleton.GetText("GOOGLE_PLAY");
	}

	public override string GetLocalizedName() {
		return LocalizedName();
	}

	public override void Terminate() {
		base.Terminate();

		// Without these removals the static events would keep this instance alive and still call
		// its handlers.
		GooglePlayServicesManager.onConnect           -= _OnConnect;
		GooglePlayServicesManager.onSignIn            -= _OnSignIn;
		GooglePlayServicesManager.onSignOut           -= _OnSignOut;
		GooglePlayServicesManager.onDisconnect        -= _OnDisconnect;
		GooglePlayServicesManager.onPlayerLoad        -= _OnPlayerLoad;
		GooglePlayServicesManager.onPlayerImageLoad   -= _OnPlayerImageLoad;
		GooglePlayServicesManager.onAchievementsShow  -= _OnAchievementsShow;
		GooglePlayServicesManager.onLeaderboardsShow  -= _OnLeaderboardsShow;
	}

	// PRIVATE METHODS
	private void _OnConnect() {
	}

	private void _OnSignIn(Tablets.Social.GooglePlayServices.ClientsResponse response) {
		// Only responses whose client bitmask includes the games client are handled, so sign-ins
		// for other clients are ignored.
		if((response.clients & GooglePlayServicesManager.CLIENT_GAMES) != 0) {
			if(response.success) {
				OnLoginSuccess(null);
			} else {
				OnLoginError(response.errorMsg);
			}
		}
	}

	private void _OnSignOut(Tablets.Social.GooglePlayServices.ClientsResponse response) {
		if((response.clients & GooglePlayServicesManager.CLIENT_GAMES) != 0) {
			if(response.success) {
				Log.i("Google Play signout successfully");
			} else {
				Log.i("Google Play signout failed");
			}
		}
	}

	private void _OnDisconnect() {
	}

	private void _OnPlayerLoad(Tablets.Social.GooglePlayServices.PlayerResponse response) {
		if(response.success) {
			SocialUserData gpSocialUserData = new SocialUserData(SocialID.GooglePlay);
			gpSocialUserData.userName   = response.player.DisplayName;
			gpSocialUserData.userId     = response.player.PlayerId;
			// Takes the high-resolution URL, then the icon URL, and otherwise null, so empty
			// strings never become the avatar.
			gpSocialUserData.avatarUrl  = string.IsNullOrEmpty(response.player.HiResImageUrl)
			                            ? (string.IsNullOrEmpty(response.player.IconImageUrl)  ? null : response.player.IconImageUrl)
			                            :  response.player.HiResImageUrl;
			gpSocialUserData.sex        = SocialUserData.Sex.Male;

			_OnGetMyUserDataAfterLoginCallback(gpSocialUserData);
		}
	}

	private void _OnPlayerImageLoad(Response response) {
	}

	private void _OnAchievementsShow(Response response) {
	}

	private void _OnLeaderboardsShow(Response response) {
	}

	public override void Login(Social_OnLoginCallback callback) {
		// When already logged in, the stored owner data goes straight to the callback and
		// base.Login is skipped.
		if(isLogin) {
			if(callback != null)
				callback.Invoke(true, _ownerUserData, null);
			return;
		}

		base.Login(callback);

		// The Editor reports success at once; on Android the result arrives later through
		// _OnSignIn.
		if(Config.Platform.Editor) {
			OnLoginSuccess(null);
		}
		else if(Config.Platform.Android) {
			GooglePlayServicesManager.gamesSignIn();
		}
		else {
			Log.e("WTF");
			OnLoginError(null);
		}
	}

	public override void OnLoginError(string errorText) {
		base.OnLoginError(errorText);
	}

	public override void OnLoginSuccess(string response) {
		base.OnLoginSuccess(response);
		Log.d("GooglePlaySocialApi.OnLoginSuccess");
	}

	public override void RequestUserData(Social_OnGetUserDataCallback callback) {
		if(Config.Platform.Editor) {
			SocialUserData gpSocialUserData = new SocialUserData(SocialID.GooglePlay);
			gpSocialUserData.userName = "Editor GooglePlay";
			// Prefixes "AA", removes dashes, takes the first 16 characters as hex and stores the
			// ulong in decimal. Sixteen hex digits always fit a ulong, but a device id with fewer
			// than 14 characters or with non-hex characters makes Substring or Parse throw.
			gpSocialUserData.userId = ulong.Parse(("AA" + SystemInfo.deviceUniqueIdentifier).Replace("-", string.Empty).Substring(0, 16),
			                                      System.Globalization.NumberStyles.HexNumber).ToString();
			gpSocialUserData.sex = SocialUserData.Sex.Male;
			
			callback(gpSocialUserData);
		}
		else if(Config.Platform.Android) {
			// The player data comes back through _OnPlayerLoad rather than through this callback.
			GooglePlayServicesManager.gamesLoadPlayer();
		}
		else {
			Log.e("WTF");
		}
	}

	public override void Logout() {
		base.Logout();
		// Sign-out is sent only when connected and the games client was requested.
		if(GooglePlayServicesManager.isConnected() && GooglePlayServicesManager.gamesRequested()) {
			GooglePlayServicesManager.gamesSignOut();
		}
	}

	public override void SendScore(string leaderboardId, long score) {
		base.SendScore(leaderboardId, score);
		GooglePlayServicesManager.gamesLeaderboardScoreSubmit(leaderboardId, score);
	}
	
	public override void SendAchievement(Logic.Achievement achievement) {
		base.SendAchievement(achievement);

		var proto = Logic.GameData.getAchievement(achievement.getId());

		// Runs from 0 through level inclusive. For level 2 with three externals: i=0 only reveals
		// ulvl 1, i=1 unlocks ulvl 1, and i=2 unlocks ulvl 2.
		for(int i = 0; i <= achievement.level; ++i) {
            // Clamps i into 1..Count, so i=0 maps to ulvl 1 and any i past Count maps to the last
            // external.
            int lvl = Math.Min(Math.Max(i, 1), proto.externalAchievements.Count);
			Logic.AchievementExternalProto ach = proto.externalAchievements.Find(achiev => achiev.ulvl == lvl);

			if(ach != null) {
				if(!ach.visible) {
					GooglePlayServicesManager.gamesAchievementReveal(ach.id, _immediate);
				}

				if(!ach.incremental && i == ach.ulvl) {
					GooglePlayServicesManager.gamesAchievementUnlock(ach.id, _immediate);
				}
				else if(ach.incremental && i == ach.ulvl) {
					// Incremental achievements are completed by setting the full 10000 steps, the
					// same scale used for partial progress.
					GooglePlayServicesManager.gamesAchievementSetSteps(ach.id, 10000, _immediate);
				}
				else if(i == achievement.level && i < proto.externalAchievements.Count && achievement.progress > 0) {
					ach = proto.externalAchievements.Find(achiev => achiev.ulvl == i + 1);
					if(ach != null && ach.incremental) {
						// Doubles avoid integer division. For example, progress 30 of 100 gives
						// 0.3 × 10000 = 3000 steps.
						int steps = (int)((double)achievement.progress / (double)achievement.progressMax * 10000d);
						GooglePlayServicesManager.gamesAchievementSetSteps(ach.id, steps, _immediate);
					}
				}
			}
		}
	}

	public override void ShowAchievements() {
		base.ShowAchievements();
		// Both show methods need an existing connection and otherwise only log an error.
		if(GooglePlayServicesManager.isConnected()) {
			GooglePlayServicesManager.gamesAchievementsShow();
		}
		else {
			Log.e("Failed to show achievement because GooglePlayServices is not authorized");
		}
	}

	public override void ShowLeaderboard() {
		base.ShowLeaderboard();
		if(GooglePlayServicesManager.isConnected()) {
			GooglePlayServicesManager.gamesLeaderboardsShow();
		}
		else {
			Log.e("Failed to show leaderboard because GooglePlayServices is not authorized");
		}
	}

	public override void ShowDefaultAchievementCompletionBanner(bool value) {
		base.ShowDefaultAchievementCompletionBanner(value);
		_immediate = !value;
	}
}
