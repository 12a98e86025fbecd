/*
 * Holds one member's standing in a group: a creation time, rank and title ids, a policy mask, the
 * amount donated, a timeout value and the member's nested hero info.
 */
using ProtoBuf;
namespace Logic.ProtocolModels
{
    [DataModel, ProtoContract]
    public sealed class GroupMemberProtocolModel : AbstractData
    {
        [ProtoMember(1), DataModelProperty(1, "tm", false, false, false, false)]
        public long createTime;

        [DataModelProperty(2, "rid", false, false, false, false), ProtoMember(2)]
        public int rankId;
        [ProtoMember(3), DataModelProperty(3, "tid", false, false, false, false)]
        public int titleId;
        /// <summary>
        /// policyMask is a 16-bit short, the same type GroupRankProtocolModel and
        /// GroupTitleProtocolModel use for theirs, and ToString prints it as a signed number.
        /// </summary>
        [DataModelProperty(4, "policy", false, false, false, false), ProtoMember(4)]
        public short policyMask;
        [DataModelProperty(5, "dnt", false, false, false, false), ProtoMember(5)]
        public int donated;
        [ProtoMember(6), DataModelProperty(6, "t", false, false, false, false)]
        public int inviteRevengeTimeout;
        /// <summary>
        /// hero is the only field that can be null; a null hero prints as hero= with nothing after
        /// it.
        /// </summary>
        [ProtoMember(7), DataModelProperty(7, "hero", true, true, false, false)]
        public HeroInfoProtocolModel hero;

        public override string ToString()
        {
            return ("GroupMemberProtocolModel{createTime=" + this.createTime + ", rankId=" + this.rankId + ", titleId=" + this.titleId + ", policyMask=" + this.policyMask + ", donated=" + this.donated + ", inviteRevengeTimeout=" + this.inviteRevengeTimeout + ", hero=" + this.hero + '}');
        }
    }
}
