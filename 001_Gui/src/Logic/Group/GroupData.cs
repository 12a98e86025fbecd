/*
 * Client-side model of a group: bound profile fields, member, rank and title lists, and war,
 * region-flag and immunity state. Custom parsing sends ranks and titles to their own builders,
 * ignores members in a profile payload, and sorts war history newest first. parseMembers merges a
 * server member list into the existing one, drops members absent from it, and stamps the time that
 * needRequestMembers checks against its timeout; ranks keep a separate timestamp set through
 * updateRanksRequestTime. Rank edits push policy changes down to the affected members and call
 * notify on the group, the rank and those members. Leadership and membership checks compare
 * against GameData.hero.
 */
using System.Collections.Generic;
using System.Linq;
using Logic.ProtocolModels;

namespace Logic.Group
{
    public class GroupData : AbstractData
    {
        /// <summary>
        /// Result codes returned by checkJoin.
        /// </summary>
        public const int JOIN_REQ_OK = 0;
        public const int JOIN_REQ_CLASS = 1;
        public const int JOIN_REQ_GROUP = 2;
        public const int JOIN_REQ_UNKNOWN = 3;

        public const int EXTEND_STEP = 5;

        /// <summary>
        /// Sent as the request field of the get.gonst query built by requestOnlineStatuses.
        /// </summary>
        public const string GROUP_MEMBERS_REQ = "gmr";
        /// <summary>
        /// Both timeouts are added to timestamps from LogicSession.DateTimeToUnixTime and compared
        /// in those same units.
        /// </summary>
        private const int MEMBERS_REQUEST_TIMEOUT = 60 * 1000;
        private const int RANK_REQUEST_TIMEOUT = 60 * 1000;

        public const int WAR_RAGE_REAL_MAX = 300;
        public const int WAR_RAGE_REAL_PRICE = 10;

        [PropertyBinder]
        public int id;

        [PropertyBinder]
        public string name;

        [PropertyBinder]
        public int fame;

        [PropertyBinder]
        public int rate;

        [PropertyBinder]
        public int ctm; //  - время создания группы (unix, UTC)

        [PropertyBinder]
        public int cc;

        [PropertyBinder]
        public int sz; // размер группы

        [PropertyBinder]
        public int szm; // макс. размер группы

        [PropertyBinder]
        public int ldrId; // лидер id

        [PropertyBinder]
        public string ldr; // лидер name

        [PropertyBinder]
        public int classID;

        [PropertyBinder]
        public int stars;

        [PropertyBinder]
        public int reals;

        [PropertyBinder]
        public string web; // Вэб

        [PropertyBinder]
        public string desc; // Описание

        [PropertyBinder]
        public string slogan; // Слоган

        /// <summary>
        /// These stay null until parsed. needRequestMembers and needRequestRanks treat null as
        /// never loaded, and most helpers return early on it.
        /// </summary>
        public List<GroupMemberData> members = null;
        public List<GroupRankData> ranks = null;
        public List<GroupTitleData> titles = null;

        [PropertyBinder]
        public int rid; // ранг текущего чела

        [PropertyBinder]
        public int tid; // звание текущего чела

        [PropertyBinder]
        public int mer;

        [PropertyBinder]
        public int mapid; // регион
        [PropertyBinder]
        public int mapls; // окончание влияния рег-на

        [PropertyBinder]
        public int elo;

        [PropertyBinder]
        public int wins;

        [PropertyBinder]
        public int loses;

        [PropertyBinder]
        public int wid; // id текущей войны

        [PropertyBinder]
        public int wgid;

        [PropertyBinder]
        public int wst; // состояние текущей войны

        [PropertyBinder]
        public int wtm;

        [PropertyBinder]
        public int wcld;

        [PropertyBinder]
        public int watm;

        [PropertyBinder]
        public int wdtm;

        [PropertyBinder]
        public int warrt;

        [PropertyBinder]
        public long wimmst;

        [PropertyBinder]
        public long wimmend;

        [PropertyBinder]
        public long wimmnext;

        [PropertyBinder]
        public long wimmfree;

        public List<ShortWarInfoData> warHistory;

        /// <summary>
        /// Starts as GroupPolicy(-1). It is reinitialised from the policy field during parsing,
        /// with 0 by clear, and by changeRank when the hero's own rank is edited.
        /// </summary>
        public GroupPolicy policy = new GroupPolicy(-1);

        [PropertyBinder]
        public int msgtm;

        /// <summary>
        /// Zero means no request yet, so the next needRequest check passes as soon as the current
        /// time is past the timeout.
        /// </summary>
        private long lastMemberRequestTime = 0;
        private long lastRankRequestTime = 0;

        public GroupData() { }

        /// <summary>
        /// Returns true for fields it consumes or deliberately drops. A null desc does not
        /// overwrite a nonempty one, mapb is ignored, and members from a profile payload are
        /// ignored so that only parseMembers fills that list.
        /// </summary>
        protected override bool _parseElement(string fieldName, object fieldValue)
        {
            if (fieldName == "desc" && !string.IsNullOrEmpty(desc) && fieldValue == null)
            {
                return true;
            }
            if (fieldName == "mapb")
            {
                return true;
            }
            if (fieldName == "ranks")
            {
                parseRanks(fieldValue as List<GroupRankProtocolModel>, false);
                return true;
            }
            if (fieldName == "titles")
            {
                parseTitles(fieldValue as List<GroupTitleProtocolModel>);
                return true;
            }
            if (fieldName == "members")
            {
                // Not allowed to add members from profile
                return true;
            }
            // Entries missing either side's name are skipped. The history list is rebuilt on every
            // parse and then sorted newest first by tm.
            if (fieldName == "whst" && fieldValue is List<WarShortInfoProtocolModel>)
            {
                List<WarShortInfoProtocolModel> jArray = fieldValue as List<WarShortInfoProtocolModel>;
                warHistory = new List<ShortWarInfoData>(jArray.Count);
                for (int i = 0; i < jArray.Count; ++i)
                {
                    WarShortInfoProtocolModel hashTable = jArray[i];
                    if (hashTable != null && !string.IsNullOrEmpty(hashTable.attackerName) && !string.IsNullOrEmpty(hashTable.defenderName))
                    {
                        ShortWarInfoData hist = new ShortWarInfoData();
                        hist.parse(hashTable, false);
                        warHistory.Add(hist);
                    }
                }

                warHistory.Sort(new System.Comparison<ShortWarInfoData>(sortWarHistComparer));
                return true;
            }
            if (fieldName == "policy")
            {
                // The value must arrive boxed as a short, since the cast unboxes it directly.
                policy.init((short)fieldValue, false);
                return true;
            }

            return base._parseElement(fieldName, fieldValue);
        }

        /// <summary>
        /// Copies only id, name, web and desc, leaving every other field as it was.
        /// </summary>
        public void copyForModify(GroupData group)
        {
            id = group.id;
            name = group.name;
            web = group.web;
            desc = group.desc;
        }

        public string creationTime()
        {
            // ctm is multiplied by 1000 in long arithmetic before conversion, avoiding int
            // overflow.
            return Common.TextHelper.formatDate(LogicSession.UnixTimeToDateTime(ctm * 1000L), "DD.MM.YYYY");
        }

        /// <summary>
        /// Resets profile fields, the member and rank lists, both request timestamps and the region
        /// flag, and sets policy to 0. Titles, slogan, tid and the war fields keep their values.
        /// </summary>
        public void clear()
        {
            id = 0;
            name = "";
            fame = 0;
            rate = 0;
            cc = 0;
            sz = 0;
            szm = 0;
            ldrId = 0;
            ldr = "";
            classID = 0;
            ctm = 0;
            web = "";
            desc = "";
            members = null;
            ranks = null;
            rid = 0;
            policy.init(0, false);

            lastMemberRequestTime = 0;
            lastRankRequestTime = 0;

            stars = 0;
            reals = 0;

            mapid = 0;
            mapls = 0;
        }

        // can we request ranks now?
        public bool needRequestRanks()
        {
            long tm = (long)LogicSession.DateTimeToUnixTime(GameCore.LogicSession.serverTime);
            // Equality counts as elapsed here, while needRequestMembers uses a strict comparison
            // and needs the timeout to be exceeded.
            return ranks == null || lastRankRequestTime + RANK_REQUEST_TIMEOUT <= tm;
        }

        // can we request group members now?
        public bool needRequestMembers()
        {
            long tm = (long)LogicSession.DateTimeToUnixTime(GameCore.LogicSession.serverTime);
            return members == null || lastMemberRequestTime + MEMBERS_REQUEST_TIMEOUT < tm;
        }

        public void updateRanksRequestTime()
        {
            lastRankRequestTime = (long)LogicSession.DateTimeToUnixTime(GameCore.LogicSession.serverTime);
        }

        public void updateMembersRequestTime()
        {
            lastMemberRequestTime = (long)LogicSession.DateTimeToUnixTime(GameCore.LogicSession.serverTime);
        }

        /// <summary>
        /// Zeroing the timestamp makes needRequestMembers pass on its next call.
        /// </summary>
        public void resetMembersRequestTime()
        {
            lastMemberRequestTime = 0;
        }

        public bool isLeader()
        {
            return GameData.hero.id == ldrId;
        }

        public bool isYours()
        {
            return id != 0 && GameData.hero.grId == id;
        }

        public bool isInited()
        {
            return id > 0 && !string.IsNullOrEmpty(name);
        }

        public bool isExtendable()
        {
            // Only the hero's own group with a positive stars or reals value can be extended.
            return isYours() && (stars > 0 || reals > 0);
        }

        public string getExtendCost(bool big = false)
        {
            // Reals take precedence: when reals is positive the cost shows reals with a ruby icon,
            // otherwise stars with a stars icon, even if stars is zero. Example: reals 0 and stars
            // 50 give 50 followed by the stars icon.
            return reals > 0 ? reals + GameRender.GetCurrencyIcon(GameRender.CurrencyType.RUBY, big ? GameRender.IconSize.BIG : GameRender.IconSize.SMALL) : stars + GameRender.GetCurrencyIcon(GameRender.CurrencyType.STARS, big ? GameRender.IconSize.BIG : GameRender.IconSize.SMALL);
        }

        public bool isFlagActual(long tm)
        {
            // mapls is scaled by 1000 before comparing it with tm. isFlagRegionFinished is the
            // complement of this only while mapid is positive; with no region set, both return
            // false.
            return mapid > 0 && tm < mapls * 1000L;
        }

        public bool canPutFlag(long tm)
        {
            // A flag can be placed only when no current flag is active and the hero is the leader
            // or the policy allows mapFlag.
            bool lNotOutOfDate = !isFlagActual(tm);
            bool lAllowed = isLeader() || policy.mapFlag;
            return lNotOutOfDate && lAllowed;
        }

        public bool isFlagRegionFinished(long tm)
        {
            return mapid > 0 && tm >= (mapls * 1000L);
        }

        public void resetRegionFlag()
        {
            mapid = 0;
        }

        /// <summary>
        /// A null list returns before the timestamp is touched. Otherwise each incoming entry
        /// updates or appends a member, members missing from the incoming data are removed, and the
        /// list is sorted by ascending rate.
        /// </summary>
        public void parseMembers(List<GroupMemberDataProtocolModel> data, bool needNotify, bool requestOnlineStatus)
        {
            if (data == null)
            {
                return;
            }

            lastMemberRequestTime = (long)LogicSession.DateTimeToUnixTime(GameCore.LogicSession.serverTime);

            if (members == null)
            {
                members = new List<GroupMemberData>();
            }

            foreach (GroupMemberDataProtocolModel member in data)
            {
                parseMember(member, false);
            }

            // The index advances only when nothing was removed, so a removal does not skip the
            // following element. The local named found is true when the member is absent from
            // data.
            for (int i = 0; i < members.Count; )
            {
                GroupMemberData grMemberData = members[i];
                bool found = true;

                foreach (GroupMemberDataProtocolModel member in data)
                {
                    if (member.member.hero.id == grMemberData.id)
                    {
                        found = false;
                        break;
                    }
                }

                if (found)
                {
                    members.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }

            // sortOnRating compares a.rate with b.rate, so the lowest rate comes first.
            members.Sort(new System.Comparison<GroupMemberData>(sortOnRating));

            if (needNotify)
            {
                notify();
            }

            if (requestOnlineStatus)
            {
                // Safe to call here because members was created above if it was null.
                requestOnlineStatuses();
            }
        }

        /// <summary>
        /// Matches by hero id. An existing member is updated in place with the caller's needNotify;
        /// a new one is parsed without notify and appended. members must be non-null.
        /// </summary>
        private GroupMemberData parseMember(GroupMemberDataProtocolModel data, bool needNotify)
        {
            foreach (GroupMemberData gmember in members)
            {
                if (data.member.hero.id == gmember.id)
                {
                    // update member
                    gmember.parse(data, needNotify);
                    return gmember;
                }
            }

            // add member
            GroupMemberData newMember = new GroupMemberData();
            newMember.parse(data, false);
            members.Add(newMember);

            return newMember;
        }

        public GroupMemberData findMember(int heroId)
        {
            if (members == null)
            {
                return null;
            }

            foreach (GroupMemberData member in members)
            {
                if (heroId == member.id)
                {
                    return member;
                }
            }

            return null;
        }

        private int sortOnRating(GroupMemberData a, GroupMemberData b)
        {
            return a.rate.CompareTo(b.rate);
        }

        /// <summary>
        /// Removes the first member with the id, decrements sz and notifies; when nothing matches,
        /// sz is unchanged.
        /// </summary>
        public void removeMember(int heroId)
        {
            if (members != null && heroId > 0)
            {
                for (int i = 0; i < members.Count; i++)
                {
                    if (members[i].id == heroId)
                    {
                        members.RemoveAt(i);
                        sz--;
                        notify();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the rank list entirely. Slot 0 is always a placeholder rank with default fields
        /// and the GROUP_RANK_EMPTY text as its name, followed by the server ranks in order. A null
        /// list keeps the previous ranks, and needNotify refreshes the group and then every member.
        /// </summary>
        public void parseRanks(List<GroupRankProtocolModel> data, bool needNotify)
        {
            if (data == null)
            {
                return;
            }

            ranks = new List<GroupRankData>();

            GroupRankData emptyRank = new GroupRankData();

            emptyRank.name = Common.TextManager.Singleton.GetText("GROUP_RANK_EMPTY");
            ranks.Add(emptyRank);

            foreach (GroupRankProtocolModel rankData in data)
            {
                GroupRankData rank = new GroupRankData();
                rank.parse(rankData, false);
                ranks.Add(rank);
            }

            if (needNotify)
            {
                notify();
                notifyMembers();
            }
        }

        /// <summary>
        /// Replaces titles with the server list; a null list keeps the existing titles.
        /// </summary>
        public void parseTitles(List<GroupTitleProtocolModel> data)
        {
            if (data == null)
            {
                return;
            }

            titles = new List<GroupTitleData>();

            foreach (GroupTitleProtocolModel title in data)
            {
                GroupTitleData grType = new GroupTitleData();
                grType.parse(title, false);
                titles.Add(grType);
            }
        }

        public void notifyMembers()
        {
            if (members != null)
            {
                foreach (GroupMemberData it in members)
                {
                    it.notify();
                }
            }
        }

        /// <summary>
        /// Removes the first matching rank, then resets every member holding that rank id to 0,
        /// even when no rank entry was found.
        /// </summary>
        public void removeRank(int rankId)
        {
            if (ranks != null && rankId > 0)
            {
                for (int i = 0; i < ranks.Count; i++)
                {
                    if (ranks[i].id == rankId)
                    {
                        ranks.RemoveAt(i);
                        notify();
                        break;
                    }
                }

                if (members != null)
                {
                    foreach (GroupMemberData it in members)
                    {
                        if (it.rid == rankId)
                        {
                            it.rid = 0;
                            it.notify();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Updates the hero's own policy first when the edited rank is theirs, then the rank's
        /// stored policy, then the policy of every member holding that rank. The parameter named
        /// policy shadows the field, so the field is reached through this.policy.
        /// </summary>
        public void changeRank(int rankId, int policy)
        {
            if (ranks != null && rankId > 0)
            {
                if (rid == rankId)
                {
                    this.policy.init(policy, true);
                }
                notify();

                GroupRankData rank = null;
                for (int i = 0; i < ranks.Count; i++)
                {
                    if (ranks[i].id == rankId)
                    {
                        rank = ranks[i];
                        rank.policy = policy;
                        rank.notify();
                        notify();
                        break;
                    }
                }

                if (rank != null && members != null)
                {
                    foreach (GroupMemberData it in members)
                    {
                        if (it.rid == rank.id)
                        {
                            it.policy = rank.policy;
                            it.notify();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Appends without checking for an existing id, so repeated calls add duplicates. No
        /// placeholder rank is inserted when the list is created here.
        /// </summary>
        public void createRank(int rankId, string rankName)
        {
            if (ranks == null)
            {
                ranks = new List<GroupRankData>();
            }
            GroupRankData rank = new GroupRankData();
            rank.id = rankId;
            rank.name = rankName;
            ranks.Add(rank);
            notify();
        }

        /// <summary>
        /// Gives the member the rank's id and policy; an unknown rankId leaves the member
        /// unchanged.
        /// </summary>
        public void updateRank(int heroId, int rankId)
        {
            if (heroId != 0 && members != null && ranks != null)
            {
                GroupRankData rank = null;
                for (int i = 0; i < ranks.Count; i++)
                {
                    if (ranks[i].id == rankId)
                    {
                        rank = ranks[i];
                        break;
                    }
                }

                foreach (GroupMemberData it in members)
                {
                    if (it.id == heroId)
                    {
                        if (rank != null)
                        {
                            it.rid = rank.id;
                            it.policy = rank.policy;
                            it.notify();
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Collects positive member ids and sends one get.gonst query tagged GROUP_MEMBERS_REQ;
        /// nothing is sent when no ids are found. members must be non-null.
        /// </summary>
        public void requestOnlineStatuses()
        {
            List<int> heroesOnline = new List<int>();
            foreach (GroupMemberData m in members)
            {
                if (m.id > 0)
                {
                    heroesOnline.Add(m.id);
                }
            }

            if (heroesOnline.Count > 0)
            {
                GetOnlineStatusRequestProtocolModel statusRequest = new GetOnlineStatusRequestProtocolModel();
                statusRequest.heroes = heroesOnline;
                statusRequest.request = GROUP_MEMBERS_REQ;
                GameCore.NetworkClient.SendQuery("get.gonst", statusRequest);
            }
        }

        /// <summary>
        /// Checks run in order: null hero, hero already in a group, then class mismatch. Example: a
        /// hero with grId 7 gets JOIN_REQ_GROUP whatever its class.
        /// </summary>
        public int checkJoin(HeroData hero)
        {
            if (hero == null)
            {
                return JOIN_REQ_UNKNOWN;
            }

            if (hero.grId != 0)
            {
                return JOIN_REQ_GROUP;
            }

            if (!checkHeroClass(hero.classID))
            {
                return JOIN_REQ_CLASS;
            }

            return JOIN_REQ_OK;
        }

        public bool canStartWar(long tm)
        {
            // Requires no current war, no active immunity window, watm below tm divided by 1000
            // with integer division, and a non-null policy that allows groupWar.
            return wid == 0 && !immunityActive && watm < (tm / 1000) &&
                (policy != null && policy.groupWar);
        }

        public bool checkHeroClass(int classId)
        {
            // A classID of 0 accepts any class.
            return classID == 0 || classID == classId;
        }

        public bool inWarWithGroup(int gId)
        {
            if (warInfo != null)
            {
                return warInfo.otherGroup != null && warInfo.otherGroup.id == gId;
            }
            return false;
        }

        public int warStatus
        {
            get
            {
                return wst;
            }
        }

        /// <summary>
        /// Returns the war info only when wid is positive and GameData reports status 2 or 3;
        /// otherwise null.
        /// </summary>
        public WarInfoData warInfo
        {
            get
            {
                if (wid > 0)
                {
                    WarInfoData info = GameData.getWarInfoData(wid);
                    if (info != null && (info.status == 2 || info.status == 3))
                    {
                        return info;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Orders by descending tm, so the newest war comes first.
        /// </summary>
        private int sortWarHistComparer(ShortWarInfoData info1, ShortWarInfoData info2)
        {
            if (info1.tm > info2.tm)
                return -1;
            else if (info1.tm < info2.tm)
                return 1;
            return 0;
        }

        /// <summary>
        /// Compares the current local hour with the start and end hours; when start is not below
        /// end, the window wraps past midnight. Example: start 22 and end 6 give immunity for hours
        /// 22 to 23 and 0 to 5. Equal start and end take the wrap branch and cover every hour.
        /// </summary>
        public bool immunityActive
        {
            get
            {
                System.DateTime localTime = System.DateTime.Now;

                int h = localTime.Hour;
                bool immunity = false;
                if (warImmunityStart < warImmunityEnd)
                {
                    immunity = warImmunityStart <= h && h < warImmunityEnd;
                }
                else
                {
                    immunity = warImmunityStart <= h || h < warImmunityEnd;
                }
                
                return immunity;
            }
        }

        public int warImmunityStart
        {
            get
            {
                // wimmst is converted to local time and only its hour is kept, so minutes are
                // dropped; wimmend is handled the same way below.
                System.DateTime local = LogicSession.UnixTimeToDateTime(wimmst).ToLocalTime();
                return local.Hour;
            }
        }

        public int warImmunityEnd
        {
            get
            {
                System.DateTime local = LogicSession.UnixTimeToDateTime(wimmend).ToLocalTime();
                return local.Hour;
            }
        }

        /// <summary>
        /// Returns false when there is no group or no opponent, when the opponent is the hero, or
        /// when no member other than the hero and the opponent exists. It also returns false when
        /// the war has status 3 and the opponent is listed among the other group's members.
        /// Otherwise it returns true.
        /// </summary>
        public bool CanRevenge(int opponentHeroId)
        {
            if (id == 0 || opponentHeroId == 0 || opponentHeroId == GameData.hero.id)
            {
                return false;
            }

            if (members == null
                || members.Count(Item => Item.id != GameData.hero.id && Item.id != opponentHeroId) == 0)
            {
                return false;
            }

            if (wid > 0)
            {
                WarInfoData info = GameData.getWarInfoData(wid);
                if (info != null && info.status == 3)
                {
                    // warInfo re-reads the same entry and returns it for status 3, so it is
                    // non-null here.
                    List<GroupWarMemberData> lList = warInfo.otherMembers;
                    if (lList != null && lList.Find(itm => itm.id == opponentHeroId) != null)
                    {
                        return false;
                    }
                }
            }

            return true;
        }
           

        /// <summary>
        /// Sets member to the first match, or to null when members exists and nothing matches; on
        /// the early return, member keeps its prior value.
        /// </summary>
        internal bool isYourGroupMember(int opponentHeroId, ref GroupMemberData member)
        {
            if (id == 0 || opponentHeroId == 0 || members == null)
            {
                return false;
            }
            member = members.Find(item => item.id == opponentHeroId);
            return member != null;
        }
    }
}
