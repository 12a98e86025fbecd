/*
 * Bridges game code to Android-side Java components through Unity's AndroidJavaClass and
 * AndroidJavaObject helpers and, where a Java method needs Object-typed arguments, raw JNI calls.
 * Nested classes group the calls for Facebook, Parse push, device tools, asset bundles, network
 * monitoring, app exit, Tapjoy, Flurry, Google billing and Google Play services. Each nested class
 * resolves its Java class or object handles once in its static constructor, which runs on first
 * use of that class, and its methods then forward their arguments to those handles by Java method
 * name. Every path is gated on Config.Platform.Android_Device: off device no Java handle is
 * created, void methods do nothing, and getters return String.Empty, null or false. Several
 * classes pass a scene object name and callback method names as plain strings to a Java-side
 * listener object rather than to the API object itself.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class AndroidJavaWrapper
{
    /// <summary>
    /// Current Unity activity, read once from UnityPlayer.currentActivity and left null off device.
    /// ParseSDK.setState and TapjoySDK.Init pass it to Java. Reading it from those nested classes
    /// runs this outer static constructor first if it has not already run.
    /// </summary>
    private static AndroidJavaObject unityInstance;

    /// <summary>
    /// The platform guard means the editor and other platforms never create Java handles, so every
    /// field here and in the nested classes stays null there.
    /// </summary>
    static AndroidJavaWrapper()
    {
        if (Config.Platform.Android_Device)
        {
            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            unityInstance = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        }
    }

    /// <summary>
    /// Wraps two Java objects reached through a static observer class: an API object that performs
    /// login, logout, posts and requests, and an event listener obtained from that API object. The
    /// scene object name and callback setters go to the listener. Actions, getAccessToken and
    /// setLogEnabled go to the API object.
    /// </summary>
    public class Facebook
    {
        /// <summary>
        /// observer is a class handle used for static calls; facebookApi and eventListener are
        /// instances fetched once and reused by every method below.
        /// </summary>
        private static AndroidJavaClass observer;
        private static AndroidJavaObject facebookApi;
        private static AndroidJavaObject eventListener;

        /// <summary>
        /// Order matters: the listener is requested from facebookApi, so facebookApi must be
        /// assigned first. If either Java getter returns null, later calls through that field throw
        /// NullReferenceException.
        /// </summary>
        static Facebook()
        {
            if (Config.Platform.Android_Device)
            {
                observer = new AndroidJavaClass("com.teltavik.facebook.ActivityObserver");

                facebookApi = observer.CallStatic<AndroidJavaObject>("getFacebookApi");
                eventListener = facebookApi.Call<AndroidJavaObject>("getEventListener");
            }
        }

        /// <summary>
        /// Like the set*Callback methods below, this only passes a string to the Java listener;
        /// nothing in Unity is invoked here.
        /// </summary>
        public static void setGameObjectName(String gameObjectName)
        {
            if (Config.Platform.Android_Device)
                eventListener.Call("setGameObjectName", gameObjectName);
        }

        /// <summary>
        /// Each callback setter forwards a single method name string under the Java method of the
        /// same name; the wrapper does not check that the name exists in Unity.
        /// </summary>
        public static void setLoginCallback(String methodName)
        {
            if (Config.Platform.Android_Device)
                eventListener.Call("setLoginCallback", methodName);
        }

        public static void setLogoutCallback(String methodName)
        {
            if (Config.Platform.Android_Device)
                eventListener.Call("setLogoutCallback", methodName);
        }

        public static void setPostCallback(String methodName)
        {
            if (Config.Platform.Android_Device)
                eventListener.Call("setPostCallback", methodName);
        }

        public static void setMeDataCallback(String methodName)
        {
            if (Config.Platform.Android_Device)
                eventListener.Call("setMeDataCallback", methodName);
        }

        public static void setFriendRequestCallback(String methodName)
        {
            if (Config.Platform.Android_Device)
                eventListener.Call("setFriendRequestCallback", methodName);
        }

        public static void setAppRequestCallback(String methodName)
        {
            if (Config.Platform.Android_Device)
                eventListener.Call("setAppRequestCallback", methodName);
        }

        /// <summary>
        /// Goes to the API object, not the listener, unlike the callback setters above.
        /// </summary>
        public static void setLogEnabled(bool isEnable)
        {
            if (Config.Platform.Android_Device)
                facebookApi.Call("setLogEnabled", isEnable);
        }

        public static void login()
        {
            if (Config.Platform.Android_Device)
                facebookApi.Call("login");
        }

        public static void logout()
        {
            if (Config.Platform.Android_Device)
                facebookApi.Call("logout");
        }

        public static void requestMeData()
        {
            if (Config.Platform.Android_Device)
                facebookApi.Call("requestMeData");
        }

        public static void friendRequest()
        {
            if (Config.Platform.Android_Device)
                facebookApi.Call("friendRequest");
        }

        /// <summary>
        /// The five strings are forwarded positionally, so the Java post method must accept five
        /// arguments in exactly this order.
        /// </summary>
        public static void post(String name, String caption, String description, String link, String picture)
        {
            if (Config.Platform.Android_Device)
                facebookApi.Call("post", name, caption, description, link, picture);
        }

        /// <summary>
        /// Full form of the request; the shorter overloads below end up here.
        /// </summary>
        public static void appRequest(String to, String title, String message, String data, String filters)
        {
            if (Config.Platform.Android_Device)
                facebookApi.Call("appRequest", to, title, message, data, filters);
        }

        /// <summary>
        /// Forwards null for filters, so all three overloads reach the same five-argument Java
        /// method.
        /// </summary>
        public static void appRequest(String to, String title, String message, String data)
        {
            appRequest(to, title, message, data, null);
        }

        /// <summary>
        /// Forwards null for both data and filters.
        /// </summary>
        public static void appRequest(String to, String title, String message)
        {
            appRequest(to, title, message, null, null);
        }

        /// <summary>
        /// Uses a static call on the observer class rather than the API instance. Off device it
        /// returns String.Empty, not null, so callers that test for null will not catch that case.
        /// </summary>
        public static String getRequestUrl()
        {
            if (Config.Platform.Android_Device)
                return observer.CallStatic<String>("getRequestUrl");
            return String.Empty;
        }

        /// <summary>
        /// Same off-device result as getRequestUrl: an empty string.
        /// </summary>
        public static String getAccessToken()
        {
            if (Config.Platform.Android_Device)
                return facebookApi.Call<String>("getAccessToken");
            return String.Empty;
        }

    }

    /// <summary>
    /// Talks to a static push manager class for subscription and local notifications, and to the
    /// current Parse installation object, fetched once, whose fields update() writes through raw
    /// JNI.
    /// </summary>
    public class ParseSDK
    {
        private static AndroidJavaClass pushManager;
        private static AndroidJavaObject installation;

        /// <summary>
        /// installation is captured once here, so every update() writes to the same Java
        /// installation object for the life of the process.
        /// </summary>
        static ParseSDK()
        {
            if (Config.Platform.Android_Device)
            {
                pushManager = new AndroidJavaClass("com.teltavik.parse.PushManager");
                AndroidJavaClass parseInstallation = new AndroidJavaClass("com.parse.ParseInstallation");
                installation = parseInstallation.CallStatic<AndroidJavaObject>("getCurrentInstallation");
            }
        }

        public static void setLogEnabled(bool value)
        {
            if (Config.Platform.Android_Device)
                pushManager.CallStatic("setLogEnabled", value);
        }

        /// <summary>
        /// Passes the shared activity handle along with the flag, so this call depends on the outer
        /// static constructor having set unityInstance.
        /// </summary>
        public static void setState(bool value)
        {
            if (Config.Platform.Android_Device)
                pushManager.CallStatic("setState", unityInstance, value);
        }

        /// <summary>
        /// Three subscribe forms: no argument, a class name given as a string, or a Java class
        /// handle. Which one Java receives is decided by the C# overload chosen at the call site.
        /// </summary>
        public static void subscribe()
        {
            if (Config.Platform.Android_Device)
                pushManager.CallStatic("subscribe");
        }

        public static void subscribe(String fullyQualifiedClassName)
        {
            if (Config.Platform.Android_Device)
                pushManager.CallStatic("subscribe", fullyQualifiedClassName);
        }

        public static void subscribe(AndroidJavaClass clazz)
        {
            if (Config.Platform.Android_Device)
                pushManager.CallStatic("subscribe", clazz);
        }

        public static void unsubscribe()
        {
            if (Config.Platform.Android_Device)
                pushManager.CallStatic("unsubscribe");
        }

        /// <summary>
        /// Writes each dictionary entry onto the installation object and then saves it. A null
        /// dictionary, or running off device, skips everything, including the save.
        /// </summary>
        public static void update(Dictionary<String, object> args)
        {
            if (Config.Platform.Android_Device && args != null)
            {
                // Looks up put(String, Object) once per call by explicit signature, so each value
                // is passed as a plain Object reference whatever its runtime type.
                IntPtr method_put = AndroidJNIHelper.GetMethodID(installation.GetRawClass(), "put", "(Ljava/lang/String;Ljava/lang/Object;)V");
                foreach (KeyValuePair<String, object> pair in args)
                {
                    // Maps each C# primitive to its Java wrapper class. For example, an Int32
                    // value 5 becomes new java.lang.Integer(5), and a bool becomes
                    // java.lang.Boolean. The checks match the exact boxed type, so unsigned types,
                    // decimal and everything else, including strings and AndroidJavaObject values,
                    // fall to the last branch and are passed unchanged for CreateJNIArgArray to
                    // convert.
                    object obj;
                    //Handle java default known objects...
                    if (pair.Value is Byte)
                        obj = new AndroidJavaObject("java.lang.Byte", pair.Value);
                    else if (pair.Value is Int16)
                        obj = new AndroidJavaObject("java.lang.Short", pair.Value);
                    else if (pair.Value is Int32)
                        obj = new AndroidJavaObject("java.lang.Integer", pair.Value);
                    else if (pair.Value is Int64)
                        obj = new AndroidJavaObject("java.lang.Long", pair.Value);
                    else if (pair.Value is Single)
                        obj = new AndroidJavaObject("java.lang.Float", pair.Value);
                    else if (pair.Value is Double)
                        obj = new AndroidJavaObject("java.lang.Double", pair.Value);
                    else if (pair.Value is Char)
                        obj = new AndroidJavaObject("java.lang.Character", pair.Value);
                    else if (pair.Value is Boolean)
                        obj = new AndroidJavaObject("java.lang.Boolean", pair.Value);
                    else
                        obj = pair.Value;

                    // CreateJNIArgArray turns one object into a jvalue. Only its l field, the
                    // object reference, is kept, which builds the two-element argument list (key,
                    // then value) that the put signature expects.
                    jvalue[] method_put_params = new jvalue[] { new jvalue() { l = AndroidJNIHelper.CreateJNIArgArray(new object[] { pair.Key })[0].l }, new jvalue() { l = AndroidJNIHelper.CreateJNIArgArray(new object[] { obj })[0].l } };
                    // Each pair is written in dictionary enumeration order. Java put returns void,
                    // hence CallVoidMethod.
                    AndroidJNI.CallVoidMethod(installation.GetRawObject(), method_put, method_put_params);
                }
                // Runs once after all puts, even when the dictionary is empty, so an empty update
                // still triggers saveEventually. The returned Java object is not used.
                installation.Call<AndroidJavaObject>("saveEventually");
            }
        }

        /// <summary>
        /// Sends no localization arguments: the full overload then passes a null list to Java.
        /// </summary>
        public static void registerLocalPush(String localizeKey, int time)
        {
            registerLocalPush(localizeKey, null, time);
        }

        /// <summary>
        /// Builds a java.util.ArrayList only when locArgs is non-null. An empty ArrayList therefore
        /// arrives as an empty Java list, unlike the null sent when locArgs is null.
        /// </summary>
        public static void registerLocalPush(String localizeKey, ArrayList locArgs, int time)
        {
            if (Config.Platform.Android_Device)
            {
                AndroidJavaObject list = null;
                if (locArgs != null)
                {
                    list = new AndroidJavaObject("java.util.ArrayList");
                    IntPtr method_add = AndroidJNIHelper.GetMethodID(list.GetRawClass(), "add", "(Ljava/lang/Object;)Z");
                    // The foreach casts each element to String, so locArgs must hold only strings.
                    // Any other element type throws InvalidCastException before the Java call is
                    // made.
                    foreach (String s in locArgs)
                    {
                        jvalue[] method_add_params = new jvalue[] { new jvalue() { l = AndroidJNIHelper.CreateJNIArgArray(new object[] { s })[0].l } };
                        // ArrayList.add returns a Java boolean, hence CallBooleanMethod; the
                        // result is ignored.
                        AndroidJNI.CallBooleanMethod(list.GetRawObject(), method_add, method_add_params);
                    }
                }
                // localizeKey and time are passed through unchanged; what time measures is decided
                // on the Java side.
                pushManager.CallStatic("registerLocalPush", localizeKey, list, time);

                // The log treats a positive time as scheduling or rescheduling and zero or a
                // negative value as cancellation. For example, time 0 logs the CANCELLED message.
                // The Java call above is identical in both cases; only the log wording differs.
                if (time > 0)
                {
                    Log.d("ANDROID DELAYED PUSH STARTED / UPDATED, PushType = " + localizeKey + " Time = " + time);
                }
                else
                {
                    Log.d("ANDROID DELAYED PUSH " + localizeKey + " CANCELLED");
                }
            }
        }

        public static void cancelAll()
        {
            if (Config.Platform.Android_Device)
                pushManager.CallStatic("cancelAll");
        }
    }

    /// <summary>
    /// Static Java helper classes for memory use, the account list, device identifiers and the
    /// install referrer, plus the default Java locale captured at class initialization.
    /// </summary>
    public class Tools
    {
        private static AndroidJavaClass memoryUseInfo;
        private static AndroidJavaClass gmailAccountsInfo;
        private static AndroidJavaClass marketingIdProvider;
        private static AndroidJavaClass installReferrerReceiver;

        /// <summary>
        /// locale comes from Locale.getDefault() once, in the static constructor, and getLocale
        /// caches its string form on first call. A later change of the device default locale is
        /// therefore not seen while the process runs.
        /// </summary>
        private static AndroidJavaObject locale;
        private static String localeStr;

        static Tools()
        {
            if (Config.Platform.Android_Device)
            {
                memoryUseInfo = new AndroidJavaClass("com.teltavik.tools.MemoryUseInfo");
                gmailAccountsInfo = new AndroidJavaClass("com.teltavik.tools.GMailAccountsInfo");
                marketingIdProvider = new AndroidJavaClass("com.teltavik.tools.MarketingIdProvider");
                installReferrerReceiver =  new AndroidJavaClass("com.teltavik.tools.InstallReferrerReceiver");

                AndroidJavaClass _locale = new AndroidJavaClass("java.util.Locale");
                locale = _locale.CallStatic<AndroidJavaObject>("getDefault");
            }
        }

        /// <summary>
        /// Returns the Java string as given; null off device.
        /// </summary>
        public static String getMemoryInfo()
        {
            if (Config.Platform.Android_Device)
                return memoryUseInfo.CallStatic<String>("get");
            return null;
        }

        /// <summary>
        /// Expects the Java helper to return JSON holding an emails array and an errorMsg string.
        /// It returns null off device, when the helper returns null, or when errorMsg is non-empty
        /// (which is logged as an error). Otherwise it returns a new array with one entry per
        /// element in the same order, so an emails array of two strings gives a String[2].
        /// </summary>
        public static String[] getGoogleAccounts()
        {
            if (Config.Platform.Android_Device)
            {
                String json = gmailAccountsInfo.CallStatic<String>("getAccounts");
                if (json != null)
                {
                    LitJson.JsonData jsData = JsonExtention.getJsonData(json);
                    LitJson.JsonData emails = JsonExtention.getObject<LitJson.JsonData>(jsData, "emails");
                    String errorMsg = JsonExtention.getObject<String>(jsData, "errorMsg");
                    // The error check runs before emails is read, so a response that carries an
                    // error never reaches the array copy.
                    if (!String.IsNullOrEmpty(errorMsg))
                    {
                        Log.e(errorMsg);
                        return null;
                    }
                    String[] result = new String[emails.Count];

                    for (int i = 0; i < emails.Count; ++i)
                    {
                        result[i] = emails[i].ToString();
                    }
                    return result;
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// The identifier getters return whatever the Java provider returns, possibly null, and
        /// null off device. Nothing is cached, so each call crosses into Java.
        /// </summary>
        public static String getAndroidId()
        {
            if (Config.Platform.Android_Device)
                return marketingIdProvider.CallStatic<String>("getAndroidId");
            return null;
        }
    
        public static String getImei()
        {
            if (Config.Platform.Android_Device)
                return marketingIdProvider.CallStatic<String>("getImei");
            return null;
        }

        public static String getImeiMD5()
        {
            if (Config.Platform.Android_Device)
                return marketingIdProvider.CallStatic<String>("getImeiMD5");
            return null;
        }

        public static String getGoogleReferrer()
        {
            if (Config.Platform.Android_Device)
                return installReferrerReceiver.CallStatic<String>("getReferrer");
            return null;
        }

        /// <summary>
        /// Converts the locale captured at init to a string only on the first call; later calls
        /// return the cached string.
        /// </summary>
        public static String getLocale()
        {
            if (Config.Platform.Android_Device)
            {
                if (localeStr == null)
                    localeStr = locale.Call<String>("toString");
                return localeStr;
            }
            return null;
        }
    }

    /// <summary>
    /// A static manager class performs unpacking and progress display. A callback object fetched
    /// from it at init receives the scene object name and the method name for the received-path
    /// result.
    /// </summary>
    public class BundlesManager
    {
        private static AndroidJavaClass bundlesManager;
        private static AndroidJavaObject bundlesManagerCallback;

        static BundlesManager()
        {
            if (Config.Platform.Android_Device)
            {
                // The callback object is requested from the manager class, so the class handle
                // must be created first.
                bundlesManager = new AndroidJavaClass("com.teltavik.tools.AssetBundlesManager");
                bundlesManagerCallback = bundlesManager.CallStatic<AndroidJavaObject>("getAmbCallback");
            }
        }

        public static void setLogEnabled(bool isEnable)
        {
            if (Config.Platform.Android_Device)
                bundlesManager.CallStatic("setLogEnabled", isEnable);
        }

        public static void setGameObjectName(String gameObjectName)
        {
            if (Config.Platform.Android_Device)
                bundlesManagerCallback.Call("setGameObjectName", gameObjectName);
        }

        public static void setAssetBundlesPathReceivedCallback(String methodName)
        {
            if (Config.Platform.Android_Device)
                bundlesManagerCallback.Call("setAssetBundlesPathReceivedCallback", methodName);
        }

        /// <summary>
        /// The wrapper name differs from the Java method it calls, unpackBundles.
        /// </summary>
        public static void unpack()
        {
            if (Config.Platform.Android_Device)
                bundlesManager.CallStatic("unpackBundles");
        }
        public static void showProgress()
        {
            if (Config.Platform.Android_Device)
                bundlesManager.CallStatic("showProgress");
        }
    }

    /// <summary>
    /// Same layout as BundlesManager: a static connection manager class plus a callback object
    /// fetched from it once, which receives the scene object name and callback method names.
    /// </summary>
    public class Network
    {
        private static AndroidJavaClass networkManager;
        private static AndroidJavaObject networkManagerCallback;

        static Network()
        {
            if (Config.Platform.Android_Device)
            {
                networkManager = new AndroidJavaClass("com.teltavik.tools.ConnectManager");
                networkManagerCallback = networkManager.CallStatic<AndroidJavaObject>("getCMCallback");
            }
        }

        public static void setLogEnabled(bool isEnable)
        {
            if (Config.Platform.Android_Device)
                networkManager.CallStatic("setLogEnabled", isEnable);
        }

        /// <summary>
        /// Maps to the Java method monitorNetwork; the flag is forwarded as is to turn monitoring
        /// on or off.
        /// </summary>
        public static void monitor(bool isNeedMonitor)
        {
            if (Config.Platform.Android_Device)
                networkManager.CallStatic("monitorNetwork", isNeedMonitor);
        }


        public static void setGameObjectName(String gameObjectName)
        {
            if (Config.Platform.Android_Device)
                networkManagerCallback.Call("setGameObjectName", gameObjectName);
        }

        public static void setShowWaitDialogCallback(String methodName)
        {
            if (Config.Platform.Android_Device)
                networkManagerCallback.Call("setShowWaitDialogCallback", methodName);
        }

        public static void setChangeNetworkStateCallback(String methodName)
        {
            if (Config.Platform.Android_Device)
                networkManagerCallback.Call("setChangeNetworkStateCallback", methodName);
        }

        /// <summary>
        /// Port is an Int32, so it reaches Java as an int argument next to the host string.
        /// </summary>
        public static void setHostAndPort(String Host, Int32 Port)
        {
            if (Config.Platform.Android_Device)
                networkManager.CallStatic("setHostAndPort", Host, Port);
        }
    }

    /// <summary>
    /// Looks up the Java class on each call instead of caching it. Off device the method does
    /// nothing.
    /// </summary>
    public class GameApp
    {
        public static void Quit()
        {
            if (Config.Platform.Android_Device)
            {
                AndroidJavaClass jc = new AndroidJavaClass("com.teltavik.tools.GameApp");
                jc.CallStatic("quit");
            }
        }
    }

    /// <summary>
    /// Both methods are coroutines. Each yields once before doing any work, so when started through
    /// StartCoroutine the Java call happens on a later frame. Calling a method without iterating
    /// the returned enumerator runs nothing at all.
    /// </summary>
    public class TapjoySDK

    {
        public static IEnumerator Init(string appId, string secretKey)
        {
            yield return null;
            if (Config.Platform.Android_Device)
            {

                // Passes the shared activity handle together with the app id and secret key.
                AndroidJavaClass jc = new AndroidJavaClass("com.tapjoy.TapjoyConnect");
                jc.CallStatic("requestTapjoyConnect", unityInstance, appId, secretKey);
            }
        }

        public static IEnumerator TutorialComplete()
        {
            yield return null;
            if (Config.Platform.Android_Device)
            {
                // Uses the connect instance that the Java class returns from its static getter
                // rather than one kept in this wrapper.
                AndroidJavaClass jc = new AndroidJavaClass("com.tapjoy.TapjoyConnect");
                AndroidJavaObject TJinst = jc.CallStatic<AndroidJavaObject>("getTapjoyConnectInstance");
                TJinst.Call("actionComplete", "YOUR_TAPJOY_ACTION_ID");
            }
        }

    }

    /// <summary>
    /// Holds only a class handle; every Flurry call is static.
    /// </summary>
    public class FlurrySDK
    {
        private static AndroidJavaClass flurryAgent;

        static FlurrySDK()
        {
            if (Config.Platform.Android_Device)
            {
                flurryAgent = new AndroidJavaClass("com.flurry.android.FlurryAgent");
            }
        }

        public static void setUserID(String userId)
        {
            if (Config.Platform.Android_Device)
                flurryAgent.CallStatic("setUserID", userId);
        }

        public static void setAge(int age)
        {
            if (Config.Platform.Android_Device)
                flurryAgent.CallStatic("setAge", age);
        }

        /// <summary>
        /// Logs an event without parameters; timed is forwarded as a Java boolean.
        /// </summary>
        public static void logEvent(String eventId, bool timed)
        {
            if (Config.Platform.Android_Device)
                flurryAgent.CallStatic("logEvent", eventId, timed);
        }

        /// <summary>
        /// parameters must be non-null on device: a foreach over null throws NullReferenceException
        /// before logEvent is reached.
        /// </summary>
        public static void logEvent(String eventId, Dictionary<String, String> parameters, bool timed)
        {
            if (Config.Platform.Android_Device)
            {
                // The HashMap and each key and value wrapper sit in using blocks, so their Java
                // references are released after use. The map is still alive for the logEvent call
                // because that call is inside its using block.
                using (AndroidJavaObject map = new AndroidJavaObject("java.util.HashMap"))
                {
                    // HashMap.put returns the previous value, so the signature ends in
                    // Ljava/lang/Object; and the call must use CallObjectMethod. That return value
                    // is ignored.
                    IntPtr method_put = AndroidJNIHelper.GetMethodID(map.GetRawClass(), "put", "(Ljava/lang/Object;Ljava/lang/Object;)Ljava/lang/Object;");
                    foreach (KeyValuePair<String, String> item in parameters)
                    {

                        // Keys and values are wrapped explicitly as java.lang.String objects
                        // before CreateJNIArgArray takes their references.
                        using (AndroidJavaObject objK = new AndroidJavaObject("java.lang.String", item.Key))
                        {
                            using (AndroidJavaObject objV = new AndroidJavaObject("java.lang.String", item.Value))
                            {
                                jvalue[] method_put_params = new jvalue[] { new jvalue() { l = AndroidJNIHelper.CreateJNIArgArray(new object[] { objK })[0].l }, new jvalue() { l = AndroidJNIHelper.CreateJNIArgArray(new object[] { objV })[0].l } };
                                AndroidJNI.CallObjectMethod(map.GetRawObject(), method_put, method_put_params);
                            }
                        }
                    }
                    // Passes the filled map with the event id and the timed flag, choosing the
                    // Java overload that takes parameters.
                    flurryAgent.CallStatic("logEvent", eventId, map, timed);
                }
            }
        }

    }

    /// <summary>
    /// billingManager is obtained from a static observer class, and billingCallback from the
    /// manager. Only setGameObjectName goes to the callback object. Every set*Callback method here
    /// goes to billingManager itself, unlike the Facebook and Play services wrappers.
    /// </summary>
    public class GoogleBilling
    {
        private static AndroidJavaObject billingManager;
        private static AndroidJavaObject billingCallback;

        static GoogleBilling()
        {
            if (Config.Platform.Android_Device)
            {
                // Order matters: billingCallback is requested from billingManager, so the manager
                // must be fetched first.
                AndroidJavaClass observer = new AndroidJavaClass("com.teltavik.google.billing.ActivityObserver");
                billingManager = observer.CallStatic<AndroidJavaObject>("getBillingManager");
                billingCallback = billingManager.Call<AndroidJavaObject>("getBillingCallback");
            }
        }

        public static void setLogEnabled(bool isEnable)
        {
            if (Config.Platform.Android_Device)
                billingManager.Call("setLogEnabled", isEnable);
        }

        public static void setGameObjectName(String gameObjectName)
        {
            if (Config.Platform.Android_Device)
                billingCallback.Call("setGameObjectName", gameObjectName);
        }

        public static void setBillingSupportedCallback(String methodName)
        {
            if (Config.Platform.Android_Device)
                billingManager.Call("setBillingSupportedCallback", methodName);
        }

        public static void setIabServiceDisconnectedCallback(String methodName)
        {
            if (Config.Platform.Android_Device)
                billingManager.Call("setIabServiceDisconnectedCallback", methodName);
        }

        public static void setInventoryReceivedCallback(String methodName)
        {
            if (Config.Platform.Android_Device)
                billingManager.Call("setInventoryReceivedCallback", methodName);
        }

        public static void setPurchaseFinishedCallback(String methodName)
        {
            if (Config.Platform.Android_Device)
                billingManager.Call("setPurchaseFinishedCallback", methodName);
        }

        public static void setConsumingFinishedCallback(String methodName)
        {
            if (Config.Platform.Android_Device)
                billingManager.Call("setConsumingFinishedCallback", methodName);
        }

        public static void setConsumingFinishedArrayCallback(String methodName)
        {
            if (Config.Platform.Android_Device)
                billingManager.Call("setConsumingFinishedArrayCallback", methodName);
        }

        public static void checkBillingSupported()
        {
            if (Config.Platform.Android_Device)
                billingManager.Call("checkBillingSupported");
        }

        public static void queryInventory()
        {
            if (Config.Platform.Android_Device)
                billingManager.Call("queryInventory");
        }

        /// <summary>
        /// sku and developerPayload are forwarded unchanged; any check of the payload is left to
        /// the Java side.
        /// </summary>
        public static void launchPurchaseFlow(String sku, String developerPayload)
        {
            if (Config.Platform.Android_Device)
                billingManager.Call("launchPurchaseFlow", sku, developerPayload);
        }

        /// <summary>
        /// Returns the Java string as given, or null off device; its format is decided on the Java
        /// side.
        /// </summary>
        public static String getSkuDetails(String sku)
        {
            if (Config.Platform.Android_Device)
                return billingManager.Call<String>("getSkuDetails", sku);
            return null;
        }

        public static String getPurchaseCheck(String purchaseToken)
        {
            if (Config.Platform.Android_Device)
                return billingManager.Call<String>("getPurchaseCheck", purchaseToken);
            return null;
        }
        public static void consumePurchase(String token)
        {
            if (Config.Platform.Android_Device)
                billingManager.Call("consumePurchase", token);
        }

        /// <summary>
        /// Takes the tokens as a single String, not an array; how they are combined is decided on
        /// the Java side.
        /// </summary>
        public static void consumePurchaseArray(String tokens)
        {
            if (Config.Platform.Android_Device)
                billingManager.Call("consumePurchaseArray", tokens);
        }
    }

    /// <summary>
    /// Caches the Java Play services object and its event listener at class init. Actions, state
    /// queries, sharing, achievements and leaderboards go to the services object, while
    /// setGameObjectName and the set*Callback methods go to the cached listener.
    /// </summary>
    public class GooglePlayServices
    {
        private static AndroidJavaClass gmsActivityObserver;
        private static AndroidJavaObject googlePlayServices;
        private static AndroidJavaObject eventListener;

        /// <summary>
        /// Order matters: getEventListener reads googlePlayServices, so it must run after that
        /// field is assigned. Swapping the two lines would call through a null field.
        /// </summary>
        static GooglePlayServices()
        {
            if (Config.Platform.Android_Device)
            {
                gmsActivityObserver = new AndroidJavaClass("com.teltavik.google.gms.ActivityObserver");

                googlePlayServices = getGooglePlayServices();
                eventListener = getEventListener();
            }
        }

        /// <summary>
        /// Asks the observer again on every call instead of returning the cached field, so it
        /// yields whatever object the Java side holds at that moment.
        /// </summary>
        public static AndroidJavaObject getGooglePlayServices()
        {
            if (Config.Platform.Android_Device)
                return gmsActivityObserver.CallStatic<AndroidJavaObject>("getGooglePlayServices");
            return null;
        }

        /// <summary>
        /// A static call on the observer class, independent of the cached services object.
        /// </summary>
        public static String getDeepLinkId()
        {
            if (Config.Platform.Android_Device)
                return gmsActivityObserver.CallStatic<String>("getDeepLinkId");
            return null;
        }

        public static AndroidJavaObject getApiClient()
        {
            if (Config.Platform.Android_Device)
                return googlePlayServices.Call<AndroidJavaObject>("getApiClient");
            return null;
        }

        /// <summary>
        /// Also queried fresh on every call. The eventListener field receives its value only once,
        /// at init.
        /// </summary>
        public static AndroidJavaObject getEventListener()
        {
            if (Config.Platform.Android_Device)
                return googlePlayServices.Call<AndroidJavaObject>("getEventListener");
            return null;
        }

        public static AndroidJavaObject getPlayerImage()
        {
            if (Config.Platform.Android_Device)
                return googlePlayServices.Call<AndroidJavaObject>("getPlayerImage");
            return null;
        }

        public static void setLogEnabled(bool enabled)
        {
            if (Config.Platform.Android_Device)
                googlePlayServices.Call("setLogEnabled", enabled);
        }

        public static void setActivity(AndroidJavaObject activity)
        {
            if (Config.Platform.Android_Device)
                googlePlayServices.Call("setActivity", activity);
        }

        /// <summary>
        /// Changes the listener on the Java object only. The eventListener field used by the
        /// callback setters below keeps the one cached at init.
        /// </summary>
        public static void setEventListener(AndroidJavaObject listener)
        {
            if (Config.Platform.Android_Device)
                googlePlayServices.Call("setEventListener", listener);
        }

        /// <summary>
        /// The bool queries return false off device, so callers there always see a state that is
        /// neither connected nor requested.
        /// </summary>
        public static bool isConnected()
        {
            if (Config.Platform.Android_Device)
                return googlePlayServices.Call<bool>("isConnected");
            return false;
        }

        public static bool isConnecting()
        {
            if (Config.Platform.Android_Device)
                return googlePlayServices.Call<bool>("isConnecting");
            return false;
        }

        public static bool gamesRequested()
        {
            if (Config.Platform.Android_Device)
                return googlePlayServices.Call<bool>("gamesRequested");
            return false;
        }

        public static bool plusRequested()
        {
            if (Config.Platform.Android_Device)
                return googlePlayServices.Call<bool>("plusRequested");
            return false;
        }

        public static bool appstateRequested()
        {
            if (Config.Platform.Android_Device)
                return googlePlayServices.Call<bool>("appstateRequested");
            return false;
        }

        public static void gamesSignIn()
        {
            if (Config.Platform.Android_Device)
                googlePlayServices.Call("gamesSignIn");
        }

        public static void plusSignIn()
        {
            if (Config.Platform.Android_Device)
                googlePlayServices.Call("plusSignIn");
        }

        public static void appstateSignIn()
        {
            if (Config.Platform.Android_Device)
                googlePlayServices.Call("appstateSignIn");
        }

        /// <summary>
        /// signIn and signOut forward an int clients value as a Java int; its meaning is defined on
        /// the Java side.
        /// </summary>
        public static void signIn(int clients)
        {
            if (Config.Platform.Android_Device)
                googlePlayServices.Call("signIn", clients);
        }

        public static void gamesSignOut()
        {
            if (Config.Platform.Android_Device)
                googlePlayServices.Call("gamesSignOut");
        }

        public static void plusSignOut()
        {
            if (Config.Platform.Android_Device)
                googlePlayServices.Call("plusSignOut");
        }

        public static void appstateSignOut()
        {
            if (Config.Platform.Android_Device)
                googlePlayServices.Call("appstateSignOut");
        }

        public static void signOut(int clients)
        {
            if (Config.Platform.Android_Device)
                googlePlayServices.Call("signOut", clients);
        }

        public static void plusRevokeAccess()
        {
            if (Config.Platform.Android_Device)
                googlePlayServices.Call("plusRevokeAccess");
        }

        /// <summary>
        /// Three plusShare overloads reach Java with six, seven or eight arguments. The longest
        /// adds needShortUrl before the recipient, so argument order must match the Java overload
        /// exactly.
        /// </summary>
        public static void plusShare(String name, String description, String text, String link, String image, String marketingData)
        {
            if (Config.Platform.Android_Device)
                googlePlayServices.Call("plusShare", name, description, text, link, image, marketingData);
        }
        
        public static void plusShare(String name, String description, String text, String link, String image, String marketingData, String to)
        {
            if (Config.Platform.Android_Device)
                googlePlayServices.Call("plusShare", name, description, text, link, image, marketingData, to);
        }

        public static void plusShare(String name, String description, String text, String link, String image, String marketingData, Boolean needShortUrl, String to)
        {
            if (Config.Platform.Android_Device)
                googlePlayServices.Call("plusShare", name, description, text, link, image, marketingData, needShortUrl, to);
        }

        public static void plusLoadMePerson()
        {
            if (Config.Platform.Android_Device)
                googlePlayServices.Call("plusLoadMePerson");
        }

        public static void plusLoadFriends()
        {
            if (Config.Platform.Android_Device)
                googlePlayServices.Call("plusLoadFriends");
        }

        public static void gamesLoadPlayer()
        {
            if (Config.Platform.Android_Device)
                googlePlayServices.Call("gamesLoadPlayer");
        }

        public static void gamesLoadPlayerImage()
        {
            if (Config.Platform.Android_Device)
                googlePlayServices.Call("gamesLoadPlayerImage");
        }

        public static void gamesAchievementsShow()
        {
            if (Config.Platform.Android_Device)
                googlePlayServices.Call("gamesAchievementsShow");
        }

        /// <summary>
        /// Step counts go as Java ints; immediate is forwarded unchanged to the Java side.
        /// </summary>
        public static void gamesAchievementIncrement(String achievementId, int numSteps, bool immediate)
        {
            if (Config.Platform.Android_Device)
                googlePlayServices.Call("gamesAchievementIncrement", achievementId, numSteps, immediate);
        }

        public static void gamesAchievementUnlock(String achievementId, bool immediate)
        {
            if (Config.Platform.Android_Device)
                googlePlayServices.Call("gamesAchievementUnlock", achievementId, immediate);
        }

        public static void gamesAchievementReveal(String achievementId, bool immediate)
        {
            if (Config.Platform.Android_Device)
                googlePlayServices.Call("gamesAchievementReveal", achievementId, immediate);
        }

        public static void gamesAchievementSetSteps(String achievementId, int steps, bool immediate)
        {
            if (Config.Platform.Android_Device)
                googlePlayServices.Call("gamesAchievementSetSteps", achievementId, steps, immediate);
        }

        public static void gamesLeaderboardsShow()
        {
            if (Config.Platform.Android_Device)
                googlePlayServices.Call("gamesLeaderboardsShow");
        }

        public static void gamesLeaderboardShow(String leaderboardId)
        {
            if (Config.Platform.Android_Device)
                googlePlayServices.Call("gamesLeaderboardShow", leaderboardId);
        }

        /// <summary>
        /// score is a long, so it reaches Java as a long argument.
        /// </summary>
        public static void gamesLeaderboardScoreSubmit(String leaderboardId, long score)
        {
            if (Config.Platform.Android_Device)
                googlePlayServices.Call("gamesLeaderboardScoreSubmit", leaderboardId, score);
        }

        /// <summary>
        /// Goes to the listener cached at init, not to the services object.
        /// </summary>
        public static void setGameObjectName(String gameObjectName)
        {
            if (Config.Platform.Android_Device)
                eventListener.Call("setGameObjectName", gameObjectName);
        }

        /// <summary>
        /// Unlike the callback setters in the other wrappers, these return whatever the Java setter
        /// returns, as an AndroidJavaObject, and null off device. Callers may ignore the result.
        /// </summary>
        public static AndroidJavaObject setConnectCallback(String methodName)
        {
            if (Config.Platform.Android_Device)
                return eventListener.Call<AndroidJavaObject>("setConnectCallback", methodName);
            return null;
            
        }

        public static AndroidJavaObject setSignInCallback(String methodName)
        {
            if (Config.Platform.Android_Device)
                return eventListener.Call<AndroidJavaObject>("setSignInCallback", methodName);
            return null;
        }

        public static AndroidJavaObject setSignOutCallback(String methodName)
        {
            if (Config.Platform.Android_Device)
                return eventListener.Call<AndroidJavaObject>("setSignOutCallback", methodName);
            return null;
        }

        public static AndroidJavaObject setRevokeAccessCallback(String methodName)
        {
            if (Config.Platform.Android_Device)
                return eventListener.Call<AndroidJavaObject>("setRevokeAccessCallback", methodName);
            return null;
        }
 

        public static AndroidJavaObject setDisconnectCallback(String methodName)
        {
            if (Config.Platform.Android_Device)
                return eventListener.Call<AndroidJavaObject>("setDisconnectCallback", methodName);
            return null;
        }

        public static AndroidJavaObject setShareCallback(String methodName)
        {
            if (Config.Platform.Android_Device)
                return eventListener.Call<AndroidJavaObject>("setShareCallback", methodName);
            return null;
        }

        public static AndroidJavaObject setAchievementsShowCallback(String methodName)
        {
            if (Config.Platform.Android_Device)
                return eventListener.Call<AndroidJavaObject>("setAchievementsShowCallback", methodName);
            return null;
        }

        public static AndroidJavaObject setLeaderboardsShowCallback(String methodName)
        {
            if (Config.Platform.Android_Device)
                return eventListener.Call<AndroidJavaObject>("setLeaderboardsShowCallback", methodName);
            return null;
        }

        public static AndroidJavaObject setPersonLoadCallback(String methodName)
        {
            if (Config.Platform.Android_Device)
                return eventListener.Call<AndroidJavaObject>("setPersonLoadCallback", methodName);
            return null;
        }

        public static AndroidJavaObject setFriendsLoadCallback(String methodName)
        {
            if (Config.Platform.Android_Device)
                return eventListener.Call<AndroidJavaObject>("setFriendsLoadCallback", methodName);
            return null;
        }

        public static AndroidJavaObject setPlayerLoadCallback(String methodName)
        {
            if (Config.Platform.Android_Device)
                return eventListener.Call<AndroidJavaObject>("setPlayerLoadCallback", methodName);
            return null;
        }

        public static AndroidJavaObject setPlayerImageLoadCallback(String methodName)
        {
            if (Config.Platform.Android_Device)
                return eventListener.Call<AndroidJavaObject>("setPlayerImageLoadCallback", methodName);
            return null;
        }
    }
}
