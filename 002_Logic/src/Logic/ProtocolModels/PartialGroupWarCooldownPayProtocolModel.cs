/*
 * Partial response returning two int balances after a group-war cooldown payment: the group's
 * under protobuf field 20 and the member's under 21, with DataModel number 21.
 */
using ProtoBuf;

namespace Logic.ProtocolModels {
    [ProtoContract]
    [DataModel(21)]
    public sealed class PartialGroupWarCooldownPayProtocolModel : PartialResponseProtocolModel {
        [ProtoMember(20)]
        [DataModelProperty(20, "grReals")]
        public int groupBalance;

        [ProtoMember(21)]
        [DataModelProperty(21, "memReals")]
        public int memberBalance;

        public override string ToString() {
            return "PartialGroupWarCooldownPayProtocolModel{" +
                   "groupBalance=" + groupBalance +
                   ", memberBalance=" + memberBalance +
                   "} " + base.ToString();
        }
    }
}
