using UnityEngine;

/// <summary>
/// Class track changing of network state and show wait dialog
/// </summary>
public class NetworkManager : MonoBehaviour
{
    
    public static event System.Action<bool> onShowWaitDialog;
    public static event System.Action<string, string> onChangeNetworkState;

    #region Connect AndroidPlugin

    void Awake()
    {
        // The object is kept across scene loads so native callbacks keep a target. Calling
        // OnApplicationFocus(true) starts monitoring at once instead of waiting for the first
        // focus event.
        DontDestroyOnLoad(gameObject);
        setGameObjectName(gameObject.name);
        OnApplicationFocus(true);
    }

    /// <summary>
    /// Handles when our application is focused
    /// </summary>
    /// <param name="isFocused">Is our application focused.</param>
    void OnApplicationFocus(bool isFocused)
    {
        Log.d("NetworkManager.OnApplicationFocus isFocused = " + isFocused);
        // Monitoring follows focus: it stops when the app loses focus and resumes when it regains
        // it.
        monitor(isFocused);
    }

    /// <summary>
    /// Sets the monitoring active
    /// </summary>
    /// <param name="isNeedMonitoring">Is need monitoring.</param>
    public static void monitor(bool isNeedMonitoring)
    {
        AndroidJavaWrapper.Network.monitor(isNeedMonitoring);
    }
    /// <summary>
    /// Sets the name of the game object which receives callbacks from java
    /// </summary>
    /// <param name="gameObjectName">Game object name.</param>
    public static void setGameObjectName(string gameObjectName)
    {
        AndroidJavaWrapper.Network.setGameObjectName(gameObjectName);
    }

    /// <summary>
    /// Sets the log enabled.
    /// </summary>
    /// <param name="isEnable">Value.</param>
    public static void setLogEnabled(bool isEnable)
    {
        AndroidJavaWrapper.Network.setLogEnabled(isEnable);
    }

    /// <summary>
    /// Sets the show wait dialog callback
    /// </summary>
    /// <param name="methodName">Callback method name.</param>
    public static void setShowWaitDialogCallback(string methodName)
    {
        AndroidJavaWrapper.Network.setShowWaitDialogCallback(methodName);
    }

    /// <summary>
    /// Sets the change network state callback
    /// </summary>
    /// <param name="methodName">Callback method name.</param>
    public static void setChangeNetworkStateCallback(string methodName)
    {
        AndroidJavaWrapper.Network.setChangeNetworkStateCallback(methodName);
    }

    #endregion

    #region Callback methods

    /// <summary>
    /// The native plugin calls this by name with {"isShow": bool}, so the name must not change.
    /// </summary>
    private void OnShowWaitDialog(string json)
    {
        LitJson.JsonData jsonData = JsonExtention.getJsonData(json);
        bool isShow = JsonExtention.getObject<bool>(jsonData, "isShow");
        if (onShowWaitDialog != null)
        {
            onShowWaitDialog(isShow);
        }
    }

    /// <summary>
    /// Expects the string fields "state" and "networkTypeName" in the JSON; both are passed on as
    /// received.
    /// </summary>
    private void OnChangeNetworkState(string json)
    {
        LitJson.JsonData jsonData = JsonExtention.getJsonData(json);
        string newState = JsonExtention.getObject<string>(jsonData, "state");
        string networkTypeName = JsonExtention.getObject<string>(jsonData, "networkTypeName");
        if (onChangeNetworkState != null)
        {
            onChangeNetworkState(newState, networkTypeName);
        }
    }

    #endregion
}
