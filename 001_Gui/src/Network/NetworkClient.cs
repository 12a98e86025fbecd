/*
 * Wraps one SmartFox client connection: connecting, logging in, sending extension messages and
 * turning server replies into events for a NetworkEventDispatcher. SmartFox event handlers only
 * store results in fields and set invoke flags. service, called once per frame, pumps the SmartFox
 * event queue, then runs the connect, disconnect and login callbacks and services the dispatcher,
 * so callbacks fire from the caller's update loop. Handlers drop events from any client other than
 * the current _smartFox. Connect must have created the client before Login is called.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using Logic;
using Logic.ProtocolModels;
using Gui;
using SmartFoxClientAPI;
using SmartFoxClientAPI.Data;
using proto.protobuf.util;
using LitJson;

namespace Network
{
    public sealed class NetworkClient
    {
        public const string REQ_CONNECT = "connect";
        public const string REQ_LOGIN = "login";
        /// <summary>
        /// Extension name passed to SendXtMessage with every outgoing message.
        /// </summary>
        public const string xtName = "GameHandler";

        private const string DEF_ZONE = "RingZone2";
        
        /// <summary>
        /// Current connection. It is null before Connect, after the connection is lost, and after
        /// Disconnect finds no live connection; Connect does nothing while it is non-null.
        /// </summary>
        private SmartFoxClient _smartFox;

        private NetworkEventDispatcher _dispatcher;
        /// <summary>
        /// Each callback has result fields and an invoke flag. SmartFox handlers fill the fields
        /// and set the flag, and service later reads them. The connect and login callbacks are
        /// cleared after one call, so each fires once per request; the disconnect callback is kept.
        /// </summary>
        private Action<bool, bool, string> _connectCallback;
        private bool _connectCallback_isConnect;
        private bool _connectCallback_isValidProtocol;
        private string _connectCallback_Error = string.Empty;
        private bool _connectCallback_invokeFlag;
        private Action _disconnectCallback;
        private bool _disconnectCallback_invokeFlag;
        private Action<LoginResult> _loginCallback;
        private LoginResult _loginCallback_param;
        private bool _loginCallback_invokeFlag;

        /// <summary>
        /// Set true only by a successful SmartFox login. Cleared by Login, a failed login, logout
        /// and connection loss.
        /// </summary>
        private bool _isLogin;

        /// <summary>
        /// The SFSEvent events are static and so would deliver events from any SmartFoxClient; each
        /// handler therefore compares the client argument with _smartFox.
        /// </summary>
        public NetworkClient()
        {
            _dispatcher = new NetworkEventDispatcher(this);

            SFSEvent.onConnection += _OnConnection;
            SFSEvent.onConnectionLost += _OnConnectionLost;
            SFSEvent.onDebugMessage += _OnDebugMessage;
            SFSEvent.onJoinRoom += _OnJoinRoom;
            SFSEvent.onLogin += _OnLogin;
            SFSEvent.onLogout += _OnLogout;
            SFSEvent.onExtensionResponse += _OnExtensionResponse;
            SFSEvent.onPublicMessage += _OnPublicMessage;
        }

        public bool isConnected
        {
            get
            {
                return _smartFox != null && _smartFox.IsConnected();
            }
        }

        private void _OnConnection(SmartFoxClient client, bool success, bool validProtocol, string error)
        {
            // Only records the result; service invokes the connect callback on its next pass.
            if (client != _smartFox) return;

            Log.i(success ? "Connection successful." : "Connectin failed: " + error);
            _connectCallback_isConnect = success;
            _connectCallback_isValidProtocol = validProtocol;
            _connectCallback_Error = error;
            _connectCallback_invokeFlag = true;
        }

        private void _OnConnectionLost(SmartFoxClient client)
        {
            if (client != _smartFox) return;
            // The previous check lets through a null client when _smartFox is also null; this
            // stops that case from raising a disconnect.
            if (_smartFox == null) return;
            Log.e("Connection lost.");
            _isLogin = false;
            _disconnectCallback_invokeFlag = true;
            // Clearing the client lets a later Connect build a new one; service clears the
            // dispatcher before it runs the disconnect callback.
            _smartFox = null;
        }

        private void _OnJoinRoom(SmartFoxClient client, Room room)
        {
            if (client != _smartFox) return;
            Log.i("Joined room \"{0}\".", room.GetName());
        }

        public bool isLogin()
        {
            return _isLogin;
        }

        /// <summary>
        /// Failure is reported twice: the login callback gets Fail, and a synthetic
        /// "enter.enter.fail" event goes to the dispatcher. For that event, a numeric error "12"
        /// gives msg "" and code 12, and a text error such as "Bad name" gives msg "Bad name" and
        /// code -1.
        /// </summary>
        private void _OnLogin(SmartFoxClient client, bool success, string name, string error)
        {
            if (client != _smartFox) return;

            if (success)
            {
                _isLogin = true;
                Log.i("Logged in as \"{0}\".", name);
            }
            else
            {
                _isLogin = false;
                Log.e("Login failed: " + error);
                _loginCallback_param = LoginResult.Fail;
                _loginCallback_invokeFlag = true;

                int errorCode = -1;
                JsonData json = new JsonData();

                if (!int.TryParse(error, out errorCode))
                {
                    json.Add("msg", error);
                    json.Add("code", -1);
                }
                else
                {
                    json.Add("msg", string.Empty);
                    json.Add("code", errorCode);
                }

                _dispatcher.addIncomingEvent("enter.enter.fail", json);
            }
        }
        private void _OnLogout(SmartFoxClient client)
        {
            if (client != _smartFox) return;
            _isLogin = false;
        }
        /// <summary>
        /// Both "json" and "bin" payloads use the same handler, which tells them apart by type;
        /// other payload types are ignored.
        /// </summary>
        private void _OnExtensionResponse(SmartFoxClient client, object dataObj, string type)
        {
            if (client != _smartFox) return;
            switch (type)
            {
                case "json":
                case "bin":
                    _HandleXtMessage_Json(dataObj);
                    break;
            }
        }

        private void _HandleXtMessage_Json(object data)
        {
            ModelFactory.MessageWrapper dataWrapper = data as ModelFactory.MessageWrapper;
            // Binary messages carry the command in the wrapper, and JSON messages carry it under
            // the "_cmd" key.
            string cmd = dataWrapper != null ? dataWrapper.cmd : (data as JsonData)["_cmd"].ToString();

            if (!string.IsNullOrEmpty(cmd))
            {
                if (Log.IsActive)
                    Log.i("[INCOMING event]: " + cmd);

                // The event is built before the switch so the login branch can read its parsed
                // error and ban models.
                NetworkEventResponse evt = GetNetworkResponseEvent(cmd, data);

                switch (cmd)
                {
                    case "enter.enter":
                        _loginCallback_param = LoginResult.Success;
                        _loginCallback_invokeFlag = true;
                        break;

                    // Sets the login result from the error code: invalid login or password gives
                    // Guest, a ban gives Banned, and any other code, or no parsed model, gives
                    // Fail.
                    case "enter.fail":
                    case "enter.enter.fail":
                        eErrors errorCode = eErrors.UNKNOWN;

                        ErrorResponseProtocolModel errorResponseProtocolModel = evt.GetModel<ErrorResponseProtocolModel>();

                        if (errorResponseProtocolModel != null)
                        {
                            errorCode = (eErrors)errorResponseProtocolModel.errorCode;
                        }

                        // Unknown codes report Fail.
                        _loginCallback_param = LoginResult.Fail;
                        if (errorCode == eErrors.LOGIN_INVALID_LOGIN_OR_PASSWORD)
                        {
                            _loginCallback_param = LoginResult.Guest;
                        }
                        else if (errorCode == eErrors.LOGIN_HERO_WAS_BANNED)
                        {
                            HeroBanProtocolModel banModel = evt.GetModel<HeroBanProtocolModel>();

                            if (banModel != null)
                            {
                                // A positive period marks a timed ban. endTime is multiplied by
                                // 1000 before conversion, shown in local time, and passed with the
                                // description. Otherwise the description is the only parameter.
                                if (banModel.period > 0)
                                {
                                    string endTime = Common.TextHelper.formatDate(LogicSession.UnixTimeToDateTime(banModel.endTime * 1000d).ToLocalTime());
                                    BanMessage.MessageParams = new string[] { endTime, banModel.description };
                                }
                                else
                                {
                                    BanMessage.MessageParams = new string[] { banModel.description };
                                }
                            }

                            _loginCallback_param = LoginResult.Banned;
                        }

                        _loginCallback_invokeFlag = true;
                        break;
                }
                // Every event, login replies included, also goes to the dispatcher's handlers.
                _dispatcher.addIncomingEvent(evt);
            }
        }

        /// <summary>
        /// A wrapper is replaced by its constructed model. If construction throws, the data becomes
        /// null and the command gets ".fail" appended, for example "shop.buy" becomes
        /// "shop.buy.fail". Data that is not a wrapper, such as JsonData, passes through unchanged.
        /// </summary>
        public static NetworkEventResponse GetNetworkResponseEvent(string command, object data)
        {
            ModelFactory.MessageWrapper wrapper = data as ModelFactory.MessageWrapper;
            if (wrapper != null)
            {
                object message = null;
                try
                {
                    message = ModelFactory.ConstructModel(wrapper);
                }
                catch (Exception e)
                {
                    Log.wtf("Exception thrown constructing model", e);
                    message = null;

                    // 解析失败，追加 .fail 到返回的 cmd 上面
                    command += ".fail";
                }
                data = message;

                if (data != null)
                {
                    if (Log.IsActive)
                    {
                        // Logging only. A list is logged element by element, with each non-null
                        // element treated as AbstractData.
                        if (data is AbstractData)
                        {
                            Log.d("[RECEIVED BIN]: " + data.GetType().Name);
                            Log.d("[RECEIVED data]: " + ((AbstractData)data).ToJsonString());
                        }                        
                        else if (data is List<object>)
                        {
                            foreach (object obj in ((List<object>)data))
                            {
                                if (obj != null)
                                {
                                    Log.d("[RECEIVED BIN]: " + obj.GetType().Name);
                                    Log.d("[RECEIVED data]: " + ((AbstractData)obj).ToJsonString());
                                }
                            }
                        }
                    }
                }
            }

            NetworkEventResponse evt = new NetworkEventResponse(command, data);

            return evt;
        }

        private void _OnPublicMessage(SmartFoxClient client, string message, User sender, int roomId)
        {
            if (client != _smartFox) return;
            Log.d("Pub mess {0}", message);
        }

        private void _OnDebugMessage(SmartFoxClient client, string s)
        {
            if (client != _smartFox) return;
            if (!string.IsNullOrEmpty(s) && Log.IsActive)
            {
                Log.d(s);
            }
        }

        /// <summary>
        /// Send overloads default to no progress form, a timeout of 0 and no timeout handler.
        /// </summary>
        public void Send(string cmd, object data)
        {
            Send(cmd, data, false);
        }

        public void Send(string cmd, object data, bool showProgress)
        {
            Send(cmd, data, showProgress, 0);
        }

        public void Send(string cmd, object data, bool showProgress, double timeOut)
        {
            Send(cmd, data, showProgress, timeOut, null);
        }

        /// <summary>
        /// Transmits right away. When disconnected, the message is dropped with a warning. Null
        /// data becomes an empty JsonObject and AbstractData is converted with ToJson, so the
        /// payload is always sent as "json" to the xtName extension.
        /// </summary>
        public void Send(string cmd, object dataObj, bool showProgress, double timeOut, System.Action timeoutHandler)
        {
            if (Log.IsActive) Log.d("Send: {0}, wait: {1}, timeout: {2}", cmd, showProgress, timeOut);
            if (!isConnected)
            {
                Log.w("Client disconnected, {0}", cmd);
                return;
            }
            object data = dataObj;
            if (data == null) data = new JsonObject();
            // convert: Data -> Hashtable
            if (data is AbstractData)
                data = ((AbstractData)data).ToJson();

            _smartFox.SendXtMessage(xtName, cmd, data, "json");  
            // The wait form is keyed by "send:" plus the command and gets the timeout and handler.
            if (showProgress) Gui.WaitForm.show("send:" + cmd, timeOut, timeoutHandler);
        }

        public ClientMsg SendQuery(string cmd)
        {
            return SendQuery(cmd, null);
        }

        public ClientMsg SendQuery(string cmd, object data)
        {
            return SendQuery(cmd, data, false);
        }

        public ClientMsg SendQuery(string cmd, object data, bool showProgress)
        {
            return SendQuery(cmd, data, showProgress, 0);
        }

        /// <summary>
        /// Unlike Send, this does not call SendXtMessage. It wraps the request in a ClientMsg and
        /// queues it on the dispatcher, and it returns null when disconnected, so callers must
        /// check the result.
        /// </summary>
        public ClientMsg SendQuery(string cmd, object data, bool showNetworkBars, double timeoutInSeconds)
        {
            bool showProgress = showNetworkBars;
            double timeOut = timeoutInSeconds;
            if (Log.IsActive) Log.d("SendQuery: {0}, wait: {1}, timeout: {2}", cmd, showProgress, timeOut);
            if (!isConnected)
            {
                Log.w("Client disconnected, {0}", cmd);
                return null;
            }
            ClientMsg qmsg = new ClientMsg(this, cmd, data, showProgress, timeOut);
            _dispatcher.pushMsg(qmsg);
            return qmsg;
        }

        /// <summary>
        /// Does nothing while a client exists. The callback is kept until _OnConnection reports
        /// back through service. A null connection passes a null ip and port 0 to LoadConfig.
        /// </summary>
        public void Connect(bool debug, XmlDocument configData, Logic.ServerConfig.Server connection, Action<bool, bool, string> callback)
        {
            if (_smartFox != null) return;
            _smartFox = new SmartFoxClient(debug);
            _connectCallback = callback;

            string ip = (connection != null) ? connection.ip : null;
            int port = (connection != null) ? connection.port : 0;
            _smartFox.LoadConfig(configData, ip, port, true);
        }

        public void setDisconnectCallback(Action callback)
        {
            _disconnectCallback = callback;
        }

        /// <summary>
        /// Returns true when a live connection was asked to close; the disconnect callback follows
        /// later through _OnConnectionLost. Otherwise it drops any stale client so Connect can run
        /// again, and returns false.
        /// </summary>
        public bool Disconnect()
        {
            if (isConnected)
            {
                _smartFox.Disconnect();
                return true;
            }
            else
            {
                _smartFox = null;
                return false;
            }
        }

        public void clearDispatcher()
        {
            Log.d("clearDispatcher");
            _dispatcher.clear();
        }

        /// <summary>
        /// Logs into the client's default zone. The result reaches the callback either from
        /// _OnLogin on failure or from the "enter.enter" and "enter.fail" extension replies.
        /// </summary>
        public void Login(string username, string password, Action<LoginResult> callback)
        {
            Log.i("Login: un:" + username);
            _isLogin = false;
            _loginCallback = callback;
            _smartFox.Login(_smartFox.defaultZone, username, password);
        }

        public void Logout()
        {
            if (_smartFox == null) return;
            _smartFox.Logout();
        }

        /// <summary>
        /// The order matters. Queued SmartFox events are processed first so their flags are seen
        /// this frame. The dispatcher is cleared before the disconnect callback runs. The login
        /// callback runs after the dispatcher has serviced the frame's events.
        /// </summary>
        public void service(float deltaTime, float time)
        {
            if (_smartFox != null)
                _smartFox.ProcessEventQueue();

            // connect callback
            if (_connectCallback_invokeFlag)
            {
                _connectCallback_invokeFlag = false;
                if (_connectCallback != null)
                {
                    _connectCallback(_connectCallback_isConnect, _connectCallback_isValidProtocol, _connectCallback_Error);
                    _connectCallback = null;
                }
            }

            // disconnect callback
            if (_disconnectCallback_invokeFlag)
            {
                _disconnectCallback_invokeFlag = false;
                clearDispatcher();
                if (_disconnectCallback != null)
                {
                    _disconnectCallback();
                }
            }

            // event service
            _dispatcher.service(deltaTime, time);

            // login callback
            if (_loginCallback_invokeFlag)
            {
                _loginCallback_invokeFlag = false;
                if (_loginCallback != null)
                {
                    _loginCallback(_loginCallback_param);
                    _loginCallback = null;
                }
            }
        }

        /// <summary>
        /// Looks up the handler for a command type in the dispatcher.
        /// </summary>
        public AbstractHandler getHandler(string cmdType)
        {
            return _dispatcher.getHandler(cmdType);
        }
    }
}
