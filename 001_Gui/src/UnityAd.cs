/*
 * Sets up Unity Ads, shows ads, and reports whether a player who started an ad comes back within a
 * day. Show stores the current server time in seconds in PlayerPrefs. On the next Init, a queued
 * task waits until the server time is known. If less than 86400 seconds have passed, it logs the
 * return event and deletes the stored time.
 */
using UnityEngine.Advertisements;
using UnityEngine.Advertisements.Optional;

public class UnityAd
{
	public const int QUEST_RUBY_ADS_ID = 113;
	public const int PROGRESS_MAX = 1;
	private const string UNITY_AD_START_TIME = "unityAdStartTime";
	
	public static void Init()
	{
		if (Advertisement.isSupported)
		{
			string gameId = null;
			if (Config.Platform.Android)
			{
				gameId = "ANDROID_GAME_ID";
			}
			else if (Config.Platform.iOS)
			{
				gameId = "IOS_GAME_ID";
			}

			Advertisement.allowPrecache = true;
			// The second argument puts the SDK in test mode when Config.Server.Development is set.
			Advertisement.Initialize(gameId, Config.Server.Development);

			int startTime = UnityEngine.PlayerPrefs.GetInt(UNITY_AD_START_TIME, 0);
			GameCore.LogicSession.addTask(new Logic.CustomTask(delegate
			{
				return GameCore.LogicSession.serverTimeL != 0;
			}, delegate
			{
				int serverTime = (int) (GameCore.LogicSession.serverTimeL / 1000);
				// With no stored time, startTime is 0, so the difference is far above a day and
				// nothing is logged.
				if (serverTime - startTime < 60 * 60 * 24)
				{
					Statistics.GlobalLogEvent.fireEvent("unityAdReturnedDuringTheDay");
					UnityEngine.PlayerPrefs.DeleteKey(UNITY_AD_START_TIME);
					UnityEngine.PlayerPrefs.Save();
				}
			}, "Advert"));
		}
		else
		{
			Log.i("UnityAds: Platform not supported");
		}
	}

	public static void Show()
	{
		if (Advertisement.isReady())
		{
			int startTime = (int) (GameCore.LogicSession.serverTimeL / 1000);
			UnityEngine.PlayerPrefs.SetInt(UNITY_AD_START_TIME, startTime);
			UnityEngine.PlayerPrefs.Save();
			Statistics.GlobalLogEvent.fireEvent("unityAdShowStatusStarted");
			
			ShowOptionsExtended options = new ShowOptionsExtended();
			options.pause = true;
			options.gamerSid = Logic.GameData.hero.id.ToString();
			options.resultCallback = delegate(ShowResult result)
			{
				Log.i(result.ToString());
				Statistics.GlobalLogEvent.fireEvent("unityAdShowStatus" + result);
				if (Config.Platform.Editor)
				{
					// In the editor only, each ad result also sends a quest-progress cheat for
					// quest 113.
					Logic.CheatHandler.SendCheat(string.Format("qpr {0} {1}", QUEST_RUBY_ADS_ID, PROGRESS_MAX));
				}
			};
			Advertisement.Show(options: options);
		}
	}
}
