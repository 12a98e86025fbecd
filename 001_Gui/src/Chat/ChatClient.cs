/*
 * Runs the game's chat connection over a SmartFox client, from fetching a login token through
 * joining chat rooms, routing messages and keeping per-room message histories. SmartFox callbacks
 * arrive on the client's reading thread, so each handler only checks which client raised it and
 * queues an action; service() runs those actions on the game loop, where all history and state
 * changes happen. The connection proceeds in order: token, connect, login, room list update, black
 * list download, then room joins, and each joined room requests its history. Hero, group and war
 * property listeners decide which of the group and war rooms stay joined. Incoming extension
 * commands are decoded into response events and handled by one dispatcher method, which updates
 * histories and raises ChatEvents for the UI.
 */
using Common;
using Gui;
using Logic;
using Logic.Group;
using Logic.ProtocolModels;
using Network;
using proto.protobuf.util;
using SmartFoxClientAPI;
using SmartFoxClientAPI.Data;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

/// <summary>
/// ChatClient
/// </summary>
namespace Chat
{
  /// <summary>
  /// Owns one SmartFox connection at a time in _smartFox; a new one is created by every Enter call
  /// that has a token, and every callback from any other client object is ignored.
  /// </summary>
  public sealed class ChatClient
  {

    ////////////////////////////////////////////////////////////////
    //
    // REQUESTS NAMES
    //
    ////////////////////////////////////////////////////////////////
    const string ChatZone = "Chat";
    /// <summary>
    /// Extension name passed to every Send call; all requests below travel as commands of this one
    /// extension.
    /// </summary>
    const string ChatExt = "ChatHandler";

    /// <summary>
    /// Query sent over the main game connection, not the chat connection, to obtain the chat login
    /// token.
    /// </summary>
    const string GET_TKN = "get.gchtkn";

    /// <summary>
    /// Command strings work both as outgoing request names and as the cmd values matched in
    /// _handleEvent; a reply whose cmd ends in ".fail" is routed to _handleFail with that suffix
    /// stripped.
    /// </summary>
    const string PUB_MSG = "chat.pubMsg";
    const string PRIVATE_MSG = "chat.privMsg";
    const string REMOVED_MESSAGE = "chat.rmMsg";
    const string REMOVED_SET_MESSAGE = "chat.rmMsgSet";
    const string CLEAR_HISTORY = "chat.clHistory";
    const string JOIN_ROOM = "chat.join";
    const string LEAVE_ROOM = "chat.leave";
    const string WARN_MSG = "chat.warn";

    const string MSG_HIST = "chat.history";
    const string KEEP_ALIVE_MSG = "chat.ka";

    const string COMPLAIN = "chat.complain";

    const string CARME_INFO = "chat.carmeInf";

    const string GAG_PROGRESS = "chat.gp";
    const string GAG_WARNING = "chat.gw";
    const string GAG_SET = "chat.gs";

    const string BLACK_LIST_ADD = "chat.bla";
    const string BLACK_LIST_DEL = "chat.bld";
    const string BLACK_LIST_GET = "chat.blr";

    const string BLACK_LIST_SEND_MEDIATE = "chat.blm";
    const string BLACK_LIST_SEND_FINAL = "chat.blf";
    const string BLACK_LIST_COMPLAIN = "chat.blc";
    const string BLACK_LIST_WARNING = "chat.blw";

    const string GAG_UNSET = "chat.gu";

    /// <summary>
    /// Counted in seconds by _OnKeepAliveSecondPassed, so a keep-alive is sent every 300 ticks of
    /// the one-second timer.
    /// </summary>
    const int KEEP_ALIVE_TIMEOUT = 5 * 60;
    ////////////////////////////////////////////////////////////////

    const int MAX_CHAT_SIZE = 100;

    /// <summary>
    /// Room ids are small integers from 0 to ROOM_COUNT - 1; ROOM_COUNT sizes the per-room cursor
    /// array in _handleHistory and bounds the accepted room range there.
    /// </summary>
    public const int SYSTEM_ROOM = 0;
    public const int MAIN_ROOM = 1;
    public const int REQUESTS_ROOM = 2;
    public const int GROUP_ROOM = 3;
    public const int WAR_ROOM = 4;
    public const int ROOM_COUNT = 5;

    public enum LoginResult
    {
      None = 0,
      Fail = 1,
      Guest = 2,
      Success = 3,
    }

    ////////////////////////////////////////////////////////////////
    //
    // SERVER WARNINGS
    //
    ////////////////////////////////////////////////////////////////
    const int WARNING_ANTIFLOOD_WARNING = 1;
    /// <summary>
    /// Matched against warningCode in _makeWarningMsg to choose the localized text and sender label
    /// of a warning message.
    /// </summary>
    const int WARNING_ANTIFLOOD_KICK_MSG = 2;
    const int WARNING_KICK_MSG = 3;
    const int WARNING_BAN_MSG = 4;
    const int WARNING_GAG_SET = 5;
    const int WARNING_HTTP_CONNECTION = 11;
    const int WARNING_ADMIN_MESSAGE = 100;
    const int WARNING_MODERATOR_MESSAGE = 101;
    const int WARNING_SYSTEM_MESSAGE = 102;
    const int WARNING_ROULETTE_MESSAGE = 200;
    const int WARNING_SUPERPRIZE_MESSAGE = 201;
    const int WARNING_WAR_FIGHT = 300;
    const int WARNING_WAR_BUY_SUPPORT = 301;
    const int WARNING_WAR_FINISHED = 302;
    const int WARNING_WAR_FINISHED_TIMEOUT = 303;
    const int WARNING_TOTE_JACKPOT = 400;
    ////////////////////////////////////////////////////////////////

    ////////////////////////////////////////////////////////////////
    //
    // SERVER ERRORS
    //
    ////////////////////////////////////////////////////////////////
    public const int ERROR_CONNECT_FAIL = 1;
    /// <summary>
    /// Sent to listeners inside ChatEventErrorData with a CHAT_ERROR event.
    /// </summary>
    public const int ERROR_DISCONNECT = 2;
    public const int ERROR_LOGOUT = 3;
    public const int ERROR_LOGIN_FAIL = 4;
    public const int ERROR_PRIVATE_OFFLINE = 5;
    ////////////////////////////////////////////////////////////////

    public const int COMPLAIN_LIMIT_DEFAULT = 25;

    /// <summary>
    /// Null until Enter connects, and set back to null by Disconnect and by the connection-lost
    /// action; isConnected checks for null first.
    /// </summary>
    private SmartFoxClient _smartFox;
    private ChatEventDispatcher _dispatcher;
    private string _token;
    /// <summary>
    /// Seconds counted since the last keep-alive; zero also marks the timer as not yet subscribed.
    /// </summary>
    private int _keepAliveSeconds;
    /// <summary>
    /// Set by the flood-kick, kick and ban warnings in _makeWarningMsg and read through isKicked.
    /// </summary>
    private bool _kicked;
    private int _loggedLevel; // Hero level in the moment of logging

    /// <summary>
    /// Group and war objects whose PROPERTY_CHANGED events are currently listened to; they are
    /// swapped whenever the tracked id changes.
    /// </summary>
    private GroupData _group;
    /// <summary>
    /// The last seen group id; -1 means nothing is tracked, so the next _onHeroChange treats any id
    /// as new and joins or leaves the group room.
    /// </summary>
    private int _oldGroupId = -1;
    private WarInfoData _warInfo;
    private int _oldWarId = -1;

    /// <summary>
    /// The room whose history getHistory returns and whose id SendPublic, SendComplain and the room
    /// state calls use.
    /// </summary>
    private int _currentRoomId = MAIN_ROOM;
    /// <summary>
    /// Per-room message lists keyed by room id; SYSTEM_ROOM messages are also copied into the other
    /// rooms that already have a list.
    /// </summary>
    private Dictionary<int, List<ChatMessage>> _histories = new Dictionary<int, List<ChatMessage>>();
    /// <summary>
    /// Joined flag per room, set only by JOIN_ROOM and LEAVE_ROOM replies; a room with no entry
    /// counts as not joined.
    /// </summary>
    private Dictionary<int, bool> _roomConnected = new Dictionary<int, bool>();

    /// <summary>
    /// Subscribes to the static SFSEvent events, so these handlers hear every SmartFox client in
    /// the process; each handler therefore compares the client argument with _smartFox.
    /// </summary>
    public ChatClient()
    {
      _dispatcher = new ChatEventDispatcher();
      SFSEvent.onConnection += _OnConnection;
      SFSEvent.onConnectionLost += _OnConnectionLost;
      SFSEvent.onLogin += _OnLogin;
      SFSEvent.onLogout += _OnLogout;
      SFSEvent.onRoomListUpdate += _OnRoomListUpdate;
      SFSEvent.onJoinRoom += _OnJoinRoom;
      SFSEvent.onJoinRoomError += _OnJoinRoomError;
      SFSEvent.onExtensionResponse += _OnExtensionResponse;
      SFSEvent.onDebugMessage += _OnDebugMessage;
      this.complainMsgCache = new ComplainMessageCache();
    }

    public readonly ComplainMessageCache complainMsgCache;
    /// <summary>
    /// Rooms in which complaints are offered; isCurrentRoomComplained checks the current room
    /// against this list.
    /// </summary>
    public readonly List<int> complainedRoom = new List<int> { MAIN_ROOM, REQUESTS_ROOM };
    public readonly BlackList blackList = new BlackList();

    /// <summary>
    /// True only while a client exists and reports an open connection; every send path checks it
    /// first.
    /// </summary>
    public bool isConnected { get { return _smartFox != null && _smartFox.IsConnected(); } }
    public int currentRoomId
    {
      get { return _currentRoomId; }
    }
    public bool isGroupRoomSelected
    {
      get { return _currentRoomId == GROUP_ROOM; }
    }
    public bool isWarRoomSelected
    {
      get { return _currentRoomId == WAR_ROOM; }
    }

    public ChatEventDispatcher dispatcher
    {
      get { return _dispatcher; }
    }

    /// <summary>
    /// Created as an empty model on the first JOIN_ROOM reply and replaced whenever a CARME_INFO or
    /// GAG_SET reply arrives; COMPLAIN and GAG_PROGRESS write into it.
    /// </summary>
    private ChatHeroCarmeInfoProtocolModel _heroCarmeInfo;
    public ChatHeroCarmeInfoProtocolModel heroCarmeInfo
    {
      get { return _heroCarmeInfo; }
    }

    // NOTE: Client Base Callback Functions
    // Filled on SmartFox's reading thread and drained on the game loop, so it is a thread-safe queue.
    private ConcurrentQueue<Action> acts = new ConcurrentQueue<Action>();
    /// <summary>
    /// Runs on the SmartFox thread, so the login and event dispatch are queued for service() to run
    /// on the game loop.
    /// </summary>
    private void _OnConnection(SmartFoxClient client, bool success, bool validProtocol, string error)
    {
      if (client != _smartFox)
      {
        return;
      }
      acts.Enqueue(() =>
      {
        Log.i(success ? "Chat Connection successful." : "Chat Connectin failed: " + error);
        HeroData first = GameData.hero;
        // Login needs a successful connect, an initialized hero and the token saved by Enter; if
        // any is missing the token is dropped and CHAT_CONNECT_FAIL is reported, so the next
        // attempt has to fetch a new token.
        if (success && first.isInited() && !string.IsNullOrEmpty(_token))
        {
          // The level at login is remembered so that _onHeroChange can reconnect once the hero
          // reaches level 3, and the hero listener drives group and war room tracking from here
          // on. CHAT_CONNECTED is raised before the server answers the login.
          _smartFox.Login(ChatZone, first.name, _token);
          _loggedLevel = GameData.hero.lvl;
          GameData.hero.addEventListener(GameEvent.PROPERTY_CHANGED, _onHeroChange);
          _dispatcher.dispatchEvent(new Event(GameEvent.CHAT_CONNECTED));
        }
        else
        {
          _token = null;
          _dispatcher.dispatchEvent(new ChatEvent(GameEvent.CHAT_ERROR, new ChatEventErrorData(ERROR_CONNECT_FAIL)));
        }
      });
    }


    /// <summary>
    /// Queued reset after the connection drops: histories, keep-alive timer and token are discarded
    /// and the client reference is released, so isConnected turns false and later sends are only
    /// logged.
    /// </summary>
    private void _OnConnectionLost(SmartFoxClient client)
    {
      if (client != _smartFox)
      {
        return;
      }
      acts.Enqueue(() =>
      {
        _histories.Clear();
        StopKeepAliveTimer();
        _token = null;
        Log.e("Connection lost.");
        _dispatcher.dispatchEvent(new ChatEvent(GameEvent.CHAT_ERROR, new ChatEventErrorData(ERROR_DISCONNECT)));
        if (_smartFox != null)
        {
          _smartFox = null;
        }
      });
    }

    /// <summary>
    /// Turns the server's login answer into CHAT_LOGGED or a CHAT_ERROR with ERROR_LOGIN_FAIL; room
    /// joins do not start here but after the room list update.
    /// </summary>
    private void _OnLogin(SmartFoxClient client, bool success, string name, string error)
    {
      if (client != _smartFox)
      {
        return;
      }
      acts.Enqueue(() =>
      {
        if (success)
        {
          Log.i("Logged in as \"{0}\".", name);
          _dispatcher.dispatchEvent(new ChatEvent(GameEvent.CHAT_LOGGED));
        }
        else
        {
          Log.e("Login failed: " + error);
          _dispatcher.dispatchEvent(new ChatEvent(GameEvent.CHAT_ERROR, new ChatEventErrorData(ERROR_LOGIN_FAIL)));
        }
      });
    }

    /// <summary>
    /// A logout stops the keep-alive timer and is reported to listeners as a CHAT_ERROR with
    /// ERROR_LOGOUT.
    /// </summary>
    private void _OnLogout(SmartFoxClient client)
    {
      if (client != _smartFox)
      {
        return;
      }
      acts.Enqueue(() =>
      {
        StopKeepAliveTimer();
        Log.i("Logout");
        _dispatcher.dispatchEvent(new ChatEvent(GameEvent.CHAT_ERROR, new ChatEventErrorData(ERROR_LOGOUT)));
      });
    }

    /// <summary>
    /// The room list update is the point at which the client asks for the black list; rooms are
    /// joined only after the black list's final chunk arrives in _handleEvent.
    /// </summary>
    private void _OnRoomListUpdate(SmartFoxClient client, ParamsHashtable roomList)
    {
      if (client != _smartFox)
      {
        return;
      }
      acts.Enqueue(() =>
      {
        Log.i("RoomListUpdate");
        SendBlackListRequest();
        _dispatcher.dispatchEvent(new ChatEvent(GameEvent.CHAT_ROOMLISTUPDATE));
      });
    }

    /// <summary>
    /// Collects black list chunks from BLACK_LIST_SEND_MEDIATE replies until BLACK_LIST_SEND_FINAL
    /// completes and parses it.
    /// </summary>
    private string _initBlackListData = string.Empty;
    /// <summary>
    /// Called once the full black list is loaded: joins the system, main and requests rooms, drops
    /// any tracked group and war, and resets both ids to -1 so the _onHeroChange call at the end
    /// sees a new group and joins or leaves the group room again.
    /// </summary>
    private void _onGetBlackList()
    {
      _changeRoomState(SYSTEM_ROOM, true);
      _changeRoomState(MAIN_ROOM, true);
      _changeRoomState(REQUESTS_ROOM, true);
      if (_group != null)
      {
        _group.removeEventListener(GameEvent.PROPERTY_CHANGED, _onGroupChange);
        _group = null;
      }
      _oldGroupId = -1;
      if (_warInfo != null)
      {
        _warInfo.removeEventListener(GameEvent.PROPERTY_CHANGED, _onGroupWarChange);
        _warInfo = null;
      }
      _oldWarId = -1;
      _onHeroChange(null);
    }

    /// <summary>
    /// A SmartFox room join starts the keep-alive timer; joins of the chat's own user rooms arrive
    /// as JOIN_ROOM extension replies instead.
    /// </summary>
    private void _OnJoinRoom(SmartFoxClient client, Room room)
    {
      if (client != _smartFox)
      {
        return;
      }
      acts.Enqueue(() =>
      {
        Log.i("Joined room \"{0}\".", room.GetName());
        _StartKeepAliveTimer();
      });
    }

    /// <summary>
    /// Only logs, and does so directly on the SmartFox thread because nothing is queued.
    /// </summary>
    private void _OnJoinRoomError(SmartFoxClient client, string error)
    {
      if (client != _smartFox)
      {
        return;
      }
      Log.i("Join room error \"{0}\".", error);
    }

    /// <summary>
    /// Only "json" and "bin" replies are decoded; any other format is ignored.
    /// </summary>
    private void _OnExtensionResponse(SmartFoxClient client, object dataObj, string type)
    {
      if (client != _smartFox)
      {
        return;
      }
      if (type == "json" || type == "bin")
      {
        _HandleXtMessage_Json(dataObj);
      }
    }

    /// <summary>
    /// The command name comes from a MessageWrapper when the payload is one, otherwise from the
    /// "_cmd" field of the JSON data. Decoding into a response event happens on the reading thread,
    /// and only the handling is queued for the game loop.
    /// </summary>
    private void _HandleXtMessage_Json(object data)
    {
      string cmd = (data as ModelFactory.MessageWrapper) != null
        ? (data as ModelFactory.MessageWrapper).cmd
        : (data as LitJson.JsonData)["_cmd"].ToString();
      if (string.IsNullOrEmpty(cmd))
      {
        return;
      }
      if (Log.IsActive)
      {
        Log.i("[chat INCOMING event]: " + cmd);
      }
      var evt = NetworkClient.GetNetworkResponseEvent(cmd, data);
      acts.Enqueue(() => _handleEvent(evt));
    }

    void _OnDebugMessage(SmartFoxClient client, string s)
    {
      if (client != _smartFox)
      {
        return;
      }
      if (!string.IsNullOrEmpty(s) && Log.IsActive)
      {
        // Braces are doubled so that Log.d, which reads its text as a format string like the other
        // Log calls here, prints them literally.
        Log.d(s.Replace("{", "{{").Replace("}", "}}"));
      }
    }

    ////////////////////////////////////////////////////////////////
    //
    // KEEP ALIVE TIMER
    //
    ////////////////////////////////////////////////////////////////
    private void _StartKeepAliveTimer()
    {
      // The zero check keeps a second join from subscribing the handler twice while the counter is
      // running.
      if (_keepAliveSeconds == 0)
      {
        GameCore.LogicSession.oneSecondPassed += _OnKeepAliveSecondPassed;
      }
    }

    /// <summary>
    /// Unsubscribing a handler that is not attached has no effect, so this is safe to call from
    /// logout, connection loss or without a running timer.
    /// </summary>
    public void StopKeepAliveTimer()
    {
      GameCore.LogicSession.oneSecondPassed -= _OnKeepAliveSecondPassed;
      _keepAliveSeconds = 0;
    }

    /// <summary>
    /// Example: after 300 ticks the counter reaches KEEP_ALIVE_TIMEOUT, a keep-alive is sent and
    /// the counter drops back to 0, so the next one follows 300 ticks later.
    /// </summary>
    private void _OnKeepAliveSecondPassed()
    {
      _keepAliveSeconds += 1;
      if (_keepAliveSeconds >= KEEP_ALIVE_TIMEOUT)
      {
        _OnKeepAlive();
        _keepAliveSeconds -= KEEP_ALIVE_TIMEOUT;
      }
    }

    /// <summary>
    /// Skipped while disconnected; the timer keeps counting until StopKeepAliveTimer is called.
    /// </summary>
    private void _OnKeepAlive()
    {
      if (isConnected)
      {
        Send(ChatExt, KEEP_ALIVE_MSG);
      }
    }

    /// <summary>
    /// Listener on the GET_TKN query sent by Enter or Reconnect: on success it calls Enter again
    /// with the received token and the chat server from GameCore, which opens a new connection. It
    /// returns true in every case.
    /// </summary>
    private bool _OnChatToken(Event evt)
    {
      NetworkQueryEvent e = evt as NetworkQueryEvent;
      if (e != null)
      {
        ClientMsg msgObj = evt.owner as ClientMsg;
        if (msgObj != null)
        {
          GetChatTokenResponseProtocolModel model = msgObj.GetModel<GetChatTokenResponseProtocolModel>();
          if (e.isSuccess && model != null)
          {
            Enter(model.token, GameCore.Instance.getChat());
          }
        }
      }
      return true;
    }

    /// <summary>
    /// Listens to hero property changes. When the hero passes from below level 3 to level 3 or
    /// above while connected, the chat reconnects with a fresh token and the rest is left to the
    /// next login. Otherwise a changed group id moves the listener to the new group, checks its
    /// war, and joins the group room for an id above 0 or leaves it otherwise.
    /// </summary>
    private bool _onHeroChange(Event evt)
    {
      if (GameCore.ChatClient.isConnected)
      {
        if (_loggedLevel != GameData.hero.lvl && _loggedLevel < 3 && GameData.hero.lvl >= 3)
        {
          _loggedLevel = GameData.hero.lvl;
          GameCore.ChatClient.Reconnect();
          return false;
        }
      }
      if (GameData.hero.grId != _oldGroupId)
      {
        if (_group != null)
        {
          _group.removeEventListener(GameEvent.PROPERTY_CHANGED, _onGroupChange);
        }
        _group = GameData.heroGroup;
        _oldGroupId = GameData.hero.grId;
        if (_group != null)
        {
          _group.addEventListener(GameEvent.PROPERTY_CHANGED, _onGroupChange);
          _onGroupChange(null);
        }
        _changeRoomState(GROUP_ROOM, _oldGroupId > 0);
        // A group id of 0 means the hero has no group; the view moves to the main room so it does
        // not stay on a room that has just been left.
        if (_oldGroupId == 0 && GameCore.ChatClient.isGroupRoomSelected)
        {// Hero left his group
          changeCurrentRoom(MAIN_ROOM);
        }
      }
      return false;
    }

    /// <summary>
    /// Acts only when the hero's group reports a war whose id differs from the one tracked. A
    /// finished war joins the war room at once through _onGroupWarChange; any other status starts
    /// listening to the war, leaves the war room and moves the view to the main room if the war
    /// room was shown.
    /// </summary>
    private bool _onGroupChange(Event evt)
    {
      if (GameData.heroGroup != null && GameData.heroGroup.warInfo != null && _oldWarId != GameData.heroGroup.warInfo.id)
      {
        if (_warInfo != null)
        {
          _warInfo.removeEventListener(GameEvent.PROPERTY_CHANGED, _onGroupWarChange);
        }
        _warInfo = GameData.heroGroup.warInfo;
        _oldWarId = _warInfo.id;
        
        if (GameData.heroGroup.warInfo.status == (int)WarStatus.FINISHED)
        {// Probably pvp result info received, war with this id has been finished => quit this war
          _onGroupWarChange(null);
        }
        else
        {
          _warInfo.addEventListener(GameEvent.PROPERTY_CHANGED, _onGroupWarChange);
          _changeRoomState(WAR_ROOM, false);
          if (isWarRoomSelected)
          { // close war room
            changeCurrentRoom(MAIN_ROOM);
          }
        }
      }
      return false;
    }
    
    /// <summary>
    /// Joins the war room whenever the hero's group war has status FINISHED and returns true in
    /// that case; for any other state nothing is sent and false is returned.
    /// </summary>
    private bool _onGroupWarChange(Event evt)
    {
      if (GameData.heroGroup != null && GameData.heroGroup.warInfo != null &&
        GameData.heroGroup.warInfo.status == (int)WarStatus.FINISHED)
      {
        _changeRoomState(WAR_ROOM, true);
        return true;
      }
      return false;
    }

    /// <summary>
    /// Duplicates are ignored. When the list is full, a warning dialog offers to open the notepad
    /// on its black list tab, closing the chat form and queuing the name there instead. Otherwise
    /// the name is added locally first and then sent to the server.
    /// </summary>
    public void AddPlayerToBlackList(string name)
    {
      if (blackList.contains(name))
      {
        return;
      }
      if (blackList.isFull())
      {
        MessageForm.Warning("TEXTID_BLACKLIST_FULL", null, (x) =>
        {
          NotepadForm npf = NotepadForm.Get() ?? NotepadForm.Spawn();
          if (npf != null)
          {
            ChatForm.instance.Destroy();
            npf.selectBlackListTab();
            AddToBlackListTask.addTask(name);
          }
        });
        return;
      }
      blackList.add(name);
      SendAddToBlackList(name);
    }

    /// <summary>
    /// Builds the display type from the sender and the room. Public messages in the group or war
    /// room become Notification, or Enemy when the sender is one of the war's other members. In
    /// other rooms and in private messages a warning message becomes System; otherwise the type
    /// stays Own for the hero's own messages and Default for the rest.
    /// </summary>
    public uint getMessageType(ChatMessage msg, bool isPrivate)
    {
      uint type = (uint)(msg.model.senderId == GameData.hero.id ? ChatMessageContextMenu.TextType.Own : ChatMessageContextMenu.TextType.Default);
      if ((msg.model.userRoomId == WAR_ROOM || msg.model.userRoomId == GROUP_ROOM) && !isPrivate)
      {
        if (msg.isNotification())
        {
          type = (uint)ChatMessageContextMenu.TextType.Notification;
        }
        else if (_warInfo != null)
        {
          foreach (var x in _warInfo.otherMembers)
          {
            if (x.id == msg.model.senderId)
            {
              type = (uint)ChatMessageContextMenu.TextType.Enemy;
              break;
            }
          }
        }
      }
      else if (msg.model.warningMessage == true)
      {
        type = (uint)ChatMessageContextMenu.TextType.System;
      }
      return type;
    }

    public void changeCurrentRoom(int roomId)
    {
      _currentRoomId = roomId;
    }

    /// <summary>
    /// SYSTEM_ROOM counts as current whichever room is selected, so system messages show in every
    /// view.
    /// </summary>
    public bool isCurrentRoom(int roomId)
    {
      return roomId == SYSTEM_ROOM || _currentRoomId == roomId;
    }

    public void SendPublic(string msg)
    {
      SendPublic(msg, null, _currentRoomId);
    }

    /// <summary>
    /// Sends only when connected and the target room is joined, and only if there is text or a
    /// battle id; a battle share may therefore carry an empty message. The model is serialized
    /// here, so Send passes the result on unchanged.
    /// </summary>
    public void SendPublic(string msg, int? battleId, int roomId)
    {
      if (isConnected && isRoomConnected(roomId))
      {
        if (!string.IsNullOrEmpty(msg) || battleId != null)
        {
          var data = new ChatMessageRequestProtocolModel();
          data.message = msg;
          data.userRoomId = roomId;
          data.battleId = battleId;
          Send(ChatExt, PUB_MSG, PropertyBinder.writeDataModel_Json(data));
        }
      }
    }

    /// <summary>
    /// Shares a battle by posting an empty text with the battle id to the main room.
    /// </summary>
    public void ShareBattle(int battleId)
    {
      SendPublic(string.Empty, battleId, MAIN_ROOM);
    }

    /// <summary>
    /// Needs both a recipient name and text. Private messages carry no room id; the reply is stored
    /// under the current room in _handleEvent.
    /// </summary>
    public void SendPrivate(string name, string msg)
    {
      if (isConnected && !string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(msg))
      {
        ChatPrivateMessageRequestProtocolModel data = new ChatPrivateMessageRequestProtocolModel();
        data.message = msg;
        data.to = name;
        Send(ChatExt, PRIVATE_MSG, data);
      }
    }

    /// <summary>
    /// The check uses the current room, not the room of the message being complained about.
    /// </summary>
    public bool isCurrentRoomComplained()
    {
      return this.complainedRoom.Contains(_currentRoomId);
    }

    /// <summary>
    /// The room id is narrowed to sbyte, which holds every room id from 0 to 4.
    /// </summary>
    public void SendComplain(int messageId)
    {
      if (isConnected && this.isRoomConnected(_currentRoomId))
      {
        var data = new ChatComplainRequestProtocolModel();
        data.messageId = messageId;
        data.userRoomId = (sbyte)_currentRoomId;
        Send(ChatExt, COMPLAIN, data);
      }
    }

    /// <summary>
    /// Asks for the hero's carma info, whose reply replaces heroCarmeInfo in _handleEvent; it is
    /// sent only if the current room is joined.
    /// </summary>
    public void SendHeroCarmeInfoRequest()
    {
      if (isConnected && isRoomConnected(_currentRoomId))
      {
        Send(ChatExt, CARME_INFO);
      }
    }

    /// <summary>
    /// The reply comes back in chunks that _handleEvent joins before parsing, and the final chunk
    /// triggers the room joins.
    /// </summary>
    public void SendBlackListRequest()
    {
      if (isConnected)
      {
        Send(ChatExt, BLACK_LIST_GET);
      }
    }

    /// <summary>
    /// Only informs the server; AddPlayerToBlackList updates the local list before calling this.
    /// </summary>
    public void SendAddToBlackList(string name)
    {
      if (isConnected && !string.IsNullOrEmpty(name))
      {
        ChatBlackListProtocolModel data = new ChatBlackListProtocolModel();
        data.data = name;
        Send(ChatExt, BLACK_LIST_ADD, data);
      }
    }

    public void SendDelFromBlackList(string name)
    {
      if (isConnected && !string.IsNullOrEmpty(name))
      {
        ChatBlackListProtocolModel data = new ChatBlackListProtocolModel();
        data.data = name;
        Send(ChatExt, BLACK_LIST_DEL, data);
      }
    }

    /// <summary>
    /// Used when a private message arrives from a black-listed sender, instead of showing it.
    /// </summary>
    public void SendBlackListComplain(string name)
    {
      if (isConnected && !string.IsNullOrEmpty(name))
      {
        var data = new ChatBlackListProtocolModel() { data = name };
        Send(ChatExt, BLACK_LIST_COMPLAIN, data);
      }
    }

    /// <summary>
    /// Sends a join request, with the compact locale, or a leave request for a room. Nothing
    /// changes locally until the server's JOIN_ROOM or LEAVE_ROOM reply updates _roomConnected.
    /// While disconnected the call does nothing.
    /// </summary>
    private void _changeRoomState(int userRoomId, bool connect)
    {
      if (isConnected)
      {
        if (connect)
        {//Enter room
          var data = new ChatJoinRoomRequestProtocolModel();
          data.userRoomId = userRoomId;
          data.language = GameCore.getLocaleCompact();
          Send(ChatExt, JOIN_ROOM, data);
        }
        else
        {//Leave room
          var data = new ChatLeaveRoomRequestProtocolModel();
          data.userRoomId = userRoomId;
          Send(ChatExt, LEAVE_ROOM, data);
        }
      }
    }

    /// <summary>
    /// Toggles the current room: a joined room is left, any other is joined.
    /// </summary>
    public void changeCurrentRoomState()
    {
      _changeRoomState(_currentRoomId, !isRoomConnected(_currentRoomId));
    }

    ////////////////////////////////////////////////////////////////
    //
    // PUBLIC INTERFACE
    //
    ////////////////////////////////////////////////////////////////

    // Internal
    public void Send(string xtName, string cmd, object dataObj = null)
    {
      // Every outgoing request goes through here. Missing data becomes an empty JSON object,
      // AbstractData models are converted with ToJson, and anything else, such as an already
      // serialized model, is passed as is. Sending is always done in the "json" format.
      if (!isConnected)
      {
        Log.w("Chat disconnected, {0}", cmd);
        return;
      }
      object obj1 = dataObj;
      if (obj1 == null)
      {
        obj1 = new JsonObject();
      }
      if (obj1 is AbstractData)
      {
        obj1 = (obj1 as AbstractData).ToJson();
      }
      _smartFox.SendXtMessage(xtName, cmd, obj1, "json");
    }

    // External interface (async interface)
    public void Enter(string token, ServerConfig.Server connection)
    {
      // Does nothing unless the main game connection is up. With a token it stores it and connects
      // to the given server, and the login follows in _OnConnection. Without a token it requests
      // one, and _OnChatToken calls this method again with the result.
      if (GameCore.NetworkClient.isConnected)
      {
        if (token != null)
        {
          _token = token;
          if (connection != null)
          {
            Log.i("Connect to chat: {0}", connection);
            // A fresh SmartFoxClient replaces the field, so callbacks still raised by an earlier
            // client are filtered out by the client checks.
            _smartFox = new SmartFoxClient(true);
            _smartFox.Connect(connection.ip, connection.port);
          }
        }
        else
        {
          _token = null;
          ClientMsg dataObj = GameCore.NetworkClient.SendQuery(GET_TKN);
          if (dataObj != null)
          {
            dataObj.addEventListener(_OnChatToken);
          }
        }
      }
    }

    /// <summary>
    /// Requests a new token without closing the current client; the reply calls Enter, which
    /// replaces _smartFox with a new connection.
    /// </summary>
    public void Reconnect()
    {
      _token = null;
      ClientMsg dataObj = GameCore.NetworkClient.SendQuery(GET_TKN);
      if (dataObj != null)
      {
        dataObj.addEventListener(_OnChatToken);
      }
    }

    /// <summary>
    /// Clearing the field right away means the SmartFox callbacks for this disconnect no longer
    /// match _smartFox and are dropped.
    /// </summary>
    public void Disconnect()
    {
      if (isConnected)
      {
        _smartFox.Disconnect();
        _smartFox = null;
      }
    }

    public void service(float deltaTime, float time)
    {
      // Drains in arrival order. An action queued while this loop runs, such as a reply handled
      // during dispatch, runs in the same call because the loop looks at the queue again.
      Action act;
      while (acts.TryPeek(out act))
      {
        act();
        // The action is removed only after it runs. If it throws, it stays first and runs
        // again on the next service call.
        acts.TryDequeue(out act);
      }
    }

    /// <summary>
    /// A message is private unless publicMessage is true, and only if it is a warning or has a
    /// non-zero toId together with a non-empty toName. Example: publicMessage null, toId 5 and
    /// toName set gives true; the same with publicMessage true gives false.
    /// </summary>
    public static bool checkPrivate(ChatMessageDataProtocolModel model)
    {
      return model.publicMessage != true &&
          (model.warningMessage == true || (model.toId ?? 0) != 0 && !string.IsNullOrEmpty(model.toName));
    }

    public bool isKicked()
    {
      return _kicked;
    }

    /// <summary>
    /// A room absent from the dictionary counts as not joined.
    /// </summary>
    public bool isRoomConnected(int userRoomId)
    {
      return _roomConnected.ContainsKey(userRoomId) && _roomConnected[userRoomId];
    }

    /// <summary>
    /// Number of newest messages a room keeps when it is closed by a LEAVE_ROOM reply.
    /// </summary>
    const int MAX_CHAT_HISTORY_COUNT = 10;
    /// <summary>
    /// Merges one history message into a room list sorted by ascending messageId, starting at
    /// lastMsgIndex, and returns where the next, larger message should start searching. The room
    /// must already have a list. Example: ids [10, 20, 30] and start 0: id 15 is inserted before 20
    /// and 2 is returned; id 20 matches and is not inserted, also returning 2; id 40 is appended
    /// and 4 is returned. A null message returns the start unchanged.
    /// </summary>
    private int _initHistory(int roomId, ChatMessage hist, int lastMsgIndex)
    {
      if (hist != null)
      {
        List<ChatMessage> history = _histories[roomId];
        // A missing messageId counts as 0, so such messages sort before every numbered one.
        int newMsgId = hist.model.messageId ?? 0;
        for (int i = lastMsgIndex; i < history.Count; i++)
        {
          int lastMsgId = history[i].model.messageId ?? 0;
          if (newMsgId <= lastMsgId)
          {// Both of the histories have been timestamp-sorted
            if (newMsgId != lastMsgId)// Possibly the same message has arrived in private and xt-history, seems like we need a better mechanism determining equals messages
            {
              history.Insert(i, hist);//New message.
            }
            return i + 1;
          }
        }
        history.Add(hist);
        return history.Count;
      }
      return lastMsgIndex;
    }
    /// <summary>
    /// Stores a live message in its target room and, if different, in its source room as well. A
    /// message whose two ids are both SYSTEM_ROOM or missing also goes into every other room that
    /// already has a list.
    /// </summary>
    private void _addHistory(ChatMessage msg)
    {
      int toRoomId = msg.model.userRoomId ?? SYSTEM_ROOM;
      _addHistory(toRoomId, msg);
      int fromRoomId = msg.model.roomId ?? SYSTEM_ROOM;
      if (toRoomId != fromRoomId)
      {
        _addHistory(fromRoomId, msg);
      }
      else if (toRoomId == SYSTEM_ROOM)
      {
        if (_histories.ContainsKey(MAIN_ROOM)) { _addHistory(MAIN_ROOM, msg); }
        if (_histories.ContainsKey(REQUESTS_ROOM)) { _addHistory(REQUESTS_ROOM, msg); }
        if (_histories.ContainsKey(GROUP_ROOM)) { _addHistory(GROUP_ROOM, msg); }
        if (_histories.ContainsKey(WAR_ROOM)) { _addHistory(WAR_ROOM, msg); }
      }
    }

    /// <summary>
    /// Appends to a room list, creating it with this message if the room has none, and drops the
    /// oldest entry once the list passes MAX_CHAT_SIZE. Example: the 101st message removes index 0,
    /// leaving 100.
    /// </summary>
    private void _addHistory(int roomId, ChatMessage msg)
    {
      List<ChatMessage> hist;
      if (_histories.TryGetValue(roomId, out hist))
      {
        if (hist != null)
        {
          hist.Add(msg);
          if (hist.Count > MAX_CHAT_SIZE)
          {
            hist.RemoveAt(0);
          }
        }
      }
      else
      {
        _histories[roomId] = new List<ChatMessage>() { msg };
      }
    }

    /// <summary>
    /// A closed room keeps only its last 10 messages, while a moderator clear removes the list
    /// completely. Both cases then add a localized system note, which for a cleared room starts a
    /// new one-element list. Example: 25 messages on close lose the first 15.
    /// </summary>
    private void _clearHistory(int roomId, bool closed)
    {
      if (_histories.ContainsKey(roomId))
      {
        if (closed)
        {
          if (_histories[roomId].Count > MAX_CHAT_HISTORY_COUNT)
          {
            _histories[roomId].RemoveRange(0, _histories[roomId].Count - MAX_CHAT_HISTORY_COUNT);
          }
        }
        else
        {
          _histories.Remove(roomId);
        }
      }
      ChatMessageDataProtocolModel model = new ChatMessageDataProtocolModel();
      model.sender = TextManager.Singleton.GetText("CHAT_SYSTEM");
      model.warningMessage = true;
      // The note is stamped with the session's server time divided by 1000.
      model.sent = (int)(GameCore.LogicSession.serverTimeL / 1000);
      if (closed)
      {
        model.message = TextManager.Singleton.GetText("CHAT_CLOSED_MESSAGE");
      }
      else
      {
        model.message = TextManager.Singleton.GetText("CHAT_CLEARED_BY_MODERATOR");
      }
      ChatMessage msg = new ChatMessage(model);
      _addHistory(roomId, msg);
    }

    /// <summary>
    /// Removes every message in the room with the given id; a room without a list is ignored.
    /// </summary>
    private void _removeFromHistory(int roomId, int msgId)
    {
      var history = _getHistory(roomId);
      if (history != null)
      {
        history.RemoveAll((msg) =>
        {
          return msg.model.messageId == msgId;
        });
      }
    }

    /// <summary>
    /// Removes every message the named sender has in that room, used when the server deletes a
    /// sender's message set.
    /// </summary>
    public void _removeFromHistoryByName(int roomId, string name)
    {
      var history = _getHistory(roomId);
      if (history != null)
      {
        history.RemoveAll((msg) =>
        {
          return msg.model.sender == name;
        });
      }
    }

    private List<ChatMessage> _getHistory(int roomId)
    {
      List<ChatMessage> hist;
      if (_histories.TryGetValue(roomId, out hist))
      {
        return hist;
      }
      return null;
    }

    /// <summary>
    /// May return null when the current room has no list yet.
    /// </summary>
    public List<ChatMessage> getHistory()
    {
      return _getHistory(_currentRoomId);
    }

    /// <summary>
    /// Returns 0 for a room with no list, an empty list, or a last message without an id.
    /// </summary>
    private int _getLastHistoryMessageId(int roomId)
    {
      List<ChatMessage> hist;
      if (_histories.TryGetValue(roomId, out hist) && hist != null && hist.Count > 0)
      {
        return hist[hist.Count - 1].model.messageId ?? 0;
      }
      return 0;
    }

    /// <summary>
    /// Runs on the game loop for every decoded extension reply. Failure replies are passed to
    /// _handleFail; known commands update state or history and raise ChatEvents, returning true;
    /// unknown commands return false.
    /// </summary>
    private bool _handleEvent(NetworkEventResponse evt)
    {
      string cmd = evt.cmd;
      // Example: "chat.privMsg.fail" has its last dot before "fail", so _handleFail receives
      // "chat.privMsg"; "chat.pubMsg" ends in "pubMsg" and goes on to the switch.
      int iand = cmd.LastIndexOf(".");
      if (iand > 0 && cmd.Substring(iand + 1) == "fail")
      {
        return _handleFail(cmd.Substring(0, iand), evt);
      }
      switch (cmd)
      {
        case PRIVATE_MSG:
          {
            ChatMessageDataProtocolModel data = evt.GetModel<ChatMessageDataProtocolModel>();
            ChatMessage msg = new ChatMessage(data);
            // A private message from a black-listed sender is not shown or stored; a black list
            // complaint is sent about the sender instead.
            if (GameCore.ChatClient.blackList.contains(msg.model.sender))
            {
              GameCore.ChatClient.SendBlackListComplain(msg.model.sender);
            }
            else
            {
              _dispatcher.dispatchEvent(new ChatEvent(GameEvent.CHAT_SEND_PRIVATE, msg));
              // Private messages are filed under the room being viewed when they arrive.
              _addHistory(_currentRoomId, msg);
            }
            return true;
          }
        case PUB_MSG:
          {
            ChatMessageDataProtocolModel data = evt.GetModel<ChatMessageDataProtocolModel>();
            ChatMessage msg = new ChatMessage(data);
            // Public messages from black-listed senders are dropped silently.
            if (!GameCore.ChatClient.blackList.contains(msg.model.sender))
            {
              _dispatcher.dispatchEvent(new ChatEvent(GameEvent.CHAT_SEND_PUBLIC, msg));
              _addHistory(msg);
            }
            return true;
          }
        case WARN_MSG:
          {
            ChatMessageDataProtocolModel data = evt.GetModel<ChatMessageDataProtocolModel>();
            // The warning text is localized in place before the ChatMessage is built, so listeners
            // and history see the final text.
            _makeWarningMsg(data);
            ChatMessage msg = new ChatMessage(data);
            _dispatcher.dispatchEvent(new ChatEvent(GameEvent.CHAT_SYSTEM_MESSAGE, msg));
            _addHistory(msg);
            return true;
          }
        case REMOVED_SET_MESSAGE:
          {
            var data = evt.GetModel<ChatRemoveMessageSetResponceProtocolModel>();
            if (data != null)
            {
              int roomId = data.room;
              _dispatcher.dispatchEvent(new ChatEvent(GameEvent.CHAT_REMOVE_SET_MESSAGE, data));
              // Both removal replies raise their event before changing the history, and do nothing
              // when the model is missing.
              _removeFromHistoryByName(roomId, data.sender);
            }
            return true;
          }
        case REMOVED_MESSAGE:
          {
            var data = evt.GetModel<ChatRemoveMessageResponceProtocolModel>();
            if (data != null)
            {
              int roomId = data.room;
              _dispatcher.dispatchEvent(new ChatEvent(GameEvent.CHAT_REMOVE_MESSAGE, data));
              _removeFromHistory(roomId, data.messageId);
            }
            return true;
          }
        case CLEAR_HISTORY:
          {
            var data = evt.GetModel<ChatClearHistoryResponceProtocolModel>();
            if (data != null)
            {
              int roomId = data.room;
              _dispatcher.dispatchEvent(new ChatEvent(GameEvent.CHAT_HISTORY_CLEARED, data.room));
              _clearHistory(roomId, false);
            }
            return true;
          }
        case MSG_HIST:
          {
            ChatHistoryResponseProtocolModel data = evt.GetModel<ChatHistoryResponseProtocolModel>();
            // Assumes a history model is present; _handleHistory itself accepts a null history.
            _handleHistory(data.history);
            return true;
          }
        case JOIN_ROOM:
          {
            // The first room join asks for carma info and puts an empty model in place, so
            // COMPLAIN and GAG_PROGRESS replies have an object to write into before the real info
            // arrives.
            if (_heroCarmeInfo == null)
            {
              Send(ChatExt, CARME_INFO);
              _heroCarmeInfo = new ChatHeroCarmeInfoProtocolModel();
            }
            var data = evt.GetModel<ChatRoomResponseProtocolModel>();
            if (data != null)
            {
              // Any old list for the room is dropped so _handleHistory rebuilds it from scratch,
              // seeded with system messages, when the full history requested next (lastMessageId
              // 0) comes back.
              _roomConnected[data.userRoomId] = true;
              _histories.Remove(data.userRoomId);
              _dispatcher.dispatchEvent(new ChatEvent(GameEvent.CHAT_CONNECTED_ROOM, data.userRoomId));
              var request = new ChatHistoryRequestProtocolModel();
              request.userRoomId = data.userRoomId;
              request.lastMessageId = 0;
              Send(ChatExt, MSG_HIST, PropertyBinder.writeDataModel_Json(request));
            }
            return true;
          }
        case LEAVE_ROOM:
          {
            var data = evt.GetModel<ChatRoomResponseProtocolModel>();
            if (data != null)
            {
              _roomConnected[data.userRoomId] = false;
              // Leaving keeps the last 10 messages and a closed note, so the room still shows its
              // recent text.
              _clearHistory(data.userRoomId, true);
              _dispatcher.dispatchEvent(new ChatEvent(GameEvent.CHAT_ROOM_DISCONNECTED, data.userRoomId));
            }
            return true;
          }
        case COMPLAIN:
          {
            var data = evt.GetModel<ChatComplainResponseProtocolModel>();
            if (data != null)
            {
              // Expects the carma model created on the first room join; only the complaint limit
              // and its reset time are updated.
              _heroCarmeInfo.complainLimit = data.complainLimit;
              _heroCarmeInfo.timeResetComplainLimit = data.timeResetLimit;
            }
            return true;
          }
        // Both replies carry the whole carma model, which replaces the one held.
        case CARME_INFO:
        case GAG_SET:
          {
            var data = evt.GetModel<ChatHeroCarmeInfoProtocolModel>();
            _heroCarmeInfo = data;
            return true;
          }
        case GAG_PROGRESS:
          {
            var data = evt.GetModel<ChatExpireGagTimeResponceProtocolModel>();
            // Stores the new gag expiry, then asks for full carma info to refresh the rest, and
            // tells listeners which room the gag applies to.
            _heroCarmeInfo.timeExpireGag = data.expireGagTime;
            Send(ChatExt, CARME_INFO);
            _dispatcher.dispatchEvent(new ChatEvent(GameEvent.CHAT_GAG, data.userRoomId));
            return true;
          }
        case GAG_WARNING:
          {
            // The warning is queued as a session task that waits until the HUD form is the current
            // main form, so it is not shown over other screens.
            Func<bool> predicate = () => (MainForm.Current as Gui.Hud.HudForm) != null;
            GameCore.LogicSession.addTask(new CustomTask(predicate, () =>
            {
              MessageForm.Warning().setMessageText("TEXTID_CHAT_GAG_WARNING");
            }, "Show GagWarning"));
            return true;
          }
        // Intermediate chunks are only appended; nothing is parsed until the final chunk.
        case BLACK_LIST_SEND_MEDIATE:
          {
            ChatBlackListProtocolModel data = evt.GetModel<ChatBlackListProtocolModel>();
            if (data.data != null)
            {
              _initBlackListData += data.data;
            }
            return true;
          }
        case BLACK_LIST_SEND_FINAL:
          {
            ChatBlackListProtocolModel data = evt.GetModel<ChatBlackListProtocolModel>();
            if (data != null && data.data != null)
            {
              _initBlackListData += data.data;
              blackList.init(_initBlackListData);
              _initBlackListData = string.Empty;
              // With the list parsed and the buffer emptied, the room joins and group and war
              // tracking start.
              _onGetBlackList();
            }
            return true;
          }
        // A lifted gag is answered by requesting carma info again, which replaces heroCarmeInfo.
        case GAG_UNSET:
          {
            Send(ChatExt, CARME_INFO);
            return true;
          }
        // Shows the server's black list warning with its text once the HUD is current, using the
        // same deferred task as the gag warning.
        case BLACK_LIST_WARNING:
          {
            ChatBlackListProtocolModel data = evt.GetModel<ChatBlackListProtocolModel>();
            if (data != null && data.data != null)
            {
              Func<bool> predicate = () => (MainForm.Current as Gui.Hud.HudForm) != null;
              GameCore.LogicSession.addTask(new CustomTask(predicate, () =>
              {
                MessageForm.Warning().setMessageText("TEXTID_CHAT_BLACK_LIST_WARNING", data.data);
              }, "Show BlackListWarning"));
            }
            return true;
          }
      }
      return false;
    }

    private bool _handleFail(String command, NetworkEventResponse evt)
    {
      // The error code falls back to SUCCESS when the reply carries none.
      eErrors code = AbstractHandler.GetErrorCode(evt, eErrors.SUCCESS);
      switch (command)
      {
        case PRIVATE_MSG:
          {
            if (code == eErrors.INVALID_HERO)
            {
              _dispatcher.dispatchEvent(new ChatEvent(GameEvent.CHAT_ERROR, new ChatEventErrorData(ERROR_PRIVATE_OFFLINE)));
            }
            return true;
          }
      }
      // Only a failed private message is handled, and it is reported only when the recipient hero
      // is invalid; every other failure is logged and returns false.
      Log.e("Chat Handle Fail " + evt.cmd);
      return false;
    }

    /// <summary>
    /// Rewrites a warning model in place and returns it; models that are null or not warnings come
    /// back untouched. The sender defaults to the localized warning label and each known code
    /// replaces the message, the sender or both. Unknown codes keep the server text.
    /// </summary>
    private ChatMessageDataProtocolModel _makeWarningMsg(ChatMessageDataProtocolModel msg)
    {
      if (msg != null && msg.warningMessage == true)
      {
        // The server text is saved first because kick, ban and gag codes reuse it after the
        // message has been replaced.
        string text = msg.message;
        msg.sender = TextManager.Singleton.GetText("CHAT_WARNING");
        switch (msg.warningCode)
        {
          case WARNING_ANTIFLOOD_WARNING:
            {
              msg.message = TextManager.Singleton.GetText("CHAT_WARN_FLOOD");
              break;
            }
          // Flood kick, kick and ban set _kicked in addition to changing the text.
          case WARNING_ANTIFLOOD_KICK_MSG:
            {
              msg.message = TextManager.Singleton.GetText("CHAT_WARN_FLOOD_KICK");
              _kicked = true;
              break;
            }
          case WARNING_KICK_MSG:
            {
              msg.message = TextManager.Singleton.GetText("CHAT_DEFAULT_KICK_MESSAGE");
              if (!string.IsNullOrEmpty(text))
              {
                msg.message += "<br>" + TextManager.Singleton.ParseAndFormat("CHAT_KICK_REASON", text);
              }
              _kicked = true;
              break;
            }
          case WARNING_BAN_MSG:
            {
              msg.message = TextManager.Singleton.GetText("CHAT_DEFAULT_BAN_MESSAGE");
              // A non-zero upTo is read as seconds, multiplied by 1000 and formatted as a date;
              // zero or missing means a permanent ban.
              if (msg.upTo != null && msg.upTo != 0)
              {
                string timeStr = TextHelper.formatDate(LogicSession.UnixTimeToDateTime((msg.upTo ?? 0) * 1000d));
                msg.message += "<br>" + TextManager.Singleton.ParseAndFormat("CHAT_BAN_UNTIL", timeStr);
              }
              else
              {
                msg.message += "<br>" + TextManager.Singleton.GetText("CHAT_BAN_PERMANENT");
              }
              if (!string.IsNullOrEmpty(text))
              {
                msg.message += "<br>" + TextManager.Singleton.ParseAndFormat("CHAT_KICK_REASON", text);
              }
              _kicked = true;
              break;
            }
          case WARNING_HTTP_CONNECTION:
            {
              msg.message = TextManager.Singleton.GetText("CHAT_HTTP_CONNECTION_WARNING");
              break;
            }
          case WARNING_ADMIN_MESSAGE:
            {
              msg.sender = TextManager.Singleton.GetText("CHAT_ADMIN_LABEL");
              break;
            }
          case WARNING_MODERATOR_MESSAGE:
            {
              msg.sender = TextManager.Singleton.GetText("CHAT_MODERATOR_LABEL");
              break;
            }
          case WARNING_SYSTEM_MESSAGE:
            {
              msg.sender = TextManager.Singleton.GetText("CHAT_SYSTEM");
              break;
            }
          case WARNING_GAG_SET:
            { /* {"_cmd":"chat.warn","sender":"Сообщение","text":"Вам запрещено писать в чат администратором сервера на 120 минут по причине: 'first smoke'. 240;первый пост","room":1,"time":1384967659,"warning":true,"code":5,_fail:false} */
              msg.sender = TextManager.Singleton.GetText("CHAT_SYSTEM");
              // The message must start with an integer followed by ';'. That number times 60 is
              // passed on times 1000 for formatting, and the text after ';' is the reason.
              // Example: "120;spam" gives 7200, then 7,200,000, with reason "spam".
              int index = msg.message.IndexOf(';');
              long minutes = long.Parse(msg.message.Substring(0, index)) * 60;
              string timeDiff = TextHelper.MakeTimeDiff(minutes * 1000, true, false);
              string message = msg.message.Substring(index + 1);
              msg.message = TextManager.Singleton.ParseAndFormat("TEXTID_CHAT_SETGAG", message, timeDiff);
              break;
            }
          /**
           * Roulette
           * {"_cmd":"chat.warn","sender":"Сообщение","text":"14174;4","room":1,"time":1390850106,"warning":true,"code":"200",_fail:false}
           */
          case WARNING_ROULETTE_MESSAGE:
            {
              // For this and the following JSON-based codes the server text is parsed into a
              // model; if the model or an item prototype is missing, the original text and warning
              // sender stay.
              RouletteChatMessageProtocolModel model = PropertyBinder.readDataModel_Json<RouletteChatMessageProtocolModel>(msg.message.getJsonData());
              if (model != null)
              {
                ItemProto proto = GameData.getItemProto(model.prototypeId ?? 0);
                if (proto != null)
                {
                  msg.sender = TextManager.Singleton.GetText("CHAT_ROULETTE_LABEL");
                  msg.message = TextManager.Singleton.ParseAndFormat("CHAT_ROULETTE_MESSAGE", Strings.BuildHeroLink(model.heroName, model.heroId), TextManager.Singleton.GetText(proto.name));
                  msg.message = FormattedText.getColored(msg.message, 0x0000A0u);
                }
              }
              break;
            }
          // Both the box and the item prototype must resolve before the text is replaced.
          case WARNING_SUPERPRIZE_MESSAGE:
            {
              SuperprizeChatMessageProtocolModel model = PropertyBinder.readDataModel_Json<SuperprizeChatMessageProtocolModel>(msg.message.getJsonData());
              if (model != null)
              {
                ItemProto boxProto = GameData.getItemProto(model.boxId ?? 0);
                ItemProto itemProto = GameData.getItemProto(model.itemId ?? 0);
                if (boxProto != null && itemProto != null)
                {
                  msg.sender = TextManager.Singleton.GetText("CHAT_SUPERPRIZE_LABEL");
                  msg.message = TextManager.Singleton.ParseAndFormat("CHAT_SUPERPRIZE_MESSAGE", Strings.BuildHeroLink(model.heroName, model.heroId), TextManager.Singleton.GetText(boxProto.name)
                    , TextManager.Singleton.GetText(itemProto.name), model.level ?? 0);
                  msg.message = FormattedText.getColored(msg.message, 0x0000A0u);
                }
              }
              break;
            }
          // The attacker's side is the hero's own when the attacker id is among the hero's group
          // members; the hero's group must be set for this code.
          case WARNING_WAR_FIGHT:
            {
              WarChatFightProtocolModel model = PropertyBinder.readDataModel_Json<WarChatFightProtocolModel>(msg.message.getJsonData());
              if (model != null)
              {
                bool isAttacker = false;
                if (GameData.heroGroup.members != null)
                {
                  foreach (GroupMemberData m in GameData.heroGroup.members)
                  {
                    if (m.id == model.attackerId)
                    {
                      isAttacker = true;
                      break;
                    }
                  }
                }
                string attackers = model.attackerName;
                string mode = string.Empty;
                // With revengers the names are appended after the attacker and the revenge texts
                // are used. Example: attacker "A" and revengers ["B", "C"] give "A, B, C".
                if (model.revengers != null && model.revengers.Count > 0)
                {
                  mode = model.win ? "WAR_CHAT_NOTIFICATION_MSG_REVENGE_WIN" : "WAR_CHAT_NOTIFICATION_MSG_REVENGE_LOSE";
                  foreach (string name in model.revengers)
                  {
                    attackers += ", " + name;
                  }
                }
                else
                {
                  mode = model.win ? "WAR_CHAT_NOTIFICATION_MSG_WIN" : "WAR_CHAT_NOTIFICATION_MSG_LOSE";
                }
                // The two colours are swapped by side, so the hero's own side always gets the
                // first colour.
                uint attackerColor = (uint)(isAttacker ? 0x6BAACF : 0xFD6868);
                uint defenderColor = (uint)(!isAttacker ? 0x6BAACF : 0xFD6868);
                msg.sender = TextManager.Singleton.GetText("CHAT_WAR_NOTIFICATION");
                msg.message = TextManager.Singleton.ParseAndFormat(mode,
                  FormattedText.getColored(attackers, attackerColor),
                  FormattedText.getColored(model.defenderName, defenderColor),
                  string.Empty);
              }
              break;
            }
          // The buyer and member names share one colour, chosen by whether the member belongs to
          // the hero's group.
          case WARNING_WAR_BUY_SUPPORT:
            {
              WarChatBuySupportProtocolModel model = PropertyBinder.readDataModel_Json<WarChatBuySupportProtocolModel>(msg.message.getJsonData());
              if (model != null)
              {
                bool isBuyer = false; // true => from your group
                if (GameData.heroGroup.members != null)
                {
                  foreach (GroupMemberData m in GameData.heroGroup.members)
                  {
                    if (m.id == model.memberId)
                    {
                      isBuyer = true;
                      break;
                    }
                  }
                }
                uint color = (uint)(isBuyer ? 0x6BAACF : 0xFD6868);
                msg.sender = TextManager.Singleton.GetText("CHAT_WAR_NOTIFICATION");
                msg.message = TextManager.Singleton.ParseAndFormat("WAR_CHAT_NOTIFICATION_MSG_WAR_BUY_SUPPORT",
                  FormattedText.getColored(FormattedText.getBold(model.buyerName), color),
                  FormattedText.getColored(FormattedText.getBold(model.memberName), color));
              }
              break;
            }
          // The winner group name is shown in bold inside a coloured text; the timeout case below
          // needs no model.
          case WARNING_WAR_FINISHED:
            {
              var model = PropertyBinder.readDataModel_Json<WarChatFinishProtocolModel>(msg.message.getJsonData());
              if (model != null)
              {
                msg.sender = TextManager.Singleton.GetText("CHAT_WAR_NOTIFICATION");
                msg.message = FormattedText.getColored(TextManager.Singleton.ParseAndFormat("WAR_CHAT_NOTIFICATION_MSG_WAR_FINISHED", FormattedText.getBold(model.winnerGroupName))
                  , 0xE61106u);
              }
              break;
            }
          case WARNING_WAR_FINISHED_TIMEOUT:
            {
              msg.sender = TextManager.Singleton.GetText("CHAT_WAR_NOTIFICATION");
              msg.message = FormattedText.getColored(TextManager.Singleton.GetText("WAR_CHAT_NOTIFICATION_MSG_WAR_FINISHED_TIMEOUT"), 0xE61106u);
              break;
            }
          // The jackpot label reuses the roulette sender; the give flag chooses between the text
          // with the tote id and the plain text.
          case WARNING_TOTE_JACKPOT:
            {
              ToteJackpotResultProtocolModel model = PropertyBinder.readDataModel_Json<ToteJackpotResultProtocolModel>(msg.message.getJsonData());
              if (model != null)
              {
                msg.sender = TextManager.Singleton.GetText("CHAT_ROULETTE_LABEL");
                if (model.give)
                {
                  msg.message = TextManager.Singleton.ParseAndFormat("TEXTID_TOTALIZATOR_CHAT_1", model.toteId);
                }
                else
                {
                  msg.message = TextManager.Singleton.GetText("TEXTID_TOTALIZATOR_CHAT_2");
                }
              }
              break;
            }
        }
      }
      return msg;
    }

    /// <summary>
    /// Rebuilds a room's list from a server history. Rooms outside 0 to ROOM_COUNT - 1 are ignored.
    /// A new list starts with the stored system-room messages that target this room or no room.
    /// Each entry is then merged in id order, and CHAT_HISTORY_CLEARED is raised so views redraw.
    /// </summary>
    private void _handleHistory(ChatHistoryDataProtocolModel data)
    {
      if (data != null && data.room >= SYSTEM_ROOM && data.room < ROOM_COUNT)
      {
        if (!_histories.ContainsKey(data.room))
        {
          _histories[data.room] = new List<ChatMessage>();
          if (data.room != SYSTEM_ROOM && _histories.ContainsKey(SYSTEM_ROOM))
          {
            foreach (ChatMessage msg in _histories[SYSTEM_ROOM])
            {
              int roomId = msg.model.userRoomId ?? SYSTEM_ROOM;
              if (roomId == SYSTEM_ROOM || roomId == data.room)
              {
                _histories[data.room].Add(msg);
              }
            }
          }
        }
        if (data.history != null)
        {
          // One merge cursor per room lets each _initHistory call resume where the previous one
          // stopped, which depends on the server history arriving in ascending id order.
          int[] lastMsgIndexes = new int[ROOM_COUNT];
          foreach (ChatMessageDataProtocolModel entry in data.history)
          {
            if (entry != null)
            {
              // Black-listed senders are skipped here, just as in live public messages.
              if (!string.IsNullOrEmpty(entry.sender) && GameCore.ChatClient.blackList.contains(entry.sender))
              {
                continue;
              }
              if (entry.warningMessage == true)
              {
                _makeWarningMsg(entry);
              }
              int roomId = entry.userRoomId ?? SYSTEM_ROOM;
              ChatMessage msg = new ChatMessage(entry, false);
              // An entry aimed at another valid room is also merged into that room, but only if it
              // already has a list; for a SYSTEM_ROOM history each entry is also merged into every
              // other room that has a list.
              if (roomId != data.room && (roomId >= SYSTEM_ROOM && roomId < ROOM_COUNT))
              {
                if (_histories.ContainsKey(roomId))
                {
                  lastMsgIndexes[roomId] = _initHistory(roomId, msg, lastMsgIndexes[roomId]);
                }
              }
              else if (data.room == SYSTEM_ROOM)
              {
                if (_histories.ContainsKey(MAIN_ROOM)) { lastMsgIndexes[MAIN_ROOM] = _initHistory(MAIN_ROOM, msg, lastMsgIndexes[MAIN_ROOM]); }
                if (_histories.ContainsKey(REQUESTS_ROOM)) { lastMsgIndexes[REQUESTS_ROOM] = _initHistory(REQUESTS_ROOM, msg, lastMsgIndexes[REQUESTS_ROOM]); }
                if (_histories.ContainsKey(GROUP_ROOM)) { lastMsgIndexes[GROUP_ROOM] = _initHistory(GROUP_ROOM, msg, lastMsgIndexes[GROUP_ROOM]); }
                if (_histories.ContainsKey(WAR_ROOM)) { lastMsgIndexes[WAR_ROOM] = _initHistory(WAR_ROOM, msg, lastMsgIndexes[WAR_ROOM]); }
              }
              // Every entry is also merged into the requested room itself, whatever room it names.
              lastMsgIndexes[data.room] = _initHistory(data.room, msg, lastMsgIndexes[data.room]);
            }
          }
        }
        // The cleared event tells listeners that this room's history has been replaced.
        _dispatcher.dispatchEvent(new ChatEvent(GameEvent.CHAT_HISTORY_CLEARED, data.room));
      }
    }


  }
}
