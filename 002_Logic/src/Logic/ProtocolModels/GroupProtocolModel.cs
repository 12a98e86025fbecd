/*
 * Gathers the full state of one group: the embedded GroupInfoProtocolModel, rate and rank
 * settings, lists of ranks, titles and members, region, text fields, war statistics and immunity
 * times, fame and a concert count. The fields are public and numbered 1 to 35 for protobuf-net,
 * with the same number and a short key on DataModelProperty. ToString prints all of them in tag
 * order, recursing into groupInfo but showing only type names for the lists.
 */
using ProtoBuf;
using System.Collections.Generic;
namespace Logic.ProtocolModels
{
    [DataModel, ProtoContract]
    public sealed class GroupProtocolModel : AbstractData
    {
        /// <summary>
        /// groupInfo is the only field here whose DataModelProperty has the first flag false and
        /// the second flag true.
        /// </summary>
        [DataModelProperty(1, "group_info", false, true, false, false), ProtoMember(1)]
        public GroupInfoProtocolModel groupInfo;

        [DataModelProperty(2, "rate", false, false, false, false), ProtoMember(2)]
        public int rate;
        /// <summary>
        /// rankId, titleId, merit and rankPolicy are nullable, so a message that leaves them out
        /// keeps them null, while rate reads back 0.
        /// </summary>
        [ProtoMember(3), DataModelProperty(3, "rid", true, false, false, false)]
        public int? rankId;
        [DataModelProperty(4, "tid", true, false, false, false), ProtoMember(4)]
        public int? titleId;
        [ProtoMember(5), DataModelProperty(5, "mer", true, false, false, false)]
        public int? merit;
        [ProtoMember(6), DataModelProperty(6, "policy", true, false, false, false)]
        public short? rankPolicy;
        /// <summary>
        /// protobuf-net creates a list field only when it reads an item, so ranks, titles,
        /// groupMembersInfo and warHistory can each be null after deserialization, and reading code
        /// must allow for that.
        /// </summary>
        [DataModelProperty(7, "ranks", true, false, false, false), ProtoMember(7)]
        public List<GroupRankProtocolModel> ranks;
        [ProtoMember(8), DataModelProperty(8, "titles", true, false, false, false)]
        public List<GroupTitleProtocolModel> titles;
        [ProtoMember(9), DataModelProperty(9, "mapid", true, false, false, false)]
        public int? groupRegionId;
        [DataModelProperty(10, "mapls", true, false, false, false), ProtoMember(10)]
        public int? groupRegionLease;
        [DataModelProperty(11, "members", true, false, false, false), ProtoMember(11)]
        public List<GroupMemberDataProtocolModel> groupMembersInfo;
        [DataModelProperty(12, "web", true, false, false, false), ProtoMember(12)]
        public string web;
        [DataModelProperty(13, "desc", true, false, false, false), ProtoMember(13)]
        public string description;
        [DataModelProperty(14, "slogan", true, false, false, false), ProtoMember(14)]
        public string slogan;
        [DataModelProperty(15, "elo", false, false, false, false), ProtoMember(15)]
        public int elo;
        [ProtoMember(16), DataModelProperty(16, "wins", false, false, false, false)]
        public int wins;
        [DataModelProperty(17, "loses", false, false, false, false), ProtoMember(17)]
        public int loses;
        [ProtoMember(18), DataModelProperty(18, "wid", false, false, false, false)]
        public int warId;
        [DataModelProperty(19, "wgid", false, false, false, false), ProtoMember(19)]
        public int warGroupId;
        [DataModelProperty(20, "wst", true, false, false, false), ProtoMember(20)]
        public int? warStatus;
        [DataModelProperty(21, "wtm", true, false, false, false), ProtoMember(21)]
        public int? warTime;
        /// <summary>
        /// warHistory has its first DataModelProperty flag false like the plain value fields, but
        /// as a reference it can still be null.
        /// </summary>
        [ProtoMember(22), DataModelProperty(22, "whst", false, false, false, false)]
        public List<WarShortInfoProtocolModel> warHistory;
        [ProtoMember(23), DataModelProperty(23, "wcld", true, false, false, false)]
        public int? warCooldownReals;
        /// <summary>
        /// The four immunity times are long? while warTime, warAttackTime and warDefendTime are
        /// int?, so a value above 2,147,483,647 fits only the former.
        /// </summary>
        [DataModelProperty(24, "wimmst", true, false, false, false), ProtoMember(24)]
        public long? warImmunityStart;
        [DataModelProperty(25, "wimmend", true, false, false, false), ProtoMember(25)]
        public long? warImmunityEnd;
        [DataModelProperty(26, "wimmnext", true, false, false, false), ProtoMember(26)]
        public long? warImmunityNext;
        [DataModelProperty(27, "wimmfree", true, false, false, false), ProtoMember(27)]
        public long? warImmunityFree;
        [DataModelProperty(28, "watm", true, false, false, false), ProtoMember(28)]
        public int? warAttackTime;
        [DataModelProperty(29, "wdtm", true, false, false, false), ProtoMember(29)]
        public int? warDefendTime;
        /// <summary>
        /// eloRate is a nullable field separate from the plain elo at tag 15, and both can be
        /// present at once.
        /// </summary>
        [ProtoMember(30), DataModelProperty(30, "warrt", true, false, false, false)]
        public int? eloRate;
        [ProtoMember(31), DataModelProperty(31, "msgtm", true, false, false, false)]
        public int? lastMessageTime;
        [ProtoMember(32), DataModelProperty(32, "fame", false, false, false, false)]
        public int fame;
        [DataModelProperty(33, "mofame", false, false, false, false), ProtoMember(33)]
        public int monthFame;
        /// <summary>
        /// concertCount is a short, so it tops out at 32,767.
        /// </summary>
        [ProtoMember(34), DataModelProperty(34, "cc", false, false, false, false)]
        public short concertCount;
        [ProtoMember(35), DataModelProperty(35, "ctm", false, false, false, false)]
        public int creationTime;

        public override string ToString()
        {
            // Lists such as ranks and warHistory print as their type name rather than their items,
            // and the web, description and slogan text prints in quotes, as '' when null.
            return "GroupProtocolModel{" + "groupInfo=" + groupInfo + ", rate=" + rate + ", rankId=" + rankId + ", titleId=" + titleId + ", merit=" + merit + ", rankPolicy=" + rankPolicy + ", ranks=" + ranks + ", titles=" + titles + ", groupRegionId=" + groupRegionId + ", groupRegionLease=" + groupRegionLease + ", groupMembersInfo=" + groupMembersInfo + ", web='" + web + '\'' + ", description='" + description + '\'' + ", slogan='" + slogan + '\'' + ", elo=" + elo + ", wins=" + wins + ", loses=" + loses + ", warId=" + warId + ", warGroupId=" + warGroupId + ", warStatus=" + warStatus + ", warTime=" + warTime + ", warHistory=" + warHistory + ", warCooldownReals=" + warCooldownReals + ", warImmunityStart=" + warImmunityStart + ", warImmunityEnd=" + warImmunityEnd + ", warImmunityNext=" + warImmunityNext + ", warImmunityFree=" + warImmunityFree + ", warAttackTime=" + warAttackTime + ", warDefendTime=" + warDefendTime + ", eloRate=" + eloRate + ", lastMessageTime=" + lastMessageTime + ", fame=" + fame + ", monthFame=" + monthFame + ", concertCount=" + concertCount + ", creationTime=" + creationTime + '}';
        }
    }
}
