// Stands in for the SmartFox 1.x .NET client (SmartFoxClient): a TCP client speaking one JSON object per line with the game server stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
using LitJson;
using SmartFoxClientAPI.Data;

namespace SmartFoxClientAPI
{
    /// <summary>
    /// Wire format, UTF-8, one JSON object per line. Client to server: {"t":"sys","a":"login","zone","name","pass"},
    /// {"t":"sys","a":"logout"}, {"t":"xt","b":{"x","c","r","p"}}. Server to client: {"t":"sys","a":"logOK"|"logKO"|"logout"|"rmList"|"joinOK",...}
    /// and {"t":"xt","o":{"_cmd":...}}.
    /// Events are raised as they arrive (on the reading thread) until ProcessEventQueue is first called; from then on they wait for it.
    /// </summary>
    public class SmartFoxClient
    {
        public static bool BinaryProtocolEnabled;

        public string defaultZone = "RingZone2";

        private readonly bool _debug;
        private readonly object _writeLock = new object();
        private readonly Queue<Action> _events = new Queue<Action>();
        private bool _queued;
        private TcpClient _socket;
        private StreamWriter _writer;
        private volatile bool _connected;

        public SmartFoxClient(bool debug)
        {
            _debug = debug;
        }

        public bool IsConnected()
        {
            return _connected;
        }

        public void LoadConfig(XmlDocument cfg, string ip, int port, bool autoConnect)
        {
            XmlNode zone = cfg != null ? cfg.SelectSingleNode("//zone") : null;
            if (zone != null && zone.InnerText.Trim().Length > 0)
                defaultZone = zone.InnerText.Trim();
            if (autoConnect)
                Connect(ip, port);
        }

        public void Connect(string ip, int port)
        {
            if (_connected) return;
            StreamReader reader;
            try
            {
                _socket = new TcpClient();
                _socket.Connect(ip, port);
                NetworkStream stream = _socket.GetStream();
                _writer = new StreamWriter(stream, new UTF8Encoding(false));
                _writer.NewLine = "\n";
                _writer.AutoFlush = true;
                reader = new StreamReader(stream, new UTF8Encoding(false));
                _connected = true;
            }
            catch (Exception e)
            {
                _socket.Close();
                _raise(() => SFSEvent.RaiseConnection(this, false, true, e.Message));
                return;
            }
            _raise(() => SFSEvent.RaiseConnection(this, true, true, string.Empty));
            Thread thread = new Thread(() => _read(reader));
            thread.IsBackground = true;
            thread.Name = "SmartFoxClient";
            thread.Start();
        }

        /// <summary>
        /// Closes the connection; onConnectionLost follows, as for a close by the server.
        /// </summary>
        public void Disconnect()
        {
            if (_socket != null) _socket.Close();
        }

        public void Login(string zone, string name, string pass)
        {
            JsonData msg = _sys("login");
            msg["zone"] = zone;
            msg["name"] = name;
            msg["pass"] = pass;
            _send(msg);
        }

        public void Logout()
        {
            _send(_sys("logout"));
        }

        /// <summary>
        /// The SmartFox client formats the message by type (xml, json or str); this stub ignores
        /// type and always sends the parameters as one JSON line, converting any object that is not
        /// already JsonData through LitJson.
        /// </summary>
        public void SendXtMessage(string xtName, string cmd, object data, string type)
        {
            JsonData body = new JsonData();
            body["x"] = xtName;
            body["c"] = cmd;
            body["r"] = -1;
            body["p"] = data as JsonData ?? JsonMapper.ToObject(JsonMapper.ToJson(data));
            JsonData msg = new JsonData();
            msg["t"] = "xt";
            msg["b"] = body;
            _send(msg);
        }

        public void ProcessEventQueue()
        {
            Action[] events;
            lock (_events)
            {
                _queued = true;
                events = _events.ToArray();
                _events.Clear();
            }
            foreach (Action evt in events)
                evt();
        }

        private void _raise(Action evt)
        {
            lock (_events)
            {
                if (_queued)
                {
                    _events.Enqueue(evt);
                    return;
                }
            }
            evt();
        }

        private static JsonData _sys(string action)
        {
            JsonData msg = new JsonData();
            msg["t"] = "sys";
            msg["a"] = action;
            return msg;
        }

        private void _send(JsonData msg)
        {
            if (!_connected) return;
            string line = msg.ToJson();
            if (_debug) _raise(() => SFSEvent.RaiseDebugMessage(this, "[ Sending ]: " + line));
            try
            {
                lock (_writeLock) _writer.WriteLine(line);
            }
            catch (Exception)
            {
                _socket.Close();
            }
        }

        private void _read(StreamReader reader)
        {
            try
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Length > 0) _receive(line);
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            _connected = false;
            _socket.Close();
            _raise(() => SFSEvent.RaiseConnectionLost(this));
        }

        private void _receive(string line)
        {
            if (_debug) _raise(() => SFSEvent.RaiseDebugMessage(this, "[ RECEIVED ]: " + line));
            JsonData msg = JsonMapper.ToObject(line);
            if ((string)msg["t"] == "xt")
            {
                JsonData data = msg["o"];
                _raise(() => SFSEvent.RaiseExtensionResponse(this, data, "json"));
                return;
            }
            switch ((string)msg["a"])
            {
                case "logOK":
                    string name = (string)msg["name"];
                    _raise(() => SFSEvent.RaiseLogin(this, true, name, string.Empty));
                    break;
                case "logKO":
                    string error = (string)msg["err"];
                    _raise(() => SFSEvent.RaiseLogin(this, false, string.Empty, error));
                    break;
                case "logout":
                    _raise(() => SFSEvent.RaiseLogout(this));
                    break;
                case "rmList":
                    ParamsHashtable rooms = new ParamsHashtable();
                    foreach (JsonData room in msg["rm"])
                        rooms.Add((int)room["id"], new Room((string)room["n"]));
                    _raise(() => SFSEvent.RaiseRoomListUpdate(this, rooms));
                    break;
                case "joinOK":
                    Room joined = new Room((string)msg["r"]["n"]);
                    _raise(() => SFSEvent.RaiseJoinRoom(this, joined));
                    break;
            }
        }
    }
}
