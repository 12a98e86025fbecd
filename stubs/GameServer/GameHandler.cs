// Stands in for the game server's "GameHandler" extension: login/enter, hero creation, get.hero, get.stm, the map's change times, the hero changes that purchase replies carry, the hero's tutorial and conversion bits, the running text quest, and replies kept as data.
using System;
using System.Text.RegularExpressions;
using LitJson;

namespace GameServer
{
    internal sealed class GameHandler
    {
        public const int LOGIN_INVALID_LOGIN_OR_PASSWORD = 318;
        public const int LOGIN_LOADING_HERO_ERROR = 306;
        public const int CREATE_VALIDATION_NAME_ERROR = 213;
        public const int CREATE_HERO_EXIST = 231;
        private const int EQUIP_SLOTS = 7;
        /// <summary>Seconds between the map's changes of hands, which fall on the full period.</summary>
        private const int REGION_PERIOD = 3600;

        private const int UPGRADE_ITEM_NOT_FOUND = 1900;
        private const int REPAIR_MONEY = 30;
        private const int REPAIR_STARS = 2;
        private const int ROLLBACK_COST = 1;
        private const int NPC_WIN_MONEY = 10;
        private const int NPC_WIN_EXP = 5;
        private const int CHANGE_CLASS_COST = 3;

        private static readonly string[] STATS = { "str", "dex", "vit", "talent" };
        private readonly Server _server;

        public GameHandler(Server server)
        {
            _server = server;
        }

        /// <summary>
        /// The SmartFox login always succeeds; enter.enter follows when a hero is kept for the name,
        /// else enter.fail with 318 (no hero yet: the client goes to the new-hero screens).
        /// </summary>
        public void Login(Session session, string name)
        {
            session.LoggedIn(name);
            _enter(session);
        }

        public void Query(Session session, string cmd, JsonData query)
        {
            switch (cmd)
            {
                case "get.hero":
                    _getHero(session, query);
                    break;
                case "get.stm":
                case "get.grh":
                    JsonData time = Session.NewObject();
                    time["tm"] = Now();
                    session.Reply(cmd, time);
                    break;
                case "get.gchtkn":
                    JsonData token = Session.NewObject();
                    token["chtkn"] = session.chatToken;
                    session.Reply(cmd, token);
                    break;
                case "create.chkhn":
                    string name = (string)Session.Get(query, "name");
                    JsonData check = Session.NewObject();
                    check["valid"] = _validName(name);
                    check["nunq"] = name != null && !_server.heroes.NameTaken(name);
                    session.Reply(cmd, check);
                    break;
                case "create.rnd":
                    session.Reply(cmd, _randomize(session, query));
                    break;
                case "create.hero":
                    _createHero(session, query);
                    break;
                case "map.map":
                    session.Reply(cmd, _map());
                    break;
                case "aquest.finish":
                    // The reply file's reward and list, for the quest the hero finishes.
                    JsonData finished = _server.ReplyData(cmd);
                    finished["qid"] = _int(query, "id", 0);
                    session.Reply(cmd, _reward(session, finished, finished["rwd"]));
                    break;
                case "tquest.start":
                case "tquest.finish":
                case "tquest.cancel":
                    // One text quest runs at a time: the start keeps its id and start time, a finish or cancel ends it.
                    session.hero["tquest"] = cmd == "tquest.start" ? _int(query, "id", 0) : 0;
                    session.hero["tquest_tm"] = (int)(Now() / 1000);
                    JsonData textQuest = _server.ReplyData(cmd);
                    // The finished quest's reward (from the quest list) goes to the hero.
                    if (cmd == "tquest.finish")
                    {
                        foreach (JsonData listed in _server.ReplyData("tquest.list")["q"])
                        {
                            if ((int)listed["qid"] == _int(query, "id", 0))
                                textQuest = _reward(session, textQuest, listed["rwd"]);
                        }
                    }
                    session.Reply(cmd, textQuest);
                    break;
                case "battle.npc_start":
                    // The NPC fight (the kept record is a win) takes a fight and energy and pays its reward.
                    session.Reply(cmd, _change(session, _server.ReplyData(cmd), ("fights", -1), ("energy", -1), ("money", NPC_WIN_MONEY), ("exp", NPC_WIN_EXP)));
                    break;
                case "battle.hero_start":
                    // The fight against a hero (the kept record is lost) takes a fight and the reply's energy.
                    JsonData heroFight = _server.ReplyData(cmd);
                    session.Reply(cmd, _change(session, heroFight, ("fights", -1), ("energy", -_int(heroFight, "energy", 1))));
                    break;
                case "bquest.start":
                    // The quest's fight (the kept record is a win) pays the quest's reward.
                    JsonData questFight = _server.ReplyData(cmd);
                    session.hero["bquest_anger"] = 30;
                    session.Reply(cmd, _reward(session, questFight, questFight["qst"]["rwd"]));
                    break;
                case "tquest.list":
                    // The running quest is in progress (2) until its duration is over, then finished (3).
                    JsonData tquests = _server.ReplyData(cmd);
                    foreach (JsonData tquest in tquests["q"])
                    {
                        if (session.hero.ContainsKey("tquest") && (int)tquest["qid"] == (int)session.hero["tquest"])
                        {
                            tquest["wst"] = session.hero["tquest_tm"];
                            tquest["st"] = Now() / 1000 < (int)tquest["wst"] + (int)tquest["dr"] ? 2 : 3;
                        }
                    }
                    session.Reply(cmd, tquests);
                    break;
                case "concert.list":
                    // The concerts of the reply file start five minutes from now.
                    JsonData concerts = _server.ReplyData(cmd);
                    concerts["tm"] = Now();
                    foreach (JsonData concert in concerts["concerts"])
                        concert["stm"] = Now() / 1000 + 300;
                    session.Reply(cmd, concerts);
                    break;
                case "group.info":
                    // The reply file keeps one band per id; the query asks for one.
                    JsonData groups = _server.ReplyData(cmd);
                    string groupId = Convert.ToString(Session.Get(query, "group"));
                    JsonData band = groups.ContainsKey(groupId) ? groups[groupId] : Session.NewObject();
                    // The band's daily war immunity (an hour's window) starts twelve hours after the asking hour.
                    if (band.ContainsKey("id"))
                    {
                        band["wimmst"] = Now() + 12 * 3600000L;
                        band["wimmend"] = Now() + 13 * 3600000L;
                    }
                    session.Reply(cmd, band);
                    break;
                case "get.atm":
                    // The asking screen's tag comes back; none of the heroes asked about was attacked.
                    JsonData times = Session.NewObject();
                    times["req"] = Session.Get(query, "req");
                    times["statuses"] = new JsonData();
                    times["statuses"].SetJsonType(JsonType.Array);
                    session.Reply(cmd, times);
                    break;
                case "get.equip":
                    // The kept equip list answers for the class asked.
                    JsonData equip = _server.ReplyData(cmd);
                    equip["c"] = Session.Get(query, "cls") ?? equip["c"];
                    session.Reply(cmd, equip);
                    break;
                case "club.list":
                    // One kept list per club type: club.list.json for the accounts (type 0),
                    // club.list.<type>.json for the others.
                    int clubType = _int(query, "type", 0);
                    JsonData clubs = _server.ReplyData(clubType == 0 ? cmd : cmd + "." + clubType);
                    clubs["type"] = clubType;
                    session.Reply(cmd, clubs);
                    break;
                case "update.money":
                    // The hero's money as the last hero changes left it, at the server's time.
                    JsonData money = Session.NewObject();
                    money["money"] = (session.header ?? _part(_server.ReplyData("get.hero"), "hero"))["money"];
                    money["tm"] = Now();
                    session.Reply(cmd, money);
                    break;
                case "shop.buy":
                case "update.equip":
                case "update.exchange":
                case "club.buy":
                case "shop.sell":
                case "scf.coll":
                    session.Reply(cmd, _heroChanges(session, _server.ReplyData(cmd)));
                    break;
                case "update.flist":
                case "update.fbuy":
                case "update.frf":
                    // The fight licenses' list comes back on sale an hour from now; a license bought
                    // gives a fight for its money price, a refresh costs the list's price in rubies.
                    JsonData licenses = _server.ReplyData(cmd);
                    if (cmd == "update.fbuy")
                        licenses = _change(session, licenses, ("fights", 1), ("money", -(int)licenses["fprice"][0]["price"]["money"]));
                    else if (cmd == "update.frf")
                        licenses = _charge(session, licenses, "reals", (int)licenses["price"]);
                    licenses["tm"] = (int)(Now() / 1000 + 3600);
                    session.Reply(cmd, licenses);
                    break;
                case "bquest.view":
                case "bquest.bet":
                    // A look at the quest starts its bargain at the reply file's anger; each bargain angers the rival more.
                    JsonData bquest = _server.ReplyData(cmd);
                    int anger = cmd == "bquest.view" ? (int)bquest["anger"] : _int(session.hero, "bquest_anger", 30) + 30;
                    session.hero["bquest_anger"] = bquest["anger"] = Math.Min(anger, 100);
                    bquest["qid"] = _int(query, "id", (int)bquest["qid"]);
                    if (anger >= 100)
                        bquest["rs"] = 3;
                    session.Reply(cmd, bquest);
                    break;
                case "get.tryCnt":
                    // A rollback is offered while the hero has trainings to take back.
                    JsonData tries = Session.NewObject();
                    tries["cost"] = ROLLBACK_COST;
                    tries["rb"] = _list(session.hero, "trained").Count > 0;
                    session.Reply(cmd, tries);
                    break;
                case "train.look":
                case "train.refresh":
                    // The asked master's program: the kept one to look at, a new one (paid in rubies) on refresh.
                    int master = _int(query, "master", 1);
                    JsonData program = cmd == "train.refresh" ? _newProgram(master) : _program(session, master);
                    session.hero["program" + master] = program;
                    JsonData look = Session.NewObject();
                    look["levelUpData"] = JsonMapper.ToObject(program.ToJson());
                    session.Reply(cmd, cmd == "train.refresh" ? _charge(session, look, "reals", (int)_server.ReplyData("train.programs")["refreshCost"]) : look);
                    break;
                case "train.apply":
                    // The hero trains with the asked master's program and keeps it for a rollback.
                    int trainer = _int(query, "master", 1);
                    _list(session.hero, "trained").Add(JsonMapper.ToObject(_program(session, trainer).ToJson()));
                    session.hero["program" + trainer] = null;
                    JsonData applied = _server.ReplyData(cmd);
                    applied["masterId"] = trainer;
                    session.Reply(cmd, applied);
                    break;
                case "train.get":
                    // The trainings the hero can take back, the last one first.
                    JsonData ups = JsonMapper.ToObject(_list(session.hero, "trained").ToJson());
                    JsonData last = new JsonData();
                    last.SetJsonType(JsonType.Array);
                    for (int i = ups.Count - 1; i >= 0; i--)
                        last.Add(ups[i]);
                    JsonData got = Session.NewObject();
                    got["ups"] = last;
                    session.Reply(cmd, got);
                    break;
                case "train.rollback":
                    // The asked number of last trainings is taken back for rubies.
                    JsonData kept = _list(session.hero, "trained");
                    JsonData rest = new JsonData();
                    rest.SetJsonType(JsonType.Array);
                    for (int i = 0; i < kept.Count - _int(query, "ups", 1); i++)
                        rest.Add(kept[i]);
                    session.hero["trained"] = rest;
                    session.Reply(cmd, _charge(session, Session.NewObject(), "reals", ROLLBACK_COST));
                    break;
                case "get.chgcls_cost":
                    JsonData classCost = Session.NewObject();
                    classCost["cost"] = CHANGE_CLASS_COST;
                    session.Reply(cmd, classCost);
                    break;
                case "update.chgcls":
                    // The hero takes the asked style for rubies; the hero change (flags 3: header and hero, no hero inline) has the client ask for the hero again.
                    session.hero["classID"] = _int(query, "cid", (int)session.hero["classID"]);
                    JsonData changed = _charge(session, Session.NewObject(), "reals", CHANGE_CLASS_COST);
                    changed["_n"][0]["flags"] = 3;
                    session.Reply(cmd, changed);
                    break;
                case "iup.inf":
                    // A broken item of the hero (one get.hero.json has broken, not yet repaired) gets the repair price.
                    if (_broken(session, _int(query, "id", 0)))
                        session.Reply(cmd, JsonMapper.ToObject("{\"broken\":true,\"repair\":{\"money\":" + REPAIR_MONEY + ",\"stars\":" + REPAIR_STARS + "}}"));
                    else
                        session.Reply(cmd, _server.ReplyData(cmd));
                    break;
                case "iup.rep":
                    // The item is repaired for money, or for stars with the paying master.
                    int repairId = _int(query, "id", 0);
                    if (!_broken(session, repairId))
                    {
                        session.Fail(cmd, UPGRADE_ITEM_NOT_FOUND, "Nothing to repair.");
                        break;
                    }
                    _list(session.hero, "repaired").Add(repairId);
                    JsonData repaired = Session.NewObject();
                    repaired["id"] = repairId;
                    JsonData stars = Session.Get(query, "stars");
                    session.Reply(cmd, stars != null && (bool)stars ? _charge(session, repaired, "stars", REPAIR_STARS) : _charge(session, repaired, "money", REPAIR_MONEY));
                    break;
                case "points.apply":
                    // The asked stat of the asked points type gets one point more; the hero keeps the counts.
                    session.Reply(cmd, _heroChanges(session, _applyPoint(session, _int(query, "type", 1), _int(query, "char", 0))));
                    break;
                case "iup.item":
                    // The kept upgrade result answers for the item asked.
                    JsonData upgrade = _server.ReplyData(cmd);
                    upgrade["iid"] = Session.Get(query, "id");
                    session.Reply(cmd, upgrade);
                    break;
                case "update.cnv":
                case "update.ttr":
                    // The hero keeps the conversion and tutorial bits it is told of; the hero changes carry them back.
                    string bitsKey = cmd.Substring("update.".Length);
                    session.Reply(cmd, _bitChange(session, bitsKey, _int(query, bitsKey == "cnv" ? "flag" : "id", -1)));
                    break;
                default:
                    session.Reply(cmd, _server.ReplyData(cmd));
                    break;
            }
        }

        public static long Now()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        private void _enter(Session session)
        {
            session.hero = _server.heroes.Get(session.login);
            if (session.hero == null)
            {
                session.Fail("enter", LOGIN_INVALID_LOGIN_OR_PASSWORD, "Invalid credentials.");
                return;
            }
            session.chatToken = Guid.NewGuid().ToString("N");
            session.Reply("enter.enter", Session.NewObject());
        }

        /// <summary>
        /// The reply file get.hero.json in the shape of HeroLoginDataResponseProtocolModel, with the
        /// kept hero, the server time and the chat token put in.
        /// </summary>
        private void _getHero(Session session, JsonData query)
        {
            JsonData kept = session.hero;
            if (kept == null)
            {
                session.Fail("get.hero", LOGIN_LOADING_HERO_ERROR, "No hero.");
                return;
            }
            JsonData login = Session.Get(query, "login");
            // Another hero (asked for by id) gets the reply file's hero under that id.
            JsonData id = Session.Get(query, "id") ?? kept["id"];
            JsonData reply = _server.ReplyData("get.hero");
            reply["login"] = login != null && (bool)login;
            reply["hid"] = id;
            reply["stm"] = Now();
            reply["chtkn"] = session.chatToken;
            JsonData hero = _part(reply, "hero");
            hero["id"] = id;
            hero["header_id"] = id;
            hero["body_id"] = id;
            if ((int)id != (int)kept["id"])
            {
                session.Reply("get.hero", reply);
                return;
            }
            foreach (string key in new string[] { "name", "sex", "classID", "equip", "colors", "ctm" })
                hero[key] = kept[key];
            foreach (string key in new string[] { "cnv", "ttr" })
            {
                if (kept.ContainsKey(key))
                    hero[key] = kept[key];
            }
            foreach (JsonData item in reply["items"])
            {
                if (!_broken(session, (int)item["id"]))
                    item["br"] = false;
            }
            foreach (string part in new string[] { "base", "actual" })
            {
                JsonData stats = _part(hero, part);
                foreach (string stat in STATS)
                    stats[stat] = kept[stat];
            }
            session.Reply("get.hero", reply);
        }

        /// <summary>
        /// Rolls the parts the query asks for (chars, equip, colors) and keeps them for create.hero.
        /// </summary>
        private JsonData _randomize(Session session, JsonData query)
        {
            JsonData data = Session.NewObject();
            if (_flag(query, "chars"))
            {
                foreach (string stat in STATS)
                    data[stat] = Random.Shared.Next(3, 9);
            }
            if (_flag(query, "equip"))
                data["equip"] = _randomList(1, 4);
            if (_flag(query, "colors"))
                data["colors"] = _randomList(0, 4);
            if (session.created == null) session.created = Session.NewObject();
            foreach (string key in data.Keys)
                session.created[key] = data[key];
            return data;
        }

        private void _createHero(Session session, JsonData query)
        {
            string name = (string)Session.Get(query, "name");
            if (session.hero != null)
            {
                session.Fail("create.hero", CREATE_HERO_EXIST, "Hero already exists.");
                return;
            }
            if (!_validName(name) || _server.heroes.NameTaken(name))
            {
                session.Fail("create.hero", CREATE_VALIDATION_NAME_ERROR, "Invalid hero name.");
                return;
            }
            if (session.created == null) _randomize(session, null);
            JsonData hero = Session.NewObject();
            hero["name"] = name.Trim();
            hero["sex"] = _int(query, "sex", 0);
            hero["classID"] = _int(query, "classID", 1);
            hero["ctm"] = (int)(Now() / 1000);
            foreach (string stat in STATS)
                hero[stat] = _int(session.created, stat, 5);
            hero["equip"] = Session.Get(session.created, "equip") ?? _randomList(1, 4);
            hero["colors"] = Session.Get(session.created, "colors") ?? _randomList(0, 4);
            session.hero = _server.heroes.Add(session.login, hero);
            session.Reply("create.hero", Session.NewObject());
        }

        /// <summary>
        /// The reply file map.map.json with each region's next change time ("tm", unix seconds) put in.
        /// </summary>
        private JsonData _map()
        {
            JsonData map = _server.ReplyData("map.map");
            long next = (Now() / 1000 / REGION_PERIOD + 1) * REGION_PERIOD;
            JsonData regions = Session.Get(map, "regions");
            if (regions != null)
            {
                foreach (JsonData region in regions)
                    region["tm"] = next;
            }
            return map;
        }

        /// <summary>
        /// The hero changes ("_n") of a reply file name only the header values that change: the
        /// rest of the header is the last one sent (at first the hero's of get.hero.json), and the
        /// id is the session's hero.
        /// </summary>
        private JsonData _heroChanges(Session session, JsonData reply)
        {
            JsonData changes = Session.Get(reply, "_n");
            if (changes == null || session.hero == null) return reply;
            foreach (JsonData change in changes)
            {
                JsonData header = Session.Get(change, "header");
                if (header == null) continue;
                JsonData whole = session.header ?? _part(_server.ReplyData("get.hero"), "hero");
                foreach (string key in header.Keys)
                    whole[key] = header[key];
                whole["id"] = session.hero["id"];
                change["header"] = session.header = whole;
            }
            return reply;
        }

        /// <summary>
        /// The reply with the hero change that takes the amount from the hero's header value (never below 0).
        /// </summary>
        private JsonData _charge(Session session, JsonData reply, string key, int amount)
        {
            return _change(session, reply, (key, -amount));
        }

        /// <summary>The reply with the hero change that adds a reward's money and experience.</summary>
        private JsonData _reward(Session session, JsonData reply, JsonData reward)
        {
            return _change(session, reply, ("money", _int(reward, "money", 0)), ("exp", _int(reward, "exp", 0)));
        }

        /// <summary>
        /// The reply with the hero change that adds each amount (a negative one takes) to the hero's
        /// header value, none below 0.
        /// </summary>
        private JsonData _change(Session session, JsonData reply, params (string key, int amount)[] amounts)
        {
            JsonData header = session.header ?? _part(_server.ReplyData("get.hero"), "hero");
            JsonData change = JsonMapper.ToObject("{\"_t\":1,\"type\":\"hero\",\"flags\":1,\"header\":{}}");
            foreach ((string key, int amount) in amounts)
                change["header"][key] = Math.Max(0, (int)header[key] + amount);
            reply["_n"] = new JsonData();
            reply["_n"].Add(change);
            return _heroChanges(session, reply);
        }

        /// <summary>Whether the hero's item is broken in get.hero.json and not repaired since.</summary>
        private bool _broken(Session session, int id)
        {
            foreach (JsonData repaired in _list(session.hero, "repaired"))
            {
                if ((int)repaired == id)
                    return false;
            }
            foreach (JsonData item in _server.ReplyData("get.hero")["items"])
            {
                if ((int)item["id"] == id)
                    return Session.Get(item, "br") != null && (bool)item["br"];
            }
            return false;
        }

        /// <summary>The master's kept program, else the reply file train.programs.json's for that master.</summary>
        private JsonData _program(Session session, int master)
        {
            JsonData program = Session.Get(session.hero, "program" + master);
            if (program != null)
                return program;
            program = _server.ReplyData("train.programs")["trains"][0];
            program["masterId"] = master;
            return program;
        }

        /// <summary>A new program of the master: each stat 1 to max, for the ability of the reply file's program.</summary>
        private JsonData _newProgram(int master)
        {
            JsonData program = Session.NewObject();
            foreach (string stat in STATS)
                program[stat] = Random.Shared.Next(1, 4);
            program["protoId"] = _server.ReplyData("train.programs")["trains"][0]["protoId"];
            program["masterId"] = master;
            program["max"] = 3;
            return program;
        }

        /// <summary>
        /// Sets the bit of the hero's kept "cnv" or "ttr" (eight bits to a number, as the client
        /// reads them) and gives the hero's conversion change (flag 64) that carries both lists.
        /// </summary>
        private JsonData _bitChange(Session session, string key, int bit)
        {
            JsonData conv = Session.NewObject();
            foreach (string name in new string[] { "cnv", "ttr" })
            {
                if (!session.hero.ContainsKey(name))
                    session.hero[name] = JsonMapper.ToObject(_part(_server.ReplyData("get.hero"), "hero")[name].ToJson());
                conv[name] = session.hero[name];
            }
            JsonData bits = conv[key];
            if (bit >= 0 && bit / 8 < bits.Count)
                bits[bit / 8] = (int)bits[bit / 8] | 1 << bit % 8;
            JsonData change = Session.NewObject();
            change["_t"] = 1;
            change["type"] = "hero";
            change["flags"] = 64;
            change["conv"] = conv;
            JsonData reply = Session.NewObject();
            reply["_n"] = new JsonData();
            reply["_n"].Add(change);
            return reply;
        }

        /// <summary>
        /// The reply file points.apply.json for the stat asked, its value one above the hero's kept
        /// count of that type and stat.
        /// </summary>
        private JsonData _applyPoint(Session session, int type, int stat)
        {
            JsonData reply = _server.ReplyData("points.apply");
            string key = "points" + type;
            if (!session.hero.ContainsKey(key))
                session.hero[key] = JsonMapper.ToObject("[0,0,0,0]");
            JsonData stats = session.hero[key];
            if (stat < 0 || stat >= stats.Count)
                return reply;
            stats[stat] = (int)stats[stat] + 1;
            int total = 0;
            foreach (JsonData value in stats)
                total += (int)value;
            reply["t"] = type;
            reply["pt"] = stat;
            reply["pv"] = stats[stat];
            reply["total"] = total;
            return reply;
        }

        private static bool _validName(string name)
        {
            return name != null && Regex.IsMatch(name.Trim(), @"^[\p{L}\p{N} _\-]{3,20}$");
        }

        /// <summary>
        /// A missing flag asks for the part, as with no query at all.
        /// </summary>
        private static bool _flag(JsonData query, string key)
        {
            JsonData value = Session.Get(query, key);
            return value == null || (bool)value;
        }

        private static int _int(JsonData data, string key, int def)
        {
            JsonData value = Session.Get(data, key);
            return value != null ? (int)value : def;
        }

        private JsonData _randomList(int min, int max)
        {
            JsonData list = new JsonData();
            list.SetJsonType(JsonType.Array);
            for (int i = 0; i < EQUIP_SLOTS; i++)
                list.Add(Random.Shared.Next(min, max));
            return list;
        }

        private static JsonData _list(JsonData parent, string key)
        {
            JsonData list = Session.Get(parent, key);
            if (list == null)
            {
                list = new JsonData();
                list.SetJsonType(JsonType.Array);
                parent[key] = list;
            }
            return list;
        }

        private static JsonData _part(JsonData parent, string key)
        {
            JsonData part = Session.Get(parent, key);
            if (part == null)
            {
                part = Session.NewObject();
                parent[key] = part;
            }
            return part;
        }
    }
}
