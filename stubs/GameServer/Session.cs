// Stands in for one SmartFox user connection on the game's server: login to a zone, extension queries, replies.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using LitJson;

namespace GameServer
{
    internal sealed class Session
    {
        public const string ChatZone = "Chat";

        private readonly Server _server;
        private readonly TcpClient _client;
        private readonly StreamWriter _writer;

        public string zone;
        public string login;
        public JsonData hero;
        public string chatToken;
        /// <summary>The last create.rnd answer, used by create.hero.</summary>
        public JsonData created;
        public readonly HashSet<int> rooms = new HashSet<int>();

        /// <summary>The hero header as the last hero changes left it, kept with the hero; before any, get.hero.json's.</summary>
        public JsonData KeptHeader
        {
            get { return Get(hero, "header") ?? _server.ReplyData("get.hero")["hero"]; }
        }

        public Session(Server server, TcpClient client)
        {
            _server = server;
            _client = client;
            _writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false));
            _writer.NewLine = "\n";
            _writer.AutoFlush = true;
        }

        public void Run()
        {
            try
            {
                StreamReader reader = new StreamReader(_client.GetStream(), new UTF8Encoding(false));
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Length == 0) continue;
                    JsonData msg;
                    try
                    {
                        msg = JsonMapper.ToObject(line);
                    }
                    catch (JsonException e)
                    {
                        System.Console.Error.WriteLine("GameServer: bad message: " + e.Message);
                        continue;
                    }
                    _handle(msg);
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            Close();
        }

        public void Close()
        {
            _client.Close();
        }

        private void _handle(JsonData msg)
        {
            if ((string)msg["t"] == "xt")
            {
                if (login == null) return;
                JsonData body = msg["b"];
                string cmd = (string)body["c"];
                JsonData query = Get(body, "p");
                try
                {
                    if (zone == ChatZone)
                        _server.chat.Query(this, cmd, query);
                    else
                        _server.game.Query(this, cmd, query);
                }
                catch (Exception e)
                {
                    // A broken query or reply file answers <cmd>.fail, so the client's queue goes on.
                    System.Console.Error.WriteLine("GameServer: " + cmd + ": " + e.Message);
                    Fail(cmd, -1, e.Message);
                }
                return;
            }
            switch ((string)msg["a"])
            {
                case "login":
                    string name = (string)msg["name"];
                    JsonData pass = Get(msg, "pass");
                    zone = (string)msg["zone"];
                    login = null;
                    lock (rooms) rooms.Clear();
                    if (zone == _server.options.Zone)
                        _server.game.Login(this, name);
                    else if (zone == ChatZone)
                        _server.chat.Login(this, name, pass != null ? (string)pass : null);
                    else
                        LoginFailed("Zone " + zone + " does not exist");
                    break;
                case "logout":
                    login = null;
                    lock (rooms) rooms.Clear();
                    Send(Sys("logout"));
                    break;
            }
        }

        public void LoggedIn(string name)
        {
            login = name;
            JsonData msg = Sys("logOK");
            msg["name"] = name;
            Send(msg);
        }

        public void LoginFailed(string error)
        {
            JsonData msg = Sys("logKO");
            msg["err"] = error;
            Send(msg);
        }

        public void Reply(string cmd, JsonData data)
        {
            data["_cmd"] = cmd;
            JsonData msg = new JsonData();
            msg["t"] = "xt";
            msg["o"] = data;
            Send(msg);
        }

        /// <summary>
        /// &lt;cmd&gt;.fail with the error keys of ErrorResponseProtocolModel.
        /// </summary>
        public void Fail(string cmd, int code, string message)
        {
            JsonData data = NewObject();
            data["code"] = code;
            data["msg"] = message;
            Reply(cmd + ".fail", data);
        }

        public void Send(JsonData msg)
        {
            string line = msg.ToJson();
            try
            {
                lock (_writer) _writer.WriteLine(line);
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
        }

        public static JsonData Sys(string action)
        {
            JsonData msg = new JsonData();
            msg["t"] = "sys";
            msg["a"] = action;
            return msg;
        }

        public static JsonData NewObject()
        {
            JsonData data = new JsonData();
            data.SetJsonType(JsonType.Object);
            return data;
        }

        /// <summary>One above the highest id (under the key) of the list's entries, 1 for an empty list.</summary>
        public static int NextId(JsonData list, string key)
        {
            int id = 0;
            foreach (JsonData entry in list)
                id = Math.Max(id, (int)entry[key]);
            return id + 1;
        }

        public static JsonData Get(JsonData data, string key)
        {
            return data != null && data.IsObject && data.ContainsKey(key) ? data[key] : null;
        }
    }
}
