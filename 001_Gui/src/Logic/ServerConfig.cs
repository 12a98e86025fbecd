/*
 * Holds server settings parsed from XML: _parseNode maps each known element name to a field, a
 * servers element becomes a list of Server entries, and chat becomes a single Server. Callers then
 * pick a connection server, chosen once and cached, or query the platform version, battle server
 * and image version read from the same document.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using GameUtils;
using Common;

namespace Logic
{
    public class ServerConfig : AbstractData
    {
        /// <summary>
        /// Each of ip, port and timeout carries PropertyBinder; timeout's is given the name
        /// "timout".
        /// </summary>
        public class Server : AbstractData
        {
            [PropertyBinder]
            public string ip;
            [PropertyBinder]
            public int port;
            [PropertyBinder("timout")]
            public int timeout;

            public Server()
            { }

            public bool isValid()
            {
                // Any non-empty ip with a nonzero port counts as valid; timeout is not checked.
                return !string.IsNullOrEmpty(ip) && port != 0;
            }

            public override string ToString()
            {
                return !isValid() ? "Invalid" : "{0}:{1}".Frmt(ip, port);
            }
        }

        public bool unavailable { get; private set; }
        public string unavailableText { get; private set; }
        public bool useCompression { get; private set; }
        public string tabletVersion { get; private set; }
        public string webServer { get; private set; }

        private List<Server> _servers;
        private Server _server;
        private Server _chat;
        public XmlDocument configData;

        private int _imgShrVer = 0;

        private string _battleServer;
        private string _battleUrl;

        public bool checkNewVersion()
        {
            Log.w("Client: {0}   Server: {1}", VersionNumber.getVersionString(), tabletVersion);
            // Logs both versions and returns VersionNumber's comparison against the parsed
            // platform version.
            return VersionNumber.isLessVersion(tabletVersion);
        }

        public Server getConnectionServer()
        {
            // Chosen once and then cached; a null result is not cached, so an empty list is
            // retried on the next call.
            if (_server == null)
                _server = _getRandomConnection();
            return _server;
        }

        public List<Server> getServers()
        {
            return _servers;
        }

        public bool hasServers()
        {
            var servers = getServers();
            return servers != null && servers.Count > 0;
        }

        public Server getChat()
        {
            var serv = _chat;
            Log.w("chat server: {0}", serv);
            return serv;
        }

        Server _getRandomConnection()
        {
            var serv = _getRandomServer(getServers());
            Log.w("server: {0}", serv);
            return serv;
        }

        Server _getRandomServer(List<Server> list)
        {
            if (list == null || list.Count == 0)
                return null;

            int node = 0;
            // A single server is always index 0; with more, a non-negative serverNode from
            // GameConfig is clamped to the last index (serverNode 5 with 3 servers gives 2), and a
            // negative one picks at random.
            if (list.Count > 1)
            {
                if (GameCore.Instance.GameConfig.serverNode >= 0)
                    node = Math.Min(list.Count - 1, GameCore.Instance.GameConfig.serverNode);
                else
                    node = RandomStatic.Next(list.Count);
            }

            return list[node];
        }

        public int getImgShrVer()
        {
            return _imgShrVer;
        }

        protected override bool _parseNode(XmlNode childNode)
        {
            // False for comments and, at the end, for any element not named here.
            if (childNode.NodeType == XmlNodeType.Comment)
                return false;

            if (childNode.Name == "unavailable")
            {
                unavailable = (bool)Common.Convert.Parse(typeof(bool), childNode.InnerText);
                return true;
            }          
            else if (childNode.Name == "unavailableText")
            {
                unavailableText = childNode.InnerText;
                return true;
            }
            else if (childNode.Name == "webServer")      
            {
                webServer = childNode.InnerText;
                return true;
            }
            else if (childNode.Name == "battleServer")
            {
                _battleServer = childNode.InnerText;
                return true;
            }
            else if (childNode.Name == "battleUrl")
            {
                _battleUrl = childNode.InnerText;
                return true;
            }
            else if (childNode.Name == "useCompression")
            {
                useCompression = (bool)Common.Convert.Parse(typeof(bool), childNode.InnerText);
                return true;
            }
            else if (childNode.Name == Platform.ShortName() + "Version")
            {
                tabletVersion = childNode.InnerText;
                return true;
            }
            else if (childNode.Name == "servers")
            {
                // A later servers element replaces the whole list rather than appending to it.
                _servers = new List<Server>();
                _fillServers(_servers, childNode);
                return true;
            }
            else if (childNode.Name == "chat")
            {
                _chat = new Server();
                _chat.parse(childNode);

                return true;
            }
            else if (childNode.Name == "imgShrVer")
            {
                // Reads the value attribute, not the element text, and converts it to int.
                _imgShrVer = (int)Common.Convert.Parse(typeof(int), XmlHelper.getAttribute(childNode, "value").Value);
                return true;
            }

            return false;
        }

        void _fillServers(List<Server> serverList, XmlNode node)
        {
            foreach (XmlNode child in node.ChildNodes)
            {
                // Comments are skipped; every other child becomes a server, whatever its element
                // name.
                if (child.NodeType == XmlNodeType.Comment)
                    continue;

                Server serv = new Server();
                serv.parse(child);

                serverList.Add(serv);
            }
        }

        public string getBattleUrl(int id)
        {
            string srv;
            if (!_checkBattleServer(out srv))
                return null;

            return string.Format(GameCore.Instance.ServerConfig._battleUrl, "http://" + srv, id);
        }

        public bool checkBattleServer()
        {
            string srv;
            return _checkBattleServer(out srv);
        }

        public string getBattleServer()
        {
            string srv;
            // Returns the stored server even when it is null or empty, ignoring the check result.
            _checkBattleServer(out srv);
            return srv;
        }

        /// <summary>
        /// Availability depends only on a non-empty battleServer element; battleUrl is not checked.
        /// </summary>
        bool _checkBattleServer(out string btlSrv)
        {
            btlSrv = _battleServer;
            return !string.IsNullOrEmpty(btlSrv);
        }
    }
}
