/*
 * Keeps a Unity component alive across scene loads that forwards settings and unpack requests to
 * the native Android wrapper and turns its JSON reply into a static C# event. Awake passes the
 * hosting GameObject's name to the wrapper. The reply handler reads the status code and path, and
 * raises onAssetBundlesPathReceived only when the status code is zero.
 */
using UnityEngine;
using Common.Logger;
using Logger = Common.Logger.Logger;

public class BundlesManager : MonoBehaviour
{
    private static Logger _log = Logger.Get(typeof(BundlesManager));
	
	public static event System.Action<string> onAssetBundlesPathReceived;
	
	private void Awake()
	{
		DontDestroyOnLoad(this.gameObject);
		
		setGameObjectName(this.gameObject.name);
	}

	public static void setGameObjectName(string gameObjectName)
	{
		AndroidJavaWrapper.BundlesManager.setGameObjectName(gameObjectName);
	}
	
	public static void setLogEnabled(bool isEnable)
	{
		AndroidJavaWrapper.BundlesManager.setLogEnabled(isEnable);
	}
	
	public static void setAssetBundlesPathReceivedCallback(string methodName)
	{
		AndroidJavaWrapper.BundlesManager.setAssetBundlesPathReceivedCallback(methodName);
	}
	
	public static void unpack()
	{
		AndroidJavaWrapper.BundlesManager.unpack();
	}
	
	public static void showProgress()
	{
		AndroidJavaWrapper.BundlesManager.showProgress();
	}
	
	private void OnAssetBundlesPathReceived(string json)
	{
		LitJson.JsonData jsonData = JsonExtention.getJsonData(json);
		
		int statusCode = JsonExtention.getObject<int>		(jsonData, "statusCode");
		string abPath = JsonExtention.getObject<string>		(jsonData, "path");
        string errorMsg = JsonExtention.getObject<string>	(jsonData, "errorMsg");
		
		// A nonzero status code drops the reply silently, so subscribers only ever receive paths
		// from successful replies.
		if(onAssetBundlesPathReceived != null && statusCode == 0)
		{
			onAssetBundlesPathReceived(abPath);
		}
	}
}
