// Stands in for the game server's hero storage: heroes kept by login name (and found by id), in memory and in heroes.json when a data folder is set.
using System;
using System.Collections.Generic;
using System.IO;
using LitJson;

namespace GameServer
{
    internal sealed class Heroes
    {
        private readonly string _file;
        private readonly Dictionary<string, JsonData> _byLogin = new Dictionary<string, JsonData>();

        /// <summary>
        /// Reads dataDir/heroes.json, or the seed file while dataDir holds none yet.
        /// </summary>
        public Heroes(string dataDir, string seed)
        {
            if (dataDir != null) _file = Path.Combine(dataDir, "heroes.json");
            string read = _file != null && File.Exists(_file) ? _file : seed;
            if (read == null || !File.Exists(read)) return;
            JsonData all = JsonMapper.ToObject(File.ReadAllText(read));
            foreach (string login in all.Keys)
                _byLogin[login] = all[login];
        }

        public JsonData Get(string login)
        {
            lock (_byLogin)
            {
                JsonData hero;
                return _byLogin.TryGetValue(login, out hero) ? hero : null;
            }
        }

        public bool NameTaken(string name)
        {
            lock (_byLogin)
            {
                foreach (JsonData hero in _byLogin.Values)
                {
                    if (string.Equals((string)hero["name"], name, StringComparison.OrdinalIgnoreCase)) return true;
                }
                return false;
            }
        }

        /// <summary>The kept hero of that id, or null.</summary>
        public JsonData ById(int id)
        {
            lock (_byLogin)
            {
                foreach (JsonData hero in _byLogin.Values)
                {
                    if ((int)hero["id"] == id) return hero;
                }
                return null;
            }
        }

        /// <summary>How many kept heroes are so.</summary>
        public int Count(Func<JsonData, bool> which)
        {
            lock (_byLogin)
            {
                int count = 0;
                foreach (JsonData hero in _byLogin.Values)
                {
                    if (which(hero)) count++;
                }
                return count;
            }
        }

        /// <summary>
        /// Keeps the hero under the login with the next free id and returns it.
        /// </summary>
        public JsonData Add(string login, JsonData hero)
        {
            lock (_byLogin)
            {
                int id = 0;
                foreach (JsonData kept in _byLogin.Values)
                    id = Math.Max(id, (int)kept["id"]);
                hero["id"] = id + 1;
                return Link(login, hero);
            }
        }

        /// <summary>
        /// Keeps the hero under the login too (a social network's login the player keeps it under) and returns it.
        /// </summary>
        public JsonData Link(string login, JsonData hero)
        {
            lock (_byLogin)
            {
                _byLogin[login] = hero;
                Save();
                return hero;
            }
        }

        /// <summary>
        /// Writes the heroes as they are now (their header and items as the last changes left them) to heroes.json.
        /// </summary>
        public void Save()
        {
            lock (_byLogin)
            {
                if (_file == null) return;
                JsonData all = Session.NewObject();
                foreach (KeyValuePair<string, JsonData> pair in _byLogin)
                    all[pair.Key] = pair.Value;
                Directory.CreateDirectory(Path.GetDirectoryName(_file));
                File.WriteAllText(_file, all.ToJson());
            }
        }
    }
}
