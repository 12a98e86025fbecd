/*
 * Sets up per-platform services at startup and holds static helpers the GUI calls: question
 * dialogs, coroutine and download helpers, the device id and the platform short name. Init first
 * sets up the analytics SDK, frame rate and screen sleep. It then wires either the Android billing
 * and network objects or the iOS store, whose product list is requested only once the protocol is
 * ready. A share flow spans several members: OnHandleOpenURL stores an incoming URL.
 * SendWallPostURL runs from there when canSendWallpost is set, or after the tutorial ends; it
 * pulls the t token out of that URL and asks the server for a reward, which SharingRewardForm
 * shows.
 */
using UnityEngine;
using System;

using System.Collections;
using System.Collections.Generic;

using Tablets.Billing.Apple;
using Tablets.Billing.GooglePlay;

using Logic;
using Logic.ProtocolModels;

using Gui;

namespace Common {
    /// <summary>
    /// Параметры POST-запроса
    /// </summary>
    public class PostParamPair {
        public string key;
        public string value;

        public PostParamPair(string key, string value) {
            this.key = key;
            this.value = value;
        }
    }
    
	public static class Platform {

        /// <summary>
        /// Platform flags are tested Android first, then iOS; if neither is set, no billing, store
        /// or NetworkManager objects are created, only the SDK, frame-rate, sleep and tutorial
        /// setup.
        /// </summary>
        public static void Init() {
            InitThirdPartySDK();
            // NeverSleep keeps the screen on while the game runs, whatever the device's idle
            // timeout.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            
            if (Config.Platform.Editor) {
                Application.targetFrameRate = 60;
            } else {
                Application.targetFrameRate = 30;
            }
            
            // Each Init call adds another subscription, so _onTutorialFinished runs once per Init
            // call made.
            TutorialForm.tutorialFinished += _onTutorialFinished;

            if (Config.Platform.Android) {
                new GoogleIABHandler();
                new GameObject("GoogleIABManager", typeof(GoogleIABManager));

                NetworkManager.onShowWaitDialog += (isShow) =>
                {
                    Log.d("onShowWaitDialog: Here we " + (isShow ? "displaying" : "hiding") + " the dialog waiting for the connection to the server");
                };

                // Network state changes are logged and forwarded to GameCore.ChangeNetworkState;
                // both handlers are attached before the NetworkManager object is created, so they
                // are in place from its first event.
                NetworkManager.onChangeNetworkState += (state, networkTypeName) =>
                {
                    Log.d("onChangeNetworkState: Network state has changed to state = " + state + ", networkTypeName = " + networkTypeName);
                    GameCore.ChangeNetworkState(state, networkTypeName);
                };

                new GameObject("NetworkManager", typeof(NetworkManager));
                // GameObject.Find returns null when no active object named GameCore exists, and
                // the message is then skipped; otherwise SendMessage invokes GameCore's
                // OnApplicationPause with false, the value Unity passes when the app resumes.
                GameObject gameCoreGo = GameObject.Find("GameCore");
                if(gameCoreGo != null){
                    gameCoreGo.SendMessage( "OnApplicationPause", false );    
                }
                
            } else if (Config.Platform.iOS) {
                new StoreHandler();
                new GameObject(typeof(StoreManager).Name, typeof(StoreManager));
                // The product request is queued on the logic session and runs once
                // LogicSession.bProtoInited is true; inside it, the storeId of every item from
                // GameData.getInAppItems is collected and sent in a single RequestProductList
                // call.
                GameCore.LogicSession.addTask(new CustomTask(() => LogicSession.bProtoInited, () => {
                    var ss = new List<string>();
                    foreach (var x in GameData.getInAppItems()) {
                        ss.Add(x.Value.storeId);
                    }
                    StoreManager.RequestProductList(ss);
                }, true, "iOSInAppRequestProductList"));
            }
        }

        /// <summary>
        /// Запускает переданную корутину из текущего контекста
        /// </summary>
        /// <param name="method"></param>
        /// <summary>
        /// Starts the download of a resource bundle from the given path.
        /// </summary>
        public static WWW getDownloader(string path) {
            // The WWW request starts when it is constructed; the caller keeps the object and
            // yields on it or checks isDone before reading the result.
            return new WWW(path);
        }

        /// <summary>
        /// A static class cannot host coroutines, so the routine runs on TabletCallback.instance
        /// and stops if that object is destroyed or deactivated.
        /// </summary>
        public static void StartCoroutine(IEnumerator method) {
            TabletCallback.instance.StartCoroutine(method);
        }

        private static void _onTutorialFinished(TutorialForm form)
        {
            // A hero id of 0 is treated as no hero yet; SendWallPostURL itself returns early if
            // OnHandleOpenURL has stored no URL.
            if (GameData.hero != null && GameData.hero.id != 0) {
                SendWallPostURL(GameData.hero.id);
            }
        }

        /// <summary>
        /// Only one pending callback is kept: a second ShowQuestionDialog before the answer
        /// replaces it, and the earlier caller is never called back.
        /// </summary>
        private static Action<bool> _showQuestionDialogCallback = null;

        /// <summary>
        /// Создает диалоговое окно с вопросом и выводит его на экран
        /// </summary>
        /// <param name="caption"></param>
        /// <param name="questMsgTag"></param>
        /// <param name="yesBtnTag"></param>
        /// <param name="noBtnTag"></param>
        /// <param name="callback"></param>
        private static ConfirmDialogForm questForm = null;
        /// <summary>
        /// questForm is reused while it is non-null and reset to null once an answer or close
        /// arrives, so the next call spawns a fresh form; the text arguments are passed to the form
        /// setters as tags.
        /// </summary>
        public static void ShowQuestionDialog(string caption, string questMsgTag, string yesBtnTag, string noBtnTag, Action<bool> callback) {
            _showQuestionDialogCallback = callback;

            if (questForm == null) {
                                
                questForm = Widget.Spawn<ConfirmDialogForm>();
            }

            questForm.setTitleText(caption);
            questForm.setMessageText(questMsgTag);

            questForm.setOKText(yesBtnTag);
            questForm.setCancelText(noBtnTag);
            
            questForm.dialogResultAction += ShowQuestionDialogCallback;
            // Closing the dialog reports false; the stored callback is cleared on its first
            // use, so it runs only once.
            questForm.onClose += () => { ShowQuestionDialogCallback(false); };
            questForm.setCloseAsCancel(false);            
        }
        
        /// <summary>
        /// Ответ пользователя на диалоговое окно с вопросом
        /// </summary>
        /// <param name="isPositiveResponse"></param>
        private static void ShowQuestionDialogCallback(bool isPositiveResponse) {
            // Both fields are cleared before the callback runs, so a callback that opens another
            // question dialog gets a new form and keeps its own stored callback; the later onClose
            // call then finds nothing stored and does nothing.
            questForm = null;
            Action<bool> callback = _showQuestionDialogCallback;
            _showQuestionDialogCallback = null;
            if (callback != null) {
                callback(isPositiveResponse);
            }
        }

        public static void InitNativePlatform()
        {
            Log.i("--> InitNativePlatform");
            
            // Native push callbacks are registered only on an iOS device, but GameCore is notified
            // on every platform.
            if(Config.Platform.iOS_Device)
                IOSNative.RegisterStaticCallbacks();
            
            GameCore.Instance.OnNativePlatformInited();
        }

        public static void InitThirdPartySDK()
        {
            // Outside Android and iOS devices key stays null, and the AppsFlyer object is still
            // created and given that null key.
            string key = null;
            if (Config.Platform.Android_Device)
            {
                key = "APPSFLYER_DEV_KEY";
            }else
            if (Config.Platform.iOS_Device)
            {
                key = "APPSFLYER_DEV_KEY";
            }
            
            new GameObject("AppsFlyer", typeof( AppsFlyer ));
            AppsFlyer.setAppsFlyerKey(key);
            AppsFlyer.trackAppLaunch();

        }


        // VK callback analisys 

        static string _wallPostUrl = null;
        static string _platformId;
        static public bool canSendWallpost = false;
        /// <summary>
        /// On an iOS device the native UDID is used, elsewhere Unity's SystemInfo id; dashes are
        /// stripped from either, so "AB-12-CD" becomes "AB12CD".
        /// </summary>
        public static string GetUniqueIdentifier()
        {
            if (Config.Platform.iOS_Device)
            {
                return IOSNative.IOS_GetDeviceUDID().Replace("-", string.Empty);
            }
            else
            {
                return SystemInfo.deviceUniqueIdentifier.Replace("-", string.Empty);
            }
        }

        /// <summary>
        /// The URL and platform id are kept in static fields; while canSendWallpost is false they
        /// wait for SendWallPostURL to run from _onTutorialFinished. The immediate path reads
        /// GameData.hero.id, so hero must be set whenever canSendWallpost is true.
        /// </summary>
        public static void OnHandleOpenURL(string url, string platformId)
        {
            Log.i("###--> OnHandleOpenURL()");
            _wallPostUrl = url;
            _platformId = platformId;
            
            if(canSendWallpost)
                SendWallPostURL(GameData.hero.id);
            
        }
        public static void SendWallPostURL(int clientId)
        {
            if(string.IsNullOrEmpty(_wallPostUrl))
            {
                Log.i("###--> SendWallPostURL cancell, url is NULL!");
                return;
            }
          
            string token = null;
            Uri uri = new Uri(_wallPostUrl);
            string[] queryPairs = uri.Query.Split(new char[] { '#', '?', '&'
            }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string queryString in queryPairs)
            {
                string[] pair = queryString.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
                if (pair.Length > 1 && pair[0] == "t") {
                    token = pair[1];
                    break;
                }
            }
            
            Log.i("###--> SendWallPostURL token = " + token);
            
            if(!string.IsNullOrEmpty(token))
            {
                // Only the token and the stored platform id go into the get.share_reward request;
                // the reply is handled by _onSharingReward.
                var postModel = new GetShareRewardRequestProtocolModel();
                postModel.tokenId = token;
                postModel.platformId = _platformId;
                var cm = GameCore.NetworkClient.SendQuery("get.share_reward",postModel);
                cm.addEventListener(_onSharingReward);
                
            }
            
            // The URL is cleared even when no token was found, so each stored URL is used at most
            // once.
            _wallPostUrl = null;
        }

        private static bool _onSharingReward(Logic.Event evt)
        {
            NetworkQueryEvent e = evt as NetworkQueryEvent;
            ClientMsg cm = e.owner as ClientMsg;
            SharedMessageRewardProtocolModel model = null;
            // On failure, or on a reply without network data, model stays null and
            // SharingRewardForm still starts its session with null.
            if (e.isSuccess && cm != null && cm.hasNetworkData) {
               model = cm.GetModel<SharedMessageRewardProtocolModel>();
            }
            
            SharingRewardForm.Instance.StartSession(model);
           
            return true;
        }

        public static string ShortName()
        {
            // The flags are tested in order and the first true one decides the name.
            if (Config.Platform.Android)
            {
                return "googleplay";
            }
            else
            if (Config.Platform.iOS)
            {
                return "ios";
            }
            else
            if (Config.Platform.Editor)
            {
                return "win";
            }else
            {
                return "unknown";
            }
        }
	}
}
