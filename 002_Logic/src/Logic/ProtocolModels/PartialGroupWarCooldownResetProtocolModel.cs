/*
 * Partial response after a group-war cooldown reset, returning the group balance as protobuf field
 * 20 and the int cooldown time as field 21, under DataModel number 19.
 */
using ProtoBuf;

namespace Logic.ProtocolModels {
    [ProtoContract]
    [DataModel(19)]
    public sealed class PartialGroupWarCooldownResetProtocolModel : PartialResponseProtocolModel {
        [ProtoMember(20)]
        [DataModelProperty(20, "grReals")]
        public int groupBalance;

        [ProtoMember(21)]
        [DataModelProperty(21, "tm")]
        public int cooldownTime;

        public override string ToString() {
            return "PartialGroupWarCooldownResetProtocolModel{" +
                   "groupBalance=" + groupBalance +
                   ", cooldownTime=" + cooldownTime +
                   "} " + base.ToString();
        }
    }
}
