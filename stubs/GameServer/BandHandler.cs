// Stands in for the game server's band (group), band club and concert queries that need more than a kept reply: the bands the session's hero sees (founded, joined, disbanded, handed over, left, ranks made, changed, removed and set, the board's posts) kept in the hero, the bands' rating, join requests, the war status and a war declared, the clubs unlocked and played, and the concerts the hero signed up for.
using System;
using System.Collections;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using LitJson;

namespace GameServer
{
    internal sealed class BandHandler
    {
        public const int GROUP_INVALID_NAME = 903;
        public const int GROUP_NO_REQUEST = 917;
        public const int GROUP_MOD_FAILED = 912;
        public const int GROUP_NO_MEMBER = 914;
        public const int CONCERT_NO_CONCERT = 1004;
        public const int CONCERT_HERO_HAS_NO_TICKETS = 1006;
        public const int GROUP_CLUB_NOT_ENOUGH_WAR_COINS = 3001;
        public const int GROUP_CLUB_NOT_ENOUGH_REALS = 3002;
        /// <summary>Seconds a club session lasts here, so that its reward can be taken in a short run.</summary>
        private const int CLUB_SESSION = 2;
        /// <summary>Seconds from a war status answer to the next change of the band's war schedule.</summary>
        private const int WAR_STATUS_PERIOD = 3600;

        /// <summary>Stars the founding of a band costs (GroupCreationForm's price).</summary>
        private const int CREATE_COST = 600;

        private readonly Server _server;
        private readonly Func<Session, JsonData, JsonData> _heroChanges;
        private readonly Payment _pay;

        /// <summary>
        /// Takes each cost from the hero's kept header into the reply's hero change, or fails the query
        /// with the cost's code when the hero has too little; says whether it is paid (GameHandler's).
        /// </summary>
        internal delegate bool Payment(Session session, string cmd, JsonData reply, params (string currency, int cost, int code)[] costs);

        /// <summary>heroChanges completes the header of a reply's hero changes, pay takes a price (GameHandler's).</summary>
        public BandHandler(Server server, Func<Session, JsonData, JsonData> heroChanges, Payment pay)
        {
            _server = server;
            _heroChanges = heroChanges;
            _pay = pay;
        }

        /// <summary>Answers the query if it is one of these; says whether it was.</summary>
        public bool Query(Session session, string cmd, JsonData query)
        {
            switch (cmd)
            {
                case "group.check":
                    string checkedName = (string)Session.Get(query, "name");
                    if (!_validName(checkedName))
                    {
                        session.Fail(cmd, GROUP_INVALID_NAME, "Invalid band name.");
                        break;
                    }
                    JsonData check = Session.NewObject();
                    check["enable"] = _bandNamed(session, checkedName) == null;
                    session.Reply(cmd, check);
                    break;
                case "group.create":
                    _create(session, query);
                    break;
                case "group.delete":
                case "group.leave":
                    // The band the hero leads is removed (delete), or the hero from the band it is in (leave): the hero has no band.
                    JsonData left = _band(session, (int)session.hero["id"]);
                    JsonData gone = _server.ReplyData("group.leave");
                    gone["hid"] = session.hero["id"];
                    if (left != null)
                    {
                        gone["grId"] = left["id"];
                        if (cmd == "group.delete")
                            Bands(session).Remove(left["id"].ToString());
                        ((IList)left["members"]).Remove(_member(left, (int)session.hero["id"]));
                        left["sz"] = left["members"].Count;
                    }
                    session.Reply(cmd, _heroChanges(session, gone));
                    break;
                case "group.leader":
                    // The member asked leads the band the hero leads from now.
                    JsonData handed = _band(session, (int)session.hero["id"]);
                    JsonData heir = _member(handed, _int(query, "leader", 0));
                    if (heir == null)
                    {
                        session.Fail(cmd, GROUP_NO_MEMBER, "No such member.");
                        break;
                    }
                    handed["ldrId"] = heir["id"];
                    handed["ldr"] = heir["n"];
                    JsonData swapped = Session.NewObject();
                    swapped["old"] = session.hero["id"];
                    swapped["nw"] = heir["id"];
                    swapped["grId"] = handed["id"];
                    session.Reply(cmd, swapped);
                    break;
                case "group.join":
                    // The request waits in the asked band's list ("band") until its leader answers it.
                    JsonData request = _server.ReplyData(cmd);
                    request["band"] = _int(query, "group", 0);
                    request["id"] = _requests(session).Count + 7100;
                    request["hid"] = session.hero["id"];
                    request["n"] = session.hero["name"];
                    request["msg"] = Session.Get(query, "msg") ?? "";
                    request["tm"] = GameHandler.Now();
                    _requests(session).Add(request);
                    session.Reply(cmd, Session.NewObject());
                    break;
                case "group.rqn_list":
                    // The requests to the band the hero leads: the kept one and those sent here.
                    JsonData list = _server.ReplyData(cmd);
                    JsonData requests = _array();
                    foreach (JsonData kept in list["requests"])
                    {
                        if (!_answered(session, (int)kept["id"]))
                            requests.Add(kept);
                    }
                    JsonData leads = _band(session, (int)session.hero["id"]);
                    foreach (JsonData sent in _requests(session))
                    {
                        if (leads != null && (int)sent["band"] == (int)leads["id"] && !_answered(session, (int)sent["id"]))
                        {
                            JsonData shown = JsonMapper.ToObject(sent.ToJson());
                            shown.Remove("band");
                            requests.Add(shown);
                        }
                    }
                    list["requests"] = requests;
                    list["total"] = requests.Count;
                    if (Session.Get(query, "req") != null)
                        list["req"] = query["req"];
                    session.Reply(cmd, list);
                    break;
                case "group.app_join":
                case "group.cancel_join":
                    _answerRequest(session, cmd, _int(query, "request", 0));
                    break;
                case "group.lst_rank":
                    JsonData led = _band(session, (int)session.hero["id"]);
                    JsonData ranks = Session.NewObject();
                    ranks["grId"] = led != null ? led["id"] : 0;
                    ranks["ranks"] = led != null ? Session.Get(led, "ranks") ?? _array() : _array();
                    session.Reply(cmd, ranks);
                    break;
                case "group.set_rank":
                    JsonData band = _band(session, (int)session.hero["id"]);
                    int memberId = _int(query, "member", 0);
                    int rankId = _int(query, "rank", 0);
                    foreach (JsonData member in band != null ? band["members"] : _array())
                    {
                        if ((int)member["id"] == memberId)
                            member["rid"] = rankId;
                    }
                    JsonData set = Session.NewObject();
                    set["hid"] = memberId;
                    set["rid"] = rankId;
                    session.Reply(cmd, set);
                    break;
                case "group.new_rank":
                case "group.chg_rank":
                case "group.rem_rank":
                    _rank(session, cmd, query);
                    break;
                case "group.bb":
                    // The posts under the one asked (0: the topics), newest first, from the page asked, each with its count of answers.
                    int parent = _int(query, "pid", 0);
                    JsonData posts = _array();
                    JsonData board = _board(session);
                    for (int i = board.Count - 1; i >= 0; i--)
                    {
                        if ((int)board[i]["pid"] == parent)
                            posts.Add(board[i]);
                        int answers = 0;
                        foreach (JsonData answer in board)
                            answers += (int)answer["pid"] == (int)board[i]["mid"] ? 1 : 0;
                        board[i]["cm"] = answers;
                    }
                    JsonData page = _server.ReplyData(cmd);
                    page["msgs"] = _array();
                    for (int i = _int(query, "skip", 0); i < posts.Count; i++)
                        page["msgs"].Add(posts[i]);
                    page["total"] = posts.Count;
                    page["pid"] = parent;
                    session.Reply(cmd, page);
                    break;
                case "group.bb_msg":
                case "group.bb_c_msg":
                case "group.bb_d_msg":
                    _post(session, cmd, query);
                    break;
                case "gclub.list":
                    JsonData unlockedClubs = Session.NewObject();
                    unlockedClubs["list"] = _clubs(session);
                    session.Reply(cmd, unlockedClubs);
                    break;
                case "war.start":
                    // The war declared starts when its preparation is over and lasts as long as the reply file's;
                    // the band the hero is in keeps it in its preparation (war status 2).
                    JsonData war = _server.ReplyData(cmd);
                    int length = (int)war["end"] - (int)war["start"];
                    war["start"] = (int)(GameHandler.Now() / 1000) + WAR_STATUS_PERIOD;
                    war["end"] = (int)war["start"] + length;
                    JsonData declaring = _band(session, (int)session.hero["id"]);
                    if (declaring != null)
                    {
                        declaring["wid"] = war["id"];
                        declaring["wgid"] = war["df"]["id"];
                        declaring["wst"] = 2;
                        declaring["wtm"] = war["start"];
                    }
                    session.Reply(cmd, war);
                    break;
                case "group.wst":
                    // The band the hero is in keeps its war status until the next change of the schedule.
                    JsonData own = _band(session, (int)session.hero["id"]);
                    JsonData status = Session.NewObject();
                    status["wst"] = own != null && own.ContainsKey("wst") ? own["wst"] : 1;
                    status["wtm"] = _int(own, "wid", 0) != 0 ? own["wtm"] : (int)(GameHandler.Now() / 1000) + WAR_STATUS_PERIOD;
                    session.Reply(cmd, status);
                    break;
                case "rate.list":
                    // The bands' ratings ("gf", "ge") list the bands, the others the heroes.
                    string type = (string)Session.Get(query, "type") ?? "";
                    JsonData rating = _server.ReplyData(type.StartsWith("g") ? cmd + ".g" : cmd);
                    session.Reply(cmd, rating);
                    break;
                case "gclub.unlock":
                    // For the club's price in war coins, or in rubies when asked (group_clubs.xml), it opens for the club's time.
                    int unlocked = _int(query, "clubId", 0);
                    XElement club = _server.Prototype("group_clubs", unlocked);
                    bool inReals = (bool)(Session.Get(query, "reals") ?? false);
                    JsonData unlock = _server.ReplyData(cmd);
                    int unlockPrice = (int?)club?.Attribute(inReals ? "unlockReals" : "unlockMoney") ?? 0;
                    if (!_pay(session, cmd, unlock, (inReals ? "reals" : "wcoins", unlockPrice, inReals ? GROUP_CLUB_NOT_ENOUGH_REALS : GROUP_CLUB_NOT_ENOUGH_WAR_COINS)))
                        break;
                    JsonData cooldowns = _clubs(session);
                    JsonData cooldown = Session.NewObject();
                    cooldown["clubId"] = unlocked;
                    cooldown["tm"] = (int)(GameHandler.Now() / 1000) + ((int?)club?.Attribute("unlockTime") ?? 0);
                    cooldowns.Add(cooldown);
                    unlock["list"] = cooldowns;
                    unlock["clubId"] = unlocked;
                    session.Reply(cmd, unlock);
                    break;
                case "gclub.start":
                    // The club's session, for its play price in war coins, runs from now; the hero changes carry it.
                    int started = _int(query, "clubId", 0);
                    JsonData start = _server.ReplyData(cmd);
                    if (!_pay(session, cmd, start, ("wcoins", (int?)_server.Prototype("group_clubs", started)?.Attribute("actionPrice") ?? 0, GROUP_CLUB_NOT_ENOUGH_WAR_COINS)))
                        break;
                    session.hero["clubId"] = started;
                    start["list"] = _clubs(session);
                    start["clubId"] = started;
                    start["clubtm"] = (int)(GameHandler.Now() / 1000) + CLUB_SESSION;
                    _header(start)["clubId"] = started;
                    _header(start)["clubtm"] = start["clubtm"];
                    session.Reply(cmd, _heroChanges(session, start));
                    break;
                case "gclub.reward":
                    // The club the hero played gives the reply file's prize and closes; its sharing token
                    // (a new id) pays what a share pays.
                    JsonData reward = _server.ReplyData(cmd);
                    reward["_n"][1]["tid"] = Guid.NewGuid().ToString("N");
                    reward["_n"][1]["reward"] = _server.ReplyData("get.share_reward");
                    reward["clubId"] = session.hero.ContainsKey("clubId") ? session.hero["clubId"] : 0;
                    JsonData before = session.KeptHeader;
                    _header(reward)["money"] = (int)before["money"] + (int)reward["money"];
                    session.hero["clubId"] = 0;
                    session.Reply(cmd, _heroChanges(session, reward));
                    break;
                case "concert.add":
                case "concert.deq":
                    // The hero's place in the concert asked for: signed up ("reg") or free again ("av").
                    int concertId = _int(query, "concert", 0);
                    JsonData concert = _concert(concertId);
                    if (concert == null)
                    {
                        session.Fail(cmd, CONCERT_NO_CONCERT, "No such concert.");
                        break;
                    }
                    bool add = cmd == "concert.add";
                    // A sign-up for a concert whose tournament asks for a ticket (tournaments.xml) spends one.
                    JsonData place = _server.ReplyData(cmd);
                    bool ticket = (bool?)_server.Prototype("tournaments", (int)concert["protoId"])?.Attribute("reqTicket") ?? false;
                    if (add && ticket && !_pay(session, cmd, place, ("cts", 1, CONCERT_HERO_HAS_NO_TICKETS)))
                        break;
                    Concerts(session)[concertId.ToString()] = add;
                    place["id"] = concertId;
                    place["st"] = concert["st"];
                    place["tc"] = (int)concert["tc"] + (add ? 1 : 0);
                    place["pst"] = add ? "reg" : "av";
                    place["tm"] = GameHandler.Now();
                    session.Reply(cmd, _heroChanges(session, place));
                    break;
                case "concert.upd":
                    // The kept concerts do not change between lists: no concert is new since the asker's time.
                    JsonData update = Session.NewObject();
                    update["concerts"] = _array();
                    update["tm"] = GameHandler.Now();
                    update["tpr"] = _server.ReplyData("concert.list")["tpr"];
                    session.Reply(cmd, update);
                    break;
                case "concert.teams":
                    JsonData teams = _server.ReplyData(cmd);
                    teams["tm"] = GameHandler.Now();
                    session.Reply(cmd, teams);
                    break;
                case "concert.res":
                    // The kept result, for the concert asked for and the hero.
                    int resultId = _int(query, "concert", 0);
                    JsonData result = _server.ReplyData(cmd);
                    JsonData finished = _concert(resultId);
                    if (finished == null)
                    {
                        session.Fail(cmd, CONCERT_NO_CONCERT, "No such concert.");
                        break;
                    }
                    result["c_sh"]["id"] = resultId;
                    result["c_sh"]["st"] = finished["st"];
                    result["res"]["hid"] = session.hero["id"];
                    result["res"]["name"] = session.hero["name"];
                    result["tm"] = GameHandler.Now();
                    session.Reply(cmd, result);
                    break;
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// The bands as the session's hero sees them: the reply file group.info.json's at first,
        /// then as founding, joining and ranks change them.
        /// </summary>
        public JsonData Bands(Session session)
        {
            if (!session.hero.ContainsKey("bands"))
                session.hero["bands"] = _server.ReplyData("group.info");
            return session.hero["bands"];
        }

        /// <summary>The player's status ("reg" or "av") kept for each concert the hero signed up for or left.</summary>
        public JsonData Concerts(Session session)
        {
            if (!session.hero.ContainsKey("concerts"))
                session.hero["concerts"] = Session.NewObject();
            return session.hero["concerts"];
        }

        /// <summary>The join requests the session's hero sent.</summary>
        private JsonData _requests(Session session)
        {
            if (!session.hero.ContainsKey("band_requests"))
                session.hero["band_requests"] = _array();
            return session.hero["band_requests"];
        }

        private void _create(Session session, JsonData query)
        {
            string name = (string)Session.Get(query, "name");
            if (!_validName(name) || _bandNamed(session, name) != null)
            {
                session.Fail("group.create", GROUP_INVALID_NAME, "Invalid band name.");
                return;
            }
            // A new band of the reply file's shape, led by the hero.
            JsonData band = _server.ReplyData("group.create");
            JsonData group = band["group"];
            // One more than the kept bands' ids, so that no two kept bands share one.
            int id = 3100;
            foreach (string keptId in Bands(session).Keys)
                id = Math.Max(id, int.Parse(keptId) + 1);
            group["id"] = id;
            group["name"] = name.Trim();
            group["desc"] = Session.Get(query, "desc") ?? "";
            group["ldrId"] = session.hero["id"];
            group["ldr"] = session.hero["name"];
            group["classID"] = session.hero["classID"];
            group["ctm"] = (int)(GameHandler.Now() / 1000);
            JsonData leader = group["members"][0];
            leader["id"] = session.hero["id"];
            leader["n"] = session.hero["name"];
            leader["c"] = session.hero["classID"];
            leader["grId"] = group["id"];
            // A member's join time is in milliseconds (GroupMemberData.tm), the band's in seconds.
            leader["tm"] = GameHandler.Now();
            JsonData emblem = band["emblem"];
            foreach (string key in new string[] { "fr", "bg" })
                emblem[key] = _int(query, key, 0);
            emblem["frc"] = _int(query, "color1", 0);
            emblem["bgc"] = _int(query, "color2", 0);
            JsonData kept = JsonMapper.ToObject(group.ToJson());
            kept["emblem"] = JsonMapper.ToObject(emblem.ToJson());
            Bands(session)[group["id"].ToString()] = kept;
            // The founding's price is charged from the stars the last hero changes left.
            JsonData header = session.KeptHeader;
            _header(band)["stars"] = Math.Max(0, (int)header["stars"] - CREATE_COST);
            // The band is the founder's.
            _header(band)["grId"] = group["id"];
            _header(band)["gr"] = group["name"];
            JsonData reply = JsonMapper.ToObject(group.ToJson());
            reply["emblem"] = emblem;
            reply["_n"] = band["_n"];
            session.Reply("group.create", _heroChanges(session, reply));
        }

        private void _answerRequest(Session session, string cmd, int requestId)
        {
            JsonData request = null;
            foreach (JsonData kept in _server.ReplyData("group.rqn_list")["requests"])
            {
                if ((int)kept["id"] == requestId)
                    request = kept;
            }
            foreach (JsonData sent in _requests(session))
            {
                if ((int)sent["id"] == requestId)
                    request = sent;
            }
            JsonData band = _band(session, (int)session.hero["id"]);
            if (request == null || band == null || _answered(session, requestId))
            {
                session.Fail(cmd, GROUP_NO_REQUEST, "No such request.");
                return;
            }
            if (!session.hero.ContainsKey("band_answered"))
                session.hero["band_answered"] = _array();
            session.hero["band_answered"].Add(requestId);
            if (cmd == "group.app_join")
            {
                JsonData member = JsonMapper.ToObject(band["members"][band["members"].Count - 1].ToJson());
                member["id"] = request["hid"];
                member["n"] = request["n"];
                member["l"] = request["l"];
                member["rid"] = 0;
                member["tm"] = GameHandler.Now();
                band["members"].Add(member);
                band["sz"] = band["members"].Count;
            }
            JsonData reply = Session.NewObject();
            reply["id"] = requestId;
            session.Reply(cmd, reply);
        }

        /// <summary>A rank of the band the hero leads made (new_rank), given the policy asked (chg_rank) or removed (rem_rank).</summary>
        private void _rank(Session session, string cmd, JsonData query)
        {
            JsonData band = _band(session, (int)session.hero["id"]);
            JsonData ranks = Session.Get(band, "ranks") ?? _array();
            JsonData reply = Session.NewObject();
            if (band != null && cmd == "group.new_rank")
            {
                JsonData rank = Session.NewObject();
                rank["id"] = Session.NextId(ranks, "id");
                rank["name"] = Session.Get(query, "name") ?? "";
                rank["policy"] = _int(query, "policy", 0);
                ranks.Add(rank);
                band["ranks"] = ranks;
                reply["grId"] = band["id"];
                reply["rid"] = rank["id"];
                reply["name"] = rank["name"];
                session.Reply(cmd, reply);
                return;
            }
            JsonData asked = null;
            foreach (JsonData kept in ranks)
            {
                if ((int)kept["id"] == _int(query, "rank", 0))
                    asked = kept;
            }
            if (asked == null)
            {
                session.Fail(cmd, GROUP_MOD_FAILED, "No such rank.");
                return;
            }
            reply["rid"] = asked["id"];
            if (cmd == "group.chg_rank")
                reply["policy"] = asked["policy"] = _int(query, "policy", 0);
            else
            {
                // The members of a removed rank have none.
                ranks.Remove(asked);
                foreach (JsonData member in band["members"])
                {
                    if (_int(member, "rid", 0) == (int)asked["id"])
                        member["rid"] = 0;
                }
            }
            session.Reply(cmd, reply);
        }

        /// <summary>A post of the hero on the board of its band: a topic (bb_msg), an answer to the post asked (bb_c_msg), or the post asked deleted with its answers (bb_d_msg).</summary>
        private void _post(Session session, string cmd, JsonData query)
        {
            JsonData board = _board(session);
            int id = Session.NextId(board, "mid");
            for (int i = board.Count - 1; i >= 0; i--)
            {
                int deleted = cmd == "group.bb_d_msg" ? _int(query, "id", 0) : -1;
                if ((int)board[i]["mid"] == deleted || (int)board[i]["pid"] == deleted)
                    ((IList)board).RemoveAt(i);
            }
            JsonData reply = Session.NewObject();
            reply["pid"] = _int(query, "pid", 0);
            if (cmd != "group.bb_d_msg")
            {
                JsonData posted = Session.NewObject();
                posted["n"] = session.hero["name"];
                posted["c"] = session.hero["classID"];
                posted["l"] = session.KeptHeader["lvl"];
                posted["hid"] = session.hero["id"];
                posted["mid"] = id;
                posted["pid"] = reply["pid"];
                posted["tm"] = GameHandler.Now();
                posted["msg"] = Session.Get(query, "msg") ?? "";
                board.Add(posted);
            }
            session.Reply(cmd, reply);
        }

        /// <summary>The posts on the board of the band the hero is in: at first the reply file group.bb.json's, then as posted.</summary>
        private JsonData _board(Session session)
        {
            JsonData band = _band(session, (int)session.hero["id"]) ?? Session.NewObject();
            if (!band.ContainsKey("board"))
                band["board"] = _server.ReplyData("group.bb")["msgs"];
            return band["board"];
        }

        private static bool _answered(Session session, int requestId)
        {
            if (!session.hero.ContainsKey("band_answered"))
                return false;
            foreach (JsonData id in session.hero["band_answered"])
            {
                if ((int)id == requestId)
                    return true;
            }
            return false;
        }

        /// <summary>The band with the hero among its members (one the hero founded over the reply file's), or null.</summary>
        private JsonData _band(Session session, int heroId)
        {
            JsonData found = null;
            foreach (string id in Bands(session).Keys)
            {
                foreach (JsonData member in Bands(session)[id]["members"])
                {
                    if ((int)member["id"] == heroId)
                        found = Bands(session)[id];
                }
            }
            return found;
        }

        private JsonData _bandNamed(Session session, string name)
        {
            foreach (string id in Bands(session).Keys)
            {
                if (string.Equals((string)Bands(session)[id]["name"], name.Trim(), StringComparison.OrdinalIgnoreCase))
                    return Bands(session)[id];
            }
            return null;
        }

        /// <summary>The band's member of that id, or null.</summary>
        private static JsonData _member(JsonData band, int heroId)
        {
            foreach (JsonData member in band != null ? band["members"] : _array())
            {
                if ((int)member["id"] == heroId)
                    return member;
            }
            return null;
        }

        private JsonData _concert(int id)
        {
            foreach (JsonData concert in _server.ReplyData("concert.list")["concerts"])
            {
                if ((int)concert["id"] == id)
                    return concert;
            }
            return null;
        }

        private JsonData _clubs(Session session)
        {
            if (!session.hero.ContainsKey("club_cooldowns"))
                session.hero["club_cooldowns"] = _array();
            return session.hero["club_cooldowns"];
        }

        /// <summary>The header of the reply's hero change.</summary>
        private static JsonData _header(JsonData reply)
        {
            return reply["_n"][0]["header"];
        }

        private static bool _validName(string name)
        {
            return name != null && Regex.IsMatch(name.Trim(), @"^[\p{L}\p{N} _\-]{3,20}$");
        }

        private static int _int(JsonData data, string key, int def)
        {
            JsonData value = Session.Get(data, key);
            return value != null && value.IsInt ? (int)value : def;
        }

        private static JsonData _array()
        {
            JsonData list = new JsonData();
            list.SetJsonType(JsonType.Array);
            return list;
        }
    }
}
