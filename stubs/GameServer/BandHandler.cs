// Stands in for the game server's band (group), band club and concert queries that need more than a kept reply: the bands the session's hero sees (founded, joined, disbanded, handed over, left, ranks made, changed, removed and set, members removed, described and given an emblem, the board's posts) kept in the hero and sent at its login, the bands' rating, join requests, the war status and a war declared by the hero's band on the band asked, on its course at the stand-in's clock (preparation, war, its end with its result, the rest after it) with its fights, boosts and supports, the band's immunity hours, the rest shortened for rubies, the war coins for sale and a share's token, the clubs unlocked and played, the band's flag on a region and its places bought, and the concerts the hero signed up for.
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
        public const int GROUP_NOT_ENOUGH_STARS = 929;
        public const int GROUP_NOT_ENOUGH_REALS = 931;
        public const int CONCERT_NO_CONCERT = 1004;
        public const int CONCERT_HERO_HAS_NO_TICKETS = 1006;
        public const int GROUP_CLUB_NOT_ENOUGH_WAR_COINS = 3001;
        public const int GROUP_CLUB_NOT_ENOUGH_REALS = 3002;
        /// <summary>Seconds a club session lasts here, so that its reward can be taken in a short run.</summary>
        private const int CLUB_SESSION = 2;
        /// <summary>Seconds from a war status answer to the next change of the band's war schedule.</summary>
        private const int WAR_STATUS_PERIOD = 3600;

        /// <summary>Seconds between the map's changes of hands (GameHandler's), when a band's flag on a region ends.</summary>
        private const int REGION_PERIOD = 3600;
        /// <summary>Places an extension adds to a band (GroupTabManageWidget's question: five above szm).</summary>
        private const int EXTEND_PLACES = 5;
        /// <summary>Stars the founding of a band costs (GroupCreationForm's price).</summary>
        private const int CREATE_COST = 600;
        /// <summary>Rubies a new emblem of the band costs (GroupCreationForm's MODIFY_EMBLEM_REALS_COST).</summary>
        private const int MODIFY_EMBLEM_PRICE = 20;
        /// <summary>A war's and a band's war states (WarInfoData's): preparation, war, the rest after it, finished.</summary>
        private const int WAR_PREPARE = 2;
        private const int WAR_ACTIVE = 3;
        private const int WAR_REST = 4;
        private const int WAR_FINISHED = 6;
        /// <summary>Rubies a payment into the band's rest balance is (WarStatusWidget's RAGE_COST), and the balance that ends the rest (its WAR_COOLDOWN).</summary>
        private const int RAGE_COST = 10;
        private const int WAR_COOLDOWN = 300;
        /// <summary>Rubies a change of the band's immunity hours costs after the free one (WarImmunityForm's).</summary>
        private const int IMMUNITY_PRICE = 99;
        /// <summary>The time (unix ms) from which a change of the immunity hours would be free again: none after the free one.</summary>
        private const long IMMUNITY_NEVER_FREE = 253402300799000L;
        private const int UPDATE_NOT_ENOUGH_STARS = 806;
        private const int WAR_ERROR = 2900;
        private const int WAR_NOT_IN_COOLDOWN = 2912;
        private const int WAR_NOT_ENOUGH_COINS_FOR_SALE = 2917;
        private const int WAR_NOT_ENOUGH_REALS = 2919;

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
                case "group.modify":
                    _modify(session, query);
                    break;
                case "group.remove":
                    // The member asked leaves the band the hero leads; a hero not in it is refused.
                    JsonData removing = _band(session, (int)session.hero["id"]);
                    JsonData removed = _member(removing, _int(query, "id", 0));
                    if (removed == null)
                    {
                        session.Fail(cmd, GROUP_NO_MEMBER, "No such member.");
                        break;
                    }
                    ((IList)removing["members"]).Remove(removed);
                    removing["sz"] = removing["members"].Count;
                    JsonData dropped = Session.NewObject();
                    dropped["grId"] = removing["id"];
                    dropped["hid"] = removed["id"];
                    session.Reply(cmd, dropped);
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
                case "war.check":
                    // The sides of the war the hero's band would declare on the band asked, as war.start names them.
                    JsonData checkedWar = _server.ReplyData(cmd);
                    _side(checkedWar, "at", "attackers", _band(session, (int)session.hero["id"]));
                    _side(checkedWar, "df", "defenders", Session.Get(Bands(session), _int(query, "groupId", 0).ToString()));
                    session.Reply(cmd, checkedWar);
                    break;
                case "war.start":
                    // The war the hero's band declares on the band asked (the sides and their members as the
                    // bands are kept) starts when its preparation is over and lasts as long as the reply file's;
                    // the band keeps it in its preparation (war status 2), the hero the war on its course (WarCourse).
                    JsonData war = _server.ReplyData(cmd);
                    int length = (int)war["end"] - (int)war["start"];
                    war["start"] = (int)(GameHandler.Now() / 1000) + WAR_STATUS_PERIOD;
                    war["end"] = (int)war["start"] + length;
                    JsonData declaring = _band(session, (int)session.hero["id"]);
                    _side(war, "at", "attackers", declaring);
                    _side(war, "df", "defenders", Session.Get(Bands(session), _int(query, "groupId", 0).ToString()));
                    if (declaring != null)
                    {
                        declaring["wid"] = war["id"];
                        declaring["wgid"] = war["df"]["id"];
                        declaring["wst"] = 2;
                        declaring["wtm"] = war["start"];
                        session.hero["war"] = _copy(war);
                    }
                    session.Reply(cmd, war);
                    break;
                case "group.wst":
                    // The band the hero is in keeps its war status until the next change of the schedule.
                    JsonData warSteps = WarCourse(session);
                    JsonData own = _band(session, (int)session.hero["id"]);
                    JsonData status = Session.NewObject();
                    status["wst"] = own != null && own.ContainsKey("wst") ? own["wst"] : 1;
                    status["wtm"] = _int(own, "wid", 0) != 0 ? own["wtm"] : (int)(GameHandler.Now() / 1000) + WAR_STATUS_PERIOD;
                    session.Reply(cmd, _steps(status, warSteps));
                    break;
                case "war.info":
                    // The war the hero's band keeps, on its course; another the reply file's.
                    JsonData infoSteps = WarCourse(session);
                    JsonData keptWar = Session.Get(session.hero, "war");
                    bool ours = keptWar != null && (int)keptWar["id"] == _int(query, "warId", 0);
                    session.Reply(cmd, _steps(ours ? _copy(keptWar) : _server.ReplyData(cmd), infoSteps));
                    break;
                case "war.buy":
                case "war.buyMember":
                    _warBuy(session, cmd, query);
                    break;
                case "war.immunity":
                    _immunity(session, query);
                    break;
                case "war.coolpay":
                case "war.cooldown":
                    _rest(session, cmd);
                    break;
                case "war.buyCoins":
                    _buyCoins(session, _int(query, "coins", 0));
                    break;
                case "get.produce_token":
                    // The share of a won war or a concert's result: a token as a club's reward makes one, with the share's reward.
                    session.Reply(cmd, _shareToken());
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
                    // (a new id) pays what a share pays, its reward's fields on the token itself (inline, as the client reads them).
                    JsonData reward = _server.ReplyData(cmd);
                    reward["_n"][1]["tid"] = Guid.NewGuid().ToString("N");
                    JsonData share = _server.ReplyData("get.share_reward");
                    foreach (string key in share.Keys)
                        reward["_n"][1][key] = share[key];
                    reward["clubId"] = session.hero.ContainsKey("clubId") ? session.hero["clubId"] : 0;
                    JsonData before = session.KeptHeader;
                    _header(reward)["money"] = (int)before["money"] + (int)reward["money"];
                    session.hero["clubId"] = 0;
                    session.Reply(cmd, _heroChanges(session, reward));
                    break;
                case "group.attackMap":
                    // The band's flag on the region asked, kept on the band until the map's next change of hands (the full hour, as map.map's "tm").
                    JsonData flagged = _band(session, (int)session.hero["id"]);
                    if (flagged == null)
                    {
                        session.Fail(cmd, GROUP_NO_MEMBER, "No band.");
                        break;
                    }
                    flagged["mapid"] = _int(query, "rid", 0);
                    flagged["mapls"] = (int)(GameHandler.Now() / 1000 / REGION_PERIOD + 1) * REGION_PERIOD;
                    // The band's flag change (ChangedHandler's "grFlag").
                    JsonData put = Session.NewObject();
                    put["type"] = "grFlag";
                    put["mapid"] = flagged["mapid"];
                    put["mapls"] = flagged["mapls"];
                    JsonData flag = _copy(put);
                    flag["_t"] = 14;
                    put["_n"] = _array();
                    put["_n"].Add(flag);
                    session.Reply(cmd, put);
                    break;
                case "group.extend":
                    // The band the hero leads gets EXTEND_PLACES more places for its price (its stars or rubies), which stays the next one:
                    // the hero's payment and the band's extension change.
                    JsonData extended = _band(session, (int)session.hero["id"]);
                    if (extended == null || _int(extended, "ldrId", 0) != (int)session.hero["id"])
                    {
                        session.Fail(cmd, GROUP_NO_MEMBER, "No band led.");
                        break;
                    }
                    JsonData more = Session.NewObject();
                    more["type"] = "groupExt";
                    more["stars"] = _int(extended, "stars", 0);
                    more["reals"] = _int(extended, "reals", 0);
                    more["sz"] = (int)extended["szm"] + EXTEND_PLACES;
                    // The band's extension change (ChangedHandler's "groupExt"), after the hero's.
                    JsonData grown = _copy(more);
                    grown["_t"] = 13;
                    if (!_pay(session, cmd, more, ("stars", (int)more["stars"], GROUP_NOT_ENOUGH_STARS), ("reals", (int)more["reals"], GROUP_NOT_ENOUGH_REALS)))
                        break;
                    extended["szm"] = more["sz"];
                    more["_n"].Add(grown);
                    session.Reply(cmd, more);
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
            band["answered"] = Session.Get(band, "answered") ?? _array();
            band["answered"].Add(requestId);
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

        /// <summary>
        /// The band's description kept as sent, and its emblem when one is sent (fr, bg, color1, color2 not -1)
        /// for MODIFY_EMBLEM_PRICE rubies, too few refused. The client takes the price it is answered ("reals")
        /// itself, so the kept header follows without a hero change.
        /// </summary>
        private void _modify(Session session, JsonData query)
        {
            JsonData band = _band(session, (int)session.hero["id"]);
            if (band == null)
            {
                session.Fail("group.modify", GROUP_MOD_FAILED, "No band.");
                return;
            }
            JsonData header = session.KeptHeader;
            bool emblem = _int(query, "fr", -1) != -1;
            if (emblem && (int)header["reals"] < MODIFY_EMBLEM_PRICE)
            {
                session.Fail("group.modify", GROUP_NOT_ENOUGH_REALS, "Not enough reals.");
                return;
            }
            if (Session.Get(query, "desc") != null)
                band["desc"] = query["desc"];
            JsonData modified = Session.NewObject();
            modified["reals"] = 0;
            if (emblem)
            {
                band["emblem"]["fr"] = _int(query, "fr", 0);
                band["emblem"]["bg"] = _int(query, "bg", 0);
                band["emblem"]["frc"] = _int(query, "color1", 0);
                band["emblem"]["bgc"] = _int(query, "color2", 0);
                header["reals"] = (int)header["reals"] - MODIFY_EMBLEM_PRICE;
                session.hero["header"] = header;
                modified["reals"] = MODIFY_EMBLEM_PRICE;
            }
            session.Reply("group.modify", modified);
        }

        /// <summary>The kept band of that id as group.info answers it (an empty object for none), a copy.</summary>
        public JsonData Info(Session session, string groupId)
        {
            // Copied through a writer: ToJson() keeps the text of its first call on the outer object,
            // which members and ranks changed since would not be in.
            JsonData groups = _copy(Bands(session));
            JsonData band = groups.ContainsKey(groupId) ? groups[groupId] : Session.NewObject();
            // The band's daily war immunity (an hour's window), until the band chooses its hours, starts twelve
            // hours after the asking hour.
            if (band.ContainsKey("id") && !band.ContainsKey("wimmst"))
            {
                band["wimmst"] = GameHandler.Now() + 12 * 3600000L;
                band["wimmend"] = GameHandler.Now() + 13 * 3600000L;
            }
            return band;
        }

        /// <summary>The hero's band (its header's) and the war the band keeps, as group.info and war.info answer them, on get.hero's reply.</summary>
        public void Login(Session session, JsonData reply)
        {
            int id = _int(session.KeptHeader, "grId", 0);
            JsonData band = Session.Get(Bands(session), id.ToString());
            if (id == 0 || band == null)
                return;
            // The login's block names the band's id beside it (grId), which the client takes for the hero's band.
            reply["group"] = Info(session, id.ToString());
            reply["group"]["grId"] = id;
            JsonData war = Session.Get(session.hero, "war");
            if (war != null && _int(band, "wid", 0) == (int)war["id"])
                reply["war"] = _copy(war);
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

        /// <summary>Whether the band the hero leads answered the request: each band gets the kept requests, and answers each once.</summary>
        private bool _answered(Session session, int requestId)
        {
            foreach (JsonData id in Session.Get(_band(session, (int)session.hero["id"]), "answered") ?? _array())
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

        /// <summary>
        /// The war of the hero's band on its course at the stand-in's clock, from the step it was kept at:
        /// active once its start passes (gw_active), finished at its end (_finish), and the band free for
        /// war again once its rest is over. The changes of the steps taken, for an answer's "_n".
        /// </summary>
        public JsonData WarCourse(Session session)
        {
            JsonData steps = _array();
            JsonData band = _band(session, (int)session.hero["id"]);
            JsonData war = Session.Get(session.hero, "war");
            if (band == null || war == null || _int(band, "wid", 0) != (int)war["id"])
                return steps;
            int now = (int)(GameHandler.Now() / 1000);
            if ((int)war["st"] == WAR_PREPARE && now >= (int)war["start"])
            {
                war["st"] = WAR_ACTIVE;
                band["wst"] = WAR_ACTIVE;
                band["wtm"] = (int)war["end"];
                steps.Add(JsonMapper.ToObject("{\"_t\":37,\"type\":\"gw_active\"}"));
            }
            if ((int)war["st"] == WAR_ACTIVE && now >= (int)war["end"])
                steps.Add(_finish(session, band, war));
            if (_int(band, "wst", 1) == WAR_REST && now >= (int)band["wtm"])
            {
                band["wst"] = 1;
                foreach (string key in new[] { "wid", "wgid", "wtm", "watm", "wdtm" })
                    band[key] = 0;
            }
            return steps;
        }

        /// <summary>
        /// A hero's fight against a member of the other side in the war of the hero's band counts for the
        /// war while it is on: the loser loses a coin, the winner takes it (loot), and a coin of the loser's
        /// side goes to the winner's. The fight's reply gets the war's steps and its change (gw_fight) with
        /// both sides' coins.
        /// </summary>
        public void WarFight(Session session, int target, bool won, JsonData reply)
        {
            JsonData steps = WarCourse(session);
            JsonData band = _band(session, (int)session.hero["id"]);
            JsonData war = Session.Get(session.hero, "war");
            bool attacker = war != null && band != null && (int)war["at"]["id"] == (int)band["id"];
            JsonData hero = war != null ? _fighter(war[attacker ? "attackers" : "defenders"], (int)session.hero["id"]) : null;
            JsonData enemy = war != null ? _fighter(war[attacker ? "defenders" : "attackers"], target) : null;
            if (hero != null && enemy != null && (int)war["st"] == WAR_ACTIVE && _int(band, "wid", 0) == (int)war["id"])
            {
                JsonData winner = won ? hero : enemy, loser = won ? enemy : hero;
                winner["loot"] = (int)winner["loot"] + 1;
                loser["lost"] = (int)loser["lost"] + 1;
                JsonData gaining = war[won == attacker ? "at" : "df"], losing = war[won == attacker ? "df" : "at"];
                gaining["coins"] = (int)gaining["coins"] + 1;
                losing["coins"] = Math.Max(0, (int)losing["coins"] - 1);
                JsonData fight = JsonMapper.ToObject("{\"_t\":16,\"type\":\"gw_fight\"}");
                fight["at"] = _copy(hero);
                fight["df"] = _copy(enemy);
                fight["atc"] = (int)war["at"]["coins"];
                fight["dfc"] = (int)war["df"]["coins"];
                fight["win"] = won;
                fight["bid"] = Session.Get(reply, "bid") ?? 0;
                steps.Add(fight);
            }
            foreach (JsonData step in steps)
                reply["_n"].Add(step);
        }

        /// <summary>
        /// The war at its end: the side with more coins wins, the defender on a tie. The hero gets the coins it
        /// took (its loot, up to its side's number of members) and, a winner, the war's bonus (bn) and a share
        /// of the win (the client adds the coins from the finish, gw_finish, and the hero keeps them); the coins
        /// its side did not win are for sale, a ruby a coin, while the band rests after the war, as long as it
        /// prepared it.
        /// </summary>
        private JsonData _finish(Session session, JsonData band, JsonData war)
        {
            bool attacker = (int)war["at"]["id"] == (int)band["id"];
            JsonData ours = war[attacker ? "at" : "df"], theirs = war[attacker ? "df" : "at"];
            bool won = (int)ours["coins"] > (int)theirs["coins"] || (int)ours["coins"] == (int)theirs["coins"] && !attacker;
            int rest = (int)war["end"] + WAR_STATUS_PERIOD;
            war["st"] = WAR_FINISHED;
            war["rs"] = won == attacker ? 1 : -1;
            war["coinsfs"] = (int)ours["coinsMax"] - (int)ours["coins"];
            war["cfstm"] = rest;
            band["wst"] = WAR_REST;
            band["wcld"] = 0;
            foreach (string key in new[] { "wtm", "watm", "wdtm" })
                band[key] = rest;
            JsonData fought = Session.NewObject();
            fought["id"] = (int)war["id"];
            fought["tm"] = (int)war["start"];
            fought["atid"] = (int)war["at"]["id"];
            fought["dfid"] = (int)war["df"]["id"];
            fought["atn"] = (string)war["at"]["n"];
            fought["dfn"] = (string)war["df"]["n"];
            fought["rs"] = (int)war["rs"];
            band["whst"] = Session.Get(band, "whst") ?? _array();
            band["whst"].Add(fought);
            JsonData members = war[attacker ? "attackers" : "defenders"];
            int loot = Math.Min(_int(_fighter(members, (int)session.hero["id"]), "loot", 0), members.Count);
            JsonData finish = JsonMapper.ToObject("{\"_t\":20,\"type\":\"gw_finish\",\"money\":0,\"hbcoins\":0,\"sht\":\"\"}");
            finish["gr"] = _copy(ours);
            finish["wgr"] = _copy(theirs);
            finish["win"] = won;
            finish["gbcoins"] = won ? (int)war["bn"] : 0;
            finish["coins"] = loot + (int)finish["gbcoins"];
            finish["wtm"] = rest;
            finish["wst"] = WAR_REST;
            finish["coinsfs"] = (int)war["coinsfs"];
            finish["cfstm"] = rest;
            if (won)
            {
                finish["sht"] = Guid.NewGuid().ToString("N");
                finish["shr"] = _server.ReplyData("get.share_reward");
            }
            JsonData paid = Session.NewObject();
            paid["_n"] = _array();
            paid["_n"].Add(_headerChange("wcoins", (int)session.KeptHeader["wcoins"] + (int)finish["coins"]));
            _heroChanges(session, paid);
            return finish;
        }

        /// <summary>
        /// The war's side ("at", "df") and its members ("attackers", "defenders") as the band is kept: its
        /// id, name and emblem, each member as the reply file's first with the member's id, name, style, sex
        /// and level. Without a band the reply file's stay.
        /// </summary>
        private static void _side(JsonData war, string side, string members, JsonData band)
        {
            if (band == null)
                return;
            war[side]["id"] = (int)band["id"];
            war[side]["n"] = (string)band["name"];
            war[side]["em"] = _copy(band["emblem"]);
            if (!war.ContainsKey(members))
                return;
            JsonData fighters = _array();
            foreach (JsonData member in band["members"])
            {
                JsonData fighter = _copy(war[members][0]);
                fighter["id"] = (int)member["id"];
                fighter["name"] = (string)member["n"];
                fighter["classID"] = (int)member["c"];
                fighter["sex"] = (int)member["sex"];
                fighter["lvl"] = (int)member["l"];
                fighters.Add(fighter);
            }
            war[members] = fighters;
        }

        /// <summary>
        /// A war buff of items.xml bought for its stars in the war of the hero's band while it is on: the
        /// hero's own (war.buy, the item asked: war_attack or war_defend) or a member's support (war.buyMember:
        /// war_defend for the member asked). It lasts the item's duration: the member's bonus time in the war
        /// (gw_buy), and the hero's own as its buff.
        /// </summary>
        private void _warBuy(Session session, string cmd, JsonData query)
        {
            bool support = cmd == "war.buyMember";
            XElement item = support ? _server.Prototypes("items").Elements().FirstOrDefault(proto => (string)proto.Attribute("shortName") == "war_defend") : _server.Prototype("items", _int(query, "item", 0));
            JsonData band = _band(session, (int)session.hero["id"]);
            JsonData war = Session.Get(session.hero, "war");
            bool attacker = war != null && band != null && (int)war["at"]["id"] == (int)band["id"];
            JsonData member = war != null && (int)war["st"] == WAR_ACTIVE ? _fighter(war[attacker ? "attackers" : "defenders"], support ? _int(query, "t", 0) : (int)session.hero["id"]) : null;
            if (item == null || member == null)
            {
                session.Fail(cmd, WAR_ERROR, "No such buff or war member.");
                return;
            }
            string bonus = (string)item.Attribute("shortName") == "war_attack" ? "abtm" : "dbtm";
            long end = GameHandler.Now() + 1000L * ((int?)item.Attribute("duration") ?? 0);
            JsonData bought = Session.NewObject();
            JsonData buffs = _array();
            foreach (JsonData kept in Session.Get(session.hero, "war_buffs") ?? _array())
            {
                if ((int)kept["tm"] > GameHandler.Now() / 1000 && (support || (int)kept["protoId"] != (int)item.Attribute("id")))
                    buffs.Add(kept);
            }
            if (!support)
            {
                JsonData buff = Session.NewObject();
                buff["protoId"] = (int)item.Attribute("id");
                buff["tm"] = (int)(end / 1000);
                buffs.Add(buff);
                // The hero change names the hero's buffs (ChangedData.BUFFS_CHANGED) beside its header.
                JsonData change = _headerChange("stars", 0);
                change["flags"] = 17;
                change["buff"] = Session.NewObject();
                change["buff"]["buffs"] = _copy(buffs);
                bought["_n"] = _array();
                bought["_n"].Add(change);
            }
            if (!_pay(session, cmd, bought, ("stars", (int?)item.Attribute("stars") ?? 0, UPDATE_NOT_ENOUGH_STARS)))
                return;
            session.hero["war_buffs"] = buffs;
            member[bonus] = end;
            JsonData buy = JsonMapper.ToObject("{\"_t\":22,\"type\":\"gw_buy\"}");
            foreach (string key in new[] { "id", "atm", "dtm", "abtm", "dbtm" })
                buy[key] = member[key];
            buy["buff"] = (int)item.Attribute("id");
            buy["buyerId"] = (int)session.hero["id"];
            bought["_n"].Add(buy);
            session.Reply(cmd, bought);
        }

        /// <summary>
        /// The band's daily immunity at the hours asked (the asker's, "hst" to "hend", in its time zone "tmz"),
        /// from today on: the first choice free, each one after for IMMUNITY_PRICE rubies. group.info answers
        /// the hours kept from then on.
        /// </summary>
        private void _immunity(Session session, JsonData query)
        {
            JsonData band = _band(session, (int)session.hero["id"]);
            JsonData immunity = Session.NewObject();
            if (band == null)
            {
                session.Fail("war.immunity", WAR_ERROR, "No band.");
                return;
            }
            if (band.ContainsKey("wimmfree") && !_pay(session, "war.immunity", immunity, ("reals", IMMUNITY_PRICE, WAR_NOT_ENOUGH_REALS)))
                return;
            int start = _int(query, "hst", 0);
            long from = GameHandler.Now() / 86400000L * 86400000L + ((start - _int(query, "tmz", 0)) % 24 + 24) % 24 * 3600000L;
            long[] times = { from, from + ((_int(query, "hend", 0) - start) % 24 + 24) % 24 * 3600000L, 0, IMMUNITY_NEVER_FREE };
            string[] keys = { "wimmst", "wimmend", "wimmnext", "wimmfree" };
            for (int i = 0; i < keys.Length; i++)
            {
                immunity[keys[i]] = times[i];
                band[keys[i]] = times[i];
            }
            session.Reply("war.immunity", immunity);
        }

        /// <summary>
        /// The band's rest after its war: war.coolpay puts RAGE_COST of the hero's rubies into the band's
        /// balance and shortens the rest by that part of WAR_COOLDOWN; war.cooldown, once the balance is full,
        /// ends the rest now and empties it. Both answer the balance and the rest's end (also as gw_cooldown).
        /// </summary>
        private void _rest(Session session, string cmd)
        {
            JsonData band = _band(session, (int)session.hero["id"]);
            bool pay = cmd == "war.coolpay";
            int balance = _int(band, "wcld", 0);
            if (_int(band, "wst", 1) != WAR_REST || pay == balance >= WAR_COOLDOWN)
            {
                session.Fail(cmd, WAR_NOT_IN_COOLDOWN, "The band does not rest, or its balance is not for this.");
                return;
            }
            JsonData rest = Session.NewObject();
            rest["_n"] = _array();
            if (pay && !_pay(session, cmd, rest, ("reals", RAGE_COST, WAR_NOT_ENOUGH_REALS)))
                return;
            int end = pay ? (int)band["wtm"] - WAR_STATUS_PERIOD * RAGE_COST / WAR_COOLDOWN : (int)(GameHandler.Now() / 1000);
            band["wcld"] = pay ? balance + RAGE_COST : 0;
            foreach (string key in new[] { "wtm", "watm", "wdtm" })
                band[key] = end;
            JsonData cooled = JsonMapper.ToObject("{\"_t\":19,\"type\":\"gw_cooldown\"}");
            foreach (JsonData answer in new[] { cooled, rest })
            {
                answer["grReals"] = (int)band["wcld"];
                answer["tm"] = end;
            }
            rest["memReals"] = (int)session.KeptHeader["reals"];
            rest["_n"].Add(cooled);
            session.Reply(cmd, rest);
        }

        /// <summary>The war coins asked of those the hero's last war left for sale, a ruby a coin, until the sale's end.</summary>
        private void _buyCoins(Session session, int coins)
        {
            JsonData war = Session.Get(session.hero, "war");
            int left = war != null && war.ContainsKey("coinsfs") && GameHandler.Now() / 1000 < (int)war["cfstm"] ? (int)war["coinsfs"] : 0;
            if (coins <= 0 || coins > left)
            {
                session.Fail("war.buyCoins", WAR_NOT_ENOUGH_COINS_FOR_SALE, "Not so many war coins for sale.");
                return;
            }
            JsonData bought = Session.NewObject();
            bought["_n"] = _array();
            bought["_n"].Add(_headerChange("wcoins", (int)session.KeptHeader["wcoins"] + coins));
            if (!_pay(session, "war.buyCoins", bought, ("reals", coins, WAR_NOT_ENOUGH_REALS)))
                return;
            war["coinsfs"] = left - coins;
            bought["coinsfs"] = left - coins;
            bought["cfstm"] = (int)war["cfstm"];
            session.Reply("war.buyCoins", bought);
        }

        /// <summary>A sharing token of a new id, as gclub.reward makes one, with the share's reward (get.share_reward.json's) on it, as the client reads it.</summary>
        private JsonData _shareToken()
        {
            JsonData token = _server.ReplyData("get.share_reward");
            token["_t"] = 5;
            token["type"] = "stoken";
            token["tid"] = Guid.NewGuid().ToString("N");
            token["stt"] = "share";
            token["stv"] = 0;
            return token;
        }

        /// <summary>The fighter of that id among a war's side's members, or null.</summary>
        private static JsonData _fighter(JsonData fighters, int heroId)
        {
            foreach (JsonData fighter in fighters)
            {
                if ((int)fighter["id"] == heroId)
                    return fighter;
            }
            return null;
        }

        /// <summary>The reply with the war's steps (WarCourse) as its changes.</summary>
        private static JsonData _steps(JsonData reply, JsonData steps)
        {
            if (steps.Count > 0)
                reply["_n"] = steps;
            return reply;
        }

        /// <summary>A hero change of one header value.</summary>
        private static JsonData _headerChange(string key, int value)
        {
            JsonData change = JsonMapper.ToObject("{\"_t\":1,\"type\":\"hero\",\"flags\":1,\"header\":{}}");
            change["header"][key] = value;
            return change;
        }

        /// <summary>A copy of the data, through a writer: ToJson() would keep the text of its first call on the data.</summary>
        private static JsonData _copy(JsonData data)
        {
            JsonWriter writer = new JsonWriter();
            data.ToJson(writer);
            return JsonMapper.ToObject(writer.ToString());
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
