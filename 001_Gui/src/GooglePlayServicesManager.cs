/*
 * Exposes Google Play Services sign-in, Plus sharing, achievements and leaderboards to Unity
 * scripts as static methods, each forwarding its arguments unchanged to
 * AndroidJavaWrapper.GooglePlayServices. Results travel the other way. Awake records this
 * component's GameObject, keeps it alive across scene loads and passes its name to the Java side,
 * and the set...Callback methods pass method names. The private On... handlers, which nothing in
 * this class calls, each take at most one string, parse it into a response model where their event
 * expects one, and raise the matching static event.
 */
using UnityEngine;
using System;
using Tablets.Social.Common;
using Tablets.Social.GooglePlayServices;

internal class GooglePlayServicesManager : MonoBehaviour 
{
    public const int ACHIEVEMENTS_MAX_STEPS = 10000;
    /// <summary>
    /// Int values for signIn(int) and signOut(int). GAMES, PLUS and APPSTATE are 1, 2 and 4, one
    /// bit each, so OR-ing them gives a distinct mask: GAMES | APPSTATE is 1 | 4 = 5. NONE is 0 and
    /// sets no bits.
    /// </summary>
    public static int CLIENT_NONE = 0;
    public static int CLIENT_GAMES = 1;
    public static int CLIENT_PLUS = 2;
    /// <summary>
    /// 1&lt;&lt;2 is 4, the next free bit after 1 and 2.
    /// </summary>
    public static int CLIENT_APPSTATE = 1<<2;
    
    /// <summary>
    /// Static events let subscribers attach without a reference to the component. Each stays null
    /// until something subscribes, which is why every handler below checks for null before raising.
    /// A static event keeps its delegates until they are removed, so a subscribing object stays
    /// referenced until it unsubscribes.
    /// </summary>
    public static event Action onConnect;    
    public static event Action<ClientsResponse> onSignIn;
    public static event Action<ClientsResponse> onSignOut;
    public static event Action<Response> onRevokeAccess;
    public static event Action onDisconnect;    
    public static event Action<Response> onShare;
    public static event Action<Response> onAchievementsShow;
    public static event Action<Response> onLeaderboardsShow;
    public static event Action<PersonResponse> onPersonLoad;
    public static event Action<FriendsResponse> onFriendsLoad;
    public static event Action<PlayerResponse> onPlayerLoad;
    public static event Action<Response> onPlayerImageLoad;
	
	/// <summary>
	/// Null until an instance runs Awake; if several instances wake, it holds the last one.
	/// </summary>
	public static GameObject gObject { get; private set; }

	/// <summary>
	/// DontDestroyOnLoad keeps the object that the sent name refers to alive after the current
	/// scene unloads. Only Awake calls setGameObjectName here, so a later rename of the GameObject
	/// is not passed on unless a caller repeats the call.
	/// </summary>
	void Awake()
	{
		gObject = gameObject;
		DontDestroyOnLoad (gameObject);
		setGameObjectName (gameObject.name);
	}
	
	public static string getDeepLinkId()
	{
		return AndroidJavaWrapper.GooglePlayServices.getDeepLinkId();
	}
    
    /// <summary>
    /// Returns the wrapper's Java object as is, with no conversion to a Unity type.
    /// </summary>
    public static AndroidJavaObject getPlayerImage()
    {
		return AndroidJavaWrapper.GooglePlayServices.getPlayerImage();
	}
	
    public static void setLogEnabled(bool enabled)
	{
		AndroidJavaWrapper.GooglePlayServices.setLogEnabled(enabled);
	}
	
	public static bool isConnected()
	{
		return AndroidJavaWrapper.GooglePlayServices.isConnected ();
	}
	
	public static bool isConnecting()
	{
		return AndroidJavaWrapper.GooglePlayServices.isConnecting ();
	}
	
	public static bool gamesRequested()
	{
		return AndroidJavaWrapper.GooglePlayServices.gamesRequested ();
	}
	
	public static bool plusRequested()
	{
		return AndroidJavaWrapper.GooglePlayServices.plusRequested ();
	}
	
	public static bool appstateRequested()
	{
		return AndroidJavaWrapper.GooglePlayServices.appstateRequested ();
	}

	public static void gamesSignIn()
	{
		AndroidJavaWrapper.GooglePlayServices.gamesSignIn ();
	}

	public static void plusSignIn()
	{
		AndroidJavaWrapper.GooglePlayServices.plusSignIn ();
	}

	public static void appstateSignIn()
	{
		AndroidJavaWrapper.GooglePlayServices.appstateSignIn ();
	}

	/// <summary>
	/// Takes a mask built from the CLIENT_ constants and passes it on unchanged, with no check here
	/// that only known bits are set.
	/// </summary>
	public static void signIn(int clients)
	{
		AndroidJavaWrapper.GooglePlayServices.signIn (clients);
	}
	
	public static void gamesSignOut()
	{
		AndroidJavaWrapper.GooglePlayServices.gamesSignOut ();
	}

	public static void plusSignOut()
	{
		AndroidJavaWrapper.GooglePlayServices.plusSignOut ();
	}

	public static void appstateSignOut()
	{
		AndroidJavaWrapper.GooglePlayServices.appstateSignOut ();
	}

	/// <summary>
	/// Takes the same mask form as signIn, also passed on unchecked.
	/// </summary>
	public static void signOut(int clients)
	{
		AndroidJavaWrapper.GooglePlayServices.signOut (clients);
	}

	public static void plusRevokeAccess()
	{
		AndroidJavaWrapper.GooglePlayServices.plusRevokeAccess ();
	}
	
	/// <summary>
	/// Each of the three overloads calls the wrapper overload with the same parameters. The later
	/// ones add a to value, then a needShortUrl flag, and no defaults are filled in here.
	/// </summary>
	public static void plusShare(string name, string description, string text, string link, string image, string marketingData)
	{
		AndroidJavaWrapper.GooglePlayServices.plusShare (name, description, text, link, image, marketingData);
	}

	public static void plusShare(string name, string description, string text, string link, string image, string marketingData, string to)
	{
		AndroidJavaWrapper.GooglePlayServices.plusShare (name, description, text, link, image, marketingData, to);
	}
	
	public static void plusShare(string name, string description, string text, string link, string image, string marketingData, bool needShortUrl, string to)
	{
		AndroidJavaWrapper.GooglePlayServices.plusShare (name, description, text, link, image, marketingData, needShortUrl, to);
	}

	public static void plusLoadMePerson()
	{
		AndroidJavaWrapper.GooglePlayServices.plusLoadMePerson ();
	}

	public static void plusLoadFriends()
	{
		AndroidJavaWrapper.GooglePlayServices.plusLoadFriends ();
	}

	public static void gamesLoadPlayer()
	{
		AndroidJavaWrapper.GooglePlayServices.gamesLoadPlayer ();
	}

	public static void gamesLoadPlayerImage()
	{
		AndroidJavaWrapper.GooglePlayServices.gamesLoadPlayerImage ();
	}

	public static void gamesAchievementsShow()
	{
		AndroidJavaWrapper.GooglePlayServices.gamesAchievementsShow ();
	}

	/// <summary>
	/// numSteps and immediate go through unchanged; no range check is applied in this class.
	/// </summary>
	public static void gamesAchievementIncrement(string achievementId, int numSteps, bool immediate)
	{
		AndroidJavaWrapper.GooglePlayServices.gamesAchievementIncrement (achievementId, numSteps, immediate);
	}

	public static void gamesAchievementUnlock(string achievementId, bool immediate)
	{
		AndroidJavaWrapper.GooglePlayServices.gamesAchievementUnlock (achievementId, immediate);
	}

	public static void gamesAchievementReveal(string achievementId, bool immediate)
	{
		AndroidJavaWrapper.GooglePlayServices.gamesAchievementReveal (achievementId, immediate);
	}
	
	public static void gamesAchievementSetSteps(string achievementId, int numSteps, bool immediate)
	{
		AndroidJavaWrapper.GooglePlayServices.gamesAchievementSetSteps (achievementId, numSteps, immediate);
	}

	public static void gamesLeaderboardsShow()
	{
		AndroidJavaWrapper.GooglePlayServices.gamesLeaderboardsShow ();
	}

	public static void gamesLeaderboardShow(string leaderboardId)
	{
		AndroidJavaWrapper.GooglePlayServices.gamesLeaderboardShow (leaderboardId);
	}

	/// <summary>
	/// score stays a long all the way to the wrapper, with no narrowing.
	/// </summary>
	public static void gamesLeaderboardScoreSubmit(string leaderboardId, long score)
	{
		AndroidJavaWrapper.GooglePlayServices.gamesLeaderboardScoreSubmit (leaderboardId, score);
	}

    public static void setGameObjectName(string gameObjectName)
	{
		AndroidJavaWrapper.GooglePlayServices.setGameObjectName (gameObjectName);
	}

	/// <summary>
	/// Each setter takes a method name and returns whatever Java object the wrapper gives back. The
	/// private handlers below are called by nothing in this class, so their names are what ties
	/// them to outside callers. Renaming one breaks any caller that still passes the old name to
	/// these setters.
	/// </summary>
	public static AndroidJavaObject setConnectCallback(string methodName)
	{
		return AndroidJavaWrapper.GooglePlayServices.setConnectCallback (methodName);
	}

	public static AndroidJavaObject setSignInCallback(string methodName)
	{
		return AndroidJavaWrapper.GooglePlayServices.setSignInCallback (methodName);
	}

	public static AndroidJavaObject setSignOutCallback(string methodName)
	{
		return AndroidJavaWrapper.GooglePlayServices.setSignOutCallback (methodName);
	}

	public static AndroidJavaObject setRevokeAccessCallback(string methodName)
	{
		return AndroidJavaWrapper.GooglePlayServices.setRevokeAccessCallback (methodName);
	}

	public static AndroidJavaObject setDisconnectCallback(string methodName)
	{
		return AndroidJavaWrapper.GooglePlayServices.setDisconnectCallback (methodName);
	}

	public static AndroidJavaObject setShareCallback(string methodName)
	{
		return AndroidJavaWrapper.GooglePlayServices.setShareCallback (methodName);
	}

	public static AndroidJavaObject setAchievementsShowCallback(string methodName)
	{
		return AndroidJavaWrapper.GooglePlayServices.setAchievementsShowCallback (methodName);
	}

	public static AndroidJavaObject setLeaderboardsShowCallback(string methodName)
	{
		return AndroidJavaWrapper.GooglePlayServices.setLeaderboardsShowCallback (methodName);
	}

	public static AndroidJavaObject setPersonLoadCallback(string methodName)
	{
		return AndroidJavaWrapper.GooglePlayServices.setPersonLoadCallback (methodName);
	}

	public static AndroidJavaObject setFriendsLoadCallback(string methodName)
	{
		return AndroidJavaWrapper.GooglePlayServices.setFriendsLoadCallback (methodName);
	}

	public static AndroidJavaObject setPlayerLoadCallback(string methodName)
	{
		return AndroidJavaWrapper.GooglePlayServices.setPlayerLoadCallback (methodName);
	}

	public static AndroidJavaObject setPlayerImageLoadCallback(string methodName)
	{
		return AndroidJavaWrapper.GooglePlayServices.setPlayerImageLoadCallback (methodName);
	}
    
	/// <summary>
	/// Takes no argument, unlike the other handlers, and raises onConnect with no payload.
	/// </summary>
	private void OnConnect() 
	{
        if(onConnect != null)
        {
            onConnect();
        }
	}
    
	/// <summary>
	/// Parsing runs only when there is a subscriber. JsonExtention.getJsonData unwraps the string,
	/// PropertyBinder.readDataModel_Json binds it into a ClientsResponse, and that one object goes
	/// to every subscriber. If the parse throws, the exception leaves this handler before any
	/// subscriber runs.
	/// </summary>
	private void OnSignIn(string json) 
	{
        if(onSignIn != null)
        {
            onSignIn(Logic.PropertyBinder.readDataModel_Json<ClientsResponse>(JsonExtention.getJsonData(json)));
        }
    }
    
	/// <summary>
	/// Uses the same parse path and ClientsResponse type as OnSignIn.
	/// </summary>
	private void OnSignOut(string json) 
	{
        if(onSignOut != null)
        {
            onSignOut(Logic.PropertyBinder.readDataModel_Json<ClientsResponse>(JsonExtention.getJsonData(json)));
        }
    }
    
    /// <summary>
    /// Parses into the base Response type rather than ClientsResponse.
    /// </summary>
    private void OnRevokeAccess(string json)
    {
        if(onRevokeAccess != null)
        {
            onRevokeAccess(Logic.PropertyBinder.readDataModel_Json<Response>(JsonExtention.getJsonData(json)));
        }
    }

	/// <summary>
	/// The string argument is never read. onDisconnect is a parameterless Action, so subscribers
	/// receive nothing from the payload.
	/// </summary>
	private void OnDisconnect(string json) 
	{
		if(onDisconnect != null)
		{
			onDisconnect();
		}
	}
	
    
	/// <summary>
	/// Share results parse into the base Response type.
	/// </summary>
	private void OnShare(string json) 
	{
        if(onShare != null)
        {
            onShare(Logic.PropertyBinder.readDataModel_Json<Response>(JsonExtention.getJsonData(json)));
        }
    }
    
	/// <summary>
	/// Also parsed into the base Response type.
	/// </summary>
	private void OnAchievementsShow(string json) 
	{
        if(onAchievementsShow != null)
        {
            onAchievementsShow(Logic.PropertyBinder.readDataModel_Json<Response>(JsonExtention.getJsonData(json)));
        }
    }
    
	/// <summary>
	/// Parses into a PersonResponse and does nothing when no one listens.
	/// </summary>
	private void OnPersonLoad(string json) 
	{
        if(onPersonLoad != null)
        {
            onPersonLoad(Logic.PropertyBinder.readDataModel_Json<PersonResponse>(JsonExtention.getJsonData(json)));
        }
    }
    
	/// <summary>
	/// Parses into a FriendsResponse; the parse is skipped when there are no subscribers.
	/// </summary>
	private void OnFriendsLoad(string json) 
	{
        if(onFriendsLoad != null)
        {
            onFriendsLoad(Logic.PropertyBinder.readDataModel_Json<FriendsResponse>(JsonExtention.getJsonData(json)));
        }
    }
    
	/// <summary>
	/// Parses into a PlayerResponse through the same unwrap-then-bind steps.
	/// </summary>
	private void OnPlayerLoad(string json) 
	{
        if(onPlayerLoad != null)
        {
            onPlayerLoad(Logic.PropertyBinder.readDataModel_Json<PlayerResponse>(JsonExtention.getJsonData(json)));
        }
    }
    
	/// <summary>
	/// The image-load result parses into the base Response type, the same as the share and revoke
	/// results.
	/// </summary>
	private void OnPlayerImageLoad(string json) 
	{
        if(onPlayerImageLoad != null)
        {
            onPlayerImageLoad(Logic.PropertyBinder.readDataModel_Json<Response>(JsonExtention.getJsonData(json)));
        }
    }
}
