/*
 * Declares the native iOS entry points linked into the player binary ("__Internal") and wraps most
 * of them in static methods that call native code only when Config.Platform.iOS_Device is true.
 * Off device the wrappers do nothing or return fallbacks: string.Empty for the UDID and 0 for the
 * push state. Push-state changes flow the other way: RegisterStaticCallbacks hands
 * _OnPushStateChange to native code, which calls it back, and it forwards the result to
 * Parse.OnPushStateChanged.
 */
using UnityEngine;


using System.Runtime.InteropServices;

using AOT;

using Statistics;

public class IOSNative
{
    public delegate void GCLoginCallback(int iSucess, string errorMsg);
    public delegate void OperationSuccessCallback(int iSucess);
    /// <summary>
    /// The wrappers below add the iOS_Device check; the public extern declarations themselves have
    /// none.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("__Internal", EntryPoint = "_IOS_InitCallbackObjectName")] public static extern void _IOS_InitCallbackObjectName(string targetName);

    [System.Runtime.InteropServices.DllImport("__Internal", EntryPoint = "_IOS_LogStr")] public static extern void _IOS_LogStr(string logText);
    [System.Runtime.InteropServices.DllImport("__Internal", EntryPoint = "_INAP_RequestAllAviableItem")] public static extern void INAP_RequestAllAviableItem(string itemsJson);

    [System.Runtime.InteropServices.DllImport("__Internal", EntryPoint = "_CheckNetworkAviable")] public static extern string _CheckNetworkAviable(); 
    [System.Runtime.InteropServices.DllImport("__Internal", EntryPoint = "_ParseUpdate")] public static extern void _ParseUpdate(string lang, int heroId);
    [System.Runtime.InteropServices.DllImport("__Internal", EntryPoint = "_RegisterLocalPush")] public static extern void _RegisterLocalPush(int afterSecond, string key_msg);
    [System.Runtime.InteropServices.DllImport("__Internal", EntryPoint = "_GetPushState")] public static extern int _GetPushState();
    /// <summary>
    /// The callback type carries an int, and _OnPushStateChange treats only 1 as enabled.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("__Internal", EntryPoint = "_SubscribePushStateChanged")] public static extern void _SubscribePushStateChanged(OperationSuccessCallback callback);

    [System.Runtime.InteropServices.DllImport("__Internal", EntryPoint = "_IOS_GetDeviceUDID")] public static extern string _IOS_GetDeviceUDID();
    [System.Runtime.InteropServices.DllImport("__Internal", EntryPoint = "_IOS_GetInterfaceLocalization")] public static extern string _IOS_GetInterfaceLocalization();
    [System.Runtime.InteropServices.DllImport("__Internal", EntryPoint = "_IOS_GetAdvertisingIdentifier")] public static extern string _IOS_GetAdvertisingIdentifier();
    [System.Runtime.InteropServices.DllImport("__Internal", EntryPoint = "_IOS_GetIdentifierForVendor")] public static extern string _IOS_GetIdentifierForVendor();

    [System.Runtime.InteropServices.DllImport("__Internal", EntryPoint = "_IOS_GetNetworkType")] public static extern string _IOS_GetNetworkType();

    /// <summary>
    /// Возвращает device-id для Ios.
    /// Если запущен не на девайсе возвращает string.empty
    /// </summary>
    public static string IOS_GetDeviceUDID()
    {
        if (Config.Platform.iOS_Device)
        {
            return _IOS_GetDeviceUDID();            
        }

        return string.Empty;
    }

    [System.Runtime.InteropServices.DllImport("__Internal", EntryPoint = "_IOS_FlurrySetUserID")] public static extern void _IOS_FlurrySetUserID(string userId);
    [System.Runtime.InteropServices.DllImport("__Internal", EntryPoint = "_IOS_FlurrySetAge")] public static extern void _IOS_FlurrySetAge(int age);
    [System.Runtime.InteropServices.DllImport("__Internal", EntryPoint = "_IOS_FlurryLogEvent")] public static extern void _IOS_FlurryLogEvent(string evt, bool timed);
    [System.Runtime.InteropServices.DllImport("__Internal", EntryPoint = "_IOS_FlurryLogEventWithParams")] public static extern void _IOS_FlurryLogEventWithParams(string evt, string prms, bool timed);

    /// <summary>
    /// The target name is logged on every platform, but only a device passes it to native code.
    /// </summary>
    public static void InitCallbackObjectName (string targetName) {
        Log.i("InitCallbackObjectName: " + targetName);
        if (Config.Platform.iOS_Device) {
            _IOS_InitCallbackObjectName (targetName);
        }
    }

    /// <summary>
    /// Registers _OnPushStateChange with native code so push-state changes reach Parse;
    /// Platform.InitNativePlatform calls this on an iOS device.
    /// </summary>
    public static void RegisterStaticCallbacks () {
        if (Config.Platform.iOS_Device) {
            _SubscribePushStateChanged(_OnPushStateChange);
        }
    }

    /// <summary>
    /// MonoPInvokeCallback marks this static method so AOT builds generate an entry point that
    /// native code can call back into.
    /// </summary>
    [MonoPInvokeCallbackAttribute(typeof(IOSNative.OperationSuccessCallback))]
    private static void _OnPushStateChange (int value) {        
        Log.i("--> OnPushStateChange: value = " + value);
        // Only the value 1 counts as enabled; 0 or any other number is passed on as false.
        Parse.OnPushStateChanged(value == 1);
    }

    /// <summary>
    /// The argument order here is seconds first, then key, matching _RegisterLocalPush.
    /// </summary>
    public static void ParseRegisterLocalPush(int afterSecond, string key_msg) {
        if (Config.Platform.iOS_Device) {
            _RegisterLocalPush(afterSecond, key_msg);
        }
    }

    public static void ParseUpdate(string lang, int heroId) {
        if (Config.Platform.iOS_Device) {
            _ParseUpdate(lang, heroId);
        }
    }

    /// <summary>
    /// Off device this returns 0, which Parse.pushState casts to PS_UNDEFINED; on a device the
    /// native int is cast directly, so it has to follow Parse.PushState numbering.
    /// </summary>
    public static int GetPushState() {
        if (Config.Platform.iOS_Device) {
            return _GetPushState();
        }
        return 0;
    }

    /// <summary>
    /// Sets the user ID for the current user.
    /// </summary>
    /// <param name='userId'>
    /// User identifier.
    /// </param>
    public static void IOSFlurrySetUserID( string userId )
    {
        if (Config.Platform.iOS_Device) {
           _IOS_FlurrySetUserID(userId);
        }
    }

    /// <summary>
    /// Sets the user age.
    /// </summary>
    /// <param name='age'>
    /// Age.
    /// </param>
    public static void IOSFlurrySetAge( int age )
    {
        if (Config.Platform.iOS_Device) {
            _IOS_FlurrySetAge(age);
        }
    }

    public static void IOSFlurryLogEvent (string evt, bool timed)
    {
        if (Config.Platform.iOS_Device) {
            _IOS_FlurryLogEvent(evt, timed);
        }
    }

    /// <summary>
    /// The parameter list is sent as pars.ToString(), so its string form is the format native code
    /// receives.
    /// </summary>
    public static void IOSFlurryLogEvent (string evt, Statistics.FlurryStatistics.KeyValueTypedList pars, bool timed)
    {
        if (Config.Platform.iOS_Device) {
            _IOS_FlurryLogEventWithParams(evt, pars.ToString(), timed);
        }
    }
}
