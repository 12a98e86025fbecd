// Stands in for the game server's chat zone ("Chat", extension "ChatHandler"): token login, rooms, history, public and private messages (one to a name no hero has refused).
using System.Collections.Generic;
using LitJson;

namespace GameServer
{
    internal sealed class ChatHandler
    {
        private const int LOBBY_ID = 1;
        private const string LOBBY_NAME = "Chat";
        private const int MAX_HISTORY = 100;
        private const int COMPLAIN_LIMIT = 25;

        private readonly Server _server;
        private readonly Dictionary<int, List<JsonData>> _histories = new Dictionary<int, List<JsonData>>();
        private int _lastMessageId;

        public ChatHandler(Server server)
        {
            _server = server;
        }

        /// <summary>
        /// The password is the chat token a game session got with its hero; the name must be that hero's.
        /// </summary>
        public void Login(Session session, string name, string token)
        {
            foreach (Session game in _server.Sessions())
            {
                if (game.zone == _server.options.Zone && game.chatToken != null && game.chatToken == token
                    && (string)game.hero["name"] == name)
                {
                    session.hero = game.hero;
                    session.LoggedIn(name);
                    JsonData room = Session.NewObject();
                    room["id"] = LOBBY_ID;
                    room["n"] = LOBBY_NAME;
                    JsonData list = Session.Sys("rmList");
                    list["rm"] = new JsonData();
                    list["rm"].Add(room);
                    session.Send(list);
                    JsonData join = Session.Sys("joinOK");
                    join["r"] = room;
                    session.Send(join);
                    return;
                }
            }
            session.LoginFailed("Invalid chat token.");
        }

        public void Query(Session session, string cmd, JsonData query)
        {
            JsonData reply = Session.NewObject();
            switch (cmd)
            {
                case "chat.blr":
                    reply["d"] = string.Empty;
                    session.Reply("chat.blf", reply);
                    break;
                case "chat.join":
                case "chat.leave":
                    int room = (int)query["ur"];
                    lock (session.rooms)
                    {
                        if (cmd == "chat.join") session.rooms.Add(room);
                        else session.rooms.Remove(room);
                    }
                    reply["ur"] = room;
                    session.Reply(cmd, reply);
                    break;
                case "chat.history":
                    _history(session, (int)query["ur"], (int)query["id"]);
                    break;
                case "chat.carmeInf":
                    reply["teg"] = 0;
                    reply["cl"] = COMPLAIN_LIMIT;
                    reply["rcl"] = 0;
                    session.Reply(cmd, reply);
                    break;
                case "chat.pubMsg":
                    _publish(session, query);
                    break;
                case "chat.privMsg":
                    // A message to a name no hero has is refused, as a letter to it is (mail.mmsg).
                    if (_server.game.HeroNamed((string)Session.Get(query, "to") ?? string.Empty))
                        _private(session, query);
                    else
                        session.Fail(cmd, GameHandler.INVALID_HERO, "No hero has that name.");
                    break;
                default:
                    session.Reply(cmd, _server.ReplyData(cmd));
                    break;
            }
        }

        private void _history(Session session, int room, int lastId)
        {
            JsonData list = new JsonData();
            list.SetJsonType(JsonType.Array);
            lock (_histories)
            {
                List<JsonData> history;
                if (_histories.TryGetValue(room, out history))
                {
                    foreach (JsonData message in history)
                    {
                        if ((int)message["x"] > lastId) list.Add(message);
                    }
                }
            }
            JsonData reply = Session.NewObject();
            reply["room"] = room;
            reply["history"] = list;
            session.Reply("chat.history", reply);
        }

        /// <summary>
        /// Sends the message as chat.privMsg (not public, with the addressee) to the sender and to the
        /// chat user of the name it is for, if that one is in the chat; it is kept in no history.
        /// </summary>
        private void _private(Session session, JsonData query)
        {
            string to = (string)Session.Get(query, "to") ?? string.Empty;
            JsonData message = Session.NewObject();
            lock (_histories) message["x"] = ++_lastMessageId;
            message["n"] = session.login;
            message["m"] = (string)Session.Get(query, "txt") ?? string.Empty;
            message["i"] = session.hero["id"];
            message["t"] = (int)(GameHandler.Now() / 1000);
            message["p"] = false;
            message["n2"] = to;
            Session addressee = null;
            foreach (Session user in _server.Sessions())
            {
                if (user.zone == Session.ChatZone && user.login == to && user.hero != null)
                    addressee = user;
            }
            if (addressee != null) message["i2"] = addressee.hero["id"];
            string text = message.ToJson();
            session.Reply("chat.privMsg", JsonMapper.ToObject(text));
            if (addressee != null && addressee != session) addressee.Reply("chat.privMsg", JsonMapper.ToObject(text));
        }

        /// <summary>
        /// Keeps the message in the room's history and sends it as chat.pubMsg to every chat user in
        /// that room, the sender too.
        /// </summary>
        private void _publish(Session session, JsonData query)
        {
            int room = (int)query["ur"];
            JsonData message = Session.NewObject();
            string text;
            lock (_histories)
            {
                message["x"] = ++_lastMessageId;
                message["n"] = session.login;
                message["m"] = (string)Session.Get(query, "txt") ?? string.Empty;
                message["i"] = session.hero["id"];
                message["t"] = (int)(GameHandler.Now() / 1000);
                message["p"] = true;
                message["ur"] = room;
                message["room"] = room;
                JsonData battle = Session.Get(query, "bid");
                if (battle != null) message["bid"] = battle;
                List<JsonData> history;
                if (!_histories.TryGetValue(room, out history))
                {
                    history = new List<JsonData>();
                    _histories[room] = history;
                }
                history.Add(message);
                if (history.Count > MAX_HISTORY) history.RemoveAt(0);
                text = message.ToJson();
            }
            foreach (Session user in _server.Sessions())
            {
                bool inRoom;
                lock (user.rooms) inRoom = user.zone == Session.ChatZone && user.login != null && user.rooms.Contains(room);
                if (inRoom) user.Reply("chat.pubMsg", JsonMapper.ToObject(text));
            }
        }
    }
}
