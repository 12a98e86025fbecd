// Stands in for the game's server: the HTTP side (server config, static files, the records of the fights asked) and the SmartFox side (game and chat zones).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using LitJson;

namespace GameServer
{
    public class ServerOptions
    {
        public string Ip = "127.0.0.1";
        /// <summary>HTTP port (server config, static files); 0 = any free port.</summary>
        public int HttpPort = 8080;
        /// <summary>SmartFox port, game zone and chat zone alike; 0 = any free port.</summary>
        public int GamePort = 9339;
        public string Zone = "RingZone2";
        public string Version = "v1.9.15";
        /// <summary>Reply data, one &lt;cmd&gt;.json per command; null = stubs/GameServer/replies found above the program.</summary>
        public string RepliesDir;
        /// <summary>Static files served over HTTP; null = stubs/GameServer/www found above the program.</summary>
        public string WwwDir;
        /// <summary>Folder of heroes.json (the kept heroes); null keeps them in memory only.</summary>
        public string DataDir;
        /// <summary>The heroes kept from the start, read when DataDir holds none yet; null = stubs/GameServer/heroes.json found above the program.</summary>
        public string SeedHeroes;
        /// <summary>The client's Resources folder, whose game data (the items' prices and effects) the server reads; null = the setting GAME_RESOURCES, else Resources found above the program.</summary>
        public string ResourcesDir;
    }

    public class Server
    {
        public const string ConfigPath = "/server_config.xml";

        internal readonly ServerOptions options;
        internal readonly Heroes heroes;
        internal readonly GameHandler game;
        internal readonly ChatHandler chat;
        private readonly List<Session> _sessions = new List<Session>();
        private TcpListener _http;
        private TcpListener _smartFox;

        public Server(ServerOptions options)
        {
            this.options = options;
            if (options.RepliesDir == null) options.RepliesDir = _find("replies");
            if (options.WwwDir == null) options.WwwDir = _find("www");
            if (options.SeedHeroes == null) options.SeedHeroes = _find("heroes.json");
            if (options.ResourcesDir == null) options.ResourcesDir = Environment.GetEnvironmentVariable("GAME_RESOURCES") ?? _find(Path.Combine("..", "..", "Resources"));
            heroes = new Heroes(options.DataDir, options.SeedHeroes);
            game = new GameHandler(this);
            chat = new ChatHandler(this);
        }

        public int HttpPort { get; private set; }
        public int GamePort { get; private set; }

        /// <summary>
        /// The value for netConfig's &lt;config&gt;: host, port and path of the server config, without "http://".
        /// </summary>
        public string ConfigUrl
        {
            get { return options.Ip + ":" + HttpPort + ConfigPath; }
        }

        public void Start()
        {
            IPAddress ip = IPAddress.Parse(options.Ip);
            _http = new TcpListener(ip, options.HttpPort);
            _http.Start();
            HttpPort = ((IPEndPoint)_http.LocalEndpoint).Port;
            _smartFox = new TcpListener(ip, options.GamePort);
            _smartFox.Start();
            GamePort = ((IPEndPoint)_smartFox.LocalEndpoint).Port;
            _thread(() => _accept(_http, _serveHttp));
            _thread(() => _accept(_smartFox, client =>
            {
                Session session = new Session(this, client);
                lock (_sessions) _sessions.Add(session);
                session.Run();
                lock (_sessions) _sessions.Remove(session);
            }));
        }

        public void Stop()
        {
            _http.Stop();
            _smartFox.Stop();
            foreach (Session session in Sessions())
                session.Close();
            heroes.Save();
        }

        internal Session[] Sessions()
        {
            lock (_sessions) return _sessions.ToArray();
        }

        /// <summary>
        /// Sends cmd with the JSON body to every hero logged in to the game zone, as the server pushes a change.
        /// </summary>
        public void Push(string cmd, string json)
        {
            foreach (Session session in Sessions())
            {
                if (session.zone == options.Zone && session.hero != null) session.Reply(cmd, JsonMapper.ToObject(json));
            }
        }

        public string ServerConfigXml()
        {
            string ip = options.Ip;
            return "<config>\n"
                + "  <servers><server ip=\"" + ip + "\" port=\"" + GamePort + "\" timout=\"10\"/></servers>\n"
                + "  <chat ip=\"" + ip + "\" port=\"" + GamePort + "\"/>\n"
                + "  <battleServer>" + ip + ":" + HttpPort + "</battleServer>\n"
                + "  <battleUrl>{0}/battle/{1}</battleUrl>\n"
                + "  <webServer>" + ip + ":" + HttpPort + "/</webServer>\n"
                + "  <winVersion>" + options.Version + "</winVersion>\n"
                + "  <unavailable>false</unavailable>\n"
                + "  <zone>" + options.Zone + "</zone>\n"
                + "</config>\n";
        }

        /// <summary>
        /// The reply data kept for a command (replies/&lt;cmd&gt;.json), or an empty body when there is none.
        /// </summary>
        internal JsonData ReplyData(string cmd)
        {
            string file = options.RepliesDir != null ? Path.Combine(options.RepliesDir, cmd + ".json") : null;
            if (file == null || !File.Exists(file)) return Session.NewObject();
            return JsonMapper.ToObject(File.ReadAllText(file));
        }

        /// <summary>
        /// The client's game data Resources/data/prototypes/&lt;name&gt;.xml, whose prices and effects the server's answers follow.
        /// </summary>
        internal XElement Prototypes(string name)
        {
            return XElement.Load(Path.Combine(options.ResourcesDir, "data", "prototypes", name + ".xml"));
        }

        /// <summary>The prototype of that id in the game data Resources/data/prototypes/&lt;name&gt;.xml, or null.</summary>
        internal XElement Prototype(string name, int id)
        {
            return Prototypes(name).Elements().FirstOrDefault(proto => (int?)proto.Attribute("id") == id);
        }

        /// <summary>
        /// A setting of the config shared with the client (www/extres/config/shared_config.txt, NAME=value lines).
        /// </summary>
        internal int SharedSetting(string name)
        {
            foreach (string line in File.ReadAllLines(Path.Combine(options.WwwDir, "extres", "config", "shared_config.txt")))
            {
                if (line.StartsWith(name + "="))
                    return int.Parse(line.Substring(name.Length + 1));
            }
            throw new KeyNotFoundException(name);
        }

        /// <summary>The fight records the game's answers made, by path (/battle/&lt;bid&gt;), served beside www's files.</summary>
        private readonly Dictionary<string, byte[]> _records = new Dictionary<string, byte[]>();

        /// <summary>Keeps a fight's record under the id after those of www/battle and the kept records; gives the id.</summary>
        internal int KeepRecord(byte[] record)
        {
            lock (_records)
            {
                int bid = Directory.GetFiles(Path.Combine(options.WwwDir, "battle")).Concat(_records.Keys).Max(path => int.TryParse(Path.GetFileName(path), out int id) ? id : 0) + 1;
                _records["/battle/" + bid] = record;
                return bid;
            }
        }

        private static void _thread(ThreadStart run)
        {
            Thread thread = new Thread(run);
            thread.IsBackground = true;
            thread.Start();
        }

        private static void _accept(TcpListener listener, Action<TcpClient> serve)
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (SocketException) { return; }
                catch (ObjectDisposedException) { return; }
                catch (InvalidOperationException) { return; }
                _thread(() => serve(client));
            }
        }

        private void _serveHttp(TcpClient client)
        {
            using (client)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                    string request = reader.ReadLine();
                    string line;
                    while (!string.IsNullOrEmpty(line = reader.ReadLine())) { }
                    string[] parts = request != null ? request.Split(' ') : new string[0];
                    byte[] body = null;
                    if (parts.Length >= 2 && parts[0] == "GET")
                    {
                        string path = Uri.UnescapeDataString(parts[1].Split('?')[0]);
                        body = path == ConfigPath ? Encoding.UTF8.GetBytes(ServerConfigXml()) : _readFile(path);
                    }
                    string status = body != null ? "200 OK" : "404 Not Found";
                    if (body == null) body = new byte[0];
                    byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
                    stream.Write(head, 0, head.Length);
                    stream.Write(body, 0, body.Length);
                }
                catch (IOException) { }
            }
        }

        private byte[] _readFile(string path)
        {
            lock (_records)
            {
                if (_records.TryGetValue(path, out byte[] record)) return record;
            }
            if (options.WwwDir == null) return null;
            string root = Path.GetFullPath(options.WwwDir) + Path.DirectorySeparatorChar;
            string file = Path.GetFullPath(Path.Combine(root, path.TrimStart('/')));
            if (!file.StartsWith(root) || !File.Exists(file)) return null;
            return File.ReadAllBytes(file);
        }

        private static string _find(string name)
        {
            foreach (string start in new string[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
            {
                for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    string path = Path.Combine(dir.FullName, "stubs", "GameServer", name);
                    if (Directory.Exists(path) || File.Exists(path)) return path;
                }
            }
            return null;
        }
    }
}
