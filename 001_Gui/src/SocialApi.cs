/*
 * Keeps one shared instance per social-network backend and routes login, user data and sharing
 * through them. Instances are created lazily by the static InstanceOf overloads, initialized once,
 * and kept in a single list that publishing and share checks walk. Login runs as a chain: Login
 * stores the callback, a subclass reports OnLoginSuccess or OnLoginError, and on success user data
 * is fetched before the stored callback fires once. Publishing builds a SocialPublishData,
 * rewrites its links per network in PrepareFor and posts to every instance in turn, pausing one
 * second before each. Extra backends are remembered in player prefs so they can be logged back in
 * later.
 */
using System;
using System.Collections.Generic;
using Common;
using Graphics;
using Logic;
using UnityEngine;

/// <summary>
/// Base for each network backend; subclasses override snID, OnPost and RequestUserData, and must
/// report login through OnLoginSuccess or OnLoginError for the stored login callback to run.
/// </summary>
public abstract class SocialApi
{
	public enum SocialID
	{
		Unknown,
		Guest,
		GameCenter,
		GooglePlus,
		GooglePlay,
		Facebook,
		Twitter,
		Steam
	}

	public delegate void Social_OnLoginCallback(bool isSuccess, SocialUserData userData, string errorMesssage);

	public delegate void Social_OnGetUserDataCallback(SocialUserData userData);

	public delegate void Social_OnPublishCallback(SocialID publishSnID, bool isSuccess);

	public delegate void Social_OnPublishCompleteCallback();

	/// <summary>
	/// Registry of created backends; nothing here removes entries, so the list only grows and an
	/// index passed to Get stays valid.
	/// </summary>
	private static class InstanceList
	{
		private static readonly List<SocialApi> instanceList = new List<SocialApi>();

		/// <summary>
		/// Per-type static slot, so after the first lookup InstanceOf&lt;T&gt; returns without
		/// scanning the list.
		/// </summary>
		private sealed class InstanceQueryCache<T> where T : SocialApi, new()
		{
			internal static T Value { get; set; }
		}

		public static T InstanceOf<T>() where T : SocialApi, new()
		{
			T t = InstanceQueryCache<T>.Value;
			if (t == null)
			{
				// Matches with 'as T', so an entry whose type derives from T also satisfies the
				// lookup; the loop stops at the first hit.
				for (int i = 0; t == null && i < instanceList.Count; i++)
				{
					t = instanceList[i] as T;
				}
				if (t == null)
				{
					// Initialize runs after construction and before the instance is added, so
					// later lookups only ever see initialized backends.
					t = new T();
					t.Initialize();
					instanceList.Add(t);
				}
				InstanceQueryCache<T>.Value = t;
			}
			return t;
		}

		public static SocialApi InstanceOf(Type type)
		{
			SocialApi socialApi = null;
			// Unlike the generic path this needs the exact runtime type and does not fill the
			// per-type cache; a later InstanceOf<T> still finds the entry by scanning.
			for (int i = 0; socialApi == null && i < instanceList.Count; i++)
			{
				SocialApi socialApi2 = instanceList[i];
				if (socialApi2.GetType().Equals(type))
				{
					socialApi = socialApi2;
				}
			}
			if (socialApi == null)
			{
				// Activator needs a public parameterless constructor, and the cast throws if the
				// type does not derive from SocialApi.
				socialApi = (SocialApi)Activator.CreateInstance(type);
				socialApi.Initialize();
				instanceList.Add(socialApi);
			}
			return socialApi;
		}

		public static SocialApi Get(int index)
		{
			return instanceList[index];
		}

		public static int Count()
		{
			return instanceList.Count;
		}

		public static void ForEach(Action<SocialApi> action)
		{
			for (int i = 0; i < instanceList.Count; i++)
			{
				action(instanceList[i]);
			}
		}
	}

	private const string PREFS_CHILD_SOCIAL_API = "CHILD_SOCIAL_API";

	protected SocialUserData _ownerUserData;

	protected Social_OnLoginCallback _onLoginCallback;

	protected Social_OnLoginCallback _onGetUserDataCallback;

	protected Social_OnPublishCallback _onPublishCallback;

	protected bool _isLogin;

	protected bool _isShareAviable;

	public virtual SocialID snID
	{
		get
		{
			return SocialID.Unknown;
		}
	}

	public virtual bool isLogin
	{
		get
		{
			return _isLogin;
		}
	}

	/// <summary>
	/// True only while logged in and after the subclass has set _isShareAviable; Publish and
	/// IsShareAvailable both rely on it.
	/// </summary>
	public bool isShareAviable
	{
		get
		{
			return isLogin && _isShareAviable;
		}
	}

	public static T InstanceOf<T>() where T : SocialApi, new()
	{
		return InstanceList.InstanceOf<T>();
	}

	public static SocialApi InstanceOf(Type type)
	{
		return InstanceList.InstanceOf(type);
	}

	/// <summary>
	/// Maps an id to its backend, creating it on first use; Unknown and any unlisted value give
	/// null.
	/// </summary>
	public static SocialApi InstanceOf(SocialID id)
	{
		switch (id)
		{
		case SocialID.Guest:
			return InstanceOf<GuestSocialApi>();
		case SocialID.Facebook:
			return InstanceOf<FacebookSocialApi>();
		case SocialID.Twitter:
			return InstanceOf<TwitterSocialApi>();
		case SocialID.GooglePlus:
			return InstanceOf<GooglePlusSocialApi>();
		case SocialID.GameCenter:
			return InstanceOf<GameCenterSocialApi>();
		case SocialID.GooglePlay:
			return InstanceOf<GooglePlaySocialApi>();
		case SocialID.Steam:
			return InstanceOf<SteamSocialApi>();
		default:
			return null;
		}
	}

	public abstract string GetLocalizedName();

	public virtual void Initialize()
	{
	}

	public virtual void Terminate()
	{
	}

	/// <summary>
	/// Subclasses call this to record the callback before starting their own login; it is invoked
	/// once, from OnLoginError or after user data arrives.
	/// </summary>
	public virtual void Login(Social_OnLoginCallback callback)
	{
		Log.i("SNAPI[" + snID + "]: LOGIN ... ");
		_onLoginCallback = callback;
	}

	/// <summary>
	/// Does nothing unless logged in; the user data object is emptied as well as dropped, so anyone
	/// still holding it sees a null name and id.
	/// </summary>
	public virtual void Logout()
	{
		if (_isLogin)
		{
			if (_ownerUserData != null)
			{
				_ownerUserData.Clear();
				_ownerUserData = null;
			}
			_isLogin = false;
		}
	}

	public virtual void SendScore(string leaderboardId, long score)
	{
	}

	public virtual void SendAchievement(Achievement achievement)
	{
	}

	public virtual void ShowAchievements()
	{
	}

	public virtual void ShowLeaderboard()
	{
	}

	public virtual void ShowDefaultAchievementCompletionBanner(bool value)
	{
	}

	/// <summary>
	/// True if any created backend can share right now; with no backends created the result is
	/// false.
	/// </summary>
	private static bool IsShareAvailable()
	{
		bool retVal = false;
		InstanceList.ForEach(delegate(SocialApi socialApi)
		{
			retVal |= socialApi.isShareAviable;
		});
		return retVal;
	}

	/// <summary>
	/// Publishes to backends one at a time: each step waits one second, posts, and the next index
	/// runs from inside that backend's publish callback. Example with two backends: index 0 posts,
	/// its result calls publish(1), which posts and calls publish(2); that equals count, so
	/// onCompleteCallback fires. If a backend never reports a result, the chain stops there.
	/// </summary>
	private static void PublishToAll_Impl(SocialPublishData spData, Social_OnPublishCallback onPublishCallback, Social_OnPublishCompleteCallback onCompleteCallback)
	{
		// Count is read once, so backends created while publishing are not visited.
		int count = InstanceList.Count();
		Action<int> publish = null;
		publish = delegate(int index)
		{
			if (index == count)
			{
				if (onCompleteCallback != null)
				{
					onCompleteCallback();
				}
			}
			else
			{
				GameCore.Instance.StartCoroutine(DelayActionCoroutine(delegate
				{
					// Combine puts the caller's callback first and the advance step second, so the
					// caller sees each result before the next backend starts; a null caller
					// callback leaves only the advance step.
					InstanceList.Get(index).Publish(spData, (Social_OnPublishCallback)Delegate.Combine(onPublishCallback, (Social_OnPublishCallback)delegate
					{
						publish(index + 1);
					}));
				}));
			}
		};
		publish(0);
	}

	private static IEnumerator<object> DelayActionCoroutine(Action action)
	{
		yield return new WaitForSeconds(1f);
		if (action != null)
		{
			action();
		}
	}

	/// <summary>
	/// Three outcomes: when GameCore.CanRegister() is true, nothing is posted, the completion
	/// callback runs immediately and GameCore.Register(null) is called; when no backend can share,
	/// the login form is shown and publishing starts from its callback; otherwise publishing starts
	/// at once.
	/// </summary>
	public static void PublishToAll(SocialPublishData spData, Social_OnPublishCallback onPublishCallback, Social_OnPublishCompleteCallback onCompleteCallback = null)
	{
		if (GameCore.CanRegister())
		{
			if (onCompleteCallback != null)
			{
				onCompleteCallback();
			}
			GameCore.Register(null);
		}
		else if (!IsShareAvailable())
		{
			Gui.SnLoginForm.Show(delegate
			{
				PublishToAll_Impl(spData, onPublishCallback, onCompleteCallback);
			});
		}
		else
		{
			PublishToAll_Impl(spData, onPublishCallback, onCompleteCallback);
		}
	}

	/// <summary>
	/// Replaces any pending publish callback. When sharing is not possible, the callback runs
	/// synchronously with false before Publish returns.
	/// </summary>
	public void Publish(SocialPublishData spData, Social_OnPublishCallback callback)
	{
		_onPublishCallback = callback;
		if (isShareAviable)
		{
			// PrepareFor overwrites the shared data's links for this network, so the same object
			// can be reused for each backend in turn.
			spData.PrepareFor(snID);
			OnPost(spData);
		}
		else
		{
			OnPostResult(false);
		}
	}

	protected virtual void OnPost(SocialPublishData spData)
	{
	}

	/// <summary>
	/// Subclasses call this once per post; the callback is cleared after firing, so a second call
	/// only logs.
	/// </summary>
	protected void OnPostResult(bool isSuccess)
	{
		Log.i("OnPostResult: snID = '" + snID + "', isSuccess = " + isSuccess);
		if (_onPublishCallback != null)
		{
			_onPublishCallback(snID, isSuccess);
			_onPublishCallback = null;
		}
	}

	/// <summary>
	/// Login completes only when RequestUserData calls back; the base RequestUserData does nothing,
	/// so a subclass that does not override it never delivers the login result.
	/// </summary>
	public virtual void OnLoginSuccess(string response)
	{
		_isLogin = true;
		RequestUserData(_OnGetMyUserDataAfterLoginCallback);
	}

	/// <summary>
	/// The callback receives failure with null user data and the given text, then is cleared.
	/// </summary>
	public virtual void OnLoginError(string errorText)
	{
		if (!string.IsNullOrEmpty(errorText))
		{
			Log.e("SocialApi[" + snID + "].OnLoginError: msg='" + errorText + "'");
		}
		_isLogin = false;
		Log.i("[SNAPI][" + snID + "] -> OnLoginError: " + errorText);
		if (_onLoginCallback != null)
		{
			_onLoginCallback(false, null, errorText);
			_onLoginCallback = null;
		}
	}

	public virtual void RequestUserData(Social_OnGetUserDataCallback callback)
	{
	}

	/// <summary>
	/// Success means a non-null user with a non-empty userId; otherwise the callback gets false,
	/// while _isLogin stays true from OnLoginSuccess.
	/// </summary>
	protected void _OnGetMyUserDataAfterLoginCallback(SocialUserData userData)
	{
		_ownerUserData = userData;
		if (_onLoginCallback != null)
		{
			_onLoginCallback(userData != null && !string.IsNullOrEmpty(userData.userId), _ownerUserData, null);
			_onLoginCallback = null;
		}
	}

	public virtual SocialUserData GetOwnerUserData()
	{
		return _ownerUserData;
	}

	public virtual void FriendRequest(Action<List<Dictionary<string, string>>> callback)
	{
	}

	public virtual void AppRequest(List<string> to, string title, string message, string data, string filters, Action<List<string>> callback)
	{
	}

	public virtual string GetSuffix()
	{
		return string.Empty;
	}

	/// <summary>
	/// Reads the comma-joined list of backend type names; with no saved key the split yields a set
	/// holding one empty string.
	/// </summary>
	private static HashSet<string> GetChildSocialApi()
	{
		return new HashSet<string>(PlayerPrefs.GetString("CHILD_SOCIAL_API", string.Empty).Split(','));
	}

	/// <summary>
	/// An empty set deletes the key instead of storing an empty string; prefs are flushed on every
	/// change.
	/// </summary>
	private static void SaveChildSocialApi(HashSet<string> apis)
	{
		if (apis.Count > 0)
		{
			string[] array = new string[apis.Count];
			apis.CopyTo(array);
			PlayerPrefs.SetString("CHILD_SOCIAL_API", string.Join(",", array));
		}
		else
		{
			PlayerPrefs.DeleteKey("CHILD_SOCIAL_API");
		}
		PlayerPrefs.Save();
	}

	public static void AddChildSocialApi(string api)
	{
		HashSet<string> childSocialApi = GetChildSocialApi();
		childSocialApi.Add(api);
		SaveChildSocialApi(childSocialApi);
	}

	public static void RemoveChildSocialApi(string api)
	{
		HashSet<string> childSocialApi = GetChildSocialApi();
		childSocialApi.Remove(api);
		SaveChildSocialApi(childSocialApi);
	}

	/// <summary>
	/// Reads the saved set once, then handles each name. Unresolvable types and the main backend's
	/// type are dropped from prefs. Other types are fetched or created and, if not logged in,
	/// logged in, and the name is dropped only if that login fails. Removals re-read and rewrite
	/// prefs, so they do not alter the set being iterated.
	/// </summary>
	public static void RestoreChildSocialApi()
	{
		HashSet<string> childSocialApi = GetChildSocialApi();
		foreach (string item in childSocialApi)
		{
			Type type = Type.GetType(item);
			if (type == null || type == GameCore.MainSocialApi.GetType())
			{
				RemoveChildSocialApi(item);
				continue;
			}
			SocialApi socialApi = InstanceOf(type);
			if (!socialApi.isLogin)
			{
				socialApi.Login(delegate(bool isSuccess, SocialUserData userData, string errorMesssage)
				{
					if (!isSuccess)
					{
						RemoveChildSocialApi(item);
					}
				});
			}
		}
	}

	/// <summary>
	/// When cSocNetwork is anything but "none" it is read as a comma list and only listed networks
	/// pass. For example, "facebook,googleplay" on iOS allows Facebook but not Google Play or
	/// Twitter, and any type not checked here, such as Steam, is refused. With "none" every type is
	/// allowed except Google Play off Android and Game Center off iOS.
	/// </summary>
	public static bool IsAllowed<T>() where T : SocialApi
	{
		string value = Config.GetValue(ConfigParam.cSocNetwork, "none");
		if (value != "none")
		{
			List<string> list = new List<string>(value.Split(','));
			if (typeof(T).Equals(typeof(FacebookSocialApi)))
			{
				return list.Contains("facebook");
			}
			if (typeof(T).Equals(typeof(TwitterSocialApi)))
			{
				return list.Contains("twitter");
			}
			if (typeof(T).Equals(typeof(GooglePlusSocialApi)))
			{
				return list.Contains("googleplus");
			}
			if (typeof(T).Equals(typeof(GooglePlaySocialApi)))
			{
				return list.Contains("googleplay") && Config.Platform.Android;
			}
			if (typeof(T).Equals(typeof(GameCenterSocialApi)))
			{
				return list.Contains("gamecenter") && Config.Platform.iOS;
			}
			return false;
		}
		if (typeof(T).Equals(typeof(GooglePlaySocialApi)))
		{
			return Config.Platform.Android;
		}
		if (typeof(T).Equals(typeof(GameCenterSocialApi)))
		{
			return Config.Platform.iOS;
		}
		return true;
	}
}

/// <summary>
/// Share content for one event: the constructor picks an image file name and a localized caption
/// and message, and PrepareFor turns them into per-network links.
/// </summary>
public class SocialPublishData
{
	public enum ShareType
	{
		NEW_SKILL = 1,
		WON_IN_THE_FIGHT = 2,
		PARTICIPATED_IN_THE_TOURNAMENT = 3,
		WON_IN_THE_TOURNAMENT = 4,
		LEVEL_UP = 5,
		FINISHED_THE_BATTLE_TASK = 6,
		FINISHED_THE_TEXT_TASK = 7,
		TUTORIAL = 8,
		WAR = 9,
		CLUB = 10,
		ACHIEVEMENT = 11,
		INVITE = 12
	}

	public string imageLink;

	public string appLink;

	public string title;

	public string text;

	public string description;

	public ShareType postType;

	private string _additionData;

	private string _tokenID;

	private string _imageName;

	/// <summary>
	/// additionData[0] is kept for the text placeholders. NEW_SKILL needs index 1, ACHIEVEMENT
	/// indices 1 and 2, INVITE indices 0 and 1, and WON_IN_THE_TOURNAMENT index 0; for these types
	/// a null array throws.
	/// </summary>
	public SocialPublishData(ShareType sharingType, string[] additionData, string tokenId = null)
	{
		postType = sharingType;
		_additionData = ((additionData != null) ? additionData[0] : null);
		string pictureName = null;
		string captionTextId = string.Empty;
		string messageTextId = string.Empty;
		string titleText = null;
		string descriptionText = null;
		switch (postType)
		{
		case ShareType.NEW_SKILL:
			pictureName = "ability_" + additionData[1] + ".jpg";
			captionTextId = "SOCIAL_SHARING_CAPTION_ABILITY_FB";
			messageTextId = "SOCIAL_SHARING_MSG_ABILITY_FB_TABLET";
			break;
		case ShareType.WON_IN_THE_FIGHT:
			pictureName = "win_glamour_male.jpg";
			captionTextId = "SOCIAL_SHARING_CAPTION_BATTLE_FB";
			messageTextId = "SOCIAL_SHARING_MSG_BATTLE_FB_TABLET";
			break;
		case ShareType.PARTICIPATED_IN_THE_TOURNAMENT:
			pictureName = "tournament.jpg";
			captionTextId = "SOCIAL_SHARING_CAPTION_BATTLE_FB";
			messageTextId = "SOCIAL_SHARING_MSG_CONCERT_FB_TABLET";
			break;
		case ShareType.WON_IN_THE_TOURNAMENT:
			// Places 1 to 3 get their own picture, e.g. "2" gives tournament_2.jpg; any other
			// value uses the generic tournament picture.
			switch (additionData[0])
			{
			case "1":
				pictureName = "tournament_1.jpg";
				break;
			case "2":
				pictureName = "tournament_2.jpg";
				break;
			case "3":
				pictureName = "tournament_3.jpg";
				break;
			default:
				pictureName = "tournament.jpg";
				break;
			}
			captionTextId = "SOCIAL_SHARING_CAPTION_CONCERT_2_FB";
			messageTextId = "SOCIAL_SHARING_MSG_CONCERT_2_FB_TABLET";
			break;
		case ShareType.LEVEL_UP:
			pictureName = "levelup.jpg";
			captionTextId = "SOCIAL_SHARING_CAPTION_LEVELUP_FB";
			messageTextId = "SOCIAL_SHARING_MSG_LEVELUP_FB_TABLET";
			break;
		case ShareType.FINISHED_THE_BATTLE_TASK:
			pictureName = "quest_fight.jpg";
			captionTextId = "SOCIAL_SHARING_CAPTION_BATTLETASK_FB";
			messageTextId = "SOCIAL_SHARING_MSG_BATTLETASK_FB";
			break;
		case ShareType.FINISHED_THE_TEXT_TASK:
			pictureName = "quest_text.jpg";
			captionTextId = "SOCIAL_SHARING_CAPTION_TEXTTASK_FB";
			messageTextId = "SOCIAL_SHARING_MSG_TEXTTASK_FB";
			break;
		case ShareType.TUTORIAL:
			pictureName = "misc_1.jpg";
			captionTextId = "SOCIAL_SHARING_CAPTION_TUTORIAL_FB";
			messageTextId = "SOCIAL_SHARING_MSG_TUTORIAL_FB";
			break;
		case ShareType.WAR:
			pictureName = "war.jpg";
			captionTextId = "SOCIAL_SHARING_CAPTION_WAR_FB";
			messageTextId = "SOCIAL_SHARING_MSG_WAR_FB_TABLET";
			break;
		case ShareType.CLUB:
			pictureName = "club.jpg";
			captionTextId = "SOCIAL_SHARING_CAPTION_CLUB_FB";
			messageTextId = "SOCIAL_SHARING_MSG_CLUB_FB_TABLET";
			break;
		case ShareType.ACHIEVEMENT:
			// Example: values "x" and "y" at indices 1 and 2 give
			// achievements/achievement_x_y.jpg.
			pictureName = string.Format("achievements/achievement_{0}_{1}.jpg", additionData[1], additionData[2]);
			captionTextId = "SOCIAL_SHARING_CAPTION_ACHIEVEMENT_FB";
			messageTextId = "SOCIAL_SHARING_MSG_ACHIEVEMENT_FB";
			break;
		// Invite leaves both text ids empty and uses raw strings; if either string is null or
		// empty, the empty id is passed to ParseAndFormat below.
		case ShareType.INVITE:
			pictureName = "invite.png";
			titleText = additionData[0];
			descriptionText = additionData[1];
			break;
		}
		if (string.IsNullOrEmpty(titleText))
		{
			title = TextManager.Singleton.ParseAndFormat(captionTextId, _KeyResolver);
		}
		else
		{
			title = titleText;
		}
		if (string.IsNullOrEmpty(descriptionText))
		{
			description = TextManager.Singleton.ParseAndFormat(messageTextId, _KeyResolver);
		}
		else
		{
			description = descriptionText;
		}
		// Any <br> markup, whether from text resources or raw invite strings, becomes a real line
		// break.
		title = title.Replace("<br>", "\n");
		description = description.Replace("<br>", "\n");
		text = null;
		_tokenID = tokenId;
		_imageName = pictureName;
	}

	/// <summary>
	/// Base address for share images by network; other ids log an error and return an empty string,
	/// so PrepareFor's image link starts with the bare file name.
	/// </summary>
	public static string GetImageCanvas(SocialApi.SocialID snID)
	{
		switch (snID)
		{
		case SocialApi.SocialID.GooglePlus:
			return "http://static.sharehost.example/sharing/";
		case SocialApi.SocialID.Facebook:
			return "http://static.sharehost.example/sharing/";
		case SocialApi.SocialID.Twitter:
			return "http://static.sharehost.example/sharing/";
		default:
			Log.e("Unknown social id " + snID);
			break;
		}
		return string.Empty;
	}

	/// <summary>
	/// Landing link per network; Facebook's carries the post type name as a query value, and other
	/// ids log an error and give an empty string.
	/// </summary>
	public static string GetWebCanvas(SocialApi.SocialID snID, string postType)
	{
		switch (snID)
		{
		case SocialApi.SocialID.GooglePlus:
			return "http://game.sharehost.example/gp_share_gate";
		case SocialApi.SocialID.Facebook:
			return "http://static.sharehost.example/checkagent.html?postType=" + postType;
		case SocialApi.SocialID.Twitter:
			return "http://game.sharehost.example";
		default:
			Log.e("Unknown social id " + snID);
			break;
		}
		return string.Empty;
	}

	/// <summary>
	/// Placeholder resolver passed to ParseAndFormat: hero name and level come from GameData, and
	/// the four event keys all get the same first additionData value. Unknown keys leave value and
	/// result untouched.
	/// </summary>
	protected void _KeyResolver(string key, ref string value, ref bool result)
	{
		switch (key)
		{
		case "player_name":
			value = GameData.hero.name;
			result = true;
			break;
		case "level":
			value = GameData.hero.lvl.ToString();
			result = true;
			break;
		case "ability_name":
			value = _additionData;
			result = true;
			break;
		case "place":
			value = _additionData;
			result = true;
			break;
		case "achievement":
			value = _additionData;
			result = true;
			break;
		case "quest_name":
			value = _additionData;
			result = true;
			break;
		}
	}

	/// <summary>
	/// Rebuilds the links on each call. Example: a Facebook link already has a query, so the token
	/// is added as &amp;t=..., while a Twitter link has none and gets ?t=...; the image link gains
	/// ver= from GameCore's image version the same way. appLink is always reset, but with no image
	/// name imageLink keeps its previous value.
	/// </summary>
	public void PrepareFor(SocialApi.SocialID snID)
	{
		Log.i("[PUBLISH_DATA] PrepareFor: " + snID);
		appLink = GetWebCanvas(snID, postType.ToString());
		if (!string.IsNullOrEmpty(_tokenID))
		{
			appLink = appLink + (appLink.Contains("?") ? "&" : "?") + "t=" + _tokenID;
		}
		if (!string.IsNullOrEmpty(_imageName))
		{
			imageLink = GetImageCanvas(snID) + _imageName;
			imageLink = imageLink + ((!imageLink.Contains("?")) ? "?" : "&") + string.Format("ver={0}", GameCore.Instance.getImgShrVer());
		}
		Log.i("[PUBLISH_DATA] appLink: " + appLink);
		Log.i("[PUBLISH_DATA] imageLink: " + imageLink);
	}
}

/// <summary>
/// Profile of one network user, with an avatar that is downloaded or copied into a texture this
/// object owns and wrapped in an Image.
/// </summary>
public class SocialUserData
{
	public enum Sex
	{
		Male,
		Female
	}

	public SocialApi.SocialID snID;

	public string userName;

	public string userId;

	public Sex sex;

	private string _avatarUrl;

	private Texture2D _avatarTexture;

	private Image _avatarImage;

	/// <summary>
	/// Raised once after a successful download, after which all handlers are dropped.
	/// </summary>
	public event Action onAvatarLoaded;

	public SocialUserData(SocialApi.SocialID _snID)
	{
		snID = _snID;
		_avatarUrl = null;
		_avatarTexture = null;
	}

	public string avatarUrl
	{
		get
		{
			return _avatarUrl;
		}
		// Every non-empty assignment starts a new download coroutine; null or empty only stores
		// the value.
		set
		{
			_avatarUrl = value;
			if (!string.IsNullOrEmpty(_avatarUrl))
			{
				GameCore.Instance.StartCoroutine(LoadAvatar());
			}
		}
	}

	/// <summary>
	/// Copies the pixels into a new mipmapped texture, so the caller's texture is not retained. A
	/// null texture is ignored, and if reading pixels throws, the error is logged and the old
	/// avatar is kept.
	/// </summary>
	public void SetAvatarTexture(Texture2D texture)
	{
		if (texture == null)
		{
			return;
		}
		try
		{
			Color32[] pixels = texture.GetPixels32();
			_avatarTexture = new Texture2D(texture.width, texture.height, texture.format, true);
			_avatarTexture.SetPixels32(pixels);
			_avatarTexture.Apply(updateMipmaps: true);
		}
		catch (Exception ex)
		{
			Log.wtf(ex);
			return;
		}
		// With Game Center as the main backend, a texture whose smallest mip level starts with a
		// pixel of 205 in all four channels is destroyed and treated as no avatar.
		if (GameCore.MainSocialApi is GameCenterSocialApi)
		{
			Color32 color = _avatarTexture.GetPixels32(_avatarTexture.mipmapCount - 1)[0];
			if (color.r == 205 && color.g == 205 && color.b == 205 && color.a == 205)
			{
				UnityEngine.Object.Destroy(_avatarTexture);
				_avatarTexture = null;
			}
		}
		// Rebuilt after the check, so a discarded texture leaves avatarImage null; onAvatarLoaded
		// is not raised on this path.
		ReleaseAvatarImage();
		InitAvatarImage();
	}

	/// <summary>
	/// Each read adds a reference to the returned image; the result is null when no avatar is
	/// loaded.
	/// </summary>
	public Image avatarImage
	{
		get
		{
			if (_avatarImage != null)
			{
				((ITextureRect)_avatarImage).AddRef();
			}
			return _avatarImage;
		}
	}

	/// <summary>
	/// Normally userId@code, e.g. "42@fb". On a development server for guests, a username saved in
	/// prefs wins, then the config override.
	/// </summary>
	public string GetLoginName()
	{
		string text = userId + "@" + snIDName;
		if (Config.Server.Development && snID == SocialApi.SocialID.Guest)
		{
			GameConfig gameConfig = GameCore.Instance.GameConfig;
			string @string = PlayerPrefs.GetString("consoleOverridedUsername");
			if (!string.IsNullOrEmpty(@string))
			{
				text = @string;
			}
			else if (!string.IsNullOrEmpty(gameConfig.GuestUsernameOverride))
			{
				text = gameConfig.GuestUsernameOverride;
			}
		}
		return text;
	}

	/// <summary>
	/// Query-style login string with userId and platform. For development guests, a prefs username
	/// gives null, and a config username override gives the config password override.
	/// </summary>
	public string GetLoginPass()
	{
		string text = "op=login&userId=" + userId + "&platform=" + Common.Platform.ShortName();
		if (Config.Server.Development && snID == SocialApi.SocialID.Guest)
		{
			GameConfig gameConfig = GameCore.Instance.GameConfig;
			string @string = PlayerPrefs.GetString("consoleOverridedUsername");
			if (!string.IsNullOrEmpty(@string))
			{
				text = null;
			}
			else if (!string.IsNullOrEmpty(gameConfig.GuestUsernameOverride))
			{
				text = gameConfig.GuestPasswordOverride;
			}
		}
		return text;
	}

	/// <summary>
	/// Short per-network code used in the login name; Unknown logs an error and gives "unknown".
	/// </summary>
	public string snIDName
	{
		get
		{
			switch (snID)
			{
			case SocialApi.SocialID.Guest:
				return "unity";
			case SocialApi.SocialID.Facebook:
				return "fb";
			case SocialApi.SocialID.Twitter:
				return "tw";
			case SocialApi.SocialID.GameCenter:
				return "gc";
			case SocialApi.SocialID.GooglePlay:
				return "gp";
			case SocialApi.SocialID.GooglePlus:
				return "gs";
			case SocialApi.SocialID.Steam:
				return "steam";
			default:
				Log.e("Get user snIDName failed: Unknown social id = " + snID);
				return "unknown";
			}
		}
	}

	/// <summary>
	/// Waits for the end of the frame, then downloads the URL current at that point; on error it
	/// stops without touching the old avatar or raising onAvatarLoaded.
	/// </summary>
	private IEnumerator<object> LoadAvatar()
	{
		yield return new WaitForEndOfFrame();
		WWW www = new WWW(_avatarUrl);
		yield return www;
		if (!string.IsNullOrEmpty(www.error))
		{
			yield break;
		}
		// LoadImageIntoTexture replaces the 1x1 size with the downloaded image's size.
		_avatarTexture = new Texture2D(1, 1, TextureFormat.RGB24, mipmap: false);
		www.LoadImageIntoTexture(_avatarTexture);
		ReleaseAvatarImage();
		InitAvatarImage();
		if (this.onAvatarLoaded != null)
		{
			this.onAvatarLoaded();
			this.onAvatarLoaded = null;
		}
	}

	public override string ToString()
	{
		return "{ userName:'" + userName + "' snUID:'" + userId + "' sex:'" + sex + "'}";
	}

	private void InitAvatarImage()
	{
		if (_avatarTexture != null)
		{
			_avatarImage = new Image(new UnloadableTextureProvider(_avatarTexture, "avatar_image"));
		}
	}

	/// <summary>
	/// Releases this object's reference to the image and forgets it.
	/// </summary>
	private void ReleaseAvatarImage()
	{
		if (_avatarImage != null)
		{
			_avatarImage.Release();
		}
		_avatarImage = null;
	}

	/// <summary>
	/// Resets identity and avatar but keeps snID and sex; the texture is only dereferenced, not
	/// destroyed, and the avatarUrl setter is bypassed, so no download starts.
	/// </summary>
	public void Clear()
	{
		userName = null;
		userId = null;
		_avatarUrl = null;
		ReleaseAvatarImage();
		_avatarTexture = null;
	}
}
