// Stands in for the game server's "GameHandler" extension (the bands' queries in BandHandler.cs): login/enter, hero creation, the hero kept under a social network's login (and whether a login has one), get.hero (the hero's header and items as its last changes left them; another hero as the stand-in keeps it and the other replies name it), get.header (a VIP account over once its end has passed), the hero's description, get.stm, the map's change times, purchases and charges as hero changes, at the prices and with the effects of the client's data (Resources/data) and the shared config, the club's purchases and VIP gifts (a second one's days after the first's), the star exchange, the level-up (update.lup.json's table), the hero's inventory and its moves (items thrown away, backpack slots bought), the hero's tutorial and conversion bits, the running text quest, fights of the hero against the hero asked or the NPC the search lists (a revenge at its price), the energy and fights that come back over time (get.grh.json's periods), the rewards of fights (from their records), the masters (a change of master at its price, another master's program looked at for its stars and training that master's ability; a program's ability a level up, kept, and taken back by a rollback), the lab's upgrades and repairs, letters to known heroes, the important letters not yet read, quests, the roulette, invites (sent, confirmed and rewarded) and shares, the heroes' online statuses, the day's login reward, the kept notepad lists, the ratings (a kept hero's row as kept), the special offers' counters, the hero's genetics jars, the match-3 games (a new board each, the super score kept to its prize), the match-3 token shop, the day's free ticket, the running promo events (promo.status.json: the loot event's place, daily reward and score from won fights, an event's shop items and their sale), and replies kept as data.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using LitJson;

namespace GameServer
{
    internal sealed class GameHandler
    {
        public const int INVALID_HERO = 2;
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
        public const int INVENTORY_CANNOT_DROP = 708;
        public const int INVENTORY_CANNOT_BUY_SLOT_NOT_ENOUGHT_RESOURCES = 714;
        private const int EQUIP_SLOTS = 7;
        /// <summary>Seconds between the map's changes of hands, which fall on the full period.</summary>
        private const int REGION_PERIOD = 3600;

        private const int UPGRADE_ITEM_NOT_FOUND = 1900;
        private const int REPAIR_MONEY = 30;
        private const int REPAIR_STARS = 2;
        private const int ROLLBACK_COST = 1;

        private static readonly string[] STATS = { "str", "dex", "vit", "talent" };
        private readonly Server _server;
        private readonly BandHandler _bands;

        public GameHandler(Server server)
        {
            _server = server;
            _bands = new BandHandler(server, _heroChanges, _pay);
        }

        /// <summary>
        /// The SmartFox login always succeeds; enter.enter follows when a hero is kept for the name,
        /// else enter.enter.fail with 318 (no hero yet: the client goes to the new-hero screens), or
        /// with 321 when the kept hero is banned.
        /// </summary>
        public void Login(Session session, string name)
        {
            session.LoggedIn(name);
            _enter(session);
        }

        public void Query(Session session, string cmd, JsonData query)
        {
            // The energy and fights that came back over time first.
            JsonData restored = session.hero != null ? _restore(session) : null;
            switch (cmd)
            {
                case "get.hero":
                    _getHero(session, query);
                    break;
                case "get.stm":
                    JsonData time = Session.NewObject();
                    time["tm"] = Now();
                    session.Reply(cmd, time);
                    break;
                case "get.grh":
                    session.Reply(cmd, restored);
                    break;
                case "get.gchtkn":
                    JsonData token = Session.NewObject();
                    token["chtkn"] = session.chatToken;
                    session.Reply(cmd, token);
                    break;
                case "get.header":
                    // The hero's kept header under its id; a VIP account whose end (acu, unix seconds) has passed is over.
                    JsonData ownHeader = session.KeptHeader, sentHeader = Session.NewObject();
                    if ((bool)ownHeader["acc"] && (int)ownHeader["acu"] * 1000L <= Now())
                        ownHeader["acc"] = false;
                    foreach (string key in ownHeader.Keys)
                        sentHeader[key] = ownHeader[key];
                    sentHeader["id"] = session.hero["id"];
                    session.Reply(cmd, sentHeader);
                    break;
                case "update.chg_dsc":
                    // The hero keeps the description typed in its studio.
                    session.hero["desc"] = Session.Get(query, "desc") ?? "";
                    session.Reply(cmd, Session.NewObject());
                    break;
                case "get.hero_desc":
                    // The description kept with the hero asked; a hero the stand-in does not keep has none.
                    JsonData described = Session.NewObject();
                    described["id"] = _int(query, "hid", (int)session.hero["id"]);
                    described["desc"] = Session.Get(_server.heroes.ById((int)described["id"]), "desc") ?? "";
                    session.Reply(cmd, described);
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
                case "sys.rpcply":
                    // The player keeps the hero under the social network's login ("code") it signed in with.
                    _server.heroes.Link((string)Session.Get(query, "code"), session.hero);
                    session.Reply(cmd, Session.NewObject());
                    break;
                case "get.plex":
                    // Whether a hero is kept under the login asked (a social network's), with its name and level.
                    JsonData owner = _server.heroes.Get((string)Session.Get(query, "login") ?? "");
                    JsonData exists = Session.NewObject();
                    exists["exist"] = owner != null;
                    if (owner != null)
                    {
                        exists["name"] = owner["name"];
                        exists["lvl"] = _int(Session.Get(owner, "header") ?? owner, "lvl", 1);
                    }
                    session.Reply(cmd, exists);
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
                case "battle.hero_start":
                    // A fight takes a fight and the energy the client asks of it (BattleHandler.FIGHT_ENERGY_COST), a
                    // revenge from a letter ("sr") the stars and energy its form shows (the shared config's RE_START_PRICE
                    // and RE_ENERGY_COST, with RE_START_KOEF and RE_ENERGY_KOEF for each member more); it pays the
                    // reward its record shows the hero, on the record's own side. A hero's fight is against the hero asked,
                    // an NPC's against the NPC the search lists by the number asked ("npc").
                    JsonData fight = _server.ReplyData(cmd);
                    BattleSerializer.BattleSerializer record = _record(fight);
                    if (cmd == "battle.npc_start")
                        _npcSide(record.teams[BattleSerializer.BattleSerializer.TEAM_RIGHT], _server.ReplyData("battle.find")["npcs"].Cast<JsonData>().First(npc => (int)npc["num"] == _int(query, "npc", 0)));
                    int more = _set(query, "sr") ? Session.Get(query, "revenge").Count - 1 : -1;
                    int fightStars = more < 0 ? 0 : _server.SharedSetting("RE_START_PRICE") + more * _server.SharedSetting("RE_START_KOEF");
                    int fightEnergy = more < 0 ? Logic.BattleHandler.FIGHT_ENERGY_COST : _server.SharedSetting("RE_ENERGY_COST") + more * _server.SharedSetting("RE_ENERGY_KOEF");
                    if ((int)session.KeptHeader["stars"] < fightStars)
                        session.Fail(cmd, BATTLE_NOT_ENOUGH_STARS, "Not enough stars.");
                    else
                    {
                        _heroFight(session, fight, record, cmd == "battle.hero_start" ? _int(query, "t", 0) : 0, fightEnergy);
                        JsonData fightReward = _fightReward(session, record);
                        JsonData fought = _reward(session, fight, fightReward, ("fights", -1), ("energy", -fightEnergy), ("stars", -fightStars));
                        // Against a member of the band at war with the hero's it counts for the war, won when the record rewards the hero.
                        if (cmd == "battle.hero_start")
                            _bands.WarFight(session, _int(query, "t", 0), fightReward.Count > 0, fought);
                        // A won fight's loot (its money) counts for the loot event.
                        if (fightReward.Count > 0)
                            fought["_n"].Add(_lootScore(session, (int)fightReward["money"]));
                        session.Reply(cmd, fought);
                    }
                    break;
                case "bquest.start":
                    // The quest's fight (the kept record is a win) takes the quest's energy (bquests.xml) and pays the quest's reward.
                    JsonData questFight = _server.ReplyData(cmd);
                    _heroFight(session, questFight, _record(questFight), 0, 0);
                    session.hero["bquest_anger"] = 30;
                    // As the quest form counts it: a share of the hero's most energy, else the quest's energy, at least one.
                    XElement quest = _server.Prototype("bquests", _int(query, "id", 0));
                    int percent = (int?)quest?.Attribute("energyPercent") ?? 0;
                    int questEnergy = percent != 0 ? percent * (int)session.KeptHeader["max_enrg"] / 100 : (int?)quest?.Attribute("energy") ?? 0;
                    session.Reply(cmd, _reward(session, questFight, questFight["qst"]["rwd"], ("energy", -Math.Max(1, questEnergy))));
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
                    // The kept bands (at first the reply file's), one per id; the query asks for one. The war of
                    // the hero's band goes on first.
                    JsonData warSteps = _bands.WarCourse(session);
                    JsonData band = _bands.Info(session, Convert.ToString(Session.Get(query, "group")));
                    if (warSteps.Count > 0)
                        band["_n"] = warSteps;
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
                case "get.gonst":
                    // The asking screen's tag comes back; each hero asked is online (0) while a session has it,
                    // else offline for the seconds since the stand-in started (it keeps no hero's last session).
                    JsonData onlines = Session.NewObject();
                    onlines["req"] = Session.Get(query, "req");
                    onlines["status"] = new JsonData();
                    onlines["status"].SetJsonType(JsonType.Array);
                    JsonData statusAsked = Session.Get(query, "heroes");
                    for (int i = 0; statusAsked != null && statusAsked.IsArray && i < statusAsked.Count; i++)
                    {
                        JsonData online = Session.NewObject();
                        online["id"] = statusAsked[i];
                        online["online"] = _server.Sessions().Any(other => other.zone == _server.options.Zone && other.login != null && other.hero != null && (int)other.hero["id"] == (int)statusAsked[i]) ? 0 : (int)Math.Max(1, (Now() - _started) / 1000);
                        onlines["status"].Add(online);
                    }
                    session.Reply(cmd, onlines);
                    break;
                case "achv.claim":
                    // The reply file's reward (for the achievement asked) is added to the hero's money and stars.
                    JsonData paid = _server.ReplyData(cmd);
                    paid["id"] = _int(query, "id", 1);
                    JsonData reward = paid["rwd"];
                    session.Reply(cmd, _change(session, paid, ("money", _int(reward, "money", 0)), ("stars", _int(reward, "stars", 0))));
                    break;
                case "get.last_tbr":
                case "get.share_reward":
                    // A share pays get.last_tbr's best reward on the first share of a day (the day of the
                    // hero's kept share time is past, as the sharing form reckons it), else the reply file's.
                    JsonData best = _server.ReplyData("get.last_tbr");
                    best["lt"] = _int(session.hero, "lst", (int)best["lt"]);
                    if (cmd == "get.last_tbr")
                    {
                        session.Reply(cmd, best);
                        break;
                    }
                    JsonData shared = (int)best["lt"] / 86400 < Now() / 1000 / 86400 ? best : _server.ReplyData(cmd);
                    shared["lst"] = session.hero["lst"] = (int)(Now() / 1000);
                    session.Reply(cmd, _reward(session, shared, shared));
                    break;
                case "get.sn_gif":
                case "get.sn_grfi":
                    // The invites' rewards (get.sn_gif) with the last one the hero took; the next that
                    // the confirmed friends reach is taken (types 1 money, 2 stars, 3 rubies). As the
                    // client counts them, the friends rewarded ("lr") leave the confirmed ones ("c").
                    JsonData invites = _server.ReplyData("get.sn_gif");
                    invites["lr"] = _int(session.hero, "invites_lr", (int)invites["lr"]);
                    invites["w"] = _invited(session, "w");
                    invites["c"] = _invited(session, "c");
                    JsonData due = null;
                    foreach (JsonData tier in invites["rp"])
                    {
                        if (due == null && (int)tier["fc"] > (int)invites["lr"] && (int)tier["fc"] <= invites["c"].Count + (int)invites["lr"])
                            due = tier;
                    }
                    if (cmd == "get.sn_gif")
                        session.Reply(cmd, invites);
                    else if (due == null)
                        session.Fail(cmd, -1, "No invites reward is due.");
                    else
                    {
                        JsonData unrewarded = new JsonData();
                        unrewarded.SetJsonType(JsonType.Array);
                        for (int i = (int)due["fc"] - (int)invites["lr"]; i < invites["c"].Count; i++)
                            unrewarded.Add(invites["c"][i]);
                        session.hero["invites_c"] = unrewarded;
                        session.hero["invites_lr"] = due["fc"];
                        JsonData inviteReward = Session.NewObject();
                        inviteReward[new string[] { "item", "money", "stars", "reals" }[(int)due["rt"]]] = due["c"];
                        session.Reply(cmd, _reward(session, due, inviteReward));
                    }
                    break;
                case "get.sn_tif":
                    // The friends invited on a network wait for their confirmation, each named as get.sn_gif
                    // names them: the network's letters in get.sn_gc's "asn" (e.g. "gp" of "gp3") and its id.
                    List<string> invited = new List<string>();
                    JsonData networks = Session.Get(query, "data");
                    for (int i = 0; networks != null && networks.IsArray && i < networks.Count; i++)
                    {
                        string network = _server.ReplyData("get.sn_gc")["asn"].Cast<JsonData>().Select(sn => (string)sn).FirstOrDefault(sn => Regex.Replace(sn, "^[A-Za-z]+", "") == networks[i]["sn"].ToString()) ?? "";
                        foreach (JsonData friend in networks[i]["list"])
                            invited.Add(Regex.Replace(network, "[0-9]+$", "") + (string)friend);
                    }
                    foreach (string friend in invited)
                        _invited(session, "w").Add(friend);
                    JsonData sentInvites = Session.NewObject();
                    sentInvites["ids"] = string.Join(", ", invited);
                    session.Reply(cmd, sentInvites);
                    break;
                case "mrlt.info":
                    // The wheel of the reply file as the hero's last spin left it.
                    JsonData wheel = _server.ReplyData(cmd);
                    wheel["roulette"] = _roulette(session);
                    session.Reply(cmd, wheel);
                    break;
                case "mrlt.spin":
                    // A pocket of the wheel at random; a spin costs the wheel's price in tickets, or its
                    // rubies' price when asked, a retry the retry price in rubies.
                    JsonData pockets = _server.ReplyData("mrlt.info");
                    JsonData pocket = pockets["pockets"][Random.Shared.Next(pockets["pockets"].Count)];
                    JsonData spun = _roulette(session);
                    spun["pocket"] = pocket["id"];
                    spun["spinCount"] = (int)spun["spinCount"] + 1;
                    spun["reward"] = pocket["reward"];
                    JsonData spin = Session.NewObject();
                    foreach (string key in spun.Keys)
                        spin[key] = spun[key];
                    string spinPrice = _set(query, "retry") ? "retry" : _set(query, "reals") ? "rprice" : "price";
                    session.Reply(cmd, _charge(session, spin, spinPrice == "price" ? "mrc" : "reals", (int)pockets[spinPrice]));
                    break;
                case "mrlt.claim":
                    // The last spin's prize goes to the hero; the wheel waits for a new spin.
                    JsonData won = Session.Get(_roulette(session), "reward");
                    session.hero["roulette"] = _server.ReplyData("mrlt.info")["roulette"];
                    session.Reply(cmd, _reward(session, Session.NewObject(), won));
                    break;
                case "scf.list":
                case "scf.sbuy":
                case "scf.coll":
                case "scf.acc":
                    _jars(session, cmd);
                    break;
                case "note.enemies":
                case "note.friends":
                    // The hero's kept list, whole.
                    JsonData noted = _server.ReplyData(cmd);
                    noted["msgs"] = _notes(session, cmd);
                    noted["total"] = noted["msgs"].Count;
                    session.Reply(cmd, noted);
                    break;
                case "note.adde":
                case "note.addf":
                    // The hero asked, as the stand-in names it elsewhere, joins the list with the comment typed.
                    JsonData entry = Session.NewObject();
                    entry["hid"] = _int(query, cmd == "note.adde" ? "enemy" : "friend", 0);
                    entry["desc"] = Session.Get(query, "comment") ?? "";
                    JsonData other = _otherHero(_server.ReplyData("get.hero")["hero"], (int)entry["hid"]);
                    entry["n"] = other["name"];
                    entry["online"] = false;
                    entry["l"] = other["lvl"];
                    _notes(session, cmd == "note.adde" ? "note.enemies" : "note.friends").Add(JsonMapper.ToObject(entry.ToJson()));
                    session.Reply(cmd, entry);
                    break;
                case "note.reme":
                case "note.remf":
                    // The hero asked leaves the list.
                    string noteList = cmd == "note.reme" ? "note.enemies" : "note.friends";
                    JsonData gone = Session.NewObject();
                    gone["id"] = _int(query, cmd == "note.reme" ? "enemy" : "friend", 0);
                    JsonData left = new JsonData();
                    left.SetJsonType(JsonType.Array);
                    foreach (JsonData note in _notes(session, noteList))
                    {
                        if ((int)note["hid"] != (int)gone["id"])
                            left.Add(note);
                    }
                    session.hero[noteList] = left;
                    session.Reply(cmd, gone);
                    break;
                case "rate.list":
                    session.Reply(cmd, _rating(query));
                    break;
                case "rate.find":
                    // The rating's rows (as rate.list lists them for the type asked) whose name holds the name asked.
                    string searched = (string)Session.Get(query, "name") ?? "";
                    JsonData rated = _rating(query);
                    JsonData rows = new JsonData();
                    rows.SetJsonType(JsonType.Array);
                    foreach (JsonData row in rated["list"])
                    {
                        if (((string)row["name"]).IndexOf(searched, StringComparison.OrdinalIgnoreCase) >= 0)
                            rows.Add(row);
                    }
                    rated["list"] = rows;
                    rated["pages"] = 1;
                    rated["total"] = rows.Count;
                    session.Reply(cmd, rated);
                    break;
                case "soff.list":
                    // The offers end a day from now (unix seconds); their counters are the hero's.
                    JsonData offers = _server.ReplyData(cmd);
                    foreach (JsonData offer in offers["l"])
                    {
                        offer["et"] = (int)(Now() / 1000 + 24 * 3600);
                        offer["cv"] = _offerCounter(session, (int)offer["id"]);
                    }
                    session.Reply(cmd, offers);
                    break;
                case "soff.gc":
                    // The counter of the offer asked.
                    JsonData counter = Session.NewObject();
                    counter["i"] = _int(query, "i", 0);
                    counter["v"] = _offerCounter(session, (int)counter["i"]);
                    session.Reply(cmd, counter);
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
                case "update.lup":
                    // Once the hero's exp reaches expNext, the next level (update.lup.json's table): its
                    // expNext and its training points.
                    session.Reply(cmd, _levelUp(session));
                    break;
                case "update.toxic":
                    // The hero's toxicity as the last hero changes left it, with the reply file's time.
                    JsonData toxic = _server.ReplyData(cmd);
                    toxic["toxic"] = session.KeptHeader["toxic"];
                    session.Reply(cmd, toxic);
                    break;
                case "mail.mmsg":
                    // A letter goes to the hero of the id asked, or to a hero of the name typed that the stand-in knows.
                    JsonData addressee = Session.Get(query, "name");
                    if (_int(query, "hid", 0) > 0 || addressee != null && addressee.IsString && HeroNamed((string)addressee))
                        session.Reply(cmd, Session.NewObject());
                    else
                        session.Fail(cmd, INVALID_HERO, "No hero has that name.");
                    break;
                case "mail.iml":
                case "mail.imc":
                    // The important letters of mail.iml.json that the hero has not read (the first ones are read first), and their count.
                    JsonData unread = _server.ReplyData("mail.iml");
                    for (int read = _int(session.hero, "iml_read", 0); read > 0 && unread["list"].Count > 0; read--)
                        unread["list"].Remove(unread["list"][0]);
                    unread["count"] = unread["list"].Count;
                    JsonData unreadCount = _server.ReplyData("mail.imc");
                    unreadCount["total"] = unread["count"];
                    session.Reply(cmd, cmd == "mail.iml" ? unread : unreadCount);
                    break;
                case "mail.imp":
                    // An important letter read: the first unread one stays read.
                    session.hero["iml_read"] = _int(session.hero, "iml_read", 0) + 1;
                    session.Reply(cmd, Session.NewObject());
                    break;
                case "club.buy":
                    _clubBuy(session, query);
                    break;
                case "club.vip":
                    // A VIP gift (items.xml's vip_donate) to the hero asked, for its price: its days run from the end of
                    // that hero's VIP the hero gave last (kept with the hero), else from now.
                    XElement gift = _itemProto("shortName", "vip_donate");
                    JsonData donated = Session.NewObject();
                    int gifted = _int(query, "heroId", 0);
                    JsonData givenUntil = Session.Get(session.hero, "vip" + gifted);
                    donated["heroId"] = gifted;
                    donated["until"] = Math.Max(Now(), givenUntil == null ? 0 : (long)givenUntil) + (int)gift.Attribute("value") * 86400000L;
                    if (_pay(session, cmd, donated, _costs(_price(gift, 0), CLUB_INSUFFICIENT_MONEY, CLUB_INSUFFICIENT_STARS, CLUB_INSUFFICIENT_REALS)))
                    {
                        session.hero["vip" + gifted] = donated["until"];
                        session.Reply(cmd, donated);
                    }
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
                    _buySlot(session, cmd, "bts", "btsp");
                    break;
                case "inv.buyslot":
                    _buySlot(session, cmd, "slots", "slotp");
                    break;
                case "inv.drop":
                    // The hero's kept item asked is thrown away.
                    JsonData dropped = _keptItem(session, _int(query, "id", 0));
                    if (dropped == null)
                    {
                        session.Fail(cmd, INVENTORY_CANNOT_DROP, "No such item.");
                        break;
                    }
                    _inventory(session)["items"].Remove(dropped);
                    JsonData thrown = Session.NewObject();
                    thrown["id"] = dropped["id"];
                    session.Reply(cmd, thrown);
                    break;
                case "inv.use":
                    // The item asked is used up: the hero's kept item (its prototype named) leaves the inventory.
                    JsonData used = Session.NewObject();
                    used["id"] = _int(query, "id", 0);
                    JsonData usedItem = _keptItem(session, (int)used["id"]);
                    if (usedItem != null)
                    {
                        used["protoId"] = usedItem["protoId"];
                        _inventory(session)["items"].Remove(usedItem);
                    }
                    session.Reply(cmd, used);
                    break;
                case "shop.buy":
                case "promo.buy":
                    _shopBuy(session, cmd, query);
                    break;
                // Promo events: the running events of promo.status.json (the rated ones of promo.rtlist.json), the hero's
                // place and the rank rewards, the event's daily reward and the items of an event that has them.
                case "promo.status":
                    session.Reply(cmd, _promoEvents("promo.status"));
                    break;
                case "promo.rtrank":
                    // The hero's place by its loot among the kept heroes; the rank rewards when the client has none.
                    JsonData ranked = _server.ReplyData(cmd);
                    ranked["rank"] = _lootScore(session, 0)["rank"];
                    if (!_set(query, "rewards"))
                        ranked.Remove("rewards");
                    session.Reply(cmd, ranked);
                    break;
                case "promo.drwd":
                    // Once a day, the reward of the hero's day of the event's chain (promo.drwd.json) reaches the hero.
                    JsonData eventDaily = _server.ReplyData(cmd);
                    if (_int(session.hero, "drwd_day", 0) == _today())
                    {
                        session.Reply(cmd, Session.NewObject());
                        break;
                    }
                    eventDaily["lvl"] = Math.Min(_int(session.hero, "drwd_lvl", 1), eventDaily["rewards"].Count);
                    session.hero["drwd_day"] = _today();
                    session.hero["drwd_lvl"] = (int)eventDaily["lvl"] + 1;
                    // Its money and stars, and its item, kept by the hero.
                    JsonData dayReward = eventDaily["rewards"][(int)eventDaily["lvl"] - 1];
                    _reward(session, eventDaily, dayReward)["_n"].Add(JsonMapper.ToObject("{\"_t\":1,\"type\":\"hero\",\"flags\":1024,\"rwrd\":[]}"));
                    eventDaily["_n"][1]["rwrd"].Add(_keepNewItem(session, dayReward["itms"][0]["protoId"]));
                    session.Reply(cmd, eventDaily);
                    break;
                case "promo.items":
                    // The reply file's items while an event of promo.status.json has items, else none.
                    JsonData promoItems = _server.ReplyData(cmd);
                    if (!_server.ReplyData("promo.status")["list"].Cast<JsonData>().Any(promo => _set(promo, "items")))
                    {
                        promoItems["items"] = new JsonData();
                        promoItems["items"].SetJsonType(JsonType.Array);
                    }
                    session.Reply(cmd, promoItems);
                    break;
                case "shop.sp":
                case "shop.sell":
                    _shopSell(session, cmd, _int(query, "id", 0));
                    break;
                case "update.equip":
                    _buyEquip(session, Session.Get(query, "ids"));
                    break;
                case "concert.ticket":
                    // A concert ticket (the TICKET item of items.xml) for concert.list's ticket price in rubies, which stays.
                    JsonData ticket = Session.NewObject();
                    ticket["price"] = _server.ReplyData("concert.list")["tpr"];
                    _give(_itemProto("category", "TICKET"), ticket, session.KeptHeader);
                    if (_pay(session, cmd, ticket, ("reals", (int)ticket["price"], NOT_ENOUGH_REALS)))
                        session.Reply(cmd, ticket);
                    break;
                case "battle.find":
                    // A search the player asks for ("m", the find button) costs the hero's level in money, as the button says.
                    JsonData found = _server.ReplyData(cmd);
                    if (!_flag(query, "m") || _pay(session, cmd, found, ("money", (int)session.KeptHeader["lvl"], BATTLE_NOT_ENOUGH_MONEY)))
                        session.Reply(cmd, found);
                    break;
                case "get.ticket":
                case "update.tickets":
                    // The free ticket, once a day: offered (get.ticket) until the day's is taken; Take (update.tickets)
                    // gives it as a ticket, and the next comes at the next day's start (the header's trtm).
                    JsonData free = Session.NewObject();
                    free["ticket"] = _int(session.hero, "ftd", -1) != _today();
                    if (cmd == "update.tickets" && (bool)free["ticket"])
                    {
                        session.hero["ftd"] = _today();
                        JsonData taken = _changedHeader(free);
                        taken["cts"] = (int)session.KeptHeader["cts"] + 1;
                        taken["trtm"] = _freeTicketTime(session.hero);
                        _heroChanges(session, free);
                    }
                    session.Reply(cmd, free);
                    break;
                case "update.flist":
                case "update.fbuy":
                case "update.frf":
                    // The fight licenses' list comes back on sale an hour from now; a license bought
                    // leaves the list for its price there, a refresh costs the list's price in rubies.
                    JsonData licenses = _server.ReplyData(cmd == "update.fbuy" ? "update.flist" : cmd);
                    licenses["tm"] = (int)(Now() / 1000 + 3600);
                    if (cmd == "update.fbuy")
                        _buyLicense(session, licenses, _int(query, "id", 0));
                    else
                        session.Reply(cmd, cmd == "update.frf" ? _charge(session, licenses, "reals", (int)licenses["price"]) : licenses);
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
                    // The asked master's program: the kept one to look at (another master's for the look cost in stars),
                    // a new one (paid in rubies) on refresh.
                    int master = _int(query, "master", 1);
                    JsonData program = cmd == "train.refresh" ? _newProgram(master) : _program(session, master), trainPrices = _server.ReplyData("train.programs");
                    session.hero["program" + master] = program;
                    JsonData look = Session.NewObject();
                    look["levelUpData"] = JsonMapper.ToObject(program.ToJson());
                    if (cmd == "train.refresh")
                        look = _charge(session, look, "reals", (int)trainPrices["refreshCost"]);
                    else if (master != _int(session.hero, "master", (int)trainPrices["masterId"]))
                        look = _charge(session, look, "stars", (int)trainPrices["lookCost"]);
                    session.Reply(cmd, look);
                    break;
                case "train.programs":
                    // The reply file's programs and prices, for the hero's kept master.
                    JsonData programs = _server.ReplyData(cmd);
                    programs["masterId"] = _int(session.hero, "master", (int)programs["masterId"]);
                    session.Reply(cmd, programs);
                    break;
                case "train.change":
                    // The hero takes the master asked, for train.programs.json's change cost in rubies, and keeps it.
                    JsonData newMaster = Session.NewObject();
                    newMaster["masterId"] = _int(query, "master", 1);
                    if (_pay(session, cmd, newMaster, ("reals", (int)_server.ReplyData("train.programs")["changeCost"], UPDATE_NOT_ENOUGH_REALS)))
                    {
                        session.hero["master"] = newMaster["masterId"];
                        session.Reply(cmd, newMaster);
                    }
                    break;
                case "train.apply":
                    // The hero trains with the asked master's program for a training point (the program's
                    // stats added) and keeps the program for a rollback.
                    int trainer = _int(query, "master", 1);
                    JsonData trained = new JsonData();
                    trained.Add(JsonMapper.ToObject(_program(session, trainer).ToJson()));
                    _list(session.hero, "trained").Add(trained[0]);
                    session.hero["program" + trainer] = null;
                    JsonData applied = Session.NewObject();
                    applied["masterId"] = trainer;
                    session.Reply(cmd, _train(session, _change(session, applied, ("ups", -1)), trained, 1));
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
                    JsonData rest = new JsonData(), takenBack = new JsonData();
                    rest.SetJsonType(JsonType.Array);
                    takenBack.SetJsonType(JsonType.Array);
                    for (int i = 0; i < kept.Count; i++)
                        (i < kept.Count - _int(query, "ups", 1) ? rest : takenBack).Add(kept[i]);
                    session.hero["trained"] = rest;
                    // Each training taken back gives back its point and its program's stats.
                    session.Reply(cmd, _train(session, _change(session, Session.NewObject(), ("reals", -ROLLBACK_COST), ("ups", takenBack.Count)), takenBack, -1));
                    break;
                case "get.chgcls_cost":
                    // A change of style costs the rubies of the config's CHANGE_STYLE_COST, which ChangeStyleForm shows.
                    JsonData classCost = Session.NewObject();
                    classCost["cost"] = _server.SharedSetting("CHANGE_STYLE_COST");
                    session.Reply(cmd, classCost);
                    break;
                case "update.chgcls":
                    // The hero takes the asked style for that price; the hero change (flags 3: header and hero, no hero inline) has the client ask for the hero again.
                    JsonData changed = Session.NewObject();
                    _changedHeader(changed);
                    changed["_n"][0]["flags"] = 3;
                    if (_pay(session, cmd, changed, ("reals", _server.SharedSetting("CHANGE_STYLE_COST"), UPDATE_NOT_ENOUGH_REALS)))
                    {
                        session.hero["classID"] = _int(query, "cid", (int)session.hero["classID"]);
                        session.Reply(cmd, changed);
                    }
                    break;
                case "iup.inf":
                    // A broken item of the hero (one get.hero.json has broken, not yet repaired) gets the repair price.
                    if (_broken(session, _int(query, "id", 0)))
                        session.Reply(cmd, JsonMapper.ToObject("{\"broken\":true,\"repair\":{\"money\":" + REPAIR_MONEY + ",\"stars\":" + REPAIR_STARS + "}}"));
                    else
                        _upgradeInfo(session, _int(query, "id", 0));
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
                    // The kept item is whole again: the sure master's upgrade sends it so.
                    _keptItem(session, repairId)["br"] = false;
                    JsonData repaired = Session.NewObject();
                    repaired["id"] = repairId;
                    JsonData stars = Session.Get(query, "stars");
                    session.Reply(cmd, stars != null && (bool)stars ? _charge(session, repaired, "stars", REPAIR_STARS) : _charge(session, repaired, "money", REPAIR_MONEY));
                    break;
                case "points.apply":
                    // The asked stat of the asked points type gets one point more; the hero keeps the counts.
                    _applyPoint(session, _int(query, "type", 1), _int(query, "char", 0));
                    break;
                case "points.get":
                    // The reply file's prices, with the counts of each type that the hero keeps.
                    JsonData pointTypes = _server.ReplyData(cmd);
                    foreach (JsonData kind in pointTypes["points"])
                    {
                        if (session.hero.ContainsKey("points" + kind["t"]))
                            kind["total"] = (kind["stats"] = session.hero["points" + kind["t"]]).Cast<JsonData>().Sum(count => (int)count);
                    }
                    session.Reply(cmd, pointTypes);
                    break;
                case "iup.item":
                    _upgrade(session, query);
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
                case "m3.strt":
                    // The hero's kept super score, and a new board each game: the seed after the hero's last one
                    // (at first m3.strt.json's).
                    JsonData m3Start = _server.ReplyData(cmd);
                    m3Start["score"] = _int(session.hero, "m3super", (int)m3Start["score"]);
                    m3Start["seed"] = session.hero["m3seed"] = _int(session.hero, "m3seed", (int)m3Start["seed"]) + 1;
                    session.Reply(cmd, m3Start);
                    break;
                case "m3.fnsh":
                    // The tokens and score the board counted; the tokens stay the hero's until the shop or the exchange
                    // takes them, at the rate of m3.fnsh.json ("exchange" for its "coins"). The board's super score
                    // adds to the hero's; once it reaches m3.cfg.json's superPrizeAmount the hero wins the item, the
                    // super prize, and the score starts over.
                    JsonData m3Game = _server.ReplyData(cmd);
                    int m3Counted = _int(query, "coins", 0);
                    m3Game["exchange"] = _m3Money(m3Counted);
                    session.hero["m3tokens"] = m3Game["coins"] = m3Counted;
                    int m3Super = _int(session.hero, "m3super", 0) + _int(query, "score", 0), m3Prize = (int)_server.ReplyData("m3.cfg")["main"]["superPrizeAmount"];
                    m3Game["score"] = Math.Min(m3Super, m3Prize);
                    session.hero["m3super"] = m3Super < m3Prize ? m3Super : 0;
                    if (m3Super < m3Prize)
                        m3Game.Remove("item");
                    else
                        m3Game["item"] = _keepNewItem(session, m3Game["item"]["protoId"]);
                    session.Reply(cmd, m3Game);
                    break;
                case "m3.exch":
                    // The tokens left after a game go for money at the rate m3.fnsh offered ("exchange" for its "coins").
                    session.Reply(cmd, _change(session, Session.NewObject(), ("money", _m3Money(_int(session.hero, "m3tokens", 0)))));
                    session.hero["m3tokens"] = 0;
                    break;
                case "m3.buy":
                    // The m3.shop item asked, for its token price out of the hero's tokens: the hero keeps it
                    // and gets it as a reward change, and the reply says what the tokens left fetch.
                    JsonData m3Offer = null;
                    foreach (JsonData offer in _server.ReplyData("m3.shop")["items"])
                        m3Offer = (int)offer["id"] == _int(query, "id", 0) ? offer : m3Offer;
                    int m3Tokens = _int(session.hero, "m3tokens", 0);
                    if (m3Offer == null || (int)m3Offer["cost"] > m3Tokens)
                    {
                        session.Fail(cmd, MATCH3_NOT_ENOUGH_COINS, "Not enough tokens.");
                        break;
                    }
                    session.hero["m3tokens"] = m3Tokens -= (int)m3Offer["cost"];
                    JsonData m3Bought = Session.NewObject();
                    m3Bought["exchange"] = _m3Money(m3Tokens);
                    m3Bought["_n"] = JsonMapper.ToObject("[{\"_t\":1,\"type\":\"hero\",\"flags\":1024,\"rwrd\":[]}]");
                    m3Bought["_n"][0]["rwrd"].Add(_keepNewItem(session, m3Offer["protoId"]));
                    session.Reply(cmd, m3Bought);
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

        /// <summary>How far the stand-in's clock is moved from the machine's, in ms (a test moves it; the client's clock stays).</summary>
        public static long Moved;

        /// <summary>When the stand-in started, on its clock (unix ms).</summary>
        private readonly long _started = Now();

        /// <summary>The stand-in's clock: the machine's, moved by Moved (unix ms).</summary>
        public static long Now()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + Moved;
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
                // A banned hero's enter fails with 321 and the ban's end ("utt", unix seconds), period and
                // reason, as the sub-command's fail (the enter handler's own, which leaves the ban to BanMessage).
                JsonData banned = JsonMapper.ToObject(ban.ToJson());
                banned["code"] = LOGIN_HERO_WAS_BANNED;
                banned["msg"] = "Hero is banned.";
                session.hero = null;
                session.Reply("enter.enter.fail", banned);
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
            // Another hero (asked for by id) gets the reply file's hero under that id, as the other replies name it.
            JsonData id = Session.Get(query, "id") ?? kept["id"];
            JsonData reply = _server.ReplyData("get.hero");
            reply["login"] = login != null && (bool)login;
            reply["hid"] = id;
            reply["stm"] = Now();
            reply["chtkn"] = session.chatToken;
            JsonData hero = _part(reply, "hero");
            // The hero's own header as the last hero changes left it, kept with the hero.
            JsonData header = Session.Get(kept, "header");
            if (header != null && (int)id == (int)kept["id"])
            {
                foreach (string key in header.Keys)
                    hero[key] = header[key];
            }
            hero["id"] = id;
            hero["header_id"] = id;
            hero["body_id"] = id;
            if ((int)id != (int)kept["id"])
            {
                _otherHero(hero, (int)id);
                // Conversion flags are the player's own (the client hands every parsed "cnv" to the tutorial).
                hero.Remove("cnv");
                session.Reply("get.hero", reply);
                return;
            }
            foreach (string key in new string[] { "name", "sex", "classID", "equip", "colors", "ctm" })
                hero[key] = kept[key];
            foreach (string key in header == null ? new string[] { "cnv", "ttr", "bts", "lvl", "toxic" } : new string[] { "cnv", "ttr", "bts" })
            {
                if (kept.ContainsKey(key))
                    hero[key] = kept[key];
            }
            // The backpack slots the hero bought.
            if (kept.ContainsKey("slots"))
                hero["slots"] = kept["slots"];
            // The hero changes build on the header sent at the first login (the kept hero's level and toxicity among it,
            // and that level's expNext).
            if (header == null)
            {
                hero["expNext"] = _level((int)hero["lvl"])["expNext"];
                kept["header"] = hero;
            }
            // The next free ticket's time, kept with the header that the hero changes send.
            hero["trtm"] = session.KeptHeader["trtm"] = _freeTicketTime(kept);
            // The energy's and fights' restore times and periods.
            reply["rhnt"] = _restore(session);
            // The login offers the day's login reward (at the hero's day of the chain) until it is taken.
            if ((bool)reply["login"] && _int(kept, "llt", 0) != _today())
                reply["offntf"] = JsonMapper.ToObject("[" + _dailyReward(kept).ToJson() + "]");
            // The login's running promo events, the rated ones and the hero's score in the loot event.
            if ((bool)reply["login"])
            {
                reply["prmlst"] = _promoEvents("promo.status")["list"];
                reply["prmrt"] = _promoEvents("promo.rtlist")["list"];
                if (!reply.ContainsKey("offntf"))
                    reply["offntf"] = JsonMapper.ToObject("[]");
                reply["offntf"].Add(_lootScore(session, 0));
            }
            // The hero's band and its war.
            _bands.Login(session, reply);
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
            // The abilities the hero keeps (the one it was created with, create.rnd's "aid", and those trained) and the item it was created with ("iid").
            reply["abilities"] = _abilities(session);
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
                        {
                            if (region.ContainsKey(top))
                                region.Remove(top);
                        }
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
                change["header"] = session.hero["header"] = whole;
                change["rgh"] = _restore(session);
            }
            return reply;
        }

        /// <summary>The header's values that come back over time, each with its most and the keys of its restore time and period.</summary>
        private static readonly (string value, string most, string time, string period)[] RESTORED = { ("energy", "max_enrg", "ret", "rep"), ("fights", "ftmx", "rft", "rfp") };

        /// <summary>
        /// The hero's restore hints: get.grh.json's periods with the stand-in's time and each value's restore time (unix
        /// seconds, 0 at its most), kept with the hero. A value under its most comes back by one a period from its restore
        /// time, which starts when it goes under; the hero's header keeps what came back.
        /// </summary>
        private JsonData _restore(Session session)
        {
            JsonData hints = _server.ReplyData("get.grh"), header = session.KeptHeader;
            hints["tm"] = Now();
            foreach ((string value, string most, string time, string period) in RESTORED)
            {
                int left = (int)header[most] - (int)header[value], from = _int(session.hero, time, 0) != 0 ? (int)session.hero[time] : (int)(Now() / 1000);
                int back = left > 0 ? Math.Min(left, Math.Max(0, (int)(Now() / 1000 - from) / (int)hints[period])) : 0;
                header[value] = (int)header[value] + back;
                hints[time] = session.hero[time] = left > back ? from + back * (int)hints[period] : 0;
            }
            return hints;
        }

        /// <summary>
        /// The club sells the items its lists name at their price in items.xml, taken from the hero's
        /// kept header (too little is refused as the club refuses it), with the item's effect: its
        /// category's value (_give), or a stimulator's use result that the reply file keeps by item (its
        /// fields inline, as ClubBuyStimulatorResponseProtocolModel reads them).
        /// </summary>
        private void _clubBuy(Session session, JsonData query)
        {
            string item = Convert.ToString(Session.Get(query, "item"));
            XElement proto = _itemProto("id", item);
            if (!_clubListed(item) || proto == null)
            {
                session.Fail("club.buy", CLUB_ITEM_NOT_AVAILABLE, "The club does not sell " + item + ".");
                return;
            }
            JsonData reply = Session.Get(_server.ReplyData("club.buy"), item) ?? JsonMapper.ToObject("{\"protoId\":" + item + "}");
            JsonData whole = session.KeptHeader;
            // An account bought while one runs extends it.
            if ((string)proto.Attribute("category") == "ACCOUNT")
                reply["extend"] = (bool)whole["acc"];
            _give(proto, reply, whole);
            if (_pay(session, "club.buy", reply, _costs(_price(proto, 0), CLUB_INSUFFICIENT_MONEY, CLUB_INSUFFICIENT_STARS, CLUB_INSUFFICIENT_REALS)))
                session.Reply("club.buy", reply);
        }

        /// <summary>
        /// Whether the club's lists (club.list.json, club.list.&lt;type&gt;.json) name the item.
        /// </summary>
        private bool _clubListed(string item)
        {
            for (int type = 0; type <= 4; type++)
            {
                JsonData items = Session.Get(_server.ReplyData(type == 0 ? "club.list" : "club.list." + type), "items");
                if (items == null) continue;
                foreach (JsonData entry in items)
                {
                    if (Convert.ToString(entry["id"]) == item)
                        return true;
                }
            }
            return false;
        }

        /// <summary>The header value that each club item category of items.xml adds the item's value to (ClubItemProto.eCategory).</summary>
        private static readonly Dictionary<string, string> CLUB_GIVES = new Dictionary<string, string> { { "ENERGY", "energy" }, { "FIGHTS", "fights" }, { "TICKET", "cts" }, { "STEM_CELLS", "stcl" } };

        /// <summary>
        /// Puts the effect of an item of items.xml into the reply's hero change: its category's header
        /// value rises by the item's value; an account's days run on from its end, or from now.
        /// </summary>
        private static void _give(XElement proto, JsonData reply, JsonData whole)
        {
            string category = (string)proto.Attribute("category") ?? "";
            int value = (int?)proto.Attribute("value") ?? 0;
            JsonData header = _changedHeader(reply);
            if (category == "ACCOUNT")
            {
                header["acc"] = true;
                header["acu"] = (int)Math.Max(Now() / 1000, (bool)whole["acc"] ? (int)whole["acu"] : 0) + value * 86400;
            }
            else if (CLUB_GIVES.ContainsKey(category))
                header[CLUB_GIVES[category]] = (int)whole[CLUB_GIVES[category]] + value;
        }

        /// <summary>The first item prototype of the client's items.xml whose attribute has that value, or null.</summary>
        private XElement _itemProto(string attribute, string value)
        {
            return _server.Prototypes("items").Elements().FirstOrDefault(proto => (string)proto.Attribute(attribute) == value);
        }

        private static readonly string[] CURRENCIES = { "money", "stars", "reals" };

        /// <summary>The price of a prototype of items.xml (its cost, stars and reals) less the discount in percent, as money, stars and reals.</summary>
        private static JsonData _price(XElement proto, int discount)
        {
            string[] attributes = { "cost", "stars", "reals" };
            JsonData price = Session.NewObject();
            for (int i = 0; i < CURRENCIES.Length; i++)
                price[CURRENCIES[i]] = ((int?)proto.Attribute(attributes[i]) ?? 0) * (100 - discount) / 100;
            return price;
        }

        /// <summary>The price's money, stars and reals, each with the error code (in that order) of its lack, as _pay takes them.</summary>
        private static (string, int, int)[] _costs(JsonData price, params int[] codes)
        {
            var costs = new (string, int, int)[CURRENCIES.Length];
            for (int i = 0; i < costs.Length; i++)
                costs[i] = (CURRENCIES[i], _int(price, CURRENCIES[i], 0), codes[i]);
            return costs;
        }

        private const int UNKNOWN = 1;
        private const int NOT_ENOUGH_STARS = 102;
        private const int NOT_ENOUGH_REALS = 103;
        private const int BATTLE_NOT_ENOUGH_MONEY = 521;
        private const int BATTLE_NOT_ENOUGH_STARS = 525;
        private const int UPDATE_ERROR = 801;
        private const int UPDATE_NOT_ENOUGH_STARS = 806;
        private const int UPDATE_NOT_ENOUGH_MONEY = 813;
        private const int SHOP_NOT_ENOUGH_MONEY = 1102;
        private const int SHOP_NOT_ENOUGH_STARS = 1103;
        private const int SHOP_NOT_ENOUGH_REALS = 1104;
        private const int SHOP_NO_PLACE_TO_STORE = 1105;
        private const int SHOP_CANT_BE_BOUGHT = 1107;
        private const int SHOP_CANT_BE_SOLD = 1109;
        private const int UPGRADE_ITEM_NOT_ENOUGH_MONEY = 1903;
        private const int UPGRADE_ITEM_NOT_ENOUGH_STARS = 1904;
        private const int CHAR_POINTS_ERROR = 2400;
        private const int CHAR_POINTS_NOT_ENOUGH_MONEY = 2401;
        private const int CHAR_POINTS_NOT_ENOUGH_STEM_CELLS = 2409;
        private const int MATCH3_NOT_ENOUGH_COINS = 2700;

        /// <summary>
        /// Takes each cost from the hero's kept header into the reply's hero change, beside the changes
        /// put there before; when the hero has too little of one, the query fails with that currency's
        /// code instead. Says whether it is paid (the caller then answers with the reply).
        /// </summary>
        private bool _pay(Session session, string cmd, JsonData reply, params (string currency, int cost, int code)[] costs)
        {
            JsonData whole = session.KeptHeader;
            JsonData header = _changedHeader(reply);
            foreach ((string currency, int cost, int code) in costs)
            {
                if ((int)whole[currency] < cost)
                {
                    session.Fail(cmd, code, "Not enough " + currency + ".");
                    return false;
                }
                header[currency] = (int)whole[currency] - cost;
            }
            _heroChanges(session, reply);
            return true;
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
        /// One slot more than the hero keeps under the key (battle slots "bts", backpack slots "slots";
        /// at first get.hero.json's hero's) for get.hero.json's price of such a slot (btsp, slotp), taken
        /// from the rubies of the hero's kept header.
        /// </summary>
        private void _buySlot(Session session, string cmd, string key, string price)
        {
            JsonData login = _server.ReplyData("get.hero");
            JsonData reply = Session.NewObject();
            reply[key] = _int(session.hero, key, (int)login["hero"][key]) + 1;
            reply["price"] = _int(login, price, 0);
            if (_pay(session, cmd, reply, ("reals", (int)reply["price"], INVENTORY_CANNOT_BUY_SLOT_NOT_ENOUGHT_RESOURCES)))
            {
                session.hero[key] = reply[key];
                session.Reply(cmd, reply);
            }
        }

        /// <summary>
        /// The item asked (a prototype of items.xml) goes to the first free backpack slot for its price
        /// there, or a special offer lot's (soff.list.json: that price less the lot's discount in
        /// percent), or a present's of promo.buy (_presentPrice), taken from the hero's kept header; the
        /// hero keeps the item, unless it is a present sent to another hero ("heroId"): the player then
        /// gets none (id 0, as the client reads it).
        /// </summary>
        private void _shopBuy(Session session, string cmd, JsonData query)
        {
            XElement proto = _itemProto("id", _int(query, "id", 0).ToString());
            JsonData items = _inventory(session)["items"];
            JsonData price = proto == null ? null : cmd == "promo.buy" ? _presentPrice(query) : _price(proto, _lotDiscount(_int(query, "soid", 0), _int(query, "solid", 0)));
            JsonData item = proto == null ? null : _newItem(session, proto);
            if (price == null || item == null)
            {
                session.Fail(cmd, price == null ? SHOP_CANT_BE_BOUGHT : SHOP_NO_PLACE_TO_STORE, "The item cannot be bought.");
                return;
            }
            JsonData reply = Session.NewObject();
            reply["item"] = item;
            if (_pay(session, cmd, reply, _costs(price, SHOP_NOT_ENOUGH_MONEY, SHOP_NOT_ENOUGH_STARS, SHOP_NOT_ENOUGH_REALS)))
            {
                int to = _int(query, "heroId", 0);
                if (to == 0 || to == (int)session.hero["id"])
                    items.Add(item);
                else
                    item["id"] = 0;
                // A special offer's item lot counts its offer down by one.
                int offerId = _int(query, "soid", 0);
                if (offerId != 0)
                    _part(session.hero, "soffc")[offerId.ToString()] = _offerCounter(session, offerId) - 1;
                session.Reply(cmd, reply);
            }
        }

        /// <summary>The price of the present asked in promo.presents.json (its "altp" when asked), or of an event's item of promo.items.json (its items.xml price), or null when none is sold.</summary>
        private JsonData _presentPrice(JsonData query)
        {
            JsonData price = null;
            foreach (JsonData listed in _server.ReplyData("promo.presents")["items"])
            {
                if ((int)listed["id"] == _int(query, "id", 0))
                    price = _set(query, "alt") ? listed["altp"] : listed;
            }
            foreach (JsonData listed in _server.ReplyData("promo.items")["items"])
            {
                if (price == null && (int)listed["id"] == _int(query, "id", 0))
                    price = _price(_itemProto("id", listed["id"].ToString()), 0);
            }
            return price;
        }

        /// <summary>The events of the reply file (promo.status.json, promo.rtlist.json), running from a day before now to three days after.</summary>
        private JsonData _promoEvents(string file)
        {
            JsonData events = _server.ReplyData(file);
            foreach (JsonData promo in events["list"])
            {
                promo["start"] = Now() - 86400000L;
                promo["etm"] = Now() + 3 * 86400000L;
            }
            return events;
        }

        /// <summary>
        /// The loot event's score change (evsc.json) once the hero's kept loot has risen by the loot (a won fight's
        /// money): the score, its progress to the next hundred (prgmax), the hero's level range of promo.rtlist.json
        /// and the hero's place among the kept heroes by their loot.
        /// </summary>
        private JsonData _lootScore(Session session, int loot)
        {
            JsonData score = _server.ReplyData("evsc");
            int total = _int(session.hero, "loot", 0) + loot;
            session.hero["loot"] = total;
            score["score"] = total;
            score["prg"] = total % (int)score["prgmax"];
            score["rank"] = 1 + _server.heroes.Count(hero => _int(hero, "loot", 0) > total);
            int level = (int)session.KeptHeader["lvl"];
            foreach (JsonData range in _server.ReplyData("promo.rtlist")["list"][0]["ranges"])
            {
                if ((int)range["min"] <= level && level <= (int)range["max"])
                    score["range"] = range["name"];
            }
            return score;
        }

        /// <summary>
        /// A new item of the prototype in the first free backpack slot, under the id after the kept
        /// items' last (the caller keeps it); null when no slot is free.
        /// </summary>
        private JsonData _newItem(Session session, XElement proto)
        {
            JsonData items = _inventory(session)["items"];
            int slot = _freeSlot(session, items);
            if (slot < 0)
                return null;
            JsonData item = JsonMapper.ToObject("{\"lvl\":0,\"up\":0,\"upr\":0,\"bag\":0,\"hits\":0,\"achrg\":0,\"chrgId\":0}");
            item["type"] = Array.IndexOf(ITEM_TYPES, (string)proto.Attribute("type"));
            item["id"] = Session.NextId(items, "id");
            item["protoId"] = (int)proto.Attribute("id");
            item["slot"] = slot;
            return item;
        }

        /// <summary>A new item of the prototype (items.xml id) that the hero keeps from now on; null when no backpack slot is free.</summary>
        private JsonData _keepNewItem(Session session, JsonData protoId)
        {
            JsonData items = _inventory(session)["items"];
            JsonData item = _newItem(session, _itemProto("id", protoId.ToString()));
            if (item != null)
                items.Add(item);
            return item;
        }

        /// <summary>The item types of items.xml in the order of their numbers (GameEnum.eItems).</summary>
        private static readonly string[] ITEM_TYPES = { "ITEM_NONE", "ITEM_WEAPON", "ITEM_CARD", "ITEM_STUDIO", "ITEM_STIMULATOR", "ITEM_PRESENT", "ITEM_PET", "ITEM_AMULET", "ITEM_CLUB", "ITEM_QUEST", "ITEM_BAG", "ITEM_PANDORA_BOX", "ITEM_CHARGE" };

        /// <summary>The first backpack slot (of the hero's kept "slots", at first get.hero.json's hero's) that no kept item stands in, or -1.</summary>
        private int _freeSlot(Session session, JsonData items)
        {
            int slots = _int(session.hero, "slots", (int)_server.ReplyData("get.hero")["hero"]["slots"]);
            for (int slot = 0; slot < slots; slot++)
            {
                if (_itemAt(items, slot, 0, 0) == null)
                    return slot;
            }
            return -1;
        }

        /// <summary>The money the match-3 tokens fetch, at the rate of m3.fnsh.json ("exchange" for its "coins").</summary>
        private int _m3Money(int tokens)
        {
            JsonData rate = _server.ReplyData("m3.fnsh");
            return tokens * (int)rate["exchange"] / (int)rate["coins"];
        }

        /// <summary>The hero's counter of the special offer: soff.list.json's ("cv") less the lots the hero bought.</summary>
        private int _offerCounter(Session session, int offer)
        {
            JsonData kept = Session.Get(_part(session.hero, "soffc"), offer.ToString());
            return kept != null ? (int)kept : _int(_offer(offer), "cv", 0);
        }

        /// <summary>The discount in percent of the special offer's lot (soff.list.json), 0 for none.</summary>
        private int _lotDiscount(int offer, int lot)
        {
            JsonData listed = _offer(offer);
            return _int(listed?["lot"].Cast<JsonData>().FirstOrDefault(sold => (int)sold["id"] == lot), "ds", 0);
        }

        /// <summary>The special offer of that id in soff.list.json, or null.</summary>
        private JsonData _offer(int id)
        {
            return _server.ReplyData("soff.list")["l"].Cast<JsonData>().FirstOrDefault(listed => (int)listed["id"] == id);
        }

        /// <summary>
        /// The hero's kept item asked is bought back for half its price in items.xml: shop.sp names that
        /// price, shop.sell pays it and takes the item from the hero.
        /// </summary>
        private void _shopSell(Session session, string cmd, int id)
        {
            JsonData item = _keptItem(session, id);
            XElement proto = item != null ? _itemProto("id", item["protoId"].ToString()) : null;
            if (proto == null)
            {
                session.Fail(cmd, SHOP_CANT_BE_SOLD, "The item cannot be sold.");
                return;
            }
            int money = (int)_price(proto, 0)["money"] / 2;
            JsonData reply = Session.NewObject();
            if (cmd == "shop.sp")
            {
                reply["money"] = money;
                session.Reply(cmd, reply);
                return;
            }
            _inventory(session)["items"].Remove(item);
            reply["id"] = id;
            session.Reply(cmd, _change(session, reply, ("money", money)));
        }

        /// <summary>
        /// The look bought in the salon: each id asked (a colour of equipcosts.xml, as the client makes
        /// them) costs that colour's price in get.equip.json, taken from the hero's kept header; the
        /// hero keeps its part's type and colour.
        /// </summary>
        private void _buyEquip(Session session, JsonData ids)
        {
            string[] costs = { "mc", "sc", "rc" };
            JsonData price = Session.NewObject();
            JsonData equip = JsonMapper.ToObject(session.hero["equip"].ToJson()), colors = JsonMapper.ToObject(session.hero["colors"].ToJson());
            for (int i = 0; ids != null && i < ids.Count; i++)
            {
                XElement colour = _server.Prototypes("equipcosts").Descendants("c").FirstOrDefault(c => (int)c.Attribute("id") == (int)ids[i]);
                // The part (equipcosts.xml's "e", from 1) is the index of the hero's equip and colours.
                int part = colour != null ? (int)colour.Parent.Parent.Attribute("id") - 1 : -1;
                if (part >= 0)
                {
                    equip[part] = (int)colour.Parent.Attribute("num");
                    colors[part] = (int)colour.Attribute("num");
                }
                foreach (JsonData type in _server.ReplyData("get.equip")["t"])
                {
                    foreach (JsonData cost in type["cl"])
                    {
                        if (colour == null || (int)type["tn"] != (int)colour.Parent.Attribute("num") || (int)cost["cl"] != (int)colour.Attribute("num"))
                            continue;
                        for (int c = 0; c < costs.Length; c++)
                            price[CURRENCIES[c]] = _int(price, CURRENCIES[c], 0) + _int(cost, costs[c], 0);
                    }
                }
            }
            JsonData reply = Session.NewObject();
            if (_pay(session, "update.equip", reply, _costs(price, UPDATE_NOT_ENOUGH_MONEY, UPDATE_NOT_ENOUGH_STARS, UPDATE_NOT_ENOUGH_REALS)))
            {
                session.hero["equip"] = equip;
                session.hero["colors"] = colors;
                session.Reply("update.equip", reply);
            }
        }

        /// <summary>
        /// The license asked leaves the list for its price there (fprice, the price inline), taken from
        /// the hero's kept header, and gives its item's fights (items.xml).
        /// </summary>
        private void _buyLicense(Session session, JsonData licenses, int id)
        {
            JsonData price = null;
            foreach (JsonData offer in licenses["fprice"])
            {
                if ((int)offer["id"] == id)
                    price = offer;
            }
            XElement proto = _itemProto("id", id.ToString());
            if (price == null || proto == null)
            {
                session.Fail("update.fbuy", UPDATE_ERROR, "No such license.");
                return;
            }
            for (int i = 0; i < licenses["list"].Count; i++)
            {
                if ((int)licenses["list"][i] == id)
                    licenses["list"][i] = 0;
            }
            _give(proto, licenses, session.KeptHeader);
            if (_pay(session, "update.fbuy", licenses, _costs(price, UPDATE_NOT_ENOUGH_MONEY, UPDATE_NOT_ENOUGH_STARS, UPDATE_NOT_ENOUGH_REALS)))
                session.Reply("update.fbuy", licenses);
        }

        /// <summary>
        /// The reply file iup.inf.json (the upgrades' previews, their price and mask) for the hero's kept
        /// item asked: the previews are of that item's prototype at its next level.
        /// </summary>
        private void _upgradeInfo(Session session, int id)
        {
            JsonData item = _keptItem(session, id);
            if (item == null)
            {
                session.Fail("iup.inf", UPGRADE_ITEM_NOT_FOUND, "No such item.");
                return;
            }
            JsonData info = _server.ReplyData("iup.inf");
            foreach (JsonData upgrade in info["items"])
            {
                upgrade["item"]["type"] = item["type"];
                upgrade["item"]["protoId"] = item["protoId"];
                upgrade["item"]["lvl"] = (int)item["lvl"] + 1;
            }
            session.Reply("iup.inf", info);
        }

        /// <summary>
        /// The hero's kept item asked is upgraded for iup.inf's price: the paying master's (money and
        /// stars) raises its level surely, to iup.inf's preview; the free master's (money) try fails as
        /// the reply file's does (the stand-in rolls no chance) and adds its progress (uprd times upml)
        /// to the item's kept one (upr, in thousandths of the next level), which raises the level once
        /// it fills it.
        /// </summary>
        private void _upgrade(Session session, JsonData query)
        {
            JsonData item = _keptItem(session, _int(query, "id", 0));
            if (item == null)
            {
                session.Fail("iup.item", UPGRADE_ITEM_NOT_FOUND, "No such item.");
                return;
            }
            JsonData upgrade = _server.ReplyData("iup.item");
            JsonData info = _server.ReplyData("iup.inf"), cost = info["cost"];
            bool paying = _set(query, "stars");
            int progress = paying ? 1000 : _int(item, "upr", 0) + (int)upgrade["uprd"] * (int)upgrade["upml"];
            upgrade["iid"] = item["id"];
            upgrade["rs"] = progress >= 1000;
            upgrade["upr"] = progress >= 1000 ? 0 : progress;
            if (!_pay(session, "iup.item", upgrade, ("money", (int)cost[paying ? "mb" : "mf"], UPGRADE_ITEM_NOT_ENOUGH_MONEY), ("stars", paying ? (int)cost["stars"] : 0, UPGRADE_ITEM_NOT_ENOUGH_STARS)))
                return;
            item["upr"] = upgrade["upr"];
            if (progress >= 1000)
            {
                item["lvl"] = (int)item["lvl"] + 1;
                upgrade["itm"] = item;
                // The upgraded item's hints are those of iup.inf's preview of the upgrade asked.
                foreach (JsonData preview in info["items"])
                {
                    if ((int)preview["idx"] == _int(query, "type", 0))
                        upgrade["hint"] = preview["hint"];
                }
            }
            session.Reply("iup.item", upgrade);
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
        /// <summary>The hero change flag of the body, the stats (ChangedData.BODY_CHANGED).</summary>
        private const int ChangedBody = 32;
        /// <summary>The hero change flag of the abilities (ChangedData.ABILITIES_CHANGED).</summary>
        private const int ChangedAbilities = 8;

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

        /// <summary>The hero's kept item of that id, or null.</summary>
        private JsonData _keptItem(Session session, int id)
        {
            foreach (JsonData item in _inventory(session)["items"])
            {
                if ((int)item["id"] == id)
                    return item;
            }
            return null;
        }

        /// <summary>
        /// Moves the kept item from the slot and inventory asked (sf, if) to the other (st, it),
        /// swapping it with the item that stands there; the answer carries the move asked and the
        /// hero's inventory change. Inventory types: 0 backpack, 1 battle, 2 studio (an item there is on).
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
            JsonData reply = query;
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

        /// <summary>When the hero's next free ticket is offered (unix seconds): now, or the next day's start once the day's is taken.</summary>
        private static int _freeTicketTime(JsonData hero)
        {
            return _int(hero, "ftd", -1) == _today() ? (_today() + 1) * 86400 : (int)(Now() / 1000);
        }

        /// <summary>
        /// The reply with the hero change that takes the amount from the hero's header value (never below 0).
        /// </summary>
        private JsonData _charge(Session session, JsonData reply, string key, int amount)
        {
            return _change(session, reply, (key, -amount));
        }

        /// <summary>
        /// The reply with the hero change that adds each amount of the reward that the hero's header
        /// holds (money, stars, exp...), and the other amounts given.
        /// </summary>
        private JsonData _reward(Session session, JsonData reply, JsonData reward, params (string key, int amount)[] more)
        {
            List<(string, int)> amounts = new List<(string, int)>(more);
            foreach (string key in reward != null && reward.IsObject ? reward.Keys : new string[0])
            {
                if (session.KeptHeader.ContainsKey(key) && reward[key].IsInt)
                    amounts.Add((key, (int)reward[key]));
            }
            return _change(session, reply, amounts.ToArray());
        }

        /// <summary>The fight's record (www/battle/&lt;bid&gt;, as the battle server serves it).</summary>
        private BattleSerializer.BattleSerializer _record(JsonData fight)
        {
            BattleSerializer.ObjectInput input = new BattleSerializer.ObjectInput();
            input.init(File.ReadAllBytes(Path.Combine(_server.options.WwwDir, "battle", fight["bid"].ToString())), false, 0);
            BattleSerializer.BattleSerializer battle = new BattleSerializer.BattleSerializer();
            battle.readExternal(input);
            return battle;
        }

        /// <summary>
        /// The fight's reply with its record's own hero (the left team's) the session's hero, and in a fight
        /// against a hero (an id given) the defending hero the hero asked, for that energy, as the other
        /// replies name it; the battle server keeps the record under a new id, which the reply takes.
        /// </summary>
        private void _heroFight(Session session, JsonData fight, BattleSerializer.BattleSerializer battle, int id, int energy)
        {
            _side(battle.teams[BattleSerializer.BattleSerializer.TEAM_LEFT], (int)session.hero["id"], session.hero, (int)session.KeptHeader["lvl"]);
            if (id != 0)
            {
                JsonData other = _otherHero(_server.ReplyData("get.hero")["hero"], id);
                _side(battle.teams[BattleSerializer.BattleSerializer.TEAM_RIGHT], id, other, (int)other["lvl"]);
                fight["hid"] = id;
                fight["energy"] = energy;
            }
            BattleSerializer.ObjectOutput output = new BattleSerializer.ObjectOutput();
            battle.writeExternal(output);
            fight["bid"] = _server.KeepRecord(output.getRawData());
        }

        /// <summary>The team's heroes made the hero of that id and level (its name and look: sex, style, equip, colors).</summary>
        private static void _side(List<BattleSerializer.UnitSerializer> team, int id, JsonData look, int level)
        {
            foreach (BattleSerializer.HeroSerializer hero in team.OfType<BattleSerializer.HeroSerializer>())
            {
                hero.Hid = id;
                hero.Name = (string)look["name"];
                hero.Lvl = level;
                hero.Sex = (int)look["sex"];
                hero.ClassID = (int)look["classID"];
                hero.Equip = look["equip"].Cast<JsonData>().Select(part => (short)(int)part).ToArray();
                hero.Colors = look["colors"].Cast<JsonData>().Select(colour => (byte)(int)colour).ToArray();
            }
        }

        /// <summary>The team's NPCs made the NPC the search lists: its prototype (its name), name id and look (equipId, eqsd).</summary>
        private static void _npcSide(List<BattleSerializer.UnitSerializer> team, JsonData listed)
        {
            foreach (BattleSerializer.NPCSerializer npc in team.OfType<BattleSerializer.NPCSerializer>())
            {
                npc.ProtoId = (int)listed["id"];
                npc.NameId = _int(listed, "nid", 0);
                npc.EquipId = _int(listed, "equipId", 0);
                npc.EquipSeed = _int(listed, "eqsd", 0);
            }
        }

        /// <summary>
        /// The reward the fight's record shows the hero when its team wins: the record's prize and the
        /// hero's statistic.
        /// </summary>
        private JsonData _fightReward(Session session, BattleSerializer.BattleSerializer battle)
        {
            JsonData reward = Session.NewObject();
            foreach (BattleSerializer.UnitSerializer unit in battle.teams[battle.winner])
            {
                if (unit is BattleSerializer.HeroSerializer hero && hero.Hid == (int)session.hero["id"])
                {
                    reward["money"] = (battle.reward?.money ?? 0) + (unit.Statistic?.Money ?? 0);
                    reward["exp"] = (battle.reward?.exp ?? 0) + (unit.Statistic?.Exp ?? 0);
                }
            }
            return reward;
        }

        /// <summary>The level's row of update.lup.json's table (its expNext and training points), the last one past its end.</summary>
        private JsonData _level(int level)
        {
            JsonData levels = _server.ReplyData("update.lup")["levels"];
            return levels[Math.Clamp(level, 1, levels.Count) - 1];
        }

        /// <summary>
        /// The hero change of the next level, its expNext and its training points added, once the hero's
        /// exp has reached expNext (else the header as it is).
        /// </summary>
        private JsonData _levelUp(Session session)
        {
            JsonData header = session.KeptHeader;
            if ((int)header["exp"] < (int)header["expNext"])
                return _change(session, Session.NewObject());
            JsonData next = _level((int)header["lvl"] + 1);
            JsonData reply = _change(session, Session.NewObject(), ("lvl", 1), ("ups", (int)next["ups"]));
            reply["_n"][0]["header"]["expNext"] = next["expNext"];
            return reply;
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

        /// <summary>
        /// The hero's jars: its kept flask slots (at first scf.list.json's), its full jars (at first the list's) and the
        /// end of the one filling (scf_ft, unix seconds; 0 while every slot holds a full jar). A jar of stemcelljars.xml
        /// fills in its fillTime while a slot is free, the next one from its end. The list names the full jars and the
        /// filling one last, ft its end. A slot is bought for the list's price in rubies (scf.sbuy); the full jars are
        /// collected for their cells (scf.coll); the filling one is filled at once (scf.acc) for the list's stars a
        /// minute left (at least one).
        /// </summary>
        private void _jars(Session session, string cmd)
        {
            JsonData jars = _server.ReplyData("scf.list");
            XElement jar = _server.Prototypes("stemcelljars").Elements().First();
            int fill = (int)jar.Attribute("fillTime"), now = (int)(Now() / 1000);
            int slots = _int(session.hero, "scf_slots", (int)jars["sc"]), full = _int(session.hero, "scf_full", jars["list"].Count);
            int ft = _filled(ref full, slots, _int(session.hero, "scf_ft", 0), fill, now);
            JsonData reply = Session.NewObject();
            if (cmd == "scf.sbuy" && !_pay(session, cmd, reply, ("reals", (int)jars["sp"], NOT_ENOUGH_REALS)))
                return;
            if (cmd == "scf.acc" && ft == 0)
            {
                session.Fail(cmd, UNKNOWN, "No jar is filling.");
                return;
            }
            if (cmd == "scf.acc" && !_pay(session, cmd, reply, ("stars", (int)jars["ap"] * Math.Max(1, (int)((ft * 1000L - Now()) / 60000)), NOT_ENOUGH_STARS)))
                return;
            if (cmd == "scf.coll")
            {
                _change(session, reply, ("stcl", full * (int)jar.Attribute("stemCellsCount")));
                full = 0;
            }
            slots += cmd == "scf.sbuy" ? 1 : 0;
            ft = _filled(ref full, slots, cmd == "scf.acc" ? now : ft, fill, now);
            session.hero["scf_slots"] = jars["sc"] = slots;
            session.hero["scf_full"] = full;
            session.hero["scf_ft"] = jars["ft"] = ft;
            jars["list"] = new JsonData();
            jars["list"].SetJsonType(JsonType.Array);
            for (int i = 0; i < full + (ft != 0 ? 1 : 0); i++)
                jars["list"].Add((int)jar.Attribute("id"));
            if (reply.ContainsKey("_n"))
                jars["_n"] = reply["_n"];
            session.Reply(cmd, jars);
        }

        /// <summary>The end of the jar filling at now (0 if none), the full jars counted up to now: a jar fills while a slot is free.</summary>
        private static int _filled(ref int full, int slots, int ft, int fill, int now)
        {
            if (ft == 0 && full < slots)
                ft = now + fill;
            while (ft != 0 && ft <= now)
            {
                full++;
                ft = full < slots ? ft + fill : 0;
            }
            return ft;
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

        /// <summary>The master's kept program, else the reply file train.programs.json's for that master and one of its abilities.</summary>
        private JsonData _program(Session session, int master)
        {
            JsonData program = Session.Get(session.hero, "program" + master);
            if (program != null)
                return program;
            program = _server.ReplyData("train.programs")["trains"][0];
            program["protoId"] = _masterAbility(master);
            program["masterId"] = master;
            return program;
        }

        /// <summary>One of the master's abilities in masters.xml, at random.</summary>
        private int _masterAbility(int master)
        {
            XElement[] abilities = _server.Prototype("masters", master).Elements("Ability").ToArray();
            return (int)abilities[Random.Shared.Next(abilities.Length)].Attribute("id");
        }

        /// <summary>A new program of the master: each stat 1 to max, for one of the master's abilities.</summary>
        private JsonData _newProgram(int master)
        {
            JsonData program = Session.NewObject();
            foreach (string stat in STATS)
                program[stat] = Random.Shared.Next(1, 4);
            program["protoId"] = _masterAbility(master);
            program["masterId"] = master;
            program["max"] = 3;
            return program;
        }

        /// <summary>The hero's kept abilities (protoId and lvl, as get.hero answers them), at first the one it was created with.</summary>
        private JsonData _abilities(Session session)
        {
            if (!session.hero.ContainsKey("abilities"))
            {
                session.hero["abilities"] = new JsonData();
                session.hero["abilities"].SetJsonType(JsonType.Array);
                if (session.hero.ContainsKey("aid"))
                    session.hero["abilities"].Add(JsonMapper.ToObject("{\"protoId\":" + session.hero["aid"].ToJson() + ",\"lvl\":1}"));
            }
            return session.hero["abilities"];
        }

        /// <summary>
        /// The reply with the body change (flag 32) of the programs trained (sign 1) or taken back (-1)
        /// added to its first hero change: their stats added to the hero's, which keeps them; base and
        /// actual alike, as get.hero answers them. A program's ability (its protoId) goes one level up
        /// (learned at 1) or back (unlearned at 0), kept with the hero and sent as the abilities change (flag 8).
        /// </summary>
        private JsonData _train(Session session, JsonData reply, JsonData programs, int sign)
        {
            JsonData body = Session.NewObject();
            body["id"] = session.hero["id"];
            body["base"] = body["actual"] = Session.NewObject();
            foreach (string stat in STATS)
            {
                foreach (JsonData program in programs)
                    session.hero[stat] = (int)session.hero[stat] + sign * _int(program, stat, 0);
                body["base"][stat] = session.hero[stat];
            }
            JsonData change = reply["_n"][0];
            change["flags"] = (int)change["flags"] | ChangedBody;
            change["body"] = body;
            foreach (JsonData program in programs)
            {
                if (Session.Get(program, "protoId") == null)
                    continue;
                JsonData abilities = _abilities(session);
                JsonData ability = abilities.Cast<JsonData>().FirstOrDefault(a => (int)a["protoId"] == (int)program["protoId"]);
                if (ability == null)
                    abilities.Add(ability = JsonMapper.ToObject("{\"protoId\":" + program["protoId"].ToJson() + ",\"lvl\":0}"));
                ability["lvl"] = (int)ability["lvl"] + sign;
                if ((int)ability["lvl"] <= 0)
                    ((System.Collections.IList)abilities).Remove(ability);
                change["flags"] = (int)change["flags"] | ChangedAbilities;
                change["abil"] = Session.NewObject();
                change["abil"]["abilities"] = abilities;
                change["abil"]["hid"] = session.hero["id"];
            }
            return reply;
        }

        /// <summary>
        /// Sets the bit of the hero's kept "cnv" or "ttr" (eight bits to a signed byte, -128..127,
        /// as the client reads them) and gives the hero's conversion change (flag 64) that carries both lists
        /// and the hero's experience (which the client takes from it, as 0 when it is missing).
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
            conv["exp"] = session.KeptHeader["exp"];
            conv["dexp"] = session.KeptHeader["dexp"];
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

        /// <summary>The stats in the order of the points' stat numbers (PointsData.PointStatsType).</summary>
        private static readonly string[] POINT_STATS = { "str", "dex", "talent", "vit" };

        /// <summary>
        /// One point of the asked type into the asked stat, for the type's price in points.get.json (in
        /// stem cells for type 2, else money): the hero keeps the count of each type and stat, and the
        /// stat rises by one.
        /// </summary>
        private void _applyPoint(Session session, int type, int stat)
        {
            JsonData points = null;
            foreach (JsonData kind in _server.ReplyData("points.get")["points"])
            {
                if ((int)kind["t"] == type)
                    points = kind;
            }
            string key = "points" + type;
            if (!session.hero.ContainsKey(key))
                session.hero[key] = JsonMapper.ToObject("[0,0,0,0]");
            JsonData stats = session.hero[key];
            if (points == null || stat < 0 || stat >= stats.Count)
            {
                session.Fail("points.apply", CHAR_POINTS_ERROR, "No such point.");
                return;
            }
            JsonData reply = points;
            reply.Remove("stats");
            reply["pt"] = stat;
            reply["pv"] = (int)stats[stat] + 1;
            int total = 1;
            foreach (JsonData value in stats)
                total += (int)value;
            reply["total"] = total;
            bool cells = type == 2;
            if (_pay(session, "points.apply", reply, (cells ? "stcl" : "money", (int)points["cost"], cells ? CHAR_POINTS_NOT_ENOUGH_STEM_CELLS : CHAR_POINTS_NOT_ENOUGH_MONEY)))
            {
                stats[stat] = reply["pv"];
                session.Reply("points.apply", _train(session, reply, JsonMapper.ToObject("[{\"" + POINT_STATS[stat] + "\":1}]"), 1));
            }
        }

        /// <summary>The hero's kept roulette (pocket, spins, prize), at first mrlt.info.json's.</summary>
        private JsonData _roulette(Session session)
        {
            if (!session.hero.ContainsKey("roulette"))
                session.hero["roulette"] = _server.ReplyData("mrlt.info")["roulette"];
            return session.hero["roulette"];
        }

        /// <summary>The hero's kept notepad list (note.enemies, note.friends), at first the reply file's.</summary>
        private JsonData _notes(Session session, string list)
        {
            if (!session.hero.ContainsKey(list))
                session.hero[list] = _server.ReplyData(list)["msgs"];
            return session.hero[list];
        }

        /// <summary>The hero's kept list of get.sn_gif ("w" the friends invited, "c" those confirmed and not yet rewarded), at first the reply file's.</summary>
        private JsonData _invited(Session session, string list)
        {
            if (!session.hero.ContainsKey("invites_" + list))
                session.hero["invites_" + list] = _server.ReplyData("get.sn_gif")[list];
            return session.hero["invites_" + list];
        }

        /// <summary>Where another hero's fields come from in the replies that name it.</summary>
        private static readonly Dictionary<string, string> OTHER_HERO_FIELDS = new Dictionary<string, string>
        {
            { "name", "name" }, { "n", "name" }, { "lvl", "lvl" }, { "l", "lvl" }, { "sex", "sex" }, { "classID", "classID" },
            { "classId", "classID" }, { "c", "classID" }, { "equip", "equip" }, { "colors", "colors" }, { "fame", "fame" },
            { "wins", "wins" }, { "loss", "loss" }, { "str", "str" }, { "dex", "dex" }, { "vit", "vit" }, { "talent", "talent" },
        };

        /// <summary>
        /// Another hero (get.hero.json's hero given) as the stand-in keeps it (its kept header, then the kept
        /// hero) and its replies name it (the enemy search, ratings, notepad, mail, bands, map tops, war,
        /// concerts): each field from the first of these entries of that hero ("hid", else "id") that has it.
        /// </summary>
        private JsonData _otherHero(JsonData hero, int id)
        {
            HashSet<string> set = new HashSet<string>();
            JsonData kept = _server.heroes.ById(id);
            foreach (JsonData entry in new[] { Session.Get(kept, "header"), kept }.Where(entry => entry != null).Concat(_namedHeroes().Where(entry => (int)_heroKey(entry) == id)))
            {
                foreach (string field in entry.Keys)
                {
                    if (!OTHER_HERO_FIELDS.TryGetValue(field, out string to) || !set.Add(to))
                        continue;
                    if (Array.IndexOf(STATS, to) < 0)
                        hero[to] = entry[field];
                    else
                        hero["base"][to] = hero["actual"][to] = entry[field];
                }
            }
            return hero;
        }

        /// <summary>
        /// The rating of the type asked: the bands' ("gf", "ge") list the bands, the others the heroes, a kept
        /// hero's row with his level and glory as _otherHero has them.
        /// </summary>
        private JsonData _rating(JsonData query)
        {
            bool bands = ((string)Session.Get(query, "type") ?? "").StartsWith("g");
            JsonData rating = _server.ReplyData(bands ? "rate.list.g" : "rate.list");
            foreach (JsonData row in rating["list"])
            {
                if (bands || _server.heroes.ById((int)row["id"]) == null)
                    continue;
                JsonData kept = _otherHero(_server.ReplyData("get.hero")["hero"], (int)row["id"]);
                row["lvl"] = kept["lvl"];
                row["fame"] = kept["fame"];
            }
            return rating;
        }

        /// <summary>Whether a kept hero has the name, or a hero the replies name (_namedHeroes).</summary>
        internal bool HeroNamed(string name)
        {
            return _server.heroes.NameTaken(name) || _namedHeroes().Any(entry => string.Equals((string)_heroName(entry), name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Each entry of the reply files that names a hero (an id "hid", else "id", and a name "name",
        /// else "n"), in the files' order, outer entries first.
        /// </summary>
        private IEnumerable<JsonData> _namedHeroes()
        {
            return Directory.GetFiles(_server.options.RepliesDir, "*.json").SelectMany(file => _named(JsonMapper.ToObject(File.ReadAllText(file))));
        }

        private static IEnumerable<JsonData> _named(JsonData data)
        {
            if (data.IsArray)
                return data.Cast<JsonData>().SelectMany(_named);
            if (!data.IsObject)
                return Enumerable.Empty<JsonData>();
            JsonData key = _heroKey(data), name = _heroName(data);
            IEnumerable<JsonData> self = key != null && key.IsInt && name != null && name.IsString && (string)name != "" ? new[] { data } : Enumerable.Empty<JsonData>();
            // A band's ranks have ids of their own.
            return self.Concat(data.Keys.Where(field => field != "ranks").SelectMany(field => _named(data[field])));
        }

        private static JsonData _heroKey(JsonData entry)
        {
            return Session.Get(entry, "hid") ?? Session.Get(entry, "id");
        }

        private static JsonData _heroName(JsonData entry)
        {
            return Session.Get(entry, "name") ?? Session.Get(entry, "n");
        }

        /// <summary>Whether the query sets the flag.</summary>
        private static bool _set(JsonData query, string key)
        {
            JsonData value = Session.Get(query, key);
            return value != null && (bool)value;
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
