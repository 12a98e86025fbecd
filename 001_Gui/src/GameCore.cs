/*
 * Runs the game's single persistent Unity object, which owns the shared services: logic session,
 * network and chat clients, downloader, localization and the external resource manager. Start
 * creates them and sets _bInit, FixedUpdate then ticks them every fixed step, and
 * OnApplicationQuit tears them down. Loading and connecting are queued as tasks on LogicSession,
 * and those tasks pass results to each other through shared fields such as _serverConfigState,
 * _isConnectedToServer and _resDownloader. Every connection failure goes through Reconnect and
 * HandleDisconnect, which clear the session and rebuild the same connect-and-login task chain.
 * Login runs through SocialApi providers chained with ActionStack, and the chosen provider is
 * persisted in PlayerPrefs.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Linq.Expressions;
using System.Threading;
using System.Reflection;
using System.Text;
using Gui;
using Audio;
using Storage;
using proto.protobuf.util;
using Logic;
using Logic.ProtocolModels;

using Common;
using Common.LogConsumers;
using Network;
using Chat;
using Tablets.Billing;
using Tablets.Billing.Apple;
using Tablets.Billing.GooglePlay;
using Statistics;
using ExtResources;

using Logic.Map;

/// <summary>
///  Главный класс игры
///  Все изменения в нем при расширении фукциональности игры нужно производить с оглядкой на потоки -
///    ведь он создается в основном потоке и исполняется в main UI thread игры
/// </summary>
public sealed class GameCore : MonoBehaviour
{
    #region Nested types
    /// <summary>
    /// Progress of the server config download. _clearServerConfig resets it to NOT_INITED, and
    /// _loadServerConfig sets START_INIT while data is pending. The download callback or
    /// _parseServerConfig then sets one final value. Only OK lets the config loader task complete.
    /// </summary>
    public enum ConfigInitState
    {
        NOT_INITED,
        START_INIT,
        ERROR_LOADING,
        SERVER_UNAVAILABLE,
        SERVER_UNDEFINED,
        TOO_OLD_VERSION,
        WRONG_BATTLE_SERVER,
        OK,
    }

    /// <summary>
    /// Reachability as reported to ChangeNetworkState by name. UNKNOWN is the value before the
    /// first report, and it is also what an unrecognized name maps to.
    /// </summary>
    public enum NetworkState
    {
        UNKNOWN,
        CONNECTED,
        DISCONNECTED,
        NO_INTERNET,
        NO_NETWORK,
        NO_PERMISSION
    }
    #endregion

    #region Consts & statics
    public const int LOGIC_FPS = 24;
    private const int POLICY_MAX_RETRY = 3;
    private const int POLICY_TIMEOUT = 10000;
    /// <summary>
    /// The WaitForm shown in Login is hidden in its callback by this same tag, so both calls must
    /// use this constant.
    /// </summary>
    private const string UI_LOCK_TAG = "IBMS_SERVER_AUTH";

    private static bool _cachingEnabled = false;

    /// <summary>
    /// Set once in Start after the core services exist. FixedUpdate does nothing while it is false,
    /// and a second Start returns early once it is true.
    /// </summary>
    private static bool _bInit = false;

    public bool showAnimationTrees = false;

    public bool UseMultithreading = false;

    public static long prevTime;

    private GameConfig _gameConfig = new GameConfig();
    /// <summary>
    /// _clearServerConfig sets this to null and _parseServerConfig recreates it. ServerConfig can
    /// therefore return null between a reconnect and the next parsed config.
    /// </summary>
    private Logic.ServerConfig _serverConfig = new Logic.ServerConfig();
    private static ConfigInitState _serverConfigState = ConfigInitState.NOT_INITED;

    /// <summary>
    /// Polled by the ConnectToServer task's completion check and written by _onConnectionResult.
    /// </summary>
    private bool _isConnectedToServer = false;
    /// <summary>
    /// Read once by HandleDisconnect, which always resets both flags to false before returning.
    /// </summary>
    private bool _bForceReconnect = false;
    private bool _bRelogin = false;
    /// <summary>
    /// While true, onLoginGame ignores every result, so the login steps inside Register do not
    /// enter the game. Register's complete action clears it.
    /// </summary>
    private static bool IsRegistering = false;
    /// <summary>
    /// Stays "no" unless the last ChangeNetworkState call reported CONNECTED together with a type
    /// name.
    /// </summary>
    private static string _networkTypeName = "no"; // WARNING: use only lowercase!

    /// <summary>
    /// Instance field, but ChangeNetworkState reads and writes it through Instance, so it must not
    /// be called before Awake.
    /// </summary>
    private NetworkState _netState = NetworkState.UNKNOWN;

    private static SocialApi mainSocialApi = null;

    /// <summary>
    /// All four strings and gameCultureInfo are derived together in _setGameLanguage from one
    /// locale such as "ru_RU", which gives the culture id "ru-RU".
    /// </summary>
    private static string gameLanguageFull;
    private static string gameLanguageCultureID;
    private static string gameLanguageCompact;
    private static string gameLanguageShort;

    private static System.Globalization.CultureInfo gameCultureInfo = null;

    public event Action<bool> onPause;

    /// <summary>
    /// Inactive outside the editor unless syslog is turned on by PlayerPrefs, by the server client
    /// config, or by the syslog dev property.
    /// </summary>
    private static GameObject LogHandler = null;

    /// <summary>
    /// Gate for entering the game: the task queued by onLoginGame for Success or Guest cannot run
    /// until this is true.
    /// </summary>
    public static bool _isAnimationLoaded = false;

    /// <summary>
    /// realtimeSinceStartup at the last resume. It is zero until the first resume, so before then
    /// SecondsSinceResume equals the time since startup.
    /// </summary>
    private float resumedAtSec;

    #endregion

    #region Properties
    public static bool IsInitialized
    {
        get { return _bInit; }
    }

    /// <summary>
    /// Экземпляр глабального обьекта
    /// </summary>
    public static GameCore Instance { get; set; }

    /// <summary>
    ///  Экземпляр активной игровой сессии
    /// </summary>
    public static LogicSession LogicSession { get; private set; }

    /// <summary>
    /// Экземпляр сетевого клиента
    /// </summary>
    public static NetworkClient NetworkClient { get; private set; }

    /// <summary>
    /// Экземпляр клиента чата
    /// </summary>
    public static ChatClient ChatClient { get; private set; }

    /// <summary>
    /// Экземпляр загрузчика
    /// </summary>
    public static WwwDownloader WwwDownloader { get; private set; }

    /// <summary>
    /// Экземпляр хелпера локализации
    /// </summary>
    public static Localization Localization { get; private set; }

    /// <summary>
    /// Экземпляр менеджера работающего с внешними ресурсами
    /// </summary>
    public static Manager ExtResources { get; private set; }

    /// <summary>
    /// At most one downloader exists. The external resource tasks stop and drop any old one before
    /// creating a new one, and FixedUpdate ticks it while it is set.
    /// </summary>
    private ResourceDownloader _resDownloader = null;
    #endregion

    #region MonoBehaviour part

    #region Custom events
    /// <summary>
    /// Serializes the loading-progress methods below for callers that may run off the main thread.
    /// </summary>
    public object progressLocker = new object();

    /// <summary>
    /// Both events start with an empty delegate, so refreshGPUResources can invoke them without a
    /// null check.
    /// </summary>
    public Action onRefreshGPUResources  = delegate { };
    public Action onGPUResourcesUpdated = delegate { };
    #endregion

    public static bool isCachingEnabled()
    {
        return _cachingEnabled;
    }

    // One cycle for each loop
    public void FixedUpdate()
    {
        // Start creates NetworkClient, ChatClient and LogicSession before it sets _bInit. Without
        // this guard, the calls below would run on null statics.
        if (!_bInit)
            return;

        // Checking for changes in CustomThreadPool
        CustomThreadPool.Instance.UseMultithreading = this.UseMultithreading;

        // Обработка отложенных задач для репрезентаций
        ReloadableTextureProvider.Tick();

        // Суммарно потраченное на обработку FixedUpdate время должно быть меньше 1/FPS секунды
        float deltaSec = Time.deltaTime;
        // Inside FixedUpdate, Unity reports the fixed timestep as deltaTime, so every service gets
        // the same delta on each call. Network and chat are serviced before the logic session.
        float timeSec = Time.time;
        NetworkClient.service(deltaSec, timeSec);
        ChatClient.service(deltaSec, timeSec);
        LogicSession.proceedLogic(deltaSec, timeSec);

        Radio.Manager.Service(deltaSec, timeSec);

        ResourcePoolsManager.Instance.OnTick(deltaSec);

        // Only set between the external-resource tasks' start and their completion check, so
        // ticking it needs the null test.
        if (_resDownloader != null)
            _resDownloader.tick();
    }

    /// <summary>
    /// Coroutines stop first, so no pending download or reconnect coroutine runs during teardown.
    /// _clear still needs LogicSession, the clients disconnect next, and the static references are
    /// nulled last.
    /// </summary>
    public void OnApplicationQuit()
    {
        Instance.StopAllCoroutines();
        _clear();

        NetworkClient.Disconnect();
        ChatClient.Disconnect();

        Radio.Manager.Free();

        Instance = null;
        LogicSession = null;
        NetworkClient = null;
        ChatClient = null;
        Localization = null;
    }

    /// <summary>
    /// Sends the time query only when the client is both connected and logged in, and otherwise
    /// does nothing. OnApplicationPause therefore calls it on every resume without checking.
    /// </summary>
    public static void SynchronizeServerTime()
    {
        NetworkClient networkClient = NetworkClient;
        if (networkClient != null && networkClient.isConnected && networkClient.isLogin())
        {
            networkClient.SendQuery("get.stm", null);
        }
    }

    public void OnApplicationFocus(bool isFocused)
    {
        // Focus handling is skipped in the editor. Losing focus pauses any running battle, and
        // regaining it rebuilds GPU-side GUI resources on the next end of frame.
        if (!Config.Platform.Editor)
        {
            if (!isFocused && LogicSession != null && (null != LogicSession.battleController))
            {
                LogicSession.battleController.PauseBattle();
            }

            if (isFocused)
                StartCoroutine(refreshGPUResources());
        }
    }

    /// <summary>
    /// Example: resumed at 100.0 s of real time and read at 101.5 s, this gives 1.5, which is
    /// inside HandleDisconnect's 3-second auto-reconnect window.
    /// </summary>
    public float SecondsSinceResume
    {
        get { return Time.realtimeSinceStartup - resumedAtSec; }
    }

    /// <summary>
    /// Listeners get the pause flag first. On resume, the server time is requested and resumedAtSec
    /// restarts, which opens the window in which HandleDisconnect reconnects without showing the
    /// disconnect form.
    /// </summary>
    public void OnApplicationPause(bool paused)
    {
        if (onPause != null)
            onPause(paused);

        if (!paused)
        {
            SynchronizeServerTime();
            resumedAtSec = Time.realtimeSinceStartup;
        }
    }

    /// <summary>
    /// Runs before Start. It keeps this object across scene loads, publishes Instance, creates the
    /// event processor and log handler objects, and adds log consumers from PlayerPrefs (Unity
    /// logging is always on in the editor).
    /// </summary>
    public void Awake()
    {
        DontDestroyOnLoad(gameObject);
        Instance = this;

        CustomThreadPool.Instance.UseMultithreading = this.UseMultithreading;
        new GameObject(typeof(EventProcessor).Name, typeof(EventProcessor));

        Type logHandlerType = typeof(LogHandler);
        LogHandler = new GameObject(logHandlerType.Name, logHandlerType);

        if (!Config.Platform.Editor)
            LogHandler.SetActive(false);

        if (PlayerPrefs.GetInt("UNITYLOG_ENABLED", 0) != 0 || Config.Platform.Editor)
        {
            Log.AddConsumer(new UnityLogConsumer(), true);
            Log.i("UNITYLOG ON", new object[0]);
        }

        if (PlayerPrefs.GetInt("SYSLOG_ENABLED", 0) != 0)
        {
            LogHandler.SetActive(true);
            Log.AddConsumer(new SyslogConsumer(), true);
            Log.i("SYSLOG ON", new object[0]);
        }

        // When a client config refresh reports fresh data, server flags can switch Unity logging
        // or syslog on. This handler never switches them off.
        Config.SubscribeOnClientConfigRefresh(new Action<bool>(delegate(bool isObsolete)
        {
            if (!isObsolete)
            {
                if (Config.GetValue(ConfigParam.EN_ULOG, false))
                {
                    Log.AddConsumer(new UnityLogConsumer(), true);
                    Log.i("UNITYLOG ON (by server)", new object[0]);
                }
                if (Config.GetValue(ConfigParam.EN_SYSLOG, false))
                {
                    LogHandler.SetActive(true);
                    Log.AddConsumer(new SyslogConsumer(), true);
                    Log.i("SYSLOG ON (by server)", new object[0]);
                }
            }
        } ));

        RegisterConsoleCommands();
    }

    /// <summary>
    /// Registers the debug console commands and the ulog and syslog dev properties. Each command
    /// receives the raw argument string and an output callback. Commands that split their arguments
    /// use single spaces, so repeated spaces produce empty tokens and fail the non-empty checks.
    /// </summary>
    static void RegisterConsoleCommands()
    {
        PlayerPrefsHelper.RegisterConsoleCommands();

        Console.RegisterCommand("cheat", (Arguments, @out) =>
        {
            CheatHandler.SendCheat(Arguments);
        });

        Console.RegisterCommand("setprop", (Arguments, @out) =>
        {
            // Needs exactly two non-empty tokens. For example, "setprop threading 0" sets property
            // threading to "0", and the handler that Start adds turns that into UseMultithreading
            // = false.
            string[] argvs = Arguments.Split(new char[] { ' ' });

            if (argvs.Length == 2 && !string.IsNullOrEmpty(argvs[0]) && !string.IsNullOrEmpty(argvs[1]))
            {
                DevStateManager.Instance.SetProp(argvs[0], argvs[1]);
            }
            else
            {
                @out("Invalid arguments");
            }
        });

        Console.RegisterCommand("query", (Arguments, @out) =>
        {
            // The first token is the query name and the rest are its arguments. For "query foo a
            // b", InvokeQuery gets "foo" with ["a", "b"], and "query foo" gets an empty argument
            // array.
            string[] argvs = Arguments.Split(new char[] { ' ' });

            if (argvs.Length >= 1 && !string.IsNullOrEmpty(argvs[0]))
            {
                string[] args = new string[argvs.Length - 1];
                Array.Copy(argvs, 1, args, 0, args.Length);
                string retVal = DevStateManager.Instance.InvokeQuery(argvs[0], args);
                @out(retVal);
            }
            else
            {
                @out("Invalid arguments");
            }
        });

        Console.RegisterCommand("push", (Arguments, @out) =>
        {
            // Arguments are ignored: this always schedules the same text to arrive after 10
            // seconds.
            int timeSec = 10;
            string text = "LABEL_OK";

            Parse.RegisterLocalPush(timeSec, text);

            @out("Push scheduled in " + timeSec + " seconds");
        });

        Console.RegisterCommand("info", (Arguments, @out) =>
        {
            @out(getSummaryInfo());
        });

        Console.RegisterCommand("node", (Arguments, @out) =>
        {
            // A non-numeric argument leaves nodeId at 0 because TryParse fails. The node is stored
            // anyway and a forced reconnect follows.
            int nodeId;
            int.TryParse(Arguments, out nodeId);
            Instance.GameConfig.serverNode = nodeId;
            Instance.Reconnect();
            @out(string.Format("Game node changed to {0}", nodeId));
        });

        Console.RegisterCommand("battle", (Arguments, @out) =>
        {
            int battleId;
            int.TryParse(Arguments, out battleId);
            // A missing or non-numeric id parses to 0, which is ignored without any output.
            if (battleId != 0)
            {
                BattleHandler.getBattleFromServer(battleId);
            }
        });

        Console.RegisterCommand("heap", (Arguments, @out) =>
        {
            string[] argvs = Arguments.Split(new char[] { ' ' });

            // Usage: "heap dump", "heap find TypeName", or "heap find TypeName field value". Any
            // other shape does nothing and prints nothing.
            if (argvs.Length == 1 && argvs[0] == "dump")
            {
                HeapAnalyzer.HeapAnalyzer.Analyze();
            }
            else if ((argvs.Length == 2 || argvs.Length == 4) && argvs[0] == "find")
            {
                string typeName = argvs[1];

                Type objType = null;

                // Takes the first loaded assembly that defines the full type name, so namespaced
                // types must be given with their namespace.
                foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    objType = asm.GetType(typeName);
                    if (objType != null)
                        break;
                }
                
                if (objType != null)
                {
                    if (argvs.Length == 4) // optional search for specified field value 
                    {
                        string fieldName = argvs[2];
                        string fieldValue = argvs[3];
                        
                        // Looks up instance or static fields, public or not. A match compares the
                        // field's ToString() text with the given value, so "5" matches an int
                        // field holding 5.
                        FieldInfo objFieldInfo = objType.GetField(fieldName, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
                        if (objFieldInfo != null)
                        {
                            HeapAnalyzer.HeapAnalyzer.FindObject(delegate(object obj)
                                {
                                    return obj.GetType() == objType && objFieldInfo.GetValue(obj).ToString() == fieldValue;
                                });
                        }
                        else
                        {
                            @out("Can't find field '" + fieldName + "'");
                        }
                    }
                    else
                    {
                        HeapAnalyzer.HeapAnalyzer.FindObject(delegate(object obj)
                        {
                            return obj.GetType() == objType;
                        });
                    }
                }
                else
                {
                    @out("Can't find type '" + typeName + "'");
                }
            }
        });

        Console.RegisterCommand("name", (arguments, @out) =>
        {
            // Logs out and forces a reconnect first. An empty name clears the stored social
            // provider and the override key, so the next login needs a social button. A non-empty
            // name selects guest login and stores the name for the next PLAY.
            var username = arguments;

            Instance.Logout();
            Instance.Reconnect();

            const string propName = "consoleOverridedUsername";
            if (string.IsNullOrEmpty(username))
            {
                HeroUnregFix();
                PlayerPrefs.DeleteKey(propName);
                @out("Press any social button");
            }
            else
            {
                MainSocialApi = SocialApi.InstanceOf<GuestSocialApi>();
                PlayerPrefs.SetString(propName, username);
                @out("Press PLAY button to login as " + username);
            }
            PlayerPrefs.Save();
        });

        Console.RegisterCommand("guest", (arguments, @out) =>
        {
            // Same reset as "name", but it keeps no stored username, so the next PLAY logs in as a
            // plain guest.
            Instance.Logout();
            Instance.Reconnect();

            MainSocialApi = SocialApi.InstanceOf<GuestSocialApi>();
            @out("Press PLAY button to login as Guest");
        });

        Console.RegisterCommand("tutor", (arguments, @out) =>
        {
            // Clears all tutorial descriptions and destroys an open tutorial form if there is one.
            Tutorial.tutorialDescriptions.Clear();
            var tutorialForm = Form.Query(f => f is TutorialForm);
            if (tutorialForm != null)
                tutorialForm.Destroy();
        });

        // Any value other than "0" enables Unity logging. The choice is saved to the same key
        // Awake reads, so it also applies on the next launch.
        DevStateManager.Instance.AddOnPropChangeEvent("ulog", (propName, propValue) =>
        {
            int val = propValue == "0" ? 0 : 1;
            PlayerPrefs.SetInt("UNITYLOG_ENABLED", val);
            PlayerPrefs.Save();

            if (val == 0)
            {
                Log.i("UNITYLOG OFF (by ulog)", new object[0]);
                Log.RemoveConsumerByType(typeof(UnityLogConsumer));
            }
            else
            {
                Log.AddConsumer(new UnityLogConsumer(), true);
                Log.i("UNITYLOG ON (by ulog)", new object[0]);
            }
        });

        // Same rule as ulog. Turning syslog off deactivates the log handler object only outside
        // the editor.
        DevStateManager.Instance.AddOnPropChangeEvent("syslog", (propName, propValue) =>
        {
            int val = propValue == "0" ? 0 : 1;
            PlayerPrefs.SetInt("SYSLOG_ENABLED", val);
            PlayerPrefs.Save();

            if (val == 0)
            {
                Log.i("SYSLOG OFF (by syslog)", new object[0]);
                Log.RemoveConsumerByType(typeof(SyslogConsumer));
                if (!Config.Platform.Editor)
                    LogHandler.SetActive(false);
            }
            else
            {
                LogHandler.SetActive(true);
                Log.AddConsumer(new SyslogConsumer(), true);
                Log.i("SYSLOG ON (by syslog)", new object[0]);
            }
        });
    }

    // Init my fantastic game
    public void Start()
    {
        // Start can be invoked again, for example on a second GameCore. The statics are built only
        // once.
        if(_bInit)
        {
            return;
        }
        logProgress("Start");

        Input.imeCompositionMode = IMECompositionMode.On;

        // WwwDownloader and Localization must be components on this same GameObject. The other
        // services are created new here.
        WwwDownloader = gameObject.GetComponent<WwwDownloader>();
        Localization = gameObject.GetComponent<Localization>();
        LogicSession = new LogicSession(this);
        NetworkClient = new NetworkClient();
        ChatClient = new ChatClient();
        ExtResources = new Manager();

        // Every network-side disconnect reaches HandleDisconnect with no message id, so it shows
        // the default disconnect text unless an automatic reconnect applies.
        NetworkClient.setDisconnectCallback(() => { HandleDisconnect(null); });

        Radio.Manager.Init();

        SoundManager.Init();

        // Set before the config and language loading below, so FixedUpdate starts servicing the
        // new objects from the next fixed step.
        _bInit = true;

        gameObject.AddComponent<DebugPanel>();

        Application.backgroundLoadingPriority = UnityEngine.ThreadPriority.Low;
        Application.runInBackground = true;

        // Parse netConfig.xml
        _loadGameConfig();

        Common.Platform.Init();

        // Applies the Localization component's language first. initGameData then replaces it with
        // the platform language, except in the editor.
        _setGameLanguage(Localization.language);

        _showIntroForm();
        _showLoadingForm(0.0f);
        logProgress("ActivateLoadingForm");

        initGameData();

        // Lets the "threading" dev property toggle UseMultithreading. FixedUpdate copies that
        // value into CustomThreadPool on every step.
        DevStateManager.Instance.AddOnPropChangeEvent("threading", delegate(string propName, string propValue)
        {
            bool val = (propValue == "0") ? false : true;
            UseMultithreading = val;
        });
    }

    private void _showIntroForm()
    {
        FlurryStatistics.logEvent("splashScreenAnim");
        Gui.Widget.Spawn<Gui.IntroForm>();
    }

    private void _showLoadingForm(float progress)
    {
        Gui.LoadingForm loadingForm = Gui.LoadingForm.Show();
        loadingForm.SetTotalProgress(progress);

        SoundManager.PlayAmbientSound(SoundManager.AmbientType.Intro, false);
    }

    /// <summary>
    /// Resets everything tied to one session before a reconnect or quit. It ends any battle, drops
    /// the GUI forms and their history, stops the radio, clears LogicSession, and sets the server
    /// config back to NOT_INITED so the next connection downloads it again.
    /// </summary>
    private void _clear()
    {
        if ( null != LogicSession.battleController )
        {
            LogicSession.battleController.forceDestroyBattle();
        }

        // важно сбросить TutorialForm. иначе повторый коннект не даст создать новую формочку, так как
        //  статический указатель содержит старый обьект
        Gui.TutorialForm.SetConversion(null);
        Gui.MainForm.ClearHistory();
        Gui.MusBoxForm.ClearAll();
        // Destroying every form also removes the disconnect and wait forms, so a reconnect starts
        // from an empty GUI.
        Gui.Form.ForEach(delegate (Gui.Form form) { form.Destroy(); });

        GameSettings.ClearInvitedFriends();

        Radio.Manager.Stop();

        // Очищаем сессию
        if (LogicSession != null)
            LogicSession.clearAll();

        _clearServerConfig();
    }

    public static void logProgress(string tag)
    {
        Log.i(tag, new object[0]);
    }

    /// <summary>
    /// All three progress methods act only when a LoadingForm exists. Without one they do nothing,
    /// and getTotalProgress returns 0.
    /// </summary>
    public void setStageProgressLimit(int stageSteps, float changeProgress)
    {
        lock (progressLocker)
        {
            if (Gui.LoadingForm.Get() != null)
                Gui.LoadingForm.Get().SetStageProgressLimit(stageSteps, changeProgress);
        }
    }

    public float getTotalProgress()
    {
        float _retVal = 0.0f;

        lock (progressLocker)
        {
            if (Gui.LoadingForm.Get() != null)
                _retVal = Gui.LoadingForm.Get().getTotalProgress();
        }

        return _retVal;
    }

    public void increaseStageLoadingProgress()
    {
        lock (progressLocker)
        {
            if (Gui.LoadingForm.Get() != null)
                Gui.LoadingForm.Get().IncreaseCurrStageProgress();
        }
    }

    public IEnumerator refreshGPUResources()
    {
        // Waits for end of frame before invalidating, then rebuilds GUI resources, regenerates map
        // heroes and raises onRefreshGPUResources before onGPUResourcesUpdated.
        yield return new WaitForEndOfFrame();
        Log.w("refreshGPUResources()");
        Gui.GuiSystem.Invalidate();

        Gui.Map.BattleQuestHelper.GenHeroes();//BattleQuestHelper@GenHeroes временнное решение для обновления защитников на карте боев при рестарте.
        onRefreshGPUResources();
        onGPUResourcesUpdated();
        yield return null;
    }
    #endregion

    #region Server data part
    public GameConfig GameConfig { get { return _gameConfig; } }
    public Logic.ServerConfig ServerConfig { get { return _serverConfig; } }
    /// <summary>
    /// Static, so the loader task closures and the download callback share one state across
    /// reconnects.
    /// </summary>
    public static ConfigInitState serverConfigState { get { return _serverConfigState; } }

    /// <summary>
    /// Reads config/netConfig from local resources. Each setting is an element whose value is its
    /// first attribute: binaryProtocol is enabled only for "1", node goes through Int32.Parse and
    /// throws on non-numbers, defines is ignored and unknown names only log. If the asset is
    /// missing, the method logs and keeps the GameConfig defaults.
    /// </summary>
    private void _loadGameConfig()
    {
        string configData = null;
        using (Resource<TextAsset> resCfg = Resource.Get<TextAsset>("config/netConfig"))
        {
            TextAsset asset = resCfg.Value();
            if (asset != null)
                configData = asset.text;
        }

        if (configData == null)
        {
            Log.e("Failed to load netConfig.");
            return;
        }

        XmlDocument configXml = new XmlDocument();
        configXml.LoadXml(configData);
        // Only the first top-level node is read, and its element children are the settings.
        XmlNode root = configXml.FirstChild;
        if (root == null)
            return;

        foreach (XmlNode node in root.ChildNodes)
        {
            if (node.NodeType != XmlNodeType.Element)
                continue;

            switch (node.Name)
            {
                case "config":
                    GameConfig.Config = node.Attributes[0].Value;
                    break;
                case "guestUsernameOverride":
                    GameConfig.GuestUsernameOverride = node.Attributes[0].Value;
                    break;
                case "guestPasswordOverride":
                    GameConfig.GuestPasswordOverride = node.Attributes[0].Value;
                    break;
                case "defines":
                    break;
                case "binaryProtocol":
                    GameConfig.BinaryProtocolEnabled = (node.Attributes[0].Value == "1");
                    Log.i("[ BINARY PROTOCOL ]: " + (GameConfig.BinaryProtocolEnabled ? "Enabled" : "Disabled"));
                    break;
                case "node":
                    GameConfig.serverNode = Int32.Parse(node.Attributes[0].Value);
                    Log.i("[ SERVER NODE ]: " + GameConfig.serverNode);
                    break;
                default:
                    Log.e("LoadConfig: unknown parameter '" + node.Name + "'\n");
                    break;
            }
        }
    }

    /// <summary>
    /// Each hotnews element carries a dot-separated day.month.year date in its first attribute and
    /// a path in its second. Dates that do not split into exactly three parts are skipped, while
    /// non-numeric parts throw from Int32.Parse.
    /// </summary>
    private void _loadHotNewsConfigFromStringData(string config)
    {
        XmlDocument configXml = new XmlDocument();
        // With no resolver, external DTDs and entities named in the downloaded text are not
        // fetched.
        configXml.XmlResolver = null;
        configXml.LoadXml(config);
        XmlNode root = configXml.FirstChild;
        if (root == null)
            return;

        foreach (XmlNode node in root.ChildNodes)
        {
            if (node.NodeType != XmlNodeType.Element)
                continue;

            if (node.Name == "hotnews")
            {
                string tmp_date = node.Attributes[0].Value;
                string[] tokens = tmp_date.Split('.');
                if (tokens.Length != 3)
                    continue;
                DateTime date = new DateTime(Int32.Parse(tokens[2]), Int32.Parse(tokens[1]), Int32.Parse(tokens[0]));
                string path = node.Attributes[1].Value;
                HotNewsForm.AddNews(path, date);
            }
        }
    }

    private void _clearServerConfig()
    {
        _serverConfigState = ConfigInitState.NOT_INITED;
        _serverConfig = null;
    }

    /// <summary>
    /// Adds the task that downloads the server config and reacts to its outcome. If the config is
    /// already OK, no task is added, so a later connection in the same session reuses it.
    /// </summary>
    private void _addServerConfigLoaderTask(LoadResourcesTask loader, bool parallel)
    {
        if (_serverConfigState == ConfigInitState.OK)
            return; // already loaded

        // The completion check may be invoked more than once. This flag makes the error branch
        // below show its dialog or reconnect at most once per task.
        bool bDisconnect = false;
        loader.taskManager.addTask(new CustomTask(() => { return true; }, () =>
        {
            StartCoroutine(_loadServerConfig());
        }, parallel, () =>
        {
            // OK completes the task, and START_INIT keeps it waiting. Every other state handles
            // its error once and leaves the task incomplete, because the check returns true only
            // for OK.
            if (_serverConfigState == ConfigInitState.OK)
            {
                logProgress("load config");
            }
            else if (_serverConfigState != ConfigInitState.START_INIT && !bDisconnect)
            {
                string message = null;
                object[] args = null;
                bool reconnect = true;

                // ERROR_LOADING uses the no-network text, SERVER_UNAVAILABLE wraps the server's
                // unavailableText in the custom template, and SERVER_UNDEFINED shows client and
                // server versions, with "--???---" when the server version is unknown.
                switch (_serverConfigState)
                {
                    case ConfigInitState.ERROR_LOADING:
                        message = "CONNECTION_ERROR_NO_NETWORK";
                        break;
                    case ConfigInitState.SERVER_UNAVAILABLE:
                        message = "MESSAGE_FORM_CUSTOM_MESSAGE_TMPL";
                        args = new string[]{Common.TextManager.Singleton.GetText("SERVER_ERROR_UNAVAILABLE")
                                            + "<br=10>" + Gui.FormattedText.changeFontSize(ServerConfig.unavailableText, -2)};
                        break;
                    case ConfigInitState.SERVER_UNDEFINED:
                        message = "SERVER_ERROR_UNDEFINED";
                        args = new string[]{VersionNumber.getVersionString(),
                                      _serverConfig != null && !String.IsNullOrEmpty(_serverConfig.tabletVersion) ? _serverConfig.tabletVersion : "--???---"};
                        break;
                    // An outdated client gets a dialog that cannot be closed and whose action
                    // sends the player to the store. No reconnect follows.
                    case ConfigInitState.TOO_OLD_VERSION:
                        MessageForm.Warning()
                            .setMessageText("VERSION_ERROR_MESSAGE",
                                            new object[] { VersionNumber.getVersionString(), _serverConfig.tabletVersion })
                            .DisableClose()
                            .setActionHandler(b =>
                            {
                                _requestToUpdateClient();
                            });
                        reconnect = false;
                        break;
                    // The error is logged and shown, and no reconnect follows, so the client stays
                    // on this message.
                    case ConfigInitState.WRONG_BATTLE_SERVER:
                        string errMsg = String.Format("Battle server not set in config {0}\nClient version {1}, server version {2}",
                                    getConfigPath(), VersionNumber.getVersionString(), _serverConfig.tabletVersion);
                        Log.e(errMsg);
                        MessageForm.Error().setMessagePlainText(errMsg);
                        reconnect = false;
                        break;
                }
                if (reconnect)
                {
                    // A null args becomes an empty array, so the params overload always receives
                    // an array.
                    Reconnect(message, args ?? new object[0]);
                }
                bDisconnect = true;
            }

            return _serverConfigState == ConfigInitState.OK;
        }, "Download Server Config"));
    }

    /// <summary>
    /// Outside Android and iOS this returns "about:blank".
    /// </summary>
    public static string StoreURL
    {
        get
        {
            string ret = "about:blank";
            if (Config.Platform.Android)
                ret = Common.TextManager.Singleton.GetText("GAME_UPDATE_URL_ANDROID");
            else if (Config.Platform.iOS)
                ret = Common.TextManager.Singleton.GetText("GAME_UPDATE_URL_IOS");
            return ret;
        }
    }

    /// <summary>
    /// Opens the store page, blocks the calling thread for one second, then quits the application.
    /// </summary>
    private void _requestToUpdateClient()
    {
        Application.OpenURL(StoreURL);
        Thread.Sleep(1000);
        Application.Quit();
    }

    /// <summary>
    /// GameConfig.Config from netConfig is expected to hold only the host and path, because the
    /// scheme is always prefixed here.
    /// </summary>
    public string getConfigPath()
    {
        return "http://" + _gameConfig.Config;
    }

    /// <summary>
    /// A coroutine in form only, since it never yields before starting the download. The state
    /// becomes START_INIT at once, and the download callback sets the final state later. Calling it
    /// again while OK does nothing.
    /// </summary>
    private IEnumerator _loadServerConfig()
    {
        if (_serverConfigState == ConfigInitState.OK)
            yield break; // already loaded

        // NOTE: Only 'download' state allowed
        _serverConfigState = ConfigInitState.START_INIT;

        Log.d("Start load config");

        string url = getConfigPath();

        Log.i("Loading config: {0}", url);

        // Empty or null data and any exception thrown while parsing both end in ERROR_LOADING,
        // which the loader task turns into a no-network reconnect.
        WwwDownloader.download(url, true, delegate(byte[] data)
        {
            try
            {
                if (data == null || data.Length == 0)
                {
                    Log.e("Error while loading config");
                    _serverConfigState = ConfigInitState.ERROR_LOADING;
                    return;
                }

                _parseServerConfig(data);
            }
            catch (System.Exception e)
            {
                _serverConfigState = ConfigInitState.ERROR_LOADING;
                Log.wtf("Exception while loading config", e);
            }
        });
    }

    /// <summary>
    /// Checks run in priority order: battle server, client version, availability, then server list.
    /// For example, a config that marks the server unavailable and also lists no servers ends as
    /// SERVER_UNAVAILABLE, because that test comes first.
    /// </summary>
    private void _parseServerConfig(byte[] data)
    {
        if (_serverConfig == null)
            _serverConfig = new Logic.ServerConfig();

        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        string str = Encoding.UTF8.GetString(data);
        doc.LoadXml(str);
        XmlNode node = doc.FirstChild;
        // When the document has more than one top-level node, the second one is taken as the
        // config root, which skips a leading declaration.
        if (node.NextSibling != null)
            node = node.NextSibling;
        _serverConfig.parse(node, false);
        // The whole document is kept because _connectToFrontServer passes it to
        // NetworkClient.Connect.
        _serverConfig.configData = doc;

        if (!checkBattleServer())
            _serverConfigState = ConfigInitState.WRONG_BATTLE_SERVER;
        else if (hasNewVersion())
        {
            _serverConfigState = ConfigInitState.TOO_OLD_VERSION;
            Log.e("Client need to update. Current version {0}, version to update {1}", VersionNumber.getVersionString(), _serverConfig.tabletVersion);
        }
        else if (_serverConfig.unavailable)
        {
            _serverConfigState = ConfigInitState.SERVER_UNAVAILABLE;
            Log.e("Server unavailable");
        }
        else if (!hasServers())
        {
            _serverConfigState = ConfigInitState.SERVER_UNDEFINED;
            Log.e("Server undefined. Client version {0}, server version {1}", VersionNumber.getVersionString(), _serverConfig.tabletVersion);
        }
        else
        {
            Log.d("End load config");
            _serverConfigState = ConfigInitState.OK;
        }
    }

    /// <summary>
    /// These static helpers go through Instance.ServerConfig, so they need a parsed config.
    /// </summary>
    public static bool checkBattleServer()
    {
        return Instance.ServerConfig.checkBattleServer();
    }

    public static string getBattleUrl(int id)
    {
        return Instance.ServerConfig.getBattleUrl(id);
    }

    internal bool hasServers()
    {
        return _serverConfig.hasServers();
    }

    internal bool hasNewVersion()
    {
        return _serverConfig.checkNewVersion();
    }

    internal ServerConfig.Server getServer()
    {
        return _serverConfig.getConnectionServer();
    }

    internal ServerConfig.Server getChat()
    {
        return _serverConfig.getChat();
    }

    internal string getBattleServer()
    {
        return _serverConfig.getBattleServer();
    }

    internal int getImgShrVer()
    {
        return _serverConfig.getImgShrVer();
    }

    /// <summary>
    /// Text printed by the "info" console command. It reads the server config, so it needs one to
    /// have been parsed.
    /// </summary>
    public static string getSummaryInfo()
    {
        string summary = string.Empty;
        summary += "Config path: " + Instance.getConfigPath() + "\n";
        summary += "Battle Server: " + Instance.getBattleServer() + "\n";
        summary += "Chat Server: " + Instance.getChat() + "\n";
        summary += "Server: " + Instance.getServer() + "\n";
        summary += "Client version: " + VersionNumber.getVersionString() + "\n";
        summary += "Server version: " + Instance.ServerConfig.tabletVersion + "\n";
        summary += "Localization: " + getLocaleFull();
        return summary;
    }

    public static string NetworkTypeName { get { return _networkTypeName; } }
    #endregion

    #region Login & Register
    /// <summary>
    /// Logs out of the current provider only. The stored provider choice in PlayerPrefs stays.
    /// </summary>
    public void Logout()
    {
        if (MainSocialApi != null)
        {
            MainSocialApi.Logout();
        }
    }

    /// <summary>
    /// Reconnect() and Reconnect(bool) pass no message. Reconnect(messageId, args) is never forced,
    /// so its message shows unless the resume window applies.
    /// </summary>
    public void Reconnect()
    {
        Reconnect(true);
    }

    public void Reconnect(bool force)
    {
        Reconnect(force, (string) null);
    }

    public void Reconnect(string messageId, params object[] args)
    {
        Reconnect(false, messageId, args);
    }

    /// <summary>
    /// Records the force flag for HandleDisconnect, then disconnects chat and then the network
    /// client. When NetworkClient.Disconnect returns false, HandleDisconnect is called here with
    /// the message. Otherwise handling arrives through the callback set in Start, which passes no
    /// message id.
    /// </summary>
    private void Reconnect(bool force, string messageId, params object[] args)
    {
        _bForceReconnect = force;
        ChatClient.Disconnect();
        if (!NetworkClient.Disconnect())
        {
            HandleDisconnect(messageId, args);
        }
    }

    /// <summary>
    /// Decides between reconnecting at once and showing the disconnect form. It also clears
    /// _bForceReconnect and _bRelogin, so each flag affects only one disconnect.
    /// </summary>
    private void HandleDisconnect(string messageId, params object[] theArgs)
    {
        Log.d("Handle disconnect " + messageId, theArgs);

        _isConnectedToServer = false;

        // Each reconnect clears session state, shows a full loading bar and rebuilds the
        // connection task chain. autoLogin decides whether that chain ends in LoginAndPlay or in
        // onLoginGame(Fail), which opens the login form.
        Action<bool> reconnect = autoLogin =>
        {
            _clear();
            _showLoadingForm(1.0f);
            _connectToFrontServer(autoLogin);
        };
        if (_bForceReconnect)
        {
            // A forced reconnect logs in again automatically only when _bRelogin is set. Register
            // sets it after a successful migration.
            reconnect(_bRelogin);
        }
        else
        {
            // Since && binds tighter than ||, this reads as (Android while CONNECTED, or iOS) and
            // resumed under 3 seconds ago. Example: on iOS, 1.2 s after resume, the reconnect
            // starts silently with auto login.
            const float reconnectTimeoutSec = 3;
            // allow to skip disconnect error message after return to the game
            if ((Config.Platform.Android && _netState == NetworkState.CONNECTED
                    || Config.Platform.iOS)
                && SecondsSinceResume < reconnectTimeoutSec)
            {
                reconnect(true);
            }
            else
            {
                // Reuses a disconnect form that is already open, so repeated disconnects update
                // one dialog instead of stacking them.
                DisconnectForm form = DisconnectForm.Find() ?? DisconnectForm.Show();
                form.DisableClose();

                if (String.IsNullOrEmpty(messageId))
                    messageId = "SERVER_ERROR_DISCONNECT";

                form.setMessageText(messageId, theArgs);

                form.setActionText("SERVER_RECONNECT_BUTTON_TEXT");
                // The button always reconnects with auto login, whatever _bRelogin held when the
                // form opened.
                form.setActionHandler(result => reconnect(true));
            }
        }
        _bForceReconnect = false;
        _bRelogin = false;
    }

    /// <summary>
    /// Hides the "connect" wait form shown by the ConnectToServer task. A protocol mismatch leads
    /// to the forced update dialog, and any other failure to a non-forced reconnect with
    /// explanatory text.
    /// </summary>
    private void _onConnectionResult(bool isConnected, bool isValidProtocol, string error)
    {
        WaitForm.hide("connect");
        if (!isConnected)
        {
            Log.e("Connection failed! IsConnect = {0}, IsValidProtocol = {1}, Error = {2}",
                  isConnected, isValidProtocol, error);

            string messageKey = string.Empty;
            if (!isValidProtocol)
            {
                MessageForm.Warning()
                    .setMessageText("SERVER_ERROR_CONNECTION_VERSION_PROTOCOL_ERROR")
                    .DisableClose()
                    .setActionHandler(b =>
                    {
                        _requestToUpdateClient();
                    });
            }
            else
            {
                if (!string.IsNullOrEmpty(error))
                {
                    messageKey = Common.TextManager.Singleton.GetText("SERVER_ERROR_CONNECTION_ERROR");
                    messageKey += "<br=5>" + Gui.FormattedText.changeFontSize(error, -2);

                }
                else
                {
                    messageKey = Common.TextManager.Singleton.GetText("SERVER_ERROR_UNAVAILABLE");
                }

                // messageKey already holds localized text. It becomes the custom template's
                // argument rather than a lookup key.
                Reconnect("MESSAGE_FORM_CUSTOM_MESSAGE_TMPL", messageKey);
            }
        }

        logProgress("_isConnected = " + isConnected);
        // The ConnectToServer task's completion check reads this, so the Login task waits until a
        // connection has succeeded.
        _isConnectedToServer = isConnected;
    }

    /// <summary>
    /// Queues, in order: the server config download (skipped if OK), stopping and restarting the
    /// external resource download, the connection, and finally login or the login form. The whole
    /// loader then goes onto LogicSession.
    /// </summary>
    private void _connectToFrontServer(bool login)
    {
        LoadResourcesTask loader = new LoadResourcesTask(LogicSession, true);

        _addServerConfigLoaderTask(loader, false);
        _addTaskLoadExternalResources(loader);

        _isConnectedToServer = false;

        loader.taskManager.addTask(new CustomTask(() => { return true; }, () =>
        {
            Log.d("Connect to front server.");

            var server = getServer();
            // A config with no usable connection server leads straight into another reconnect
            // cycle.
            if (server == null)
            {
                Reconnect("SERVER_ERROR_UNAVAILABLE");
                return;
            }
            try
            {
                Log.i("Connect to: {0}", server);

                // Shows the wait form for 20 seconds under the "connect" tag. Both
                // _onConnectionResult and the exception path below hide it again.
                WaitForm.show("connect", 20.0);
                NetworkClient.Connect(true, ServerConfig.configData, server, _onConnectionResult);
            }
            catch (Exception ex)
            {
                Log.wtf("Connection exception", ex);
                WaitForm.hide("connect");
                Reconnect("SERVER_ERROR_UNAVAILABLE");
            }
        }, false, () => { return _isConnectedToServer; }, "ConnectToServer"));

        loader.taskManager.addTask(new CustomTask(() => { return true; }, () =>
        {
            if (login)
            {
                LoginAndPlay();
            }
            else
            {
                onLoginGame(LoginResult.Fail);
            }
        }, "Login"));

        LogicSession.addTask(loader);
    }

    /// <summary>
    /// needAuth is not read. The text always goes through the custom message template on a
    /// non-forced reconnect.
    /// </summary>
    public static void ShowDisconnectDialog(bool needAuth, params object[] text)
    {
        Instance.Reconnect("MESSAGE_FORM_CUSTOM_MESSAGE_TMPL", text);
    }

    /// <summary>
    /// Maps the platform's state name to NetworkState and records the network type. Only a real
    /// change after the first report triggers reconnect handling.
    /// </summary>
    public static void ChangeNetworkState(string state, string networkTypeName)
    {
        NetworkState netState = NetworkState.UNKNOWN;
        if (!string.IsNullOrEmpty(state))
        {
            switch(state)
            {
                case "CONNECTED": netState = NetworkState.CONNECTED;break;
                case "DISCONNECTED": netState = NetworkState.DISCONNECTED;break;
                case "NO_INTERNET": netState = NetworkState.NO_INTERNET;break;
                case "NO_NETWORK": netState = NetworkState.NO_NETWORK; break;
                case "NO_PERMISSION": netState = NetworkState.NO_PERMISSION; break;
            }
        }

        if (!string.IsNullOrEmpty(networkTypeName))
        {
            // The type is kept only when connected and lower-cased. For example, "Mobile" becomes
            // "mobile" and is then renamed "wwan", while "WIFI" becomes "wifi".
            if (state == "CONNECTED") // get network type only for connected net state
            {
                _networkTypeName = networkTypeName.ToLower();
                if (_networkTypeName == "mobile") // for WWAN connection signed as 'mobile' on android
                    _networkTypeName = "wwan";
            }
            else
            {
                _networkTypeName = "no"; // for all other cases signed as 'no'
            }
        }
        else
        {
            _networkTypeName = "no";
            Log.e("GameCore.OnChangeNetworkState: networkTypeName is null");
        }

        // first launch of application; don't check for reconnect
        if (Instance._netState == netState || Instance._netState == NetworkState.UNKNOWN)
        {
            // The first report after launch, or a repeat of the current state, is only recorded.
            Instance._netState = netState;
            return;
        }
        // Regaining CONNECTED disables the disconnect form's button and presses it a second later.
        // Losing network or internet reconnects with the matching message, while NO_PERMISSION and
        // UNKNOWN do nothing further.
        Instance._netState = netState;

        if (Instance._netState == NetworkState.CONNECTED)
        {
            if (DisconnectForm.Find() != null)
            {
                DisconnectForm.Find().actionButtonDisable();
                Instance.StartCoroutine(_waitReconnect());
            }
        }
        else if (Instance._netState == NetworkState.NO_NETWORK || Instance._netState == NetworkState.DISCONNECTED)
        {
            Instance.Reconnect("CONNECTION_ERROR_NO_NETWORK");
        }
        else if (Instance._netState == NetworkState.NO_INTERNET)
        {
            Instance.Reconnect("CONNECTION_ERROR_NO_INTERNET");
        }
    }
    
    /// <summary>
    /// The one-second delay happens while the button is disabled. The form is looked up again,
    /// because it may have closed in the meantime.
    /// </summary>
    private static IEnumerator _waitReconnect()
    {
        yield return new WaitForSeconds(1);
        if (DisconnectForm.Find() != null)
            DisconnectForm.Find().pressActionButton();
    }

    /// <summary>
    /// Closed and Fail show the login form, Banned also shows the ban message, and Guest plays the
    /// comic and then opens style selection instead of the login form.
    /// </summary>
    private static void HandleLoginResult(LoginResult loginResult)
    {
        if (loginResult == LoginResult.Closed || loginResult == LoginResult.Fail)
        {
            Widget.Spawn<LoginForm>();
        }
        else if (loginResult == LoginResult.Banned)
        {
            Widget.Spawn<LoginForm>();
            BanMessage.Show();
        }
        else if (loginResult == LoginResult.Guest)
        {
            #region new comic logic
            ComicForm.Show(() =>
            {
                Logic.Tutorial.sendNewConvertionsStatistics("end_watch");
                // Вместо выпуска LoginForm вставляем SelectStyleForm
                Gui.LoadingForm.Close();
                Widget.Spawn<Gui.SelectStyleForm>();
            });
            #endregion
        }
        else if (loginResult == LoginResult.Success)
        {
            // On Success, the store's pending purchases are checked, or queried on Android. If
            // billing is not ready yet, the query is retried after 60 seconds.
            Social.PublishUtil.getLastTimeBestReward();
            if(Config.Platform.iOS_Device)
            {
                LogicSession.addTask(new CustomTask(()=>StoreHandler.ProductListLoaded,()=>StoreManager.CheckForPendingTransactions(),true,"StoreManager.CheckForPendingTransactions"));
            }
            else if(Config.Platform.Android_Device)
            {
                if(GoogleIABManager.IsBilligSupported)
                {
                    GoogleIABManager.queryInventory();
                }
                else
                {
                    Log.e("Calling queryInventory while billing is not ready or not supported, sheduling at 60 secs...");
                    Instance.StartCoroutine(GoogleIABHandler.SheduleInventoryQuery(60f));
                }
            }
            SocialApi.RestoreChildSocialApi();
            // Form effects are switched off while the main screens open at once, and the previous
            // setting is restored afterwards.
            bool oldEnableFx = Gui.Form.enableFx;
            Gui.Form.enableFx = false;
            Gui.MainForm.ClearHistory();
            Gui.LoadingForm.Close();
            Gui.Map.MapForm.Show();
            Gui.Hud.HudForm.Show();
            Gui.Widget.Spawn<Gui.TaskQuests.TaskQuestPanel>();
            Gui.Form.enableFx = oldEnableFx;
        }
    }

    private static bool IsLoggenIn()
    {
        return NetworkClient.isLogin();
    }

    /// <summary>
    /// Locks the UI for up to 30 seconds with a handler that reconnects without force. The callback
    /// hides the lock before passing the result on.
    /// </summary>
    private static void Login(string username, string password, Action<LoginResult> callback)
    {
        WaitForm.show(UI_LOCK_TAG, 30.0, delegate { Instance.Reconnect(false); });
        NetworkClient.Login(username, password, loginResult =>
        {
            WaitForm.hide(UI_LOCK_TAG);
            callback(loginResult);
        });
    }

    /// <summary>
    /// A null provider, failed social login or missing user data gives onLoginGame(Fail). Otherwise
    /// the provider's credentials log in to the game server. Only non-success results are forwarded
    /// to onLoginGame from here, and success stores the provider as MainSocialApi.
    /// </summary>
    public static void LoginAndPlay(SocialApi credentialsProvider)
    {
        if (credentialsProvider == null)
        {
            onLoginGame(LoginResult.Fail);
            return;
        }

        credentialsProvider.Login(delegate(bool isSuccess, SocialUserData userData, string errorMesssage)
        {
            if (isSuccess && userData != null)
            {
                // Set before the server answers, so it holds the last provider that supplied
                // credentials even when the server rejects them.
                CredentialsProvider = credentialsProvider;
                string username = userData.GetLoginName();
                string password = userData.GetLoginPass();

                Login(username, password, loginResult =>
                {
                    if (loginResult == LoginResult.Success)
                    {
                        MainSocialApi = credentialsProvider;
                    }

                    if (loginResult != LoginResult.Success)
                    {
                        onLoginGame(loginResult);
                    }
                });
            }
            else
            {
                onLoginGame(LoginResult.Fail);
            }
        });
    }

    /// <summary>
    /// First login with no stored provider. Each ActionStack.Push puts its step in front of the
    /// chain, so the steps run in reverse order of pushing. Example on iOS: log loginStart, native
    /// login, then log loginEnd and LoginAndPlay with the native provider if that login succeeded,
    /// or with the guest provider if it failed.
    /// </summary>
    private static void LoginAndPlay_FirstLogin()
    {
        SocialApi mainApi = SocialApi.InstanceOf<GuestSocialApi>();

        // The lambda captures mainApi as a variable, so the native login callback's reassignment
        // changes which provider LoginAndPlay and the loginEnd log use.
        Action complete = () => LoginAndPlay(mainApi);
        ActionStack.Push(ref complete, () =>
        {
            FlurryStatistics.logEvent("loginEnd" + mainApi.GetType().Name);
        });

        SocialApi nativeApi = null;
        if (Config.Platform.Android)
        {
            nativeApi = SocialApi.InstanceOf<GooglePlaySocialApi>();
        }
        else if (Config.Platform.iOS)
        {
            nativeApi = SocialApi.InstanceOf<GameCenterSocialApi>();
            // The authentication error message is suppressed only during this silent attempt, and
            // the callback switches it back on.
            GameCenterSocialApi.EnableAuthenticationErrorMessage = false;
        }

        if (nativeApi != null)
        {
            ActionStack.Push(ref complete, (Action tail) => nativeApi.Login((isSuccess, userData, errorMesssage) =>
            {
                if (Config.Platform.iOS)
                    GameCenterSocialApi.EnableAuthenticationErrorMessage = true;
                if (isSuccess)
                    mainApi = nativeApi;
                tail();
            }));
            ActionStack.Push(ref complete, () =>
            {
                FlurryStatistics.logEvent("loginStart" + nativeApi.GetType().Name);
            });
        }
        else {
            ActionStack.Push(ref complete, () =>
            {
                FlurryStatistics.logEvent("loginStart" + mainApi.GetType().Name);
            });
        }
        

        complete();
        return;
    }

    public static void LoginAndPlay()
    {
        SocialApi mainSocial = MainSocialApi;
        if (mainSocial != null)
        {
            LoginAndPlay(mainSocial);
        }
        else
        {
            LoginAndPlay_FirstLogin();
        }
    }

    /// <summary>
    /// Links the current account to targetSn. Steps are pushed in front of the chain, so they run
    /// in this order: choose a network if targetSn is null, guest login and game-server login when
    /// not logged in, migration, then complete. Any failing step jumps to complete, which clears
    /// IsRegistering and reconnects if requested.
    /// </summary>
    public static void Register(SocialApi targetSn)
    {
        bool reconnectOnComplete = false;
        Action complete = () =>
                            {
                                IsRegistering = false;
                                if (reconnectOnComplete)
                                {
                                    Instance.Reconnect();
                                }
                            };

        Action tail;

        tail = ActionStack.empty;
        ActionStack.Push(ref tail, complete);

        ActionStack.Push(ref tail, (Action next) =>
                    {
                        MigrateUtil.Migrate(targetSn, (bool success) =>
                                            {
                                                if (success)
                                                {
                                                    // A successful migration forces a reconnect with
                                                    // auto login under the new provider, which is
                                                    // persisted through MainSocialApi.
                                                    reconnectOnComplete = true;

                                                    Instance._bRelogin = true;       // dup logout xml-answer deauth our client
                                                    // и мы не можем отловить это в LS
                                                    MainSocialApi = targetSn;
                                                }
                                                next();
                                            });
                    });

        // The lambdas below read username and password only when they run, so the game-server
        // login sees the values the guest login step has just filled in.
        if (!IsLoggenIn())
        {
            string username = String.Empty;
            string password = String.Empty;
            ActionStack.Push(ref tail, (Action next) =>
                        Login(username,
                              password,
                              loginResult =>
                                {
                                    if (loginResult == LoginResult.Success)
                                    {
                                        NetworkClient.SendQuery("get.hero", new GetHeroRequestProtocolModel() { login = true });

                                        // register
                                        next();
                                    }
                                    else
                                    {
                                        complete();
                                    }
                                })
            );
            ActionStack.Push(ref tail, (Action next) => SocialApi.InstanceOf<GuestSocialApi>().Login((success, userData, error) =>
            {
                if (success)
                {
                    username = userData.GetLoginName();
                    password = userData.GetLoginPass();

                    // auto login to account
                    next(); // auto register
                }
                else
                {
                    complete();
                }
            }));

            // When a login was needed, a forced reconnect without auto login follows at the end,
            // even if migration fails. A later successful migration switches _bRelogin back on.
            reconnectOnComplete = true;
            Instance._bRelogin = false;
        }

        if (targetSn == null)
        {
            // Closing the dialog without a choice ends the chain with complete.
            ActionStack.Push(ref tail, (Action next) => MigrateDialogForm.Show(snApi =>
            {
                if (snApi != null)
                {
                    targetSn = snApi;
                    next();
                }
                else
                {
                    complete();
                }
            }));
        }

        // Set just before the chain starts, so onLoginGame ignores results produced by the login
        // steps above.
        IsRegistering = true;
        tail();
    }

    public static bool CanRegister()
    {
        return MainSocialApi is GuestSocialApi;
    }

    /// <summary>
    /// The provider is restored lazily from the type name saved under "AUTH_SN_API". An unknown or
    /// unsupported name leaves it null, so the key is read again on every access.
    /// </summary>
    public static SocialApi MainSocialApi
    {
        get
        {
            if (mainSocialApi == null && PlayerPrefs.HasKey("AUTH_SN_API"))
            {
                string socialType = PlayerPrefs.GetString("AUTH_SN_API", String.Empty);
                if (socialType == typeof(GuestSocialApi).Name)
                {
                    mainSocialApi = SocialApi.InstanceOf<GuestSocialApi>();
                }
                else if (socialType == typeof(FacebookSocialApi).Name)
                {
                    mainSocialApi = SocialApi.InstanceOf<FacebookSocialApi>();
                }
                else if(socialType == typeof(TwitterSocialApi).Name)
                {
                    mainSocialApi = SocialApi.InstanceOf<TwitterSocialApi>();
                }
                else if (socialType == typeof(GooglePlusSocialApi).Name)
                {
                    mainSocialApi = SocialApi.InstanceOf<GooglePlusSocialApi>();
                }
                else if (socialType == typeof(GooglePlaySocialApi).Name)
                {
                    mainSocialApi = SocialApi.InstanceOf<GooglePlaySocialApi>();
                }
                else if (socialType == typeof(GameCenterSocialApi).Name)
                {
                    mainSocialApi = SocialApi.InstanceOf<GameCenterSocialApi>();
                }
            }
            return mainSocialApi;
        }

        // Setting null deletes the saved key, and any other value saves its type name. PlayerPrefs
        // is flushed on every assignment.
        private set
        {
            if (value == null)
            {
                PlayerPrefs.DeleteKey("AUTH_SN_API");
            }
            else
            {
                string socialType = value.GetType().Name;
                PlayerPrefs.SetString("AUTH_SN_API",socialType);
            }
            PlayerPrefs.Save();
            mainSocialApi = value;
        }
    }

    public static void HeroUnregFix()
    {
        MainSocialApi = null;
    }

    public static SocialApi CredentialsProvider { get; private set; }

    /// <summary>
    /// Queues the reaction on LogicSession. Success and Guest wait until _isAnimationLoaded is
    /// true, while other results run at once after a log line. Results that arrive during Register
    /// are dropped.
    /// </summary>
    public static void onLoginGame(LoginResult result)
    {
        if (IsRegistering)
            return;

        LogicSession.addTask(new CustomTask(
            () =>
            {
                if (result == LoginResult.Success || result == LoginResult.Guest)
                    return _isAnimationLoaded;

                Log.i("Suspicious login result = {0}", result);
                return true;
            },
            () =>
            {
                if (result == LoginResult.Success)
                {
                    _onLoginEnterGame();
                }
                else
                {
                    HandleLoginResult(result);
                }
            }, true, "Enter game"));
    }

    /// <summary>
    /// Requests the hero with login flag, queues the shop query, then switches to the main screens
    /// without waiting for either response. The hero callback later sets up encryption,
    /// subscriptions, tutorial state, hot news and any NPC dialog.
    /// </summary>
    private static void _onLoginEnterGame()
    {
        GetHeroRequestProtocolModel model = new GetHeroRequestProtocolModel();
        model.login = true;
        ClientMsg heroLoginMsg = NetworkClient.SendQuery("get.hero", model);
        heroLoginMsg.addEventListener((netEvt =>
        {
            NetworkQueryEvent heroLoadEvent = netEvt as NetworkQueryEvent;
            // A failed or missing hero response reconnects without force.
            if (heroLoadEvent == null || !heroLoadEvent.isSuccess)
            {
                Log.e("Invalid response");
                Instance.Reconnect(false);
                return false;
            }


            // Parse hero response
            HeroLoginDataResponseProtocolModel heroLoadedModel = null;
            if (heroLoginMsg.hasNetworkData)
            {
                heroLoadedModel = heroLoginMsg.GetModel<HeroLoginDataResponseProtocolModel>();
            }
            else
            {
                Log.e("Login data is missed");
            }

            if (heroLoadedModel == null)
                return false;

            if (Log.IsActive)
            {
                Log.i("Command «enter.enter» callback: hero data: {0}", heroLoadedModel);
            }

            // The time token arrives as Base64 and is decoded to bytes for ModelFactory. An empty
            // token leaves encryption untouched.
            if (!String.IsNullOrEmpty(heroLoadedModel.timeToken))
                ModelFactory.InitEncryptionSystem(System.Convert.FromBase64String(heroLoadedModel.timeToken));

            if (heroLoadedModel.heroId != 0)
            {
                Common.Platform.SendWallPostURL(heroLoadedModel.heroId);
                Parse.trySubscribe(heroLoadedModel.heroId);
            }

            Gui.TutorialForm.ForceUpdateState();

            Gui.HotNewsForm.Show(heroLoadedModel.heroId);

            if (heroLoadedModel.toteInfo != null)
            {
                Gui.NpcDialogForm.Show(heroLoadedModel.toteInfo);
            }

            return false;
        }));

        NetworkClient.SendQuery("shop.next", null);

        HandleLoginResult(LoginResult.Success);
    }

    /// <summary>
    /// Outside the editor the given locale replaces the current one. Any empty locale, or one other
    /// than en_US or ru_RU, falls back to en_US, so a French system ends as en_US.
    /// </summary>
    public void initGameLanguage(string forceLocale)
    {
        if (!Application.isEditor)
        {
            _setGameLanguage(forceLocale);
        }

        if (String.IsNullOrEmpty(gameLanguageFull) || !IsValidLanguage(gameLanguageFull))
        {
            Log.e("Invalid locale '{0}', swith to '{1}'", gameLanguageFull, "en_US");
            _setGameLanguage("en_US");
        }

        Log.i("GameLanguage switch  to '" + gameLanguageFull + "'");
    }

    /// <summary>
    /// Turns underscores into hyphens for the culture id, so "en_US" gives "en-US". A locale the
    /// CultureInfo constructor does not know throws here, before the compact and short forms are
    /// set.
    /// </summary>
    private void _setGameLanguage(string forceLocale)
    {
        gameLanguageFull = forceLocale;
        gameLanguageCultureID = gameLanguageFull.Replace('_', '-');
        gameCultureInfo = new System.Globalization.CultureInfo(gameLanguageCultureID);
        gameLanguageCompact = LanguageIds.getLocaleCompact(gameLanguageFull);
        gameLanguageShort = LanguageIds.getLocaleShort(gameLanguageFull);
    }

    /// <summary>
    /// Maps the system language to a locale. Unlisted languages give en_US, and Portuguese maps to
    /// pt_BR.
    /// </summary>
    private static string _getPlatformGameLanguage()
    {
        SystemLanguage language = Application.systemLanguage;
        switch (language)
        {
            case SystemLanguage.Russian:
                return "ru_RU";
            case SystemLanguage.English:
                return "en_US";
            case SystemLanguage.French:
                return "fr_FR";
            case SystemLanguage.Polish:
                return "pl_PL";
            case SystemLanguage.German:
                return "de_DE";
            case SystemLanguage.Korean:
                return "ko_KR";
            case SystemLanguage.Portuguese:
                return "pt_BR";
            case SystemLanguage.Spanish:
                return "es_ES";
            case SystemLanguage.Turkish:
                return "tr_TR";
        }

        return "en_US";
    }

    public static bool IsValidLanguage(string language)
    {
        return language == "en_US"
            || language == "ru_RU";
    }

    // Возвращает расширенный код языка (ca_XY), по разделам:
    //      ISO 639-1 aa - от a до z - язык
    //      ISO 3166-1 XY - от A до Z - страна
    public static string getLocaleFull()
    {
        return gameLanguageFull;
    }

    // Возвращает код языка в веб-формате (ca-XY), по разделам:
    //      ISO 639-1 aa - от a до z - язык
    //      ISO 3166-1 XY - от A до Z - страна
    public static string getLocaleCultureID()
    {
        return gameLanguageCultureID;
    }

    // Возвращает CultureInfo язык в формате .net
    public static System.Globalization.CultureInfo getLocaleCultureInfo()
    {
        return gameCultureInfo;
    }

    // Возвращает код языка (caXY), по разделам:
    //      ISO 639-1 aa - от a до z - язык
    //      ISO 3166-1 XY - от A до Z - страна
    public static string getLocaleCompact()
    {
        return gameLanguageCompact;
    }

    // Возвращает укороченый код языка (ca)
    //      ISO 639-1 aa - от a до z - язык
    public static string getLocaleShort()
    {
        return gameLanguageShort;
    }

    /// <summary>
    /// Loads texts for the current locale and, on success, invalidates all GUI text so it redraws
    /// in that language. Failure is only logged.
    /// </summary>
    private void _tryInitLocale()
    {
        string locale = getLocaleFull();

        if (Localization.Load(locale))
        {
            Log.i("Locale ({0}) successfully initialized", locale);
            GuiSystem.InvalidateAllText();
        }
        else
        {
            Log.e("Locale ({0}) initialization failed", locale);
        }
    }

    /// <summary>
    /// Applies the platform language and the Russian-locale flag, then starts native platform
    /// setup.
    /// </summary>
    public void initGameData()
    {
        initGameLanguage(_getPlatformGameLanguage());
        updateRussianLocaleState();
        logProgress("initGameLanguage");
        Common.Platform.InitNativePlatform();
    }

    public static void updateRussianLocaleState()
    {
        Logic.GameData.isRussianLocale = (getLocaleFull() == "ru_RU");
    }

    public void OnNativePlatformInited()
    {
        StartCoroutine(LoadStartupBundles());
    }

    /// <summary>
    /// Initializes the locale, waits one frame, then queues the data-loading tasks.
    /// </summary>
    public IEnumerator LoadStartupBundles()
    {
        Statistics.FlurryStatistics.logEvent("startLoading");
        _tryInitLocale();
        yield return null;

        _LoadGameData();

        yield break;
    }

    /// <summary>
    /// Returns null when client_meta cannot be loaded. Otherwise it maps each bundle path under
    /// meta/bundles to its size.
    /// </summary>
    private Dictionary<string, long> _loadBundlesSize()
    {
        Dictionary<string, long> _retDict = new Dictionary<string, long>();

        CStorageFolder root = ResourceLoader.loadData("client_meta", null, true, false);
        if (null == root)
            return null;

        CStorageFolder boundHashList = root.GetFolderMustPresent("meta").GetFolderMustPresent("bundles");

        _getBundlesSize(_retDict, boundHashList, string.Empty);

        return _retDict;
    }

    /// <summary>
    /// Recurses through folders joining names with a backslash, and a "size" item records the size
    /// under its folder's path. Example: meta/bundles/ui/main/size holding 2048 adds "ui\main" with
    /// 2048. Dictionary.Add throws if that path is already present.
    /// </summary>
    private void _getBundlesSize(Dictionary<string, long> boudlesSizes, CStorageFolder root, string path)
    {
        if (null == root)
            return;

        foreach (CStorageItem si in root.Items)
        {
            if (si is CStorageFolder)
            {
                var fullPath = si.Name;
                if (!string.IsNullOrEmpty(path))
                    fullPath = path + "\\" + fullPath;

                _getBundlesSize(boudlesSizes, si as CStorageFolder, fullPath);
            }
            else if (si.Name == "size")
            {
                long bSize = si.asInt64();
                boudlesSizes.Add(path, bSize);
            }
        }
    }

    /// <summary>
    /// Queues four loaders on LogicSession: one-time game data init, prototypes, animations, and
    /// finally a task that starts connecting with auto login.
    /// </summary>
    public void _LoadGameData()
    {
        LoadResourcesTask loader = null;

        loader = new Logic.LoadResourcesTask(LogicSession);
        LogicSession.addTask(loader);
        loader.taskManager.addTask(new CustomTask(() => true,
                                                  () => // run
                                                  {
                                                      if (!LogicSession.bStartInited)
                                                      {
                                                          StartCoroutine(LogicSession.initGameData());
                                                      }
                                                  },
                                                  true, // parallel
                                                  () => // check for completed/finished
                                                  {
                                                      // Completes only once LogicSession reports its start
                                                      // data initialized, then bumps the loading bar by
                                                      // 0.1. For example, 0.3 becomes 0.4.
                                                      bool completed = LogicSession.bStartInited;

                                                      if(completed)
                                                      {
                                                          var loadingForm = LoadingForm.Get();
                                                          if (loadingForm != null)
                                                              loadingForm.SetTotalProgress(loadingForm.getTotalProgress() + 0.1f);

                                                          logProgress("initGameData");
                                                      }

                                                      return completed;
                                                   },
                                                   "FirstAppInit"));


        loader = new Logic.LoadResourcesTask(LogicSession);
        LogicSession.addTask(loader);
        loader.taskManager.addTask(new Logic.LoadPrototypesTask());

        loader = new Logic.LoadResourcesTask(LogicSession);
        LogicSession.addTask(loader);
        loader.taskManager.addTask(new Logic.LoadAnimationsTask());

        LogicSession.addTask(new CustomTask(() => { return true; }, () =>
        {
            _connectToFrontServer(true);
        }, "Add Custom tasks"));
    }

    /// <summary>
    /// Adds two tasks. The first stops and drops any downloader left from an earlier connection.
    /// The second waits until the server config is OK and no downloader exists, creates one on the
    /// config's web server, and completes once that downloader can be removed.
    /// </summary>
    private void _addTaskLoadExternalResources(LoadResourcesTask loader)
    {
        Log.d("Add tasks for load external resources.");

        loader.taskManager.addTask(new CustomTask(() => { return true; },
                                                  () => // run
                                                  {
                                                      if (_resDownloader != null)
                                                      {
                                                          Log.d("Break previous 'downloading external resources' process.");
                                                          _resDownloader.stop();
                                                          _resDownloader = null;
                                                      }
                                                  },
                                                  true, // parallel
                                                  ()=> true,// check for completed/finished, previous tasl may be complete
                                                  "Break download external resources"
                                                  ));
  
        loader.taskManager.addTask(new CustomTask(() => { return _serverConfigState == ConfigInitState.OK && null == _resDownloader; },
                                                  () => // run
                                                  {
                                                      Log.d("Start new 'downloading external resources' process.");
                                                      _resDownloader = new ResourceDownloader("http://" + ServerConfig.webServer, loader);
                                                  },
                                                  true, // parallel
                                                  () => // check for completed/finished
                                                  {
                                                      if (_resDownloader != null)
                                                      {
                                                          if (_resDownloader.canRemove)
                                                          {
                                                              _resDownloader = null;
                                                          }
                                                          else
                                                          {
                                                              return false;
                                                          }
                                                      }
                                                      return true;
                                                  },
                                                  "Download external resources"));
    }

    public void downloadExtRes(ResourceDownloader.DownloadTask task)
    {
        // Runs one download as a coroutine on this object, so StopAllCoroutines in
        // OnApplicationQuit also ends it.
        StartCoroutine(_downloading(task));
    }

    private IEnumerator _downloading(ResourceDownloader.DownloadTask task)
    {
        yield return null; // need for deprovoke error in 'WWW()'

        if (task.isBreaking)
        {
            Log.d("DownloadTask break by external command after starting, resource: {0}", task.url.AbsoluteUri);
            yield break;
        }

        if (!task.isJob)
        {
            yield break;
        }

        var url = task.url.AbsoluteUri;
        // The tick count is appended as a query parameter to bypass cached copies.
        url += string.Format("?nocache={0}", System.DateTime.Now.Ticks);
        WWW www = new WWW(url);

        Log.d("Try download file: {0}", url);

        float time = Time.realtimeSinceStartup;
        float lastProgerss = www.progress;
        // Polls every 0.1 s. A download fails when its progress value stays unchanged for more
        // than 10 s, and any progress change restarts that timer. It also stops when the task
        // stops being a job.
        while (!www.isDone)
        {
            if (lastProgerss == www.progress)
            {
                if (Time.realtimeSinceStartup - time > 10f)
                {
                    task.setError();
                    Log.e("DownloadTask break by timeout, while downloading resource: {0}", task.url.AbsoluteUri);
                    break;
                }
            }
            else
            {
                time = Time.realtimeSinceStartup;
            }

            yield return new WaitForSeconds(0.1f);

            if (!task.isJob)
                break;
        }

        // After the loop, a task that is still a job finishes with an error for a WWW error or an
        // empty body, and with complete plus data otherwise.
        if (task.isBreaking)
        {
            Log.e("DownloadTask break by external command, while downloading resource: {0}", task.url.AbsoluteUri);
        }
        else if (task.isJob)
        {
            if (!string.IsNullOrEmpty(www.error))
            {
                task.setError();
                Log.e("DownloadTask finised by error:{0}, while downloading resource: {1}", www.error, task.url.AbsoluteUri);
            }
            else if (www.bytes == null || www.bytes.Length == 0)
            {
                task.setError();
                Log.e("DownloadTask finised: 'Received data is empty', while downloading resource: {0}", task.url.AbsoluteUri);
            }
            else
            {
                task.setComplete();
                task.data = www.bytes;
            }
        }
    }

    /// <summary>
    /// Chains the post-download loaders through callbacks, so each adds its task only after the
    /// previous one has finished. The order is client config, shared config, radio playlist, hot
    /// news, news prototypes, then external localizations.
    /// </summary>
    public void extResDownloadComplete(LoadResourcesTask loader)
    {
        Log.i("External resources download complete.");

        _loadClientConfig(loader, ((cc) =>
        {
            _loadSharedConfig(cc, loader, (() =>
            {
                _loadRadioPlayList(loader, () =>
                {
                    _loadHotNewsConfig(loader, () =>
                    {
                        _loadNewsProtoData(loader, () =>
                        {
                            _loadExtLocalization(loader);
                        });
                    });
                });
            }));
        }));
    }

    public void extResDownloadError()
    {
        Log.i("External resources download error.");
    }

    /// <summary>
    /// The run step is empty, and the work happens in the completion check, which completes on its
    /// first call after passing the client config text on.
    /// </summary>
    private void _loadClientConfig(LoadResourcesTask loader, Action<string> callback)
    {
        loader.taskManager.addTask(new CustomTask(() => { return true; }, // can run
                                                   () =>
                                                   {
                                                   }, // run
                                                   true, // parallel
                                                   () =>
                                                   {
                                                       string clientConfig;
                                                       ExtResources.getTextResource("config/client_config", out clientConfig);
                                                       callback(clientConfig);
                                                       return true;
                                                   },
                                                   "Load client config"));
    }

    private void _loadSharedConfig(string clientConfig, LoadResourcesTask loader, Action callback)
    {
        loader.taskManager.addTask(new CustomTask(() => { return true; }, // can run
                                                   () =>
                                                   {
                                                   }, // run
                                                   true, // parallel
                                                   () =>
                                                   {
                                                       string sharedConfig;
                                                       ExtResources.getTextResource("config/shared_config", out sharedConfig);
                                                       // Client and shared config are installed together,
                                                       // which also triggers the client config refresh
                                                       // subscribers set up in Awake.
                                                       Config.SetupClinetConfigData(clientConfig, sharedConfig);
                                                       callback();
                                                       return true;
                                                   },
                                                   "Load shared config"));
    }

    private void _loadRadioPlayList(LoadResourcesTask loader, Action callback)
    {
        loader.taskManager.addTask(new CustomTask(() => { return true; }, // can run
                                                   () =>
                                                   {
                                                   }, // run
                                                   true, // parallel
                                                   () =>
                                                   {
                                                       byte[] radioPlayListContent;
                                                       // A missing playlist is only logged, and the chain
                                                       // continues.
                                                       if (ExtResources.getBinaryResource("radio/playlist", out radioPlayListContent))
                                                       {
                                                           Radio.StationCache.instance.init(radioPlayListContent);
                                                       }
                                                       else
                                                       {
                                                           Log.e("Radio playlist not found.");
                                                       }
                                                       callback();
                                                       return true;
                                                   },
                                                   "Load radio playlist"));
    }

    private void _loadHotNewsConfig(LoadResourcesTask loader, Action callback)
    {
        loader.taskManager.addTask(new CustomTask(() => { return true; }, // can run
                                                   () =>
                                                   {
                                                   }, // run
                                                   true, // parallel
                                                   () =>
                                                   {
                                                       string hotnews;
                                                       if (ExtResources.getTextResource("hotnews/hotnews", out hotnews))
                                                       {
                                                           _loadHotNewsConfigFromStringData(hotnews);
                                                       }
                                                       callback();
                                                       return true;
                                                   },
                                                   "Load hot news config"));
    }

    /// <summary>
    /// Loads the news prototypes into a temporary dictionary and then copies them into the game
    /// data by id. Existing ids are overwritten and others are kept.
    /// </summary>
    private void _loadNewsProtoData(LoadResourcesTask loader, Action callback)
    {
        loader.taskManager.addTask(new CustomTask(() => { return true; }, // can run
                                                   () =>
                                                   {
                                                   }, // run
                                                   true, // parallel
                                                   () =>
                                                   {
                                                       string newsPrototype;
                                                       if (ExtResources.getTextResource("prototypes/news", out newsPrototype))
                                                       {
                                                           var newsProto = Logic.GameData.getNews();
                                                           Dictionary<int, Logic.News> tmp = new Dictionary<int, News>();
                                                           var protoDataLoader = new ProtoDataLoader();
                                                           protoDataLoader.type = typeof(Logic.News);
                                                           protoDataLoader.protoContainer = tmp;
                                                           protoDataLoader.loadPrototype(newsPrototype);

                                                           foreach (var item in tmp)
                                                           {
                                                               newsProto[item.Key] = item.Value;
                                                           }
                                                       }
                                                       callback();
                                                       return true;
                                                   },
                                                   "Load news proto data"));
    }

    /// <summary>
    /// The run step fetches the queue of localization files. Each completion check loads one file
    /// and returns false until the queue is empty, so the files are spread over several checks. A
    /// null queue completes at once.
    /// </summary>
    private void _loadExtLocalization(LoadResourcesTask loader)
    {
        Queue<string> localizations = null;
        loader.taskManager.addTask(new CustomTask(() => { return true; }, // can run
                                                   () =>
                                                   {
                                                       localizations = ExtResources.getLocalizationsFileName();
                                                   }, // run
                                                   true, // parallel
                                                   () =>
                                                   {
                                                       if (localizations != null)
                                                       {
                                                           if (localizations.Count == 0)
                                                           {
                                                               localizations = null;
                                                               return true;
                                                           }
                                                           var file = localizations.Dequeue();
                                                           byte[] fileBytes;
                                                           if (Manager.loadBinaryFile(file, out fileBytes))
                                                           {
                                                               string lang = System.Text.Encoding.UTF8.GetString(fileBytes);
                                                               // Files that are unreadable or decode to empty text
                                                               // are skipped without logging.
                                                               if (!string.IsNullOrEmpty(lang))
                                                               {
                                                                   Common.TextManager.Singleton.loadExternalLocalization(file, lang);
                                                               }
                                                           }
                                                           return false;
                                                       }
                                                       return true;
                                                   },
                                                   "Load external localization"));
    }
    #endregion
}
