/*
 * Reports a group-war purchase for one member as a partial response. It carries the member and
 * buyer ids, the bought buff id, and four long time values for war attack, war defend and their
 * bonus periods. Fields are protobuf members 20 to 26 under DataModel number 22.
 */
using ProtoBuf;

namespace Logic.ProtocolModels {
    [ProtoContract]
    [DataModel(22)]
    public sealed class PartialGroupWarBuyProtocolModel : PartialResponseProtocolModel {
        /// <summary>
        /// A zero id is not written by protobuf-net and reads back as zero.
        /// </summary>
        [ProtoMember(20)]
        [DataModelProperty(20, "id")]
        public int memberId;

        [ProtoMember(21)]
        [DataModelProperty(21, "atm")]
        public long warAttackTime;

        [ProtoMember(22)]
        [DataModelProperty(22, "dtm")]
        public long warDefendTime;

        [ProtoMember(23)]
        [DataModelProperty(23, "abtm")]
        public long attackBonusTime;

        [ProtoMember(24)]
        [DataModelProperty(24, "dbtm")]
        public long defendBonusTime;

        [ProtoMember(25)]
        [DataModelProperty(25, "buff")]
        public int buffId;

        /// <summary>
        /// Kept separate from memberId, so the two ids may hold different values.
        /// </summary>
        [ProtoMember(26)]
        [DataModelProperty(26, "buyerId")]
        public int buyerId;

        public override string ToString() {
            return "PartialGroupWarBuyProtocolModel{" +
                   "memberId=" + memberId +
                   ", warAttackTime=" + warAttackTime +
                   ", warDefendTime=" + warDefendTime +
                   ", attackBonusTime=" + attackBonusTime +
                   ", defendBonusTime=" + defendBonusTime +
                   ", buffId=" + buffId +
                   ", buyerId=" + buyerId +
                   "} " + base.ToString();
        }
    }
}
