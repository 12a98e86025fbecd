/*
 * Keeps a Unity component alive across scene loads that exposes the native Android Facebook
 * wrapper as static C# calls and turns the wrapper's JSON replies into typed response events.
 * Awake stores the hosting GameObject in gObject and hands its name to the wrapper. Outbound calls
 * such as login, post and appRequest pass straight through. Each private On handler parses its
 * JSON string with JsonExtention.getJsonData, binds it to the matching response type with
 * PropertyBinder.readDataModel_Json, and raises the corresponding static event.
 */
using UnityEngine;
using Tablets.Social.Facebook;
using Tablets.Social.Common;
using Logic;

public class FacebookManagerAndroid : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so it stays null until an instance wakes; a second instance overwrites it.
	/// </summary>
	public static GameObject		gObject		{ get ; private set; }
	
	/// <summary>
	/// The events are static, so subscribers stay attached across scene loads until they
	/// unsubscribe themselves.
	/// </summary>
	public static event System.Action<Response>				onLogin	;
	public static event System.Action<Response>				onLogout;
	public static event System.Action<PostResponse>			onPost;
	public static event System.Action<MeDataResponse>		onMeData;
	public static event System.Action<FriendRequestResponse>	onFriendRequest;
	public static event System.Action<AppRequestResponse>	onAppRequest;
	
	private void Awake()
	{
		gObject = this.gameObject;
		
		// Keeps this object, whose name was given to the wrapper, from being destroyed on scene
		// changes.
		DontDestroyOnLoad(this.gameObject);
		
		setGameObjectName(this.gameObject.name);
	}

	public static void setGameObjectName(string gameObjectName)
	{
		AndroidJavaWrapper.Facebook.setGameObjectName(gameObjectName);
	}
	
	public static void setLoginCallback(string methodName)
	{
		AndroidJavaWrapper.Facebook.setLoginCallback(methodName);
	}
	
	public static void setLogoutCallback(string methodName)
	{
		AndroidJavaWrapper.Facebook.setLogoutCallback(methodName);
	}
	
	public static void setPostCallback(string methodName)
	{
		AndroidJavaWrapper.Facebook.setPostCallback(methodName);
	}
	
	public static void setMeDataCallback(string methodName)
	{
		AndroidJavaWrapper.Facebook.setMeDataCallback(methodName);
	}
	
	public static void setFriendRequestCallback(string methodName)
	{
		AndroidJavaWrapper.Facebook.setFriendRequestCallback(methodName);
	}
	
	public static void setAppRequestCallback(string methodName)
	{
		AndroidJavaWrapper.Facebook.setAppRequestCallback(methodName);
	}
	
	public static void setLogEnabled(bool isEnable)
	{
		AndroidJavaWrapper.Facebook.setLogEnabled(isEnable);
	}
	
	public static void login()
	{
		AndroidJavaWrapper.Facebook.login();
	}

	public static void logout()
	{
		AndroidJavaWrapper.Facebook.logout();
	}
	
	/// <summary>
	/// All five strings go to the wrapper unchanged; nothing here validates them or checks them for
	/// null.
	/// </summary>
	public static void post(
		string	name, 
		string	caption, 
		string	description, 
		string 	link, 
		string 	picture)
	{
		AndroidJavaWrapper.Facebook.post(name, caption, description, link, picture);
	}
	
	public static void requestMeData()
	{
		AndroidJavaWrapper.Facebook.requestMeData();
	}
	
	public static void friendRequest()
	{
		AndroidJavaWrapper.Facebook.friendRequest();
	}
	
	/// <summary>
	/// Arguments are forwarded as given; filters and data are plain strings, not structured values.
	/// </summary>
	public static void appRequest(
		string	to, 
		string	title, 
		string	message,
		string	data,
		string	filters)
	{
		AndroidJavaWrapper.Facebook.appRequest(to, title, message, data, filters);
	}
	
	public static string getRequestUrl()
	{
		return AndroidJavaWrapper.Facebook.getRequestUrl();
	}
	
	public static string getAccessToken()
	{
		return AndroidJavaWrapper.Facebook.getAccessToken();
	}
	
	private void OnLogin(string json)
	{
		// Parsing is skipped entirely when nobody is subscribed, because the null check
		// short-circuits before readDataModel_Json runs.
		if(onLogin != null) onLogin(PropertyBinder.readDataModel_Json<Response>(JsonExtention.getJsonData(json)));
	}
	
	private void OnLogout(string json)
	{
		if(onLogout != null) onLogout(PropertyBinder.readDataModel_Json<Response>(JsonExtention.getJsonData(json)));
	}
	
	private void OnPost(string json)
	{
		if(onPost != null) onPost(PropertyBinder.readDataModel_Json<PostResponse>(JsonExtention.getJsonData(json)));
	}
	
	private void OnMeData(string json)
	{
		if(onMeData != null) onMeData(PropertyBinder.readDataModel_Json<MeDataResponse>(JsonExtention.getJsonData(json)));
	}
	
	private void OnFriendRequest(string json)
	{
		if(onFriendRequest != null) onFriendRequest(PropertyBinder.readDataModel_Json<FriendRequestResponse>(JsonExtention.getJsonData(json)));
	}
	
	private void OnAppRequest(string json)
	{
		if(onAppRequest != null) onAppRequest(PropertyBinder.readDataModel_Json<AppRequestResponse>(JsonExtention.getJsonData(json)));
	}
}
