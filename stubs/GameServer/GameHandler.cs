// Stands in for the game server's "GameHandler" extension (the bands' queries in BandHandler.cs): login/enter, hero creation, get.hero, get.stm, the map's change times, the hero changes that purchase replies carry, the club's purchases, the star exchange, the hero's inventory and its moves, the hero's tutorial and conversion bits, the running text quest, the day's login reward, and replies kept as data.
using System;
using System.Text.RegularExpressions;
using LitJson;

namespace GameServer
{
    internal sealed class GameHandler
    {
        public const int LOGIN_INVALID_LOGIN_OR_PASSWORD = 318;
        public const int LOGIN_LOADING_HERO_ERROR = 306;
        public const int LOGIN_HERO_WAS_BANNED = 321;
        public const int CREATE_VALIDATION_NAME_ERROR = 213;
        public const int CREATE_HERO_EXIST = 231;
        public const int UPDATE_NOT_ENOUGH_REALS = 814;
        public const int CLUB_INSUFFICIENT_STARS = 1801;
        public const int CLUB_ITEM_NOT_AVAILABLE = 1804;
        public const int CLUB_INSUFFICIENT_REALS = 1810;
        public const int CLUB_INSUFFICIENT_MONEY = 1811;
        public const int INVENTORY_CANNOT_MOVE = 710;
        public const int INVENTORY_CANNOT_BUY_SLOT_NOT_ENOUGHT_RESOURCES = 714;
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
        private readonly BandHandler _bands;

        public GameHandler(Server server)
        {
            _server = server;
            _bands = new BandHandler(server, _heroChanges);
        }

        /// <summary>
        /// The SmartFox login always succeeds; enter.enter follows when a hero is kept for the name,
        /// else enter.enter.fail with 318 (no hero yet: the client goes to the new-hero screens), or
        /// enter.fail with 321 when the kept hero is banned.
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
                    session.Reply(cmd, _map(query));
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
                    {
                        concert["stm"] = Now() / 1000 + 300;
                        // The hero's place kept from concert.add and concert.deq.
                        JsonData signed = Session.Get(_bands.Concerts(session), concert["id"].ToString());
                        if (signed != null)
                            concert["pst"] = (bool)signed ? "reg" : "av";
                    }
                    session.Reply(cmd, concerts);
                    break;
                case "group.info":
                    // The kept bands (at first the reply file's), one per id; the query asks for one.
                    JsonData groups = JsonMapper.ToObject(_bands.Bands(session).ToJson());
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
                    // The asking screen's tag comes back; each hero asked about can be attacked now and
                    // has no shield (its end is asked for with "shi").
                    JsonData times = Session.NewObject();
                    times["req"] = Session.Get(query, "req");
                    times["statuses"] = new JsonData();
                    times["statuses"].SetJsonType(JsonType.Array);
                    JsonData asked = Session.Get(query, "heroes");
                    for (int i = 0; asked != null && asked.IsArray && i < asked.Count; i++)
                    {
                        JsonData status = Session.NewObject();
                        status["id"] = asked[i];
                        status["atm"] = 0;
                        if (Session.Get(query, "shi") != null && (bool)Session.Get(query, "shi"))
                            status["shet"] = 0;
                        times["statuses"].Add(status);
                    }
                    session.Reply(cmd, times);
                    break;
                case "achv.claim":
                case "get.share_reward":
                    // The reply file's reward (for the achievement asked) is added to the hero's money and stars.
                    JsonData paid = _server.ReplyData(cmd);
                    if (cmd == "achv.claim")
                        paid["id"] = _int(query, "id", 1);
                    JsonData reward = Session.Get(paid, "rwd") ?? paid;
                    session.Reply(cmd, _change(session, paid, ("money", _int(reward, "money", 0)), ("stars", _int(reward, "stars", 0))));
                    break;
                case "get.ll_reward":
                    // Once a day, the prize of the hero's day of the login reward (money, stars, coins) reaches the hero, whose next login offers the next day's.
                    JsonData daily = _dailyReward(session.hero);
                    JsonData day = daily["r"][Math.Min((int)daily["l"], daily["r"].Count) - 1];
                    if (_int(session.hero, "llt", 0) == _today())
                    {
                        session.Reply(cmd, Session.NewObject());
                        break;
                    }
                    session.hero["llt"] = _today();
                    session.hero["lld"] = (int)daily["l"] + 1;
                    session.Reply(cmd, _change(session, Session.NewObject(), ("money", _int(day, "wm", 0)), ("stars", _int(day, "ws", 0)), ("mrc", _int(day, "wmrc", 0))));
                    break;
                case "mail.mails":
                    // The kept letters keep their spacing; the newest came a minute ago.
                    JsonData mails = _server.ReplyData(cmd);
                    long newest = 0;
                    foreach (JsonData letter in mails["list"])
                        newest = Math.Max(newest, (long)(int)letter["tm"]);
                    foreach (JsonData letter in mails["list"])
                        letter["tm"] = (int)(Now() / 1000 - 60 - (newest - (int)letter["tm"]));
                    session.Reply(cmd, mails);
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
                    money["money"] = session.KeptHeader["money"];
                    money["tm"] = Now();
                    session.Reply(cmd, money);
                    break;
                case "club.buy":
                    _clubBuy(session, query);
                    break;
                case "update.exchange":
                    _exchange(session, query);
                    break;
                case "inv.list":
                    session.Reply(cmd, _inventory(session));
                    break;
                case "inv.mvx":
                    _moveItem(session, query);
                    break;
                case "inv.bbs":
                    _buyBattleSlot(session);
                    break;
                case "shop.buy":
                case "update.equip":
                case "shop.sell":
                    session.Reply(cmd, _heroChanges(session, _server.ReplyData(cmd)));
                    break;
                case "scf.coll":
                    // The jars of scf.list are collected for their cells (10 a jar, as stemcelljars.xml
                    // says); the next jar fills in its hour from now.
                    JsonData collected = _server.ReplyData(cmd);
                    collected["ft"] = Now() / 1000 + 3600;
                    collected["_n"] = _change(session, Session.NewObject(), ("stcl", 10 * _server.ReplyData("scf.list")["list"].Count))["_n"];
                    session.Reply(cmd, collected);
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
                case "update.tf":
                    // The finished tutorial (conversion bit 42) pays the reply file's prize.
                    JsonData prize = _server.ReplyData(cmd);
                    prize["_n"] = _bitChange(session, "cnv", 42)["_n"];
                    prize["_n"].Add(_change(session, Session.NewObject(), ("money", (int)prize["money"]))["_n"][0]);
                    session.Reply(cmd, prize);
                    break;
                case "m3.exch":
                    // The tokens left after a game go for the money that m3.fnsh offered ("exchange").
                    session.Reply(cmd, _change(session, Session.NewObject(), ("money", (int)_server.ReplyData("m3.fnsh")["exchange"])));
                    break;
                case "tote.info":
                case "tote.result":
                case "tote.status":
                case "tote.setsts":
                    session.Reply(cmd, _tote(session, cmd, query));
                    break;
                default:
                    if (!_bands.Query(session, cmd, query))
                        session.Reply(cmd, _server.ReplyData(cmd));
                    break;
            }
        }

        /// <summary>
        /// The tote asked for by id: the reply file's tote (tote.info.json, tote.result.json for a
        /// finished one) under that id, with the stakes the hero made on it. tote.setsts keeps the
        /// stakes sent (each the whole mask of one hero and event) and answers with all of them.
        /// </summary>
        private JsonData _tote(Session session, string cmd, JsonData query)
        {
            int id = _int(query, "id", 0);
            JsonData totes = _part(session.hero, "totes");
            JsonData stakes = Session.Get(totes, id.ToString());
            if (stakes == null)
            {
                stakes = new JsonData();
                stakes.SetJsonType(JsonType.Array);
                totes[id.ToString()] = stakes;
            }
            JsonData tote = _server.ReplyData(cmd == "tote.result" ? cmd : "tote.info");
            int cost = 0;
            if (cmd == "tote.setsts")
            {
                JsonData sent = Session.Get(query, "stk");
                for (int i = 0; sent != null && i < sent.Count; i++)
                {
                    JsonData stake = sent[i];
                    JsonData kept = null;
                    foreach (JsonData old in stakes)
                    {
                        if ((int)old["id"] == (int)stake["id"] && (int)old["ev"] == (int)stake["ev"])
                            kept = old;
                    }
                    if (kept == null)
                    {
                        stakes.Add(kept = Session.NewObject());
                        kept["id"] = stake["id"];
                        kept["ev"] = stake["ev"];
                        kept["vl"] = 0;
                    }
                    // The mask's new bits are what the stake adds, each bit worth the tote's minimal stake.
                    cost += ((int)stake["vl"] - (int)kept["vl"]) * (int)tote["inf"]["mns"];
                    kept["vl"] = stake["vl"];
                }
            }
            if (cmd == "tote.info" || cmd == "tote.result")
            {
                _part(tote, "inf")["id"] = id;
                tote["stk"] = stakes;
                return tote;
            }
            JsonData reply = Session.NewObject();
            reply["id"] = id;
            reply["sts"] = tote["sts"];
            if (cmd != "tote.setsts")
                return reply;
            // The stakes are paid in the tote's currency (money here: the reply file's "cr" 0).
            reply["stk"] = stakes;
            reply["_n"] = _change(session, Session.NewObject(), ("money", -cost))["_n"];
            return reply;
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
                // As the sub-command's fail, so that the client's enter handler takes the code as its own.
                session.Fail("enter.enter", LOGIN_INVALID_LOGIN_OR_PASSWORD, "Invalid credentials.");
                return;
            }
            JsonData ban = Session.Get(session.hero, "ban");
            if (ban != null)
            {
                // A banned hero's enter fails with 321 and the ban's end ("utt", unix seconds), period and reason.
                JsonData banned = JsonMapper.ToObject(ban.ToJson());
                banned["code"] = LOGIN_HERO_WAS_BANNED;
                banned["msg"] = "Hero is banned.";
                session.hero = null;
                session.Reply("enter.fail", banned);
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
            // The hero's own header as the last hero changes sent it.
            if (session.header != null && (int)id == (int)kept["id"])
            {
                foreach (string key in session.header.Keys)
                    hero[key] = session.header[key];
            }
            hero["id"] = id;
            hero["header_id"] = id;
            hero["body_id"] = id;
            if ((int)id != (int)kept["id"])
            {
                // Conversion flags are the player's own (the client hands every parsed "cnv" to the tutorial).
                hero.Remove("cnv");
                session.Reply("get.hero", reply);
                return;
            }
            foreach (string key in new string[] { "name", "sex", "classID", "equip", "colors", "ctm" })
                hero[key] = kept[key];
            foreach (string key in new string[] { "cnv", "ttr", "lvl" })
            {
                if (kept.ContainsKey(key))
                    hero[key] = kept[key];
            }
            // The hero changes build on the header sent at login (the kept hero's level among it).
            if (session.header == null) session.header = hero;
            // The login offers the day's login reward (at the hero's day of the chain) until it is taken.
            if ((bool)reply["login"] && _int(kept, "llt", 0) != _today())
                reply["offntf"] = JsonMapper.ToObject("[" + _dailyReward(kept).ToJson() + "]");
            // The items as the hero last moved them.
            if (kept.ContainsKey("items"))
                reply["items"] = kept["items"];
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
            // The ability and item the hero was created with (create.rnd's "aid" and "iid").
            if (kept.ContainsKey("aid"))
                reply["abilities"].Add(JsonMapper.ToObject("{\"protoId\":" + kept["aid"].ToJson() + ",\"lvl\":1}"));
            if (kept.ContainsKey("iid"))
                reply["items"].Add(JsonMapper.ToObject("{\"type\":1,\"id\":" + (100000 + (int)kept["iid"]) + ",\"protoId\":" + kept["iid"].ToJson() + ",\"lvl\":0,\"slot\":0,\"bag\":0}"));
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
                // The style's starting ability and item, one of each that create.rnd.json offers the style asked for.
                JsonData start = Session.Get(_server.ReplyData("create.rnd"), Convert.ToString(_int(query, "c", 1)));
                if (start != null)
                {
                    data["aid"] = start["aid"][Random.Shared.Next(start["aid"].Count)];
                    data["iid"] = start["iid"][Random.Shared.Next(start["iid"].Count)];
                }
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
            foreach (string key in new string[] { "aid", "iid" })
            {
                if (session.created.ContainsKey(key))
                    hero[key] = session.created[key];
            }
            session.hero = _server.heroes.Add(session.login, hero);
            session.Reply("create.hero", Session.NewObject());
        }

        /// <summary>
        /// The reply file map.map.json with each region's next change time ("tm", unix seconds) put in;
        /// the regions' tops only when the query asks for them.
        /// </summary>
        private JsonData _map(JsonData query)
        {
            JsonData map = _server.ReplyData("map.map");
            long next = (Now() / 1000 / REGION_PERIOD + 1) * REGION_PERIOD;
            JsonData regions = Session.Get(map, "regions");
            if (regions != null)
            {
                foreach (JsonData region in regions)
                {
                    region["tm"] = next;
                    if (!_flag(query, "top"))
                    {
                        foreach (string top in new string[] { "top", "ctop", "gtop" })
                            region.Remove(top);
                    }
                }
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
                JsonData whole = session.KeptHeader;
                foreach (string key in header.Keys)
                    whole[key] = header[key];
                whole["id"] = session.hero["id"];
                change["header"] = session.header = whole;
            }
            return reply;
        }

        /// <summary>
        /// The reply file keeps one answer per item: a stimulator's use result (its fields inline, as
        /// ClubBuyStimulatorResponseProtocolModel reads them), an account's or
        /// other club item's purchase with the header values it changes. The price the club lists
        /// give the item asked is taken from the hero's kept header; too little is refused as the
        /// club refuses it.
        /// </summary>
        private void _clubBuy(Session session, JsonData query)
        {
            string item = Convert.ToString(Session.Get(query, "item"));
            JsonData replies = _server.ReplyData("club.buy");
            JsonData price = _clubPrice(item);
            if (!replies.ContainsKey(item) || price == null)
            {
                session.Fail("club.buy", CLUB_ITEM_NOT_AVAILABLE, "The club does not sell " + item + ".");
                return;
            }
            JsonData reply = replies[item];
            JsonData whole = session.KeptHeader;
            JsonData header = _changedHeader(reply);
            foreach (string currency in new string[] { "money", "stars", "reals" })
            {
                int cost = _int(price, currency, 0);
                if (cost <= 0) continue;
                int have = (int)whole[currency];
                if (have < cost)
                {
                    session.Fail("club.buy", currency == "reals" ? CLUB_INSUFFICIENT_REALS : currency == "stars" ? CLUB_INSUFFICIENT_STARS : CLUB_INSUFFICIENT_MONEY, "Not enough " + currency + ".");
                    return;
                }
                header[currency] = have - cost;
            }
            // An account bought while one runs extends it.
            if (reply.ContainsKey("extend"))
                reply["extend"] = (bool)whole["acc"];
            session.Reply("club.buy", _heroChanges(session, reply));
        }

        /// <summary>
        /// The item's entry in the club's lists (club.list.json, club.list.&lt;type&gt;.json), whose
        /// money, stars and reals are its price; null where none lists it.
        /// </summary>
        private JsonData _clubPrice(string item)
        {
            for (int type = 0; type <= 4; type++)
            {
                JsonData items = Session.Get(_server.ReplyData(type == 0 ? "club.list" : "club.list." + type), "items");
                if (items == null) continue;
                foreach (JsonData entry in items)
                {
                    if (Convert.ToString(entry["id"]) == item)
                        return entry;
                }
            }
            return null;
        }

        /// <summary>
        /// The rubies asked turn into stars at the rate of get.curs.json, from the hero's kept header.
        /// </summary>
        private void _exchange(Session session, JsonData query)
        {
            int reals = _int(query, "reals", 0);
            JsonData whole = session.KeptHeader;
            if (reals <= 0 || (int)whole["reals"] < reals)
            {
                session.Fail("update.exchange", UPDATE_NOT_ENOUGH_REALS, "Not enough reals.");
                return;
            }
            JsonData reply = _server.ReplyData("update.exchange");
            JsonData header = _changedHeader(reply);
            header["reals"] = (int)whole["reals"] - reals;
            header["stars"] = (int)whole["stars"] + reals * (int)_server.ReplyData("get.curs")["stars"];
            session.Reply("update.exchange", _heroChanges(session, reply));
        }

        /// <summary>
        /// The reply file's battle slots for the battle slot price of get.hero.json (btsp), taken
        /// from the rubies of the hero's kept header.
        /// </summary>
        private void _buyBattleSlot(Session session)
        {
            int price = _int(_server.ReplyData("get.hero"), "btsp", 0);
            JsonData whole = session.KeptHeader;
            if ((int)whole["reals"] < price)
            {
                session.Fail("inv.bbs", INVENTORY_CANNOT_BUY_SLOT_NOT_ENOUGHT_RESOURCES, "Not enough reals.");
                return;
            }
            JsonData reply = _server.ReplyData("inv.bbs");
            _changedHeader(reply)["reals"] = (int)whole["reals"] - price;
            session.Reply("inv.bbs", _heroChanges(session, reply));
        }

        /// <summary>
        /// The header of the reply's first hero change (made when the reply has none).
        /// </summary>
        private static JsonData _changedHeader(JsonData reply)
        {
            JsonData changes = Session.Get(reply, "_n");
            if (changes == null)
            {
                changes = new JsonData();
                changes.SetJsonType(JsonType.Array);
                reply["_n"] = changes;
            }
            if (changes.Count == 0)
            {
                JsonData change = Session.NewObject();
                change["_t"] = 1;
                change["type"] = "hero";
                change["flags"] = ChangedHeader;
                changes.Add(change);
            }
            return _part(changes[0], "header");
        }

        /// <summary>The hero change flag of a header (ChangedData.HEADER_CHANGED).</summary>
        private const int ChangedHeader = 1;
        /// <summary>The item type of studio items (GameEnum.eItems.ITEM_STUDIO).</summary>
        private const int ITEM_STUDIO = 3;
        /// <summary>The hero change flag of the inventory (ChangedData.INVENTORY_CHANGED).</summary>
        private const int ChangedInventory = 4;

        /// <summary>
        /// The hero's inventory in the shape of InventoryListResponseProtocolModel: the items the
        /// hero keeps, at first those of get.hero.json, and get.hero.json's slot prices.
        /// </summary>
        private JsonData _inventory(Session session)
        {
            JsonData login = _server.ReplyData("get.hero");
            if (!session.hero.ContainsKey("items"))
                session.hero["items"] = login["items"];
            JsonData inventory = Session.NewObject();
            inventory["hid"] = session.hero["id"];
            inventory["items"] = session.hero["items"];
            inventory["slotp"] = _int(login, "slotp", 0);
            inventory["btsp"] = _int(login, "btsp", 0);
            return inventory;
        }

        /// <summary>
        /// Moves the kept item from the slot and inventory asked (sf, if) to the other (st, it),
        /// swapping it with the item that stands there; the answer carries the hero's inventory
        /// change. Inventory types: 0 backpack, 1 battle, 2 studio (an item there is on).
        /// </summary>
        private void _moveItem(Session session, JsonData query)
        {
            JsonData items = _inventory(session)["items"];
            int bagFrom = _int(query, "bf", 0), bagTo = _int(query, "bt", 0);
            JsonData from = _itemAt(items, _int(query, "sf", -1), _int(query, "if", -1), bagFrom);
            if (from == null)
            {
                session.Fail("inv.mvx", INVENTORY_CANNOT_MOVE, "No item there.");
                return;
            }
            JsonData to = _itemAt(items, _int(query, "st", -1), _int(query, "it", -1), bagTo);
            if (to != null)
                _placeItem(to, _int(query, "sf", -1), _int(query, "if", -1), bagFrom);
            _placeItem(from, _int(query, "st", -1), _int(query, "it", -1), bagTo);
            JsonData change = Session.NewObject();
            change["_t"] = 1;
            change["type"] = "hero";
            change["flags"] = ChangedInventory;
            change["inv"] = _inventory(session);
            JsonData reply = Session.NewObject();
            reply["_n"] = new JsonData();
            reply["_n"].Add(change);
            session.Reply("inv.mvx", reply);
        }

        /// <summary>
        /// The item at the slot of the inventory (bag): an item that is on stands in the studio when
        /// it is a studio item (type 3), else in battle.
        /// </summary>
        private static JsonData _itemAt(JsonData items, int slot, int inventory, int bag)
        {
            foreach (JsonData item in items)
            {
                bool on = Session.Get(item, "isOn") != null && (bool)item["isOn"];
                bool there = inventory == 0 ? !on : on && (_int(item, "type", 0) == ITEM_STUDIO) == (inventory == 2);
                if ((int)item["slot"] == slot && there && _int(item, "bag", 0) == bag)
                    return item;
            }
            return null;
        }

        private static void _placeItem(JsonData item, int slot, int inventory, int bag)
        {
            item["slot"] = slot;
            item["isOn"] = inventory == 1 || inventory == 2;
            item["bag"] = bag;
        }

        /// <summary>The login reward (get.ll_reward.json's chain) at the day the hero is on, from 1.</summary>
        private JsonData _dailyReward(JsonData kept)
        {
            JsonData chain = _server.ReplyData("get.ll_reward");
            chain["l"] = _int(kept, "lld", 1);
            return chain;
        }

        /// <summary>Today as days since 1970 (UTC).</summary>
        private static int _today()
        {
            return (int)(Now() / 86400000);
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
            JsonData header = session.KeptHeader;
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
        /// Sets the bit of the hero's kept "cnv" or "ttr" (eight bits to a signed byte, -128..127,
        /// as the client reads them) and gives the hero's conversion change (flag 64) that carries both lists.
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
                bits[bit / 8] = (int)(sbyte)((int)bits[bit / 8] | 1 << bit % 8);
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
